/*
 * Column entry with an optional source table, an optional value expression and a flag recording
 * whether an alias was given explicitly. All public constructors feed the private one, which
 * stores table.yU() when a table is given. Name-only forms reuse the name as the alias with
 * hasAlias false, and forms that take an alias set it to true. The entry never evaluates itself:
 * yK is false and yz gives SQc.C(), while Sx, Sj, ST and Sy read the stored value.
 */
using System;
using EvdeFen.Excel.eh2vyj1c_yaf;
using EvdeFen.Excel.rdymg18b_kuo;
using EvdeFen.Excel.ob9ix76k_sEC;
namespace EvdeFen.Excel.eeo160j
{
    internal class Sww : SOY, SGB
    {
        protected readonly SQG o;

        private readonly SOV columnValue;

        private readonly bool hasAlias;

        public Sww(string name) : this((SQG)null, name, name, (SOV)null, hasAlias: false)
        {
        }

        public Sww(string name, string alias) : this((SQG)null, name, alias, (SOV)null, hasAlias: true)
        {
        }

        public Sww(string name, SOV value) : this((SQG)null, name, name, value, hasAlias: false)
        {
        }

        public Sww(SQG tableIn, string name) : this(tableIn, name, name, (SOV)null, hasAlias: false)
        {
        }

        public Sww(SQG tableIn, string column, string alias) : this(tableIn, column, alias, (SOV)null, hasAlias: true)
        {
        }

        /// <summary>
        /// hasAlias is true even when the alias equals the column name.
        /// </summary>
        public Sww(SQG tableIn, string column, string alias, SOV value) : this(tableIn, column, alias, value, hasAlias: true)
        {
        }

        /// <summary>
        /// Reuses the name as the alias, so SW reports false.
        /// </summary>
        public Sww(SQG tableIn, string name, SOV value) : this(tableIn, name, name, value, hasAlias: false)
        {
        }

        private Sww(SQG table, string name, string alias, SOV value, bool hasAlias) : base(name, alias)
        {
            // A null table stays null; SR also returns a fresh yU result of the stored table on
            // every call.
            o = ((table == null) ? null : ((SQG)table.yU()));
            columnValue = value;
            this.hasAlias = hasAlias;
        }

        public override SOV Sx()
        {
            SOV result = columnValue;
            return result;
        }

        public override bool Sj()
        {
            bool result = SQl.X(columnValue);
            return result;
        }

        public override bool ST()
        {
            // A missing value, and any exception while evaluating it, give false; the result is
            // true only when the value's kind is SQR.STRING.
            try
            {
                SOV value = Sx();
                bool result;
                if (value != null)
                {
                    result = (value.yz().w() == SQR.STRING);
                }
                else
                {
                    result = false;
                }
                return result;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        public override object yU()
        {
            // Passes e() as the alias and keeps hasAlias, so a name-only entry stays name-only,
            // then calls yK(this) on the new entry.
            Sww sww = new Sww(o, this.H(), this.e(), columnValue, hasAlias);
            sww.yK(this);
            return sww;
        }

        public override bool Equals(string other)
        {
            // pSY.A compares against H() only when aT.qE is false for the argument; otherwise the
            // answer is false.
            if (!aT.qE(other))
            {
                return pSY.A(other, this.H());
            }

            return false;
        }

        public override bool yK()
        {
            bool result = false;
            return result;
        }

        public override SQc yz()
        {
            SQc result = SQc.C();
            return result;
        }

        public string Sy()
        {
            string result;
            if (Sj())
            {
                // The cast to SQm runs only after Sj(), which is SQl.X's result for the value, is
                // true; otherwise null is returned.
                result = ((SQm)(object)columnValue).g();
            }
            else
            {
                result = null;
            }
            return result;
        }

        public override SQG SR()
        {
            SQG result = (o == null) ? null : ((SQG)o.yU());
            return result;
        }

        public override bool SW()
        {
            bool result = hasAlias;
            return result;
        }
    }
}
