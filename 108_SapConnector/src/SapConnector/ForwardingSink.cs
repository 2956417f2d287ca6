/*
 * Passes entry, folder, file and catalog writes on to a forwarding target when one is set, and
 * drops them when it is null. Initialization first empties the import, export and table lists and
 * rewinds the current table, result and counters, then lets the base class initialize. Field
 * lookups are intercepted for three cases: a decimal-flags field, a get/set custom read-table
 * function text, and any name beginning with TableField, which reads one column from a row of the
 * DFIES_TAB table. Every other name goes to the base resolver.
 */
using nsoftware.Sys.Internal.Public;
using System;

namespace SapConnector
{
    sealed class ForwardingSink : RfcHandlerBase
    {
        public override void WriteEntry(int index, String text)
        {
            // With a null target, each forwarding override does nothing and reports no error.
            if (forwardTarget != null)
                forwardTarget.WriteEntry(index, text);
        }
        public override void SetFolder(String folder)
        {
            if (forwardTarget != null)
                forwardTarget.SetFolder(folder);
        }
        public override void WriteFile(byte[] data, String name, String path, String type, bool[] flags)
        {
            if (forwardTarget != null)
                forwardTarget.WriteFile(data, name, path, type, flags);
        }
        public override void SetCatalog(String catalog)
        {
            if (forwardTarget != null)
                forwardTarget.SetCatalog(catalog);
        }
        void ResetState()
        {
            importList.Clear();
            exportList.Clear();
            tableList.Clear();
            currentTable.Reset();
            currentTable.SetDirect(false);
            currentResult.Reset();
            currentRow = 0;
            currentColumn = 0;
            currentTableIndex = 0;
        }
        public override int Initialize()
        {
            // The reset runs before the base initialization, so the base starts from emptied lists
            // and zeroed row, column and table counters.
            ResetState();
            int result = base.Initialize();
            return result;
        }
        void ReadTableField(int index, String fieldName, TextBuffer3 output)
        {
            // Selects each table in turn and stops on DFIES_TAB. If none matches, the last table
            // selected stays current, which is why the name is checked again after the loop.
            for (int tableIndex = 0; tableIndex < GetTableCount(); tableIndex++)
            {
                SelectTable(tableIndex);
                if (CompareText(GetCurrentTableName(), "DFIES_TAB") == 0)
                    break;
            }
            if (CompareText(GetCurrentTableName(), "DFIES_TAB") != 0)
            {
                throw new RfcException(831, "Table parameter DFIES_TAB missing, call QueryTableFields before attempting this operation.");
            }
            // GetRowCount is taken after the table was selected, so valid indexes run from 0 to
            // that table's row count minus one.
            if (index < 0 || index >= GetRowCount())
                throw new RfcException(432, "Index out of range.");
            DataTable2 table = GetCurrentTable();
            QueryResult row = table.GetRow(index);
            output.SetText(row.FindColumn(fieldName));
        }
        static public void WriteSplitParts(String text, String separator, IndexList parts)
        {
            // Clears the caller's list first, so it holds only this text's pieces; zero-length
            // pieces are never added.
            parts.Clear();

            String[] pieces = BufferHelper.Split(text, separator);

            for (int pieceIndex = 0; pieceIndex < pieces.Length; pieceIndex++)
            {
                if (pieces[pieceIndex].Length > 0)
                    parts.Add(pieces[pieceIndex]);
            }
        }

        protected internal override String ResolveFieldValue(SapConnector.RfcMetadataContext field)
        {
            // This must be tested before the TableField prefix branch, which would otherwise
            // accept the name and look up a column called Decimal.
            if (field.Is("TableFieldDecimal"))
            {
                Int32 index;
                String decimals;
                {
                    index = field.GetIndex();
                    decimals = currentResult.GetColumnFlags(index) + "";
                }
                return decimals;
            }
            else if (field.Is("CustomReadTableFunction"))
            {
                // Works like a property: a get returns the stored text, and a set stores the
                // field's value and returns an empty string.
                if (field.IsGet())
                    return customReadTableFunction.GetText();
                customReadTableFunction.SetText(field.GetValue());
                return "";
            }
            else if (field.GetName().StartsWith("TableField"))
            {
                // Strips the 10-character TableField prefix, so TableFieldFIELDNAME reads the
                // FIELDNAME column of row index.
                String fieldName = field.GetName().Substring(10);
                Int32 index = field.GetIndex();
                TextBuffer3 buffer = new TextBuffer3();
                ReadTableField(index, fieldName, buffer);
                return buffer.GetText();
            }
            else return base.ResolveFieldValue(field);
        }
    }
}
