namespace RaldaNo.TDMessage.Core;

/// <summary>
/// Messenger and service settings, as AppSettings reads them from the app config.
/// </summary>
public interface IMessengerSettings
{
    bool MessengerEnabled { get; set; }
    string MessengerProvider { get; set; }
    string MessengerHost { get; set; }
    string MessengerBrokerName { get; set; }
    int? MessengerPort { get; set; }
    string MessengerUser { get; set; }
    string MessengerPassword { get; set; }
    string ServiceName { get; set; }
    bool ServiceMode { get; set; }
    string LogFileName { get; set; }
    bool AllowToSendMaintenanceNotificationMessage { get; set; }
    string HandledExceptions { get; set; }
}
