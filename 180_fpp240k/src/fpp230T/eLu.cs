/*
 * Base for SQL statement results. It holds the SQL text, query flags, statement info and an
 * execution context, and lazily names server-side statements and portals. It turns command
 * completions into pseudo result columns. Output parameter values are read once from the first row
 * into a map keyed by lower-cased name, which pu looks up. Context-backed overrides feed
 * cancellation tracking and settings to eLv, and the batch hooks are stubs.
 */
using System;
using System.Data.Common;
using System.Data.Odbc;
#region Disable warnings
#pragma warning disable 219, 414
#endregion
namespace fpp230T
{
	internal abstract class eLu : eLv, vA
	{
        private int queryFlags;
        private string sql;
        private Goy statementInfo;
        private eho context;
        private string statementName;
        private string portalName;
        /// <summary>
        /// Set by any row fetch, so LoadOutputValues peeks the first row only when nothing has been
        /// read yet.
        /// </summary>
        private bool rowRead;
        private GKL<string, eLu.Ih> outputValues;
        private pKJ<GoD> outputParameters;

        protected internal eLu(string sql, euT connection, eho context) : this(sql, (Goy)null, 0, connection, context)
        {
        }

        protected internal eLu(string sql, Goy statementInfo, int queryFlags, euT connection, eho context) : base(connection)
        {
            this.sql = sql;
            this.statementInfo = statementInfo;
            this.queryFlags = queryFlags;
            this.context = context;
        }

        /// <summary>
        /// Runs only when output parameters are known and values are not yet loaded. It peeks the
        /// first row without removing it, then maps each column's lower-cased name to that column's
        /// value, converted through bS to the column's own type.
        /// </summary>
        private void LoadOutputValues()
        {
            if (this.outputParameters != null && this.outputValues == null)
            {
                if (!this.rowRead)
                {
                    this.az();
                }

                this.outputValues = new GKL<string, eLu.Ih>();
                pzm[] columns = this.Wl();
                for (int i = 0; i < columns.Length; i++)
                {
                    pzm column = columns[i];
                    object value = this.bS(column.L(), column.X());
                    this.outputValues.ug(column.E().ToLower(), new eLu.Ih(value, column.X()));
                }
            }
        }

        /// <summary>
        /// The name is created only when asked to and when the connection's QU() allows it, for
        /// example "ST" followed by N().P(). It is kept until KY(true) hands it back and clears it.
        /// </summary>
        protected internal string O(bool create)
        {
            if (this.statementName == null && create && this.N().QU())
            {
                this.statementName = "ST" + this.N().P();
            }
            return this.statementName;
        }

        /// <summary>
        /// Doubles embedded double quotes, so a"b becomes a""b.
        /// </summary>
        protected internal static string s(string name)
        {
            return name.Replace("\"", "\"\"");
        }

        /// <summary>
        /// Created only when asked to and when the connection's Fv() equals (eLK)0; the name is "P"
        /// followed by N().P().
        /// </summary>
        protected internal string A(bool create)
        {
            if (this.portalName == null && create && this.N().Fv() == (eLK)0)
            {
                this.portalName = "P" + this.N().P();
            }
            return this.portalName;
        }

        protected internal void i(string sql)
        {
            this.sql = sql;
        }

        protected internal string w()
        {
            return this.sql;
        }

        protected internal Goy J()
        {
            return this.statementInfo;
        }

        protected internal int H()
        {
            return this.queryFlags;
        }

        /// <summary>
        /// With a null map the values are read from the current result, which needs the parameters
        /// to be stored first; a non-null map is taken as is.
        /// </summary>
        protected internal void J(pKJ<GoD> parameters, GKL<string, eLu.Ih> values)
        {
            this.outputParameters = parameters;
            if (values == null)
            {
                this.LoadOutputValues();
            }
            else
            {
                this.outputValues = values;
            }
        }

        protected internal GKL<string, eLu.Ih> A()
        {
            return this.outputValues;
        }

        /// <summary>
        /// True only when the context reports (ehp)1 from hz().
        /// </summary>
        public override bool af()
        {
            return this.context.hz() == (ehp)1;
        }

        protected internal override bool az()
        {
            this.rowRead = true;
            return base.az();
        }

        public override bool WM()
        {
            this.rowRead = true;
            return base.WM();
        }

        protected internal override bool aK()
        {
            // With no context, cancellation tracking is off, so eLv.B runs the step as untracked.
            return this.context != null && this.context.Kr(this.N().QS().WK());
        }

        protected internal override bool aa()
        {
            // Read by eLv after execution; a true result makes the next row read throw a
            // cancellation exception.
            return this.context != null && this.context.ha();
        }

        protected internal override void Kb(long[] values)
        {
        }

