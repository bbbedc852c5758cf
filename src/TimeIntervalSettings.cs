/*
 * Loads daily time windows into TimeIntervalList from a config section, "TimeIntervals" unless
 * another name is given, either from the running application's config or from a supplied
 * Configuration object. TimeInterval parses each entry's text into a start and end time of day.
 * Contains reports whether a DateTime's time of day falls in any window, and returns false for an
 * empty list.
 */
using System.Collections.Generic;
using System.Configuration;
using System.IO;

namespace RaldaNo;

using System;
using System.Collections;
using System.Collections.Specialized;
using System.Xml;

public class TimeIntervalSettings
{
    private const string DefaultSectionName = "TimeIntervals";

    public string SectionName { get; private set; }
    public List<TimeInterval> TimeIntervalList { get; } = [];

    public TimeIntervalSettings(string sectionName = null)
    {
        SectionName = string.IsNullOrEmpty(sectionName) ? DefaultSectionName : sectionName.Trim();
    }

    public void ReadTimeIntervals()
    {
        // Refreshed first so changes to the config file on disk are read; the list is cleared
        // before the lookup, so a missing section leaves it empty.
        ConfigurationManager.RefreshSection(SectionName);
        TimeIntervalList.Clear();

        // The section handler must return a Hashtable, and any other result leaves the list empty;
        // each entry's value is parsed and its key ignored.
        var hashTable = ConfigurationManager.GetSection(SectionName) as Hashtable;
        if (hashTable == null)
            return;

        foreach (DictionaryEntry time in hashTable)
        {
            TimeIntervalList.Add(new TimeInterval(time.Value.ToString()));
        }
    }

    public void ReadTimeIntervals(Configuration configuration)
    {
        // Unlike the other overload, a null configuration returns before clearing, leaving the
        // current list as it was.
        if (configuration == null)
            return;

        TimeIntervalList.Clear();

        var config = configuration.GetSection(SectionName);
        if (config == null)
            return;

        var xmlDoc = new XmlDocument();
        xmlDoc.Load(new StringReader(config.SectionInformation.GetRawXml()));
        
        if (xmlDoc.DocumentElement == null)
            return;

        // The raw section XML is parsed as a list of add elements with keys and values, and every
        // value stored under each key becomes an interval.
        var timeList = new NameValueSectionHandler().Create(null, null, xmlDoc.DocumentElement) as NameValueCollection;
        if (timeList != null)
            for (int i = 0; i < timeList.Count; i++)
            {
                var timeArr = timeList.GetValues(i);
                if (timeArr == null)
                    continue;

                foreach (var timeItem in timeArr)
                {
                    TimeIntervalList.Add(new TimeInterval(timeItem));
                }
            }
    }

    public bool Contains(DateTime dateTime)
    {
        foreach (var time in TimeIntervalList)
        {
            if (time.HasInside(dateTime))
                return true;
        }

        return false;
    }
}

public class TimeInterval
{
    public TimeSpan TimeFrom { get; private set; }
    public TimeSpan TimeTo { get; private set; }

    public TimeInterval(string timeInterval)
    {
        if (string.IsNullOrEmpty(timeInterval))
            throw new ArgumentNullException("Invalid Time Interval");

        // "08:00-12:30" splits into 08, 00, 12 and 30, giving 8:00 to 12:30. Text that does not
        // yield exactly four parts, such as "8-12", throws, and non-numeric parts throw from
        // Convert.ToInt32.
        var items = timeInterval.Split(':', ',', ';', '-');
        if (items.Length != 4)
            throw new ArgumentException("Invalid Time Interval: " + timeInterval);

        TimeFrom = new TimeSpan(0, Convert.ToInt32(items[0]), Convert.ToInt32(items[1]), 0);
        TimeTo = new TimeSpan(0, Convert.ToInt32(items[2]), Convert.ToInt32(items[3]), 0);
        // Windows that cross midnight, such as 22:00-02:00, and empty windows are rejected.
        if (TimeFrom >= TimeTo)
            throw new ArgumentOutOfRangeException("Invalid Time Interval: " + timeInterval); 
    }

    public TimeInterval(TimeSpan timeFrom, TimeSpan timeTo)
    {
        TimeFrom = timeFrom;
        TimeTo = timeTo;
    }

    public bool HasInside(DateTime dateTime)
    {
        // Both bounds are inclusive: 12:30:00 is inside 08:00-12:30, and 12:30:01 is not.
        return (dateTime.TimeOfDay >= TimeFrom) && (dateTime.TimeOfDay <= TimeTo);
    }
}
