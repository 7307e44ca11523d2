/*
 * Runs the whole game as one state machine. Each Update reads both players' pads, then calls the
 * handler for the current gs value. Draw renders the matching screen, and both share gamestate,
 * the frame counter timer, the particle pool and the pool of floating score texts. During play,
 * particles fall from the top and a player who touches one stores its colour in the next of three
 * bricks. A full set leaves as three wire particles that travel into the player's box, where their
 * colours decide the points, while clocks, scores and limits decide when a round ends and end
 * screens fade out to a menu. High score tables start from built-in entries and are loaded from,
 * or written to, a storage device picked shortly after start.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

namespace LightCatcher
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        /// <summary>
        /// Indices into brickTex (three entries, DRK to BRT) and scoreTex (four entries, DRK to
        /// PRF); PRF exists only in scoreTex, and its picture also serves the band-4 score label in
        /// UpdateParticle.
        /// </summary>
        const byte DRK = 0;
        const byte DIM = 1;
        const byte BRT = 2;
        const byte PRF = 3;
      
        //Mix Colors
        const int REDTOGREEN = 1;
        /// <summary>
        /// With the literal 4 given to red and yellow particles, these are the powerIndex values
        /// SpawnParticle hands out and MoveToBox adds up for a mixed set; for example blue (1),
        /// magenta (2) and green (3) sum to 6, which is above 4 but not above 7, so that set scores
        /// 500 points, or 1000 under the light powerup.
        /// </summary>
        const int GREENTOBLUE = 2;
        const int BLUETORED = 3;

        /// <summary>
        /// Every screen of the game; Update and Draw each branch on the current value, and COOPWIN
        /// is handled together with GAME so play goes on behind the success banner.
        /// </summary>
        enum gs:int{GAME,TWOPPLAYERMENU,TITLESCREEN,GAMEINIT,COOPWIN,COOPLOSE,P1WIN,P2WIN,DRAW,HIGHSCORE,HIGHSCORE2P,HOWTOPLAY,CREDITS,PAUSED};
        /// <summary>
        /// The game opens on the press-start screen, where the Start button of any supported
        /// controller picks player one.
        /// </summary>
        gs gamestate = gs.GAMEINIT;
        /// <summary>
        /// Copied from gamestate at the end of each Update; Draw skips all of its own drawing on a
        /// frame where the two differ, so a screen is first drawn only after one full Update in its
        /// state.
        /// </summary>
        gs prevgamestate;

        /// <summary>
        /// COOPTIME covers single-player games and two-player cooperation; VSPOINT ends when a
        /// player reaches a score, VSTIME when the clock runs out.
        /// </summary>
        enum gt:int{COOPTIME,VSPOINT,VSTIME};
        gt gametype;

        //Menus
        Menu titleMenu;
        Menu pauseMenu;
        Menu twoPlayerMenu;

        //Score keeping
        int coopTimeLimit = 120;
        /// <summary>
        /// Target for a cooperative round; CheckTimeAndScore raises it by 5000 after each success
        /// and ReturnToTitle puts it back to 15000, so rounds in one session ask for 15000, 20000,
        /// 25000 and so on.
        /// </summary>
        int coopPointLimit = 15000;
        /// <summary>
        /// Seconds for a time-limit versus match, changed in steps of 10 on the two-player menu and
        /// held between 50 and 900.
        /// </summary>
        int vsTimeLimit = 120;
        /// <summary>
        /// Score that ends a point-limit versus match, changed in steps of 1000 on the two-player
        /// menu and held between 2000 and 800000.
        /// </summary>
        int vsPointLimit = 15000;
        /// <summary>
        /// Size of the scoreText pool shared by score labels and powerup banners; a new label is
        /// only added while totScoreText is below this.
        /// </summary>
        const byte MAXSCORETEXT = 50;

        //The controller stuff
        object stateobj;
        /// <summary>
        /// Set by the GetDevice callback; it stays null until a device is chosen or after the
        /// selector is cancelled, and DoSaveGame and DoLoadGame do nothing (loading reports false)
        /// while it is null or disconnected.
        /// </summary>
        StorageDevice device = null;
        /// <summary>
        /// Chosen when a game starts; decides whether player two is placed, whether a cooperative
        /// total adds both scores, and whether a disconnected second pad pauses.
        /// </summary>
        bool twoplayer = false;
        /// <summary>
        /// Counts updates from 0 to 60 and then wraps to 0, so a full cycle is 61 updates; DoGame
        /// and LoadGamerTags do their once-a-cycle work when it equals 60, and spawning and
        /// held-button repeats use its remainders.
        /// </summary>
        byte timer=0;
        /// <summary>
        /// Index into players of whoever paused; only that player's controller drives the pause
        /// menu.
        /// </summary>
        byte whoPaused;

        //screen resolution
        int LEFTBOUNDRY = 166;
        /// <summary>
        /// Right edge for player movement, set by StartNewGame to 1154 for cooperative games and
        /// 1114 otherwise; together with the left edge it is also the range in which gameplay
        /// particles spawn.
        /// </summary>
        int RIGHTBOUNDRY;

        //Enumerate sprites
        Texture2D[] brickTex;
        Texture2D particleTex;
        Texture2D lampTex;
        /// <summary>
        /// Four pictures, one per score band 0 to 3 returned by MoveToBox; band 4 reuses the last
        /// one with a cycling colour.
        /// </summary>
        Texture2D[] scoreTex;
        Texture2D glowTex;
        Texture2D timeGlowTex;
        /// <summary>
        /// Loaded in InitMenus together with the menu pictures, not in InitSprites.
        /// </summary>
        Texture2D pressStartTex;
        Texture2D gravityUp;
        Texture2D lightUp;
        Texture2D gamertagBGTex;
        Texture2D blackTex;
        Texture2D successTex;
        Texture2D failureTex;
        Texture2D winnerTex;
        Texture2D drawTex;
        Texture2D mixBoxTex;
        Texture2D highScoreTex;
        Texture2D blueGamerTag;
        Texture2D redGamerTag;
        Texture2D howToPlayTex;
        Texture2D titleTex;
        Texture2D thunderTextTex;
        Texture2D lightRainTextTex;
        Texture2D gravityTextTex;
        Texture2D credits1Tex;
        Texture2D credits2Tex;
        Texture2D XCreditsTex;
        Texture2D buyTex;
        Texture2D titleBoxTex;

        //Initialize the randomizer
        Random random = new Random();

        //Initialize all the points on the wires
        Vector2 RED_TARG_LEFT = new Vector2(84, 570);
        /// <summary>
        /// Points in the red box that a set of three wire particles heads for, one each, in the
        /// order left, right, bottom; QueueWireParticles uses this set for player one and for both
        /// players in cooperative play.
        /// </summary>
        Vector2 RED_TARG_RIGHT = new Vector2(124, 570);
        /// <summary>
        /// The bottom point sits halfway between the other two: 84 + (124 - 84) / 2 = 104, and 30
        /// pixels lower at 600.
        /// </summary>
        Vector2 RED_TARG_BOTTOM = new Vector2(84+(124-84)/2, 600);
        /// <summary>
        /// The blue set mirrors the red one on the right side and serves player two in versus
        /// games; its bottom point is at 1154 + (1194 - 1154) / 2 = 1174.
        /// </summary>
        Vector2 BLUE_TARG_LEFT = new Vector2(1154, 570);
        Vector2 BLUE_TARG_RIGHT = new Vector2(1194, 570);
        Vector2 BLUE_TARG_BOTTOM = new Vector2(1154 + (1194-1154)/2, 600);

        /// <summary>
        /// The wire picture along the bottom of the screen; players are placed 7 pixels above its
        /// top edge.
        /// </summary>
        obj_t wire;

        //Initialize the particle list
        const int MAXPARTICLES = 600;
        /// <summary>
        /// A fixed pool of MAXPARTICLES slots filled in LoadContent; a slot is free when its alive
        /// flag is false, and it may hold a plain falling particle or a wireParticle on its way to
        /// a box.
        /// </summary>
        obj_t[] particleList;

        //Gravity
        const float GRAVITY = 0.2f;

        //Movement Speed
        const byte MOVESPEED = 10;

        //Powerups stuff
        byte powerupSpawn = 0;
        /// <summary>
        /// Cycles left on the active powerup: a catch sets it to 10 and DoGame lowers it once per
        /// timer cycle, clearing powerupMode when it reaches 0. The field above counts cycles since
        /// the last powerup was spawned, and at 28 or more SpawnParticle makes the next particle a
        /// powerup.
        /// </summary>
        byte powerupTimer = 0;
        /// <summary>
        /// NONE while no powerup runs; while set it changes fall speed, spawn rate, particle size,
        /// the colours that fall and the points a set earns.
        /// </summary>
        pu powerupMode;

        //Particle pulsing
        byte alphaSubtract;

        // Screen Fade
        float alphaFade = 0;
        //Screen Fade for next level
        bool screenFading = false;
        /// <summary>
        /// Direction of the shared pulse in UpdateParticle: true while alphaSubtract climbs toward
        /// 100, false while it falls back to 0.
        /// </summary>
        bool fadedown = true;

        //Sound Effects
        SoundEffect bump;
        SoundEffect menuBeep;
        SoundEffect menuAccept;
        SoundEffect menuBack;
        SoundEffect menuBad;
        SoundEffect drain;
        SoundEffect catchParticle;
        SoundEffect playerStart;
        SoundEffect gravityDown;
        SoundEffect thunder;

        /// <summary>
        /// Players for the effects above, built in InitSounds; every sound in the game is played
        /// through one of these.
        /// </summary>
        SFXInstance SFXBump;
        SFXInstance SFXMenuBeep;
        SFXInstance SFXMenuAccept;
        SFXInstance SFXMenuBack;
        SFXInstance SFXMenuBad;
        SFXInstance SFXDrain;
        SFXInstance SFXCatch;
        SFXInstance SFXStart;
        SFXInstance SFXGravity;
        SFXInstance SFXThunder;
       

        //Players
        playerObj[] players;
        /// <summary>
        /// One state per controller, read only by the title screen so that a Y press on any of the
        /// four pads can open the purchase screen; the matching prev array tells a new press from a
        /// held one.
        /// </summary>
        GamePadState[] tempstate;
        GamePadState[] prevtempstate;

        //Player One / Two Menu
        bool alphaFadeUp = true;

        //Music
        Song bgMusic;
        Song titleMusic;

        //Score Text
        obj_t[] scoreText;
        SpriteFont font;
        /// <summary>
        /// Number of alive entries in scoreText; raised when a slot is filled, lowered in
        /// UpdateScoring when one fades out, and set to 0 by ReturnToTitle when all are cleared.
        /// </summary>
        byte totScoreText = 0;

        //Time that the match is over
        int timeLeft;

        //Hall of famers lol
        HighScoreListClass highScoreList;
        /// <summary>
        /// Table for two-player cooperative games; both tables have nine entries, the count
        /// DoSaveGame copies.
        /// </summary>
        HighScoreListClass highScoreList2P;
        /// <summary>
        /// Set once a finished cooperative total has entered a table; it tells the failure screen
        /// to save and to show the high scores. StartNewGame clears it.
        /// </summary>
        bool newHighScore;

        //Intro countdown
        byte introTimer = 0;

        /// <summary>
        /// While true, Update opens the storage selector after every 10 updates in which the guide
        /// is not showing; it turns false once the picked device is connected or a selection is
        /// cancelled.
        /// </summary>
        bool tryToGetDevice = true;

        public Game1() : base()
        {
            // The device manager has to exist before Initialize, which sets the back buffer size
            // through it; content names below are relative to the Content folder.
            graphics = new GraphicsDeviceManager( this );
            Content.RootDirectory = "Content";
        }


        //Load up the sprites and sounds
        void InitSprites()
        {
            // Fills brickTex and scoreTex by index, so LoadContent allocates both arrays before
            // calling this.
            particleTex = Content.Load<Texture2D>("Graphics\\particle");
            brickTex[DRK] = Content.Load<Texture2D>("Graphics\\block1");
            brickTex[DIM] = Content.Load<Texture2D>("Graphics\\block2");
            brickTex[BRT] = Content.Load<Texture2D>("Graphics\\block3");
            scoreTex[DRK] = Content.Load<Texture2D>("Graphics\\dark");
            scoreTex[DIM] = Content.Load<Texture2D>("Graphics\\dim");
            scoreTex[BRT] = Content.Load<Texture2D>("Graphics\\bright");
            scoreTex[PRF] = Content.Load<Texture2D>("Graphics\\perfect");
            glowTex = Content.Load<Texture2D>("Graphics\\scoreglow");
            timeGlowTex = Content.Load<Texture2D>("Graphics\\timeglow");
            lampTex = Content.Load<Texture2D>("Graphics\\LightBulb");
            font = Content.Load<SpriteFont>("Kooten");
            gravityUp = Content.Load<Texture2D>("Graphics\\gravityup");
            lightUp = Content.Load<Texture2D>("Graphics\\lightpowerup");
            gamertagBGTex = Content.Load<Texture2D>("Graphics\\gamertagbg");
            blackTex = Content.Load<Texture2D>("Graphics\\black");
            successTex = Content.Load<Texture2D>("Graphics\\success");
            failureTex = Content.Load<Texture2D>("Graphics\\failure");
            winnerTex = Content.Load<Texture2D>("Graphics\\winner");
            drawTex = Content.Load<Texture2D>("Graphics\\draw");
            mixBoxTex = Content.Load<Texture2D>("Graphics\\mixbox");
            highScoreTex = Content.Load<Texture2D>("Graphics\\highscores");
            blueGamerTag = Content.Load<Texture2D>("Graphics\\bluegamertag");
            redGamerTag = Content.Load<Texture2D>("Graphics\\redgamertag");
            howToPlayTex = Content.Load<Texture2D>("Graphics\\howtoplay");
            titleTex = Content.Load<Texture2D>("Graphics\\titlepic");
            lightRainTextTex = Content.Load<Texture2D>("Graphics\\lightraintext");
            thunderTextTex = Content.Load<Texture2D>("Graphics\\poweruptext");
            gravityTextTex = Content.Load<Texture2D>("Graphics\\gravitytext");
            credits1Tex = Content.Load<Texture2D>("Graphics\\credits1");
            credits2Tex = Content.Load<Texture2D>("Graphics\\credits2");
            XCreditsTex = Content.Load<Texture2D>("Graphics\\xcredits");
            buyTex = Content.Load<Texture2D>("Graphics\\buy");
            titleBoxTex = Content.Load<Texture2D>("Graphics\\titlebox");
        }
        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // Every screen position in the game is a fixed number for a 1280 by 720 back buffer,
            // such as 640 for the horizontal centre and 360 for the vertical one.
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            graphics.PreferMultiSampling = true;
            graphics.ApplyChanges();

            // Adds the gamer services component, which the Guide, sign-in and profile calls
            // elsewhere rely on.
            Components.Add( new GamerServicesComponent( this ) );
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch( GraphicsDevice );

            // The pools and tables are allocated first because InitSprites and InitHighScores
            // write into them.
            particleList = new obj_t[MAXPARTICLES];
            players = new playerObj[2];
            brickTex = new Texture2D[3];
            scoreTex = new Texture2D[4];
            scoreText = new obj_t[MAXSCORETEXT];
            // Nine entries each, matching the nine defaults from InitHighScores and the nine
            // entries DoSaveGame copies.
            highScoreList = new HighScoreListClass(9);
            highScoreList2P = new HighScoreListClass(9);
            
            InitWire();
            InitMenus();
            InitSprites();
            // InitHighScores runs after InitSprites because its default entries use the red and
            // blue gamer tag pictures.
            InitHighScores();

            tempstate = new GamePadState[4];
            prevtempstate = new GamePadState[4];


            bgMusic =  Content.Load<Song>("Sounds\\music1");
            titleMusic =  Content.Load<Song>("Sounds\\titlemusic");
            // The title music loops until StartNewGame switches to the game music.
            MediaPlayer.Play(titleMusic);
            MediaPlayer.IsRepeating = true;

            InitSounds();

            // Every slot gets a dead particle so the pool never holds null; spawning code only
            // looks for slots whose alive flag is false.
            for (int i = 0; i < MAXPARTICLES; i++)
            {
                particleList[i] = new obj_t(particleTex);

            }

            for (int i = 0; i < MAXSCORETEXT; i++)
            {
                // Score labels start dead; UpdateParticle puts a new object in a free slot when it
                // needs one.
                scoreText[i] = new obj_t(scoreTex[DRK]);
            }

            // players[0] is the red side (red box, red HUD score and red targets) and players[1]
            // the blue side.
            players[0] = new playerObj(Content.Load<Texture2D>("Graphics\\player2"));
            players[1] = new playerObj(Content.Load<Texture2D>("Graphics\\player"));

            players[0].box = new obj_t(Content.Load<Texture2D>("Graphics\\redbox"));
            players[1].box = new obj_t(Content.Load<Texture2D>("Graphics\\bluebox"));

            players[0].lamp = new obj_t(lampTex);
            players[1].lamp = new obj_t(lampTex);

        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Runs once per frame in a fixed order: read both players' pads, request profiles, update
        /// the screen for the current state, then record the state and pad values as previous ones,
        /// look for a storage device, advance timer and stop finished vibrations.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {

            // Read first so every handler below compares this frame's buttons with
            // prevgamepadState, which is only copied near the end of Update.
            GetGamepadStates();

            LoadGamerTags();

            // In trial mode the high scores entry (index 3) of the title menu cannot be selected,
            // because MoveSelectionDown and MoveSelectionUp skip items that are not alive.
            if (Guide.IsTrialMode)
            {
                titleMenu.menuItems[3].alive = false;
            }
            else
            {
                titleMenu.menuItems[3].alive = true;
            }

            // Cooperative success keeps the game running: DoGame still counts time, spawns and
            // moves particles, but only checks scores and pause input in the GAME state.
            if (gamestate == gs.GAME || gamestate == gs.COOPWIN)
            {
                DoGame();
                UpdateScoring();
            }
            else if (gamestate == gs.PAUSED)
            {
                DoPauseMenu();
            }
            else if (gamestate == gs.TITLESCREEN)
            {
                DoTitleScreen();
            }
            else if (gamestate == gs.TWOPPLAYERMENU)
            {
                DoTwoPlayerMenu();
            }
            else if (gamestate == gs.GAMEINIT)
            {
                DoGameInit();
            }
            else if (gamestate == gs.P1WIN || gamestate == gs.P2WIN || gamestate == gs.DRAW || gamestate == gs.COOPWIN || gamestate == gs.COOPLOSE)
            {
                // The end screens only move particles here; their exit is driven from Draw once
                // the fade has gone back down.
                UpdateParticle();
            }
            else if (gamestate == gs.HIGHSCORE || gamestate == gs.HIGHSCORE2P)
            {
                // High score, how-to and credits screens handle their exit buttons here and move
                // the particles that their draw methods or handlers spawn.
                DoHighScores();
                UpdateParticle();
            }
            else if (gamestate == gs.HOWTOPLAY)
            {
                DoHowToPlay();
                UpdateParticle();
            }
            else if (gamestate == gs.CREDITS)
            {
                DoCreditsScreen();
                UpdateParticle();
            }

            //Set the previous state
            prevgamestate = gamestate;

            //Store off the previous gamepad state
            players[0].prevgamepadState = players[0].gamepadState;
            // Copied after the handlers ran, so the next Update can detect buttons that changed
            // between the two frames.
            players[1].prevgamepadState = players[1].gamepadState;

            // Runs the game components, including the gamer services one added in Initialize.
            base.Update(gameTime);

            //Try to get the player one device at first
            if (tryToGetDevice && !Guide.IsVisible)
            {
                // Counts updates while a device is still wanted; at 10 the selector is opened and
                // the count starts over.
                introTimer++;

                if (introTimer == 10)
                {
                    // Cleared so that the connected check below waits for the result of this
                    // selection rather than an earlier one.
                    device = null;
                    stateobj = "GetDevice for Player One";
                    if (!Guide.IsVisible)
                        Guide.BeginShowStorageDeviceSelector(GetDevice, stateobj);
                    introTimer = 0;
                }
            }

            if (device != null)
            {
                // Retrying stops once the chosen device reports it is connected. A cancelled
                // selection leaves device null and stops it in GetDevice.
                if (device.IsConnected)
                {
                    tryToGetDevice = false;
                }
            }

            // Wraps from 61 to 0, so timer takes values 0 to 60.
            timer++;
            if (timer > 60)
                timer = 0;

            //Check if its time to update a controllers vibration settings
            foreach (playerObj player in players)
            {
                // Counts down to -1 and stays there; on the update it reaches 0 the motors are
                // switched off once, since SetVibration with 0 ticks always takes effect. A
                // running rumble is only replaced by a longer request, so a 60-tick rumble with 50
                // ticks left is not cut short by a 10-tick one.
                if (player.vibrationTimer > -1)
                    player.vibrationTimer--;

                if (player.vibrationTimer == 0)
                    player.SetVibration(0.0f, 0.0f, 0);
            }


        }

        //All of the drawing goes here
        protected override void Draw(GameTime gameTime)
        {
            // The whole frame is skipped when Update changed the state, so a new screen is not
            // drawn before its own update has run.
            if (gamestate == prevgamestate)
            {
                graphics.GraphicsDevice.Clear(Color.Black);
                // First pass, with non-premultiplied blending so the alpha set on colours acts as
                // transparency.
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                if (gamestate == gs.GAME || gamestate == gs.PAUSED || gamestate == gs.COOPWIN)
                {
                    // Play, pause and cooperative success share the same scene: the wire, the
                    // players with their boxes, then the HUD.
                    DrawWire();
                    DrawPlayers();
                    DrawHUD();

                    // introTimer is set to 5 by StartNewGame (0 for a time-limit versus game) and
                    // lowered once per timer cycle in DoGame, so the goal text shows while it
                    // counts down.
                    if (introTimer != 0)
                    {
                        String get;
                        if (gametype == gt.COOPTIME)
                            get = "Get 15000 points!";
                        else if (gametype == gt.VSPOINT)
                            get = "Get " + vsPointLimit + " points!";
                        else get = "";
                        // Centred by taking half the measured text width off 640, 200 pixels from
                        // the top.
                        spriteBatch.DrawString(font, get, new Vector2(640 - (font.MeasureString(get).X / 2), 200), Color.Yellow);
                    }


                    if (gamestate == gs.COOPWIN)
                    {
                        // The success banner is drawn over the running game, and the same call
                        // puts the game back into GAME when the pause after success ends.
                        DrawCoopSuccessFailScreen();
                    }

                }
                else if (gamestate == gs.TWOPPLAYERMENU)
                {
                    DrawTwoPlayerMenu();
                }
                else if (gamestate == gs.GAMEINIT)
                {
                    DrawGameInit();
                }
                else if (gamestate == gs.CREDITS)
                {
                    DrawCreditsScreen();
                }

                // The pause menu is drawn on top of the still game scene drawn above.
                if (gamestate == gs.PAUSED)
                {
                    pauseMenu.Draw(spriteBatch);
                }

                // The cooperative failure screen shows the last game scene under the growing black
                // fade, then the failure banner on top.
                if (gamestate == gs.COOPLOSE)
                {
                    DrawWire();
                    DrawPlayers();
                    DrawHUD();
                    DrawScreenFades();
                    DrawCoopSuccessFailScreen();
                }
                else if (gamestate == gs.P1WIN || gamestate == gs.P2WIN || gamestate == gs.DRAW)
                {
                    DrawWire();
                    DrawPlayers();
                    DrawHUD();
                    DrawScreenFades();
                    DrawPlayerWin();

                    // A versus win spawns a particle every drawn frame; in the win states
                    // SpawnParticle sends it upward from the centre in the winner's colour.
                    if (gamestate != gs.DRAW)
                        SpawnParticle();
                }
                else
                {
                    // Every other screen still goes through the fade, which only draws while
                    // screenFading is set.
                    DrawScreenFades();
                }


                spriteBatch.End();

                // Particles get a pass of their own with additive blending, so overlapping
                // particles brighten each other.
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);

                DrawParticles();

                spriteBatch.End();

                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                // The high score and how-to-play screens draw the particles once more with normal
                // blending, then their text panels over them.
                if (gamestate == gs.HIGHSCORE || gamestate == gs.HIGHSCORE2P)
                {

                    DrawParticles();
                    DrawHighScores();

                }
                else if (gamestate == gs.HOWTOPLAY)
                {

                    DrawParticles();
                    DrawHowToPlay();

                }
                else if (gamestate == gs.TITLESCREEN)
                {
                    DrawTitleScreen();
                }

                spriteBatch.End();

            }


            base.Draw(gameTime);
        }

        // Draw bricks and player sprites
        void DrawPlayers()
        {
            // Players are drawn only when alive, so player two is skipped in single-player games;
            // bricks are drawn at the player's own position and scale, under the player sprite
            // drawn last.
            foreach (playerObj p in players)
            {
                if (p.alive)
                {

                    if (p.bricks[0].alive)
                    {
                        spriteBatch.Draw(p.bricks[0].sprite, p.pos, null, p.bricks[0].color,
                                                            0, p.center, p.scale, SpriteEffects.None, 0);
                    }
                    if (p.bricks[1].alive)
                    {
                        spriteBatch.Draw(p.bricks[1].sprite, p.pos, null, p.bricks[1].color,
                                                           0, p.center, p.scale, SpriteEffects.None, 0);

                    }

                    if (p.bricks[2].alive)
                    {
                        spriteBatch.Draw(p.bricks[2].sprite, p.pos, null, p.bricks[2].color,
                                                           0, p.center, p.scale, SpriteEffects.None, 0);
                    }

                    // Box and lamp are shown or hidden together; a cooperative second player has
                    // both hidden and fills the first player's box instead.
                    if (p.box.alive && p.lamp.alive)
                    {

                        // In a two-player cooperative game the shared box is drawn with the mixed
                        // picture rather than the red one.
                        if (gametype == gt.COOPTIME && players[1].alive)
                        {
                            spriteBatch.Draw(mixBoxTex, p.box.pos, null, Color.White,
                                                           0, p.box.center, p.box.scale, SpriteEffects.None, 0);
                        }
                        else
                        {
                            spriteBatch.Draw(p.box.sprite, p.box.pos, null, Color.White,
                                                           0, p.box.center, p.box.scale, SpriteEffects.None, 0);
                        }

                        spriteBatch.Draw(p.lamp.sprite, p.lamp.pos, null, Color.White, 0, p.lamp.center, p.lamp.scale, SpriteEffects.None, 0);

                    }

                    spriteBatch.Draw(p.sprite, p.pos, null, p.color,
                                                  0, p.center, p.scale, SpriteEffects.None, 0);
                }
            }
        }

        //Draw Particle Sprites
        void DrawParticles()
        {
            byte r, g, b, a;
            wireParticle w;

            foreach (obj_t particle in particleList)
            {
                if (particle.alive == true)
                {
                    // Wire particles still in the queue are not drawn; their inQueue count
                    // advances once per drawn frame here, except while paused, and
                    // SpawnWireParticle releases one when the count reaches its wait of 10, 20 or
                    // 30.
                    if (particle is wireParticle)
                    {
                        w = (wireParticle)particle;

                        if (w.inQueue != -1 && w.inQueue < w.wait)
                        {
                            if (gamestate == gs.PAUSED)
                            {
                                // While paused the queue stays where it is.
                                continue;
                            }
                            w.inQueue++;
                            continue;
                        }
                    }

                    r = particle.color.R;
                    g = particle.color.G;
                    b = particle.color.B;

                    // Dying particles use their own alpha, which UpdateParticle lowers; the rest
                    // subtract their alphaSubtract, which for plain particles is the shared pulse
                    // of 0 to 100, so from 255 they flicker between 155 and 255.
                    if (particle.dying == 1)
                        a = particle.color.A;
                    else
                        a = (byte)(particle.color.A - particle.alphaSubtract);

                    //Seizures are fun
                    if (powerupMode == pu.LIGHTUP && particle.powerup == pu.NONE)
                    {
                        spriteBatch.Draw(particle.sprite, particle.pos, null, new Color(r, g, b, a),
                                       0, particle.center, particle.scale * 2, SpriteEffects.None, 0);
                    }
                    else if (particle.powerup == pu.HOTUP)
                    {
                        spriteBatch.Draw(particle.sprite, particle.pos, null, new Color(r, g, b, a),
                                       0, particle.center, particle.scale * 1.5f, SpriteEffects.None, 0);
                    }
                    else
                    {
                        spriteBatch.Draw(particle.sprite, particle.pos, null, new Color(r, g, b, a),
                                       0, particle.center, particle.scale, SpriteEffects.None, 0);
                    }

                }


            }
        }

        void DoGame()
        {
            // Runs once per 61-update cycle: one second off the clock, one step toward the next
            // powerup, one step off the intro countdown and one off the active powerup.
            if (timer == 60)
            {
                timeLeft--;
                powerupSpawn++;

                if (introTimer != 0)
                {
                    introTimer--;
                }

                if (powerupMode != pu.NONE)
                {
                    powerupTimer--;
                    if (powerupTimer == 0)
                    {
                        powerupMode = pu.NONE;

                    }
                }
            }

            // Ending and pausing are only checked in GAME; during COOPWIN timeLeft keeps falling
            // past 0 to -5, which DrawCoopSuccessFailScreen uses to start the next round.
            if (gamestate == gs.GAME)
            {
                CheckTimeAndScore();
                CheckPause();
            }


            // timer % 30 == 1 holds at timer values 1 and 31, so two particles fall per cycle; the
            // gravity powerup adds two more at each of those moments and the hot powerup one more.
            if (timer % 30 == 1)
            {
                SpawnParticle();

                //its time to rain!
                if (powerupMode == pu.GRAVITYUP)
                {
                    SpawnParticle();
                    SpawnParticle();
                }

                if (powerupMode == pu.HOTUP)
                {
                    SpawnParticle();
                }
            }
            // At most one queued wire particle is released per update, then players move, then
            // particles move and are tested for catches against the new player positions.
            SpawnWireParticle();
            MovePlayers();
            UpdateParticle();
        }

        void DrawTwoPlayerMenu()
        {

            string title = "2 player";
            // A quarter of the width, 320, centres player one's panel; it is tripled to 960 for
            // player two below.
            int off = graphics.GraphicsDevice.Viewport.Width / 4;
            spriteBatch.DrawString(font, title, new Vector2(640 - (font.MeasureString(title) / 2).X, 30), Color.White);

            if (!players[0].signedIn)
            {
                title = "Press Start to Join!";
                // A side nobody has joined shows a join prompt centred on its panel.
                spriteBatch.DrawString(font, title, new Vector2(off - (font.MeasureString(title) / 2).X, 100), Color.White);
            }
            else
            {
                // Looked up every frame so a sign-in or sign-out on that controller shows at once;
                // null means the player is shown as a guest.
                players[0].signedInGamer = FindGamer(players[0].playerIndex);
            }

            if (players[0].signedInGamer != null && players[0].signedIn)
            {
                title = players[0].signedInGamer.Gamertag;
                // The profile comes from the asynchronous request in LoadGamerTags, so a signed-in
                // gamer reads Loading until it arrives.
                if (players[0].profile != null)
                {
                    // A joined player's panel shows the tag background, profile picture and
                    // gamertag in the side's colour.
                    spriteBatch.Draw(gamertagBGTex, new Vector2(off - 138, 32), Color.Red);
                    spriteBatch.Draw(players[0].profile.GamerPicture, new Vector2(off - 70, 100), Color.White);
                    spriteBatch.DrawString(font, title, new Vector2(off, 110), Color.Red);
                }
                else
                {
                    title = "Loading...";
                    spriteBatch.DrawString(font, title, new Vector2(off - (font.MeasureString(title) / 2).X, 100), Color.White);
                }
            }
            else if (players[0].signedIn)
            {
                // A joined player with no signed-in gamer is shown as a guest with the side's
                // default picture.
                title = "Guest";
                spriteBatch.Draw(gamertagBGTex, new Vector2(off - 138, 32), Color.Red);
                spriteBatch.Draw(redGamerTag, new Vector2(off - 70, 100), Color.White);
                spriteBatch.DrawString(font, title, new Vector2(off, 110), Color.Red);
            }

            off = off * 3;

            if (!players[1].signedIn)
            {
                title = "Press Start to Join!";
                spriteBatch.DrawString(font, title, new Vector2(off - (font.MeasureString(title) / 2).X, 100), Color.White);
            }
            else
            {
                players[1].signedInGamer = FindGamer(players[1].playerIndex);
            }

            if (players[1].signedInGamer != null && players[1].signedIn)
            {
                title = players[1].signedInGamer.Gamertag;
                if (players[1].profile != null)
                {

                    spriteBatch.Draw(gamertagBGTex, new Vector2(off - 138, 32), Color.Blue);
                    spriteBatch.Draw(players[1].profile.GamerPicture, new Vector2(off - 70, 100), Color.White);
                    spriteBatch.DrawString(font, title, new Vector2(off, 110), Color.Blue);
                }
                else
                {
                    title = "Loading...";
                    spriteBatch.DrawString(font, title, new Vector2(off - (font.MeasureString(title) / 2).X, 100), Color.White);
                }

            }
            else if (players[1].signedIn)
            {
                title = "Guest";
                spriteBatch.Draw(gamertagBGTex, new Vector2(off - 138, 32), Color.Blue);
                spriteBatch.Draw(blueGamerTag, new Vector2(off - 70, 100), Color.White);
                spriteBatch.DrawString(font, title, new Vector2(off, 110), Color.Blue);
            }

            twoPlayerMenu.Draw(spriteBatch);

            // Only the limit of the item that is not disabled is printed beside it, green when the
            // item can be chosen and faded while coop is selected.
            if (twoPlayerMenu.menuItems[2].disabled == false)
            {
                if (twoPlayerMenu.menuItems[2].alive)
                {
                    spriteBatch.DrawString(font, vsPointLimit.ToString(), new Vector2(725, 558), Color.LightGreen);
                }
                else
                {
                    spriteBatch.DrawString(font, vsPointLimit.ToString(), new Vector2(725, 558), new Color(255, 255, 255, 50));
                }
            }

            if (twoPlayerMenu.menuItems[3].disabled == false)
            {
                if (twoPlayerMenu.menuItems[3].alive)
                {
                    spriteBatch.DrawString(font, vsTimeLimit.ToString(), new Vector2(725, 558), Color.LightGreen);
                }
                else
                {
                    spriteBatch.DrawString(font, vsTimeLimit.ToString(), new Vector2(725, 558), new Color(255, 255, 255, 50));
                }
            }

            // Explains why the mode toggles only play the error sound in trial mode.
            if (Guide.IsTrialMode)
            {
                String temp;
                temp = "VS Mode is disabled in Trial Mode";
                spriteBatch.DrawString(font, temp, new Vector2(640 - (font.MeasureString(temp).X / 2),360), Color.Red);
                temp = "Coop mode is available.";
                spriteBatch.DrawString(font, temp, new Vector2(640 - (font.MeasureString(temp).X / 2), 400), Color.LightGreen);
            }
                    
                    
        }

        void DoTwoPlayerMenu()
        {
            // A pad that disconnects signs its player out, which also makes Start Game unavailable
            // below.
            foreach (playerObj p in players)
            {
                if (p.gamepadState.IsConnected == false)
                {
                    p.signedIn = false;
                }
            }

            // Player one joins with Start on any supported controller, which becomes
            // players[0].playerIndex.
            if (players[0].signedIn == false && CheckPlayerOneStart())
            {

                players[0].signedInGamer = FindGamer(players[0].playerIndex);
                players[0].signedIn = true;
                // Pads are read again because the join can change which controller a player
                // follows.
                GetGamepadStates();
                SFXStart.Play();

            }

            // Player two joins with Start on any supported controller other than player one's.
            if (players[1].signedIn == false && CheckPlayerTwoStart(players[0].playerIndex, out players[1].playerIndex))
            {

                players[1].signedInGamer = FindGamer(players[1].playerIndex);
                players[1].signedIn = true;
                GetGamepadStates();
                SFXStart.Play();
            }

            // B or Back from player one signs player one out, or, if already out, leaves for the
            // title screen and signs both out; returning ends this frame's input handling.
            if (players[0].gamepadState.Buttons.B == ButtonState.Pressed && players[0].prevgamepadState.Buttons.B == ButtonState.Released
                || players[0].gamepadState.Buttons.Back == ButtonState.Pressed && players[0].prevgamepadState.Buttons.Back == ButtonState.Released)
            {
                if (players[0].signedIn)
                {
                    players[0].signedIn = false;
                    players[0].profile = null;
                }
                else
                {
                    gamestate = gs.TITLESCREEN;
                    players[0].signedIn = players[1].signedIn = false;
                    players[0].profile = players[1].profile = null;
                }

                SFXMenuBack.Play();
                return;

            }

            // B or Back from player two only signs player two out.
            if (players[1].gamepadState.Buttons.B == ButtonState.Pressed && players[1].prevgamepadState.Buttons.B == ButtonState.Released
                || players[1].gamepadState.Buttons.Back == ButtonState.Pressed && players[1].prevgamepadState.Buttons.Back == ButtonState.Released)
            {
                if (players[1].signedIn)
                {
                    players[1].signedIn = false;
                    players[1].profile = null;

                }



                SFXMenuBack.Play();
                return;

            }

            // Only player one moves the menu cursor; the stick must cross half deflection on this
            // frame to count as a new press.
            if (players[0].gamepadState.ThumbSticks.Left.Y < -0.5f && !(players[0].prevgamepadState.ThumbSticks.Left.Y < -0.5f)
                || players[0].gamepadState.DPad.Down == ButtonState.Pressed && !(players[0].prevgamepadState.DPad.Down == ButtonState.Pressed))
            {

                if (twoPlayerMenu.MoveSelectionDown())
                {
                    SFXMenuBeep.Play();
                }
                else
                {
                    SFXMenuBad.Play();
                }

            }
            else if (players[0].gamepadState.ThumbSticks.Left.Y > 0.5f && !(players[0].prevgamepadState.ThumbSticks.Left.Y > 0.5f)
                || players[0].gamepadState.DPad.Up == ButtonState.Pressed && !(players[0].prevgamepadState.DPad.Up == ButtonState.Pressed))
            {

                if (twoPlayerMenu.MoveSelectionUp())
                {
                    SFXMenuBeep.Play();
                }
                else
                {
                    SFXMenuBad.Play();
                }

            }



            // A new press of left or right is told apart from one held since an earlier frame.
            bool leftHeld = false;
            // Only one of the four flags is set per frame, tested in the order below, so a new
            // press toggles a setting and only a press held since an earlier frame changes a
            // limit.
            bool rightPressed = false;
            bool leftPressed = false;
            bool rightHeld = false;

            if (players[0].gamepadState.ThumbSticks.Left.X < -0.5f && !(players[0].prevgamepadState.ThumbSticks.Left.X < -0.5f)
                || players[0].gamepadState.DPad.Left == ButtonState.Pressed && !(players[0].prevgamepadState.DPad.Left == ButtonState.Pressed))
            {
                leftPressed = true;
            }
            else if (players[0].gamepadState.ThumbSticks.Left.X < -0.5f || players[0].gamepadState.DPad.Left == ButtonState.Pressed)
            {
                leftHeld = true;
            }
            else if (players[0].gamepadState.ThumbSticks.Left.X > 0.5f && !(players[0].prevgamepadState.ThumbSticks.Left.X > 0.5f)
                || players[0].gamepadState.DPad.Right == ButtonState.Pressed && !(players[0].prevgamepadState.DPad.Right == ButtonState.Pressed))
            {
                rightPressed = true;
            }
            else if (players[0].gamepadState.ThumbSticks.Left.X > 0.5f || players[0].gamepadState.DPad.Right == ButtonState.Pressed)
            {
                rightHeld = true;
            }


            // Values of timer with remainder 1 are 1, 6, ..., 56, twelve per 61-update cycle, so
            // holding right on the point limit adds 12000 in one cycle.
            if (timer % 5 == 1)
            {
                //VS POINT MODE CHANGE LIMIT
                if (twoPlayerMenu.selectedItem == 2)
                {
                    if (rightHeld == true)
                    {
                        vsPointLimit += 1000;

                        // The value is changed first and then checked: 799000 plus 1000 gives
                        // 800000, which is not below the cap, so the error sound plays and 800000
                        // is kept.
                        if (vsPointLimit < 800000)
                        {
                            SFXMenuBeep.Play();
                        }
                        else
                        {
                            SFXMenuBad.Play();
                            vsPointLimit = 800000;
                        }
                    }
                    else if (leftHeld == true)
                    {
                        vsPointLimit -= 1000;

                        // Lowering 3000 gives 2000, which is not above the floor, so the error
                        // sound plays and 2000 is kept.
                        if (vsPointLimit > 2000)
                        {
                            SFXMenuBeep.Play();
                        }
                        else
                        {
                            SFXMenuBad.Play();
                            vsPointLimit = 2000;
                        }
                    }
                }
                //VS Time mode change limit
                else if (twoPlayerMenu.selectedItem == 3)
                {
                    if (rightHeld == true)
                    {
                        vsTimeLimit += 10;

                        // The time limit works the same way, in steps of 10 between 50 and 900
                        // seconds.
                        if (vsTimeLimit < 900)
                        {
                            SFXMenuBeep.Play();
                        }
                        else
                        {
                            SFXMenuBad.Play();
                            vsTimeLimit = 900;
                        }
                    }
                    else if (leftHeld == true)
                    {
                        vsTimeLimit -= 10;

                        if (vsTimeLimit > 50)
                        {
                            SFXMenuBeep.Play();
                        }
                        else
                        {
                            SFXMenuBad.Play();
                            vsTimeLimit = 50;
                        }
                    }

                }
            }

            ToggleMenu toggleItem;

            //CHANGE TO VS OR COOP
            if (twoPlayerMenu.menuItems[twoPlayerMenu.selectedItem] is ToggleMenu)
            {

                toggleItem = (ToggleMenu)twoPlayerMenu.menuItems[twoPlayerMenu.selectedItem];

                // Both toggles (mode and match type) flip on a new left or right press, except in
                // trial mode, where only the error sound plays.
                if (leftPressed == true || rightPressed == true)
                {
                    if (Guide.IsTrialMode)
                    {
                        SFXMenuBad.Play();
                    }
                    else
                    {
                        toggleItem.DoToggle();
                        SFXMenuBeep.Play();
                    }

                }

                // For the mode toggle, true means coop, and the three settings below it can only
                // be chosen while it is false, that is in versus.
                if (toggleItem == twoPlayerMenu.menuItems[0])
                {
                    twoPlayerMenu.menuItems[1].alive = twoPlayerMenu.menuItems[2].alive = twoPlayerMenu.menuItems[3].alive = !toggleItem.toggle;
                }
                else if (toggleItem == twoPlayerMenu.menuItems[1])
                {
                    // For the match type, true means a time match: the time limit (item 3) is
                    // shown and the point limit (item 2) disabled, and false the reverse. Items 2
                    // and 3 share one screen position, and Menu.Draw skips the disabled one.
                    if (toggleItem.toggle)
                    {
                        twoPlayerMenu.menuItems[3].alive = true;
                        twoPlayerMenu.menuItems[3].disabled = false;
                        twoPlayerMenu.menuItems[2].disabled = true;

                    }
                    else
                    {
                        twoPlayerMenu.menuItems[2].alive = true;
                        twoPlayerMenu.menuItems[2].disabled = false;
                        twoPlayerMenu.menuItems[3].disabled = true;
                    }
                }
            }

            //PLAY GAME
            if ((players[0].gamepadState.Buttons.A == ButtonState.Pressed && players[0].prevgamepadState.Buttons.A == ButtonState.Released
                || players[0].gamepadState.Buttons.Start == ButtonState.Pressed && players[0].prevgamepadState.Buttons.Start == ButtonState.Released)
                && twoPlayerMenu.selectedItem == 4)
            {

                // Starting from item 4 reads both toggles: coop when the first is true, otherwise
                // a time or point versus match according to the second.
                ToggleMenu[] toggleItems = new ToggleMenu[2];
                toggleItems[0] = (ToggleMenu)twoPlayerMenu.menuItems[0];
                toggleItems[1] = (ToggleMenu)twoPlayerMenu.menuItems[1];

                if (toggleItems[0].toggle == true)
                {
                    StartNewGame(gt.COOPTIME, true);
                }
                else if (toggleItems[1].toggle == true)
                {
                    StartNewGame(gt.VSTIME, true);
                }
                else
                {
                    StartNewGame(gt.VSPOINT, true);
                }

                // After starting, the menu is put back to coop with a time match and the cursor on
                // the top item, the same setup InitMenus makes.
                toggleItems[0].toggle = toggleItems[1].toggle = true;
                twoPlayerMenu.menuItems[2].disabled = true;
                twoPlayerMenu.menuItems[2].alive = false;
                twoPlayerMenu.menuItems[3].disabled = false;
                twoPlayerMenu.menuItems[3].alive = false;
                twoPlayerMenu.selectedItem = 0;
                SFXMenuAccept.Play();
            }


            // Start Game can only be chosen while both players are signed in; if the cursor rests
            // on it when one leaves, it moves up.
            if (players[0].signedIn == false || players[1].signedIn == false)
            {
                twoPlayerMenu.menuItems[4].alive = false;
                if (twoPlayerMenu.selectedItem == 4)
                {
                    twoPlayerMenu.MoveSelectionUp();
                }
            }
            else
            {
                twoPlayerMenu.menuItems[4].alive = true;
            }

            // Three spawn attempts per update keep the side strips of this screen full of falling
            // particles.
            SpawnParticle();
            SpawnParticle();
            SpawnParticle();
            UpdateParticle();

        }

        /// <summary>
        /// This runs when the selector closes. If either save file is missing or damaged, the current
        /// tables (the built-in defaults on first run) are written out straight away.
        /// </summary>
        void GetDevice(IAsyncResult result)
        {
            // Ends the asynchronous selector started in Update and keeps the result in the shared
            // device field, which Update checks to stop asking again.
            device = Guide.EndShowStorageDeviceSelector(result);
            if (device != null && device.IsConnected)
            {
                if (!DoLoadGame(device))
                {
                    DoSaveGame(device);
                }
            }
            // Cancelled: the game goes on without saving, and the selector is not reopened.
            if (device == null)
            {
                tryToGetDevice = false;
            }

        }

        public void DoSaveGame(StorageDevice device)
        {
            // The tables are copied entry by entry into fresh lists through AddHighScore, which
            // keeps each list sorted from highest to lowest.
            HighScoreListClass list = new HighScoreListClass();
            HighScoreListClass list2P = new HighScoreListClass();
            int i;

            // Saving is skipped without a connected device, as after a cancelled selection.
            if (device == null)
            {
                return;
            }

            if (!device.IsConnected)
            {
                return;
            }
          
            // Both tables are taken to have nine entries, the size LoadContent creates.
            for (i = 0; i < 9; i++)
            {
                list.AddHighScore(highScoreList.highScores[i].gamerPic1, highScoreList.highScores[i].gamerTag1, highScoreList.highScores[i].score);
                list2P.AddHighScore(highScoreList2P.highScores[i].gamerPic1, highScoreList2P.highScores[i].gamerPic2, highScoreList2P.highScores[i].gamerTag1, highScoreList2P.highScores[i].gamerTag2, highScoreList2P.highScores[i].score);
            }


            //Open container
            StorageContainer container = device.OpenContainer("Light Catcher Data");

            FileStream stream = null;
            try
            {
                //Create FileStream
                string filename = Path.Combine(container.Path, "highscores1.sav");
                // FileMode.Create replaces any earlier file of that name.
                stream = File.Open(filename, FileMode.Create);

                //Serialize settings object
                XmlSerializer xmlSer = new XmlSerializer(typeof(HighScoreListClass));
                // Only tags and scores reach the file: the gamer picture fields carry XmlIgnore,
                // so loaded entries come back without pictures.
                xmlSer.Serialize(stream, list);

                // Closed before the stream variable is reused for the second file; the finally
                // block closes whichever stream is still held.
                stream.Close();

                filename = Path.Combine(container.Path, "highscores2.sav");
                stream = File.Open(filename, FileMode.Create);

                //Serialize settings object
                XmlSerializer xmlSer2 = new XmlSerializer(typeof(HighScoreListClass));
                xmlSer2.Serialize(stream, list2P);

                stream.Close();
            }
            finally
            {
                // A failed write still releases the file and the container.
                if (stream != null)
                {
                    stream.Close();
                }

                //Dispose of container
                container.Dispose();
            }
        }

        public bool DoLoadGame(StorageDevice device)
        {
            // Start as empty lists; they replace the live tables only after both files are read.
            HighScoreListClass list = new HighScoreListClass();
            HighScoreListClass list2P = new HighScoreListClass();

            // Without a connected device nothing is read and the caller gets false.
            if (device == null)
            {
                return false;
            }
            if (!device.IsConnected)
            {
                return false;
            }

            //Open container
            StorageContainer container = device.OpenContainer("Light Catcher Data");
            string filename;
            FileStream stream = null;
            XmlSerializer xmlSer;

            // The one-player table is stored in highscores1.sav and the two-player table in
            // highscores2.sav.
            filename = Path.Combine(container.Path, "highscores1.sav");
            // Both files must exist and read, or loading returns false and the caller rewrites both.
            if (!File.Exists(filename))
            {
                // Each early return disposes the container opened above.
                container.Dispose();
                return false;
            }

            try
            {
                stream = File.Open(filename, FileMode.Open, FileAccess.Read);
                xmlSer = new XmlSerializer(typeof(HighScoreListClass));
                // XmlSerializer reports malformed XML as the InvalidOperationException caught
                // below.
                list = (HighScoreListClass)xmlSer.Deserialize(stream);
                stream.Close();

                filename = Path.Combine(container.Path, "highscores2.sav");
                if (!File.Exists(filename))
                {
                    container.Dispose();
                    return false;
                }

                stream = File.Open(filename, FileMode.Open, FileAccess.Read);
                xmlSer = new XmlSerializer(typeof(HighScoreListClass));
                list2P = (HighScoreListClass)xmlSer.Deserialize(stream);
                stream.Close();
            }
            catch (InvalidOperationException)
            {
                // A damaged file fails the load as a missing one does.
                stream.Close();
                container.Dispose();
                return false;
            }

            container.Dispose();

            // Both tables change together, so a failure on the second file leaves both as they
            // were.
            highScoreList = list;
            highScoreList2P = list2P;

            return true;
        }

        void DoGameInit()
        {
            // Start on any supported controller picks player one's controller and signs player one
            // in before the title screen appears.
            if (CheckPlayerOneStart())
            {
                players[0].signedInGamer = FindGamer(players[0].playerIndex);
                players[0].signedIn = true;
                gamestate = gs.TITLESCREEN;
                SFXStart.Play();
                // Reading the pads again means the title screen sees Start as already held and
                // does not treat it as a new press.
                GetGamepadStates();
            }
        }

        void DrawGameInit()
        {

            // Drawn at half scale, so half the scaled width, width * 0.5 / 2, is taken off 640 to
            // centre it.
            spriteBatch.Draw(pressStartTex, new Vector2(640 - pressStartTex.Width * .5f / 2, 500), null, Color.White,
                                           0, new Vector2(0, 0), .5f, SpriteEffects.None, 0);

            // The title picture is centred on the point (640, 320).
            spriteBatch.Draw(titleTex, new Vector2(640 - titleTex.Width / 2, 320 - titleTex.Height / 2), Color.White);
            
        }

        void DoTitleScreen()
        {

            // All four pads are read directly because any controller, not only player one's, may
            // press Y to buy the game.
            tempstate[0] = GamePad.GetState(PlayerIndex.One);
            tempstate[1] = GamePad.GetState(PlayerIndex.Two);
            tempstate[2] = GamePad.GetState(PlayerIndex.Three);
            tempstate[3] = GamePad.GetState(PlayerIndex.Four);

            for (int i = 0; i < 4; i++)
            {
                if (!Guide.IsVisible)
                {
                    if (tempstate[i].Buttons.Y == ButtonState.Pressed && prevtempstate[i].Buttons.Y == ButtonState.Released)
                    {
                        // cantBuy holds the result of CanBuyGame: when true the marketplace opens
                        // for that controller, and when false the error sound plays.
                        bool cantBuy = false;

                        switch (i)
                        {
                            case 0:
                                cantBuy = PlayerIndexExtensions.CanBuyGame(PlayerIndex.One);
                                if(cantBuy)
                                    Guide.ShowMarketplace(PlayerIndex.One);
                                break;
                            case 1:
                                cantBuy = PlayerIndexExtensions.CanBuyGame(PlayerIndex.Two);
                                if (cantBuy)
                                    Guide.ShowMarketplace(PlayerIndex.Two);
                                break;
                            case 2:
                                cantBuy = PlayerIndexExtensions.CanBuyGame(PlayerIndex.Three);
                                if (cantBuy)
                                    Guide.ShowMarketplace(PlayerIndex.Three);
                                break;
                            case 3:
                                cantBuy = PlayerIndexExtensions.CanBuyGame(PlayerIndex.Four);
                                if (cantBuy)
                                    Guide.ShowMarketplace(PlayerIndex.Four);
                                break;
                        }

                        if (!cantBuy)
                        {
                            SFXMenuBad.Play();
                        }
                    }
                }

            }

          
            //Store off the previous gamepad state
            prevtempstate[0] = tempstate[0];
            prevtempstate[1] = tempstate[1];
            prevtempstate[2] = tempstate[2];
            prevtempstate[3] = tempstate[3];



            //If X button pressed change to credits
            if (players[0].gamepadState.Buttons.X == ButtonState.Pressed && players[0].prevgamepadState.Buttons.X == ButtonState.Released)
            {
                // X from player one opens the credits; returning skips the menu handling below for
                // this frame.
                gamestate = gs.CREDITS;
                SFXMenuAccept.Play();
                return;
            }



            //Update the title menu highlighting
            if (players[0].gamepadState.ThumbSticks.Left.Y < -0.1f && !(players[0].prevgamepadState.ThumbSticks.Left.Y < -0.1f)
                || players[0].gamepadState.DPad.Down == ButtonState.Pressed && !(players[0].prevgamepadState.DPad.Down == ButtonState.Pressed))
            {

                // The title menu reacts to a much smaller stick push (0.1) than the two-player
                // menu (0.5).
                if (titleMenu.MoveSelectionDown())
                {
                    SFXMenuBeep.Play();
                }
                else
                {
                    SFXMenuBad.Play();
                }

            }
            else if (players[0].gamepadState.ThumbSticks.Left.Y > 0.1f && !(players[0].prevgamepadState.ThumbSticks.Left.Y > 0.1f)
                || players[0].gamepadState.DPad.Up == ButtonState.Pressed && !(players[0].prevgamepadState.DPad.Up == ButtonState.Pressed))
            {

                if (titleMenu.MoveSelectionUp())
                {
                    SFXMenuBeep.Play();
                }
                else
                {
                    SFXMenuBad.Play();
                }

            }


            //if player 1 is pressing the start or A button, do the menu
            if ((players[0].gamepadState.Buttons.A == ButtonState.Pressed && players[0].prevgamepadState.Buttons.A == ButtonState.Released
                || players[0].gamepadState.Buttons.Start == ButtonState.Pressed && players[0].prevgamepadState.Buttons.Start == ButtonState.Released))
            {

                // Menu order: 0 single player, 1 two-player menu, 2 how to play, 3 high scores, 4
                // quit.
                switch (titleMenu.selectedItem)
                {
                    case 0: //Start new one player non vs mode game
                        // A single-player game is a cooperative time game with only player one
                        // alive.
                        StartNewGame(gt.COOPTIME, false);
                        break;
                    case 1: //Go to two player mode menu
                        // The two-player menu keeps player one signed in and waits for player two
                        // to join.
                        gamestate = gs.TWOPPLAYERMENU;
                        break;
                    case 2:
                        gamestate = gs.HOWTOPLAY;
                        break;
                    case 3: //Show high scores menu
                        gamestate = gs.HIGHSCORE;
                        break;
                    case 4:
                        // Quit ends the game loop.
                        Exit();
                        break;
                }

                SFXMenuAccept.Play();
                // The cursor goes back to the first item for the next visit to the title screen.
                titleMenu.selectedItem = 0;


            }

            // Two spawn attempts per update keep particles falling behind the title.
            SpawnParticle();
            SpawnParticle();

            UpdateParticle();

        }

        void MovePlayers()
        {

            // Player two is only tested when alive. On contact the faster push wins: with player
            // one at 6 and player two at -2, 6 is greater than 2, so player two is thrown to 12
            // and player one bounced to -3, and the speed cap below then limits 12 to 10.
            if (players[1].alive == true && players[0].playerColRect.Intersects(players[1].playerColRect))
            {
                SFXBump.Play();
                // Both controllers rumble for 10 updates on a bump.
                players[0].SetVibration(0.0f, 1.0f, MOVESPEED);
                players[1].SetVibration(0.0f, 1.0f, MOVESPEED);

                if (players[0].velocity.X > -players[1].velocity.X)
                {
                    players[1].velocity.X = players[0].velocity.X * 2;
                    players[0].velocity.X = -players[0].velocity.X / 2;
                }
                else if (players[0].velocity.X < -players[1].velocity.X)
                {
                    players[0].velocity.X = players[1].velocity.X * 2;
                    players[1].velocity.X = -players[1].velocity.X / 2;
                }
                else
                {
                    players[0].velocity.X = -players[0].velocity.X;
                    players[1].velocity.X = -players[1].velocity.X;
                }

                // After a bump player one moves left and player two right, each at no less than 3
                // pixels per update.
                if (players[0].velocity.X > -3)
                {
                    players[0].velocity.X = -3;
                }
                if (players[1].velocity.X < 3)
                {
                    players[1].velocity.X = 3;
                }

            }



            foreach (playerObj p in players)
            {
                if (p.alive)
                {
                    //Check if player overflows points, its not gonna happen but lets be safe
                    if (p.score > 99999999)
                    {
                        // Keeps the score within the eight digits the HUD pads it to.
                        p.score = 99999999;
                    }


                    //See if the player is using the stick or the dpad, this will move them.
                    if (p.gamepadState.ThumbSticks.Left.X > 0.3f || p.gamepadState.ThumbSticks.Left.X < -.3f)
                    {

                        // A stick pushed past 0.3 adds half its deflection each update, up to 0.5;
                        // the D-pad adds a fixed 0.5; with neither, speed decays by 10 percent per
                        // update.
                        p.velocity.X += p.gamepadState.ThumbSticks.Left.X / 2;

                    }
                    else if (p.gamepadState.DPad.Left == ButtonState.Pressed)
                    {
                        p.velocity.X -= .5f;
                    }
                    else if (p.gamepadState.DPad.Right == ButtonState.Pressed)
                    {
                        p.velocity.X += .5f;
                    }
                    else if (p.velocity.X > 0)
                    {
                        p.velocity.X *= .9f;
                    }
                    else if (p.velocity.X < 0)
                    {
                        p.velocity.X *= .9f;
                    }


                    //Cap total player velocity
                    if (p.velocity.X > MOVESPEED)
                    {
                        // Speed is held to MOVESPEED, 10 pixels per update, in either direction.
                        p.velocity.X = MOVESPEED;
                    }
                    else if (p.velocity.X < -MOVESPEED)
                    {
                        p.velocity.X = -MOVESPEED;
                    }

                    //Move the player
                    p.pos.X += p.velocity.X;
                    // velocity.Y is zeroed in CreatePlayers, so players stay at the wire's height.
                    p.pos.Y += p.velocity.Y;

                    //Wall Boundries
                    if (p.pos.X <= LEFTBOUNDRY)
                    {
                        // Hitting an edge pins the player to it and sends them back the other way
                        // at no less than 3 pixels per update, with a bump sound and a short
                        // rumble.
                        SFXBump.Play();
                        p.SetVibration(0.0f, 1.0f, MOVESPEED);
                        p.pos.X = LEFTBOUNDRY;
                        p.velocity.X = -p.velocity.X;
                        if (p.velocity.X < 3)
                        {
                            p.velocity.X = 3;
                        }

                    }
                    else if (p.pos.X >= RIGHTBOUNDRY)
                    {
                        SFXBump.Play();
                        p.SetVibration(0.0f, 1.0f, MOVESPEED);
                        p.pos.X = RIGHTBOUNDRY;
                        p.velocity.X = -p.velocity.X;
                        if (p.velocity.X > -3)
                        {
                            p.velocity.X = -3;
                        }
                    }

                    //Update the Collision Boundries
                    p.collisionRect.X = (int)p.pos.X - (int)(p.sprite.Width * p.scale / 4);
                    // The catch area is a fixed 45 by 45 square whose corner sits a quarter of the
                    // scaled sprite size up and left of the position.
                    p.collisionRect.Y = (int)p.pos.Y - (int)(p.sprite.Height * p.scale / 4);
                    p.collisionRect.Height = 45;
                    p.collisionRect.Width = 45;

                    //update the player collisions with other players
                    p.playerColRect.X = (int)p.pos.X - (int)(p.sprite.Width * p.scale / 4) - 2;
                    // A separate thin 50 by 10 strip, 60 pixels lower, is used only for bumping
                    // into the other player.
                    p.playerColRect.Y = (int)p.pos.Y - (int)(p.sprite.Height * p.scale / 4) + 60;
                    p.playerColRect.Height = 10;
                    p.playerColRect.Width = 50;
                }
            }

        }

        //Start the game and set everything up
        void CreatePlayers()
        {

            // Both players are reset even in single-player games, so player two's old state cannot
            // carry into a new game.
            foreach (playerObj p in players)
            {
                p.alive = true;
                // Players are drawn at half size, and their bricks share that position and scale.
                p.scale = .5f;
                p.color = Color.White;
                p.velocity.X = 0;
                p.velocity.Y = 0;



                // New brick objects each game clear any colours left from the last one.
                p.bricks[0] = new obj_t(brickTex[DRK]);
                p.bricks[1] = new obj_t(brickTex[DIM]);
                p.bricks[2] = new obj_t(brickTex[BRT]);
                // The lamp is recreated here and placed below; the box keeps its object and is
                // only moved.
                p.lamp = new obj_t(lampTex);

                p.bricks[0].alive = p.bricks[1].alive = p.bricks[2].alive = false;

                p.draining = false;

                // Boxes and lamps are shown for both players; cooperative play hides player two's
                // below.
                p.box.alive = true;
                p.lamp.alive = true;

            }

            // Box and lamp positions are fixed near the ends of the wire: red on the left, blue on
            // the right.
            players[0].box.pos = new Vector2(105, 590);
            players[0].lamp.pos = new Vector2(101, 475);


            players[1].box.pos = new Vector2(1175, 590);
            players[1].lamp.pos = new Vector2(1171, 475);


            //Start one player mode
            if (!twoplayer)
            {
                // A single player starts in the middle at 640, 7 pixels above the wire's top edge.
                players[0].pos = new Vector2(graphics.GraphicsDevice.Viewport.Width / 2, wire.pos.Y - 7);
                // Player two stays dead, so it is not drawn, moved or tested for catches.
                players[1].alive = false;


            }
            else
            {
                // Two players start at a quarter and three quarters of the width, 320 and 960.
                players[1].alive = true;
                players[0].pos = new Vector2(graphics.GraphicsDevice.Viewport.Width / 4, wire.pos.Y - 7);
                players[1].pos = new Vector2(graphics.GraphicsDevice.Viewport.Width / 4 * 3, wire.pos.Y - 7);

                if (gametype == gt.COOPTIME)
                {
                    // In cooperative play player two has no box or lamp of their own;
                    // QueueWireParticles sends both players' sets to the red box.
                    players[1].box.alive = players[1].lamp.alive = false;
                }
            }
        }
        void SpawnParticle()
        {

            Color color;
            float ran;

            // Takes the first dead slot and returns after filling it, so each call adds at most
            // one particle and adds nothing when all 600 are alive.
            for (int i = 0; i < MAXPARTICLES; i++)
            {
                if (particleList[i].alive == false)
                {

                    // The slot gets a new plain particle, so a finished wireParticle in it is
                    // discarded.
                    particleList[i] = new obj_t(particleTex);
                    
                    // ran is uniform in [0, 9) and picks the colour or powerup below.
                    ran = RandomBetween(0, 9);

                    // Horizontal range and size depend on the screen: between the movement edges
                    // during play, across the full width on the title and text screens, and in the
                    // outer 100-pixel strips on the two-player menu and credits.
                    if (gamestate == gs.GAME || gamestate == gs.COOPWIN)
                    {
                        particleList[i].scale = .4f;
                        particleList[i].pos.X = RandomBetween(LEFTBOUNDRY, RIGHTBOUNDRY);
                    }
                    else if (gamestate == gs.TITLESCREEN || gamestate == gs.HIGHSCORE || gamestate == gs.HIGHSCORE2P || gamestate == gs.HOWTOPLAY)
                    {
                        particleList[i].scale = .6f;
                        particleList[i].pos.X = RandomBetween(0, 1280);
                    }
                    else if (gamestate == gs.TWOPPLAYERMENU || gamestate == gs.CREDITS)
                    {
                        particleList[i].scale = 1f;
                        if (RandomBetween(0f,1f) <= .5f)
                        {
                            particleList[i].pos.X = RandomBetween(0,100);
                        }
                        else
                        {
                            particleList[i].pos.X = RandomBetween(1180, 1280);
                        }
                    }

                    particleList[i].pos.Y = -20;
                    // Starts 20 pixels above the screen and falls at 0.2 times 10 to 30, that is 2
                    // to 6 pixels per update.
                    particleList[i].velocity.Y = GRAVITY * RandomBetween(10, 30);

                    particleList[i].alphaSubtract = 0;

                    // dying -1 marks a normal particle; 1 starts the fade in UpdateParticle.
                    particleList[i].alive = true;
                    particleList[i].dying = -1;
                    particleList[i].powerup = pu.NONE;
                    // In a versus win the particle instead rises from y 472 and x between 608 and
                    // 672, at 0.2 to 1 pixel per update in the winner's colour, already marked
                    // dying so it fades out.
                    if (gamestate == gs.P1WIN || gamestate == gs.P2WIN)
                    {
                        particleList[i].velocity.Y = -GRAVITY * RandomBetween(1, 5);
                        particleList[i].scale = .1f;
                        particleList[i].pos.X = RandomBetween(608, 672);
                        particleList[i].dying = 1;
                        if (gamestate == gs.P1WIN)
                        {
                            color = Color.Red;
                        }
                        else
                        {
                            color = Color.Blue;
                        }
                        particleList[i].pos.Y = 472;
                    }
                    else if (gamestate == gs.TWOPPLAYERMENU)
                    {
                        // On the two-player menu the three dark colours each take a third of the
                        // range.
                        if (ran < 3)
                        {
                            color = Color.DarkRed;
                        }
                        else if (ran < 6)
                        {
                            color = Color.DarkGreen;
                        }
                        else
                        {
                            color = Color.DarkBlue;
                        }

                    }
                    else if (powerupSpawn >= 28)
                    {
                        // Once 28 cycles have passed the next particle is a powerup, a third each
                        // for gravity, light and hot; gravity and light use their own pictures,
                        // and hot is a red particle with a cycling colour.
                        if (ran < 3)
                        {
                            particleList[i].powerup = pu.GRAVITYUP;
                            particleList[i].sprite = gravityUp;
                            particleList[i].scale = 1.0f;
                        }
                        else if (ran < 6)
                        {
                            particleList[i].powerup = pu.LIGHTUP;
                            particleList[i].sprite = lightUp;
                            particleList[i].scale = 1.0f;
                        }
                        else
                        {
                            particleList[i].powerup = pu.HOTUP;
                            particleList[i].color = new Color(new Vector4(1, 0, 0, 1));
                            particleList[i].wild = 1;
                        }


                        // The count restarts, and returning skips the colour assignment below so
                        // the powerup keeps the colour set here.
                        powerupSpawn = 0;
                        return;
                    }
                    else if (powerupMode == pu.HOTUP)
                    {

                        // During the hot powerup only red, yellow and cyan fall, a third each.
                        if (ran < 3)
                        {
                            color = new Color(new Vector4(1, 0, 0, 1));
                            particleList[i].powerIndex = 4;
                        }
                        else if (ran < 6)
                        {
                            color = new Color(new Vector4(1, 1, 0, 1));
                            particleList[i].powerIndex = 4;
                        }
                        else
                        {
                            color = new Color(new Vector4(0, 1, 1, 1));
                            particleList[i].powerIndex = BLUETORED;
                        }
                    }
                    else
                    {
                        // Normal odds over [0, 9): red below 0.4 (about 4 percent), yellow up to
                        // 0.9 (about 6 percent), green up to 2 (about 12 percent), blue up to 5 (a
                        // third), magenta up to 7 and cyan up to 9 (about 22 percent each).
                        if (ran < 0.4f)
                        {
                            color = new Color(new Vector4(1, 0, 0, 1));
                            particleList[i].powerIndex = 4;
                        }
                        else if (ran < 0.9f)
                        {
                            color = new Color(new Vector4(1, 1, 0, 1));
                            particleList[i].powerIndex = 4;
                        }
                        else if (ran < 2)
                        {
                            color = new Color(new Vector4(0, 1, 0, 1));
                            particleList[i].powerIndex = BLUETORED;
                        }
                        else if (ran < 5)
                        {
                            color = new Color(new Vector4(0, 0, 1, 1));
                            particleList[i].powerIndex = REDTOGREEN;
                        }
                        else if (ran < 7)
                        {
                            color = new Color(new Vector4(1, 0, 1, 1));
                            particleList[i].powerIndex = GREENTOBLUE;
                        }
                        else
                        {
                            color = new Color(new Vector4(0, 1, 1, 1));
                            particleList[i].powerIndex = BLUETORED;
                        }
                    }


                    particleList[i].color = color;
                    return;
                }
            }
        }

        void UpdateParticle()
        {
            

            // One shared pulse for all plain particles: alphaSubtract rises by 2 to 100 and falls
            // by 2 back to 0, about 100 updates per round trip.
            if (fadedown)
            {
                if (alphaSubtract < 100)
                    alphaSubtract+=2;
                else
                    fadedown = false;
            }
            else
            {
                if (alphaSubtract > 0)
                    alphaSubtract-=2;
                else
                    fadedown = true;
            }


            byte r, g, b, a;

            foreach (obj_t particle in particleList)
            {
                if (particle.alive)
                {
                    r = particle.color.R;
                    g = particle.color.G;
                    b = particle.color.B;
                    a = particle.color.A;

                    // In the versus win states velocity gains GRAVITY each update and is applied
                    // here as well as in the move below, so these particles take two steps per
                    // update and arc back down.
                    if (gamestate == gs.P1WIN || gamestate == gs.P2WIN)
                    { 
                        particle.velocity.Y += GRAVITY;
                        particle.pos += particle.velocity;
                    
                    }

                    // The gravity powerup triples the fall of plain particles; wire particles keep
                    // their own speed.
                    if (powerupMode == pu.GRAVITYUP && !(particle is wireParticle))
                    {
                        particle.pos += particle.velocity * 3;
                    }
                    else
                        particle.pos += particle.velocity;

                    //adjust particle collisions
                    particle.collisionRect.Height = 20;
                    // The catch box is 5 by 20 pixels, offset up and left by its size times the
                    // scale; at scale 0.4 its corner is 2 pixels left of and 8 pixels above the
                    // position.
                    particle.collisionRect.Width = 5;

                    particle.collisionRect.X = (int)particle.pos.X - (int)(particle.collisionRect.Width * particle.scale);
                    particle.collisionRect.Y = (int)particle.pos.Y - (int)(particle.collisionRect.Height * particle.scale);

                    //Move wire particles to their boxes
                    if (particle is wireParticle)
                    {
                        // MoveToBox carries the particle through its stages toward the box and
                        // scores the set when all three have arrived.
                        wireParticle wp = (wireParticle)particle;

                        // MoveToBox returns 5 while a set is still travelling and a band from 0 to
                        // 4 when a set scores, so a scoring set gets one floating label.
                        byte score = wp.MoveToBox(powerupMode);
                        if (score != 5)
                        {
                            for (int i = 0; i < MAXSCORETEXT; i++)
                            {
                                // The first free slot is used, provided fewer than MAXSCORETEXT
                                // labels are alive.
                                if (!scoreText[i].alive && totScoreText < MAXSCORETEXT)
                                {


                                    if (score == 4)
                                    {
                                        // Band 4 has no picture of its own and reuses band 3's
                                        // with a cycling colour.
                                        scoreText[i] = new obj_t(scoreTex[score - 1]);
                                        scoreText[i].wild = 1;
                                    }
                                    else
                                    {
                                        scoreText[i] = new obj_t(scoreTex[score]);
                                    }
                                    scoreText[i].pos = particle.pos;
                                    scoreText[i].alive = true;
                                    // A label left of x 400 drifts right and otherwise drifts
                                    // left, at 5 pixels per update.
                                    if (wp.pos.X < 400)
                                    {
                                        scoreText[i].velocity.X = MOVESPEED / 2;
                                    }
                                    else
                                    {
                                        scoreText[i].velocity.X = -MOVESPEED / 2;
                                    }
                                    totScoreText++;

                                    break;
                                }
                            }
                        }


                    }

                    // Plain particles follow the shared pulse; wild ones cycle their colour
                    // through GoWild instead.
                    if (particle.wild == 0 && !(particle is wireParticle))
                        particle.alphaSubtract = alphaSubtract;

                    if (particle.wild != 0)
                        GoWild(particle, 10, 40, 255);

                    //kill the particle if its off screen
                    if (particle.pos.Y > graphics.GraphicsDevice.Viewport.Height + particle.sprite.Height)
                        particle.alive = false;

                    //if the particle is dying process the death
                    if (particle.dying == 1)
                    {
                        // A dying particle loses 15 alpha per update; from 255 that reaches 0
                        // after 17 updates, which ends it just below.
                        a -= 15;
                        particle.color = new Color(r, g, b, a);
                        // It also slows, its fall speed divided by 1.1 each update.
                        particle.velocity.Y /= 1.1f;
                    }


                    // a is a byte, so this holds only when it is exactly 0.
                    if (a <= 0)
                    {
                        particle.alive = false;
                    }

                    // Only live plain particles that are not already dying can be caught, and a
                    // draining player catches nothing until the drain ends.
                    if (particle.dying != 1 && particle.alive && !(particle is wireParticle))
                    {

                        foreach (playerObj player in players)
                        {
                            if (player.alive && !player.draining  && particle.collisionRect.Intersects(player.collisionRect))
                            {
                                // A powerup replaces whatever powerup was running and lasts 10
                                // cycles.
                                if (particle.powerup != pu.NONE)
                                {
                                    powerupMode = particle.powerup;
                                    powerupTimer = 10;
                                }
                                else
                                {
                                    //Assign player pieces
                                    if (player.bricks[0].alive == false)
                                    {
                                        // The caught colour and its powerIndex fill the first
                                        // empty brick; filling the third sends all three toward
                                        // the box.
                                        player.bricks[0].color = particle.color;
                                        player.bricks[0].alive = true;
                                        player.bricks[0].powerIndex = particle.powerIndex;
                                    }
                                    else if (player.bricks[1].alive == false)
                                    {
                                        player.bricks[1].color = particle.color;
                                        player.bricks[1].alive = true;
                                        player.bricks[1].powerIndex = particle.powerIndex;
                                    }
                                    else if (player.bricks[2].alive == false)
                                    {
                                        player.bricks[2].color = particle.color;
                                        player.bricks[2].alive = true;
                                        player.bricks[2].powerIndex = particle.powerIndex;

                                        // Also marks the player as draining, which stops further
                                        // catches until SpawnWireParticle has emptied the bricks.
                                        QueueWireParticles(player);
                                    }
                                }

                                Texture2D banner = null;


                                // Gravity and light shake both controllers, for 60 and 120
                                // updates; any other catch rumbles only the catcher, for 10.
                                if (particle.powerup == pu.GRAVITYUP)
                                {
                                    
                                    SFXGravity.Play();
                                    players[0].SetVibration(1.0f, 1.0f, 60);
                                    players[1].SetVibration(1.0f, 1.0f, 60);
                                    banner = gravityTextTex;
                                }
                                else if (particle.powerup == pu.LIGHTUP)
                                {
                                    
                                    SFXThunder.Play();
                                    players[0].SetVibration(1.0f, 1.0f, 120);
                                    players[1].SetVibration(1.0f, 1.0f, 120);
                                    banner = thunderTextTex;
                                }
                                else
                                {
                                    SFXCatch.Play();
                                    player.SetVibration(0.5f, 0.5f, 10);
                                    banner = lightRainTextTex;
                                }

                               
                                // Marked dying so it fades over the next updates and cannot be
                                // caught again.
                                particle.dying = 1;

                                // Only powerups show a banner; the hot powerup, which takes the
                                // last branch above, shows the light rain banner.
                                if (banner != null && particle.powerup != pu.NONE)
                                {
                                    for (int i = 0; i < MAXSCORETEXT; i++)
                                    {
                                        if (!scoreText[i].alive && totScoreText < MAXSCORETEXT)
                                        {
                                            // The banner enters at the left edge at mid-height and
                                            // slides right at 10 pixels per update.
                                            scoreText[i] = new obj_t(banner);
                                            scoreText[i].pos.X = 0;
                                            scoreText[i].pos.Y = 360;
                                            scoreText[i].alive = true;
                                            scoreText[i].velocity.X = MOVESPEED;
                                            totScoreText++;
                                            break;
                                        }
                                    }
                                }

                                // A particle is given to one player at most.
                                break;
                            }
                        }
                    }
                }

            }
        }

        Vector2 PickRandomDirection()
        {

            // A random angle on the full circle gives a direction whose horizontal part is scaled
            // by 5 and vertical part by 10.
            float angle = RandomBetween(0, (float)(Math.PI * 2));
            Vector2 vel = new Vector2(

                (float)Math.Cos(angle) * (MOVESPEED / 2),
                (float)Math.Sin(angle) * (MOVESPEED)
            );

            return vel;


        }

        float RandomBetween(float min, float max)
        {
            // Uniform in [min, max): NextDouble is below 1, so max itself is never returned.
            return min + (float)random.NextDouble() * (max - min);
        }



        void InitWire()
        {
            wire = new obj_t(Content.Load<Texture2D>("Graphics\\wire"));
            wire.pos.X = 0;
            // The wire sits one and a half of its own heights above the bottom of the 720-pixel
            // screen.
            wire.pos.Y = 720 - (wire.sprite.Height * 1.5f);
        }

        void DrawWire()
        {
            spriteBatch.Draw(wire.sprite, wire.pos, Color.White);
        }

        //Inititialize the menus
        void InitMenus()
        {
            // Sizes match the AddItem calls below: five title items, two pause items and five
            // two-player items.
            titleMenu = new Menu(5);
            pauseMenu = new Menu(2);
            twoPlayerMenu = new Menu(5);

            titleMenu.AddItem(Content.Load<Texture2D>("Graphics\\singleplayer"), new Vector2(640, 490), .5f);
            titleMenu.AddItem(Content.Load<Texture2D>("Graphics\\twoplayer"), new Vector2(640, 530), .5f);
            titleMenu.AddItem(Content.Load<Texture2D>("Graphics\\howtoplaymenu"), new Vector2(640, 570), .5f);
            titleMenu.AddItem(Content.Load<Texture2D>("Graphics\\highscoretext"), new Vector2(640, 610), .5f);
            titleMenu.AddItem(Content.Load<Texture2D>("Graphics\\quit"), new Vector2(640, 650), .5f);

            titleMenu.selectedItem = 0;
            titleMenu.alive = true;

            pauseMenu.AddItem(Content.Load<Texture2D>("Graphics\\resume"), new Vector2(640, 360), .5f);
            pauseMenu.AddItem(Content.Load<Texture2D>("Graphics\\return"), new Vector2(640, 400), .5f);
            pauseMenu.selectedItem = 0;
            pauseMenu.alive = false;

            // The first picture shows while the toggle is true (coop, time), the second while it
            // is false (versus, point).
            twoPlayerMenu.AddItem(Content.Load<Texture2D>("Graphics\\coop"), Content.Load<Texture2D>("Graphics\\versus"), new Vector2(640, 480), .5f);
            twoPlayerMenu.AddItem(Content.Load<Texture2D>("Graphics\\time"),  Content.Load<Texture2D>("Graphics\\point"), new Vector2(640, 530), .5f);
            twoPlayerMenu.AddItem(Content.Load<Texture2D>("Graphics\\pointlimit"), new Vector2(640, 580), .5f);
            // The point and time limit items share one position; one of them is kept disabled, and
            // Menu.Draw skips disabled items.
            twoPlayerMenu.AddItem(Content.Load<Texture2D>("Graphics\\timelimit"), new Vector2(640, 580), .5f);
            twoPlayerMenu.AddItem(Content.Load<Texture2D>("Graphics\\startgame"), new Vector2(640, 630), .5f);
            // At first only the coop toggle can be chosen; the match type, the time limit and
            // Start Game are faded.
            twoPlayerMenu.menuItems[1].alive = twoPlayerMenu.menuItems[3].alive = twoPlayerMenu.menuItems[4].alive = false;
            twoPlayerMenu.menuItems[2].disabled = true;

            pressStartTex = Content.Load<Texture2D>("Graphics\\pressstart");

        }

        //Handle the pause menu input
        void DoPauseMenu()
        {

            

            // Only the controller of the player who paused moves the pause cursor and confirms.
            if (players[whoPaused].gamepadState.ThumbSticks.Left.Y < -0.1f && !(players[whoPaused].prevgamepadState.ThumbSticks.Left.Y < -0.1f)
                || players[whoPaused].gamepadState.DPad.Down == ButtonState.Pressed && !(players[whoPaused].prevgamepadState.DPad.Down == ButtonState.Pressed))
            {

                if (pauseMenu.MoveSelectionDown())
                {
                    SFXMenuBeep.Play();
                }
                else
                {
                    SFXMenuBad.Play();
                }

            }
            else if (players[whoPaused].gamepadState.ThumbSticks.Left.Y > 0.1f && !(players[whoPaused].prevgamepadState.ThumbSticks.Left.Y > 0.1f)
                || players[whoPaused].gamepadState.DPad.Up == ButtonState.Pressed && !(players[whoPaused].prevgamepadState.DPad.Up == ButtonState.Pressed))
            {

                if (pauseMenu.MoveSelectionUp())
                {
                    SFXMenuBeep.Play();
                }
                else
                {
                    SFXMenuBad.Play();
                }

            }

            if ((players[whoPaused].gamepadState.Buttons.A == ButtonState.Pressed && players[whoPaused].prevgamepadState.Buttons.A == ButtonState.Released
                || players[whoPaused].gamepadState.Buttons.Start == ButtonState.Pressed && players[whoPaused].prevgamepadState.Buttons.Start == ButtonState.Released))
            {

                // Item 0 resumes the game; item 1 ends it and returns to the title with particles
                // fading out.
                switch (pauseMenu.selectedItem)
                {
                    case 0:
                        gamestate = gs.GAME;
                        break;
                    case 1:
                        ReturnToTitle(true);
                        break;
                }

                SFXMenuAccept.Play();
                // The cursor goes back to Resume for the next pause.
                pauseMenu.selectedItem = 0;

            }

        }

        void GetGamepadStates()
        {
            
            // Each state comes from the controller stored in playerIndex, so handlers read the
            // joined controllers rather than fixed pads.
            players[0].gamepadState = GamePad.GetState(players[0].playerIndex);
            players[1].gamepadState = GamePad.GetState(players[1].playerIndex);

        }

        void QueueWireParticles(playerObj player)
        {

            // i counts the particles placed (0 to 2) and k is each one's queue wait, 10, 20 and
            // 30, so they leave one after another.
            byte i = 0;
            byte k = 10;
            wireParticle[] w = new wireParticle[3];

            for (int j = 0; j < MAXPARTICLES; j++)
            {
                if (!particleList[j].alive)
                {
                    // Player one, and either player in a cooperative game, aim at the red box;
                    // player two in versus aims at the blue box.
                    if (player == players[0] || gametype == gt.COOPTIME)
                    {
                        switch (i)
                        {
                            case 0:
                                // Each new wireParticle starts 10 pixels below its owner, alive
                                // and with inQueue 0, tied to the owner whose bricks it empties on
                                // release.
                                particleList[j] = new wireParticle(particleTex, player, k, RED_TARG_LEFT);
                                break;
                            case 1:
                                particleList[j] = new wireParticle(particleTex, player, k, RED_TARG_RIGHT);
                                break;
                            default:
                                particleList[j] = new wireParticle(particleTex, player, k, RED_TARG_BOTTOM);
                                break;
                        }
                    }
                    else
                    {
                        switch (i)
                        {
                            case 0:
                                particleList[j] = new wireParticle(particleTex, player, k, BLUE_TARG_LEFT);
                                break;
                            case 1:
                                particleList[j] = new wireParticle(particleTex, player, k, BLUE_TARG_RIGHT);
                                break;
                            default:
                                particleList[j] = new wireParticle(particleTex, player, k, BLUE_TARG_BOTTOM);
                                break;
                        }
                    }


                    w[i] = (wireParticle)particleList[j];
                    // Particle i takes brick i's colour and powerIndex, which MoveToBox later
                    // combines.
                    particleList[j].color = player.bricks[i].color;
                    particleList[j].powerIndex = player.bricks[i].powerIndex;

                    i++;
                    k += 10;

                    if (i == 3)
                    {
                        // Once three are placed, each is linked to the other two so MoveToBox can
                        // wait for the whole set and score it together.
                        w[0].friends[0] = w[1];
                        w[0].friends[1] = w[2];
                        w[1].friends[0] = w[0];
                        w[1].friends[1] = w[2];
                        w[2].friends[0] = w[0];
                        w[2].friends[1] = w[1];
                        break;
                    }



                }
            }

            // SpawnWireParticle clears this when the last brick empties.
            player.draining = true;
        }

        void SpawnWireParticle()
        {
            wireParticle wp;

            foreach (obj_t particle in particleList)
            {
                if (particle is wireParticle)
                {
                    wp = (wireParticle)particle;

                    // The first queued particle in pool order whose count has reached its wait is
                    // released: it starts falling at 5 pixels per update, and inQueue -1 marks it
                    // as out of the queue.
                    if (wp.inQueue >= wp.wait)
                    {
                        wp.velocity.Y = MOVESPEED / 2;
                        wp.scale = .5f;
                        wp.alive = true;
                        wp.inQueue = -1;
                        
                        //shuffle colors
                        if (!wp.owner.bricks[1].alive)
                        {
                            // Each release empties one brick and moves the colours down: with
                            // bricks A, B, C the first release leaves two bricks coloured B and C,
                            // the second one brick coloured C, and the third none, which also ends
                            // draining.
                            wp.owner.bricks[0].alive = false;
                            wp.owner.draining = false;
                        } else if (!wp.owner.bricks[2].alive)
                        {
                            wp.owner.bricks[1].alive = false;
                        }
                        
                        wp.owner.bricks[2].alive = false;

                        wp.owner.bricks[0].color = wp.owner.bricks[1].color;
                        wp.owner.bricks[1].color = wp.owner.bricks[2].color;

                        // A short left-motor rumble and the drain sound mark each release.
                        wp.owner.SetVibration(1.0f, 0f, 5);

                        SFXDrain.Play();

                        // Only one particle is released per update.
                        return;
                    }
                }
            }
        }

        void UpdateScoring()
        {
            // Each live label moves by its velocity and fades by 2 per update; after 125 updates
            // its alphaSubtract reaches 250 and the slot is freed.
            foreach (obj_t score in scoreText)
            {
                if (score.alive)
                {
                    score.pos += score.velocity;
                    score.alphaSubtract += 2;

                    if (score.alphaSubtract >= 250)
                    {
                        totScoreText--;
                        score.alive = false;
                    }

                    if (score.wild != 0)
                    {
                        // Wild labels also cycle colour, in steps of 20.
                        GoWild(score, 20, 40, 255);
                    }
                }
            }
        }

        //Draw points and time left
        void DrawHUD()
        {

            String hud;
            

            if (gametype == gt.COOPTIME || gametype == gt.VSTIME)
            {
                //Draw time left
                hud = "TIME";
                // The time panel only appears in the two time-limit game types.
                spriteBatch.Draw(timeGlowTex, new Vector2(425, -140), Color.White);
                spriteBatch.DrawString(font, hud, new Vector2(640 - (font.MeasureString(hud) / 2).X, 40), Color.LightGreen);
                // The time is shown as three digits within 0 to 999, so the negative values during
                // the pause after cooperative success read 000.
                hud = MathHelper.Clamp(timeLeft, 0, 999).ToString().PadLeft(3, '0');
                spriteBatch.DrawString(font, hud, new Vector2(640 - (font.MeasureString(hud) / 2).X, 80), Color.LightGreen);
            }


            //Draw the points
           
            if (players[0].alive)
            {
                // Scores are padded to eight digits, the size MovePlayers caps them to.
                hud = players[0].score.ToString().PadLeft(8, '0');
                // Player one's score sits in red at the top left and player two's in blue at the
                // top right.
                spriteBatch.Draw(glowTex, new Vector2(70,20), Color.Red);
                spriteBatch.DrawString(font, hud, new Vector2(120, 40), Color.Red);
            }

            if (players[1].alive)
            {
                hud = players[1].score.ToString().PadLeft(8, '0');
                spriteBatch.Draw(glowTex, new Vector2(950,20), Color.Blue);
                spriteBatch.DrawString(font, hud, new Vector2(1000, 40), Color.Blue);
            }
          

            //Update text scoring
            byte r, g, b, a;

            foreach (obj_t score in scoreText)
            {
                if (score.alive)
                {

                    r = score.color.R;
                    g = score.color.G;
                    b = score.color.B;
                    // Labels start at full alpha and fade as UpdateScoring raises alphaSubtract
                    // toward 250.
                    a = (byte)(score.color.A - score.alphaSubtract);

                    spriteBatch.Draw(score.sprite, score.pos, null, new Color(r, g, b, a), 0, score.center, score.scale, SpriteEffects.None, 0);
                }

            }
        }

        /// <summary>
        /// Moves the colour one step around a red, green, blue cycle per call: stage 1 raises green
        /// and lowers red, stage 2 raises blue and lowers green, stage 3 raises red and lowers
        /// blue, and a stage ends when both its channels reach their bounds. The bounds are
        /// narrowed by change first, so (10, 40, 255) gives 50 and 245 and a step never leaves 0 to
        /// 255; a white label needs 21 steps for red to fall from 255 to 45 and leave stage 1.
        /// </summary>
        void GoWild(obj_t obj,  byte change, byte min, byte max)
        {
            min += change;
            max -= change;

            byte r, g, b, a;
            r = obj.color.R;
            g = obj.color.G;
            b = obj.color.B;
            a = obj.color.A;

            if (obj.wild == 1)
            {
                if (g < max)
                    g += change;
                if (r > min)
                    r -= change;

                if (r <= min && g >= max)
                    obj.wild = 2;

            }
            else if (obj.wild == 2)
            {
                if (b < max)
                    b += change;
                if (g > min)
                    g -= change;

                if (g <= min && b >= max)
                    obj.wild = 3;

            }
            else if (obj.wild == 3)
            {
                if (r < max)
                    r += change;
                if (b > min)
                    b -= change;

                if (b <= min && r >= max)
                    obj.wild = 1;

            }

            obj.color = new Color(r, g, b, a);
        }

        //Checks if someone has paused the game :O
        void CheckPause()
        {
            //If player 1 press start, pause to their menu
            if (players[0].gamepadState.Buttons.Start == ButtonState.Pressed && players[0].prevgamepadState.Buttons.Start == ButtonState.Released
                || Guide.IsVisible || players[0].gamepadState.IsConnected == false)
            {
                // Player one pauses with Start, and the game also pauses whenever the guide is
                // visible or player one's controller disconnects.
                gamestate = gs.PAUSED;
                whoPaused = 0;
            }
            //if player 2 press start pause to their menu
            else if ((players[1].gamepadState.Buttons.Start == ButtonState.Pressed && players[1].prevgamepadState.Buttons.Start == ButtonState.Released)
                || twoplayer && players[1].gamepadState.IsConnected == false)
            {
                // Player two pauses with Start; a disconnect of player two's controller only
                // pauses two-player games.
                gamestate = gs.PAUSED;
                whoPaused = 1;
            }

            if (gamestate == gs.PAUSED)
            {
                // The sound plays on the update the game becomes paused, since this only runs in
                // the GAME state.
                SFXMenuAccept.Play();
            }
        }

        //New Game, wow!
        void StartNewGame(gt type, bool twop)
        {
            // Game music plays at half volume; ReturnToTitle restores the title music at full
            // volume.
            MediaPlayer.Play(bgMusic);
            MediaPlayer.Volume = .5f;
            MediaPlayer.IsRepeating = true;

            // Five cycles of the goal text at the start; the time-limit versus game turns it off
            // below.
            introTimer = 5;

            // Particles left from the menu fade out instead of vanishing.
            foreach (obj_t particle in particleList)
            {
                particle.dying = 1;
            }

            gamestate = gs.GAME;
            gametype = type;
            twoplayer = twop;
            powerupMode = pu.NONE;
            powerupTimer = powerupSpawn = 0;

            // Only time games set the clock; a point game ends on score alone, and the HUD hides
            // its time.
            if (type == gt.COOPTIME)
            {
                timeLeft = coopTimeLimit;
            }
            else if (type == gt.VSTIME)
            {
                timeLeft = vsTimeLimit;
                introTimer = 0;
            }

            // CreatePlayers reads twoplayer and gametype, so it runs after they are set.
            CreatePlayers();

            if (type == gt.COOPTIME)
            {
                // The right movement edge is 1154 in cooperative games and 1114 in versus games.
                RIGHTBOUNDRY = 1154;
            }
            else
            {
                RIGHTBOUNDRY = 1114;
            }

            newHighScore = false;

            // Both the round scores and the running totals start at 0.
            players[0].score = players[0].totalScore = players[1].score = players[1].totalScore = 0;
        }

        void CheckTimeAndScore()
        {

            // Tested for exactly 0 once per update in the GAME state; DoGame lowers timeLeft by
            // one per cycle just before, so every value is seen here.
            if (timeLeft == 0)
            {
                Texture2D t, t2;
                string n, n2;
                if (gametype == gt.COOPTIME)
                {
                    
                    // Round scores are added to running totals, which carry across successive
                    // cooperative rounds until a round fails.
                    players[0].totalScore += players[0].score;
                    players[1].totalScore += players[1].score;

                    // Two players need their combined score, one player their own: 9000 + 7000 =
                    // 16000 meets 15000, and the next round then asks for 20000.
                    if (twoplayer && players[0].score + players[1].score >= coopPointLimit || !twoplayer && players[0].score >= coopPointLimit)
                    {

                        gamestate = gs.COOPWIN;
                        coopPointLimit += 5000;
                    }
                    else
                    {
                        gamestate = gs.COOPLOSE;

                        // On failure the session total is offered to the one- or two-player table,
                        // with gamer pictures and tags, or the red or blue guest picture and Guest
                        // when a player has none; trial mode records nothing.
                        if (newHighScore == false && !Guide.IsTrialMode)
                        {
                            if (players[0].profile != null)
                            {
                                t = players[0].profile.GamerPicture;
                            }
                            else { t = redGamerTag; }

                            if (players[0].signedInGamer != null) { n = players[0].signedInGamer.Gamertag; }
                            else { n = "Guest"; }

                            if (twoplayer)
                            {
                                if (players[1].profile != null) { t2 = players[1].profile.GamerPicture; }
                                else { t2 = blueGamerTag; }
                                if (players[1].signedInGamer != null) { n2 = players[1].signedInGamer.Gamertag; }
                                else { n2 = "Guest"; }

                                // Two-player entries keep both pictures and tags and the sum of
                                // both totals.
                                newHighScore = highScoreList2P.AddHighScore(t, t2, n, n2, players[0].totalScore + players[1].totalScore);
                            }
                            else
                            {
                                newHighScore = highScoreList.AddHighScore(t, n, players[0].totalScore);
                            }

                        }

                        //OHHH FADE OUT
                        screenFading = true;
                        // Particles fade out under the growing black fade.
                        foreach (obj_t p in particleList)
                        {
                            p.dying = 1;
                        }
                    }

                }
                else if (gametype == gt.VSTIME)
                {

                    // A time-limit versus match goes to whoever has more points, and equal scores
                    // are a draw.
                    if (players[0].score > players[1].score)
                    {
                        gamestate = gs.P1WIN;
                    }
                    else if (players[1].score > players[0].score)
                    {
                        gamestate = gs.P2WIN;
                    }
                    else
                    {
                        gamestate = gs.DRAW;
                    }

                    foreach (obj_t p in particleList)
                    {
                        p.dying = 1;
                    }

                    screenFading = true;
                }
            }

            // The point limit is checked every update; player one is tested first, so if both pass
            // it on the same update player one wins.
            if (gametype == gt.VSPOINT)
            {
                for (int i = 0; i < 2; i++)
                {
                    if (players[i].score >= vsPointLimit)
                    {
                        foreach (obj_t p in particleList)
                        {
                            p.dying = 1;
                        }

                        if (i == 0)
                        {
                            gamestate = gs.P1WIN;
                        }
                        else
                        {
                            gamestate = gs.P2WIN;
                        }

                        screenFading = true;
                        // Returning stops the check so player two is not tested after player one
                        // has won.
                        return;
                    }
                }
            }



        }
        //Check if player one starts, if they do return true else false
        public bool CheckPlayerOneStart()
        {

            // Controllers are tried in order One to Four, and the first supported one with Start
            // down becomes player one's; it tests that Start is down, not that it was just
            // pressed.
            GamePadCapabilities capabilities = GamePad.GetCapabilities(PlayerIndex.One);


            if (IsSupported(capabilities.GamePadType))
            {
                GamePadState state = GamePad.GetState(PlayerIndex.One);
                if (state.Buttons.Start == ButtonState.Pressed)
                {
                    players[0].playerIndex = PlayerIndex.One;
                    return true;
                }

            }

            capabilities = GamePad.GetCapabilities(PlayerIndex.Two);

            if (IsSupported(capabilities.GamePadType))
            {
                GamePadState state = GamePad.GetState(PlayerIndex.Two);
                if (state.Buttons.Start == ButtonState.Pressed)
                {
                    players[0].playerIndex = PlayerIndex.Two;
                    return true;
                }
            }

            capabilities = GamePad.GetCapabilities(PlayerIndex.Three);

            if (IsSupported(capabilities.GamePadType))
            {
                GamePadState state = GamePad.GetState(PlayerIndex.Three);
                if (state.Buttons.Start == ButtonState.Pressed)
                {
                    players[0].playerIndex = PlayerIndex.Three;
                    return true;
                }
            }

            capabilities = GamePad.GetCapabilities(PlayerIndex.Four);

            if (IsSupported(capabilities.GamePadType))
            {
                GamePadState state = GamePad.GetState(PlayerIndex.Four);
                if (state.Buttons.Start == ButtonState.Pressed)
                {
                    players[0].playerIndex = PlayerIndex.Four;
                    return true;
                }
            }

            return false;
        }

        public bool CheckPlayerTwoStart(PlayerIndex playerOne, out PlayerIndex playerTwo)
        {


            // Starts as player one's controller so the out value is set on every path; the search
            // below skips that controller.
            playerTwo = playerOne;

            GamePadCapabilities capabilities = GamePad.GetCapabilities(PlayerIndex.One);

            if (IsSupported(capabilities.GamePadType))
            {
                GamePadState state = GamePad.GetState(PlayerIndex.One);
                if (state.Buttons.Start == ButtonState.Pressed && playerOne != PlayerIndex.One)
                {
                    playerTwo = PlayerIndex.One;
                    return true;
                }

            }

            capabilities = GamePad.GetCapabilities(PlayerIndex.Two);

            if (IsSupported(capabilities.GamePadType))
            {
                GamePadState state = GamePad.GetState(PlayerIndex.Two);
                if (state.Buttons.Start == ButtonState.Pressed && playerOne != PlayerIndex.Two)
                {
                    playerTwo = PlayerIndex.Two;
                    return true;
                }
            }

            capabilities = GamePad.GetCapabilities(PlayerIndex.Three);

            if (IsSupported(capabilities.GamePadType))
            {
                GamePadState state = GamePad.GetState(PlayerIndex.Three);
                if (state.Buttons.Start == ButtonState.Pressed && playerOne != PlayerIndex.Three)
                {
                    playerTwo = PlayerIndex.Three;
                    return true;
                }
            }

            capabilities = GamePad.GetCapabilities(PlayerIndex.Four);

            if (IsSupported(capabilities.GamePadType))
            {
                GamePadState state = GamePad.GetState(PlayerIndex.Four);
                if (state.Buttons.Start == ButtonState.Pressed && playerOne != PlayerIndex.Four)
                {
                    playerTwo = PlayerIndex.Four;
                    return true;
                }
            }

            return false;
        }

        private static bool IsSupported(GamePadType type)
        {
            // Accepts gamepads, arcade sticks and flight sticks; other controller types never
            // join.
            switch (type)
            {
                case GamePadType.GamePad:
                case GamePadType.ArcadeStick:
                case GamePadType.FlightStick:
                    return true;
                default:
                    return false;
            }
        }

        // Search through all the Gamers connected to the game
        public static SignedInGamer FindGamer(PlayerIndex index)
        {
            // Returns the gamer signed in on that controller, or null when none is, which the
            // menus show as a guest.
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                if (gamer.PlayerIndex == index)
                {
                    return gamer;
                }
            }

            return null;
        }


        //Do the ok fade thing :3
        private void DrawScreenFades()
        {

            Rectangle wholeScreen = new Rectangle(0, 0, 1280, 720);

            // Nothing happens until a game end sets screenFading.
            if (!screenFading)
                return;

            if (alphaFadeUp)
            {
                // alphaFade climbs by 0.05 per drawn frame to 10 and then falls back to 0. Colour
                // alpha above 1 shows as fully opaque, so the screen turns black in about 20
                // frames and stays black for about 180 more on the way up and 170 on the way down,
                // until the end screens act at 1.5.
                alphaFade += 0.05f;

                if (alphaFade >= 10f)
                {
                    alphaFadeUp = false;

                    // Round scores are cleared while the screen is fully black.
                    players[0].score = players[1].score = 0;
                }
            }
            else
            {
                alphaFade -= 0.05f;
            }



            // Back at 0 the fade stops and is reset for the next game end.
            if (alphaFade <= 0.0f && alphaFadeUp == false)
            {
                screenFading = false;
                alphaFadeUp = true;
            }

            // The black overlay covers the whole 1280 by 720 screen with the current fade as its
            // alpha.
            spriteBatch.Draw(blackTex, wholeScreen, new Color(.0f, .0f, 0.0f, alphaFade));


        }

        void DrawCoopSuccessFailScreen()
        {
            String get;

            // In COOPWIN DoGame keeps lowering timeLeft below 0; while it is 0 the round scores
            // are cleared, and at -5, five cycles later, play resumes with a full clock.
            if (gamestate == gs.COOPWIN)
            {
                get = "Now try for " + coopPointLimit + " points!";


                if (timeLeft == -5)
                {
                    gamestate = gs.GAME;
                    timeLeft = coopTimeLimit;
                }
                else if (timeLeft == 0)
                {
                    players[0].score = players[1].score = 0;
                }

                spriteBatch.Draw(successTex, new Vector2(640 - (successTex.Width / 2), 360 - (successTex.Height / 2)), Color.White);
                spriteBatch.DrawString(font, get, new Vector2(640 - (font.MeasureString(get).X / 2), 400), Color.White);

            }
            else if (alphaFadeUp == false && alphaFade <= 1.5f)
            {
                // On failure the exit waits until the fade has come back down to 1.5, while the
                // screen is still black: a new high score is saved, then the game goes to the
                // title screen, the two-player menu, or the matching high score table.
                if (gamestate == gs.COOPLOSE)
                {
                    if (newHighScore)
                    {
                        DoSaveGame(device);
                    }

                    if (twoplayer)
                    {
                        // ReturnToTitle resets the game first; the state it sets is then replaced
                        // by the two-player menu or the high score table.
                        ReturnToTitle(true);
                        gamestate = gs.TWOPPLAYERMENU;
                        if (newHighScore)
                        {
                            gamestate = gs.HIGHSCORE2P;
                        }
                    }
                    else
                    {
                        ReturnToTitle(true);

                        if (newHighScore)
                        {
                            gamestate = gs.HIGHSCORE;
                        }
                    }
                }

                // The clock is refilled for the next game.
                timeLeft = coopTimeLimit;
            }

            if (gamestate == gs.COOPLOSE)
            {
                spriteBatch.Draw(failureTex, new Vector2(640 - (failureTex.Width / 2), 360 - (failureTex.Height / 2)), Color.White);

                // The line below the failure banner announces a new high score, or notes that
                // trial mode keeps none.
                if (newHighScore && !Guide.IsTrialMode)
                {
                    get = "New high score!!";
                    spriteBatch.DrawString(font, get, new Vector2(640 - (font.MeasureString(get).X / 2), 500), Color.Yellow);
                }
                else if (Guide.IsTrialMode)
                {
                    get = "No high scores in Trial Mode";
                    spriteBatch.DrawString(font, get, new Vector2(640 - (font.MeasureString(get).X / 2), 500), Color.Yellow);
                }
            }
        }

        void DrawPlayerWin()
        {
            // Once the fade has come back down to 1.5 the versus game ends and returns to the
            // two-player menu with scores cleared.
            if (alphaFadeUp == false && alphaFade <= 1.5f)
            {
                ReturnToTitle(true);
                gamestate = gs.TWOPPLAYERMENU;
                players[0].score = players[1].score = 0;
            }

            // The winner banner and gamer tag background take the winner's colour, with the
            // winner's profile picture or that side's guest picture.
            if (gamestate == gs.P1WIN)
            {
                spriteBatch.Draw(winnerTex, new Vector2(640 - (winnerTex.Width / 2), 360 - (winnerTex.Height / 2)), Color.Red);
                spriteBatch.Draw(gamertagBGTex, new Vector2(540, 340), Color.Red);

                if (players[0].profile != null)
                {
                    spriteBatch.Draw(players[0].profile.GamerPicture, new Vector2(608, 408), Color.White);
                }
                else
                {
                    spriteBatch.Draw(redGamerTag, new Vector2(608, 408), Color.White);
                }



            }
            else if (gamestate == gs.P2WIN)
            {
                spriteBatch.Draw(winnerTex, new Vector2(640 - (winnerTex.Width / 2), 360 - (winnerTex.Height / 2)), Color.Blue);
                spriteBatch.Draw(gamertagBGTex, new Vector2(540, 340), Color.Blue);

                if (players[1].profile != null)
                {

                    spriteBatch.Draw(players[1].profile.GamerPicture, new Vector2(608, 408), Color.White);
                }
                else
                {
                    spriteBatch.Draw(blueGamerTag, new Vector2(608, 408), Color.White);
                }

            }
            else if (gamestate == gs.DRAW)
            {
                // A draw shows the draw banner in white and no picture.
                spriteBatch.Draw(drawTex, new Vector2(640 - (winnerTex.Width / 2), 360 - (winnerTex.Height / 2)), Color.White);
            }
        }

        void ReturnToTitle(bool killParticles)
        {
            // Restores the title music at full volume and clears what a game changes: powerups,
            // the cooperative target, players, scores and score labels.
            MediaPlayer.Play(titleMusic);
            MediaPlayer.IsRepeating = true;
            MediaPlayer.Volume = 1f;
            gamestate = gs.TITLESCREEN;
            powerupMode = pu.NONE;
            powerupSpawn = powerupTimer = 0;
            coopPointLimit = 15000;

            // When asked, live particles are marked dying and fade out instead of vanishing.
            if (killParticles)
            {
                foreach (obj_t p in particleList)
                {
                    p.dying = 1;
                }
            }

            foreach (playerObj p in players)
            {
                // Players are marked dead so the HUD, drawing and movement ignore them until
                // CreatePlayers runs.
                p.alive = false;
                p.score = 0;
            }

            // Labels and their counter are cleared together so totScoreText keeps matching the
            // live labels.
            foreach (obj_t p in scoreText)
            {
                p.alive = false;
            }
            totScoreText = 0;
        }

        void DoHighScores()
        {
            // A, Start, B or Back from player one leaves for the title screen.
            if (players[0].gamepadState.Buttons.A == ButtonState.Pressed && players[0].prevgamepadState.Buttons.A == ButtonState.Released
                || players[0].gamepadState.Buttons.Start == ButtonState.Pressed && players[0].prevgamepadState.Buttons.Start == ButtonState.Released
                || players[0].gamepadState.Buttons.B == ButtonState.Pressed && players[0].prevgamepadState.Buttons.B == ButtonState.Released
                || players[0].gamepadState.Buttons.Back == ButtonState.Pressed && players[0].prevgamepadState.Buttons.Back == ButtonState.Released)
            {
                gamestate = gs.TITLESCREEN;
                SFXMenuAccept.Play();
            }

            // Either shoulder button switches between the one- and two-player tables.
            if (players[0].gamepadState.Buttons.LeftShoulder == ButtonState.Pressed && players[0].prevgamepadState.Buttons.LeftShoulder == ButtonState.Released
                || players[0].gamepadState.Buttons.RightShoulder == ButtonState.Pressed && players[0].prevgamepadState.Buttons.RightShoulder == ButtonState.Released)
            {
                if (gamestate == gs.HIGHSCORE2P)
                {
                    gamestate = gs.HIGHSCORE;
                }
                else
                {
                    gamestate = gs.HIGHSCORE2P;
                }

                SFXMenuBeep.Play();
            }
        }

        void DrawHighScores()
        {
            // The table is drawn over the screen picture, 28 pixels from the left edge.
            spriteBatch.Draw(highScoreTex, new Vector2(28, -5), Color.White);

            if (gamestate == gs.HIGHSCORE)
            {
                // The flag tells the list to draw one or two gamertags per row.
                highScoreList.Draw(spriteBatch, font, false);
            }
            else if (gamestate == gs.HIGHSCORE2P)
            {
                highScoreList2P.Draw(spriteBatch, font, true);
            }

            // This screen's particles are spawned while drawing, two attempts per drawn frame.
            SpawnParticle();
            SpawnParticle();
        }

        void InitHighScores()
        {
            // Built-in tables of nine entries each, in use until a saved table is loaded;
            // AddHighScore sorts them from highest to lowest, and the last place holds a score of
            // 1, so any total of 1 or more can enter.
            highScoreList.AddHighScore(redGamerTag, "Shuffle", 20000);
            highScoreList.AddHighScore(redGamerTag, "Zaire", 18000);
            highScoreList.AddHighScore(redGamerTag, "Sparky", 16000);
            highScoreList.AddHighScore(redGamerTag, "<Insert Name>", 14000);
            highScoreList.AddHighScore(redGamerTag, "CrazyGuy", 12000);
            highScoreList.AddHighScore(redGamerTag, "High Roller", 10000);
            highScoreList.AddHighScore(redGamerTag, "Glowworm42", 8000);
            highScoreList.AddHighScore(redGamerTag, "Phase", 6000);
            highScoreList.AddHighScore(redGamerTag, "I lost to my own game", 1);

            highScoreList2P.AddHighScore(redGamerTag, blueGamerTag, "Shuffle", "Somebody", 20000);
            highScoreList2P.AddHighScore(redGamerTag, blueGamerTag, "Buddy", "Friend", 18000);
            highScoreList2P.AddHighScore(redGamerTag, blueGamerTag, "Soup", "Sandwiches", 16000);
            highScoreList2P.AddHighScore(redGamerTag, blueGamerTag, "l337H@X0r", "Failnub", 14000);
            highScoreList2P.AddHighScore(redGamerTag, blueGamerTag, "Nobody", "Somebody", 12000);
            highScoreList2P.AddHighScore(redGamerTag, blueGamerTag, "Somebody", "Somebody Else", 10000);
            highScoreList2P.AddHighScore(redGamerTag, blueGamerTag, "Sun", "Clouds", 8000);
            highScoreList2P.AddHighScore(redGamerTag, blueGamerTag, "Fujisawa", "Kurosawa", 6000);
            highScoreList2P.AddHighScore(redGamerTag, blueGamerTag, "Winner", "Loser", 1);
        }

        void DrawHowToPlay()
        {
            // Like the high score screen, this one spawns its particles while drawing.
            spriteBatch.Draw(howToPlayTex, new Vector2(28, -5), Color.White);
            SpawnParticle();
            SpawnParticle();
        }

        void DoHowToPlay()
        {
            // A, B, Start or Back from player one returns to the title screen.
            if (players[0].gamepadState.Buttons.A == ButtonState.Pressed && players[0].prevgamepadState.Buttons.A == ButtonState.Released
                || players[0].gamepadState.Buttons.B == ButtonState.Pressed && players[0].prevgamepadState.Buttons.B == ButtonState.Released
                || players[0].gamepadState.Buttons.Start == ButtonState.Pressed && players[0].prevgamepadState.Buttons.Start == ButtonState.Released
                || players[0].gamepadState.Buttons.Back == ButtonState.Pressed && players[0].prevgamepadState.Buttons.Back == ButtonState.Released)
            {
                gamestate = gs.TITLESCREEN;
                SFXMenuAccept.Play();
            }
        }

        void InitSounds()
        {
            // Effects are loaded once and each is wrapped in an SFXInstance below; the rest of the
            // game plays sounds only through those wrappers.
            bump = Content.Load<SoundEffect>("Sounds\\bump");
            menuBeep = Content.Load<SoundEffect>("Sounds\\menubeep");
            menuBack = Content.Load<SoundEffect>("Sounds\\menuback");
            menuAccept = Content.Load<SoundEffect>("Sounds\\menuaccept");
            menuBad = Content.Load<SoundEffect>("Sounds\\menubad");
            drain = Content.Load<SoundEffect>("Sounds\\draining");
            catchParticle = Content.Load<SoundEffect>("Sounds\\catch");
            playerStart = Content.Load<SoundEffect>("Sounds\\playerstart");
            gravityDown = Content.Load<SoundEffect>("Sounds\\gravitydown");
            thunder = Content.Load<SoundEffect>("Sounds\\thunder");


            SFXBump = new SFXInstance(bump, 6);
            SFXMenuBeep = new SFXInstance(menuBeep, 4);
            SFXMenuAccept = new SFXInstance(menuAccept, 4);
            SFXMenuBack = new SFXInstance(menuBack, 4);
            SFXMenuBad = new SFXInstance(menuBad, 8);
            SFXDrain = new SFXInstance(drain, 12);
            SFXCatch = new SFXInstance(catchParticle, 12);
            SFXStart = new SFXInstance(playerStart, 4);
            SFXGravity = new SFXInstance(gravityDown, 1);
            SFXThunder = new SFXInstance(thunder, 1);
        }

        void DrawTitleScreen()
        {
            // Drawn back to front: the box behind the menu, then the menu, the title picture and
            // the credits prompt.
            spriteBatch.Draw(titleBoxTex, new Vector2(640 - (titleBoxTex.Width / 2), 400), Color.White);
            titleMenu.Draw(spriteBatch);
            spriteBatch.Draw(titleTex, new Vector2(640 - titleTex.Width / 2, 320 - titleTex.Height / 2), Color.White);
            spriteBatch.Draw(XCreditsTex, new Vector2(900, 560), Color.White);

            // The buy prompt shows only in trial mode.
            if (Guide.IsTrialMode)
            {
                spriteBatch.Draw(buyTex, new Vector2(100, 560), Color.White);
            }

        }

        void DoCreditsScreen()
        {

            // A, Start, B or Back from player one returns to the title screen.
            if (players[0].gamepadState.Buttons.A == ButtonState.Pressed && players[0].prevgamepadState.Buttons.A == ButtonState.Released
                || players[0].gamepadState.Buttons.Start == ButtonState.Pressed && players[0].prevgamepadState.Buttons.Start == ButtonState.Released
                || players[0].gamepadState.Buttons.B == ButtonState.Pressed && players[0].prevgamepadState.Buttons.B == ButtonState.Released
                || players[0].gamepadState.Buttons.Back == ButtonState.Pressed && players[0].prevgamepadState.Buttons.Back == ButtonState.Released)
            {
                gamestate = gs.TITLESCREEN;
                SFXMenuAccept.Play();
            }

            // Three spawn attempts per update fill the side strips of the credits screen.
            SpawnParticle();
            SpawnParticle();
            SpawnParticle();

        }

        void DrawCreditsScreen()
        {
            // The two credit pictures are centred around x 400 and x 880.
            spriteBatch.Draw(credits1Tex, new Vector2(400 - credits1Tex.Width/2, 360 - credits1Tex.Height/2), Color.White);
            spriteBatch.Draw(credits2Tex, new Vector2(880 - credits2Tex.Width/2, 360 - credits1Tex.Height / 2), Color.White);
        }

        void LoadGamerTags()
        {

            // Once per timer cycle each signed-in player's profile is requested again
            // asynchronously.
            if (timer == 60)
            {
                if (players[0].signedInGamer != null && players[0].signedIn)
                {
                    players[0].signedInGamer.BeginGetProfile(result =>
                    {
                        // The callback runs later, so it checks the gamer is still known before
                        // storing the profile.
                        if (players[0].signedInGamer != null)
                        {
                            // The gamer passed as the async state is the one EndGetProfile is
                            // called on.
                            players[0].profile = (result.AsyncState as Gamer).EndGetProfile(result);
                        }
                    }, players[0].signedInGamer);
                }

                if (players[1].signedInGamer != null && players[1].signedIn)
                {

                    players[1].signedInGamer.BeginGetProfile(result =>
                    {
                        if (players[1].signedInGamer != null)
                        {
                            players[1].profile = (result.AsyncState as Gamer).EndGetProfile(result);
                        }

                    }, players[1].signedInGamer);

                }
            }

        }
    }
}
