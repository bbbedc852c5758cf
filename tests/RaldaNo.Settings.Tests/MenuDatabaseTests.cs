/*
 * Checks MenuDatabase ordering. Array.Sort relies on its CompareTo by MenuItemIndex, so a negative
 * index sorts first and equal indexes compare as 0. Comparing with anything other than a
 * MenuDatabase throws InvalidCastException.
 */
using System;
using System.Linq;
using Xunit;

namespace RaldaNo.Tests;

public class MenuDatabaseTests
{
    [Fact]
    public void Sort_OrdersByMenuItemIndex()
    {
        var entries = new[]
        {
            new MenuDatabase { Name = "Archive", MenuItemIndex = 2 },
            new MenuDatabase { Name = "Unplaced", MenuItemIndex = -1 },
            new MenuDatabase { Name = "Main", MenuItemIndex = 1 },
        };

        Array.Sort(entries);

        Assert.Equal(["Unplaced", "Main", "Archive"], entries.Select(e => e.Name));
    }

    [Fact]
    public void CompareTo_EqualIndexesAreEqual_AndAnotherTypeIsRefused()
    {
        var main = new MenuDatabase { MenuItemIndex = 1 };

        Assert.Equal(0, main.CompareTo(new MenuDatabase { MenuItemIndex = 1 }));
        Assert.Throws<InvalidCastException>(() => main.CompareTo("Main"));
    }
}
