using System;
using System.IO;
using AutoHost;
using Photon.Pun;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AutoHost.Tests
{
    /// <summary>
    /// Plays the host for each test: a cleared world with no config file, the game booted in its
    /// main menu, the plugin loaded as BepInEx loads it, and engine frames of 0.25 s.
    /// </summary>
    public abstract class Host
    {
        protected const string ConfigPath = "BepInEx/config/yo.AutoHost.cfg";
        protected readonly StringWriter output = new StringWriter();

        protected Host()
        {
            Engine.Reset();
            RunManager.instance = null;
            MainMenuOpen.instance = null;
            DataDirector.instance = null;
            PhotonNetwork.InRoom = PhotonNetwork.IsMasterClient = false;
            if (Directory.Exists("BepInEx"))
                Directory.Delete("BepInEx", true);
            Console.SetOut(output);
        }

        /// <summary>
        /// Lines given are written under [AutoHost] in the config file before the plugin loads.
        /// </summary>
        protected void Load(string config = null, bool dataDirector = true)
        {
            new GameObject("RunManager").AddComponent<RunManager>();
            new GameObject("MainMenuOpen").AddComponent<MainMenuOpen>();
            if (dataDirector)
                new GameObject("DataDirector").AddComponent<DataDirector>().networkPassword = "earlier";
            if (config != null)
            {
                Directory.CreateDirectory("BepInEx/config");
                File.WriteAllText(ConfigPath, "[AutoHost]\n" + config);
            }
            new GameObject("BepInEx_Manager").AddComponent<Plugin>();
        }

        protected void RunFor(float seconds)
        {
            float end = Time.time + seconds;
            while (Time.time < end)
                Engine.Frame(0.25f);
        }

        /// <summary>
        /// Runs frames until text is printed from now on, within 300 s, and gives the time it was.
        /// </summary>
        protected float RunUntil(string text)
        {
            int from = output.GetStringBuilder().Length;
            while (output.ToString().IndexOf(text, from) < 0 && Time.time < 300f)
                Engine.Frame(0.25f);
            Assert.True(output.ToString().IndexOf(text, from) >= 0, "never printed: " + text);
            return Time.time;
        }
    }
}
