/*
 * Drives a boss enemy that chases the controlling player and attacks them, and that can only be
 * damaged while it rests. Initialize builds the animation strips, the blood effect, the crate and
 * the health-bar sprite. Each Update moves the blood and the crate and resolves crate collisions.
 * It then handles the knock-back or death arc, and otherwise runs a Chasing/Waiting state machine
 * in which each dash attack adds fatigue. GetHit applies damage and picks the reaction animation,
 * and drawExtra draws one health pip per HP through the GUI event hooked in RegisterEvent.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Ultima;
using Ultima.Characters;
using Ultima.Elements;
using static Ultima.Core;

using Ultima_Platform;

namespace NoPainNoBrain.Characters {
	public class Boss3 : PlatformEnemy {
		public State State;

		private Crate crate;

		/// <summary>
		/// fatigueTime counts time spent resting in the Waiting state, and GetHit also pushes it
		/// forward.
		/// </summary>
		private TimeSpan fatigueTime,
		    attackTime;

		private AnimSprite blood;

		/// <summary>
		/// fatigue counts dash attacks (slide or jump_kick) made while chasing, and reaching 6
		/// switches the boss to Waiting.
		/// </summary>
		private int chargeCounter,
		    fatigue;

		/// <summary>
		/// jump allows only one dash attack until the boss reaches a wall. startFlipped makes the
		/// first chasing frame face the sprite unflipped.
		/// </summary>
		private bool jump,
		    startFlipped;

		public Boss3() : base("boss3") {}
		public Boss3(string name, Vector2 position) : base(name, position) {}

		public override void Initialize() {
			Ground = 162;

			Transformation.BoundOffset = new Vector2(48, 64);
			Transformation.BoundSize = new Vector2(32, 32);
			Transformation.LayerDpth = 5f;
			Transformation.Effects = SpriteEffects.FlipHorizontally;

			fatigueTime = attackTime = TimeSpan.Zero;
			jump = startFlipped = false;

			Transformation.Position = new Vector2(300, 93);
			State = State.Chasing;
			chargeCounter = 0;
			fatigue = 0;
			crate = new Crate();

			var healthBar = new Sprite("healthBoss3");
			healthBar.Transformation.Position = new Vector2(101, 190);
			GUI.AddGeneric("boss3", healthBar);

			blood = new AnimSprite("blood");
			Strip hitBlood = new Strip("hit");
			hitBlood.Duration = new TimeSpan(0, 0, 0, 0, 35);
			hitBlood.Size = 32;
			hitBlood.RowIndex = 0;
			hitBlood.FramesCount = 7;
			// Replaying "hit" restarts the splash even when it is already running, so rapid hits
			// each show blood.
			hitBlood.OverwriteSameAnim = true;
			hitBlood.Loop = false;
			blood.Ground = 160;
			blood.SetIdle(string.Empty);
			blood.AddAnimation(hitBlood.Name, hitBlood);
			blood.Transformation.Origin = new Vector2(16, 16);
			blood.Transformation.Size = 32;
			blood.Transformation.LayerDpth = 4f;
			blood.Initialize();

			Strip anim = new Strip("idle");
			anim.Duration = new TimeSpan(0, 0, 0, 0, 70);
			anim.Size = 128;
			anim.RowIndex = 0;
			anim.FramesCount = 4;
			anim.Loop = true;
			AddAnimation(anim.Name, anim);
			SetIdle("idle");

			anim = new Strip("walk");
			anim.Duration = new TimeSpan(0, 0, 0, 0, 70);
			anim.Size = 128;
			anim.RowIndex = 1;
			anim.FramesCount = 8;
			anim.Priority = 1;
			anim.Loop = false;
			anim.Movement = new Vector2(60, 0);
			AddAnimation(anim.Name, anim);

			anim = new Strip("punch");
			anim.Duration = new TimeSpan(0, 0, 0, 0, 100);
			anim.Size = 128;
			anim.RowIndex = 2;
			anim.FramesCount = 7;
			anim.Priority = 2;
			anim.LayerDepht = 0.4f;
			anim.Loop = false;
			anim.HoldLastFrame = false;
			// The punch can only land on frame 5, through a 15x15 active rectangle offset from the
			// sprite.
			anim.StartCollisionFrame = 5;
			anim.EndCollisionFrame = 5;
			anim.ActiveRect = new Rectangle(0 , 0, 15, 15);
			anim.ActiveOffset = new Vector2(26, 32); 
			AddAnimation(anim.Name, anim);

			anim = new Strip("slide");
			anim.Duration = new TimeSpan(0, 0, 0, 0, 150);
			anim.Size = 128;
			anim.RowIndex = 3;
			anim.FramesCount = 5;
			anim.Priority = 2;
			anim.LayerDepht = 0.4f;
			anim.Loop = false;
			anim.HoldLastFrame = false;
			anim.Movement = new Vector2(70, 0);
			anim.StartCollisionFrame = 0;
			anim.EndCollisionFrame = 5;
			anim.ActiveRect = new Rectangle(0, 0, 35, 15);
			anim.ActiveOffset = new Vector2(6, 42);
			AddAnimation(anim.Name, anim);

			anim = new Strip("jump_kick");
			anim.Duration = new TimeSpan(0, 0, 0, 0, 120);
			anim.Size = 128;
			anim.RowIndex = 4;
			anim.FramesCount = 6;
			anim.Priority = 2;
			anim.LayerDepht = 0.4f;
			anim.Loop = false;
			anim.HoldLastFrame = false;
			anim.Movement = new Vector2(70, 0);
			anim.StartCollisionFrame = 0;
			anim.EndCollisionFrame = 6;
			anim.ActiveRect = new Rectangle(0, 0, 35, 15);
			anim.ActiveOffset = new Vector2(6, 32);
			AddAnimation(anim.Name, anim);

			anim = new Strip("hit");
			anim.Duration = new TimeSpan(0, 0, 0, 0, 100);
			anim.Size = 128;
			anim.RowIndex = 5;
			anim.FramesCount = 3;
			anim.Priority = 5;
			anim.Loop = false;
			anim.HoldLastFrame = false;
			// Removing the handler before adding it keeps a second Initialize from subscribing it
			// twice.
			anim.OnFinish -= activateHit; anim.OnFinish += activateHit;
			AddAnimation(anim.Name, anim);

			anim = new Strip("backdown");
			anim.Duration = new TimeSpan(0, 0, 0, 0, 120);
			anim.Size = 128;
			anim.RowIndex = 6;
			anim.FramesCount = 7;
			anim.Priority = 6;
			anim.Loop = false;
			anim.HoldLastFrame = false;
			anim.Movement = new Vector2(-20, -10);
			// At frame 4 the OnStartCondition handler zeroes movement, so the knock-back drift
			// stops partway through the strip.
			anim.StartCondition = 4;
			anim.OnFinish -= activateHit; anim.OnFinish += activateHit;
			anim.OnPlay -= backDown; anim.OnPlay += backDown;
			anim.OnStartCondition -= onBackDownFrame; anim.OnStartCondition += onBackDownFrame;
			AddAnimation(anim.Name, anim);
			anim = new Strip("death");
			anim.Duration = new TimeSpan(0, 0, 0, 0, 240);
			anim.Size = 128;
			// Death reuses the backdown sprite row, but it plays only 5 frames and holds the last
			// one.
			anim.RowIndex = 6;
			anim.FramesCount = 5;
			anim.Priority = 7;
			anim.Loop = false;
			anim.HoldLastFrame = true;
			anim.Movement = new Vector2(-20, -10);
			anim.OnPlay -= backDown; anim.OnPlay += backDown;
			AddAnimation(anim.Name, anim);
			anim = new Strip("rest");
			anim.Duration = new TimeSpan(0, 0, 0, 0, 100);
			anim.Size = 128;
			anim.RowIndex = 7;
			anim.FramesCount = 4;
			anim.Priority = 1;
			anim.Loop = false;
			anim.HoldLastFrame = false;
			AddAnimation(anim.Name, anim);
			crate.Initialize();
			base.Initialize();
			HP = 35;
		}
		
		/// <summary>
		/// Resets the same runtime fields as Initialize, but keeps the strips, blood sprite and
		/// crate that were built there.
		/// </summary>
		public override void Restart () {
			fatigueTime = attackTime = TimeSpan.Zero;
			jump = false;
			startFlipped = false;
			Transformation.Position = new Vector2(300, 93);
			Transformation.Effects = SpriteEffects.FlipHorizontally;
			State = State.Chasing;
			chargeCounter = 0;
			fatigue = 0;
			Transformation.LayerDpth = 5f;
			
			HP = 35;
			base.Restart();
		}

		public override void LoadContent() {
			blood.LoadContent();
			crate.LoadContent();
			base.LoadContent();
		}

		public override void RegisterEvent() {
			GUI.DrawExtra -= drawExtra; GUI.DrawExtra += drawExtra;
		}

		public override void UnRegisterEvent() {
			GUI.DrawExtra -= drawExtra;
		}

		public override void Draw() {
			base.Draw();
			if (blood.CurrentAnimation == "hit") { blood.Draw(); }
			crate.Draw();
		}

		public override void Debug() {
			crate.Debug();
			base.Debug();
		}

		public override void Update() {
			// distance is the boss X minus the player X, so a positive value means the player is
			// to the left of the boss.
			PlayerChar player = EntityManager.Players[InputManager.ControllingPlayer[0].Value];
			float distance = Transformation.Position.X - player.Transformation.Position.X;

			if (blood.CurrentAnimation == "hit") { blood.Update(); }
			crate.Update();
			// When the player is dead or inactive, only the crate, the blood and the base update
			// run, and the AI is skipped.
			if (!player.IsAlive || !player.IsActive) { base.Update(); return; }

			// A crate thrown back at the boss damages it, but GetHit ignores the hit while the
			// boss is Chasing.
			if (crate.Status == CrateStatus.BackToHim) {
				if (crate.Transformation.CollisionRect.Intersects(Transformation.CollisionRect)) {
					crate.Status = CrateStatus.Particle;
					GetHit(player);
				}
			}
			// Clearing Collide means a crate can hurt the player only once.
			if (crate.Transformation.CollisionRect.Intersects(player.Transformation.CollisionRect) && crate.Collide) {
				crate.Status = CrateStatus.Particle;
				player.GetHit(this);
				crate.Collide = false;
			}
			// During knock-back or death the AI is skipped. Y = 93 is the floor, and anything
			// below it is snapped back.
			if (CurrentAnimation == "backdown" || CurrentAnimation == "death") {
				if (Transformation.Position.Y > 93) {
					// Only death stops movement and collision on landing, so the corpse stays on
					// the floor.
					if (CurrentAnimation != "backdown") {
						Animation.Movement = Vector2.Zero;
						Animation.Duration = TimeSpan.FromMilliseconds (150);
						InCollision = false;
					}
					Transformation.Position = new Vector2(Transformation.Position.X, 93);
				}
				else { 
					if (CurrentAnimation == "death") { UpdateAnimation(); }
					if (Animation.Movement.Y != 0) {
						// This adds gravity. With 16 ms frames Movement.Y grows by 1.6 per update,
						// so the -10 lift turns downward after about seven updates (-10 + 7*1.6 =
						// 1.2).
						Animation.Movement += Vector2.UnitY * 0.1f * GTime.ElapsedGameTime.Milliseconds;
					}
				}
				base.Update();
				return;
			}
			// InCollision stays set only while a hit reaction plays, and activateHit clears it
			// when that ends.
			if(CurrentAnimation != "hit" && CurrentAnimation != "crouch_hit" && CurrentAnimation != "backdown") {
				InCollision = false;
			}
			if (!player.IsAlive) { State = State.Waiting; }
			switch (State) {
				case State.Waiting:
					Play("rest");
					fatigueTime += GTime.ElapsedGameTime;
					// A rest lasts 8 seconds of game time, minus one second for each hit taken
					// (see GetHit).
					if (fatigueTime >= TimeSpan.FromSeconds(8)) {
						State = State.Chasing;
						fatigueTime = TimeSpan.Zero;
						fatigue = 0;
					}
					break;
				case State.Chasing:
					if (!startFlipped) {
						startFlipped = true;
						Transformation.Effects = SpriteEffects.None;
					}
					// The change to Waiting takes effect next Update, and this frame still
					// finishes the chase logic.
					if (fatigue == 6) { State = State.Waiting; }
					Play("walk");
					// At either wall the boss turns around and re-arms its dash attack.
					if (Transformation.Position.X <= 121) {
						Transformation.Effects = SpriteEffects.None;
						jump = false;
					}
					if (Transformation.Position.X >= 568) {
						Transformation.Effects = SpriteEffects.FlipHorizontally;
						jump = false;
					}
					// When the player hugs a wall, the boss closes in and punches within 30 px
					// instead of dashing.
					if (player.Transformation.Position.X <= 127 || player.Transformation.Position.X >= 548) {
						if (Math.Abs(distance) <= 30) {
							if (distance < 0) { Transformation.Effects = SpriteEffects.None; }
							else{ Transformation.Effects = SpriteEffects.FlipHorizontally; }
							Play("punch");
						}
					}
					else if (!jump) {
						// The boss dashes only when the player is within 110 px and in front of
						// it. FlipHorizontally faces left, toward positive distance.
						if (distance <= 110 && distance > 0 && Transformation.Effects == SpriteEffects.FlipHorizontally) {
							// Next(9) returns 0 to 8, so values 5 to 8 give jump_kick 4 times in 9
							// and slide 5 times in 9.
							if (new Random().Next(9) >= 5) { Play("jump_kick"); }
							else { Play("slide"); }
							fatigue++;
							jump = true;
						}
						if (distance >= -110 && distance < 0 && Transformation.Effects == SpriteEffects.None) {
							if (new Random().Next(9) >= 5) { Play("jump_kick"); }
							else { Play("slide"); }
							fatigue++;
							jump = true;
						}
					}
					break;
				case State.Attacking:
					break;
				case State.Jumping:
					break;
				case State.Special:
					break;
				case State.Dead:
					break;
			}
			base.Update();
		}
		
		public override void GetHit(PlayerChar player) {
			// The boss is invulnerable while chasing, so the player has to wait for a rest to deal
			// damage.
			if (State == State.Chasing) { return; }
			InCollision = true;
			chargeCounter = 0;
				// Each hit during a rest moves fatigueTime forward one second. Three hits end an 8
				// second rest after 5 seconds.
				if (State == State.Waiting) { fatigueTime += TimeSpan.FromSeconds(1); }
				if (HP > 0) {
					// The blood splash is centred on the player's active attack rectangle.
					blood.Transformation.Position =	new Vector2(player.ActiveRect.X + player.ActiveRect.Width / 2, player.ActiveRect.Y + player.ActiveRect.Height / 2);
					blood.Play("hit");
					HP -= 1;
				}
				AudioManager.Play("heavy_hit", player.A_Listener, player.A_Emitter);
			// The boss turns to face the player who hit it.
			if (Transformation.Position.X < player.Transformation.Position.X) { Transformation.Effects = SpriteEffects.None; }
			else { Transformation.Effects = SpriteEffects.FlipHorizontally; }
			if (player.CurrentAnimation == "crouch_punch") { Play("hit"); }
			else if (player.CurrentAnimation == "kick" || player.CurrentAnimation == "melee" || player.CurrentAnimation == "heavy") {
				if (player.CurrentAnimation == "melee") {
					if (HP > 0) { HP -= 1; }
					player.Ammo--;
				}
				Play("backdown");
			}
			else { Play("hit"); }

			// Death raises the layer depth so the corpse draws at a different depth from before.
			if (HP <= 0) {
				Play("death");
				State = State.Dead;
				Transformation.LayerDpth += 3f;
			}
		}

		public void backDown(object sender, Ultima.EArgs.AnimationArgs e) {
			getDirection();
			// Each knock-back starts with the same upward drift, which gravity in Update then
			// bends down.
			e.Sprite.Movement = new Vector2(-20, -10);
		}
		public void onBackDownFrame(object sender, Ultima.EArgs.AnimationArgs e) {
			e.Sprite.Movement = Vector2.Zero;
		}

		public Vector2 getDirection() {
			if (Transformation.Effects == SpriteEffects.None) {
				return new Vector2(1, 0);
			}
			return new Vector2(-1, 0);
		}

		/// <summary>
		/// It runs when hit or backdown finishes and ends the hit window. A crouch_hit resumes at
		/// frame 1 of crouch.
		/// </summary>
		public void activateHit(object sender, Ultima.EArgs.AnimationArgs e) { 
			if (CurrentAnimation == "crouch_hit") {
				NextAnimation = "crouch";
				NextFrame = 1;
			}
			InCollision = false;
		}

		private void drawExtra(object sender, EventArgs e) {
			// The pips follow EntityManager.Enemy[0] rather than this instance.
			EnemyChar boss = EntityManager.Enemy[0];
			GUI.Generics["boss3"].Draw();
			Vector2 pos = new Vector2(120, 201);
			// There is one pip per HP, 5 px apart from x = 120. At the full 35 HP the last pip is
			// at x = 290.
			for (int i = 1; i <= boss.HP; i++) {
				GUI.Generics["hp"].Draw(pos);
				pos += Vector2.UnitX * 5;
			}
		}
	}
}
