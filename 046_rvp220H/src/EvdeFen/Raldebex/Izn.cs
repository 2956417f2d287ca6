/*
 * Rewrites column references through registered mappings before the normal traversal continues. r
 * adds a yW that gives a matching column mappedName, and F adds a yu that rebuilds a matching
 * column with F() in two name positions; both go into one shared list. For each node, Rf
 * classifies it into an int kind and keeps the mappings whose ef accepts that kind plus the node's
 * table parts and column name. It then passes the node through their si methods in list order
 * before base.Rf. Matching is judged once, on the incoming node, so an earlier rename does not
 * stop a later mapping.
 */
using System;
namespace EvdeFen.Raldebex
{
    internal sealed class Izn : FXP
    {
        private IkV<Iza> registeredMappings;
        public Izn()
        {
            this.registeredMappings = new IkV<Iza>();
        }
        public void r(string catalog, string schema, string table, string column, string mappedName)
        {
            Izn.yW candidateMapping = new Izn.yW(catalog, schema, table, column, mappedName);
            this.registeredMappings.Add(candidateMapping);
        }
        public void F(string catalog, string schema, string table, string column)
        {
            Izn.yu functionMapping = new Izn.yu(catalog, schema, table, column);
            this.registeredMappings.Add(functionMapping);
        }
        /// <summary>
        /// Each accepted mapping's si receives the previous one's output. Example: yW mappings to A
        /// and then to B, both matching the incoming column, leave the name B, and base.Rf then
        /// runs on that node.
        /// </summary>
        protected override Idj Rf(Idj idj)
        {
            int tableFieldType = this.GetTableFieldType(idj);
            Iza[] mappings = this.GetApplicableMappings(tableFieldType, idj);
            Iza[] array = mappings;
            for (int i = 0; i < array.Length; i++)
            {
                Iza basicMapping = array[i];
                idj = basicMapping.si(idj);
            }
            Idj result = base.Rf(idj);
            return result;
        }
        private Iza[] GetApplicableMappings(int tableFieldType, Idj idj)
        {
            IkV<Iza> list = new IkV<Iza>();
            int cc = this.registeredMappings.fK();
            // With no sV(), or when eae.fG returns null, ef receives nulls for catalog, schema and
            // table; otherwise it gets q(), u() and C() of the resolved table.
            IRe table = eae.fG((idj.sV() == null) ? null : idj.sV().C());
            for (int i = 0; i < cc; i++)
            {
                Iza mapping = this.registeredMappings.fh(i);
                // v is true when ef rejects the mapping; idj.F() is passed as the column in both
                // cases.
                bool v = (table == null && !mapping.ef(tableFieldType, null, null, null, idj.F())) || (table != null && !mapping.ef(tableFieldType, table.q(), table.u(), table.C(), idj.F()));
                if (!v)
                {
                    list.Add(mapping);
                }
            }
            Iza[] result = list.I(typeof(Iza));
            return result;
        }
        /// <summary>
        /// Membership in eae.sc() wins and yields 1; otherwise ead is tested against 3, 6, 5 and 4
        /// in that order and the matching number is returned, else 0.
        /// </summary>
        private int GetTableFieldType(Idj idj)
        {
            int result = 0;
            bool v = eae.sc().IndexOf(idj) > -1;
            if (v)
            {
                result = 1;
                return result;
            }
            v = this.ead == (Imd)3;
            if (v)
            {
                result = 3;
                return result;
            }
            v = this.ead == (Imd)6;
            if (v)
            {
                result = 6;
                return result;
            }
            v = this.ead == (Imd)5;
            if (v)
            {
                result = 5;
                return result;
            }
            v = this.ead == (Imd)4;
            if (v)
            {
                result = 4;
                return result;
            }
            return result;
        }
        internal sealed class yu : Iza
        {
            private string catalog;
            private string schema;
            private string table;
            private string column;
            public yu(string catalog, string schema, string table, string column)
            {
                this.catalog = catalog;
                this.schema = schema;
                this.table = table;
                this.column = column;
            }
            protected internal override Idj si(Idj idj)
            {
                // Only an IGI that is not an IQb and has sf() false is rebuilt, with F() twice and
                // sJ() kept; everything else passes through.
                bool v = !(idj is IGI) || idj is IQb || idj.sf();
                if (!v)
                {
                    idj = new IGI(idj.sV(), idj.F(), idj.F(), idj.sJ());
                }
                Idj result = idj;
                return result;
            }
            /// <summary>
            /// Accepts kind 1 only. A null catalog, schema, table or column filter acts as a
            /// wildcard, and a set one must pass FtU.Pg against the argument. Example: yu(null,
            /// null, "T", null) at kind 1 accepts any column whose table passes FtU.Pg against T,
            /// and at kind 3 it accepts nothing.
            /// </summary>
            protected internal override bool ef(int tableFieldType, string catalog, string schema, string table, string column)
            {
                bool flag;
                bool result;
                if (tableFieldType == 1 && (this.catalog == null || FtU.Pg(catalog, this.catalog)) && (this.schema == null || FtU.Pg(schema, this.schema)) && (this.table == null || FtU.Pg(table, this.table)))
                {
                    flag = this.column != null && !FtU.Pg(column, this.column);
                }
                else
                {
                    flag = true;
                }
                bool v = flag;
                if (v)
                {
                    result = false;
                }
                else
                {
                    result = true;
                }
                return result;
            }
        }
        internal sealed class yW : Iza
        {
            private string catalog;
            private string schema;
            private string table;
            private string column;
            private string mappedName;
            public yW(string catalog, string schema, string table, string column, string mappedName)
            {
                this.catalog = catalog;
                this.schema = schema;
                this.table = table;
                this.column = column;
                this.mappedName = mappedName;
            }
            /// <summary>
            /// The kind is ignored. Catalog, schema and table are wildcards when null, but the
            /// column is compared even when this.column is null.
            /// </summary>
            protected internal override bool ef(int tableFieldType, string catalog, string schema, string table, string column)
            {
                bool v = (this.catalog != null && !FtU.Pg(catalog, this.catalog)) || (this.schema != null && !FtU.Pg(schema, this.schema)) || (this.table != null && !FtU.Pg(table, this.table)) || !FtU.Pg(column, this.column);
                bool result;
                if (v)
                {
                    result = false;
                }
                else
                {
                    result = true;
                }
                return result;
            }
            protected internal override Idj si(Idj idj)
            {
                // For an IGI that is not an IQb the name becomes mappedName; with sf() true E() is
                // carried over, otherwise only sV() and sJ() are.
                bool v = !(idj is IGI) || idj is IQb;
                if (!v)
                {
                    v = idj.sf();
                    if (v)
                    {
                        idj = new IGI(idj.sV(), this.mappedName, idj.E(), idj.sJ());
                    }
                    else
                    {
                        idj = new IGI(idj.sV(), this.mappedName, idj.sJ());
                    }
                }
                Idj result = idj;
                return result;
            }
        }
    }
}
