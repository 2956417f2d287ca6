/*
 * Base for catalog results whose rows are attribute items. A subclass's Initialize calls
 * AddColumnDefine once per column, which records how to read each value and appends a matching row
 * to a schema table. AddResult then collects items, and GetValue reads the current item's
 * attribute for the requested column and converts it to the declared type. Cursor movement comes
 * from OdbcResult, which this class starts with an empty list.
 */
using System;
using System.Collections.Generic;
using CalendarEvents;
using System.Data;

namespace TorreDex
{
    internal abstract class OdbcRSBResult : OdbcResult
    {
        /// <summary>
        /// Grows by one row per AddColumnDefine call and is returned as is by GetScriptSchema.
        /// </summary>
        private SchemaColumnNames schemaTable = new SchemaColumnNames();
        /// <summary>
        /// Null until the first AddColumnDefine call, so Initialize is expected to run before
        /// values are read.
        /// </summary>
        protected List<OdbcRSBCol> colDefs;

        public OdbcRSBResult()
            : base(new List<AttributeItemBase>())
        {
        }

        /// <summary>
        /// Searches the column definitions for ordinal + 1, so ordinal 0 matches column 1. Returns
        /// string.Empty when there is no current item, no matching column, or a column with no
        /// attribute name. Datetime, Integer and Smallint values are converted with Convert, which
        /// throws FormatException on text it cannot parse.
        /// </summary>
        public override object GetValue(Int32 ordinal)
        {
            int columnNumber = ordinal + 1;
            if (this.Current != null)
            {
                foreach (OdbcRSBCol odbcRSBCol in colDefs)
                {
                    if (odbcRSBCol.ColumnNumber == columnNumber)
                    {
                        if (!string.IsNullOrEmpty(odbcRSBCol.RsbCol))
                        {
                            string rsbValue = this.Current.GetAttr(odbcRSBCol.RsbCol);
                            switch (odbcRSBCol.ColumnType)
                            {
                                case ColumnType.Datetime:
                                    return Convert.ToDateTime(rsbValue);
                                case ColumnType.Integer:
                                    return Convert.ToInt32(rsbValue);
                                case ColumnType.Smallint:
                                    return Convert.ToInt16(rsbValue);
                                case ColumnType.Varchar:
                                    return rsbValue;
                                default:
                                    return rsbValue;
                            }
                        }
                    }
                }
            }
            return string.Empty;
        }

        public virtual void AddResult(AttributeItemBase item)
        {
            if (this.items == null)
            {
                this.items = new List<AttributeItemBase>();
            }
            this.items.Add(item);
        }

        public virtual void Initialize()
        {
        }

        /// <summary>
        /// ordinal is the 1-based column number, and the schema row stores ordinal - 1, so column 1
        /// gets 0. Calling this twice for one column adds two definitions and two schema rows, and
        /// GetValue uses the first match.
        /// </summary>
        protected void AddColumnDefine(
            int ordinal,
            string columnName,
            ColumnType columnType,
            string rsbCol
            )
        {
            if (this.colDefs == null)
            {
                this.colDefs = new List<OdbcRSBCol>();
            }
            colDefs.Add(new OdbcRSBCol(ordinal, columnType, rsbCol));

            DataRow row = this.schemaTable.NewRow();
            row[SchemaColumnNames.g] = TableName;
            row[SchemaColumnNames.w] = string.Empty;
            row[SchemaColumnNames.c] = string.Empty;
            row[SchemaColumnNames.k] = string.Empty;
            row[SchemaColumnNames.f] = TableName;
            row[SchemaColumnNames.v] = columnName;
            row[SchemaColumnNames.Y] = columnName;
            row[SchemaColumnNames.l] = ordinal - 1;
            // Integer, Smallint and Varchar also set one more field, to 4, 2 and 50 respectively.
            // Datetime sets only the type, and any other type stores null.
            switch (columnType)
            {
                case ColumnType.Integer:
                    row[SchemaColumnNames.O] = typeof(Int32);
                    row[SchemaColumnNames.s] = 4;
                    break;
                case ColumnType.Smallint:
                    row[SchemaColumnNames.O] = typeof(Int16);
                    row[SchemaColumnNames.s] = 2;
                    break;
                case ColumnType.Varchar:
                    row[SchemaColumnNames.O] = typeof(string);
                    row[SchemaColumnNames.s] = 50;
                    break;
                case ColumnType.Datetime:
                    row[SchemaColumnNames.O] = typeof(DateTime);
                    break;
                default:
                    row[SchemaColumnNames.O] = null;
                    break;
            }
            row[SchemaColumnNames.a] = null;
            row[SchemaColumnNames.e] = null;
            row[SchemaColumnNames.R] = null;
            row[SchemaColumnNames.u] = false;
            row[SchemaColumnNames.I] = false;
            row[SchemaColumnNames.q] = false;
            row[SchemaColumnNames.p] = false;
            row[SchemaColumnNames.T] = false;
            row[SchemaColumnNames.m] = false;
            row[SchemaColumnNames.X] = false;
            row[SchemaColumnNames.d] = true;
            row[SchemaColumnNames.B] = false;
            schemaTable.Rows.Add(row);
        }

        public override DataTable GetScriptSchema()
        {
            return this.schemaTable;
        }

        /// <summary>
        /// Reports how many items have been added, falling back to the base only when the list is
        /// null.
        /// </summary>
        public override int GetRecordsAffected()
        {
            if (this.items != null)
            {
                return this.items.Count;
            }

            return base.GetRecordsAffected();
        }

        public abstract string TableName
        {
            get;
        }       
    }
}
