/*
 * Plain data holders for database menu entries, data provider entries and printer choices;
 * MenuDatabase can be sorted by its menu index.
 */
using System;

namespace RaldaNo;

public class MenuDatabase : IComparable
{
    public long? Id { get; set; }
    public string Name { get; set; }
    public string DatabaseHost { get; set; }
    public string DatabaseName { get; set; }
    public string DatabaseMode { get; set; }
    public string MessengerProvider { get; set; }
    public string MessengerHost { get; set; }
    public string MessengerPort { get; set; }
    public int? MenuItemIndex { get; set; }
    public string DatabaseID { get; set; }

    /// <summary>
    /// Sorts by MenuItemIndex in ascending order: 3 against 5 gives -1, 5 against 3 gives 1, and
    /// equal indexes give 0. obj must be a MenuDatabase, or the cast throws.
    /// </summary>
    public int CompareTo(object obj)
    {
        var itemA = (MenuDatabase)obj;
        // An item with index -1 passed as the argument ranks this item after it, unless both are -1.
        if (itemA.MenuItemIndex == -1 && MenuItemIndex != -1)
            return 1;

        if (itemA.MenuItemIndex == MenuItemIndex)
            return 0;

        if (itemA.MenuItemIndex < MenuItemIndex)
            return 1;

        return -1;
    }
}

public class DataProviderMenuItem
{
    public long? Id { get; set; }
    public string ProviderName { get; set; }
    public string ProviderUri { get; set; }
    public string ProviderApiKey { get; set; }

    public override string ToString()
    {
        return $"{Id}: Name:{ProviderName} Uri:{ProviderUri} ApiKey:{ProviderApiKey}";
    }
}

public class PrinterSetting
{
    public string PrinterName { get; set; }
    public bool IsSelected { get; set; }
    public bool IsDefault { get; set; }
}
