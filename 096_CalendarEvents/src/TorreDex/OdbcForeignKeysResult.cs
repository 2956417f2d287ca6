/*
 * Defines the column layout of a foreign-key catalog result in the ODBC column order, with
 * fourteen columns numbered from 1. Each column reads the item attribute of the same name, so
 * values such as PKTABLE_NAME and KEY_SEQ come straight from each added item. Only DEFERRABILITY
 * is filled in by AddResult. Initialize has to run before values are read, since it builds the
 * column definitions and schema rows.
 */
using CalendarEvents;

namespace TorreDex
{
    internal sealed class OdbcForeignKeysResult : OdbcRSBResult
    {
        /// <summary>
        /// Column numbers are 1-based. The base class adds one to a 0-based reader ordinal to find
        /// them, so ordinal 0 reads PKTABLE_CAT.
        /// </summary>
        private const int PKTABLE_CAT = 1;
        private const int PKTABLE_SCHEM = 2;
        private const int PKTABLE_NAME = 3;
        private const int PKCOLUMN_NAME = 4;
        private const int FKTABLE_CAT = 5;
        private const int FKTABLE_SCHEM = 6;
        private const int FKTABLE_NAME = 7;
        private const int FKCOLUMN_NAME = 8;
        private const int KEY_SEQ = 9;
        private const int UPDATE_RULE = 10;
        private const int DELETE_RULE = 11;
        private const int FK_NAME = 12;
        private const int PK_NAME = 13;
        private const int DEFERRABILITY = 14;

        public override string TableName
        {
            get { return "ForeignKeys"; }
        }

        public override void Initialize()
        {
            base.AddColumnDefine(
                    PKTABLE_CAT,
                    "PKTABLE_CAT",
                    ColumnType.Varchar,
                    "PKTABLE_CAT"
                );

            base.AddColumnDefine(
                PKTABLE_SCHEM,
                "PKTABLE_SCHEM",
                ColumnType.Varchar,
                "PKTABLE_SCHEM"
            );

            base.AddColumnDefine(
                PKTABLE_NAME,
                "PKTABLE_NAME",
                ColumnType.Varchar,
                "PKTABLE_NAME"
            );

            base.AddColumnDefine(
                PKCOLUMN_NAME,
                "PKCOLUMN_NAME",
                ColumnType.Varchar,
                "PKCOLUMN_NAME"
            );

            base.AddColumnDefine(
                FKTABLE_CAT,
                "FKTABLE_CAT",
                ColumnType.Varchar,
                "FKTABLE_CAT"
            );

            base.AddColumnDefine(
                FKTABLE_SCHEM,
                "FKTABLE_SCHEM",
                ColumnType.Varchar,
                "FKTABLE_SCHEM"
            );


            base.AddColumnDefine(
                FKTABLE_NAME,
                "FKTABLE_NAME",
                ColumnType.Varchar,
                "FKTABLE_NAME"
            );

            base.AddColumnDefine(
                FKCOLUMN_NAME,
                "FKCOLUMN_NAME",
                ColumnType.Varchar,
                "FKCOLUMN_NAME"
            );

            // KEY_SEQ, UPDATE_RULE, DELETE_RULE and DEFERRABILITY are Smallint, so GetValue
            // converts their attribute text with Convert.ToInt16, and text that is not a number
            // throws.
            base.AddColumnDefine(
                KEY_SEQ,
                "KEY_SEQ",
                ColumnType.Smallint,
                "KEY_SEQ"
            );

            base.AddColumnDefine(
                UPDATE_RULE,
                "UPDATE_RULE",
                ColumnType.Smallint,
                "UPDATE_RULE"
            );

            base.AddColumnDefine(
                DELETE_RULE,
                "DELETE_RULE",
                ColumnType.Smallint,
                "DELETE_RULE"
            );

            base.AddColumnDefine(
                FK_NAME,
                "FK_NAME",
                ColumnType.Varchar,
                "FK_NAME"
            );

            base.AddColumnDefine(
                PK_NAME,
                "PK_NAME",
                ColumnType.Varchar,
                "PK_NAME"
            );


            // Added last, so its schema row comes after the others and stores ordinal 13.
            base.AddColumnDefine(
                DEFERRABILITY,
                "DEFERRABILITY",
                ColumnType.Smallint,
                "DEFERRABILITY"
            );
        }

        /// <summary>
        /// Stamps DEFERRABILITY as "0" on every item before storing it, overwriting any value the
        /// item had, so that column reads as 0 on every row.
        /// </summary>
        public override void AddResult(AttributeItemBase item)
        {
            item.SetAttr("DEFERRABILITY", "" + 0);

            base.AddResult(item);
        }
    }
}
