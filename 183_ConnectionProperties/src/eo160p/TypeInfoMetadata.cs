/*
 * Fills the TypeInfo table, whose 19 columns DefineColumns declares, with one row for each data
 * type code that BTJ.H can describe. AddType handles either a single code or, for 0, a fixed list
 * of codes. It returns readable messages saying which codes were added.
 */
namespace eo160p
{
    using System.Runtime.CompilerServices;
    using System.Text;

    internal sealed class TypeInfoMetadata : MetadataTable
    {
        /// <summary>
        /// Each call appends rows without checking existing ones, so adding a code twice produces
        /// two rows.
        /// </summary>
        public string AddType(int dataType)
        {
            StringBuilder builder = new StringBuilder();
            // Zero expands to 26 codes, each handled by a recursive call. Their messages are
            // joined with no separator, for example "The type '1' is added.The type '12' is not
            // supported." when the second lookup fails.
            if (dataType == 0)
            {
                builder.Append(this.AddType(1));
                builder.Append(this.AddType(12));
                builder.Append(this.AddType(-1));
                builder.Append(this.AddType(-8));
                builder.Append(this.AddType(-9));
                builder.Append(this.AddType(-10));
                builder.Append(this.AddType(5));
                builder.Append(this.AddType(-6));
                builder.Append(this.AddType(4));
                builder.Append(this.AddType(-5));
                builder.Append(this.AddType(7));
                builder.Append(this.AddType(6));
                builder.Append(this.AddType(3));
                builder.Append(this.AddType(8));
                builder.Append(this.AddType(-7));
                builder.Append(this.AddType(-2));
                builder.Append(this.AddType(-3));
                builder.Append(this.AddType(-4));
                builder.Append(this.AddType(2));
                builder.Append(this.AddType(-11));
                builder.Append(this.AddType(0x5b));
                builder.Append(this.AddType(0x5c));
                builder.Append(this.AddType(0x5d));
                builder.Append(this.AddType(9));
                builder.Append(this.AddType(10));
                builder.Append(this.AddType(11));
            }
            else
            {
                // A code is unsupported when BTJ.H returns null or its g() is null; in that case
                // no row is added.
                BTO<BTS> typeInfo = BTJ.H((BTS) dataType);
                if ((typeInfo != null) && (typeInfo.g() != null))
                {
                    // Nineteen values are added in DefineColumns order, from TYPE_NAME through
                    // INTERVAL_PRECISION, so the order of these calls must match the column order.
                    BvS row = new BvS();
                    row.Add(typeInfo.g().P);
                    row.Add(typeInfo.g().V);
                    row.Add(typeInfo.g().O);
                    row.Add(typeInfo.g().S);
                    row.Add(typeInfo.g().y);
                    row.Add(typeInfo.g().C);
                    row.Add(typeInfo.g().b);
                    row.Add(typeInfo.g().R);
                    row.Add(typeInfo.g().dfo);
                    // This nullable member and each one below become 0 when they have no value. As
                    // a result, UNSIGNED_ATTRIBUTE, AUTO_UNIQUE_VALUE, MINIMUM_SCALE,
                    // MAXIMUM_SCALE, SQL_DATETIME_SUB, NUM_PREC_RADIX and INTERVAL_PRECISION are
                    // never null in rows added here.
                    if (typeInfo.g().dfp.HasValue)
                    {
                        row.Add(typeInfo.g().dfp.Value);
                    }
                    else
                    {
                        row.Add(0);
                    }
                    row.Add(typeInfo.g().i);
                    if (typeInfo.g().dfq.HasValue)
                    {
                        row.Add(typeInfo.g().dfq.Value);
                    }
                    else
                    {
                        row.Add(0);
                    }
                    row.Add(typeInfo.g().E);
                    if (typeInfo.g().dfr.HasValue)
                    {
                        row.Add(typeInfo.g().dfr.Value);
                    }
                    else
                    {
                        row.Add(0);
                    }
                    if (typeInfo.g().dfs.HasValue)
                    {
                        row.Add(typeInfo.g().dfs.Value);
                    }
                    else
                    {
                        row.Add(0);
                    }
                    row.Add(typeInfo.g().n);
                    if (typeInfo.g().dft.HasValue)
                    {
                        row.Add(typeInfo.g().dft.Value);
                    }
                    else
                    {
                        row.Add(0);
                    }
                    if (typeInfo.g().dfu.HasValue)
                    {
                        row.Add(typeInfo.g().dfu.Value);
                    }
                    else
                    {
                        row.Add(0);
                    }
                    if (typeInfo.g().dfv.HasValue)
                    {
                        row.Add(typeInfo.g().dfv.Value);
                    }
                    else
                    {
                        row.Add(0);
                    }
                    this.AddRow(row);
                    // The message uses the code as passed in, so AddType(4) returns "The type '4'
                    // is added." when the lookup succeeds.
                    builder.Append(string.Format("The type '{0}' is added.", dataType));
                }
                else
                {
                    builder.Append(string.Format("The type '{0}' is not supported.", dataType));
                }
            }
            return builder.ToString();
        }

