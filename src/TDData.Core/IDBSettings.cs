/*
 * Declares the database connection settings that AppSettings fills from the app config, from host
 * and credentials to pooling limits and timeouts. The example and the tests read them through this
 * interface. DatabasePort is an int?, so it can hold no port at all.
 */
namespace RaldaNo.TDData.Core;

/// <summary>
/// Database connection settings, as AppSettings reads them from the app config.
/// </summary>
public interface IDBSettings
{
    string ServiceUser { get; set; }
    string DatabaseHost { get; set; }
    string DatabaseID { get; set; }
    string DatabaseName { get; set; }
    string DatabaseProvider { get; set; }
    string DatabaseUser { get; set; }
    string DatabasePassword { get; set; }
    int? DatabasePort { get; set; }
    string DBRole { get; set; }
    bool Pooling { get; set; }
    int MinPoolSize { get; set; }
    int MaxPoolSize { get; set; }
    int IncrPoolSize { get; set; }
    int DecrPoolSize { get; set; }
    int CommandTimeout { get; set; }
    int ConnectionLifetime { get; set; }
    int ConnectionTimeout { get; set; }
    string Charset { get; set; }
}
