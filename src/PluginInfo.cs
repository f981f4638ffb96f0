/*
 * Constants giving the plugin's name, ID and version for its registration.
 */
namespace ToggleSprint
{
    internal static class PluginInfo
    {
        public const string PLUGIN_NAME = "Toggle Sprint";
        public const string PLUGIN_ID = "Melrorix.ToggleSprint";
        public const string PLUGIN_VERSION = "0.3.1";
    }
}
