/*
 * Carries a growing list of error records, oldest first, for a driver failure, together with an
 * ErrorPolicy chosen from the exception it wraps. Wrap either appends a record to an existing
 * DriverException or creates a new one around another exception, picking the policy from the
 * cause's type. Message, ToString and BuildMessage read the records back starting from the newest.
 * Each constructor adds a record, so the list is never empty. The policy is marked NonSerialized
 * and is not carried through serialization.
 */
using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Runtime.Serialization;
using QueryRewriting;

namespace EvdeFen.Sql {
    /// <summary>
    /// Driver error that keeps a chain of error records and the policy used to handle it.
    /// </summary>
    [Serializable]
    internal class DriverException : CodedException {
        /// <summary>
        /// Oldest record at index 0 and newest at the end; only the constructors and Append add to
        /// it.
        /// </summary>
        private List<ErrorRecord> records = new List<ErrorRecord>();
        /// <summary>
        /// When non-empty, this text replaces the newest record's message in Message.
        /// </summary>
        private string message = null;
        [NonSerialized]
        private ErrorPolicy errorPolicy = null;
        /// <summary>
        /// Starts as true; WithMetadataFatal changes it on the same instance.
        /// </summary>
        private bool metadataFatal = true;
        private bool suppressed = false;

        /// <summary>
        /// Concatenating the record's code with an empty string gives the string code passed to the
        /// base class.
        /// </summary>
        public DriverException(ErrorRecord record) : base(record.GetCode() + "", record.GetMessage()) {
            this.records.Add(record);
        }

        private DriverException(ErrorRecord record, System.Exception cause) : base(record.GetCode() + "", record.GetMessage(), cause) {
            this.records.Add(record);
        }

        /// <summary>
        /// Writes the records, message and metadataFatal flag before the base data; the error
        /// policy field is excluded.
        /// </summary>
        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            if (info == null) {
                throw new ArgumentNullException("info");
            }
            info.AddValue("_records", this.records);
            info.AddValue("_message", this.message);
            info.AddValue("_metadataFatal", this.metadataFatal);
            base.GetObjectData(info, context);
        }

        private string ResolveMessage() {
            string text;
            // Falls back to the newest record's message when the stored message is null or empty
            // according to StringUtil.uu.
            bool isEmpty = StringUtil.uu(this.message);
            if (!isEmpty) {
                text = this.message;
            } else {
                text = this.GetLastRecord().GetMessage();
            }
            return text;
        }

        public override string Message {
            get {
                string text = this.ResolveMessage();
                return text;
            }
        }

        public ErrorPolicy GetErrorPolicy() {
            ErrorPolicy policy = this.errorPolicy;
            return policy;
        }

        /// <summary>
        /// Changes this instance and returns it for chaining, without making a copy.
        /// </summary>
        public DriverException WithErrorPolicy(ErrorPolicy policy) {
            this.errorPolicy = policy;
            DriverException result = this;
            return result;
        }

        public bool IsMetadataFatal() {
            bool value = this.metadataFatal;
            return value;
        }

        public void SetSuppressed(bool value) {
            this.suppressed = value;
        }

        public bool IsSuppressed() {
            bool value = this.suppressed;
            return value;
        }

        public DriverException WithMetadataFatal(bool value) {
            this.metadataFatal = value;
            DriverException result = this;
            return result;
        }

        /// <summary>
        /// Searches the error records from the most recent to the oldest
        /// and returns the first value found for the key.
        /// </summary>
        /// <param name="key">The search key.</param>
        /// <returns>The value found, or null if no record holds the key.</returns>
        public string FindValue(string key) {
            // If records 0 and 2 both hold the key, record 2's value is returned.
            for (int index = this.records.Count - 1; index >= 0; index--) {
                string value = this.records[index].GetProperty(key);
                if (value != null) {
                    return value;
                }
            }
            return null;
        }

        public IEnumerable<ErrorRecord> GetRecords() {
            // Reverses a copy, so callers get newest first while the stored order stays as it is.
            List<ErrorRecord> result = new List<ErrorRecord>(this.records);
            result.Reverse();
            return result;
        }

        public ErrorRecord GetLastRecord() {
            int index = this.records.Count - 1;
            // Reading the end needs no emptiness check because each constructor adds a record.
            ErrorRecord record = this.records[index];
            return record;
        }

        public static DriverException Append(DriverException exception, ErrorRecord record) {
            // Changes the given exception in place; a null argument throws NullReferenceException.
            exception.records.Add(record);
            DriverException result = exception;
            return result;
        }

