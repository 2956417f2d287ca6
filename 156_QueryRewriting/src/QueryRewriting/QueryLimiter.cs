/*
 * Caps how many queries run per day, week, ISO week or month. The running total is kept in a text
 * file holding a date line and a count line, guarded by a named file lock. CountQuery only bumps
 * an in-memory counter. Enforce works under the lock: it reads the file and resets it to zero when
 * the stored date falls in an earlier period. It then throws once the stored count reaches the
 * limit; otherwise it adds the pending queries to the file and clears the counter. A null filePath
 * turns both public calls into no-ops.
 */
using System;
using System.Threading;

namespace QueryRewriting
{
    sealed class QueryLimiter : global::QueryRewriting.ConnectionEvents
    {
        private global::LimitPeriod period;

        /// <summary>
        /// Stays null when the limit is zero or InitFilePath rejects the path; both public methods
        /// test it first.
        /// </summary>
        private string filePath;

        private global::FileLock fileLock;

        private int limit = 0;

        /// <summary>
        /// Holds queries counted by this instance since Enforce last wrote them to the file. They
        /// are not part of the limit check until written.
        /// </summary>
        private Counter counter = new Counter(0);

        internal QueryLimiter(string statFilePath, int limit, global::LimitPeriod period)
        {
            this.limit = limit;
            this.period = period;
            // A zero limit leaves fileLock and filePath unset, which disables the limiter. A
            // negative limit still sets both, so counts are persisted, but Enforce never throws
            // because it requires limit > 0.
            bool flag = this.limit != 0;
            if (flag)
            {
                // The lock name comes from the path's hash code, so statFilePath must be non-null
                // whenever the limit is nonzero.
                this.fileLock = new global::FileLock(1, statFilePath.GetHashCode().ToString());
                this.InitFilePath(statFilePath);
            }
        }

        public void CountQuery()
        {
            bool flag = this.filePath == null;
            if (!flag)
            {
                // Only the in-memory count moves here; the file changes only inside Enforce.
                this.counter.Increment();
            }
        }

        public void Enforce()
        {
            bool flag = this.filePath == null;
            if (!flag)
            {
                // Paired with the call in the finally block, which runs on every exit, including
                // the limit-exceeded throw.
                this.fileLock.I();
                global::QueryRewriting.LimitState state;
                int total;
                try
                {
                    state = this.ReadState();
                    // May itself rewrite the file with a zero count when a new period has started,
                    // in which case it returns 0.
                    int current = this.GetCurrentCount(state);
                    // Compares only the count stored in the file; queries still pending in counter
                    // are not included yet. With a limit of 100, a stored count of 100 throws and
                    // 99 passes.
                    flag = this.limit > 0 && current >= this.limit;
                    if (flag)
                    {
                        // Week and IsoWeek both produce "week" in the message.
                        string text = this.period == global::LimitPeriod.Day ? "day" : ((this.period == global::LimitPeriod.Month) ? "month" : "week");
                        // Throwing skips the write below, so pending queries stay in counter for a
                        // later call.
                        throw global::QueryRewriting.ExceptionConverter.WrapRecord(new global::EvdeFen.Sql.ErrorRecord(global::QueryRewriting.ErrorCode.LimitExceeded, 262148, global::QueryRewriting.StringUtil2.gB("Query limit exceeded. Current: {0}, Limit: {1}/{2}", new string[]
                        {
                            string.Concat(current),
                            string.Concat(this.limit),
                            text
                        })));
                    }

                    // The file is rewritten when queries are pending or when the state had no
                    // date. Only a dated state with nothing pending is left alone.
                    flag = this.counter.GetValue() <= 0 && state.Date != null;
                    if (!flag)
                    {
                        // Example: a stored count of 40 plus 3 pending queries writes 43, keeping
                        // the stored date.
                        total = state.Count + this.counter.GetValue();
                        this.WriteState(total, state.Date);
                        // Cleared only after WriteState returns; a failed write throws first, so
                        // the pending count survives for a retry.
                        this.counter.SetValue(0);
                    }
                }
                finally
                {
                    this.fileLock.b();
                }
            }
        }