        [SpecialName]
        public override string GetName()
        {
            // AddColumn also gives this name to every column as its table name.
            return "TypeInfo";
        }

        /// <summary>
        /// Declares the layout that AddType's rows follow. COLUMN_SIZE and NUM_PREC_RADIX are kind
        /// D, the other numeric columns are kind e, and the text columns are kind N.
        /// </summary>
        public override void DefineColumns()
        {
            this.AddColumn(1, "TYPE_NAME", Bqq.N, "TYPE_NAME");
            this.AddColumn(2, "DATA_TYPE", Bqq.e, "DATA_TYPE");
            this.AddColumn(3, "COLUMN_SIZE", Bqq.D, "COLUMN_SIZE");
            this.AddColumn(4, "LITERAL_PREFIX", Bqq.N, "LITERAL_PREFIX");
            this.AddColumn(5, "LITERAL_SUFFIX", Bqq.N, "LITERAL_SUFFIX");
            this.AddColumn(6, "CREATE_PARAMS", Bqq.N, "CREATE_PARAMS");
            this.AddColumn(7, "NULLABLE", Bqq.e, "NULLABLE");
            this.AddColumn(8, "CASE_SENSITIVE", Bqq.e, "CASE_SENSITIVE");
            this.AddColumn(9, "SEARCHABLE", Bqq.e, "SEARCHABLE");
            this.AddColumn(10, "UNSIGNED_ATTRIBUTE", Bqq.e, "UNSIGNED_ATTRIBUTE");
            this.AddColumn(11, "FIXED_PREC_SCALE", Bqq.e, "FIXED_PREC_SCALE");
            this.AddColumn(12, "AUTO_UNIQUE_VALUE", Bqq.e, "AUTO_UNIQUE_VALUE");
            this.AddColumn(13, "LOCAL_TYPE_NAME", Bqq.N, "LOCAL_TYPE_NAME");
            this.AddColumn(14, "MINIMUM_SCALE", Bqq.e, "MINIMUM_SCALE");
            this.AddColumn(15, "MAXIMUM_SCALE", Bqq.e, "MAXIMUM_SCALE");
            this.AddColumn(0x10, "SQL_DATA_TYPE", Bqq.e, "SQL_DATA_TYPE");
            this.AddColumn(0x11, "SQL_DATETIME_SUB", Bqq.e, "SQL_DATETIME_SUB");
            this.AddColumn(0x12, "NUM_PREC_RADIX", Bqq.D, "NUM_PREC_RADIX");
            this.AddColumn(0x13, "INTERVAL_PRECISION", Bqq.e, "INTERVAL_PRECISION");
            this.InitializeRows();
        }
    }
}
