/*
 * Describes one row change for the writers: its type, column names, new values, the original input
 * values, the target key values, and flags for null rows and skipped leading columns. Instances
 * are made only through the nested builder fn. Its X fills in defaults and checks that every
 * non-null row has values unless it is a delete. g() says whether the row is targeted: inserts
 * always are, and other types only when the original value at keyIndex is among the target keys.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using MelmeTro;

namespace dwo230R
{
    internal partial class QKy
    {
        private QKy.fI type;

        /// <summary>
        /// X never leaves this null; without names it is an empty list.
        /// </summary>
        private BmU<string> columns;

        /// <summary>
        /// Null when the builder had no values, which X allows only for null rows and deletes.
        /// </summary>
        private BmU<string> values;

        /// <summary>
        /// The row as read from the input; g() takes the key from it.
        /// </summary>
        private BmU<string> originalValues;

        /// <summary>
        /// Used as a set: the keys are target key values and every value is null.
        /// </summary>
        private Nmy<string, object> targetKeys;

        private int keyIndex;

        private bool nullRow;

        /// <summary>
        /// Number of leading columns QKT leaves out of headers and rows.
        /// </summary>
        private int skipColumns;

        private QKy()
        {
            this.targetKeys = new Nmy<string, object>();
        }

        public bool g()
        {
            bool result;
            bool flag = this.type == QKy.fI.I;
            if (flag)
            {
                result = true;
            }
            else
            {
                bool flag2 = this.targetKeys == null;
                if (flag2)
                {
                    result = false;
                }
                else
                {
                    // A missing original row or a keyIndex past its end throws: keyIndex 2 with
                    // two original values fails here.
                    flag2 = (this.originalValues != null && this.keyIndex < this.originalValues.hK());
                    if (!flag2)
                    {
                        throw new RSBException("300", "Set of values do not contain a value for the key column.");
                    }
                    result = this.targetKeys.ContainsKey(this.originalValues.iu(this.keyIndex));
                }
            }
            return result;
        }

        public bool L()
        {
            bool isNullRow = this.nullRow;
            return isNullRow;
        }

        public QKy.fI X()
        {
            QKy.fI t = this.type;
            return t;
        }

        public BmU<string> R()
        {
            BmU<string> a = this.columns;
            return a;
        }

        public BmU<string> I()
        {
            BmU<string> v = this.values;
            return v;
        }

        public BmU<string> W()
        {
            BmU<string> o = this.originalValues;
            return o;
        }

        public int F()
        {
            int n = this.skipColumns;
            return n;
        }

        public sealed class fn
        {
            private QKy mutation;
            private BmU<string> columnNames;
            private BmU<string> newValues;
            private BmU<string> originalValues;

            private fn()
            {
                this.mutation = new QKy();
                this.columnNames = new BmU<string>();
                this.newValues = new BmU<string>();
                this.originalValues = new BmU<string>();
            }

            public static QKy.fn C()
            {
                QKy.fn result = new QKy.fn();
                return result;
            }

            public QKy.fn b(QKy.fI t)
            {
                this.mutation.type = t;
                QKy.fn result = this;
                return result;
            }

            public QKy.fn Q(string colName, string value)
            {
                // Names and values grow in step, one pair per call.
                this.columnNames.Add(colName);
                this.newValues.Add(value);
                QKy.fn result = this;
                return result;
            }

            public QKy.fn H(bool nullRow)
            {
                this.mutation.nullRow = nullRow;
                QKy.fn result = this;
                return result;
            }

            public QKy.fn g(BmU<string> keys)
            {
                QKy.fn result;
                bool flag = keys != null;
                if (flag)
                {
                    // Null keys leave the list empty, so X then leaves the mutation's
                    // originalValues null.
                    this.originalValues.R((ICollection<string>)keys);
                }
                result = this;
                return result;
            }

            /// <summary>
            /// Replaces the whole column list and returns nothing, so it cannot be chained.
            /// </summary>
            public void W(BmU<string> keys)
            {
                this.columnNames = keys;
            }

            public void v(BmU<string> values)
            {
                this.newValues = values;
            }

            public QKy.fn o(int key)
            {
                this.mutation.skipColumns = key;
                QKy.fn result = this;
                return result;
            }

            public QKy.fn Q(BmU<string> keys)
            {
                jNh<string> enumerator = keys.M();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        string current = enumerator.Current;
                        // Only the presence of the key matters to g().
                        this.mutation.targetKeys.rB(current, null);
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
                QKy.fn result = this;
                return result;
            }

            public QKy.fn F(int key)
            {
                this.mutation.keyIndex = key;
                QKy.fn result = this;
                return result;
            }

            public QKy X()
            {
                // An empty column list does not overwrite columns; it falls back to a new empty
                // list below.
                bool flag = this.columnNames != null && this.columnNames.hK() > 0;
                if (flag)
                {
                    this.mutation.columns = this.columnNames;
                }
                flag = (this.mutation.columns == null);
                if (flag)
                {
                    this.mutation.columns = new BmU<string>();
                }
                flag = (this.newValues != null && this.newValues.hK() > 0);
                if (flag)
                {
                    // A new list sized to newValues is filled through R; an empty newValues leaves
                    // values null.
                    this.mutation.values = new BmU<string>(this.newValues.hK());
                    this.mutation.values.R((ICollection<string>)this.newValues);
                }
                flag = (this.originalValues != null && this.originalValues.hK() > 0);
                if (flag)
                {
                    this.mutation.originalValues = this.originalValues;
                }
                flag = !this.mutation.L();
                if (flag)
                {
                    // Non-null rows need values unless they are deletes: an insert or update built
                    // without values throws here.
                    flag = (this.mutation.values != null || this.mutation.type == QKy.fI.D);
                    if (!flag)
                    {
                        throw new RSBException("WriteMutation", "You need to pass a set of values for insert and update mutation types.");
                    }
                }
                // Each call returns the same mutation instance.
                QKy result = this.mutation;
                return result;
            }
        }
    }
}
