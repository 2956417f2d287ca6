/*
 * Converts a TIMESTAMP_LTZ column chosen by hlU.W into local-time DateTime values. rE decodes by
 * storage code: 0 from one scaled integer and 2 from epoch and fraction fields, each converted
 * from UTC with ToLocalTime. Other codes give null, which fails when rF unboxes it. rg instead
 * renders the instant in the timezone taken from settings.
 */
using System;

namespace owo230N {
    internal sealed class hlZ : hlU {
        int storage;
        TimeZoneInfo timeZone;
        string timestampFormat;

        public hlZ(hCe column, Af settings) : base(column, settings) {
            storage = U.m();

            string format = v.Ln("");

            if (OK.ip(format)) {
                format = v.Ln("_persist_timestampformat");
            }

            timestampFormat = hlU.i(format, h);

            // The _persist_timezone setting is first mapped through IK.MR. If that lookup throws,
            // the raw value is tried as an id, and a failure there propagates.
            try {
                timeZone = TimeZoneInfo.FindSystemTimeZoneById(IK.MR(v.Ln("_persist_timezone")));
            } catch (Exception) {
                timeZone = TimeZoneInfo.FindSystemTimeZoneById(v.Ln("_persist_timezone"));
            }
        }

        protected internal override string rg(int index, hST reader) {
            // Wrapping the local DateTime in a DateTimeOffset keeps the instant, and ConvertTime
            // moves it to timeZone before formatting.
            string text = TimeZoneInfo.ConvertTime(new DateTimeOffset(rF(index, reader)), timeZone).ToString(timestampFormat);
            return text;
        }

        protected internal override DateTime rv(int index, hST reader) {
            DateTime date = rF(index, reader).Date;
            return date;
        }

        protected internal override TimeSpan rC(int index, hST reader) {
            TimeSpan time = rF(index, reader).TimeOfDay;
            return time;
        }

        protected internal override DateTime rF(int index, hST reader) {
            DateTime timestamp = (DateTime)rE(index, reader);
            return timestamp;
        }

        public override object rE(int index, hST reader) {
            object value;

            if (storage == 0) {
                value = FromScaledValue(index, reader);
            } else if (storage == 2) {
                value = FromEpochAndFraction(index, reader);
            } else {
                value = null;
            }

            return value;
        }

        DateTime FromScaledValue(int index, hST reader) {
            long value = reader.gw(index);
            // With scale 3 and value 1500, this gives 1 second plus 500 * 10^6 ns, that is 1.5 s
            // after the epoch in UTC, before the shift to local time.
            long seconds = value / vF(h.A);
            var nanos = (int)(value % vF(h.A) * vF(9 - h.A));

            if (nanos < 0) {
                seconds--;
                nanos += 1000000000;
            }

            var timestamp = I.AddMilliseconds((double)(seconds * vF(3)));

            timestamp = timestamp.AddTicks(nanos / 100);

            var local = timestamp.ToLocalTime();
            return local;
        }

        DateTime FromEpochAndFraction(int index, hST reader) {
            long epoch = reader.rh(index, "epoch");
            var fraction = (int)reader.ro(index, "fraction");
            var timestamp = I.AddMilliseconds((double)(epoch * vF(3)));

            timestamp = timestamp.AddTicks(fraction / 100);

            var local = timestamp.ToLocalTime();
            return local;
        }
    }
}
