// Plays the host's part: boots the game stand-in in its main menu, loads the plugin as BepInEx
// does, and runs engine frames of 0.1 s game time until the run starts or 300 s have passed.
using AutoHost;
using UnityEngine;

new GameObject("RunManager").AddComponent<RunManager>();
new GameObject("MainMenuOpen").AddComponent<MainMenuOpen>();
// Left from an earlier lobby; the plugin clears it before hosting.
new GameObject("DataDirector").AddComponent<DataDirector>().networkPassword = "earlier";

new GameObject("BepInEx_Manager").AddComponent<Plugin>();

while (Time.time < 300f && !SemiFunc.RunIsLevel())
    Engine.Frame(0.1f);
