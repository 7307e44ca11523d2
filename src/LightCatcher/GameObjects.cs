using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using System.Linq;

namespace LightCatcher
{
    /// <summary>
    /// A simple class representing an Object only for this game.
    /// This is a very straightforward class that doesn't derive from anything.
    /// </summary>
    public class obj_t
    {
        public Texture2D sprite;            ///< Sprite to use for this object
        public Vector2 pos;                 ///< Position of this object
        public float rotation;              ///< Rotation of the object
        public Vector2 center;              ///< Center about which the object rotates
        public Vector2 velocity;            ///< Velocity of the object
        public bool alive;                  ///< Indicates whether or not the object is alive and should be updated/drawn
        public float scale;                 ///< Scale of the object
        public Color color;                 ///< Alpha of the object, only really useful for dying objects
        public byte alphaSubtract;          ///< The amount of transparency to subtract with each frame (0-255)
        public Rectangle collisionRect;     ///< A rectangle set to this object's location that test collisions against other overlapping objects
        public int dying;                   ///< The state of an object's death. Use -1 for no death landed on yet.
                                            ///< 0 indicates that this object was killed from some manual source, not collision.
                                            ///< 1 indicates the object collided and died on its own.
        public byte wild;                   ///< Lets us know which color this object should animate for a cycle using the 'dying' index.
        public pu powerup;                  ///< An enum for type of powerup we're dealing with (color or attribute powerups)
        public byte powerIndex;             ///< The in-game index of this specific powerup.
        
        public obj_t(Texture2D tex)
        {
            rotation = 0;
            pos = Vector2.Zero;
            sprite = tex;
            // Integer division: for an odd-sized sprite the centre is rounded down by half a
            // pixel.
            center = new Vector2(sprite.Width / 2, sprite.Height / 2);
            velocity = Vector2.Zero;
            scale = 1;
            color = Color.White;
            alphaSubtract = 0;
            // A 1x1 rectangle at 0,0 stays in place until the caller moves it to the sprite's
            // position.
            this.collisionRect.Height = this.collisionRect.Width = 1;
            this.dying = -1;

            /// Dead by default.
            this.alive = false;
            this.wild = 0;
            this.powerIndex = 0;
        }
    }

    /// <summary>
    /// This class extends our obj_t class to allow Player specific objects to perform
    /// better with the game's Player-Box-Bricks model.
    /// </summary>
    public class playerObj : obj_t
    {
        public obj_t[] bricks;                  ///< A list of the player's bricks that fly around the player.
        public obj_t box;                       ///< The player's box object.
        public obj_t lamp;                      ///< The player's lamp object.
        public GamePadState gamepadState;       ///< The player's controller state.
        public GamePadState prevgamepadState;   ///< The player's controller state on previous game updates.
        public PlayerIndex playerIndex;         ///< The player's controller index.
        public int score;                       ///< The player's points in the game.
        public int totalScore;                  ///< The number of points to decrement from total score during intro animation.
        public bool draining;                   ///< Indicates whether the player's box is draining the player's lamp.
        public Rectangle playerColRect;         ///< The player's collision rectangle.
        public Microsoft.Xna.Framework.GamerServices.SignedInGamer signedInGamer; ///< The player's signed in gamer object.
        public bool signedIn;                       ///< Indicates whether or not the player is signed in.
        public Microsoft.Xna.Framework.GamerServices.GamerProfile profile; ///< The player's GamerProfile object.
        public int vibrationTimer;              ///< The number of cycles left to hold a specific vibration.


        public playerObj(Texture2D tex)
            : base(tex)
        {
            rotation = 0;
            pos = Vector2.Zero;
            center = new Vector2(sprite.Width / 2, sprite.Height / 2);
            velocity = Vector2.Zero;
            scale = 1;
            color = Color.White;
            alphaSubtract = 0;
            this.collisionRect.Height = this.collisionRect.Width = 1;
            this.playerColRect.Height = this.playerColRect.Width = 1;
            this.dying = -1;

            /// Player is dead by default.
            this.alive = false;
            // Three brick slots are allocated but left null; the caller must fill them before use.
            this.bricks = new obj_t[3];
            this.wild = 0;
            this.score = this.totalScore = 0;
            this.draining = false;
            
            /// Let each player be unsigned in at the start.
            this.signedIn = false;
            this.vibrationTimer = 0;
        }


