/*
 * Holds settable descriptive properties of one column, keeping its type and size as strings.
 */
using System;

namespace SelneVio
{
    public class ColumnInfo
    {
        public string ColumnName { get; set; }

        public bool IsKey { get; set; }

        public string Type { get; set; }

        public string Size { get; set; }

        public bool Readonly { get; set; }

        public string Description { get; set; }
    }
}
