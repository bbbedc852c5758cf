/*
 * Reads this program's settings through the library and prints them, so an edited .exe.config can
 * be checked by running again. One ExampleSettings object serves as both the database view and the
 * messenger view. Its user folder is set up before the folder is printed. Time windows are read on
 * their own and checked against the current time, a WCF channel factory is built without making
 * any call, and a small menu array is sorted to show MenuDatabase's order.
 */
using System;
using System.Linq;
using System.ServiceModel;
using RaldaNo.TDData.Core;
using RaldaNo.TDMessage.Core;

namespace RaldaNo.Example;

/// <summary>
/// Prints what the library reads from this program's .exe.config: edit it and run again.
/// </summary>
internal static class Program
{
    private static void Main()
    {
        var settings = new ExampleSettings();
        IDBSettings db = settings;
        IMessengerSettings messenger = settings;
        Console.WriteLine($"Database: {db.DatabaseProvider} {db.DatabaseUser}@{db.DatabaseHost}:{db.DatabasePort}/{db.DatabaseName}");
        Console.WriteLine($"Messenger: enabled {messenger.MessengerEnabled}, {messenger.MessengerProvider} {messenger.MessengerHost}:{messenger.MessengerPort}");
        // InitUserFolder has to run before UserFolderPath is printed, because an unusable
        // configured folder is replaced here by the default folder, which is then created.
        settings.InitUserFolder();
        Console.WriteLine($"Customer: {settings.ProjectCustomer}, business unit {settings.BusinessUnitId}, user folder {settings.UserFolderPath}");
        Console.WriteLine($"Database platform: {settings.Platform}");

        var timeIntervals = new TimeIntervalSettings();
        timeIntervals.ReadTimeIntervals();
        foreach (var interval in timeIntervals.TimeIntervalList)
            Console.WriteLine($"Time window: {interval.TimeFrom:hh\\:mm}-{interval.TimeTo:hh\\:mm}");
        Console.WriteLine($"Now inside a window: {timeIntervals.Contains(DateTime.Now)}");

        // Only builds the factory; no service needs to answer.
        var factory = WcfSettingUtils.CreateChannelFactoryByEndpointAddress<IExampleService>("net.tcp://127.0.0.1:8524/example", "ExampleTcp");
        Console.WriteLine($"Channel factory binding: {factory.Endpoint.Binding.Name} ({factory.Endpoint.Binding.GetType().Name})");

        var menu = new[]
        {
            new MenuDatabase { Name = "Archive", MenuItemIndex = 3 },
            new MenuDatabase { Name = "Main", MenuItemIndex = 1 },
            new MenuDatabase { Name = "Operational", MenuItemIndex = 2 },
        };
        // Sorting goes by MenuItemIndex, not by Name or array position, so this prints Main,
        // Operational, Archive.
        Array.Sort(menu);
        Console.WriteLine("Menu: " + string.Join(", ", menu.Select(m => m.Name)));
    }
}

internal class ExampleSettings : AppSettings
{
    /// <summary>
    /// Reads the Platform key of the Database section by enum member name; a missing or unparsable
    /// value gives Oracle.
    /// </summary>
    public DatabasePlatformEnum Platform => ReadAppConfig(Section.Database, "Platform", DatabasePlatformEnum.Oracle);
}

[ServiceContract]
public interface IExampleService
{
    [OperationContract]
    string Ping();
}
