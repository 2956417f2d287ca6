/*
 * Turns parsed CSV records into writes on a session. Values collect in Values. The first record
 * becomes a column map through WriteHeader. Each later record is written with that map through the
 * session's config source, followed by CloseSession. Column names can be lowercased, reformatted,
 * replaced by Col0, Col1 and so on, or prefixed, and a row counter can be added as an extra
 * column.
 */
namespace Archiving
{
    using Archiving;
    using System;

    internal class CsvRecordWriter : CsvRecordHandler
    {
        private string namePrefix;

        protected internal IConnectionContext Session;

        protected internal ConnectionSettings Columns;

        protected internal CookieCollection Values;

        private bool addRowNumber;

        private bool useGenericNames;

        private int rowCount;

        private NameFormatter nameFormatter;

        protected internal bool LowerCaseNames;

        /// <summary>
        /// EndRecord stores a LogException here and returns normally instead of rethrowing.
        /// </summary>
        public LogException LastError;

        public virtual void AddValue(string val)
        {
            Values.Add(val);
        }

        public virtual void EndRecord()
        {
            // WriteHeader returns true only when it has just taken names from this record, so that
            // record is not written; with generic names the first record is also written as data.
            if (!this.WriteHeader())
            {
                if (this.addRowNumber)
                {
                    // Row numbers start at 1 and follow the record's values, matching the
                    // rows@next column added by WriteHeader.
                    Values.Add("" + (rowCount = rowCount + 1));
                }

                try
                {
                    IConfigSource connection = Session.YB();
                    connection.pT(true);
                    connection.pl(Columns);
                    connection.pS(Values);

                    this.CloseSession(Session);
                }
                catch (LogException exception)
                {
                    LastError = exception;
                }
            }

            Values = new CookieCollection();
        }

        public virtual void CloseSession(IConnectionContext session)
        {
            Session.YE();
        }

        protected internal bool WriteHeader()
        {
            if (Columns == null)
            {
                Columns = new ConnectionSettings();
                int i = 0;

                foreach (object val in Values)
                {
                    String cn = val.ToString();

                    if (this.LowerCaseNames)
                    {
                        cn = cn.ToLower();
                    }

                    if (nameFormatter != null)
                    {
                        cn = nameFormatter.Y(cn);
                    }

                    if (useGenericNames)
                    {
                        // Generic names replace any formatted name but still get the prefix, e.g.
                        // prefix p_ gives p_Col0.
                        cn = "Col" + i;
                    }

                    if (namePrefix != null)
                    {
                        cn = namePrefix + cn;
                    }

                    Columns.V(cn, i++);
                }

                if (this.addRowNumber)
                {
                    Columns.V("rows@next", i);
                }

                return !useGenericNames;
            }

            return false;
        }
    }
}
