/*
 * Converts a TIMESTAMP_TZ column chosen by hlU.W. rE decodes by storage code: 2 reads a scaled
 * epoch field, 3 reads epoch plus fraction, and other codes give null. Decoded values stay in UTC.
 * Only rg applies the row's timezone field, shifting to that offset before formatting with the
 * pattern built by hlU.i.
 */
using System;

namespace owo230N {
    internal sealed class hZg : hlU {
        private int storage;
        private string timestampFormat;

        public hZg(hCe column, Af settings) : base(column, settings) {
            storage = U.m();

            string format = v.Ln("");

            if (OK.ip(format)) {
                format = v.Ln("_persist_timestampformat");
            }

            timestampFormat = hlU.i(format, h);
        }

        protected internal override string rg(int index, hST reader) {
            int minutes = reader.ro(index, "timezone");
            TimeSpan offset = OffsetFromMinutes(minutes);
            string text;
            var timestamp = new DateTimeOffset(rF(index, reader));

            // rF yields a UTC DateTime, so the DateTimeOffset starts at +00:00, and ToOffset moves
            // the clock to the row's offset.
            timestamp = timestamp.ToOffset(offset);

            text = timestamp.ToString(timestampFormat);
            return text;
        }

        /// <summary>
        /// The date and time of day come from the UTC value, with no row offset applied.
        /// </summary>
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

            if (storage == 2) {
                value = FromScaledEpoch(index, reader);
            } else if (storage == 3) {
                value = FromEpochAndFraction(index, reader);
            } else {
                value = null;
            }

            return value;
        }

        DateTime FromScaledEpoch(int index, hST reader) {
            long value = reader.rh(index, "epoch");
            // epoch counts 10^-scale seconds, and a negative remainder borrows one second so nanos
            // stays within 0 to 999999999.
            long seconds = value / hlU.vF(h.A);
            var nanos = (int)(value % hlU.vF(h.A) * hlU.vF(9 - h.A));

            if (nanos < 0) {
                seconds--;
                nanos += 1000000000;
            }

            var timestamp = I.AddMilliseconds((double)(seconds * hlU.vF(3)));

            timestamp = timestamp.AddTicks(nanos / 100);

            return timestamp;
        }

        DateTime FromEpochAndFraction(int index, hST reader) {
            long epoch = reader.rh(index, "epoch");
            var fraction = (int)reader.ro(index, "fraction");

            var timestamp = I.AddMilliseconds((double)(epoch * hlU.vF(3)));

            // fraction / 100 turns nanoseconds into 100-ns ticks.
            timestamp = timestamp.AddTicks(fraction / 100);

            return timestamp;
        }

        /// <summary>
        /// Stored minutes carry a bias of 1440. So 1440 means +00:00 and 1500 gives +01:00, while
        /// 1110 gives -330 minutes, that is -05:30.
        /// </summary>
        static TimeSpan OffsetFromMinutes(int minutes) {
            minutes -= 1440;

            var negative = minutes < 0;
            minutes = Math.Abs(minutes);
            var hours = minutes / 60;
            var rest = minutes % 60;

            var span = new TimeSpan(hours, rest, 0);

            TimeSpan offset;

            if (negative) {
                offset = span.Negate();
            } else {
                offset = span;
            }

            return offset;
        }
    }
}
