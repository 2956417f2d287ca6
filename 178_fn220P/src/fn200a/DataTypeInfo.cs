using System;
namespace fn200a
{
    /// <summary>Data type descriptor, as returned by SQLGetTypeInfo.</summary>
    internal sealed class DataTypeInfo
    {
        /// <summary>Constructs object.</summary>
        public DataTypeInfo()
        {
            // Defaults apply to any field an initializer leaves unset: nullable (1),
            // case-insensitive (0), searchable (2), everything else zero or null.
            m = String.Empty;
            U = 0;
            N = 0;
            v = null;
            J = null;
            p = null;
            // Every registered type keeps this nullable value, since no initializer in BmS
            // overrides it.
            G = 1;
            Y = 0;
            // Stays 2 only where an initializer omits it, as the integer, float and bit entries
            // do.
            h = 2;
            i = null;
            n = 0;
            D = 0;
            r = null;
            fuc = null;
            x = null;
            t = 0;
            H = null;
            a = null;
            fud = null;
        }

        /// <summary>Data type name</summary>
        public string m;

        /// <summary>SQL data type.</summary>
        public short U;

        /// <summary>Column size.</summary>
        public int N;

        /// <summary>Starting literal prefix for a given data type.</summary>
        public string v;

        /// <summary>Ending literal suffix for a given data type.</summary>
        public string J;

        /// <summary>Create parameters.</summary>
        public string p;

        /// <summary>Indicates whether data type accepts NULL values.</summary>
        public short G;

        /// <summary>Indicates whether data type is case sensitive.</summary>
        public short Y;

        /// <summary>Indicates how data type can be used in a where clause.</summary>
        public short h;

        /// <summary>Indicates whether data type is unsigned.</summary>
        public short? i;

        /// <summary>Indicates whether data type has fixed precision and scale.</summary>
        public short n;

        /// <summary>Indicates whether data type is auto-incrementing.</summary>
        public short? D;

        /// <summary>Local type name.</summary>
        public string r;

        /// <summary>Minimum scale.</summary>
        public short? fuc;

        /// <summary>Maximum scale.</summary>
        public short? x;

        /// <summary>Verbose SQL data type.</summary>
        public short t;

        /// <summary>Date/time subcode.</summary>
        public short? H;

        /// <summary>Numeric precision radix.</summary>
        public int? a;

        /// <summary>Interval precision.</summary>
        public short? fud;
    }
}
