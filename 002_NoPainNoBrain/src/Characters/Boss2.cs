using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Ultima;
using Ultima.Characters;
using static Ultima.Core;
using Ultima_Platform;

namespace NoPainNoBrain.Characters
{
	/// <summary>
	/// Boss that chases the player, swings an axe at close range and, from 150 pixels or more away,
	/// throws the axe, teleports to toReach and waits to catch it.
	/// </summary>
	public class Boss2 : PlatformEnemy
	{
		public State State;
		Axe axe;
		TimeSpan currentTime, attackTime;
		Ultima.Elements.AnimSprite blood;
		int toReach;
		bool moving;
		bool start;
		int fun;
		public Boss2 () : base("boss2") { }

		public Boss2(string name, Vector2 position) : base(name, position) { }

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
			this.blood = new Ultima.Elements.AnimSprite ("blood");
			Ultima.Elements.Strip Blood = new Ultima.Elements.Strip ("hit");
			Blood.Duration = new TimeSpan (0, 0, 0, 0, 35);
			Blood.Size = 32;
			Blood.RowIndex = 0;
			Blood.FramesCount = 7;
			Blood.OverwriteSameAnim = true;
			Blood.Loop = false;
			this.blood.Ground = 160;
			this.blood.SetIdle(string.Empty);
			this.blood.AddAnimation(Blood.Name, Blood);
			this.blood.Transformation.Origin = new Vector2(16, 16);
			this.blood.Transformation.Size = 32;
			this.blood.Transformation.LayerDpth = 4f;
			this.blood.Initialize();
			Ultima.Elements.Strip idle = new Ultima.Elements.Strip ("idle");
			idle.Duration = new TimeSpan (0, 0, 0, 0, 70);
			idle.Size = 128;
			idle.RowIndex = 0;
			idle.FramesCount = 1;
			idle.Loop = true;
			this.AddAnimation (idle.Name, idle);
			this.SetIdle (idle.Name);
			idle = new Ultima.Elements.Strip ("lol");
			idle.Duration = new TimeSpan (0, 0, 0, 0, 100);
			idle.Size = 128;
			idle.Priority = 1;
			idle.RowIndex = 0;
			idle.FramesCount = 8;
			idle.Loop = false;
			this.AddAnimation (idle.Name, idle);
			this.SetIdle ("idle");
			idle = new Ultima.Elements.Strip ("start_walk");
			idle.Duration = new TimeSpan (0, 0, 0, 0, 200);
			idle.Size = 128;
			idle.RowIndex = 1;
			idle.FramesCount = 1;
			idle.Priority = 1;
			idle.Loop = false;
			idle.Movement = new Vector2 (0,0);
			// Handlers are detached before being attached throughout, so calling Initialize again
			// does not stack duplicate subscriptions.
			idle.OnFinish -= startWalk;
			idle.OnFinish += startWalk;
			this.AddAnimation (idle.Name, idle);
			idle = new Ultima.Elements.Strip ("walk");
			idle.Duration = new TimeSpan (0, 0, 0, 0, 150);
			idle.Size = 128;
			idle.RowIndex = 1;
			idle.FramesCount = 8;
			idle.Priority = 1;
			idle.Loop = false;
			idle.Movement = new Vector2 (20,0);
			idle.OnFinish -= startWalk;
			idle.OnFinish += startWalk;
			this.AddAnimation (idle.Name, idle);
			idle = new Ultima.Elements.Strip ("axe");
			idle.Duration = new TimeSpan (0, 0, 0, 0, 100);
			idle.Size = 128;
			idle.RowIndex = 2;
			idle.FramesCount = 6;
			idle.Priority = 2;
			idle.Loop = false;
			idle.HoldLastFrame = false;
			// The swing deals damage only on frame 3, through a 78 by 23 active rectangle.
			idle.StartCollisionFrame = 3;
			idle.EndCollisionFrame = 3;
			idle.ActiveRect = new Rectangle (0, 0, 78, 23);
			idle.ActiveOffset = new Vector2 (22, 17);
			idle.OnFinish -= onAttack;
			idle.OnFinish += onAttack;
			this.AddAnimation (idle.Name, idle);
			idle = new Ultima.Elements.Strip ("throw");
			idle.Duration = new TimeSpan (0, 0, 0, 0, 100);
			idle.Size = 128;
			idle.RowIndex = 3;
			idle.FramesCount = 4;
			idle.Priority = 2;
			idle.Loop = false;
			idle.StartCondition = 4;
			idle.OnStartCondition -= onThrow;
			idle.OnStartCondition += onThrow;
			this.AddAnimation (idle.Name, idle);
			idle = new Ultima.Elements.Strip ("recive");
			idle.Duration = new TimeSpan (0, 0, 0, 0, 100);
			idle.Size = 128;
			idle.RowIndex = 3;
			idle.FramesCount = 4;
			idle.Priority = 2;
			idle.Loop = false;
			idle.HoldLastFrame = true;
			this.AddAnimation (idle.Name, idle);
			idle = new Ultima.Elements.Strip ("catch");
			idle.Duration = new TimeSpan (0, 0, 0, 0, 70);
			idle.Size = 128;
			idle.RowIndex = 4;
			idle.FramesCount = 4;
			idle.Priority = 4;
			idle.Loop = false;
			idle.HoldLastFrame = false;
			idle.OnPlay -= grab;
			idle.OnPlay += grab;
			this.AddAnimation (idle.Name, idle);
			idle = new Ultima.Elements.Strip ("hit");
			idle.Duration = new TimeSpan (0, 0, 0, 0, 100);
			idle.Size = 128;
			idle.RowIndex = 5;
			idle.FramesCount = 3;
			idle.Priority = 5;
			idle.Loop = false;
			idle.HoldLastFrame = false;
			idle.OnFinish -= activateHit;
			idle.OnFinish += activateHit;
			this.AddAnimation (idle.Name, idle);
			idle = new Ultima.Elements.Strip ("backdown");
			idle.Duration = new TimeSpan (0, 0, 0, 0, 120);
			idle.Size = 128;
			idle.RowIndex = 6;
			idle.FramesCount = 8;
			idle.Priority = 6;
			idle.Loop = false;
			idle.HoldLastFrame = false;
			idle.Movement = new Vector2(-20, -10);
			idle.StartCondition = 5;
			idle.OnFinish -= activateHit;
			idle.OnFinish += activateHit;
			idle.OnPlay -= backDown;
			idle.OnPlay += backDown;
			idle.OnStartCondition -= onBackDownFrame;
			idle.OnStartCondition += onBackDownFrame;
			this.AddAnimation (idle.Name, idle);
			idle = new Ultima.Elements.Strip ("death");
			idle.Duration = new TimeSpan (0, 0, 0, 0, 150);
			idle.Size = 128;
			idle.RowIndex = 6;
			idle.FramesCount = 8;
			idle.Priority = 6;
			idle.Loop = false;
			idle.HoldLastFrame = true;
			idle.Movement = new Vector2(-20,-10);
			idle.StartCondition = 5;
			idle.OnPlay -= backDown;
			idle.OnPlay += backDown;
			idle.OnStartCondition -= onBackDownFrame;
			idle.OnStartCondition += onBackDownFrame;
			this.AddAnimation (idle.Name, idle);
			idle = new Ultima.Elements.Strip ("stand");
			idle.Duration = new TimeSpan(0, 0, 0, 0, 80);
			idle.Size = 128;
			idle.RowIndex = 8;
			idle.FramesCount = 8;
			idle.Priority = 5;
			idle.Loop = false;
			idle.HoldLastFrame = false;
			idle.OnFinish -= appear;
			idle.OnFinish += appear;
			this.AddAnimation (idle.Name, idle);
			idle = new Ultima.Elements.Strip ("appear");
			idle.Duration = new TimeSpan(0, 0, 0, 0, 60);
			idle.Size = 128;
			idle.RowIndex = 8;
			idle.FramesCount = 8;
			idle.Priority = 5;
			idle.Loop = false;
			idle.HoldLastFrame = false;
			idle.OnFinish -= appear;
			idle.OnFinish += appear;
			this.AddAnimation (idle.Name, idle);
			idle = new Ultima.Elements.Strip ("disappear");
			idle.Duration = new TimeSpan (0, 0, 0, 0, 60);
			idle.Size = 128;
			idle.RowIndex = 7;
			idle.FramesCount = 8;
			idle.Priority = 5;
			idle.Loop = false;
			idle.HoldLastFrame = false;
			idle.OnFinish -= disappear;
			idle.OnFinish += disappear;
			this.AddAnimation (idle.Name, idle);
			this.axe.Initialize ();
			// HP is set after base.Initialize, so this value of 35 wins over whatever the base
			// sets.
			base.Initialize ();
			this.HP = 35;
		}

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

