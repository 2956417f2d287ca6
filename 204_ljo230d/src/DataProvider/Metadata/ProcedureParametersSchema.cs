using System;
using System.Collections.Generic;

namespace DataProvider.Metadata
{
    /// <summary>
    /// Schema reader for procedure columns.
    /// </summary>
    internal sealed class ProcedureParametersSchema : SchemaProviderBase {
        // {{begin field

        /// <summary>
        /// The SQL select statement which will be executed.
        /// </summary>
        private QueryBuilder procedureQuery;


        /// <summary>
        /// Filter command statement for procedure parameters.
        /// </summary>
        private SimpleQueryBuilder filterQuery;

        /// <summary>
        /// Select command statement with parameter bound columns.
        /// </summary>
        private QueryTemplate selectTemplate;

        // end field}}

        // {{begin constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public ProcedureParametersSchema(ConnectionContext session) {
            // init.
            Initialize(session, 20);

            // {{begin schema definition

            // -1. not defined "Index"
            base.Columns.Add(CreateColumn("Index", "INTEGER", null));

            // 0. 
            base.Columns.Add(CreateColumn("Ordinal", "INTEGER", null));

            // 1.
            base.Columns.Add(CreateColumn("Id", "VARCHAR", "2000"));

            // 2. 
            base.Columns.Add(CreateColumn("CatalogName", "VARCHAR", "512"));

            // 3. 
            base.Columns.Add(CreateColumn("SchemaName", "VARCHAR", "512"));

            // 4. 
            base.Columns.Add(CreateColumn("FunctionName", "VARCHAR", "512"));

            // 5. 
            base.Columns.Add(CreateColumn("ParameterName", "VARCHAR", "512"));

            // 6. 
            base.Columns.Add(CreateColumn("ParamType", "INTEGER", null));

            // 7. 
            base.Columns.Add(CreateColumn("DataType", "INTEGER", null));

            // 8. 
            base.Columns.Add(CreateColumn("ColumnSize", "INTEGER", null));

            // 9. 
            base.Columns.Add(CreateColumn("Precision", "INTEGER", null));

            // 10. 
            base.Columns.Add(CreateColumn("Scale", "INTEGER",  null));

            // 11.
            base.Columns.Add(CreateColumn("IsNullable", "BIT",  null));

            // 12.
            base.Columns.Add(CreateColumn("IsRequired", "BIT",  null));

            // 13.
            base.Columns.Add(CreateColumn("DataTypeName", "VARCHAR", "512"));

            // 14.
            base.Columns.Add(CreateColumn("Description", "TEXT", "5000"));

            // 15.
            base.Columns.Add(CreateColumn("ExtraInfo", "TEXT", "10000"));

            // 16. 
            base.Columns.Add(base.CreateColumn("CreateTime", "TIMESTAMP", null));

            // 17. Database RDBMS version
            base.Columns.Add(base.CreateColumn("Version", "VARCHAR", "50"));

            // 18. Driver version
            base.Columns.Add(base.CreateColumn("Edition", "VARCHAR", "50"));


            // }} end schema definition

            // {{begin command statement

            this.procedureQuery=BuildSelect(new string[] {
                "Ordinal",
                "Id",
                "CatalogName",
                "SchemaName",
                "FunctionName",
                "ParameterName",
                "ParamType",
                "DataType",
		        "ColumnSize",
                "Precision",
                "Scale",
                "IsNullable",
                "IsRequired",
                "DataTypeName",
                "Description",
                "ExtraInfo",
                "CreateTime"
            } ,null,null,new string[] {"Index"});

            // }}end command statement

            // {{begin data row

            this.filterQuery=this.BuildFilter((string[])null,(object[])null);

            // Index through CreateTime bind @p0 to @p17. Version and Edition take this provider's
            // own values.
            this.selectTemplate=BuildColumnSelect(new string[] {
                // 0. Row Oid
                "Index",
                // 1. Ordinal
                "Ordinal",
                // 2. 
                "Id",
                // 3. 
                "CatalogName",
                // 4. 
                "SchemaName",
                // 5. 
                "FunctionName",
                // 6. 
                "ParameterName",
                // 7. 
                "ParamType",
                // 8. Data type
                "DataType",
                // 9. COLUMN_SIZE
                "ColumnSize",
                // 10. Prec
                "Precision",
                // 11. Scale
                "Scale",
                // 12. nullable
                "IsNullable",
                // 13. required
                "IsRequired",
                // 14. Data type name
                "DataTypeName",
                // 15. Description
                "Description",
                // 16. Extrainfo
                "ExtraInfo",
                // 17. Create Time
                "CreateTime",
                // 18. version
                "Version",
                // 19. Driver edition
                "Edition"
            },new object[]{        		
                new Udp("@p0"),//Index
                new Udp("@p1"),//Ordinal
                new Udp("@p2"),//Id
                new Udp("@p3"),//CatalogName
                new Udp("@p4"),//SchemaName
                new Udp("@p5"),//FunctionName
                new Udp("@p6"),//ParameterName
                new Udp("@p7"),//ParamType
                new Udp("@p8"),//DataType
                new Udp("@p9"),//ColumnSize
                new Udp("@p10"),//Precision
                new Udp("@p11"),//Scale
                new Udp("@p12"),//IsNullable
                new Udp("@p13"),//IsRequired
                new Udp("@p14"),//DataTypeName
                new Udp("@p15"),//Description
                new Udp("@p16"),//ExtraInfo
                new Udp("@p17"),//CreateTime
                VersionValue,//Version
                EditionValue//Edition
            });

            // }}end data row

        }

        // end constructor}}

        // {{begin method

