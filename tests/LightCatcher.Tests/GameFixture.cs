using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using LightCatcher;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LightCatcher.Tests
{
    /// <summary>
    /// The one Game1 of the test run, on its own thread, with two SDL virtual game controllers as
    /// pads One and Two. The game runs in lock-step with the tests: each frame it waits for one
    /// step of the running test's script and runs it at the end of its Update.
    /// </summary>
    public class GameFixture : IDisposable
    {
        // SDL2's virtual joystick, the stand-in for the pads.
        [DllImport("libSDL2-2.0.so.0")] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport("libSDL2-2.0.so.0")] static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport("libSDL2-2.0.so.0")] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport("libSDL2-2.0.so.0")] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);

        public const int A = 0, B = 1, X = 2, Y = 3, Back = 4, Start = 6, LeftShoulder = 9, RightShoulder = 10;
        public const int DPadUp = 11, DPadDown = 12, DPadLeft = 13, DPadRight = 14;
        public const int LeftX = 0;

        public Game1 Game;
        public readonly string SaveFolder;
        public readonly ManualResetEventSlim Exited = new ManualResetEventSlim();
        readonly IntPtr[] pads = new IntPtr[2];
        readonly BlockingCollection<Func<Game1, bool>> steps = new BlockingCollection<Func<Game1, bool>>();
        readonly Thread thread;
        Exception gameError;

        public GameFixture()
        {
            // The storage stand-in keeps its containers under the local data folder.
            string data = Path.Combine(Path.GetTempPath(), "lightcatcher-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
            SaveFolder = Path.Combine(data, "Light Catcher Data");
            thread = new Thread(RunGame) { IsBackground = true };
            thread.Start();
            // Returns once the game runs its first frame.
            On(g => { });
        }

        void RunGame()
        {
            try
            {
                Game = new Game1();
                for (int i = 0; i < pads.Length; i++)
                    pads[i] = SDL_JoystickOpen(SDL_JoystickAttachVirtual(1, 6, 15, 0));
                Game.IsFixedTimeStep = false;
                Game.Components.Add(new Driver(this));
                Game.Run();
                Exited.Set();
                Game.Dispose();
            }
            catch (Exception e)
            {
                gameError = e;
            }
        }

        class Driver : GameComponent
        {
            readonly GameFixture fixture;
            Func<Game1, bool> current;

            public Driver(GameFixture fixture) : base(fixture.Game)
            {
                this.fixture = fixture;
            }

            public override void Update(GameTime gameTime)
            {
                if (current == null)
                    current = fixture.steps.Take();
                if (current((Game1)Game))
                    current = null;
            }
        }

        /// <summary>
        /// Runs step once a frame, from the next frame on, until it returns true.
        /// </summary>
        public void Step(Func<Game1, bool> step)
        {
            ManualResetEventSlim done = new ManualResetEventSlim();
            Exception error = null;
            steps.Add(g =>
            {
                bool finished;
                try { finished = step(g); }
                catch (Exception e) { error = e; finished = true; }
                if (finished)
                    done.Set();
                return finished;
            });
            DateTime deadline = DateTime.UtcNow.AddMinutes(2);
            while (!done.Wait(200))
                if (!thread.IsAlive || DateTime.UtcNow > deadline)
                    throw new InvalidOperationException("The game stopped or hung.", gameError);
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        public T On<T>(Func<Game1, T> action)
        {
            T result = default(T);
            Step(g => { result = action(g); return true; });
            return result;
        }

        public void On(Action<Game1> action)
        {
            Step(g => { action(g); return true; });
        }

        public void Frames(int count)
        {
            Step(g => --count <= 0);
        }

        /// <summary>
        /// Lets frames run until condition holds, at most maxFrames of them.
        /// </summary>
        public void Until(Func<Game1, bool> condition, int maxFrames = 3000)
        {
            bool met = false;
            Step(g => (met = condition(g)) || --maxFrames <= 0);
            Assert.True(met, "condition not met in time; state " + State);
        }

        public void Button(int pad, int button, bool down)
        {
            On(g => SDL_JoystickSetVirtualButton(pads[pad], button, (byte)(down ? 1 : 0)));
        }

        /// <summary>
        /// Presses button for one frame and releases it; the press has been handled on return.
        /// </summary>
        public void Tap(int button, int pad = 0)
        {
            Button(pad, button, true);
            Button(pad, button, false);
        }

        /// <summary>
        /// Sets a stick axis, -1 to 1.
        /// </summary>
        public void Stick(int axis, float value, int pad = 0)
        {
            On(g => SDL_JoystickSetVirtualAxis(pads[pad], axis, (short)(value * 32767)));
        }

        public static FieldInfo FieldOf(Type type, string name)
        {
            return type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
        }

        public object Get(string name)
        {
            return FieldOf(typeof(Game1), name).GetValue(Game);
        }

        public T Get<T>(string name)
        {
            return (T)Get(name);
        }

        /// <summary>
        /// Sets a field of Game1; an enum field takes the member's name.
        /// </summary>
        public void Set(string name, object value)
        {
            FieldInfo field = FieldOf(typeof(Game1), name);
            field.SetValue(Game, value is string && field.FieldType.IsEnum ? Enum.Parse(field.FieldType, (string)value) : value);
        }

        public string State
        {
            get { return Get("gamestate").ToString(); }
        }

        public playerObj Player(int index)
        {
            return Get<playerObj[]>("players")[index];
        }

        /// <summary>
        /// Brings the game to the title screen from the press-start screen or the two-player menu.
        /// </summary>
        public void ToTitle()
        {
            if (On(g => State) == "GAMEINIT")
                Tap(Start);
            while (On(g => State) == "TWOPPLAYERMENU")
                Tap(B);
            Until(g => State == "TITLESCREEN");
            On(g => Get<Menu>("titleMenu").selectedItem = 0);
        }

        /// <summary>
        /// Moves the title menu's highlight down count times with the d-pad and presses A.
        /// </summary>
        public void Choose(int downPresses)
        {
            ToTitle();
            for (int i = 0; i < downPresses; i++)
                Tap(DPadDown);
            Tap(A);
        }

        /// <summary>
        /// Moves one falling light onto the catcher, to be caught on the next frame.
        /// </summary>
        public void Feed(playerObj player)
        {
            foreach (obj_t light in Get<obj_t[]>("particleList"))
            {
                if (light.alive && light.dying != 1 && light.powerup == pu.NONE && !(light is wireParticle))
                {
                    light.pos = player.pos;
                    return;
                }
            }
        }

        /// <summary>
        /// Runs the clock of a round out: it reaches 0 on the next tick with these scores.
        /// </summary>
        public void EndRound(int score0, int score1 = 0)
        {
            On(g =>
            {
                Player(0).score = score0;
                Player(1).score = score1;
                Set("timeLeft", 1);
            });
        }

        /// <summary>
        /// Runs body with trial mode off, as after a purchase, and turns it back on after.
        /// </summary>
        public void Paid(Action body)
        {
            On(g => Guide.IsTrialMode = false);
            try { body(); }
            finally { On(g => Guide.IsTrialMode = true); }
        }

        public void Dispose()
        {
            if (thread.IsAlive)
                steps.Add(g => { g.Exit(); return true; });
            thread.Join(TimeSpan.FromSeconds(30));
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }

    /// <summary>
    /// Runs a class's tests by name, with Quit last, since it ends the shared game.
    /// </summary>
    public class QuitLastOrderer : ITestCaseOrderer
    {
        public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase
        {
            return testCases.OrderBy(t => t.TestMethod.Method.Name.StartsWith("Quit")).ThenBy(t => t.TestMethod.Method.Name);
        }
    }
}
