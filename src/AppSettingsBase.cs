/*
 * Base for settings objects. The constructor creates an AppSettingsReader, sets the cleanup timer
 * to fire every ten minutes and calls the virtual Init, which runs RefreshSettingsFromConfigFile
 * and starts the timer if log cleanup is enabled. Because of this order, derived overrides of Init
 * and RefreshSettingsFromConfigFile run before any derived constructor body. ReadValue turns
 * appSettings strings into typed values, and the static ReadAppConfig helpers read named sections.
 * ValidateFolder and InitUserFolder settle UserFolderPath, falling back to a Documents-based
 * default.
 */
namespace RaldaNo;

using System;
using System.IO;
using System.Collections.Specialized;
using System.Configuration;
using System.Threading;

public abstract class AppSettingsBase
{
    #region Fields
    protected readonly AppSettingsReader m_Reader;
    protected DateTime? m_LastCleanupDate;
    private static Mutex m_AppMutex;

    #region Static Props
    public static bool DesignMode { get; set; }
    /// <summary>
    /// When true, each ReadAppConfig call refreshes its section first, so edits made to the config
    /// file while the program runs are picked up.
    /// </summary>
    public static bool RefreshOnRead { get; set; }

    public virtual string Manufacturer { get; set; }
    public virtual string ProjectName { get; set; }
    public virtual Customer ProjectCustomer { get; set; }
    public virtual long? BusinessUnitId { get; set; }
    public virtual string UserFolderPath { get; set; }
    public virtual string TempFolderPath { get; set; }
    public virtual bool AutomaticallyCleanLogFiles { get; set; }
    #endregion

    protected readonly object m_CleanupLocker = new object();
    protected readonly System.Timers.Timer m_CleanupTimer = new System.Timers.Timer();

    #endregion
    #region CTor
    protected AppSettingsBase()
    {
        m_Reader = new AppSettingsReader();
        Initialize();
    }
    #endregion

    #region Init
    protected void Initialize()
    {
        m_CleanupTimer.Interval = 10 * 60 * 1000; // 10 minutes
        m_CleanupTimer.Elapsed += CleanupTimer_Elapsed;
        Init();
    }

