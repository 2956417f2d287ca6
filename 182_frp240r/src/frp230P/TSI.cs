/*
 * Holds the shared state of a statement that has command text, an optional owner and index, and a
 * target that answers Cq, Cy, Cn, Cg, CW and Cb. S and V create the statement and portal names
 * lazily, and As drops the statement name on release. Q stores the parameters and then either
 * takes the supplied output values or fills them from the current columns, running Ct first if
 * nothing has executed; fK reads those values by lowercased name. RD turns a text result or an
 * error into pseudo columns when no columns exist yet.
 */
using System;
using EvdeFen.ODBCm.Base;

namespace frp230P {
    internal abstract class TSI : TSx, HS {
        private int index;
        private string commandText;
        private IyT owner;
        private Tpy target;
        private string statementName;
        private string portalName;
        /// <summary>
        /// Set by Ct and Hj before they call the base, so FillOutputValues calls Ct only when
        /// neither has run.
        /// </summary>
        private bool executed;
        /// <summary>
        /// Keyed by lowercased column name and null until Q supplies or fills it; fK treats null as
        /// having no values.
        /// </summary>
        private Idc<string, TSI.aY> outputValues;
        private xdq<IyK> parameters;

        protected internal TSI(string text, TSN options, Tpy target)
            : this(text, (IyT)null, 0, options, target) {
        }

        protected internal TSI(string text, IyT owner, int index, TSN options, Tpy target)
            : base(options) {
          commandText = text;
          this.owner = owner;
          this.index = index;
          this.target = target;
        }

        /// <summary>
        /// Runs only while parameters exist and no map is present, so a second call keeps the first
        /// map. Each column from Hy() is read through DA with its w() and G() and stored under h()
        /// lowercased, which matches how fK looks names up.
        /// </summary>
        private void FillOutputValues() {
            bool fill = parameters != null && outputValues == null;
            if (fill) {
                if (!executed) {
                    Ct();
                }
                outputValues = new Idc<string, TSI.aY>();
                xZo[] columns = this.Hy();
                for (int position = 0; position < columns.Length; position++) {
                    xZo column = columns[position];
                    object value = DA(column.w(), column.G());
                    outputValues.Kq(column.h().ToLower(), new TSI.aY(value, column.G()));
                }
            }
        }

        /// <summary>
        /// The name is fixed on the first call that has prepare true while m().IS() holds, and
        /// every later call returns it whatever prepare is. Until then the result is null. As(true)
        /// clears it so that a fresh name can be built.
        /// </summary>
        protected internal string S(bool prepare) {
      string name;
      bool skip = statementName != null || !prepare || !(m().IS());
            if (!(skip)) {
              statementName = "ST" + m().G();
            }
            name = statementName;
            return name;
          }

        /// <summary>
        /// Doubles embedded double quotes so the result can sit inside a quoted identifier, for
        /// example my"tab becomes my""tab; the caller adds the outer quotes.
        /// </summary>
        protected internal static string p(string identifier) {
      string escaped = identifier.Replace("\"", "\"\"");
            return escaped;
          }

        /// <summary>
        /// Works like S with prefix P, but the name is created only while m().ST() returns 0.
        /// </summary>
        protected internal string V(bool prepare) {
      string name;
      bool skip = this.portalName != null || !prepare || !(m().ST() == 0);
            if (!(skip)) {
              this.portalName = "P" + m().G();
            }
            name = this.portalName;
            return name;
          }

        protected internal void e(string text){
          commandText = text;
        }

        protected internal string G() {
      string text = commandText;
            return text;
          }

        protected internal IyT u() {
      IyT result = owner;
            return result;
          }

        protected internal int Y() {
      int result = this.index;
            return result;
          }

        /// <summary>
        /// A null values argument makes the map be built from the columns, which needs
        /// parameterList to be non-null; otherwise the map stays as it was.
        /// </summary>
        protected internal void Q(xdq<IyK> parameterList, Idc<string, TSI.aY> values) {
          parameters = parameterList;
      bool hasValues = !(values == null);
            if (!(hasValues)) {
              this.FillOutputValues();
            } else {
              outputValues = values;
            }
        }

        protected internal Idc<string, TSI.aY> c() {
        Idc<string, TSI.aY> result = outputValues;
            return result;
          }

        public override bool Cq() {
        bool result = target.vO() == (Tpx)1;
            return result;
          }

        protected internal override bool Ct() {
            // The flag is set first, so it stays true even if the base call throws.
            executed = true;
      bool result = base.Ct();
            return result;
          }

        public override bool Hj() {
            executed = true;
      bool result = base.Hj();
            return result;
          }

        protected internal override bool Cy() {
      bool result = target != null && target.Lb(m().ID().HL());
            return result;
          }

