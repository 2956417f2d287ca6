/*
 * Builds a row collection of column definitions as a visitor callback. AddColumn runs once per
 * column it is given and appends a ColumnDefinition unless a pseudo-column rule skips it.
 * CheckColumnMissing marks a missing-column error as handled when unknown columns are allowed.
 * SetIncludeDetails and SetFilter only affect columns added after they are called. Errors in the
 * pseudo-column check are stored rather than thrown, and GetException exposes them.
 */
using System;

namespace DataProviders
{
    internal sealed class SchemaColumnBuilder : IVisitorCallback
    {
        /// <summary>
        /// Holds only the latest exception caught in AddColumn. A later failure overwrites it, and
        /// nothing clears it.
        /// </summary>
        private Exception lastError;
        private RowCollection rows;
        private ColumnFilter filter;
        private bool detailsMode = false;
        private bool allowUnknownColumns = false;
        public SchemaColumnBuilder(bool allowUnknown)
        {
            rows = new RowCollection();
            allowUnknownColumns = allowUnknown;
        }
        public void SetIncludeDetails(bool value)
        {
            detailsMode = value;
        }
        public void SetFilter(ColumnFilter value)
        {
            filter = value;
        }
        public void AddColumn(ColumnFinder finder, Mid item, ExprNode expr, ColumnInfo info)
        {
            string sourceName;
            string exprText;
            string ownerName;
            string columnName;
            bool skip;
            bool isPseudo;
            // When unknown columns are allowed and info is null, a placeholder ColumnInfo is built
            // from the item's table name and expr.r(). Otherwise info must be non-null, because
            // VV() is called on it next.
            bool flag = !allowUnknownColumns;
            if (!flag)
            {
                sourceName = ((item == null) ? "" : item.GetTableName());
                exprText = expr.r();
                flag = (info != null);
                if (!flag)
                {
                    info = new ColumnInfo(-1, "", "", sourceName, exprText, 16, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null);
                }
            }
            ownerName = info.VV();
            columnName = info.Vt();
            // The item's schema name, when an item exists, overrides the owner taken from info.
            flag = item == null;
            if (!flag)
            {
                ownerName = item.GetSchemaName();
            }
            skip = false;
            // A PseudoColumnNode keeps info.Vt() as its name. Any other expression uses expr.j().
            flag = !(expr is PseudoColumnNode);
            if (!flag)
            {
                try
                {
                    isPseudo = KeywordValidator.QG(info.uH("IsPseudoColumn"), false);
                    // A column flagged as pseudo is skipped when a filter is set and filter.h
                    // rejects it. Otherwise it is skipped when info.VH() is true. For example,
                    // isPseudo false with VH() true still skips the column.
                    flag = (!isPseudo || filter == null || filter.h(ownerName, columnName));
                    if (!flag)
                    {
                        skip = true;
                    }
                    else
                    {
                        flag = !info.VH();
                        if (!flag)
                        {
                            skip = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // If the check throws before skip is set, skip stays false and the column is
                    // still added.
                    lastError = ex;
                }
            }
            else
            {
                columnName = expr.j();
            }
            flag = skip;
            if (!flag)
            {
                // The ordinal is rows.O(), read before the new row is added.
                rows.A((ColumnInfo)CreateDefinition(rows.O(), info, ownerName, columnName));
            }
        }
        public void CheckColumnMissing(ColumnFinder finder, Mid item, ExprNode expr, NotSupportedException2 error, bool[] handled)
        {
            bool flag = !allowUnknownColumns;
            if (!flag)
            {
                // handled must have at least one element. Only an error whose X() passes QO
                // against "COLUMN_NOT_FOUND" is flagged.
                flag = !KeywordValidator.QO(error.X(), "COLUMN_NOT_FOUND");
                if (!flag)
                {
                    handled[0] = true;
                }
            }
        }
        public RowCollection GetRows()
        {
            // Returns the live collection, so later AddColumn calls show up in it.
            RowCollection result = rows;
            return result;
        }
        public Exception GetException()
        {
            Exception result = lastError;
            return result;
        }
        private ColumnDefinition CreateDefinition(int ordinal, ColumnInfo info, string ownerName, string columnName)
        {
            ColumnDefinition definition;
            // With details on, the constants true, false and false replace Vq(), tI() and tJ().
            // columnName fills two positions in both branches.
            bool flag = !detailsMode;
            if (!flag)
            {
                definition = new ColumnDefinition(ordinal, info.Vu(), info.VM(), info.VV(), ownerName, columnName, columnName, info.VE(), info.VR(), info.Vw(), info.Vb(), info.VS(), info.Vg(), info.Vx(), info.VH(), true, info.Vz(), false, false, info.tn(), info.to(), InfoFactory.K(info));
            }
            else
            {
                definition = new ColumnDefinition(ordinal, info.Vu(), info.VM(), info.VV(), ownerName, columnName, columnName, info.VE(), info.VR(), info.Vw(), info.Vb(), info.VS(), info.Vg(), info.Vx(), info.VH(), info.Vq(), info.Vz(), info.tI(), info.tJ(), info.tn(), info.to(), InfoFactory.K(info));
            }
            return definition;
        }
    }
}