        /// <summary>
        /// Construct a SQL select which can replace the SQL select statement set last time.
        /// </summary>
        public SchemaQuery QueryProcedures(string catalog, string schema, string function) {
            // clone.
            QueryBuilder stmt = new QueryBuilder(null);
            // A new builder is created so that the shared procedureQuery template is never changed
            // by a single call.
            stmt.pH(this.procedureQuery.LH());
            stmt.pe(this.procedureQuery.LT());

            // command parameter.
            ParameterCollection list = new ParameterCollection();
            // where condition.
            ConditionList<Condition> condition = new ConditionList<Condition>();

            // A null argument means no filter on that column; each placeholder name must match its
            // ParameterEntry name after the '@' is stripped.
            if (catalog != null) {
                condition.Add(new ComparisonCondition(new ColumnRef("CatalogName"), ComparisonOperator.Equal, new Udp("@CatalogName")));
                list.Add(new ParameterEntry("CatalogName", catalog));
            }
            if (schema != null) {
                condition.Add(new ComparisonCondition(new ColumnRef("SchemaName"), ComparisonOperator.Equal, new Udp("@SchemaName")));
                list.Add(new ParameterEntry("SchemaName", schema));
            }
            if (function != null) {
                condition.Add(new ComparisonCondition(new ColumnRef("FunctionName"), ComparisonOperator.Equal, new Udp("@FunctionName")));
                list.Add(new ParameterEntry("FunctionName", function));
            }

            if (condition.Cq() > 0) {
                stmt.pY(SqlTypeHelpers.CombineJoins((IList<Condition>) condition, LogicalOperator.And));
            }

            // The template's ascending sort on Index is carried over.
            stmt.pp(this.procedureQuery.LZ());

            // result..
            SchemaQuery query = new SchemaQuery(new RowsetSource(stmt), BuildParameterList(stmt, list));
            return query;
        }

        /// <summary>
        /// Get data reader with the specified parameters.
        /// </summary>
        public SchemaQuery QueryProcedureParameters(string catalog, string schema, string function) {
            // command.
            SimpleQueryBuilder command = new SimpleQueryBuilder(null);
            command.pH(this.filterQuery.LH());

            // where condition.
            ConditionList<Condition> a = new ConditionList<Condition>();
            // The template's WHERE condition is ANDed with the literal string filters; no
            // parameters are bound.
            a.Add(this.filterQuery.LC());

            if (catalog == null) {
                // all catalogs.
            } else {
                a.Add(new ComparisonCondition(new ColumnRef("CatalogName"), ComparisonOperator.Equal, new Udp(ParameterKind.String, catalog)));
            }// end if-else
            if (schema == null) {
                // all schemas.
            } else {
                a.Add(new ComparisonCondition(new ColumnRef("SchemaName"), ComparisonOperator.Equal, new Udp(ParameterKind.String, schema)));
            }// end if-else
            if (function == null) {
                // all procedures.
            } else {
                a.Add(new ComparisonCondition(new ColumnRef("FunctionName"), ComparisonOperator.Equal, new Udp(ParameterKind.String, function)));
            }// end if-else

            command.pY(SqlTypeHelpers.CombineJoins((IList<Condition>) a, LogicalOperator.And));
            
            // result.
            SchemaQuery stmt = new SchemaQuery(new RowsetSource(command), new ParameterCollection());
            return stmt;
        }

        /// <summary>
        /// To get a new data query instance.
        /// </summary>
        public RowsetSource CreateTableQuery() {
            // Each call wraps the same shared select template in a new source.
            RowsetSource query = new RowsetSource(this.selectTemplate);
            return query;
        }

        /// <summary>
        /// Convert each of retrieved data row to an output columns' information,
        /// and return all information in array, one information stands for one
        /// output column, each output column information is a schema.
        /// </summary>
        public ParameterRow[] ReadParameterRows(RecordReader reader) {
            RowCollector columns = new RowCollector();
            ExtraInfoParser parser = new ExtraInfoParser();

            bool first = true;
            while (reader.ea()) {

                // check the cache expiry with the first row.
                if (first) {
                    // Position 16 is CreateTime in the procedureQuery select list; only the first
                    // row is checked, and an empty result is never checked.
                    base.CheckCacheExpiry(reader.vU(16, 6));
                    first = false;
                }// end if

                // get column object from data row.
                int ordinal = this.ReadInt(reader, 0, 0);
                // Id:
                string id = ReadString(reader, 1, null);
                // CatalogName:
                string catalog = ReadString(reader, 2, null);
                // SchemaName:
                string schema = ReadString(reader, 3, null);
                // FunctionName:
                string function = ReadString(reader, 4, null);
                // ParameterName:
                string parameter = ReadString(reader, 5, null);

                // ParamType
                int paramType = this.ReadInt(reader, 6, 0);
                // DataType
                int type = this.ReadInt(reader, 7, 16);
                // ColumnSize
                int size = this.ReadInt(reader, 8, 255);
                // Precision
                int precision = this.ReadInt(reader, 9, 255);
                // Scale
                int scale = this.ReadInt(reader, 10, 0);

                // properties of column object.
                // IsNullable
                bool nullable = ReadBool(reader, 11, true);
                // IsRequired
                bool required = ReadBool(reader, 12, false);

                // Datatype name
                string datatype = ReadString(reader, 13, null);
                // Description
                string description = ReadString(reader, 14, null);
                // ExtraInfo
                string attributes = ReadString(reader, 15, null);

                // column store.
                columns.S(
                    new ParameterRow(
                        ordinal,
                        id, catalog, schema, function, parameter,
                        paramType, type, size, precision, scale, nullable, required,
                        datatype, description,
                        parser.N(attributes)
                    )
                );
                
            } // end while

            ParameterRow[] array = columns.r();

            return array;
        }
        
        // end method}}
    }
}
