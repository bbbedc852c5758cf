/*
 * Tests AppSettings and its base classes against the test project's app config. The tests cover
 * typed reads with fallback defaults, configuration injected through MultiConfigAppSettingsBase
 * subclasses, section reads through ReadAppConfig, setup and checks of the user folder, the
 * single-instance check and the log-cleanup timer. Each test gets its own temp folder path, which
 * Dispose deletes if the test created it.
 */
using System;
using System.Configuration;
using System.IO;
using System.Threading;
using RaldaNo.TDData.Core;
using RaldaNo.TDMessage.Core;
using Xunit;

namespace RaldaNo.Tests;

public class AppSettingsTests : IDisposable
{
    /// <summary>
    /// xUnit creates one class instance per test, so the new GUID gives each test its own folder
    /// and keeps repeated runs apart.
    /// </summary>
    private readonly string m_TempFolder = Path.Combine(Path.GetTempPath(), "RaldaNo.Tests." + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        // Only some tests create the folder, and Directory.Delete throws on a missing one, so the
        // check keeps Dispose from failing.
        if (Directory.Exists(m_TempFolder))
            Directory.Delete(m_TempFolder, true);
    }

    [Fact]
    public void NewAppSettings_ReadsDatabaseAndMessengerSettingsFromAppConfig()
    {
        var settings = new AppSettings();
        IDBSettings db = settings;
        IMessengerSettings messenger = settings;

        Assert.Equal("db.example.local", db.DatabaseHost);
        Assert.Equal(5432, db.DatabasePort);
        Assert.Equal("mq.example.local", messenger.MessengerHost);
        Assert.Equal(Customer.Sonar, settings.ProjectCustomer);
        Assert.Equal(1, settings.BusinessUnitId);
    }

    [Fact]
    public void ReadValue_ConvertsOrFallsBackToTheDefault()
    {
        var settings = new AppSettings();

        Assert.False(settings.Pooling);                 // "false" converted
        Assert.Equal(1, settings.MinPoolSize);          // unconvertible
        Assert.Equal(100, settings.MaxPoolSize);        // empty
        Assert.Equal(15, settings.ConnectionTimeout);   // missing
        Assert.Null(settings.MessengerPort);            // missing int? stays null
        Assert.Equal("ExampleVendor", settings.Manufacturer);
    }

    [Fact]
    public void BaseSettings_LeaveBusinessUnitIdNull_AndUnknownCustomerIsNone()
    {
        var settings = new OverlaySettings();
        // OverlaySettings derives from MultiConfigAppSettingsBase rather than AppSettings, and
        // there BusinessUnitId stays null where AppSettings reads 1.
        Assert.Null(settings.BusinessUnitId);
        Assert.Equal(Customer.Sonar, settings.ProjectCustomer);

        // An injected configuration takes effect only after RefreshSettingsFromConfigFile, and a
        // customer name that matches no enum member reads as Customer.None.
        settings.Configuration = new KeyValueConfigurationCollection { { "ProjectCustomer", "Nobody" } };
        settings.RefreshSettingsFromConfigFile();
        Assert.Equal(Customer.None, settings.ProjectCustomer);
    }

    [Fact]
    public void InjectedConfiguration_WinsOverTheAppConfig()
    {
        // Only ProjectName is injected, so the injected collection overlays the app config instead
        // of replacing it.
        var settings = new OverlaySettings { Configuration = new KeyValueConfigurationCollection { { "ProjectName", "Injected" } } };
        settings.RefreshSettingsFromConfigFile();

        Assert.Equal("Injected", settings.ProjectName);
        Assert.Equal(Customer.Sonar, settings.ProjectCustomer); // not injected: from the app config
    }

