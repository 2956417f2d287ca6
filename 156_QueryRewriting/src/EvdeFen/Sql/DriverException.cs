/*
 * Collects a stack of error records into one exception and turns other exceptions into it. The
 * newest record sits last in the list. Wrap either appends a record to an existing instance or
 * creates a new one around the cause, tagging it with a kind chosen from the cause's type.
 * Message, ToString and Format all read from the record list, so the newest record drives the
 * visible text while Format(false) walks the whole stack newest first. FindProperty searches the
 * same stack from the top down, and serialization carries the records, message and metadata flag
 * but not the kind.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Serialization = System.Runtime.Serialization;
using System.Security.Permissions;
using System.Collections;
using System.Collections.Generic;

using QueryRewriting;
namespace EvdeFen.Sql
{
    [Serializable]
    class DriverException : LogException
    {
        /// <summary>
        /// Records in the order they were added, so the last entry is the newest. Both constructors
        /// add one, so instances built through them always have at least one record.
        /// </summary>
        private List<ErrorRecord> _records = new List<ErrorRecord>();
        /// <summary>
        /// When empty, Message falls back to the newest record's message instead.
        /// </summary>
        private string _message = null;
        /// <summary>
        /// Excluded from serialization and not written by GetObjectData, so a deserialized instance
        /// has no kind. It stays null until SetExceptionKind or Wrap assigns one.
        /// </summary>
        [NonSerialized]
        private ExceptionKind2 _driverExceptionType = null;
        /// <summary>
        /// Defaults to true, and only SetMetadataFatal changes it.
        /// </summary>
        private bool _metadataFatal = true;

        /// <summary>
        /// string.Concat turns the record's code into the string the base constructor takes as its
        /// code.
        /// </summary>
        public DriverException(ErrorRecord record) :
            base(string.Concat(record.GetCode()), record.GetMessage())
        {
            this._records.Add(record);
        }

        /// <summary>
        /// Private, and only Wrap calls it, keeping the cause as the inner exception.
        /// </summary>
        private DriverException(ErrorRecord record, Exception inner) :
            base(string.Concat(record.GetCode()), record.GetMessage(), inner)
        {
            this._records.Add(record);
        }

        [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(Serialization.SerializationInfo info, Serialization.StreamingContext context)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            // Writes the three serialized fields before the base data; the exception kind is left
            // out.
            info.AddValue("_records", _records);
            info.AddValue("_message", _message);
            info.AddValue("_metadataFatal", _metadataFatal);

            base.GetObjectData(info, context);
        }

        private string overrideMessage()
        {
            if (!StringUtil2.IsEmpty(_message))
                return _message;

            // Relies on the list being non-empty, since GetLastRecord indexes it directly.
            return this.GetLastRecord().GetMessage();
        }

        public override string Message
        {
            get
            {
                return overrideMessage();
            }
        }

        public ExceptionKind2 GetExceptionKind()
        {
            return this._driverExceptionType;
        }

        public DriverException SetExceptionKind(ExceptionKind2 driverExceptionType)
        {
            this._driverExceptionType = driverExceptionType;
            return this;
        }

        public bool IsMetadataFatal()
        {
            return this._metadataFatal;
        }

        public DriverException SetMetadataFatal(bool metadataFatal)
        {
            this._metadataFatal = metadataFatal;
            return this;
        }

        public string FindProperty(string uniqueKey)
        {
            // Walks from the newest record to the oldest, so when several records carry the key
            // the most recently added value wins. Returns null if no record has it.
            for (int i = _records.Count - 1; i >= 0; i--)
            {
                string value = _records[i].GetProperty(uniqueKey);
                if (value != null)
                    return value;
            }

            return null;
        }

        public IEnumerable<ErrorRecord> GetRecords()
        {
            // The records are returned as a copy, enumerated newest first.
            List<ErrorRecord> reversed = new List<ErrorRecord>(_records);
            reversed.Reverse();
            return reversed;
        }

        public ErrorRecord GetLastRecord()
        {
            // With no records this is -1 and the indexer throws ArgumentOutOfRangeException.
            int lastIndex = _records.Count - 1;

            ErrorRecord lastRecord = _records[lastIndex];

            return lastRecord;
        }

        /// <summary>
        /// Mutates and returns the same instance, so the caller's reference and the result are one
        /// object.
        /// </summary>
        public static DriverException AddRecord(DriverException target, ErrorRecord record)
        {
            target._records.Add(record);

            return target;
        }

        public static DriverException Wrap(Exception e, ErrorRecord record)
        {
            // An existing DriverException only gains the record. No new exception or inner link is
            // made, and its kind is left as it was.
            if (e is DriverException)
                return AddRecord((DriverException)e, record);

            DriverException newE = new DriverException(record, e);

            // Checked in this order and the first matching type wins. Any other cause type leaves
            // the kind null.
            if (e is ConnectionLostException)
                newE.SetExceptionKind(new ExceptionKind2.ConnectionKind());
            else if (e is RequestTimeoutException)
                newE.SetExceptionKind(new ExceptionKind2.TimeoutKind());
            else if (e is ServerErrorException)
                newE.SetExceptionKind(new ExceptionKind2.ErrorKindBase());
            else if (e is IncompleteResponseException)
            {
                IncompleteResponseException pe = (IncompleteResponseException)e;
                // Copies the primary and secondary codes and the handler from the cause so they
                // stay reachable through GetExceptionKind.
                ExceptionKind2.ErrorInfoKind ape = new ExceptionKind2.ErrorInfoKind();
                ape.SecondaryCode = pe.GetSecondaryCode();
                ape.PrimaryCode = pe.GetPrimaryCode();
                ape.Handler = pe.GetHandler();
                newE.SetExceptionKind(ape);
            }

            return newE;
        }

        public static DriverException Wrap(Exception e, ErrorRecord.ErrorRecordBuilder type)
        {
            // Completes the builder first, then follows the same path as the record overload,
            // including appending to an existing DriverException.
            DriverException driverException = Wrap(e, type.Complete());
            return driverException;
        }

        public void Log(IOutputSink logger, IChainBuilder category)
        {
            // Logs the full record stack only when a logger is present and reports support for the
            // value 1 and this category; otherwise nothing happens.
            if (logger != null && logger.IsSupported(1, category))
            {
                logger.Log(1, category, Format(false), new object[0]);
            }
        }

        public string Format(bool lastRecordOnly)
        {
            TextBuilder stringBuilder = new TextBuilder();

            if (lastRecordOnly)
            {
                // Only the newest record is written, passing false to WriteTo.
                this.GetLastRecord().WriteTo(stringBuilder, false);
            }
            else
            {
                // Newest first, with a CRLF before every record except the first one written. For
                // three records the output is record 2, CRLF, record 1, CRLF, record 0, with no
                // trailing break.
                for (int i = _records.Count - 1; i >= 0; i--)
                {
                    if (i < _records.Count - 1)
                        stringBuilder.Append("\r\n");

                    _records[i].WriteTo(stringBuilder, true);
                }
            }

            return stringBuilder.ToString();
        }

        public override string ToString()
        {
            // Uses only the newest record, unlike Log, which writes every record.
            return this.Format(true);
        }

        private sealed class ReverseEnumerable<TItem> : IEnumerable<TItem>, IEnumerable, IEnumerator<TItem>, IDisposable, IEnumerator
        {
            private readonly ResultList<TItem> _items;
            private int _index;

            public ReverseEnumerable(ResultList<TItem> items)
            {
                _items = items;
                _index = items.GetCount();
            }

            public IEnumerator<TItem> GetEnumerator()
            {
                return CreateEnumerator();
            }

            public void Dispose()
            {
            }

            public void Reset()
            {
                throw new NotSupportedException();
            }

            public TItem Current
            {
                get
                {
                    return _items[_index];
                }
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            object IEnumerator.Current
            {
                get
                {
                    return Current;
                }
            }

            public bool MoveNext()
            {
                if (_index == 0)
                    return false;

                _index--;
                return true;
            }

            private ReverseEnumerable<TItem> CreateEnumerator()
            {
                return new ReverseEnumerable<TItem>(_items);
            }
        }
    }
}