        /// <summary>
        /// Here we actually communicate our vibration wishes to the XNA framework.
        /// We decrement the vibration timer continually so we can give another command
        /// only when our timer is empty.
        /// </summary>
        /// <param name="left">The left motor's speed 0-1</param>
        /// <param name="right">The right motor speed 0-1</param>
        /// <param name="timeInTics">The amount of game ticks to actually run the vibration for</param>
        public void SetVibration(float left, float right, int timeInTics)
        {
            // A new vibration only replaces one that runs longer than the remaining ticks, or when
            // zero ticks are asked for; zero is the way to force a stop through.
            if (timeInTics > this.vibrationTimer || timeInTics == 0)
            {
                this.vibrationTimer = timeInTics;
                GamePad.SetVibration(this.playerIndex, left, right);
            }
        }
    }

    /// <summary>
    /// This is a representation of a wire particle connected to the player's box.
    /// These guys are the backbone of the game: it's all about how to control these things.
    /// </summary>
    public class wireParticle : obj_t
    {
        public playerObj owner;             ///< Player that owns this particle
        public int set;                     ///< Which set of particles it should move to on the player's box
        public Vector2 target;              ///< Target where it should go in the player's box
        public int inQueue;                 ///< How long to wait in the queue before joining others in processing
        public int wait;                    ///< How long to wait after leaving the queue and before moving into box
        private int phase;                  ///< Phase of the incremental stages of the particle's mission
    
        public wireParticle[] friends;      ///< Friends of this wireParticle in the holding queue with it.

        public wireParticle(Texture2D tex, playerObj own, int queueWait, Vector2 targ) : base (tex)
        {
            // Both friend slots are null until the caller links the set; MoveToBox dereferences
            // them from phase 3 on.
            friends = new wireParticle[2];
            owner = own;
            pos = owner.pos;
            // The new particle starts 10 pixels below its owner.
            pos.Y += 10;
            set = 0; 
            inQueue = 0;
            alive = true;
            target = targ;
            wait = queueWait;
            phase = 0;
        }