        private void InitFilePath(string statFilePath)
        {
            // When CZ holds for the raw path, filePath stays null. NE's result is checked the same
            // way before it is kept.
            bool flag = global::QueryRewriting.StringUtil2.CZ(statFilePath);
            if (!flag)
            {
                string text = global::QueryRewriting.StringUtil2.NE(statFilePath);
                flag = global::QueryRewriting.StringUtil2.CZ(text);
                if (flag)
                {
                    this.filePath = null;
                }
                else
                {
                    this.filePath = text;
                }
            }
        }

        private int GetCurrentCount(global::QueryRewriting.LimitState state)
        {
            // An undated state cannot be placed in a period, so its count is used unchanged.
            bool flag = state.Date == null;
            int count;
            if (flag)
            {
                count = state.Count;
            }
            else
            {
                try
                {
                    global::QueryRewriting.FallbackDateParser lastDate = this.ParseDate(state.Date);
                    global::QueryRewriting.FallbackDateParser today = global::QueryRewriting.FallbackDateParser.b();
                    bool changed = false;
                    // A date that fails to parse counts as a new period, so an unreadable date
                    // resets the count.
                    flag = lastDate == null;
                    if (flag)
                    {
                        changed = true;
                    }
                    else
                    {
                        switch (this.period)
                        {
                            case global::LimitPeriod.Day:
                                // Day resets when any of J, k or p differs between the stored date
                                // and today.
                                flag = (lastDate.J() != today.J() || lastDate.k() != today.k() || lastDate.p() != today.p());
                                if (flag)
                                {
                                    changed = true;
                                }
                                break;
                            case global::LimitPeriod.Week:
                                {
                                    // Both dates are moved back to their Sunday, so any two days
                                    // of the same Sunday-to-Saturday week compare equal.
                                    global::QueryRewriting.FallbackDateParser lastWeek = this.GetWeekStartSunday(lastDate);
                                    global::QueryRewriting.FallbackDateParser currentWeek = this.GetWeekStartSunday(today);
                                    flag = (lastWeek.J() != currentWeek.J() || lastWeek.k() != currentWeek.k() || lastWeek.p() != currentWeek.p());
                                    if (flag)
                                    {
                                        changed = true;
                                    }
                                    break;
                                }

                            case global::LimitPeriod.IsoWeek:
                                {
                                    // Same test, but with Monday as the first day of the week.
                                    global::QueryRewriting.FallbackDateParser lastIsoWeek = this.GetWeekStartMonday(lastDate);
                                    global::QueryRewriting.FallbackDateParser currentIsoWeek = this.GetWeekStartMonday(today);
                                    flag = (lastIsoWeek.J() != currentIsoWeek.J() || lastIsoWeek.k() != currentIsoWeek.k() || lastIsoWeek.p() != currentIsoWeek.p());
                                    if (flag)
                                    {
                                        changed = true;
                                    }
                                    break;
                                }

                            case global::LimitPeriod.Month:
                                // Month compares only J and k, so a difference in p alone keeps
                                // the count.
                                flag = (lastDate.J() != today.J() || lastDate.k() != today.k());
                                if (flag)
                                {
                                    changed = true;
                                }
                                break;
                        }
                    }

                    flag = !changed;
                    if (!flag)
                    {
                        // Writing zero with today's date marks the start of the new period for
                        // later reads. This runs inside Enforce's lock.
                        this.WriteState(0, this.FormatDate(today));
                        count = 0;
                    }
                    else
                    {
                        count = state.Count;
                    }
                }
                catch (global::EvdeFen.Sql.DriverException)
                {
                    throw;
                }
            }

            return count;
        }

        private void WriteState(int count, string date)
        {
            string text = date;
            // When CZ holds for the date, today's date in yyyy-MM-dd form is written instead.
            bool flag = global::QueryRewriting.StringUtil2.CZ(date);
            if (flag)
            {
                text = this.FormatDate(global::QueryRewriting.FallbackDateParser.b());
            }

            try
            {
                // The date goes on the first line and the count on the second, the layout
                // ReadState parses.
                global::QueryRewriting.StringUtil2.Y(text + "\n" + count.ToString(), this.filePath, false, "UTF-8");
            }
            catch (global::QueryRewriting.LogException ex)
            {
                // A LogException from the write becomes a WriteFailed error whose message includes
                // xq's result for it.
                throw global::QueryRewriting.ExceptionConverter.WrapRecord(new global::EvdeFen.Sql.ErrorRecord(global::QueryRewriting.ErrorCode.WriteFailed, global::QueryRewriting.StringUtil2.gs("Writing limit file is failed. Message: {0}", new object[]
                {
                    global::QueryRewriting.StringUtil2.xq(ex)
                })));
            }
        }

