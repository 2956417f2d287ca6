/*
 * Turns timezone settings into two TimeZoneInfo targets, one for the session and one for the
 * server, and converts date values with them. CreateFromSettings reads the settings and hands them
 * to CreateFromZones, which resolves each name through FindTimeZone and records whether conversion
 * applies. It then sets the GMT flag, so ConvertDateTime's target zone depends on that later
 * SetConvertToGmt call. After setup, callers pick the server or session pair through the forServer
 * argument.
 */
using System;
using System.Globalization;

namespace Archiving
{
    internal sealed class TimeZoneConverter // Timezone transformations
    {
        // Timezone from the DateTimeTimeZone setting (LOCAL, SERVER or specific timezone info)
        private bool _appliesTimezoneForSession;
        private TimeZoneInfo _timeZoneForSession;

        // Timezone from the ServerTimeZone setting (LOCAL or specific timezone info)
        private bool _appliesTimezoneForServer;
        private TimeZoneInfo _timeZoneForServer;

        /// <summary>
        /// Chooses the target zone in ApplyTimeZone: true converts into UTC, false into the
        /// machine's local zone.
        /// </summary>
        private bool _convertDateGoodForGMT;

        private TimeZoneConverter()
        {
        }

        /// <summary>
        /// Substitutes the reported system zone only when the server setting is "SYSTEM" (any case)
        /// and that zone is not blank; otherwise the server setting is returned unchanged.
        /// </summary>
        public static string ResolveSystemTimeZone(TraceWriter trace, string serverTimeZone, string systemTimeZone)
        {
            if (StringUtil.EqualsIgnoreCase(serverTimeZone, "SYSTEM"))
            {
                trace.Write(2, "Connection", "The system_time_zone is " + systemTimeZone);
                if (!StringUtil.IsBlank(systemTimeZone))
                {
                    return systemTimeZone;
                }
            }
            return serverTimeZone;
        }

        /// <summary>
        /// A missing or unparsable convertdatetimetogmt value parses to false, so dates convert to
        /// local time by default.
        /// </summary>
        public static TimeZoneConverter CreateFromSettings(DbConnection2 settings, TraceWriter trace, string sessionTimeZone)
        {
            TimeZoneConverter converter = CreateFromZones(trace, settings.GetProperty("ServerTimeZone"), settings.GetProperty("DateTimeTimeZone"), sessionTimeZone);
            string convertToGmt = settings.GetProperty("convertdatetimetogmt");
            converter.SetConvertToGmt(StringUtil.ParseBool(convertToGmt, false));
            return converter;
        }

        public static TimeZoneConverter CreateFromZones(TraceWriter trace, string serverTimeZone, string dateTimeTimeZone, string sessionTimeZone)
        {
            TimeZoneConverter converter = new TimeZoneConverter();
            string localZone = TimeZoneInfo.Local.Id;
            // A blank session zone falls back to the local zone's Id, which the blank-setting
            // branches below rely on.
            sessionTimeZone = StringUtil.DefaultIfBlank(sessionTimeZone, localZone);

            trace.Write(2, "MySqlDriverContext", "Applying DateTimeTimeZone=" + dateTimeTimeZone + " to local timezone " + localZone + " and session timezone " + sessionTimeZone);
            // "SERVER" is replaced before the LOCAL test, so a ServerTimeZone of "LOCAL" also
            // turns session conversion off.
            if (StringUtil.EqualsIgnoreCase(dateTimeTimeZone, "SERVER"))
            {
                dateTimeTimeZone = serverTimeZone;
            }
            // LOCAL keeps values as they are (applies is false); a blank setting uses the session
            // zone; any other text is taken as a zone name.
            if (StringUtil.EqualsIgnoreCase(dateTimeTimeZone, "LOCAL"))
            {
                converter._appliesTimezoneForSession = false;
                converter._timeZoneForSession = FindTimeZone(localZone, trace);
            }
            else if (StringUtil.IsBlank(dateTimeTimeZone))
            {
                converter._appliesTimezoneForSession = true;
                converter._timeZoneForSession = FindTimeZone(sessionTimeZone, trace);
            }
            else
            {
                converter._appliesTimezoneForSession = true;
                converter._timeZoneForSession = FindTimeZone(dateTimeTimeZone, trace);
            }

            trace.Write(2, "MySqlDriverContext", "Applying ServerTimeZone=" + serverTimeZone + " to local timezone " + localZone + " and session timezone " + sessionTimeZone);
            if (StringUtil.EqualsIgnoreCase(serverTimeZone, "LOCAL"))
            {
                converter._appliesTimezoneForServer = false;
                converter._timeZoneForServer = FindTimeZone(localZone, trace);
            }
            else if (StringUtil.IsBlank(serverTimeZone))
            {
                converter._appliesTimezoneForServer = true;
                converter._timeZoneForServer = FindTimeZone(sessionTimeZone, trace);
            }
            else
            {
                converter._appliesTimezoneForServer = true;
                converter._timeZoneForServer = FindTimeZone(serverTimeZone, trace);
            }
            return converter;
        }

