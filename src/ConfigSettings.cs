/*
 * Declares the plugin's three BepInEx config entries under the "AutoHost" section: an on/off
 * switch, a menu delay and a start delay. The properties stay null until Bind runs, which is why
 * the behaviour's reads check them for null first.
 */
using BepInEx.Configuration;

namespace AutoHost
{
    public static class ConfigSettings
    {
        public static ConfigEntry<bool> Enabled { get; private set; }
        public static ConfigEntry<float> MenuDelay { get; private set; }
        public static ConfigEntry<float> StartDelay { get; private set; }

        /// <summary>
        /// Must run before Plugin logs Enabled.Value. The two delays carry ranges of 0–30 s and
        /// 0–120 s, and Enabled has no range.
        /// </summary>
        public static void Bind(ConfigFile config)
        {
            Enabled = config.Bind(
                "AutoHost", "Enabled", true,
                "While active, host a fresh private lobby without password on " +
                "reaching the main menu. Disable the plugin (or this) to use the menu normally.");

            MenuDelay = config.Bind(
                "AutoHost", "MenuDelay", 5f,
                new ConfigDescription(
                    "Seconds spent in the main menu before auto-hosting. Gives Steam invites a chance to pull you elsewhere first.",
                    new AcceptableValueRange<float>(0f, 30f)));

            StartDelay = config.Bind(
                "AutoHost", "StartDelay", 5f,
                new ConfigDescription(
                    "Seconds after the auto-hosted lobby is ready (room joined, lobby page up) before Start is pressed automatically. Window for Steam invites to land.",
                    new AcceptableValueRange<float>(0f, 120f)));
        }
    }
}