        protected internal override bool Cn() {
      bool result = target != null && target.ss();
            return result;
          }

        protected internal override void Av(long[] values) {
        }

        protected internal override int[] CR() {
      int[] result = null;
            return result;
    }

    /// <summary>
    /// Acts only while Hy() is null, so existing columns are kept. It builds one column of typeName
    /// per value: for three values and Operation the names are Operation, Tip1 and Tip2, all with
    /// zero flags.
    /// </summary>
    private void DefineColumns(string[] values, string typeName, string firstColumnName) {
            bool defined = !(this.Hy() == null);
            if (!(defined)) {
              xZv[] columns = new xZv[values.Length];
              short[] flags = new short[values.Length];
              for (int position = 0; position < values.Length; position++) {
                string columnName = position == 0 ? firstColumnName : "Tip" + position;
                columns[position] = new xZv(position, "", "", typeName, typeName, columnName, columnName, 16, 0, 100, 0, 0, false, false, false, false, false, false, false, "", "", null);
              }
              V(TSx.T(columns, true), flags);
            }
        }

        /// <summary>
        /// Needs at least two values. When the last value contains a digit run it is parsed, so
        /// {INSERT, 0, 5} gives 5; a single value returns defaultValue.
        /// </summary>
        private int ParseTrailingNumber(string[] values, int defaultValue) {
            if (values.Length > 1) {
              string last = values[values.Length - 1];
              bool isNumber = System.Text.RegularExpressions.Regex.IsMatch(last, "\\d+");
              if (isNumber) {
                return int.Parse(values[values.Length - 1]);
              }
            }
            return defaultValue;
        }

        /// <summary>
        /// When values are present, the result is -1 if e() holds, and otherwise the Operation
        /// columns plus the trailing number. An error alone gives one Error column and 0. With
        /// neither, an empty column set is made if none exists, and the result is 0. Any exception,
        /// including one from int.Parse, also yields 0.
        /// </summary>
        protected internal override int RD(string[] values, string error) {
      int result;
            try {
              if (values != null) {
                if (this.e()) {
                  result = -1;
                } else {
                  DefineColumns(values, "pseudo", "Operation");
                  result = this.ParseTrailingNumber(values, 0);
                }
              } else if (error != null) {
                string[] errors = new string[1];
                errors[0] = error;
                DefineColumns(errors, "pseudo", "Error");
                result = 0;
              } else {
                bool defined = !(this.Hy() == null);
                if (!(defined)) {
                  V(TSx.T(new xZv[0], true), new short[0]);
                }
                result = 0;
              }
            } catch (Exception) {
              result = 0;
            }
            return result;
        }

        protected internal override int Cj() {
      int result = -1;
            return result;
          }

        /// <summary>
        /// Passes the current name and this statement to m().V, then clears the name so S can build
        /// a new one.
        /// </summary>
        protected internal override void As(bool release) {
            if (release) {
              m().V(statementName, (TSx)this);
              statementName = null;
            }
        }

        public IyK[] PW() {
        IyK[] result = parameters == null ? new IyK[0] : parameters.X();
            return result;
          }

        /// <summary>
        /// ordinal is not consulted. Returns null when NW.CL(name) holds, before any values are
        /// stored, or when the lowercased name has no entry.
        /// </summary>
        public object fK(string name, int ordinal) {
        TSI.aY entry;
        object result;
            bool hasName = !NW.CL(name);
            if (!(hasName)) {
              result = null;
            } else {
              bool hasValues = !(outputValues == null);
              if (!(hasValues)) {
                result = null;
              } else {
                name = name.ToLower();
                entry = null;
                if (outputValues.ContainsKey(name)) {
                  entry = outputValues.l(name);
                }
                result = entry == null ? null : entry.T();
              }
            }
            return result;
    }

    public override bool Pg() {
    bool result = true;
      return result;
    }

    public object Hs(int column) {
        // Column 13 is read through HU(0), and every other column through DA(0, column).
        object result = column == 13 ? this.HU(0) : this.DA(0, column);
        return result;
    }

    protected internal override string Cg() {
        string result = target.sL();
        return result;
      }

    protected internal override string CW() {
        string result = target.si();
        return result;
      }

    protected internal override int Cb() {
        int result = target.sv();
        return result;
      }

        protected internal override TvR Rx(bool first, bool second) {
        TvR result = null;
        return result;
      }

        protected internal override void CM() {
        }

    /// <summary>
    /// Pairs an output value with the type code taken from the column's G(); only the value is
    /// exposed, through T.
    /// </summary>
    protected internal sealed class aY {
            private int type;
            private object value;

            public aY(object value, int type){
                this.type = type;
                this.value = value;
            }

            public object T() {
        object result = value;
                return result;
              }
        }
    }
}
