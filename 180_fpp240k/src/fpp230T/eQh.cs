/*
 * Adjusts column type names and quoting for the target SQL dialect. Type names are upper-cased and
 * looked up in a static rename table. The renamed type is then checked in a size table that blanks
 * the size for boolean types. Names are quoted with double quotes, with embedded quotes doubled.
 * The extendedMode flag, once set by IM or J, switches If to the other eQo value for the life of
 * the instance.
 */
using System;
namespace fpp230T
{
    internal class eQh : puc
    {
        private static GKL<string, string> typeNames;

        private static GKL<string, string> typeSizes;

        private bool extendedMode = false;

        static eQh()
        {
            eQh.typeNames = new GKL<string, string>();
            eQh.typeSizes = new GKL<string, string>();
            eQh.typeNames.ug("DOUBLE", " DOUBLE PRECISION");
            eQh.typeNames.ug("FLOAT", " REAL");
            eQh.typeNames.ug("DATETIME", " TIMESTAMP");
            // evb.v picks the mapping: BIT becomes BOOLEAN, or else TINYINT becomes BIT.
            if (evb.v)
            {
                eQh.typeNames.ug("BIT", " BOOLEAN");
            }
            else
            {
                eQh.typeNames.ug("TINYINT", " BIT");
            }
            // Empty sizes, so a boolean column gets no size. With evb.v set, "bit" becomes "
            // BOOLEAN", trims to BOOLEAN, and its size is cleared.
            eQh.typeSizes.ug("BOOLEAN", "");
            eQh.typeSizes.ug("BOOL", "");
            return;
        }

        public override string IT(pWe column)
        {
            string typeName;
            string result;
            if (column.Y != null)
            {
                // The lookup ignores case, but the replacement is stored in its own case and then,
                // trimmed of its leading space, used as the key for the size check.
                typeName = column.Y.ToUpper();
                if (eQh.typeNames.ContainsKey(typeName))
                {
                    column.Y = eQh.typeNames.A(typeName);
                    typeName = column.Y.Trim();
                }
                if (eQh.typeSizes.ContainsKey(typeName))
                {
                    column.S = eQh.typeSizes.A(typeName);
                }
            }
            result = base.IT(column);
            return result;
        }

        public override string be(string name, string schema, string catalog)
        {
            string result;
            // Doubles each double quote, so a"b becomes a""b. Names for which yW.LL holds are
            // returned as given.
            result = (yW.LL(name) ? name : name.Replace("\"", "\"\""));
            return result;
        }

        public override string IM(phQ element)
        {
            string result;
            // The flag is never cleared, so one such element affects every later If call.
            if (element.R)
            {
                this.extendedMode = true;
            }
            result = base.IM(element);
            return result;
        }

        public override char Iz()
        {
            char quote;
            quote = '"';
            return quote;
        }

        public override pun If()
        {
            pun result;
            result = (this.extendedMode ? eQo.h : eQo.edo);
            return result;
        }

        public void J()
        {
            this.extendedMode = true;
            return;
        }
    }
}
