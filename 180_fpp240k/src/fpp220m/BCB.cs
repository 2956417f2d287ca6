/*
 * Adjusts column type names and name quoting for one SQL dialect, on top of the Jdz base
 * generator. Fh upper-cases a column's type and rewrites it through the alias table. For types
 * listed as sizeless, it sets N to an empty string before the base builds the text. Fy records
 * whether any column has K set, and that flag later decides which value qJ returns.
 */
using System;

namespace fpp220m
{
    internal class BCB : Jdz
    {
        private static XKu<string, string> typeAliases;
        private static XKu<string, string> typesWithoutSize;
        private bool hasKeyColumn = false;
        public override string Fh(Joa column)
        {
            if (column.bwq != null)
            {
                string typeName = column.bwq.ToUpper();
                if (typeAliases.ContainsKey(typeName))
                {
                    column.bwq = typeAliases.G(typeName);
                    // Alias values start with a space, so Trim is needed before the sizeless
                    // lookup. For example, BIT becomes " BOOLEAN", which is trimmed to BOOLEAN and
                    // then matches typesWithoutSize.
                    typeName = column.bwq.Trim();
                }
                if (typesWithoutSize.ContainsKey(typeName))
                {
                    column.N = typesWithoutSize.G(typeName);
                }
            }
            return base.Fh(column);
        }

        public override string bx(string name, string first, string second)
        {
            // Names for which ve.gF is true are returned unchanged. Any other name has each double
            // quote doubled, so a"b becomes a""b.
            return ve.gF(name) ? name : name.Replace("\"", "\"\"");
        }
        public override string Fy(Juh column)
        {
            if (column.K)
            {
                this.hasKeyColumn = true;
            }
            return base.Fy(column);
        }

        public override char qV()
        {
            return '"';
        }
        public override Joq qJ()
        {
            // Returns Bdn.diy only after Fy has seen a column with K set, or after k was called;
            // otherwise it returns Bdn.a.
            return hasKeyColumn ? Bdn.diy : Bdn.a;
        }
        public void k()
        {
            this.hasKeyColumn = true;
        }

        static BCB()
        {
            typeAliases = new XKu<string, string>();
            typesWithoutSize = new XKu<string, string>();
            typeAliases.qS("DOUBLE", " DOUBLE PRECISION");
            typeAliases.qS("FLOAT", " REAL");
            typeAliases.qS("DATETIME", " TIMESTAMP");
            // When BhC.A is true, BIT maps to BOOLEAN; otherwise TINYINT maps to BIT instead.
            if (BhC.A)
            {
                typeAliases.qS("BIT", " BOOLEAN");
            }
            else
            {
                typeAliases.qS("TINYINT", " BIT");
            }
            typesWithoutSize.qS("BOOLEAN", "");
            typesWithoutSize.qS("BOOL", "");
        }
    }
}