		/// <summary>
		/// Detaching first keeps drawExtra from being subscribed twice if RegisterEvent is called
		/// more than once.
		/// </summary>
		public override void RegisterEvent()
		{
			GUI.DrawExtra -= drawExtra;
			GUI.DrawExtra += drawExtra;
		}

		public override void UnRegisterEvent()
		{
			GUI.DrawExtra -= drawExtra;
		}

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
			float actualdir = this.Transformation.Position.X - player.Transformation.Position.X;
			if (this.blood.CurrentAnimation == "hit") {
				this.blood.Update ();
			}
			axe.Update ();
			// When the player is dead or inactive, the boss loops the taunt from frame 2 and skips
			// all other logic.
			if (!player.IsAlive || !player.IsActive) {
				this.Play ("lol" );
				NextAnimation = "lol";
				NextFrame = 2;
				base.Update ();
				return;
			}
				Rectangle axebounds = axe.Transformation.CollisionRect;
			// axe.Collide is cleared on contact so one throw can hurt the player at most once.
			if (axebounds.Intersects (player.Transformation.CollisionRect) && axe.Collide) {
				player.GetHit (this);
				this.axe.Collide = false;
			}
			// Once the thrown axe passes either horizontal limit it is parked at the origin and
			// marked ReadyToGo, and the boss goes back to Attacking so the throw cycle can
			// restart.
			if (axe.Transformation.Position.X <= -(36) || axe.Transformation.Position.X >= (800 - 100)) {
				axe.Transformation.Position = new Vector2 (0, 0);
				this.Stop ();
				axe.Status = AxeStatus.ReadyToGo;
				this.State = State.Attacking;
			}

		
			// While knocked back or dying, the boss falls under a growing downward Movement until
			// Y passes 93, then is snapped back to Y 93. The usual state machine is skipped for
			// that frame.
			if (CurrentAnimation == "backdown" || CurrentAnimation == "death") {
				if (this.Transformation.Position.Y > 93) {
					// Only the death animation stops moving, slows to 150 ms per frame and drops
					// collision when it lands. Backdown keeps its movement and goes on to "stand".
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
						// Each frame adds 0.1 per elapsed millisecond to the vertical movement. At
						// 16 ms that is 1.6 per frame, so the initial -10 turns downward after
						// about 7 frames.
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
					fun = 0;
				}
				break;
				
			
			// Turns to face the axe while waiting. Overlap with it plays "catch", whose OnPlay
			// handler re-arms the axe as ReadyToGo.
			case State.Waiting:
				{float dir = this.Transformation.Position.X - axe.Transformation.Position.X;
				if (dir < 0) {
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
			case State.Attacking:
				if (Math.Abs (actualdir) <= 60) {
					if (actualdir < 0) {
						this.Transformation.Effects = SpriteEffects.None;
					} else {
						this.Transformation.Effects = SpriteEffects.FlipHorizontally;
					}
					if (this.CurrentAnimation != "axe" && this.CurrentAnimation != "throw") {
						this.Play ("axe");
						if(fun >=3){
							this.State = State.Special;
						}
					}		
				} else {
					base.Play ("walk");
					this.State = State.Chasing;
				}
				break;
			case State.Chasing:
				if (actualdir < 0) {
					this.Transformation.Effects = SpriteEffects.None;
				} else {
					this.Transformation.Effects = SpriteEffects.FlipHorizontally;
				}
				// Between 80 and 150 pixels the boss walks toward the player, and at 150 or more
				// it throws. Attacking keeps swinging within 60 pixels and goes back to chasing
				// beyond that.
				if (Math.Abs (actualdir) <= 80) {
					this.State = State.Attacking;									
				} 
				if (Math.Abs (actualdir) > 80) {
					if (Math.Abs (actualdir) >= 150) {
						base.Play ("throw");
						if (actualdir < 0) {
							toReach = (int)player.Transformation.Position.X +80;
							// Landing point is 80 pixels past the player, clamped to the range 51
							// to 521. Example: player at X 470 and boss to the left gives 550,
							// clamped to 521.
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
			case State.Dead:
		
				break;		
			}
			
			base .Update ();
		}

		/// <summary>
		/// The boss takes no damage while in Attacking or while the axe is in flight, so it can
		/// only be hurt between swings or after catching the axe.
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
			// One point comes off per accepted hit, and a "melee" hit takes a second point and
			// uses up one player ammo. HP is only reduced while above zero, so it never drops
			// below zero from here.
			if (this.HP > 0) {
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
			// Any hit sends the boss back to Chasing, unless HP has reached zero, in which case
			// the death branch below overrides this with Dead.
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

		public void onBackDownFrame(object sender, Ultima.EArgs.AnimationArgs e)
		{
			e.Sprite.Movement = Vector2.Zero;
		}

		public Vector2 getDirection()
		{
			if (Transformation.Effects == SpriteEffects.None) {
				return new Vector2 (1, 0);
			} else {
				return new Vector2 (-1, 0);
			}
		}

		public void activateHit(object sender, Ultima.EArgs.AnimationArgs e)
		{
			if (this.CurrentAnimation == "crouch_hit") {
				this.NextAnimation = "crouch";
				this.NextFrame = 1;
			}
			this.InCollision = false;
		}

		/// <summary>
		/// Runs at the throw strip's start-condition frame. The axe spawns 32 pixels to the side
		/// and 16 pixels above the boss, on the side set by its facing, and each throw counts
		/// toward the taunt.
		/// </summary>
		void onThrow(object sender, Ultima.EArgs.AnimationArgs e)
		{
			axe.Status = AxeStatus.Thrown;
			Vector2 dir;
			if (this.Transformation.Effects == SpriteEffects.FlipHorizontally) {
				dir = new Vector2 (32, -16);
			} else {
				dir = new Vector2 (-32, -16);
			}
			this.axe.Transformation.Position = this.Transformation.Position - dir;
			this.axe.Transformation.Effects = this.Transformation.Effects;
			axe.Collide = true;
			this.NextAnimation = "disappear";
			// fun counts attacks and throws. At 3 or more, the next close-range swing switches to
			// the Special taunt state, which resets the count after 4 seconds.
			fun += 1;
		}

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
		/// Teleports horizontally to the throw target computed in Update, then waits there in
		/// Waiting until the returning axe overlaps the boss.
		/// </summary>
		void disappear (object sender, Ultima.EArgs.AnimationArgs e) {
			this.NextAnimation = "appear";
			this.State = State.Waiting;
			this.Transformation.Position = new Vector2(toReach, this.Transformation.Position.Y);
		}
		
		/// <summary>
		/// Shared by "stand" and "appear". After "stand" the boss goes back to Attacking. After
		/// "appear" it holds the last frame of "recive" and keeps waiting for the axe.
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
		/// Draws the boss health frame, then one "hp" pip for each point of HP on Enemy[0], spaced
		/// 5 pixels apart, starting at X 120. A full 35 HP ends at X 290.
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
			fun += 1;
		}
	}
}
