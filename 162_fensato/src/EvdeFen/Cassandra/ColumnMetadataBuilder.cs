/*
 * Defines builders that turn an array of ResultColumn into eDD column descriptions. Each
 * description is created as an ejL holding an ordinal, the fixed "EvdeFen" prefix, the catalog,
 * names, a provider type, sizes, and a kDc whose SystemDataType entry holds a type name.
 * Subclasses share the catalog, the HHI settings and the vz size source given to the base
 * constructor. TableColumnMetadataBuilder and SchemaColumnMetadataBuilder map each column's own
 * data type through HLR, while StringColumnMetadataBuilder gives every column provider type 16 and
 * the type name "string".
 */
namespace EvdeFen.Cassandra
{
    internal abstract class ColumnMetadataBuilder
    {
        protected internal readonly string catalog;

        protected internal readonly HHI config;

        protected internal readonly vz sizes;

        protected internal readonly string prefix = "EvdeFen";

        protected internal ColumnMetadataBuilder(string catalog, HHI config, vz sizes)
        {
            this.catalog = catalog;
            this.config = config;
            this.sizes = sizes;
        }

        /// <summary>
        /// Results follow the order of columns, and the ordinal passed to each ejL is its index
        /// there, starting at 0.
        /// </summary>
        public abstract eDD[] Build(ResultColumn[] columns);
    }

    internal sealed class TableColumnMetadataBuilder : ColumnMetadataBuilder
    {
        public TableColumnMetadataBuilder(string name, string catalog, HHI config, vz sizes)
            : base(catalog, config, sizes)
        {
        }

        public override eDD[] Build(ResultColumn[] columns)
        {
            int length = columns.Length;
            // The array is created as ejL[], so only ejL instances can be stored in it; storing
            // any other eDD type would throw ArrayTypeMismatchException.
            eDD[] results = new ejL[length];

            for (int i = 0; i < length; i++)
            {
                ResultColumn column = columns[i];

                string prefix = this.prefix;
                string catalog = this.catalog;
                string name = column.GetName();
                string schemaName = column.GetSchema();
                int type = column.GetDataType();

                // HLR.L gives the name stored under SystemDataType and HLR.y the provider type.
                // When the column's type is 14 and config.czd is set, the provider type becomes 16
                // instead.
                string typeName = HLR.L(type);
                int providerSpecificType = HLR.y(type);

                if (type == 14 && config.czd)
                {
                    providerSpecificType = 16;
                }

                // Only provider type 16 passes config.cyx as a length to sizes.D; all others pass
                // -1. For provider type 7 the looked-up sizes are replaced: display and octet
                // length both become config.O, and scale becomes config.cyy.
                enP size = this.sizes.D(providerSpecificType, providerSpecificType == 16 ? config.cyx : -1, -1, -1);

                int octetLength = size.bqu;
                int displayLength = size.i;
                int scale = size.q;

                if (providerSpecificType == 7)
                {
                    displayLength = config.O;
                    octetLength = config.O;
                    scale = config.cyy;
                }

                bool nullable = true;
                kDc collection = new kDc();
                collection.f("SystemDataType", typeName);

                // The schema name fills both schema arguments and the column name both name
                // arguments, and every column is marked nullable.
                results[i] = new ejL(i, prefix, catalog, schemaName, schemaName, name, name, providerSpecificType, 0, octetLength, displayLength, scale, false, false, false, nullable, false, false, false, null, null, eje.O(null, collection));
            }
            return results;
        }
    }

    internal sealed class StringColumnMetadataBuilder : ColumnMetadataBuilder
    {
        public StringColumnMetadataBuilder(string name, string catalog, HHI config, vz sizes)
            : base(catalog, config, sizes)
        {
        }

        public override eDD[] Build(ResultColumn[] columns)
        {
            eLF<eDD> results = new eLF<eDD>();
            int ordinal = -1;
            // Every column shares one provider type, so the size is looked up once before the
            // loop, and display length and scale are 0 for all columns.
            enP size = this.sizes.D(16, config.cyx, -1, -1);
            int octetLength = size.bqu;

            foreach (ResultColumn column in columns)
            {
                kDc collection = new kDc();
                collection.f("SystemDataType", "string");

                // The ordinal starts at -1 and is pre-incremented, so the first column gets 0;
                // both schema arguments are null here.
                eDD metadata = new ejL(++ordinal, this.prefix, this.catalog, null, null, column.GetName(), column.GetName(), 16, 0, octetLength, 0, 0, false, false, false, true, false, false, false, null, null, eje.O(null, collection));
                results.Add(metadata);
            }
            return results.y(typeof(eDD));
        }
    }

    internal sealed class SchemaColumnMetadataBuilder : ColumnMetadataBuilder
    {
        public SchemaColumnMetadataBuilder(string name, string catalog, HHI config, vz sizes)
            : base(catalog, config, sizes)
        {
        }

        /// <summary>
        /// Applies the same type and size mapping as TableColumnMetadataBuilder, reading the schema
        /// and name straight from each column.
        /// </summary>
        public override eDD[] Build(ResultColumn[] columns)
        {
            int length = columns.Length;
            eDD[] results = new ejL[length];

            for (int i = 0; i < length; i++)
            {
                ResultColumn column = columns[i];

                string prefix = this.prefix;
                string catalog = this.catalog;
                int type = column.GetDataType();

                string typeName = HLR.L(type);
                int providerSpecificType = HLR.y(type);

                if (type == 14 && config.czd)
                {
                    providerSpecificType = 16;
                }

                enP size = this.sizes.D(providerSpecificType, providerSpecificType == 16 ? config.cyx : -1, -1, -1);

                int octetLength = size.bqu;
                int displayLength = size.i;
                int scale = size.q;

                if (providerSpecificType == 7)
                {
                    displayLength = config.O;
                    octetLength = config.O;
                    scale = config.cyy;
                }

                bool nullable = true;
                kDc collection = new kDc();
                collection.f("SystemDataType", typeName);

                results[i] = new ejL(i, prefix, catalog, column.GetSchema(), column.GetSchema(), column.GetName(), column.GetName(), providerSpecificType, 0, octetLength, displayLength, scale, false, false, false, nullable, false, false, false, null, null, eje.O(null, collection));
            }
            return results;
        }
    }
}