    [Fact]
    public void InjectedConfiguration_EmptyGivesTheDefault_UnconvertibleFallsBackToTheAppConfig()
    {
        var settings = new OverlaySettings
        {
            Configuration = new KeyValueConfigurationCollection { { "DatabaseHost", "" }, { "DatabasePort", "not a number" } }
        };

        // ReadValue consults the injected configuration directly, with no refresh. An empty value
        // yields the caller's default, but an unconvertible one is skipped and the app config's
        // 5432 is returned, so the two cases are handled differently.
        Assert.Equal("none", settings.ReadValue("DatabaseHost", "none"));
        Assert.Equal(5432, settings.ReadValue("DatabasePort", 0));
    }

    [Fact]
    public void ReadAppConfig_ReadsTrimmedTypedValuesBySectionEnumOrName()
    {
        // A section can be named by the Section enum or by its name string. Enum values parse from
        // their member name. The section's Port of 1521 is separate from the DatabasePort key,
        // which reads 5432.
        Assert.Equal("db.example.local", SectionSettings.Text(Section.Database, "Host", ""));
        Assert.Equal(1521, SectionSettings.Value("Database", "Port", 0));
        Assert.Equal(DatabasePlatformEnum.PostgreSql, SectionSettings.Value(Section.Database, "Platform", DatabasePlatformEnum.Oracle));
    }

    [Fact]
    public void ReadAppConfig_BadOrMissingValuesGiveTheDefault()
    {
        // RefreshOnRead is static and shared by every test in the process, so the finally block
        // turns it off again even when an assertion fails.
        AppSettingsBase.RefreshOnRead = true;
        try
        {
            // A wrongly cased enum name, an unparsable number, blank or missing keys and an
            // unknown section all give the default instead of throwing.
            Assert.Equal(DatabasePlatformEnum.Oracle, SectionSettings.Value(Section.Database, "LowerCasePlatform", DatabasePlatformEnum.Oracle));
            Assert.Equal(15, SectionSettings.Value(Section.Database, "BadPort", 15));
            Assert.Equal("default", SectionSettings.Text(Section.Database, "Blank", "default"));
            Assert.Equal("default", SectionSettings.Text(Section.Database, "Missing", "default"));
            Assert.Equal("default", SectionSettings.Text("Nowhere", "Host", "default"));
            Assert.Equal(7, SectionSettings.Value("Nowhere", "Port", 7));
            Assert.Equal("db.example.local", SectionSettings.Text("Database", "Host", ""));
        }
        finally
        {
            AppSettingsBase.RefreshOnRead = false;
        }
    }

    [Fact]
    public void InitUserFolder_FallsBackToTheDefaultFolderAndCreatesIt()
    {
        // Path.Combine keeps a rooted Manufacturer, so the default folder lands under the temp folder.
        var settings = new AppSettings { UserFolderPath = "", Manufacturer = m_TempFolder };

        // The empty UserFolderPath counts as unusable, so the default path of Manufacturer,
        // customer and project is built and created.
        settings.InitUserFolder();

        Assert.Equal(Path.Combine(m_TempFolder, "Sonar", "Planner"), settings.UserFolderPath);
        Assert.True(Directory.Exists(settings.UserFolderPath));
    }

    [Fact]
    public void DefaultUserFolder_IsPersonalManufacturerCustomerProject()
    {
        var personal = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        var settings = new AppSettings { Manufacturer = "Vendor" };
        // The default path is the Personal folder followed by Manufacturer, customer and project
        // name. Customer.None and an empty project name drop both trailing parts.
        Assert.Equal(Path.Combine(personal, "Vendor", "Sonar", "Planner"), settings.GetDefaultWindowsUserFolderPath());

        settings.ProjectCustomer = Customer.None;
        settings.ProjectName = "";
        Assert.Equal(Path.Combine(personal, "Vendor"), settings.GetDefaultWindowsUserFolderPath());
    }

