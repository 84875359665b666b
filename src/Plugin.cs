/*
 * Acts as the BepInEx entry point, loaded only into REPO.exe. Awake binds config, creates the log
 * source, applies Harmony patches, and spawns a hidden persistent object that carries
 * AutoHostBehavior.
 */
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;

namespace AutoHost
{
    [BepInPlugin(PluginInfo.PLUGIN_GUID, PluginInfo.PLUGIN_NAME, PluginInfo.PLUGIN_VERSION)]
    [BepInProcess("REPO.exe")]
    public class Plugin : BaseUnityPlugin
    {
        public static Plugin Instance { get; private set; }
        private static ManualLogSource logSource;

        private void Awake()
        {
            Instance = this;

            // Binding comes first because the final log line reads Enabled.Value.
            ConfigSettings.Bind(Config);

            // Log uses this source, so it cannot be called before this line.
            logSource = BepInEx.Logging.Logger.CreateLogSource("AutoHost");
            var harmony = new Harmony(PluginInfo.PLUGIN_GUID);
            harmony.PatchAll();

            var behaviorObj = new GameObject("AutoHost");
            // The object survives scene loads and is hidden, so the behaviour's Update keeps
            // running across menu and level changes.
            DontDestroyOnLoad(behaviorObj);
            behaviorObj.hideFlags = HideFlags.HideAndDontSave;
            behaviorObj.AddComponent<AutoHostBehavior>();

            Log("AutoHost v" + PluginInfo.PLUGIN_VERSION + " loaded | Enabled=" + ConfigSettings.Enabled.Value);
        }

        public static void Log(string message)
        {
            logSource.LogInfo(message);
        }
    }
}