        /// <summary>
        /// This is the workhorse of the game. It's the movement AI for each wireParticle object
        /// that will decide what to do to move the particle from point A to point B no matter what
        /// movement options each particle has.
        /// </summary>
        /// <param name="powerupMode">Indicates a powerup is active, which can cause this function to check for extra points.</param>
        /// <returns>An integer representing colors and point happenings to play as sound effects.</returns>
        public byte MoveToBox(pu powerupMode)
        {
            /// Moving to the left hand side
            if (target.X < 500)
            {
                // Phases run 0 (follow the owner), 1 (slide along the bottom at y 650), 2 (climb
                // the side and walk to target), 3 (grow), 4 (walk to the meeting point), 5 (wait
                // for both friends), 6 (rise to the lamp). Targets with X below 500 take the left
                // route.
                if (pos.Y > 650 && this.phase == 0)             
                {
                    pos.Y = 650;
                    // Turning the downward speed into leftward speed keeps the magnitude; a
                    // positive Y speed becomes a negative X speed.
                    velocity.X = -velocity.Y;
                    velocity.Y = 0;
                    phase = 1;
                    return 5;
                }
                else if (pos.X < 104 && this.phase == 1)
                {
                    pos.X = 104;
                    // velocity.X is negative here, so copying it makes the particle climb at the
                    // same speed.
                    velocity.Y = velocity.X;
                    velocity.X = 0;
                    phase = 2;
                    return 5;
                }
                else if (this.phase == 4)
                {
                    // Both friends must reach this exact point; movement is one pixel per axis per
                    // call, so positions must be whole numbers or pos never equals the target and
                    // phase 5 is never reached.
                    Vector2 actualTarget = new Vector2(104, 582);
                    /// Move this bastard some more.
                    if (pos.X < actualTarget.X)
                        pos.X += 1;
                    else if (pos.X > actualTarget.X)
                        pos.X -= 1;
                    if (pos.Y < actualTarget.Y)
                        pos.Y += 1;
                    else if (pos.Y > actualTarget.Y)
                        pos.Y -= 1;

                    /// And wait it has somewhere to move.
                    if (pos == actualTarget)
                        this.phase = 5;
                    return 5;
                }
            }
            /// Moving to the right hand side
            else
            {
                if (pos.Y > 650 && phase == 0)
                {
                    pos.Y = 650;
                    // On the right side the downward speed becomes rightward speed without a sign
                    // change.
                    velocity.X = velocity.Y;
                    velocity.Y = 0;
                    phase = 1;
                    return 5;
                }
                // This is a plain if rather than else-if, but phase 1 cannot also have matched the
                // branch above because that branch sets phase 1 and returns.
                if (pos.X > 1176 && phase == 1)
                {
                    pos.X = 1176;
                    // Positive X speed is negated so the particle climbs.
                    velocity.Y = -velocity.X;
                    velocity.X = 0;
                    phase = 2;
                    return 5;
                }
                else if (this.phase == 4)
                {
                    // The right meeting point sits two pixels inside the right wall at 1176.
                    Vector2 actualTarget = new Vector2(1176 - 2, 582);
                    /// Move this bastard some more.
                    if (pos.X < actualTarget.X)
                        pos.X += 1;
                    else if (pos.X > actualTarget.X)
                        pos.X -= 1;
                    if (pos.Y < actualTarget.Y)
                        pos.Y += 1;
                    else if (pos.Y > actualTarget.Y)
                        pos.Y -= 1;

                    /// And wait it has somewhere to move.
                    if (pos == actualTarget)
                        this.phase = 5;
                    return 5;
                }
            }

            // Phases 0, 2, 3, 5 and 6 are handled here for both sides; phases 1 and 4 are handled
            // only in the side branches above, so a phase 1 particle that has not yet passed the
            // wall falls through to the final return of 5.
            if (this.phase == 5)
            {
                /// All 3 particles have met up.
                if (friends[0].phase == 5 && friends[1].phase == 5)
                { 
                    // Setting phase 6 on all three at once makes the scoring run once per set
                    // rather than once per particle.
                    velocity.Y = friends[0].velocity.Y = friends[1].velocity.Y = -1;
                    this.phase = friends[0].phase = friends[1].phase = 6;

                    /// The color claculation is simple if all particles are the same color.
                    if (friends[0].color == this.color && friends[1].color == this.color)
                    {
                        /// Red or yellow
                        if ((color.R == 255 && color.G == 0 && color.B == 0) || (color.R == 255 && color.G == 255 && color.B == 0))
                        {
                            // The LIGHTUP powerup doubles every award: 1000 becomes 2000, 700
                            // becomes 1400, 500 becomes 1000, 300 becomes 600, and 2000 becomes
                            // 4000 for white.
                            if (powerupMode == pu.LIGHTUP)
                                this.owner.score += 2000;
                            else
                                this.owner.score += 1000;
                            // The return value tells the caller which sound to play: 0 to 3 by
                            // colour group, 4 for white and 5 for no event.
                            return 3;
                        }
                        /// Green or Cyan
                        else if ((color.R == 0 && color.G == 255 && color.B == 0) || (color.R == 0 && color.G == 255 && color.B == 255))
                        {
                            if (powerupMode == pu.LIGHTUP)
                                this.owner.score += 1400;
                            else 
                                this.owner.score += 700;
                            return 2;
                        }
                        /// Magenta
                        else if (color.R == 255 && color.G == 0 && color.B == 255)
                        {
                            if (powerupMode == pu.LIGHTUP)
                                this.owner.score += 1000;
                            else
                                this.owner.score += 500;
                            return 1;
                        }
                        /// Blue
                        else if (color.R == 0 && color.G == 0 && color.B == 255)
                        {
                            if (powerupMode == pu.LIGHTUP)
                                this.owner.score += 600;
                            else
                                this.owner.score += 300;
                            return 0;
                        }
                    }
                    /// Otherwise there are some combination of colors going on here.
                    else
                    {
                        /// We all mixed into white.
                        if ((this.color.R + friends[0].color.R + friends[1].color.R == 255 &&
                            color.G + friends[0].color.G + friends[1].color.G == 255 && color.B + friends[0].color.B + friends[1].color.B == 255) ||
                           (this.color.R + friends[0].color.R + friends[1].color.R == 510 &&
                            color.G + friends[0].color.G + friends[1].color.G == 510 && color.B + friends[0].color.B + friends[1].color.B == 510))
                        {
                            if (powerupMode == pu.LIGHTUP)
                                this.owner.score += 4000;
                            else
                                this.owner.score += 2000;
                            return 4;
                        }
                        else
                        {
                            /// the metric here for success is the sum of the current owner,
                            /// and friend's powerIndex which is unique to each color. Any
                            /// mixture returns 15, while blue returns 1, etc.
                            int result = this.powerIndex + friends[0].powerIndex + friends[1].powerIndex;
                            /// Green or cyan, or two of those 3.
                            if (result > 7)
                            {
                                if (powerupMode == pu.LIGHTUP)
                                    this.owner.score += 1400;
                                else
                                    this.owner.score += 700;
                                return 2;
                            }
                            /// Magenta or two of those 3
                            else if (result > 4)
                            {
                                if (powerupMode == pu.LIGHTUP)
                                    this.owner.score += 1000;
                                else
                                    this.owner.score += 500;
                                return 1;
                            }
                            /// Blue and red or two of those 3
                            else if (result <= 4)
                            {
                                if (powerupMode == pu.LIGHTUP)
                                    this.owner.score += 600;
                                else
                                    this.owner.score += 300;
                                return 0;
                            }
                        }
                    }
                }
            }
            /// They are all falling back towards the light.
            else if (this.phase == 6)
            {
                        
                // The lamp sits above the box, so rising particles arrive when their Y drops to
                // the lamp's Y or less.
                if (pos.Y <= owner.lamp.pos.Y)
                {
                    /// Get rid of these guys.
                    this.velocity.Y = friends[0].velocity.Y = friends[1].velocity.Y = 0;
                    // dying is set to 1, the code for dying by collision, so the caller removes
                    // all three together.
                    this.dying = friends[0].dying = friends[1].dying = 1;
                    return 5;
                }
            }
            /// They are scaling down into the box.
            else if (this.phase == 3)
            {
                // Scaling only starts once all three particles have reached their box targets; the
                // first particle to see this advances the whole set to phase 4.
                if (friends[0].phase == 3 && friends[1].phase == 3)
                {
                    // Growth is 0.01 per update, so starting from a scale of 0 takes 100 updates
                    // to reach full size.
                    this.scale += .01f;
                    /// Full size, wait for further direction.
                    if (this.scale >= 1)
                    {
                        /// Waiting, awaiting orders.
                        this.phase = friends[0].phase = friends[1].phase = 4; 
                        return 5;
                    }
                    return 5;
                }
            }
            /// Now they're moving into the box
            else if (this.phase == 2)
            {
                /// First stop at 608
                if (pos.Y < 610)
                {
                    this.velocity.Y = 0;

                    /// Move this bastard some more.
                    if (pos.X < target.X)
                        pos.X += 1;
                    else if (pos.X > target.X)
                        pos.X -= 1;
                    if (pos.Y > target.Y)
                        pos.Y -= 1;
                    else if (pos.Y < target.Y)
                        pos.Y += 1;

                    /// Scale this guy if he is there at the point on the box.
                    if (pos == target)
                    {
                        this.phase = 3;
                        return 5;
                    }
                    return 5;
                }
            }

            /// This guy is just following the leader in formation waiting.
            else if (this.phase == 0)
            {
                // While queued, only X follows the owner, so the particle keeps the Y it was given
                // at creation.
                pos.X = owner.pos.X;
                return 5;
            }

            return 5;
        }
    }
}
