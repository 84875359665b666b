/*
 * Holds constant strings for the plugin's BepInEx identifier, display name and version, which
 * Plugin reads.
 */
namespace AutoHost
{
    public static class PluginInfo
    {
        public const string PLUGIN_GUID = "yo.AutoHost";
        public const string PLUGIN_NAME = "AutoHost";
        public const string PLUGIN_VERSION = "0.1.3";
    }
}
