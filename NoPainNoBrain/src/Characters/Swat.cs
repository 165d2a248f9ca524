/*
 * Drives an enemy that waits above the screen, slides down a rope once the controlling player is
 * within 150 units horizontally, then jumps, walks, moonwalks and fires until it is hit.
 * Initialize builds its own strips and two companion sprites, a rope and a blood splash. It must
 * run before LoadContent, Update or Draw, since all three use those companions. Update is a state
 * machine over State that goes Waiting, Chasing, Attacking, with Jumping returning to Attacking;
 * GetHit forces Dead from any state. The fire strips call fireWeapon through OnStartCondition,
 * which hits the player unless they are crouching.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Ultima;
using Ultima.Characters;
using static Ultima.Core;
using Ultima.EArgs;
using Ultima.Elements;
using Ultima_Platform;

namespace NoPainNoBrain.Characters
{
	public class Swat : PlatformEnemy
	{
		/// <summary>
		/// Update switches on this each frame. GetHit sets it to Dead whatever its previous value.
		/// </summary>
		public State State;
		
		/// <summary>
		/// Time gathered in Attacking since the last shot; it is compared with attackTime.
		/// </summary>
		TimeSpan currentTime;
		/// <summary>
		/// Delay before the next shot. Starting at zero makes the first Attacking update fire at
		/// once.
		/// </summary>
		TimeSpan attackTime;
		
		/// <summary>
		/// The rope sprite is drawn behind the enemy during the entry; the blood splash is placed
		/// and played by GetHit.
		/// </summary>
		AnimSprite rope;
		AnimSprite blood;
		
		private bool jump;
				
		public Swat() : base("swat") {
		}
		
		public Swat(string name, Vector2 position) : base(name, position) {
		}

		public override void Initialize()
		{
			Ground = 159f;
			// Collision box of 24x32 at offset (19,16) inside the 64-pixel frame.
			Transformation.BoundOffset = new Vector2(19f, 16f);
			Transformation.BoundSize = new Vector2(24f, 32f);
			
			Transformation.LayerDpth = 5;
			
			currentTime = TimeSpan.Zero;
			attackTime = TimeSpan.Zero;
			
			State = State.Waiting;
			
			Transformation.Effects = SpriteEffects.FlipHorizontally;
			
			this.jump = true;
			
			blood = new AnimSprite("blood") { Ground = 160f };
		
			Strip hit = new Strip("hit") {
				Duration = TimeSpan.FromMilliseconds(35),
				Size = 32,
				RowIndex = 0,
				FramesCount = 7,
				OverwriteSameAnim = true,
				Loop = false
			};
			
			blood.SetIdle(string.Empty);
			blood.AddAnimation(hit.Name, hit);
			
			blood.Transformation.Origin = new Vector2(16f, 16f);
			blood.Transformation.Size = 32;
			blood.Transformation.LayerDpth = 4;
			
			blood.Initialize();			

			// The rope sheet uses 160-pixel frames, with "entry" on row 0 and "fall" on row 1.
			// Each strip has 4 frames of 120 ms and holds its last frame.
			Strip ropeStrip = new Strip("entry") {
				Duration = TimeSpan.FromMilliseconds(120),
				Size = 160,
				RowIndex = 0,
				FramesCount = 4,
				Priority = 1,
				HoldLastFrame = true,
				Loop = false,
				OverwriteSameAnim = false
			};
			
			rope = new AnimSprite("rope");
			rope.AddAnimation(ropeStrip.Name, ropeStrip);
			
			ropeStrip = new Strip("fall") {
				Duration = TimeSpan.FromMilliseconds(120),
				Size = 160,
				RowIndex = 1,
				FramesCount = 4,
				Priority = 2,
				HoldLastFrame = true,
				Loop = false,
				OverwriteSameAnim = false
			};
						
			rope.AddAnimation(ropeStrip.Name, ropeStrip);
			
			rope.SetIdle(string.Empty);
				
			rope.Transformation.Origin = new Vector2(80f, 80f);
			rope.Transformation.Size = 160;
			rope.Transformation.LayerDpth = 5.5f;
			
			rope.Initialize();
			
			Strip idle = new Strip("idle") {
				Duration = TimeSpan.FromMilliseconds(70),
				Size = 64,
				RowIndex = 0,
				FramesCount = 4,
				Priority = 2,
				Loop = true,
				OverwriteSameAnim = false
			};
			
			AddAnimation(idle.Name, idle);
			SetIdle("idle");

			Strip walk = new Strip("walk") {
				Duration = TimeSpan.FromMilliseconds(100),
				Size = 64,
				RowIndex = 1,
				FramesCount = 5,
				Priority = 3,
				Loop = false,
				Movement = new Vector2(30, 0)
			};
			
			AddAnimation(walk.Name, walk);
						
			Strip jump = new Strip("jump") {
				Duration = TimeSpan.FromMilliseconds(100),
				Size = 64,
				RowIndex = 4,
				FramesCount = 1,
				Priority = 3,
				Loop = false,
				Movement = new Vector2(-10, 20)
			};
			
			AddAnimation(jump.Name, jump);
			
			Strip moonwalk = new Strip("moonwalk") {
				Duration = TimeSpan.FromMilliseconds(100),
				Size = 64,
				RowIndex = 2,
				FramesCount = 6,
				Priority = 3,
				Loop = false,
				Movement = new Vector2(-23, 0)
			};
			
			AddAnimation(moonwalk.Name, moonwalk);
			
			// The movement (0,30) moves the enemy down during Chasing until Y reaches 119.
			Strip slide = new Strip("slide") {
				Duration = TimeSpan.FromMilliseconds(100),
				Size = 64,
				RowIndex = 5,
				FramesCount = 1,
				Priority = 1,
				LayerDepht = 0.4f,
				Loop = false,
				HoldLastFrame = true,
				Movement = new Vector2(0, 30)
			};
			
			AddAnimation(slide.Name, slide);
			
			// Same frame as "slide" but without movement; the SetIdle below makes it the resting
			// pose.
			Strip idleslide = new Strip("idleslide") {
				Duration = TimeSpan.FromMilliseconds(100),
				Size = 64,
				RowIndex = 5,
				FramesCount = 1,
				Priority = 1,
				LayerDepht = 0.4f,
				Loop = false,
				HoldLastFrame = true
			};
			
			AddAnimation(idleslide.Name, idleslide);
			
			Strip fire = new Strip("fire") {
				Duration = TimeSpan.FromMilliseconds(100),
				Size = 64,
				RowIndex = 3,
				FramesCount = 4,
				Priority = 4,
				LayerDepht = 0.4f,
				Loop = false,
				HoldLastFrame = false,
				StartCondition = 2
			};
			
			fire.OnStartCondition -= fireWeapon;
			fire.OnStartCondition += fireWeapon;

			AddAnimation(fire.Name, fire);
			
			Strip slidefire = new Strip("slidefire") {
				Duration = TimeSpan.FromMilliseconds(80),
				Size = 64,
				RowIndex = 5,
				FramesCount = 4,
				Priority = 2,
				LayerDepht = 0.4f,
				Loop = false,
				StartCondition = 3
			};
			
			slidefire.OnStartCondition -= fireWeapon;
			slidefire.OnStartCondition += fireWeapon;
			
			AddAnimation(slidefire.Name, slidefire);
			
			Strip death = new Strip("death") {
				Duration = TimeSpan.FromMilliseconds(240),
				Size = 64,
				RowIndex = 4,
				FramesCount = 4,
				Priority = 7,
				Loop = false,
				HoldLastFrame = true,
				Movement = new Vector2(-20f, -10f)
			};
			
			death.OnPlay -= backDown;			
			death.OnPlay += backDown;

			AddAnimation(death.Name, death);
			
			// Overrides the "idle" set above, so until Jumping lands and restores "idle", the
			// resting pose is the slide frame.
			SetIdle("idleslide");
			
			base.Initialize();
			
			HP = 1;
			
			// Starts at Y -64, so the slide to 119 in Chasing comes in from above.
			Transformation.Position = new Vector2(Transformation.Position.X, -64f);
			
			// The rope sits one unit right of the enemy at a fixed height of 85.
			rope.Transformation.Position = new Vector2(Transformation.Position.X + 1f, 85f);
		}

		public override void LoadContent()
		{
			// The companion sprites are loaded here because the base class only loads the enemy's
			// own content.
			blood.LoadContent();
			
			rope.LoadContent();
			
			base.LoadContent();
		}
		
		public override void Draw ()
		{
			// The rope draws before the enemy; the blood draws only while its "hit" strip is
			// current.
			rope.Draw();
			rope.Debug();
			
			base.Draw ();
			
			if (blood.CurrentAnimation == "hit") {
				blood.Draw();
			}
		}

		public override void Update()
		{
			PlayerChar target =	EntityManager.Players[InputManager.ControllingPlayer[0].Value];
			
			// A positive value means the enemy is to the right of the target.
			float distance = Transformation.Position.X - target.Transformation.Position.X;
			
			if (blood.CurrentAnimation == "hit") {
				blood.Update();
			}
			
			switch (State)
			{
					case State.Waiting:
						
							// Triggers the rope entry and the slide once, then leaves Waiting.
							if (Math.Abs(distance) < 150f)
							{
								Stop();
								
								rope.Play("entry");
								
								Play("slide");
								
								State = State.Chasing;
							}
						
						break;
						
					case State.Attacking:
					
							// The jump only starts while the slide pose is current, so it happens
							// once after landing from the rope. For example, a distance of 120
							// starts it and 170 does not.
							if (Math.Abs(distance) < 150f || Math.Abs(distance) > 200f )
							{
								if (CurrentAnimation == "idleslide")
								{
									Play("jump");
									
									State = State.Jumping;
								}
								
								// Moonwalk needs the "idle" pose, which only exists after the jump
								// has landed. It is also limited by the enemy's position against
								// the camera X plus or minus 150, depending on facing.
								if (Math.Abs(distance) < 75f && IdleAnimation == "idle")
								{
									if (Transformation.Effects == SpriteEffects.None && Transformation.Position.X > Camera.Position.X - 150f)
									{
										Play("moonwalk");
									}
									
									if (Transformation.Effects == SpriteEffects.FlipHorizontally && Transformation.Position.X < Camera.Position.X + 150f)
									{
										Play("moonwalk");
									}
								}
							}
						
							// Closes in when the player is more than 180 away, but only after
							// landing.
							if (Math.Abs(distance) > 180f && IdleAnimation == "idle")
							{
								Play("walk");
							}							
							
							// Faces the player: unflipped when the player is to the right.
							if (distance < 0f)
							{
								Transformation.Effects = SpriteEffects.None;
							}
							else
							{
								Transformation.Effects = SpriteEffects.FlipHorizontally;
							}

							currentTime+=GTime.ElapsedGameTime;
							
							if (currentTime >= attackTime)
							{
								// While on the rope it fires "slidefire"; after landing it fires
								// "fire" and queues "idle" to follow.
								if (CurrentAnimation == "idleslide") {
									Play("slidefire");
								}

								if (CurrentAnimation == "idle") {
									Play("fire");
									NextAnimation = "idle";
								}								
								
								currentTime = TimeSpan.Zero;
								
								// Random.Next excludes its upper bound, so the delay ranges from
								// 1200 to 1899 ms.
								attackTime = TimeSpan.FromMilliseconds(500 + new Random().Next(700, 1400));
							}
							
						break;
						
					case State.Chasing:
						
							// Clamps at 119 so a frame that overshoots does not carry the enemy
							// lower. Stop then drops back to the resting pose.
							if (Transformation.Position.Y >= 119)
							{
							    Animation.Movement = Vector2.Zero;

								Transformation.Position = new Vector2(Transformation.Position.X, 119);

								State = State.Attacking;

								Stop();
							}

						break;
						
					case State.Jumping:

							// Lands at 125, restores the normal timing and idle, then resumes
							// Attacking.
							if (Transformation.Position.Y > 125)
							{
								Animation.Movement = Vector2.Zero;
								
								Animation.Duration = TimeSpan.FromMilliseconds(100);
								
								Transformation.Position = new Vector2(Transformation.Position.X, 125);

								Stop();
								
								Play("idle");
								
								SetIdle("idle");
								
								State = State.Attacking;
							}
							else
							{
								if (Animation.Movement.Y != 0)
								{
									// Gravity: with a 16 ms frame, Movement.Y grows by 0.8 each
									// update.
									Animation.Movement += Vector2.UnitY * 0.05f * GTime.ElapsedGameTime.Milliseconds;
								}
							}
							
						break;
						
					case State.Dead:
							// Only the "death" strip moves the body; the fall rate is twice the
							// rate used while jumping.
							if (CurrentAnimation == "death")
							{
									if (Transformation.Position.Y > 125)
									{
										Animation.Movement = Vector2.Zero;
										
										Animation.Duration = TimeSpan.FromMilliseconds(150);
										
										// Once the body has landed it stops being collidable.
										InCollision = false;
										
										Transformation.Position = new Vector2(Transformation.Position.X, 125);
									}
									else
									{
											if (CurrentAnimation == "death") {
												UpdateAnimation();
											}
											
											if (Animation.Movement.Y != 0)
											{
												Animation.Movement += Vector2.UnitY * 0.1f * GTime.ElapsedGameTime.Milliseconds;
											}
									}
									
									// Returning here skips rope.Update and the later base.Update,
									// so base.Update runs once per frame.
									base.Update();
									
									return;
							}
							
						break;
				}

				rope.Update();
			
				base.Update();
		}
			
		public override void GetHit (PlayerChar player)
		{
			// A single hit kills, since HP starts at 1.
			InCollision = true;
			
			HP--;

			State = State.Dead;
						
			if (Transformation.Position.X < player.Transformation.Position.X) {
				Transformation.Effects = SpriteEffects.None;
			} else {
				Transformation.Effects = SpriteEffects.FlipHorizontally;
			}
			
			// A melee hit uses up one of the player's ammo.
			if (player.CurrentAnimation == "melee") {
				player.Ammo -=1;
			}
			
			// The blood is centred on the player's active rectangle; for a rectangle of
			// (100,80,20,40) it lands at (110,100).
			blood.Transformation.Position = new Vector2(player.ActiveRect.X + player.ActiveRect.Width / 2, player.ActiveRect.Y + player.ActiveRect.Height / 2);
			blood.Play("hit");
			Play("death");
			
			// Raises the draw layer by 3 on every call.
			Transformation.LayerDpth+=3;

			AudioManager.Play("light_hit", player.A_Listener, player.A_Emitter);
		}
		
		/// <summary>
		/// Runs when "death" starts and sets the strip's movement to (-20,-10), the same value the
		/// strip is created with.
		/// </summary>
		public void backDown(object sender, AnimationArgs e)
		{
			getDirection();
			
			e.Sprite.Movement = new Vector2(-20f, -10f);
		}
		
		/// <summary>
		/// Sets the movement of the "bite" animation when invoked.
		/// </summary>
		public void onBite(object sender, AnimationArgs e)
		{
			Animations["bite"].Movement = new Vector2(50f, -30f);
		}
		
		/// <summary>
		/// Stops the sprite's movement for the current strip.
		/// </summary>
		public void onBackDownFrame(object sender, AnimationArgs e)
		{
			e.Sprite.Movement = Vector2.Zero;
		}
	
		/// <summary>
		/// An unflipped sprite faces +X, which matches Update leaving the sprite unflipped when the
		/// player is to its right.
		/// </summary>
		public Vector2 getDirection()
		{
			if(Transformation.Effects == SpriteEffects.None)
		    		return Vector2.UnitX;
					
			return new Vector2(-1, 0);
		}
		
		/// <summary>
		/// Queues "crouch" from frame 1 after "crouch_hit", and clears InCollision either way.
		/// </summary>
		public void activateHit(object sender, AnimationArgs e)
		{
			if (CurrentAnimation == "crouch_hit") {
				NextAnimation = "crouch";
				NextFrame = 1;
			}
			
			InCollision = false;
		}
		
		/// <summary>
		/// The shot hits the controlling player unless their current animation is "crouch" or
		/// "crouch_punch".
		/// </summary>
		void fireWeapon (object sender, AnimationArgs e)
		{
			PlayerChar player = EntityManager.Players[InputManager.ControllingPlayer[0].Value];
			
			if (player.CurrentAnimation != "crouch" && player.CurrentAnimation != "crouch_punch") {
				player.GetHit(this);
			}
		}
	}
}
