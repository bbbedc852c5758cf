using System.Configuration;
using System.Threading;

namespace RaldaNo.Tests;

/// <summary>
/// The plainest subclass a caller writes to inject a configuration.
/// </summary>
public class OverlaySettings : MultiConfigAppSettingsBase
{
}

/// <summary>
/// Exposes the protected ReadAppConfig overloads, as a caller's settings class uses them.
/// </summary>
public class SectionSettings : AppSettings
{
    public static string Text(Section section, string paramName, string defaultValue) => ReadAppConfig(section, paramName, defaultValue);
    public static string Text(string section, string paramName, string defaultValue) => ReadAppConfig(section, paramName, defaultValue);
    public static T Value<T>(Section section, string paramName, T defaultValue) => ReadAppConfig(section, paramName, defaultValue);
    public static T Value<T>(string section, string paramName, T defaultValue) => ReadAppConfig(section, paramName, defaultValue);
}

/// <summary>
/// Reads its settings from the given configuration during construction, then shortens the
/// cleanup timer so that a test sees DoCleanupOldLogFiles called.
/// </summary>
public class CleaningSettings : MultiConfigAppSettingsBase
{
    public readonly ManualResetEventSlim Cleaned = new ManualResetEventSlim();

    public CleaningSettings(bool automaticallyCleanLogFiles)
    {
        Configuration = new KeyValueConfigurationCollection();
        Configuration.Add("AutomaticallyCleanLogFiles", automaticallyCleanLogFiles.ToString());
        base.Init();
        m_CleanupTimer.Interval = 50;
    }

    // Deferred to the constructor body, where Configuration is set.
    protected override void Init()
    {
    }

    public override void DoCleanupOldLogFiles()
    {
        m_CleanupTimer.Stop(); // once is enough for the test; no 50 ms timer left running
        Cleaned.Set();
    }
}
