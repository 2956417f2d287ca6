/*
 * Plain data holders describing pivot tables, sheets and database listing options. SheetX also
 * serves as an IComparer that orders sheets by name, ignoring case.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace  dto230v {
    internal class PivotTable {
        public string Name = "";
        public string CacheSource = "";
        public string DbConnection = "";
        } //-Pivot

    internal class SheetX : IComparer {
        /// <summary>
        /// Both arguments are cast to SheetX, so any other type throws InvalidCastException. Names
        /// that differ only in case compare equal: "Data" and "DATA" give 0.
        /// </summary>
        public int Compare(object a, object d) {
            int result = String.Compare(((SheetX)a).Name,
                                    ((SheetX)d).Name,
                                    StringComparison.OrdinalIgnoreCase);
            return result;
        }

        public string Name = "";
        public string Cursor = "";
        public LiL CN = null;
        /// <summary>
        /// New sheets start out hidden until Hidden is set to false.
        /// </summary>
        public bool Hidden = true;
        public bool Totals = false;
        public bool CopyUpDown = false;
        public bool Alpha = false;
        public int PFBegin = -1;
        public int PFEnd = -1;
        public string Info = "";
        public LdA<LiE> Columns = null;
        public dbr<string, string> Properties = new dbr<string, string>();
        public LiF Data = null;
        } //-SheetX


    internal class Database {
        public string Schema = null;
        public bool Catalogs = false;
        public bool Schemas = false;
        public bool Tables = false;
        public bool Views = false;
        public bool StoredProcedures = false;
        } //-Database
    }
