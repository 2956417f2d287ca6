/*
 * Adapts a DataReader and the IResultCursor it came from to the DataReaderBase interface. Column
 * names are read once in the constructor, while GetOrdinal reads the column list again on each
 * call. Value reads go to the DataReader by index. Release closes the reader first and then resets
 * the cursor. Most failures are absorbed and turned into -1, false or null, but unexpected errors
 * during value reads are rethrown as CdcException.
 */
using System;
using System.Data;

namespace QueryEngine
{
    internal sealed class CursorReader : DataReaderBase
    {
        private DataReader reader;
        private IResultCursor cursor;
        private String[] fieldNames;
        public CursorReader(IResultCursor connection, DataReader result)
        {
            cursor = connection;
            reader = result;

            // If GetColumns throws, or returns null so that reading Length throws, the catch
            // leaves retColCount at 0 and fieldNames becomes an empty array instead of the
            // constructor failing.
            IColumnInfo[] columns = null;
            int retColCount = 0;
            try
            {
                columns = reader.GetColumns();
                retColCount = columns.Length;
            }
            catch (System.Exception)
            {
            }
            fieldNames = new string[retColCount];
            for (int i = 0; i < retColCount; i++)
            {
                fieldNames[i] = columns[i].mf();
            }
        }

        /// <summary>
        /// Reads the reader's columns again on every call and returns the index of the first column
        /// whose name passes LikeMatcher.M together with the label; a null reader, no match or any
        /// exception gives -1.
        /// </summary>
        public override int GetOrdinal(string label)
        {
            if (reader == null)
            {
                return -1;
            }
            try
            {
                IColumnInfo[] metadata = reader.GetColumns();
                int num1 = metadata == null ? 0 : metadata.Length;
                for (int i = 0; i < num1; i++)
                {
                    IColumnInfo column = metadata[i];
                    if (LikeMatcher.M(label, column.mf()))
                    {
                        return i;
                    }
                }
            }
            catch (System.Exception)
            {
            }

            return -1;
        }

        public override bool MoveNext()
        {
            if (reader != null)
            {
                try
                {
                    // Reports the reader's HasRows result; any exception counts as no further
                    // rows.
                    return reader.HasRows();
                }
                catch (System.Exception) { /* No Action */ }
            }
            return false;
        }
        public override string[] GetFieldNames()
        {
            return fieldNames;
        }

        public override string[] GetAltNames()
        {
            return null;
        }
        public override int GetFieldCount()
        {
            throw ErrorFactory2.g("NotImplemented", "This feature is not yet implemented.");
        }
        public override bool IsNull(int index)
        {
            if (reader != null)
            {
                try
                {
                    reader.GetValue(index);
                }
                catch (CursorException) {
                    return false;
                }
                catch (System.Exception sqle)
                {
                    // CursorException maps to false above; any other failure is rethrown as
                    // CdcException, with the original exception passed along.
                    throw new CdcException("", StringUtil.jE(sqle), sqle);
                }
                return true;
            }
            return false;
        }
        public override string GetText(int index)
        {
            if (reader != null)
            {
                try
                {
                    return (string)reader.GetMappedValue(index, 16);
                }
                catch (CursorException) {
                    return null;
                }
                catch (System.Exception sqle)
                {
                    throw new CdcException("", StringUtil.jE(sqle), sqle);
                }
            }
            return null;
        }
        public override int ReadBytes(int index, byte[] b, int offset, int count)
        {
            throw ErrorFactory2.g("", "Not Implemented.");
        }
        public override void Release()
        {
            // Each step has its own catch, so a failure while closing the reader, including a null
            // reader, still lets the cursor be reset.
            try
            {
                reader.Close();
            }
            catch (System.Exception)
            {
            }
            try
            {
                cursor.Reset();
            }
            catch (System.Exception)
            {
            }
        }
    }
}
