/*
 * Holds database and messenger connection settings and fills them from appSettings keys through
 * the inherited ReadValue. A missing, empty or unconvertible value falls back to the default given
 * here. The base constructor already calls RefreshSettingsFromConfigFile, so this override runs
 * while an instance is being built, and it can be called again later to reload.
 */
using RaldaNo.TDData.Core;
using RaldaNo.TDMessage.Core;

namespace RaldaNo;

public class AppSettings : AppSettingsBase, IDBSettings, IMessengerSettings
{
    /// <summary>
    /// Runs once, before the first AppSettings instance is created or a static member declared on
    /// AppSettings is used. After that, DesignMode is true; it is static on the base and shared by
    /// every settings class.
    /// </summary>
    static AppSettings()
    {
        DesignMode = true;
    }

    #region IDBSettings Members
    public virtual string ServiceUser { get; set; }
    public virtual string DatabaseHost { get; set; }
    public virtual string DatabaseID { get; set; }
    public virtual string DatabaseName { get; set; }
    public virtual string DatabaseProvider { get; set; }
    public virtual string DatabaseUser { get; set; }
    public virtual string DatabasePassword { get; set; }
    /// <summary>
    /// Null when DatabasePort is missing, empty or not a whole number, so an unset port can be told
    /// apart from a configured one.
    /// </summary>
    public virtual int? DatabasePort { get; set; }
    public virtual string DBRole { get; set; }
    public virtual bool Pooling { get; set; }
    public virtual int MinPoolSize { get; set; }
    public virtual int MaxPoolSize { get; set; }
    public virtual int IncrPoolSize { get; set; }
    public virtual int DecrPoolSize { get; set; }
    public virtual int CommandTimeout { get; set; }
    public virtual int ConnectionLifetime { get; set; }
    public virtual int ConnectionTimeout { get; set; }
    public virtual string Charset { get; set; }
    #endregion

    #region IMessengerSettings Members
    public virtual bool MessengerEnabled { get; set; }
    public virtual string MessengerProvider { get; set; }
    public virtual string MessengerHost { get; set; }
    public virtual string MessengerBrokerName { get; set; }
    public virtual int? MessengerPort { get; set; }
    public virtual string MessengerUser { get; set; }
    public virtual string MessengerPassword { get; set; }
    public virtual string ServiceName { get; set; }
    public virtual bool ServiceMode { get; set; }
    public virtual string LogFileName { get; set; }
    public virtual bool AllowToSendMaintenanceNotificationMessage { get; set; }
    public virtual string HandledExceptions { get; set; }
    #endregion

    public virtual string EnvironmentName { get; set; }

    #region Methods
    public override void RefreshSettingsFromConfigFile()
    {
        // The base reads its shared keys first; BusinessUnitId is read there too and is replaced
        // at the end of this method.
        base.RefreshSettingsFromConfigFile();

        ServiceUser = ReadValue("ServiceUser", "");

        DatabaseProvider = ReadValue("DatabaseProvider", "");
        DatabaseID = ReadValue("DatabaseID", "");
        DatabaseHost = ReadValue("DatabaseHost", "");
        DatabaseName = ReadValue("DatabaseName", "");
        // The type argument is explicit because a null default gives nothing to infer T from; a
        // value such as "5432" is converted through the underlying int.
        DatabasePort = ReadValue<int?>("DatabasePort", null);
        DatabaseUser = ReadValue("DatabaseUser", "");
        DatabasePassword = ReadValue("DatabasePassword", "");
        DBRole = ReadValue("DBRole", "");
        Pooling = ReadValue("Pooling", true);
        MinPoolSize = ReadValue("MinPoolSize", 1);
        MaxPoolSize = ReadValue("MaxPoolSize", 100);
        IncrPoolSize = ReadValue("IncrPoolSize", 5);
        DecrPoolSize = ReadValue("DecrPoolSize", 1);
        CommandTimeout = ReadValue("CommandTimeout", 0);
        ConnectionLifetime = ReadValue("ConnectionLifetime", 120);
        ConnectionTimeout = ReadValue("ConnectionTimeout", 15);
        Charset = ReadValue("Charset", string.Empty);


        MessengerEnabled = ReadValue("MessengerEnabled", false);
        MessengerProvider = ReadValue("MessengerProvider", "");
        MessengerHost = ReadValue("MessengerHost", "");
        MessengerBrokerName = ReadValue("MessengerBrokerName", "");
        MessengerPort = ReadValue<int?>("MessengerPort", null);
        MessengerUser = ReadValue("MessengerUser", "");
        MessengerPassword = ReadValue("MessengerPassword", "");
        ServiceName = ReadValue("ServiceName", "");
        ServiceMode = ReadValue("ServiceMode", true);
        LogFileName = ReadValue("LogFileName", "");
        AllowToSendMaintenanceNotificationMessage = ReadValue("AllowToSendMaintenanceNotificationMessage", true);
        HandledExceptions = ReadValue("HandledExceptions", "");

        // Read again with an int default of 1, which widens to long? and replaces the base's null
        // default, so a missing key yields 1 rather than null.
        BusinessUnitId = ReadValue("BusinessUnitId", 1);
    }
    #endregion
}
