/*
 * Three sealed hmb subclasses override ra to turn a value string into the text OK.iW produces from
 * a tick count, built from the hmb constants K, g, r, B, X and W. A null value always gives null.
 */
namespace owo230N {
using System;
using EvdeFen.ADO.Drivers.General;
using hjA.fhv;

/// <summary>
/// Reads the whole value through OK.Aq, multiplies it by hmb.K and adds hmb.g.
/// </summary>
internal sealed class hmA : hmb {
    public override string ra(string value, hmq column)
    {
        long ticks;
        string result;
        bool isNull = value == null;
        if (!isNull) {
            ticks = OK.Aq(value, 0L) * hmb.K + hmb.g;
            result = OK.iW(ticks);
        } else {
            result = null;
        }
        return result;
    }

}

/// <summary>
/// Expects the value, a space, then an offset number; a value without a space throws a conversion
/// error naming timestamp_tz.
/// </summary>
internal sealed class hmX : hmb {
    public override string ra(string value, hmq column)
    {
        int spaceIndex;
        long[] parts;
        long ticks;
        long offsetMinutes;
        long offsetTicks;
        string result;
        bool hasValue = !(value == null);
        if (!hasValue) {
            result = null;
        } else {
            spaceIndex = value.IndexOf(" ");
            bool hasSpace = spaceIndex >= 0;
            if (!hasSpace) {
                string source = "CoreException";
                string format = "Failed to convert the value \'{0}\' to type \'{1}\'.";
                string[] args = new string[2];
                args[0] = value;
                args[1] = "timestamp_tz";
                throw new IT(source, OK.pW(format, args));
            }
            parts = i(value, ".", spaceIndex);
            // The text before the space goes through i with ".", and its two results combine as
            // (parts[0] * r + parts[1]) / B plus g.
            ticks = hmb.g + (parts[0] * hmb.r + parts[1]) / hmb.B;
            offsetMinutes = OK.H(value, spaceIndex + 1, value.Length - spaceIndex - 1);
            // 1440 is subtracted from the offset number before integer division by 60; for example
            // 1560 gives (1560 - 1440) / 60 = 2, so 2 * X ticks are added.
            offsetTicks = (offsetMinutes - 1440L) / 60L * hmb.X;
            result = OK.iW(ticks + offsetTicks);
        }
        return result;
    }

}

/// <summary>
/// Uses the whole value. Only timestamp_ntz columns (column.d) add g and then subtract the current
/// local UTC offset scaled by W, reduced by the daylight delta while daylight time is in effect
/// now. Other column types get no base and no offset.
/// </summary>
internal sealed class hmU : hmb {
    public override string ra(string value, hmq column)
    {
        long[] parts;
        long ticks;
        long offsetTicks;
        string result;
        bool hasValue = !(value == null);
        if (!hasValue) {
            result = null;
        } else {
            parts = i(value, ".", value.Length);
            ticks = (parts[0] * hmb.r + parts[1]) / hmb.B;
            bool isNtz = OK.Ao(column.d, "timestamp_ntz");
            if (isNtz) {
                ticks += hmb.g;
                offsetTicks = (long)System.DateTimeOffset.Now.Offset.TotalMilliseconds * hmb.W;
                if (dkm.IsDaylightSavingTime(System.DateTime.Now)) {
                    offsetTicks -= dkm.GetDaylightChanges(System.DateTime.Now.Year).Delta.Ticks;
                }
                ticks -= offsetTicks;
            }
            result = OK.iW(ticks);
        }
        return result;
    }

}
}
