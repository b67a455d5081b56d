/*
 * Converts DateTime to and from the fixed yyyy/MM/dd HH:mm:ss text under the invariant culture,
 * whatever the device locale; parsing any other text throws FormatException.
 */
using System;
using System.Globalization;

public class Utility
{
    private const string _dateTimeFormat = "yyyy/MM/dd HH:mm:ss";

    public static string DateTimeToString(DateTime dateTime)
    {
        return dateTime.ToString(_dateTimeFormat, CultureInfo.InvariantCulture);
    }

    public static DateTime StringToDateTime(string dateTimeString)
    {
        return DateTime.ParseExact(dateTimeString, _dateTimeFormat, CultureInfo.InvariantCulture);
    }
}
