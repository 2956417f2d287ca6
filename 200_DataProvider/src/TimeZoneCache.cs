/*
 * Builds and caches fixed-offset TimeZoneInfo objects, keyed by an offset written as hours and
 * minutes in one integer, such as -530.
 */
using System;

namespace DataProvider
{
  internal sealed class TimeZoneCache
  {
    private ConnectionProperties<int, TimeZoneInfo> zones;

    public TimeZoneCache()
    {
      zones = new ConnectionProperties<int, TimeZoneInfo>();
    }

    public TimeZoneInfo GetZone(int offset)
    {
      TimeZoneInfo zone = zones.j(offset);
      bool missing = (zone == null);

      if (!missing)
      {
        return zone;
      }

      // The lookup is repeated under the lock, so two threads that miss at the same time create
      // only one zone for an offset.
      lock (zones)
      {
        zone = zones.j(offset);
        missing = (zone == null);
        if (!missing)
        {
          return zone;
        }

        int hhmm = offset;
        // -530 gives -5 * 3600 + -30 * 60 = -19800 seconds and the name "UTC -530".
        int seconds = (hhmm / 100) * 3600 + (hhmm % 100) * 60;
        string name = "UTC " + hhmm;
        zone = TimeZoneInfo.CreateCustomTimeZone(name, TimeSpan.FromSeconds(seconds), name, name);
        zones.I(offset, zone);
      }

      return zone;
    }
  }
}