        public void SetConvertToGmt(bool convertToGmt)
        {
            _convertDateGoodForGMT = convertToGmt;
        }

        /// <summary>
        /// Converts through the chosen zone without consulting the applies flags, unlike
        /// ConvertDateTime.
        /// </summary>
        public DateTimeValue ConvertValue(bool forServer, DateTimeValue value)
        {
            if (forServer)
            {
                return value.ToTimeZone(_timeZoneForServer);
            }
            return value.ToTimeZone(_timeZoneForSession);
        }

        public DateTime ConvertDateTime(bool forServer, DateTime value)
        {
            if (forServer)
            {
                return ApplyTimeZone(_timeZoneForServer, _appliesTimezoneForServer, value);
            }
            return ApplyTimeZone(_timeZoneForSession, _appliesTimezoneForSession, value);
        }

        /// <summary>
        /// Leaves the value untouched when the setting was LOCAL.
        /// </summary>
        private DateTime ApplyTimeZone(TimeZoneInfo zone, bool applies, DateTime value)
        {
            if (applies)
            {
                // The value is read as wall time in zone. For example, 12:00 in a fixed +02:00
                // zone becomes 10:00 when the GMT flag is set. ConvertTime throws if the value's
                // Kind conflicts with zone.
                return TimeZoneInfo.ConvertTime(value, zone, _convertDateGoodForGMT ? TimeZoneInfo.Utc : TimeZoneInfo.Local);
            }
            return value;
        }

        /// <summary>
        /// Resolves a name in stages: system Id lookup, then a scan of system zones matching Id,
        /// standard or daylight name against the raw and mapped names, then a fixed-offset parse,
        /// and finally the local zone.
        /// </summary>
        public static TimeZoneInfo FindTimeZone(string name, TraceWriter trace)
        {
            TimeZoneInfo zone = null;
            try
            {
                zone = TimeZoneInfo.FindSystemTimeZoneById(name);
            }
            catch (TimeZoneNotFoundException)
            {
                if (trace != null)
                {
                    trace.Write(2, "MySqlDriverContext", "Cannot map " + name + " as .NET System timezone");
                }
            }
            if (zone != null)
            {
                return zone;
            }

            // Stays null when mapping fails, so the scan below compares only the raw name.
            string convertedName = null;
            try
            {
                convertedName = DateTimeValue.MapZoneName(name);
            }
            catch (FormatException)
            {
                if (trace != null)
                {
                    trace.Write(2, "MySqlDriverContext", "Cannot map " + name + " as IANA timezone");
                }
            }

            // Within each candidate the raw name is tested before the mapped name, and the first
            // matching candidate in list order wins.
            foreach (TimeZoneInfo candidate in TimeZoneInfo.GetSystemTimeZones())
            {
                if (name.Equals(candidate.Id) || name.Equals(candidate.StandardName) || name.Equals(candidate.DaylightName))
                {
                    zone = candidate;
                    if (trace != null)
                    {
                        trace.Write(2, "MySqlDriverContext", "Mapping zone " + zone + " to Windows timezone " + candidate.Id);
                    }
                    break;
                }
                if (convertedName != null && (convertedName.Equals(candidate.Id) || convertedName.Equals(candidate.StandardName) || convertedName.Equals(candidate.DaylightName)))
                {
                    zone = candidate;
                    if (trace != null)
                    {
                        trace.Write(2, "MySqlDriverContext", "Mapping converted zone " + convertedName + " to Windows timezone " + candidate.Id);
                    }
                    break;
                }
            }

            try
            {
                if (zone == null)
                {
                    if (trace != null)
                    {
                        trace.Write(2, "MySqlDriverContext", "Fetch timezone offset for:" + name);
                    }
                    // Reads the name as a bare offset, so "+05:30" yields a custom zone with a
                    // +05:30 offset whose Id and names are "+05:30".
                    DateTimeOffset offset = DateTimeOffset.ParseExact(name, "zzz", CultureInfo.InvariantCulture);
                    zone = TimeZoneInfo.CreateCustomTimeZone(name, offset.Offset, name, name);
                }
            }
            catch (Exception)
            {
                // Any parse or creation failure falls back to the local zone, so this method never
                // returns null when it returns.
                zone = TimeZoneInfo.Local;
            }
            return zone;
        }
    }
}
