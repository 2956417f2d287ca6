/*
 * Converts a column that hlU.W picks for TIMESTAMP_NTZ. rE decodes by the storage code from
 * column.m(): 0 reads one scaled integer, 2 reads separate epoch and fraction fields, and other
 * codes give null. rF unboxes that result, and rg, rv and rC derive formatted text, the date and
 * the time of day from it.
 */
using System;

namespace owo230N {
    internal sealed class hZe : hlU {
        private int storage;
        private string timestampFormat;

        private bool honorClientTimeZone;

        public hZe(hCe column, Af settings) : base(column, settings) {
            storage = column.m();

            // When this setting is true, decoded values are relabelled Kind Local without shifting
            // their clock value.
            honorClientTimeZone = settings.hw("_persist_hornorclientz2ntz", false);

            var format = v.Ln("");

            // Falls back to the _persist_timestampformat setting when OK.ip holds for the first
            // lookup. hlU.i then rewrites the pattern for DateTime.ToString.
            if (OK.ip(format)) {
                format = v.Ln("_persist_timestampformat");
            }

            this.timestampFormat = hlU.i(format, h);
        }

        protected internal override string rg(int index, hST reader) {
            string text = rF(index, reader).ToString(this.timestampFormat);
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
                value = FromScaledValue(index, reader, false);
            } else if (storage == 2) {
                value = FromEpochAndFraction(index, reader, false);
            } else {
                value = null;
            }

            return value;
        }

        DateTime FromScaledValue(int index, hST reader, bool raw) {
            long value = reader.gw(index);
            // The integer counts 10^-scale seconds. With scale 3 and value -1500, seconds is -1
            // and the remainder gives -500000000 ns. The borrow then makes seconds -2 and
            // 500000000 ns, which is 1.5 s before the epoch.
            long seconds = value / hlU.vF(h.A);
            var nanos = (int)(value % hlU.vF(h.A) * hlU.vF(9 - h.A));

            if (nanos < 0) {
                seconds--;
                nanos += 1000000000;
            }

            var timestamp = I.AddMilliseconds((double)(seconds * hlU.vF(3)));

            // Ticks are 100 ns, so any nanoseconds below 100 are dropped.
            timestamp = timestamp.AddTicks(nanos / 100);

            if (!raw && honorClientTimeZone) {
                timestamp = DateTime.SpecifyKind(timestamp, DateTimeKind.Local);
            }

            var result = timestamp;
            return result;
        }

        DateTime FromEpochAndFraction(int index, hST reader, bool raw) {
            long epoch = reader.rh(index, "epoch");
            var fraction = (int)reader.ro(index, "fraction");

            var timestamp = I.AddMilliseconds((double)(epoch * hlU.vF(3)));

            // fraction is divided by 100 into ticks, so it is read as nanoseconds.
            timestamp = timestamp.AddTicks(fraction / 100);

            if (!raw && honorClientTimeZone) {
                timestamp = DateTime.SpecifyKind(timestamp, DateTimeKind.Local);
            }

            var result = timestamp;
            return result;
        }
    }
}
