/*
 * Builds a statistics catalog result in ODBC column order from index column items. AddResult fills
 * fixed values and a default index name, stores the item, then rescans every item added so far.
 * When it finds more than one key, it clears the index fields. Sort orders the stored items by
 * their NON_UNIQUE text.
 */
using System;
using System.Collections.Generic;
using CalendarEvents;

namespace TorreDex
{
    internal sealed class OdbcStatisticsResult : OdbcRSBResult
    {
        /// <summary>
        /// Orders items by NON_UNIQUE with string.Compare, putting null items before any others;
        /// two null items compare equal.
        /// </summary>
        private sealed class StatisticsComparer : Comparer<AttributeItemBase>
        {
            public override int Compare(AttributeItemBase x, AttributeItemBase y)
            {
                if (x == null && y == null)
                {
                    return 0;
                }
                else if (x == null)
                {
                    return -1;
                }
                else if (y == null)
                {
                    return 1;
                }
                else
                {
                    return string.Compare(
                        x.GetAttr("NON_UNIQUE"),
                        y.GetAttr("NON_UNIQUE")
                    );
                }
            }
        }

        private const int TABLE_CAT = 1;
        private const int TABLE_SCHEM = 2;
        private const int TABLE_NAME = 3;
        private const int NON_UNIQUE = 4;
        private const int INDEX_QUALIFIER = 5;
        private const int INDEX_NAME = 6;
        private const int TYPE = 7;
        private const int ORDINAL_POSITION = 8;
        private const int COLUMN_NAME = 9;
        private const int ASC_OR_DESC = 10;
        private const int CARDINALITY = 11;
        private const int PAGES = 12;
        private const int FILTER_CONDITION = 13;

        public override string TableName
        {
            get { return "Statistics"; }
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
                NON_UNIQUE,
                "NON_UNIQUE",
                ColumnType.Smallint,
                "NON_UNIQUE"
            );

            // INDEX_QUALIFIER and ASC_OR_DESC have no source attribute and read as empty text on
            // every row.
            base.AddColumnDefine(
                INDEX_QUALIFIER,
                "INDEX_QUALIFIER",
                ColumnType.Varchar,
                string.Empty
            );

            base.AddColumnDefine(
                INDEX_NAME,
                "INDEX_NAME",
                ColumnType.Varchar,
                "INDEX_NAME"
            );

            base.AddColumnDefine(
                TYPE,
                "TYPE",
                ColumnType.Smallint,
                "TYPE"
            );

            base.AddColumnDefine(
                ORDINAL_POSITION,
                "ORDINAL_POSITION",
                ColumnType.Smallint,
                "ColumnOrdinal"
            );

            base.AddColumnDefine(
                COLUMN_NAME,
                "COLUMN_NAME",
                ColumnType.Varchar,
                "ColumnName"
            );

            base.AddColumnDefine(
                ASC_OR_DESC,
                "ASC_OR_DESC",
                ColumnType.Varchar,
                string.Empty
            );

            // CARDINALITY is read from the item's own attribute and converted with
            // Convert.ToInt32; AddResult does not set it.
            base.AddColumnDefine(
                CARDINALITY,
                "CARDINALITY",
                ColumnType.Integer,
                "CARDINALITY"
            );

            base.AddColumnDefine(
                PAGES,
                "PAGES",
                ColumnType.Integer,
                "PAGES"
            );

            base.AddColumnDefine(
                FILTER_CONDITION,
                "FILTER_CONDITION",
                ColumnType.Varchar,
                "FILTER_CONDITION"
            );
        }

        public override void AddResult(AttributeItemBase item)
        {
            bool isUnique = StringUtil2.NT("true", item.GetAttr("IsUnique"));
            // Every item starts with NON_UNIQUE 0, TYPE 3 and PAGES 0, overwriting whatever it
            // carried. ResolveMultipleKeys relies on that 0.
            item.SetAttr("NON_UNIQUE", "0");
            item.SetAttr("TYPE", "" + 3);
            item.SetAttr("PAGES", "0");

            // An item without INDEX_NAME gets its column name plus _UNIQUE, so column id gives
            // id_UNIQUE; a null column name gives _UNIQUE alone.
            string indexName = item.GetAttr("INDEX_NAME");            
            if (string.IsNullOrEmpty(indexName))
            {
                item.SetAttr("INDEX_NAME", item.GetAttr("ColumnName") + "_UNIQUE");
            }

            base.AddResult(item);

            // Runs after the item is stored, so the new item takes part in the scan. Each call
            // scans the whole list.
            ResolveMultipleKeys();
        }

        /// <summary>
        /// Sorts the stored items in place with StatisticsComparer. Items with an empty NON_UNIQUE,
        /// which ResolveMultipleKeys sets, sort before those with 0.
        /// </summary>
        public void Sort()
        {
            this.items.Sort(new StatisticsComparer());
        }

        /// <summary>
        /// Counts items for which StringUtil2.NT("true", IsKey) holds and stops at the second. With
        /// two or more, every item whose NON_UNIQUE is still 0 gets NON_UNIQUE and INDEX_NAME
        /// emptied, PAGES set to 0 and TYPE set to 0. Because each added item starts at 0, once two
        /// keys exist every later item is cleared as it is added, and items already cleared are
        /// left alone.
        /// </summary>
        private void ResolveMultipleKeys()
        {
            int keys = 0;
            bool multipleKeyFound = false;

            foreach (AttributeItemBase item in items)
            {
                if (StringUtil2.NT("true", item.GetAttr("IsKey")))
                {
                    keys++;

                    // Stopping at two is enough, since only whether a second key exists matters.
                    if (keys >= 2)
                    {
                        multipleKeyFound = true;
                        break;
                    }
                }
            }

            if (multipleKeyFound)
            {
                foreach (AttributeItemBase item in items)
                {
                    if (string.Equals("0", item.GetAttr("NON_UNIQUE")))
                    {
                        item.SetAttr("NON_UNIQUE", string.Empty);
                        item.SetAttr("PAGES", "0");
                        item.SetAttr("INDEX_NAME", string.Empty);
                        item.SetAttr("TYPE", "" + 0);
                    }
                }
            }
        }
    }
}