        private global::QueryRewriting.FallbackDateParser GetWeekStartMonday(global::QueryRewriting.FallbackDateParser date)
        {
            System.DateTime dateTime = date.t();
            // Computes days back to Monday. DayOfWeek counts Sunday as 0, so Wednesday (3) gives 2
            // and Sunday (0) gives 6, landing on the previous Monday.
            int offset = ((int)dateTime.DayOfWeek - 1 + 7) % 7;
            global::QueryRewriting.FallbackDateParser weekStart = global::QueryRewriting.FallbackDateParser.X(dateTime.AddDays((double)(-(double)offset)));
            return weekStart;
        }

        public global::QueryRewriting.FallbackDateParser GetWeekStartSunday(global::QueryRewriting.FallbackDateParser date)
        {
            System.DateTime dateTime = date.t();
            // DayOfWeek is already 0 for Sunday, so the offset is the day number itself: Wednesday
            // (3) goes back 3 days.
            int offset = ((int)dateTime.DayOfWeek + 7) % 7;
            global::QueryRewriting.FallbackDateParser weekStart = global::QueryRewriting.FallbackDateParser.X(dateTime.AddDays((double)(-(double)offset)));
            return weekStart;
        }

        private global::QueryRewriting.LimitState ReadState()
        {
            // When D reports false for the path, the state starts empty: count 0 and no date.
            bool flag = !global::QueryRewriting.StringUtil2.D(this.filePath);
            global::QueryRewriting.LimitState result;
            if (flag)
            {
                result = new global::QueryRewriting.LimitState(0, null);
            }
            else
            {
                try
                {
                    string text = global::QueryRewriting.StringUtil2.D(this.filePath, "UTF-8");
                    // Lines are split on "\n" and then trimmed below, so a trailing "\r" from CRLF
                    // line endings does not spoil the date or the count.
                    string[] lines = (text == null) ? new string[0] : global::QueryRewriting.StringHelper.U(text, "\n");
                    string date = null;
                    int count = 0;
                    flag = (lines != null);
                    if (flag)
                    {
                        flag = (lines.Length > 0 && !global::QueryRewriting.StringUtil2.CZ(lines[0].Trim()));
                        if (flag)
                        {
                            date = lines[0].Trim();
                        }

                        flag = (lines.Length > 1 && !global::QueryRewriting.StringUtil2.CZ(lines[1].Trim()));
                        if (flag)
                        {
                            // A non-numeric count makes int.Parse throw, which the catch below
                            // turns into an empty state.
                            count = int.Parse(lines[1].Trim());
                        }
                    }

                    result = new global::QueryRewriting.LimitState(count, date);
                }
                catch (global::System.Exception)
                {
                    result = new global::QueryRewriting.LimitState(0, null);
                }
            }

            return result;
        }

        private string FormatDate(global::QueryRewriting.FallbackDateParser date)
        {
            // Uses the same pattern as ParseDate, so a written date parses back.
            return date.t("yyyy-MM-dd");
        }

        public global::QueryRewriting.FallbackDateParser ParseDate(string text)
        {
            global::QueryRewriting.FallbackDateParser result;
            try
            {
                // A LogException while parsing yields null, which GetCurrentCount treats as a new
                // period.
                result = global::QueryRewriting.FallbackDateParser.A(text, "yyyy-MM-dd");
            }
            catch (global::QueryRewriting.LogException)
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Increment and SetValue use Interlocked, so concurrent calls are atomic; GetValue is a
        /// plain read.
        /// </summary>
        sealed class Counter
        {
            public Counter(int value)
            {
                this.value = value;
            }

            public Counter() : this(0)
            {
            }

            public int GetValue()
            {
                return this.value;
            }

            public int Increment()
            {
                // Interlocked.Increment returns the new value, so subtracting 1 yields the value
                // before this call.
                return Interlocked.Increment(ref this.value) - 1;
            }

            public void SetValue(int value)
            {
                Interlocked.Exchange(ref this.value, value);
            }

            private int value;
        }
    }
}
