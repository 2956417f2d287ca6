/*
 * Describes and runs a feed that executes one SQL statement, with optional typed parameters,
 * against an Sqlite file. HD joins the same eight fragments as pKg. mD configures a pKv from the
 * context and pairs the name and value arrays into parameters. It ends with ops.P on the context
 * and g(context), and unlike pKg it writes neither result nor rowseffected.
 */
using System;
using pTS=nortedex.pTS;
using Fn=nortedex.Fn;
using pwE=nortedex.pwE;
namespace nortedex
{
    internal class pKw : pTS, Fn
    {
        public String HD()
        {
            String info;
            String[] parts = new String[8];
            parts[0] = "<rsb:info desc='Executes a query against the database.'><input name=database source='sqlite_datafile' desc='The path to the Sqlite database file.' required='TRUE'/>";
            parts[1] = this.O("sqlite", "", false, false);
            parts[2] = "<input name=query desc='The SQL query string.' required=true/><input name=enforceparameterizedquery desc='Enforce the parameterized verification for the SQL statement.' source='enforce_paramaterized_query_global' /><input name='timeout' desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout. This attribute defaults to 60.' required='false' default='60' /><input name='fromrow' desc='Number of rows to skip from start.' required='false' default='0' /><input name='maxrows' desc='Maximum number of rows to return from the database. Set to -1 to get all results.' required='false' default='-1' /><input name='returnrows' desc='Indicates whether this SQL statement returns rows. For instance, SELECT queries or a stored proecedure can return rows, but an update will not. This attribute defaults to AUTO.' values='AUTO,YES,NO' default='AUTO' /><input name='paramname#' desc='Parameter names in the SQL statement.' required='false' /><input name='paramvalue#' desc='Parameter values in the SQL statement.' required='false' /><input name='bloboutpath' desc='The directory to output BLOB data files.' />";
            parts[3] = this.g("String,Integer,Double,Blob", "String");
            parts[4] = this.i("sqlite", "SqliteOps", "");
            parts[5] = this.P("sqlite", "Output varies based upon the query.");
            parts[6] = this.P("sqliteblob", "The path of blob data file.");
            parts[7] = "</rsb:info>";
            info = String.Concat(parts);
            return info;
        }

        public void mD(pwE context)
        {
            String database = this.k(context);
            pKv ops = this.F() ? (pKv)new pKa(4) : new pKc(4);
            ops.e(this.R(context), database, this.C(context), this.j(context));
            ops.u(this.LR(context));
            ops.M(this.i(context));
            ops.j(this.M(context));
            ops.F(this.LL(context));
            ops.y(this.P(context));
            String[] names = this.LD(context);
            String[] values = this.Lf(context);
            // The arrays are paired by position, and unequal lengths throw pvE before any
            // parameter reaches ops.
            if (names.Length != values.Length)
            {
                throw new pvE("The number of param name and values are not match.");
            }

            // types may hold fewer entries than values; each value past its end is added untyped
            // through ops.y.
            int[] types = this.t(context, 4);
            for (int index = 0; index < values.Length; index++)
            {
                String name = null;
                if (index < names.Length)
                {
                    name = names[index];
                }

                String value = values[index];
                // Example: values {"5", "a"} with types {1}. "5" goes through ops.d with type 1
                // and then ops.i, while "a" is passed to ops.y as the raw string.
                if (index < types.Length)
                {
                    int type = types[index];
                    object converted = ops.d(context, value, type);
                    ops.i(name, converted, type);
                }
                else
                {
                    ops.y(name, (object)value);
                }
            }

            // pKg calls ops.mp and reports a count; this instead passes the context itself to
            // ops.P.
            ops.P(context, this.g(context));
        }

        public pKw()
        {
        }
    }
}
