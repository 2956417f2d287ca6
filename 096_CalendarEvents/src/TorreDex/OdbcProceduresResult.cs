/*
 * Builds a procedure catalog result in ODBC column order for the one catalog and schema given at
 * construction. AddResult stamps onto each item those two names, the procedure name from the
 * item's procedurename attribute, and a fixed PROCEDURE_TYPE of 1. The parameter-count, result-set
 * and REMARKS columns have no source attribute, so GetValue returns an empty string for them on
 * every row.
 */
using CalendarEvents;

namespace TorreDex
{
    internal sealed class OdbcProceduresResult : OdbcRSBResult
    {
        private const int PROCEDURE_CAT = 1;
        private const int PROCEDURE_SCHEM = 2;
        private const int PROCEDURE_NAME = 3;
        private const int NUM_INPUT_PARAMS = 4;
        private const int NUM_OUTPUT_PARAMS = 5;
        private const int NUM_RESULT_SETS = 6;
        private const int REMARKS = 7;
        private const int PROCEDURE_TYPE = 8;
        

        /// <summary>
        /// Copied onto every item as PROCEDURE_CAT and PROCEDURE_SCHEM, so all rows report the same
        /// catalog and schema.
        /// </summary>
        private string catalogName;
        private string schemaName;

        public OdbcProceduresResult(string catalogName, string schemaName)
        {
            this.catalogName = catalogName;
            this.schemaName = schemaName;
        }

        public override string TableName
        {
            get { return "Procedures"; }
        }

        public override void Initialize()
        {
            base.AddColumnDefine(
                    PROCEDURE_CAT,
                    "PROCEDURE_CAT",
                    ColumnType.Varchar,
                    "PROCEDURE_CAT"
                );

            base.AddColumnDefine(
                PROCEDURE_SCHEM,
                "PROCEDURE_SCHEM",
                ColumnType.Varchar,
                "PROCEDURE_SCHEM"
            );

            base.AddColumnDefine(
                PROCEDURE_NAME,
                "PROCEDURE_NAME",
                ColumnType.Varchar,
                "PROCEDURE_NAME"
            );

            // An empty attribute name makes the base GetValue skip the lookup and return
            // string.Empty. The Varchar type here only shapes the schema row.
            base.AddColumnDefine(
                NUM_INPUT_PARAMS,
                "NUM_INPUT_PARAMS",
                ColumnType.Varchar,
                string.Empty
            );

            base.AddColumnDefine(
                NUM_OUTPUT_PARAMS,
                "NUM_OUTPUT_PARAMS",
                ColumnType.Varchar,
                string.Empty
            );


            base.AddColumnDefine(
                NUM_RESULT_SETS,
                "NUM_RESULT_SETS",
                ColumnType.Varchar,
                string.Empty
            );

            base.AddColumnDefine(
                REMARKS,
                "REMARKS",
                ColumnType.Varchar,
                string.Empty
            );

            base.AddColumnDefine(
                PROCEDURE_TYPE,
                "PROCEDURE_TYPE",
                ColumnType.Smallint,
                "PROCEDURE_TYPE"
            );
        }

        public override void AddResult(AttributeItemBase item)
        {
            item.SetAttr("PROCEDURE_CAT", this.catalogName);
            item.SetAttr("PROCEDURE_SCHEM", this.schemaName);

            item.SetAttr("PROCEDURE_NAME", item.GetAttr("procedurename"));

            // PROCEDURE_TYPE is Smallint, so GetValue turns this "1" into the short value 1.
            item.SetAttr("PROCEDURE_TYPE", "1");
            base.AddResult(item);
        }
    }
}
