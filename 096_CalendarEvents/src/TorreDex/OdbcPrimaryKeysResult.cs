/*
 * Builds a primary-key catalog result in ODBC column order. Catalog, schema, table and column
 * names come from the item's BaseCatalogName, BaseSchemaName, BaseTableName and ColumnName
 * attributes. AddResult derives PK_NAME for each row before storing it, while KEY_SEQ is read from
 * the item's own KEY_SEQ attribute.
 */
using System;
using CalendarEvents;

namespace TorreDex
{
    internal sealed class OdbcPrimaryKeysResult : OdbcRSBResult
    {
        private const int TABLE_CAT = 1;
        private const int TABLE_SCHEM = 2;
        private const int TABLE_NAME = 3;
        private const int COLUMN_NAME = 4;
        private const int KEY_SEQ = 5;
        private const int PK_NAME = 6;

        public override string TableName
        {
            get { return "PrimaryKeys"; }
        }

        public override void Initialize()
        {
            base.AddColumnDefine(
                    TABLE_CAT,
                    "TABLE_CAT",
                    ColumnType.Varchar,
                    "BaseCatalogName"
                    );

            base.AddColumnDefine(
                    TABLE_SCHEM,
                    "TABLE_SCHEM",
                    ColumnType.Varchar,
                    "BaseSchemaName"
                );

            base.AddColumnDefine(
                TABLE_NAME,
                "TABLE_NAME",
                ColumnType.Varchar,
                "BaseTableName"
            );

            base.AddColumnDefine(
                COLUMN_NAME,
                "COLUMN_NAME",
                ColumnType.Varchar,
                "ColumnName"
            );
            
            base.AddColumnDefine(
                KEY_SEQ,
                "KEY_SEQ",
                ColumnType.Smallint,
                "KEY_SEQ"
            );

            base.AddColumnDefine(
                PK_NAME,
                "PK_NAME",
                ColumnType.Varchar,
                "PK_NAME"
            );
        }


        /// <summary>
        /// Builds PK_NAME from the uppercased tablename and columnname attributes, so tablename
        /// orders and columnname id give ORDERS_PRIMARYKEY_ID. A null attribute stays null, which
        /// string.Format writes as empty, giving for example _PRIMARYKEY_ID.
        /// </summary>
        public override void AddResult(AttributeItemBase item)
        {
            // Reads the tablename attribute, not the BaseTableName attribute that TABLE_NAME
            // shows, so PK_NAME follows whatever tablename holds.
            string tn = item.GetAttr("tablename");
            if (tn != null)
            {
                tn = tn.ToUpper();
            }

            string cn = item.GetAttr("columnname");
            if (cn != null)
            {
                cn = cn.ToUpper();
            }

            item.SetAttr(
                "PK_NAME",
                string.Format("{0}_PRIMARYKEY_{1}", tn, cn)
            );

            base.AddResult(item);
        }
    }
}