        public static DriverException Wrap(System.Exception cause, ErrorRecord record) {
            DriverException result;
            // An existing DriverException keeps its policy and gains the record; no new exception
            // is created.
            bool isDriverException = cause is DriverException;
            if (isDriverException) {
                result = DriverException.Append((DriverException)cause, record);
            } else {
                DriverException wrapped = new DriverException(record, cause);
                // Types are tested in this order and the first match sets the policy; a cause that
                // matches none leaves the policy null.
                bool matches = cause is ConnectionException;
                if (matches) {
                    wrapped.WithErrorPolicy(new ErrorPolicy.ConnectionErrorPolicy());
                } else {
                    matches = cause is QueryRewriting.TimeoutException;
                    if (matches) {
                        wrapped.WithErrorPolicy(new ErrorPolicy.TimeoutErrorPolicy());
                    } else {
                        matches = cause is ValidationException;
                        if (matches) {
                            wrapped.WithErrorPolicy(new ErrorPolicy.ValidationErrorPolicy());
                        } else {
                            matches = cause is StatementException;
                            if (matches) {
                                StatementException statementError = (StatementException)cause;
                                // A StatementException gets an ErrorContext filled from its own
                                // values instead of a fixed policy.
                                ErrorPolicy.ErrorContext context = new ErrorPolicy.ErrorContext();
                                context.f = statementError.u();
                                context.r = statementError.r();
                                context.I = statementError.C();
                                wrapped.WithErrorPolicy(context);
                            }
                        }
                    }
                }
                result = wrapped;
            }
            return result;
        }

        public static DriverException WrapWithContext(System.Exception cause, ErrorRecord.ErrorRecordBuilder builder) {
            // Builds the record with BuildWithSource and then follows Wrap.
            DriverException result = DriverException.Wrap(cause, builder.BuildWithSource());
            return result;
        }public void Report(CommandContext context, ErrorCategory category) {
            // Nothing is reported when the context is null or its Kd check for level 1 and this
            // category is false.
            bool shouldReport = context != null && context.Kd(1, category);
            if (!shouldReport) {
                return;
            }
            // Reports the whole chain of records, not just the newest.
            context.VV(1, category, this.BuildMessage(false), new object[0]);
        }

        /// <summary>
        /// Builds the error text, either from the most recent record only
        /// or from all records, newest first.
        /// </summary>
        public string BuildMessage(bool lastOnly) {
            TextBuilder text = new TextBuilder();
            string result;
            if (lastOnly) {
                this.GetLastRecord().WriteTo(text, false);
            } else {
                for (int index = this.records.Count - 1; index >= 0; index--) {
                    // Writes CRLF before every record except the first one written, so three
                    // records give record 2, CRLF, record 1, CRLF, record 0.
                    if (index < this.records.Count - 1) {
                        text.ZT("\r\n");
                    }
                    this.records[index].WriteTo(text, true);
                }
            }
            result = text.ToString();
            return result;
        }

        public override string ToString() {
            // ToString shows only the newest record, while Report includes all of them.
            string text = this.BuildMessage(true);
            return text;
        }

        /// <summary>
        /// Walks a ValueList from its end back toward index 0.
        /// </summary>
        private sealed class RecordEnumerator<T> : IEnumerable<T>, System.Collections.IEnumerable, IEnumerator<T>, IDisposable, System.Collections.IEnumerator {
            private readonly ValueList<T> items;
            private int position;

            public RecordEnumerator(ValueList<T> items) {
                this.items = items;
                // Starts one step past the first item returned; the first MoveNext moves to lK()
                // minus 1.
                this.position = items.lK();
            }

            public IEnumerator<T> GetEnumerator() {
                // Returns a fresh enumerator that starts again from lK(), so each foreach sees
                // every item.
                IEnumerator<T> enumerator = this.CreateEnumerator();
                return enumerator;
            }

            public void Dispose() {
            }

            public void Reset() {
                // Rewinding is not supported; call GetEnumerator again instead.
                throw new NotSupportedException();
            }

            public T Current {
                get {
                    T item = this.items[this.position];
                    return item;
                }
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
                System.Collections.IEnumerator enumerator = this.GetEnumerator();
                return enumerator;
            }

            object System.Collections.IEnumerator.Current {
                get {
                    object item = this.Current;
                    return item;
                }
            }

            public bool MoveNext() {
                bool moved;
                // Stops once position is 0, so index 0 is the last item returned; with lK() equal
                // to 3 the indices are 2, 1, 0.
                bool hasMore = !(this.position == 0);
                if (!hasMore) {
                    moved = false;
                } else {
                    this.position--;
                    moved = true;
                }
                return moved;
            }

            private DriverException.RecordEnumerator<T> CreateEnumerator() {
                DriverException.RecordEnumerator<T> enumerator = new DriverException.RecordEnumerator<T>(this.items);
                return enumerator;
            }
        }
    }
}
