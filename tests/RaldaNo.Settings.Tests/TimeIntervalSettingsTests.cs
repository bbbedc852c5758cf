/*
 * Tests TimeIntervalSettings and TimeInterval. TimeIntervalSettings reads time-of-day windows from
 * a config section into TimeIntervalList and reports whether a moment falls in any of them.
 * TimeInterval parses a single "HH:mm-HH:mm" string. Day is a fixed date at midnight, so AddHours
 * yields exact times of day.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using Xunit;

namespace RaldaNo.Tests;

public class TimeIntervalSettingsTests
{
    private static readonly DateTime Day = new DateTime(2026, 12, 13);

    [Fact]
    public void ReadTimeIntervals_ReadsTheTimeIntervalsSection()
    {
        var settings = new TimeIntervalSettings();
        settings.ReadTimeIntervals();

        Assert.Equal(2, settings.TimeIntervalList.Count);
        // The app config's two windows cover 09:00 but not 12:30.
        Assert.True(settings.Contains(Day.AddHours(9)));
        Assert.False(settings.Contains(Day.AddHours(12.5)));
    }

    [Fact]
    public void ReadTimeIntervals_ReadsAnotherNamedSection_AndAMissingOneGivesNoWindow()
    {
        // Spaces around the section name are ignored when the section is looked up.
        var night = new TimeIntervalSettings(" NightShifts ");
        night.ReadTimeIntervals();
        Assert.Equal(new TimeSpan(20, 0, 0), night.TimeIntervalList.Single().TimeFrom);

        var missing = new TimeIntervalSettings("Nowhere");
        missing.ReadTimeIntervals();
        // A missing section is not an error: it leaves an empty list, and Contains is then false
        // for any time.
        Assert.Empty(missing.TimeIntervalList);
        Assert.False(missing.Contains(Day.AddHours(9)));
    }

    [Fact]
    public void ReadTimeIntervals_FromAConfiguration_ReplacesTheWindows()
    {
        // DictionarySectionHandler turns each add element into a key and value pair, and each
        // value is parsed as one window.
        const string sectionXml = "<Shifts><add key=\"Early\" value=\"06:00-10:00\" /><add key=\"Late\" value=\"14:15-22:00\" /></Shifts>";
        var file = Path.GetTempFileName();
        try
        {
            File.WriteAllText(file,
                "<configuration><configSections><section name=\"Shifts\" type=\"System.Configuration.DictionarySectionHandler, System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089\" /></configSections>"
                + sectionXml + "</configuration>");
            var configuration = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = file }, ConfigurationUserLevel.None);
            // Mono keeps no raw XML for sections loaded from a file; .NET Framework gives this.
            configuration.GetSection("Shifts").SectionInformation.SetRawXml(sectionXml);

            var settings = new TimeIntervalSettings("Shifts");
            // This window is absent after the read, so reading from a configuration replaces the
            // list instead of appending to it.
            settings.TimeIntervalList.Add(new TimeInterval("00:00-01:00"));
            settings.ReadTimeIntervals(configuration);

            // The start times are sorted before comparing, so the order in which the section's
            // entries come back does not matter.
            Assert.Equal([new TimeSpan(6, 0, 0), new TimeSpan(14, 15, 0)], settings.TimeIntervalList.Select(t => t.TimeFrom).OrderBy(t => t));
            settings.ReadTimeIntervals(null);
            Assert.Equal(2, settings.TimeIntervalList.Count);
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void Contains_IncludesBothEnds()
    {
        var settings = new TimeIntervalSettings();
        settings.TimeIntervalList.Add(new TimeInterval("08:00-17:30"));

        Assert.True(settings.Contains(Day.AddHours(8)));
        Assert.True(settings.Contains(Day.AddHours(17.5)));
        // 17.5 hours is 17:30, the end of the window, which still counts as inside; one second
        // later is outside, as is one second before 08:00.
        Assert.False(settings.Contains(Day.AddHours(17.5).AddSeconds(1)));
        Assert.False(settings.Contains(Day.AddHours(8).AddSeconds(-1)));
    }

    [Fact]
    public void TimeInterval_RejectsEmptyMalformedReversedOrEqualTimes()
    {
        // Each defect raises its own exception type: empty input, a missing minutes part,
        // non-numeric hours, and an end at or before the start. Windows therefore cannot cross
        // midnight.
        Assert.Throws<ArgumentNullException>(() => new TimeInterval(""));
        Assert.Throws<ArgumentException>(() => new TimeInterval("08:00-17"));
        Assert.Throws<FormatException>(() => new TimeInterval("aa:00-17:00"));
        Assert.Throws<ArgumentOutOfRangeException>(() => new TimeInterval("22:00-02:00"));
        Assert.Throws<ArgumentOutOfRangeException>(() => new TimeInterval("08:00-08:00"));
    }
}
