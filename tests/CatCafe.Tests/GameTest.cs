using System;
using System.Collections.Generic;
using System.IO;
using CatCafeHost;
using SolroVio;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CatCafe.Tests
{
    /// <summary>
    /// Each test plays on its own save file, through the start program's scenes.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly List<string> Log = new List<string>();
        protected readonly string SaveFile;

        protected GameTest()
        {
            SaveFile = Path.Combine(Path.GetTempPath(), "catcafe-" + Guid.NewGuid().ToString("N") + ".json");
            ES3.FilePath = SaveFile;
            Engine.Print = Log.Add;
            UnityEngine.Random.InitState(7);
        }

        protected static GameManager Game => GameManager.GetInstance();

        protected static SaveSystem Save => GameManager.GetInstance().SaveSystem;

        /// <summary>
        /// Writes a value into the save file before the game starts.
        /// </summary>
        protected void Saved<T>(string key, T value)
        {
            ES3.FilePath = SaveFile;
            ES3.Save(key, value);
        }

        /// <summary>
        /// Starts at the title and enters the main scene with a finished tutorial.
        /// </summary>
        protected void StartMain()
        {
            Saved("TutorialState", (int)TutorialState.Done);
            Player.Start(SaveFile);
            Click("StartUI/AnyStart");
            Player.Wait(1f);
        }

        protected void Click(string path)
        {
            string refusal = Player.Click(path);
            Assert.True(refusal == null, $"click {path}: {refusal}");
        }

        /// <summary>
        /// Holds the pointer on an object of the sprite canvas for two frames, then lets go.
        /// </summary>
        protected static void HoldOn(Transform transform)
        {
            Vector2 p = Player.OnScreen(transform);
            Player.Touch(p.x, p.y);
            Player.Drag(p.x, p.y);
            Player.Release();
        }

        protected bool Printed(string line)
        {
            return Log.Contains(line);
        }

        public void Dispose()
        {
            Player.Quit();
            Assert.DoesNotContain(Log, line => line.StartsWith("[error]"));
            Engine.Print = Console.WriteLine;
            File.Delete(SaveFile);
        }
    }
}
