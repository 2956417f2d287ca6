/*
 * Holds one column's description as separate fields and turns it into a reJ column through K.
 * MapDataType must run first, and K calls it first, because it derives the type name, size and
 * decimal digits that K passes on. The choice depends on the type text in R and on two flags.
 */
using System;

namespace EVDEFEN.ODBC
{
    internal class hpI
    {
        public String dmq;
        public String M;
        public String H;
        public String E;
        public Int32 j;
        public Int32 t;
        public Int32 e;
        public String R;
        public Boolean dmr;
        public String g;
        public Int32 dms;
        private Int32 columnSize;
        private Int32 decimalDigits;
        private String typeName;

        /// <summary>
        /// The index and the two flags pass through to the mapping. The attribute list it returns
        /// is null except for date, time and timestamp types.
        /// </summary>
        public reJ K(Int32 index, Boolean preferInteger, Boolean mapBySize)
        {
            gCg<string> attributes = MapDataType(preferInteger, mapBySize);
            reJ column = new reJ(index, this.M, this.H, this.E, this.E, this.dmq, this.dmq, gTT.R(this.typeName), 0, this.columnSize, this.e, this.decimalDigits, false, false, false, this.dmr, false, false, false, "", null, attributes);
            return column;
        }

        private gCg<string> MapDataType(Boolean preferInteger, Boolean mapBySize)
        {
            gCg<string> attributes = null;
            // For fixed types, an integer type is chosen only when t is 0 and integers are
            // preferred. With mapBySize, e picks the type: 4 or less gives smallint, 7 gives int,
            // 18 gives bigint, and 20 gives decimal. Without mapBySize, the type is bigint. A
            // nonzero t, or no integer preference, gives decimal.
            if (OK.Ao(this.R, "fixed"))
            {
                if (this.t == 0 && preferInteger)
                {
                    if (mapBySize)
                    {
                        if (this.e <= 4)
                        {
                            typeName = "smallint";
                            this.decimalDigits = 0;
                            this.columnSize = 5;
                        }
                        else if (this.e <= 9)
                        {
                            typeName = "int";
                            this.decimalDigits = 0;
                            this.columnSize = 10;
                        }
                        else if (this.e <= 18)
                        {
                            typeName = "bigint";
                            this.t = 0;
                            this.columnSize = 19;
                        }
                        else
                        {
                            typeName = "decimal";
                            this.t = 0;
                            this.columnSize = 38;
                        }
                    }
                    else
                    {
                        typeName = "bigint";
                    }
                }
                else
                {
                    typeName = "decimal";
                }
                // For every fixed column, the decimal digits and size passed on to the column come
                // from t and e.
                this.decimalDigits = this.t;
                this.columnSize = this.e;
            }
            else if (OK.Ao(this.R, "integer"))
            {
                typeName = "integer";
                this.decimalDigits = this.t;
                this.columnSize = this.e;
            }
            else if (OK.Ao(this.R, "real"))
            {
                typeName = "real";
                this.columnSize = 8;
            }
            else if (OK.Ao(this.R, "boolean"))
            {
                typeName = this.R;
            }
            else if (OK.Ao(this.R, "text"))
            {
                // Text columns, like the fallback branch below, take their size from dms.
                typeName = "string";
                this.columnSize = this.dms;
            }
            else if (OK.Ao(this.R, "date") || OK.Ao(this.R, "time"))
            {
                typeName = this.R;
                attributes = new gCg<string>();
                attributes.Add("sf_internaltype");
                attributes.Add(this.R);
            }
            else if (this.R.ToLower().StartsWith("timestamp"))
            {
                typeName = "timestamp";
                attributes = new gCg<string>();
                attributes.Add("sf_internaltype");
                attributes.Add(this.R);
            }
            else if (OK.Ao(this.R, "binary"))
            {
                typeName = "binary";
                this.columnSize = this.j;
            }
            else
            {
                typeName = "string";
                this.columnSize = this.dms;
            }
            return attributes;
        }
    }
}
