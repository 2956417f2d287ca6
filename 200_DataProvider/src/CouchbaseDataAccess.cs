/*
 * Adapts the shared CData driver access layer to a Couchbase source through the sync driver. It
 * supplies fixed provider and access names, turns on sorted export, reports that no type is a
 * date-time type, and declares a small six-entry type table. DropTableIfExists probes for the
 * table's columns first and builds a statement only when that probe finds some.
 */
namespace DataProvider {
    using System;
    using System.Transactions;
    using System.Data.Common;


    internal class CouchbaseDataAccess : CDataDriverAccess {

        public CouchbaseDataAccess(IDatabase database) : base(database) {
        }


        public override string  GetProviderName() {
            string name = "SyncCouchbase";
            return name;
        }


        /// <summary>
        /// Returns true only when vO(name) is false and tN matches name against "SyncCouchbase" or
        /// against the CData Couchbase sync provider name.
        /// </summary>
        public static bool  IsCouchbaseName(string name) {
            bool result = !StringUtil.vO(name) && (StringUtil.tN(name, "SyncCouchbase") || StringUtil.tN(name, "System.Data.CData.CouchbaseSync"));
            return result;
        }


        /// <summary>
        /// Only Sorted is changed from the base capabilities; every other setting is inherited.
        /// </summary>
        public override ExportSettings CreateCapabilities() {
            ExportSettings settings = base.CreateCapabilities();
            settings.Sorted = true;
            ExportSettings result = settings;
            return result;
        }


        public override string  GetDataAccessName() {
            string name = "CDATASyncCouchbaseDataAccess";
            return name;
        }


        /// <summary>
        /// Returns an empty clause for either flag value.
        /// </summary>
        public override string  GetDefaultClause(bool flag) {
            string clause = "";
            return clause;
        }


        /// <summary>
        /// Answers false for every type name, which is the opposite of the Synapse access.
        /// </summary>
        protected internal override bool  IsDateTimeType(string typeName) {
            bool result = false;
            return result;
        }


        /// <summary>
        /// Declares one entry each for VARCHAR, BIT, INTEGER, DATE, TIME and TIMESTAMP, and none of
        /// them sets Aliases. VARCHAR is the only entry with a placeholder in its Alias, filled by
        /// one "length" parameter. Its Scale of int.MaxValue means a single entry serves every
        /// length.
        /// </summary>
        protected internal override TypeMappingList  GetDataTypes() {
            TypeMappingList types = new TypeMappingList();
            ColumnSpec varcharType = new ColumnSpec();
            varcharType.ColumnName = "VARCHAR";
            varcharType.DefaultSize = 16;
            varcharType.Scale = int.MaxValue;
            varcharType.Alias = "VARCHAR({0})";
            varcharType.DefaultValue = "length";
            varcharType.TypeName = "VARCHAR";
            varcharType.AllowNull = false;
            varcharType.Searchable = true;
            varcharType.Tag = null;
            varcharType.Source = null;
            types.Add(varcharType);
            ColumnSpec bitType = new ColumnSpec();
            bitType.ColumnName = "BIT";
            bitType.DefaultSize = 3;
            bitType.Scale = 1;
            bitType.Alias = "BIT";
            bitType.DefaultValue = null;
            bitType.TypeName = "BIT";
            bitType.AllowNull = true;
            bitType.Searchable = true;
            bitType.Tag = null;
            bitType.Source = null;
            types.Add(bitType);
            ColumnSpec integerType = new ColumnSpec();
            integerType.ColumnName = "INTEGER";
            integerType.DefaultSize = 11;
            integerType.Scale = 10;
            integerType.Alias = "INTEGER";
            integerType.DefaultValue = null;
            integerType.TypeName = "INTEGER";
            integerType.AllowNull = true;
            integerType.Searchable = true;
            integerType.Tag = null;
            integerType.Source = null;
            types.Add(integerType);
            ColumnSpec dateType = new ColumnSpec();
            dateType.ColumnName = "DATE";
            dateType.DefaultSize = 5;
            dateType.Scale = 3;
            dateType.Alias = "DATE";
            dateType.DefaultValue = null;
            dateType.TypeName = "DATE";
            dateType.AllowNull = true;
            dateType.Searchable = true;
            dateType.Tag = null;
            dateType.Source = null;
            types.Add(dateType);
            ColumnSpec timeType = new ColumnSpec();
            timeType.ColumnName = "TIME";
            timeType.DefaultSize = 17;
            timeType.Scale = 5;
            timeType.Alias = "TIME";
            timeType.DefaultValue = null;
            timeType.TypeName = "TIME";
            timeType.AllowNull = true;
            timeType.Searchable = true;
            timeType.Tag = null;
            timeType.Source = null;
            types.Add(timeType);
            ColumnSpec timestampType = new ColumnSpec();
            timestampType.ColumnName = "TIMESTAMP";
            timestampType.DefaultSize = 6;
            timestampType.Scale = 8;
            timestampType.Alias = "TIMESTAMP";
            timestampType.DefaultValue = null;
            timestampType.TypeName = "TIMESTAMP";
            timestampType.AllowNull = true;
            timestampType.Searchable = true;
            timestampType.Tag = null;
            timestampType.Source = null;
            types.Add(timestampType);
            TypeMappingList result = types;
            return result;
        }


        /// <summary>
        /// A missing table, an empty column list or any exception from GetColumns all count as
        /// "absent", and nothing is built in that case. Otherwise the statement comes from
        /// IdentifierFormatter after the TableRequest has been given the table through yu.
        /// </summary>
        public override void  DropTableIfExists(QualifiedName table, bool ignoreErrors) {
            ConnectionSettings5[] columns;
            bool exists = false;
            try {
                columns = this.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), null);
                if (columns != null && columns.Length > 0) {
                    exists = true;
                }
            }
            catch (Exception) {
            }
            if (exists) {
                TableRequest request = new TableRequest((SqlDialect)null);
                request.yu(table);
                IdentifierFormatter formatter = IdentifierFormatter.I();
                formatter.q(request);
                NamedItem command = new NamedItem(ParsedStatement.ParseSingle(formatter.j()), 1);
                this.v(command, (TypedValueList)null, 0);
            }
        }
    }
}