        protected internal override int[] aS()
        {
            return null;
        }

        /// <summary>
        /// Builds string pseudo columns only when no columns exist yet. The first column gets the
        /// given name and the rest are named Tip1, Tip2 and so on, with an all-zero binary mask.
        /// Because they are marked pseudo, V() stays false and real columns can later replace them
        /// through eLv.E.
        /// </summary>
        private void SetPseudoColumns(string[] values, string tableName, string firstColumnName)
        {
            if (this.Wl() == null)
            {
                GoG[] columns = new GoG[values.Length];
                short[] mask = new short[values.Length];
                for (int i = 0; i < values.Length; i++)
                {
                    string name = i == 0 ? firstColumnName : "Tip" + i;
                    columns[i] = new GoG(i, "", "", tableName, tableName, name, name, 16, 0, 100, 0, 0, false, false, false, false, false, false, false, "", "", null);
                }
                this.G(eLv.t(columns, true), mask);
            }
        }

        /// <summary>
        /// Uses the last part as the count when there are at least two parts, so {"INSERT","0","5"}
        /// gives 5. A single part gives the default.
        /// </summary>
        private int ParseRowCount(string[] parts, int defaultCount)
        {
            if (parts.Length > 1)
            {
                string last = parts[parts.Length - 1];
                if (System.Text.RegularExpressions.Regex.IsMatch(last, "\\d+"))
                {
                    return int.Parse(parts[parts.Length - 1]);
                }
            }
            return defaultCount;
        }

        /// <summary>
        /// Called from eLv.d when a result completes, and its return value becomes the affected-row
        /// count. Any exception raised here yields 0.
        /// </summary>
        protected internal override int DM(string[] commandTag, string error)
        {
            try
            {
                if (commandTag != null)
                {
                    // A real result set already exists, so the command tag adds no rows and the
                    // count is reported as -1.
                    if (this.V())
                    {
                        return -1;
                    }
                    this.SetPseudoColumns(commandTag, "pseudo", "Operation");
                    return this.ParseRowCount(commandTag, 0);
                }

                if (error != null)
                {
                    string[] values = new string[1];
                    values[0] = error;
                    this.SetPseudoColumns(values, "pseudo", "Error");
                    return 0;
                }

                // Gives a result with no tag and no error an empty pseudo column set, so Wl() is
                // not null afterwards.
                if (this.Wl() == null)
                {
                    this.G(eLv.t(new GoG[0], true), new short[0]);
                }
                return 0;
            }
            catch (System.Exception)
            {
                return 0;
            }
        }

        protected internal override int aC()
        {
            // Becomes the affected-row count when eLv.bw suspends a result.
            return -1;
        }

        /// <summary>
        /// Does nothing unless release is true. On release, the statement name goes back to the
        /// connection and is forgotten, so the next O(true) creates a new one.
        /// </summary>
        protected internal override void KY(bool release)
        {
            if (release)
            {
                this.N().G(this.statementName, this);
                this.statementName = null;
            }
        }

        public GoD[] IT()
        {
            return this.outputParameters == null ? new GoD[0] : this.outputParameters.R();
        }

        /// <summary>
        /// Returns null when yW.LL accepts the name or no values are loaded. Lookup lower-cases the
        /// name to match the stored keys, so it ignores case; the type argument is not used.
        /// </summary>
        public object pu(string name, int type)
        {
            if (yW.LL(name))
            {
                return null;
            }
            if (this.outputValues == null)
            {
                return null;
            }

            name = name.ToLower();
            eLu.Ih item = null;
            if (this.outputValues.ContainsKey(name))
            {
                item = this.outputValues.A(name);
            }
            return item == null ? null : item.m();
        }

        public override bool Iv()
        {
            return true;
        }

        /// <summary>
        /// Type 13 returns the first column in its own type through Wr; any other type converts
        /// that column to the requested type.
        /// </summary>
        public object Wh(int type)
        {
            return type == 13 ? this.Wr(0) : this.bS(0, type);
        }

        protected internal override string ah()
        {
            return this.context.hS();
        }

        protected internal override string ao()
        {
            return this.context.ho();
        }

        protected internal override int aj()
        {
            return this.context.hh();
        }

        /// <summary>
        /// Returning null makes eLv.RunDescribe skip the describe step, so execution always
        /// follows.
        /// </summary>
        protected internal override eAy Dn(bool describeOnly, bool untracked)
        {
            return null;
        }

        protected internal override void ag()
        {
        }

        /// <summary>
        /// Holds one output value together with its type; m returns the value.
        /// </summary>
        protected internal sealed class Ih
        {
            private int type;
            private object value;
            public Ih(object value, int type)
            {
                this.type = type;
                this.value = value;
            }

            public object m()
            {
                return this.value;
            }
        }
	}
}