    private void CleanupTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
        DoCleanupOldLogFiles();
    }

    protected virtual void Init()
    {
        RefreshSettingsFromConfigFile();

        // The timer is started only here, so turning AutomaticallyCleanLogFiles on in a later
        // refresh does not start it.
        if (AutomaticallyCleanLogFiles)
            m_CleanupTimer.Start();
    }
    #endregion

    #region Virtual methods
    public virtual void RefreshSettingsFromConfigFile()
    {
        Manufacturer = ReadValue("Manufacturer", "ExampleVendor");
        ProjectName = ReadValue("ProjectName", "");
        BusinessUnitId = ReadValue("BusinessUnitId", (long?)null);

        // Parsing is case-sensitive and also accepts numbers: "TorviRio" gives Customer.TorviRio,
        // "torvirio" fails and falls back to None, and "3" gives Solsatec.
        ProjectCustomer = Enum.TryParse(ReadValue("ProjectCustomer", "None"), out Customer customer) ? customer : Customer.None;

        UserFolderPath = ReadValue("UserFolderPath", "");
        TempFolderPath = ReadValue("TempFolderPath", "");

        AutomaticallyCleanLogFiles = ReadValue("AutomaticallyCleanLogFiles", false);
    }

    /// <summary>
    /// Returns true when this call created the named mutex, and false when it already existed,
    /// including when this same process created it in an earlier call.
    /// </summary>
    public static bool CheckForAnotherInstance(string appName)
    {
        // test if another instance is running
        var appMutex = new Mutex(true, appName, out bool createdNew);
        if (!createdNew)
            return false;

        // Kept in a static field, so the mutex is not collected and closed after this returns.
        m_AppMutex = appMutex;

        return true;
    }

    /// <summary>
    /// Reads the appSettings value as a string; a missing key makes the reader throw and an empty
    /// value returns early, so both yield defaultValue. Nullable targets convert through their
    /// underlying type, since Convert.ChangeType cannot target Nullable directly. A value that
    /// fails to convert, such as "1" read as bool, also returns the default.
    /// </summary>
    public virtual T ReadValue<T>(string name, T defaultValue)
    {
        try
        {
            Type objType = typeof(T);
            Type objNullableType = Nullable.GetUnderlyingType(objType);

            object value = m_Reader.GetValue(name, typeof(string));
            if (string.IsNullOrEmpty((string)value))
                return defaultValue;
            return objNullableType == null
                ? (T)Convert.ChangeType(value, objType)
                : (T)Convert.ChangeType(value, objNullableType);
        }
        catch
        {
            return defaultValue;
        }
    }

    public static T ChangeType<T>(object value)
    {
        return (T)ChangeType(typeof(T), value);
    }

    /// <summary>
    /// Uses the type's TypeDescriptor converter, which handles enum names and nullable types; an
    /// unconvertible value throws to the caller.
    /// </summary>
    public static object ChangeType(Type t, object value)
    {
        var tc = System.ComponentModel.TypeDescriptor.GetConverter(t);
        return tc.ConvertFrom(value);
    }

    protected static T ReadAppConfig<T>(Enum section, string paramName, T defaultValue)
    {
        return ReadAppConfig(section.ToString(), paramName, defaultValue);
    }

    protected static string ReadAppConfig(Enum section, string paramName, string defaultValue)
    {
        return ReadAppConfig(section.ToString(), paramName, defaultValue);
    }

    /// <summary>
    /// Yields defaultValue when the section is missing, is not a NameValueCollection, lacks the key
    /// or holds a blank value. Other values are trimmed, so " 30 " returns "30".
    /// </summary>
    protected static string ReadAppConfig(string section, string paramName, string defaultValue)
    {
        if (RefreshOnRead)
            ConfigurationManager.RefreshSection(section);

        var rawConfig = ConfigurationManager.GetSection(section) as NameValueCollection;
        var config = rawConfig != null && rawConfig[paramName] != null ? rawConfig[paramName].Trim() : string.Empty;
        return string.IsNullOrEmpty(config) ? defaultValue : config;
    }

    protected static T ReadAppConfig<T>(string section, string paramName, T defaultValue)
    {
        if (RefreshOnRead)
            ConfigurationManager.RefreshSection(section);

        var rawConfig = ConfigurationManager.GetSection(section) as NameValueCollection;
        var config = rawConfig != null && rawConfig[paramName] != null ? rawConfig[paramName].Trim() : string.Empty;
        if (string.IsNullOrEmpty(config)) return defaultValue;

        try
        {
            return typeof(T).IsEnum
                ? (T) Enum.Parse(typeof(T), config)
                : (T) Convert.ChangeType(config, typeof(T));
        }
        catch
        {
            return defaultValue;
        }
    }

    /// <summary>
    /// Called on every cleanup timer tick, on a thread-pool thread; this base version does nothing.
    /// </summary>
    public virtual void DoCleanupOldLogFiles()
    {
       
    }


    /// <summary>
    /// Resolves folderName to a full path, so a relative "logs" becomes a subfolder of the current
    /// directory, stores it in UserFolderPath and makes sure the folder exists, creating it when
    /// createIfMissing is set. Each failure returns false, or throws when suppressException is
    /// false.
    /// </summary>
    public bool ValidateFolder(string folderName, bool createIfMissing = true, bool suppressException = true)
    {
        if (string.IsNullOrWhiteSpace(folderName))
        {
            if (!suppressException)
                throw new ArgumentNullException("folderName", "Folder name is empty");
            return false;
        }

        string userFolderPath;
        try
        {
            userFolderPath = Path.GetFullPath(folderName);
        }
        catch (Exception ex)
        {
            if (!suppressException)
                throw new Exception("Folder " + folderName + " is not correct", ex);

            return false;
        }

        if (string.IsNullOrWhiteSpace(userFolderPath))
        {
            if (!suppressException)
                throw new ArgumentNullException("folderName", "Folder name is empty");

            return false;
        }

        // Stored before the existence check, so UserFolderPath holds the resolved path even if
        // creating the folder then fails.
        UserFolderPath = userFolderPath;

        if (!Directory.Exists(userFolderPath))
        {
            if (createIfMissing)
            {
                try
                {
                    Directory.CreateDirectory(userFolderPath);
                }
                catch (Exception ex)
                {
                    if (!suppressException)
                        throw new Exception("Could not create folder " + userFolderPath, ex);
                    return false;
                }
            }
            else
            {
                if (!suppressException)
                    throw new Exception("Folder " + userFolderPath + " does not exists");
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Builds Documents\Manufacturer, adds a customer-name segment unless the customer is None,
    /// then adds ProjectName if it is set. For example, manufacturer "ExampleVendor", customer
    /// Activ and project "Planner" give Documents\ExampleVendor\Activ\Planner.
    /// </summary>
    public virtual string GetDefaultWindowsUserFolderPath()
    {
        var defPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), Manufacturer);

        if (ProjectCustomer != Customer.None)
            defPath = Path.Combine(defPath, $"{ProjectCustomer}");

        if (!string.IsNullOrEmpty(ProjectName))
            defPath = Path.Combine(defPath, ProjectName);

        return defPath;
    }

    public virtual void InitUserFolder()
    {
        // The configured path is tried quietly first. If it is blank or unusable, the default path
        // is validated with exceptions enabled, so a failure there throws.
        if (!ValidateFolder(UserFolderPath))
            ValidateFolder(GetDefaultWindowsUserFolderPath(), true, false);
    }
    #endregion
}
