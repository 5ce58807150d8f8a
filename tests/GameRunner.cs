using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Inferno.Tests
{
    /// <summary>
    /// Runs the real game a frame at a time, with keys pressed through
    /// MonoGame's own keyboard state, and its storage in a fresh folder
    /// </summary>
    public class GameRunner : IDisposable
    {
        /// <summary>The keys held down now</summary>
        public static List<Keys> HeldKeys
        {
            // MonoGame's Keyboard keeps the held keys in this private static list, which its state
            // is read from. The list is shared by the whole process, so test parallelization is
            // turned off for the assembly.
            get { return (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); }
        }

        public GameMain Game;
        public string StorageFolder;

        public GameRunner(string storageFolder = null)
        {
            // Each runner gets a fresh folder unless one is passed in, so saved state from one
            // test never reaches another. The variable is set before GameMain is built, so it is
            // in place while the game starts.
            StorageFolder = storageFolder ?? Path.Combine(Path.GetTempPath(), "inferno-test-" + Guid.NewGuid());
            Environment.SetEnvironmentVariable("INFERNO_STORAGE", StorageFolder);
            // A disposed game closes the audio: open it again for the next one
            typeof(Microsoft.Xna.Framework.Audio.SoundEffect).Assembly
                .GetType("Microsoft.Xna.Framework.Audio.OpenALSoundController")
                .GetMethod("EnsureInitialized").Invoke(null, null);
            Game = new GameMain();
            // One update of 1/60 s a frame, however long the frame took
            Game.MaxElapsedTime = Game.TargetElapsedTime;
            Game.RunOneFrame();
            // The first frame runs the game's start-up. Clearing afterwards leaves no key held,
            // including any left from an earlier runner in the process.
            HeldKeys.Clear();
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Game.RunOneFrame();
        }

        /// <summary>Holds the keys down for one frame, then lets go for one</summary>
        public void Press(params Keys[] pressed)
        {
            HeldKeys.AddRange(pressed);
            Game.RunOneFrame();
            HeldKeys.Clear();
            // The second frame lets the game see the keys up again before the next call.
            Game.RunOneFrame();
        }

        public void Hold(Keys key, int frames)
        {
            HeldKeys.Add(key);
            Frames(frames);
            // Remove takes out a single entry, so other held keys stay down.
            HeldKeys.Remove(key);
        }

        /// <summary>Presses Enter on PRESS START and waits for the main menu</summary>
        public void StartToMenu()
        {
            Press(Keys.Enter);
            Until(() => MenuState() == MenuScreen.MenuState.MenuScreen);
        }

        /// <summary>The screen GameState shows</summary>
        public string Screen()
        {
            return Get<object>(Game.gameState, "screen").ToString();
        }

        public MenuScreen.MenuState MenuState()
        {
            return Get<MenuScreen.MenuState>(Game.menuScreen, "menuState");
        }

        /// <summary>Runs frames until the condition holds, failing after the limit</summary>
        public void Until(Func<bool> condition, int limit = 600)
        {
            // The condition is checked before each frame, so no frame runs if it already holds,
            // and at most limit frames run.
            for (int i = 0; i < limit && !condition(); i++)
                Game.RunOneFrame();
            Assert.True(condition(), "condition not reached in " + limit + " frames");
        }

        /// <summary>A private field of one of the game's objects</summary>
        public static T Get<T>(object target, string field)
        {
            // Finds public and private instance fields, but not private ones declared on a base
            // class. A name that isn't found gives a NullReferenceException, not a test message.
            return (T)target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(target);
        }

        public static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).SetValue(target, value);
        }

        public void Dispose()
        {
            // The key list outlives this game, so it is emptied for the next runner.
            HeldKeys.Clear();
            Game.Dispose();
        }

        /// <summary>Holds the keys down until the condition holds, failing after the limit</summary>
        public void HoldUntil(Func<bool> condition, int limit, params Keys[] held)
        {
            HeldKeys.AddRange(held);
            try
            {
                Until(condition, limit);
            }
            finally
            {
                // Runs even when Until fails its assert, so a failing test never leaves keys held
                // for the next one. Every key is dropped, not only the ones added here.
                HeldKeys.Clear();
            }
        }
    }
}
