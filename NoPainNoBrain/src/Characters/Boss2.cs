/*
 * Runs a boss enemy that chases the controlling player, swings an axe up close, and from far away
 * throws the axe, vanishes and reappears near the player to wait for the axe and catch it. Update
 * reads the player's horizontal distance each frame and drives a State switch. Callbacks on the
 * animation strips (finish, play, start-condition) handle the throw, teleport and catch, so state
 * changes come both from Update and from these handlers. State, axe.Status, toReach and
 * attackCount are shared between them. Initialize must run before LoadContent, which uses the
 * blood and axe objects that Initialize creates.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Ultima;
using Ultima.Characters;
using static Ultima.Core;
using Ultima_Platform;

namespace NoPainNoBrain.Characters
{
	public class Boss2 : PlatformEnemy
	{
		public State State;
		/// <summary>
		/// The thrown weapon; its Status tells whether it is in flight, and its Collide flag lets
		/// it hurt the player at most once per throw.
		/// </summary>
		Axe axe;
		/// <summary>
		/// currentTime times the Special taunt; Update leaves that state once it reaches 4 seconds.
		/// </summary>
		TimeSpan currentTime, attackTime;
		Ultima.Elements.AnimSprite blood;
		/// <summary>
		/// Target X for the teleport, set when a throw starts and applied when the disappear strip
		/// finishes; kept within 51..521.
		/// </summary>
		int toReach;
		bool moving;
		bool start;
		/// <summary>
		/// Counts finished axe swings (onAttack) and throws (onThrow); cleared when the Special
		/// state ends.
		/// </summary>
		int attackCount;
		public Boss2 () : base("boss2") { }

		public Boss2(string name, Vector2 position) : base(name, position) { }

		/// <summary>
		/// Every strip handler is removed with -= before being added with +=, so running Initialize
		/// again never attaches a handler twice.
		/// </summary>
		public override void Initialize()
		{
			this.Ground = 162;
			this.Transformation.BoundOffset = new Vector2 (48, 64);
			this.Transformation.BoundSize = new Vector2 (32, 32);
			this.Transformation.LayerDpth = 5f;
			this.Transformation.Effects = SpriteEffects.FlipHorizontally;
			currentTime = TimeSpan.Zero;
			attackTime = TimeSpan.Zero;
			this.Transformation.Position = new Vector2 (360, 93); 
			this.State = State.Chasing;
			toReach = 541;
			this.moving = false;
			this.start = true;
			axe = new Axe ();
			Ultima.Elements.Sprite health = new Ultima.Elements.Sprite ("healthBoss2");			
			health.Transformation.Position = new Vector2 (101, 190);
			Ultima.Core.GUI.AddGeneric ("boss2", health);
			// Hit splash: 7 frames at 35 ms, about 245 ms, not looping; Update and Draw only touch
			// it while its current animation is "hit".
			this.blood = new Ultima.Elements.AnimSprite ("blood");
			Ultima.Elements.Strip bloodHit = new Ultima.Elements.Strip ("hit");
			bloodHit.Duration = new TimeSpan (0, 0, 0, 0, 35);
			bloodHit.Size = 32;
			bloodHit.RowIndex = 0;
			bloodHit.FramesCount = 7;
			bloodHit.OverwriteSameAnim = true;
			bloodHit.Loop = false;
			this.blood.Ground = 160;
			this.blood.SetIdle(string.Empty);
			this.blood.AddAnimation(bloodHit.Name, bloodHit);
			this.blood.Transformation.Origin = new Vector2(16, 16);
			this.blood.Transformation.Size = 32;
			this.blood.Transformation.LayerDpth = 4f;
			this.blood.Initialize();
			Ultima.Elements.Strip strip = new Ultima.Elements.Strip ("idle");
			strip.Duration = new TimeSpan (0, 0, 0, 0, 70);
			strip.Size = 128;
			strip.RowIndex = 0;
			strip.FramesCount = 1;
			strip.Loop = true;
			this.AddAnimation (strip.Name, strip);
			this.SetIdle (strip.Name);
			strip = new Ultima.Elements.Strip ("lol");
			strip.Duration = new TimeSpan (0, 0, 0, 0, 100);
			strip.Size = 128;
			strip.Priority = 1;
			strip.RowIndex = 0;
			strip.FramesCount = 8;
			strip.Loop = false;
			this.AddAnimation (strip.Name, strip);
			this.SetIdle ("idle");
			// start_walk and walk both call startWalk when they finish, which queues walk again,
			// so walking continues although neither strip loops.
			strip = new Ultima.Elements.Strip ("start_walk");
			strip.Duration = new TimeSpan (0, 0, 0, 0, 200);
			strip.Size = 128;
			strip.RowIndex = 1;
			strip.FramesCount = 1;
			strip.Priority = 1;
			strip.Loop = false;
			strip.Movement = Vector2.Zero;
			strip.OnFinish -= startWalk;
			strip.OnFinish += startWalk;
			this.AddAnimation (strip.Name, strip);
			strip = new Ultima.Elements.Strip ("walk");
			strip.Duration = new TimeSpan (0, 0, 0, 0, 150);
			strip.Size = 128;
			strip.RowIndex = 1;
			strip.FramesCount = 8;
			strip.Priority = 1;
			strip.Loop = false;
			strip.Movement = new Vector2 (20,0);
			strip.OnFinish -= startWalk;
			strip.OnFinish += startWalk;
			this.AddAnimation (strip.Name, strip);
			// The swing's collision box (78x23 at offset 22,17) is active only on frame 3;
			// finishing the swing counts one attack.
			strip = new Ultima.Elements.Strip ("axe");
			strip.Duration = new TimeSpan (0, 0, 0, 0, 100);
			strip.Size = 128;
			strip.RowIndex = 2;
			strip.FramesCount = 6;
			strip.Priority = 2;
			strip.Loop = false;
			strip.HoldLastFrame = false;
			strip.StartCollisionFrame = 3;
			strip.EndCollisionFrame = 3;
			strip.ActiveRect = new Rectangle (0, 0, 78, 23);
			strip.ActiveOffset = new Vector2 (22, 17);
			strip.OnFinish -= onAttack;
			strip.OnFinish += onAttack;
			this.AddAnimation (strip.Name, strip);
			// The start-condition callback (condition 4) launches the axe and queues disappear, so
			// the boss vanishes right after throwing.
			strip = new Ultima.Elements.Strip ("throw");
			strip.Duration = new TimeSpan (0, 0, 0, 0, 100);
			strip.Size = 128;
			strip.RowIndex = 3;
			strip.FramesCount = 4;
			strip.Priority = 2;
			strip.Loop = false;
			strip.StartCondition = 4;
			strip.OnStartCondition -= onThrow;
			strip.OnStartCondition += onThrow;
			this.AddAnimation (strip.Name, strip);
			// Same sheet row as throw but held on its last frame; appear queues it from frame 3
			// while the boss waits for the axe.
			strip = new Ultima.Elements.Strip ("recive");
			strip.Duration = new TimeSpan (0, 0, 0, 0, 100);
			strip.Size = 128;
			strip.RowIndex = 3;
			strip.FramesCount = 4;
			strip.Priority = 2;
			strip.Loop = false;
			strip.HoldLastFrame = true;
			this.AddAnimation (strip.Name, strip);
			// Playing catch calls grab, which readies the axe and turns off its collision.
			strip = new Ultima.Elements.Strip ("catch");
			strip.Duration = new TimeSpan (0, 0, 0, 0, 70);
			strip.Size = 128;
			strip.RowIndex = 4;
			strip.FramesCount = 4;
			strip.Priority = 4;
			strip.Loop = false;
			strip.HoldLastFrame = false;
			strip.OnPlay -= grab;
			strip.OnPlay += grab;
			this.AddAnimation (strip.Name, strip);
			strip = new Ultima.Elements.Strip ("hit");
			strip.Duration = new TimeSpan (0, 0, 0, 0, 100);
			strip.Size = 128;
			strip.RowIndex = 5;
			strip.FramesCount = 3;
			strip.Priority = 5;
			strip.Loop = false;
			strip.HoldLastFrame = false;
			strip.OnFinish -= activateHit;
			strip.OnFinish += activateHit;
			this.AddAnimation (strip.Name, strip);
			// Knockback: starts moving up and back; Update adds gravity and clamps the landing,
			// and onBackDownFrame stops the motion at condition 5. backDown queues stand to
			// follow.
			strip = new Ultima.Elements.Strip ("backdown");
			strip.Duration = new TimeSpan (0, 0, 0, 0, 120);
			strip.Size = 128;
			strip.RowIndex = 6;
			strip.FramesCount = 8;
			strip.Priority = 6;
			strip.Loop = false;
			strip.HoldLastFrame = false;
			strip.Movement = new Vector2(-20, -10);
			strip.StartCondition = 5;
			strip.OnFinish -= activateHit;
			strip.OnFinish += activateHit;
			strip.OnPlay -= backDown;
			strip.OnPlay += backDown;
			strip.OnStartCondition -= onBackDownFrame;
			strip.OnStartCondition += onBackDownFrame;
			this.AddAnimation (strip.Name, strip);
			// Shares backdown's row and motion but holds its last frame and has no finish handler,
			// so the boss stays down.
			strip = new Ultima.Elements.Strip ("death");
			strip.Duration = new TimeSpan (0, 0, 0, 0, 150);
			strip.Size = 128;
			strip.RowIndex = 6;
			strip.FramesCount = 8;
			strip.Priority = 6;
			strip.Loop = false;
			strip.HoldLastFrame = true;
			strip.Movement = new Vector2(-20,-10);
			strip.StartCondition = 5;
			strip.OnPlay -= backDown;
			strip.OnPlay += backDown;
			strip.OnStartCondition -= onBackDownFrame;
			strip.OnStartCondition += onBackDownFrame;
			this.AddAnimation (strip.Name, strip);
			// stand and appear share row 8 and the same finish handler; appear tells them apart by
			// CurrentAnimation.
			strip = new Ultima.Elements.Strip ("stand");
			strip.Duration = new TimeSpan(0, 0, 0, 0, 80);
			strip.Size = 128;
			strip.RowIndex = 8;
			strip.FramesCount = 8;
			strip.Priority = 5;
			strip.Loop = false;
			strip.HoldLastFrame = false;
			strip.OnFinish -= appear;
			strip.OnFinish += appear;
			this.AddAnimation (strip.Name, strip);
			strip = new Ultima.Elements.Strip ("appear");
			strip.Duration = new TimeSpan(0, 0, 0, 0, 60);
			strip.Size = 128;
			strip.RowIndex = 8;
			strip.FramesCount = 8;
			strip.Priority = 5;
			strip.Loop = false;
			strip.HoldLastFrame = false;
			strip.OnFinish -= appear;
			strip.OnFinish += appear;
			this.AddAnimation (strip.Name, strip);
			strip = new Ultima.Elements.Strip ("disappear");
			strip.Duration = new TimeSpan (0, 0, 0, 0, 60);
			strip.Size = 128;
			strip.RowIndex = 7;
			strip.FramesCount = 8;
			strip.Priority = 5;
			strip.Loop = false;
			strip.HoldLastFrame = false;
			strip.OnFinish -= disappear;
			strip.OnFinish += disappear;
			this.AddAnimation (strip.Name, strip);
			// HP is set after base.Initialize, so it is 35 when Initialize returns.
			this.axe.Initialize ();
			base.Initialize ();
			this.HP = 35;
		}

		/// <summary>
		/// Resets the same values as Initialize, including layer depth 5 to undo the death raise;
		/// strips and GUI sprites are not rebuilt.
		/// </summary>
		public override void Restart()
		{
			currentTime = TimeSpan.Zero;
			attackTime = TimeSpan.Zero;
			this.Transformation.Position = new Vector2 (360, 93); 
			this.Transformation.Effects = SpriteEffects.FlipHorizontally;
			this.State = State.Chasing;
			toReach = 541;
			this.moving = false;
			this.start = true;
			this.HP = 35;
			this.Transformation.LayerDpth = 5f;
			base.Restart ();
		}

		public override void LoadContent()
		{
			this.blood.LoadContent ();
			this.axe.LoadContent ();
			base.LoadContent ();
		}

		public override void RegisterEvent()
		{
			GUI.DrawExtra -= drawExtra;
			GUI.DrawExtra += drawExtra;
		}

		public override void UnRegisterEvent()
		{
			GUI.DrawExtra -= drawExtra;
		}

		/// <summary>
		/// Boss first, then the splash only while it plays, then the axe on top.
		/// </summary>
		public override void Draw()
		{
			base.Draw ();
			if (this.blood.CurrentAnimation == "hit") {
				this.blood.Draw ();
			}
			axe.Draw();
		}

		public override void Debug()
		{
			this.axe.Debug ();
			base.Debug ();
		}

		public override void Update()
		{
			PlayerChar player = EntityManager.Players [InputManager.ControllingPlayer [0].Value];
			// Positive when the boss is right of the player; negative makes it face right (Effects
			// None).
			float distance = this.Transformation.Position.X - player.Transformation.Position.X;
			if (this.blood.CurrentAnimation == "hit") {
				this.blood.Update ();
			}
			axe.Update ();
			// With the player dead or inactive, the boss loops the taunt and returns before any
			// combat logic runs.
			if (!player.IsAlive || !player.IsActive) {
				this.Play ("lol" );
				NextAnimation = "lol";
				NextFrame = 2;
				base.Update ();
				return;
			}
			// Clearing Collide after the hit stops one throw from hurting the player on every
			// frame it overlaps.
			if (axe.Transformation.CollisionRect.Intersects (player.Transformation.CollisionRect) && axe.Collide) {
				player.GetHit (this);
				this.axe.Collide = false;
			}
			// An axe past X -36 or X 700 counts as lost: it is moved to the origin, made ready
			// again, and the boss goes back to Attacking.
			if (axe.Transformation.Position.X <= -(36) || axe.Transformation.Position.X >= (800 - 100)) {
				axe.Transformation.Position = Vector2.Zero;
				this.Stop ();
				axe.Status = AxeStatus.ReadyToGo;
				this.State = State.Attacking;
			}

		
			// Y 93 is the boss's standing height. A knockback or death that has fallen past it is
			// snapped back; death also stops its motion and drops collision. While airborne,
			// Movement.Y gains 0.1 per elapsed millisecond, e.g. 1.6 on a 16 ms frame, pulling the
			// boss down.
			if (CurrentAnimation == "backdown" || CurrentAnimation == "death") {
				if (this.Transformation.Position.Y > 93) {
					if (CurrentAnimation != "backdown") {
						this.Animation.Movement = Vector2.Zero;
						this.Animation.Duration = TimeSpan.FromMilliseconds (150);
						this.InCollision = false;
					}
					this.Transformation.Position = new Vector2 (this.Transformation.Position.X, 93);
				} else {
					if (CurrentAnimation == "death") {
						UpdateAnimation ();
					}
					if (this.Animation.Movement.Y != 0) {
						this.Animation.Movement += Vector2.UnitY * 0.1f * GTime.ElapsedGameTime.Milliseconds;
					}
				}
				base.Update ();
				return;
			} else if (CurrentAnimation != "hit" && CurrentAnimation != "crouch_hit" && CurrentAnimation != "backdown") {
				this.InCollision = false;
			}
			
			if (!player.IsActive) {
				base.Update ();
			}
			switch (this.State) {
			// Taunt for 4 seconds, then resume attacking with the count reset.
			case State.Special:
				this.currentTime += GTime.ElapsedGameTime;
				if (this.NextAnimation != "lol" ) {
					base.Play ("lol");
					this.NextAnimation = "lol";
					this.NextFrame = 2;					
				}
				if (this.currentTime >= TimeSpan.FromSeconds (4)) {
					this.currentTime = TimeSpan.Zero;
					this.State = State.Attacking;
					attackCount = 0;
				}
				break;
				
			
			// The boss turns toward the axe and catches it when their boxes overlap.
			case State.Waiting:
				{float axeDistance = this.Transformation.Position.X - axe.Transformation.Position.X;
				if (axeDistance < 0) {
					this.Transformation.Effects = SpriteEffects.None;
				} else {
					this.Transformation.Effects = SpriteEffects.FlipHorizontally;
				}	
			
				if (axe.Transformation.CollisionRect.Intersects(this.Transformation.CollisionRect)) {
					this.Play("catch",2);
					this.State = State.Attacking;
				}
				break;
			}
			// Within 60 px it faces the player and starts a swing unless already swinging or
			// throwing; from the third counted attack on, that swing is followed by Special.
			case State.Attacking:
				if (Math.Abs (distance) <= 60) {
					if (distance < 0) {
						this.Transformation.Effects = SpriteEffects.None;
					} else {
						this.Transformation.Effects = SpriteEffects.FlipHorizontally;
					}
					if (this.CurrentAnimation != "axe" && this.CurrentAnimation != "throw") {
						this.Play ("axe");
						if(attackCount >=3){
							this.State = State.Special;
						}
					}		
				} else {
					base.Play ("walk");
					this.State = State.Chasing;
				}
				break;
			// Within 80 px it attacks; from 150 px it throws and aims the teleport 80 px past the
			// player. Example: boss at 300, player at 480, distance -180, toReach 560, capped to
			// 521. Between 80 and 150 it walks.
			case State.Chasing:
				if (distance < 0) {
					this.Transformation.Effects = SpriteEffects.None;
				} else {
					this.Transformation.Effects = SpriteEffects.FlipHorizontally;
				}
				if (Math.Abs (distance) <= 80) {
					this.State = State.Attacking;									
				} 
				if (Math.Abs (distance) > 80) {
					if (Math.Abs (distance) >= 150) {
						base.Play ("throw");
						if (distance < 0) {
							toReach = (int)player.Transformation.Position.X +80;
							if(toReach > 541-20){
								toReach = 541-20;
							}
						}else {
							toReach = (int)player.Transformation.Position.X -80;
							if(toReach < 51){
								toReach = 51;
							}
						}
					} 
					else {
					base.Play ("walk");
					}
				} 
				break;	
			// No logic here, but base.Update below still advances the death animation.
			case State.Dead:
		
				break;		
			}
			
			base .Update ();
		}

		/// <summary>
		/// Ignored while the boss is attacking or the axe is in flight. Otherwise HP drops by one,
		/// and a melee hit takes one more and costs the player one ammo. Example: at HP 1 a melee
		/// hit brings HP to 0, the second decrement is skipped, and death plays.
		/// </summary>
		public override void GetHit (PlayerChar player)
		{
			if (this.State == State.Attacking) {
				return;
			} 
			if (axe.Status == AxeStatus.Thrown) {
				return;
			}
			this.InCollision = true;
			if (this.HP > 0) {
				// The splash is placed at the centre of the player's active rectangle.
				this.blood.Transformation.Position = new Vector2 (player.ActiveRect.X + player.ActiveRect.Width/2, player.ActiveRect.Y + player.ActiveRect.Height/2);
				this.blood.Play ("hit");
				this.HP -=1;
			}
			AudioManager.Play ("heavy_hit", player.A_Listener, player.A_Emitter);
			if (this.Transformation.Position.X < player.Transformation.Position.X) {
				this.Transformation.Effects = SpriteEffects.None;
			} else {
				this.Transformation.Effects = SpriteEffects.FlipHorizontally;
			}
			// crouch_punch gives the light reaction, kick, melee and heavy give knockback, and
			// anything else gives the light one.
			if (player.CurrentAnimation == "crouch_punch") {
				base.Play ("hit");
			} else if (player.CurrentAnimation == "kick" || player.CurrentAnimation == "melee" || player.CurrentAnimation == "heavy") {
				if (player.CurrentAnimation == "melee") {
					if (this.HP > 0) {
						this.HP -= 1;
					}
					player.Ammo--;
				}
				base.Play ("backdown");
			} else {
				base.Play ("hit");
			}
			this.State = State.Chasing;
			if (this.HP <= 0) {
				base.Play ("death");
				this.State = State.Dead;
				// Death raises the layer depth by 3, from 5 to 8; Restart sets it back to 5.
				this.Transformation.LayerDpth += 3f;
			}
		}

		public void backDown(object sender, Ultima.EArgs.AnimationArgs e)
		{
			this.getDirection ();
			e.Sprite.Movement = new Vector2 (-20, -10);
			this.NextAnimation = "stand";
		}

		/// <summary>
		/// Stops the knockback drift once the start condition is reached.
		/// </summary>
		public void onBackDownFrame(object sender, Ultima.EArgs.AnimationArgs e)
		{
			e.Sprite.Movement = Vector2.Zero;
		}

		/// <summary>
		/// Unit X vector for the current facing: +1 when unflipped, -1 when flipped.
		/// </summary>
		public Vector2 getDirection()
		{
			if (Transformation.Effects == SpriteEffects.None) {
				return new Vector2 (1, 0);
			} else {
				return new Vector2 (-1, 0);
			}
		}

		/// <summary>
		/// Ends the hit state so GetHit's collision flag is cleared when the reaction finishes.
		/// </summary>
		public void activateHit(object sender, Ultima.EArgs.AnimationArgs e)
		{
			if (this.CurrentAnimation == "crouch_hit") {
				this.NextAnimation = "crouch";
				this.NextFrame = 1;
			}
			this.InCollision = false;
		}

		void onThrow(object sender, Ultima.EArgs.AnimationArgs e)
		{
			axe.Status = AxeStatus.Thrown;
			Vector2 spawnOffset;
			// The offset is subtracted, so a flipped boss spawns the axe 32 px to its left and 16
			// px lower, and an unflipped one 32 px to its right.
			if (this.Transformation.Effects == SpriteEffects.FlipHorizontally) {
				spawnOffset = new Vector2 (32, -16);
			} else {
				spawnOffset = new Vector2 (-32, -16);
			}
			this.axe.Transformation.Position = this.Transformation.Position - spawnOffset;
			this.axe.Transformation.Effects = this.Transformation.Effects;
			axe.Collide = true;
			this.NextAnimation = "disappear";
			// attackCount counts attacks and throws. At 3 or more, the next close-range swing switches to
			// the Special taunt state, which resets the count after 4 seconds.
			attackCount += 1;
		}

		/// <summary>
		/// Runs when catch starts: the axe is ready again and can no longer hurt the player.
		/// </summary>
		void grab(object sender, Ultima.EArgs.AnimationArgs e)
		{
			this.axe.Status = AxeStatus.ReadyToGo;
			this.axe.Collide = false;
		}

		void startWalk(object sender, Ultima.EArgs.AnimationArgs e)
		{
			this.NextAnimation = "walk";
			this.NextFrame = 1;
		}

		/// <summary>
		/// Moves the boss to toReach, keeping its height, and waits there for the axe.
		/// </summary>
		void disappear (object sender, Ultima.EArgs.AnimationArgs e) {
			this.NextAnimation = "appear";
			this.State = State.Waiting;
			this.Transformation.Position = new Vector2(toReach, this.Transformation.Position.Y);
		}
		
		/// <summary>
		/// The appear duration is reset to 60 ms. After stand the boss attacks; after appear it
		/// waits and holds the receive pose from frame 3.
		/// </summary>
		void appear (object sender, Ultima.EArgs.AnimationArgs e) {
			moving = false;
			this.Animations["appear"].Duration = new TimeSpan(0,0,0,0,60);
			
			this.State = State.Attacking;
			if (this.CurrentAnimation != "stand") {
				this.State = State.Waiting;
				this.NextAnimation = "recive";
				this.NextFrame = 3;
			}
			
		}
			

		/// <summary>
		/// Draws the health frame, then one "hp" pip per HP of the first enemy, 5 px apart from
		/// (120, 201); at 35 HP the last pip sits at X 290.
		/// </summary>
		void drawExtra(object sender, EventArgs e)
		{
			EnemyChar boss = EntityManager.Enemy[0];
			GUI.Generics ["boss2"].Draw ();
			Vector2 pos = new Vector2 (120, 201);
			for (int j = 1; j <= boss.HP; j++) {
				GUI.Generics ["hp"].Draw (pos);
				pos+= Vector2.UnitX*5;
			}
		}

		void onAttack (object sender, Ultima.EArgs.AnimationArgs e) {
			attackCount += 1;
		}
	}
}