    [Fact]
    public void InitUserFolder_KeepsAValidConfiguredFolder_AndThrowsWhenTheDefaultFails()
    {
        var settings = new AppSettings { UserFolderPath = m_TempFolder };
        // m_TempFolder does not exist yet. InitUserFolder creates it and keeps the path, and the
        // file write below depends on that.
        settings.InitUserFolder();
        Assert.Equal(m_TempFolder, settings.UserFolderPath);

        var file = Path.Combine(m_TempFolder, "file");
        File.WriteAllText(file, "");
        settings.UserFolderPath = Path.Combine(file, "user");
        settings.Manufacturer = file;
        // Both the configured folder and the default built from Manufacturer lie under a regular
        // file, so neither can be created and a plain Exception is thrown.
        Assert.Throws<Exception>(() => settings.InitUserFolder());
    }

    [Fact]
    public void ValidateFolder_CreatesOrRefusesAMissingFolder()
    {
        var settings = new AppSettings();
        var missing = Path.Combine(m_TempFolder, "missing");

        // With createIfMissing false, a missing folder yields false and nothing is created.
        Assert.False(settings.ValidateFolder(missing, createIfMissing: false));
        Assert.False(Directory.Exists(missing));
        Assert.Equal(missing, settings.UserFolderPath); // assigned even though validation failed
        // A third argument of false turns the same failure into a thrown Exception.
        Assert.Throws<Exception>(() => settings.ValidateFolder(missing, false, false));

        // The default createIfMissing creates the folder and reports success.
        Assert.True(settings.ValidateFolder(missing));
        Assert.True(Directory.Exists(missing));
    }

    [Fact]
    public void ValidateFolder_EmptyNameOrFailedCreation_ReturnsFalseOrThrows()
    {
        var settings = new AppSettings();
        // A whitespace name only returns false. With throwing on, an empty name raises
        // ArgumentNullException, not the plain Exception used for other failures.
        Assert.False(settings.ValidateFolder(" "));
        Assert.Throws<ArgumentNullException>(() => settings.ValidateFolder("", true, false));

        Directory.CreateDirectory(m_TempFolder);
        var file = Path.Combine(m_TempFolder, "file");
        File.WriteAllText(file, "");
        // A path under a regular file cannot be created, so the result is false, or an Exception
        // when throwing is on.
        Assert.False(settings.ValidateFolder(Path.Combine(file, "sub")));
        Assert.Throws<Exception>(() => settings.ValidateFolder(Path.Combine(file, "sub"), true, false));
    }

    [Fact]
    public void CheckForAnotherInstance_RefusesTheSecondInstanceOfAName()
    {
        var appName = "RaldaNo.Tests." + Guid.NewGuid().ToString("N");

        var first = false;
        // On a thread of its own, so that no stack slot of this one keeps the mutex alive.
        var thread = new Thread(() => first = AppSettingsBase.CheckForAnotherInstance(appName));
        thread.Start();
        thread.Join();
        // The forced collection shows that the first claim does not depend on the dead thread's
        // locals: the second call still finds the name taken.
        GC.Collect();
        GC.WaitForPendingFinalizers();

        Assert.True(first);
        Assert.False(AppSettingsBase.CheckForAnotherInstance(appName));
    }

    [Fact]
    public void AutomaticallyCleanLogFiles_StartsTheTimerThatCallsTheCleanup()
    {
        // CleaningSettings turns the setting on through an injected configuration and shortens the
        // timer to 50 ms, so the cleanup override should fire well inside the wait.
        var settings = new CleaningSettings(true);

        Assert.True(settings.Cleaned.Wait(TimeSpan.FromSeconds(10)));
    }

    [Fact]
    public void AutomaticallyCleanLogFilesOff_StartsNoTimer()
    {
        var settings = new CleaningSettings(false);

        // The timer exists even here, since the constructor sets its interval. It is simply never
        // started, so the event stays unset across ten 50 ms periods.
        Assert.False(settings.Cleaned.Wait(TimeSpan.FromMilliseconds(500)));
    }
}
