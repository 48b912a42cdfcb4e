namespace DALVIRIO.Properties
{
    /// <summary>
    /// Application settings, in milliseconds: the sequencer waits at least PilotChannelTimealive on
    /// every relay to a replica board, and pauses the game when no acknowledgement comes within
    /// PilotChannelTimeout.
    /// </summary>
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default { get { return defaultInstance; } }

        [global::System.Configuration.ApplicationScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("50")]
        public int PilotChannelTimealive { get { return (int)this["PilotChannelTimealive"]; } }

        [global::System.Configuration.ApplicationScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("3000")]
        public int PilotChannelTimeout { get { return (int)this["PilotChannelTimeout"]; } }
    }
}
