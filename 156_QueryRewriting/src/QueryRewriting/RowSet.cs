/*
 * Collects RfcParameter entries in a RowValues and gives index-checked access to their fields, by
 * position or by name. The current rowId and flag are copied into each entry when it is added.
 * SetRowId and SetFlag must therefore be called before AddRow or AddRowWithBlob to affect that
 * entry. Most methods return 0. ValidateColumn returns 432 for an out-of-range index; the getters
 * turn that into a default value, while GetBlob and the Bind methods throw DataException.
 */
using System;
namespace QueryRewriting
{
    internal class RowSet
    {
        /// <summary>
        /// Passed by value at add time, so later changes leave entries that are already added
        /// unchanged.
        /// </summary>
        private int rowId;
        private bool flag;
        private RowValues rows = new RowValues();
        public RowSet()
        {
            rowId = 0;
            flag = false;
        }

        /// <summary>
        /// Only the rows are cleared; rowId and flag keep their values.
        /// </summary>
        public int Reset()
        {
            Clear();
            return 0;
        }

        public int SetRowId(int value)
        {
            rowId = value;
            return 0;
        }

        public int SetFlag(bool value)
        {
            flag = value;
            return 0;
        }

        public int AddRow(string name, int typeCode, int length, int decimals, int offset)
        {
            RfcParameter parameter = new RfcParameter();
            parameter.Initialize(name, typeCode, length, rowId, decimals, offset, flag);
            rows.p(parameter);
            return 0;
        }

        /// <summary>
        /// Like AddRow, but the parameter is built by ConvertAndStore. That call also receives the
        /// data bytes, their length, the client and the convert switch.
        /// </summary>
        public int AddRowWithBlob(string name, int typeCode, int length, int decimals, int offset, byte[] data, int dataLength, RfcClient client, bool convert)
        {
            RfcParameter parameter = new RfcParameter();
            parameter.ConvertAndStore(name, typeCode, length, rowId, decimals, offset, flag, data, dataLength, client, convert);
            rows.p(parameter);
            return 0;
        }

        public RowValues GetRows()
        {
            return rows;
        }

        /// <summary>
        /// Every stored item is cast to RfcParameter. Each one gets an empty string with limit 0
        /// and empty text.
        /// </summary>
        public int FinalizeRows()
        {
            for (int index = 0; index < rows.p(); index++)
            {
                RfcParameter parameter = (RfcParameter)rows.F(index);
                parameter.SetStringLimited("", 0);
                parameter.SetText("");
            }
            return 0;
        }

        public int Clear()
        {
            rows.Clear();
            return 0;
        }

        /// <summary>
        /// Valid range is 0 to RowCount() - 1. With 3 rows, index 3 or -1 gives 432.
        /// </summary>
        public int ValidateColumn(int index)
        {
            return index >= 0 && index < this.RowCount() ? 0 : 432;
        }

        public int RowCount()
        {
            return rows.p();
        }

        /// <summary>
        /// Returns the parameter's name, or "" for a bad index or null entry. The name lookups
        /// compare against this value.
        /// </summary>
        public string GetText(int index)
        {
            if (ValidateColumn(index) != 0)
            {
                return "";
            }
            RfcParameter parameter = (RfcParameter)rows.F(index);
            return parameter == null ? "" : parameter.GetName();
        }

        public int GetInt(int index)
        {
            if (ValidateColumn(index) != 0)
            {
                return 0;
            }
            RfcParameter parameter = (RfcParameter)rows.F(index);
            return parameter == null ? 0 : parameter.GetTypeCode();
        }

        /// <summary>
        /// Returns the parameter's GetMaxLength value, or -1 for a bad index or null entry.
        /// </summary>
        public int GetColumnType(int index)
        {
            if (ValidateColumn(index) != 0)
            {
                return -1;
            }
            RfcParameter parameter = (RfcParameter)rows.F(index);
            return parameter == null ? -1 : parameter.GetMaxLength();
        }

        /// <summary>
        /// Returns the parameter's GetIndex value, or -1 when the index or entry is invalid.
        /// </summary>
        public int GetColumnSize(int index)
        {
            if (ValidateColumn(index) != 0)
            {
                return -1;
            }
            RfcParameter parameter = (RfcParameter)rows.F(index);
            return parameter == null ? -1 : parameter.GetIndex();
        }

        /// <summary>
        /// An invalid index throws instead of returning a default, but a null entry still gives
        /// null.
        /// </summary>
        public byte[] GetBlob(int index)
        {
            if (ValidateColumn(index) != 0)
            {
                throw new DataException(432, "Invalid column index.");
            }
            RfcParameter parameter = (RfcParameter)rows.F(index);
            return parameter == null ? null : parameter.GetData();
        }

        /// <summary>
        /// Linear search by name. When names repeat, the first match wins; null comes back when
        /// nothing matches.
        /// </summary>
        public byte[] GetBlobByName(string name)
        {
            for (int index = 0; index < this.RowCount(); index++)
            {
                if (name.Equals(GetText(index)))
                {
                    return this.GetBlob(index);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the parameter's GetBufferOffset value, or 0 for a bad index or null entry.
        /// </summary>
        public int GetFlags(int index)
        {
            if (ValidateColumn(index) != 0)
            {
                return 0;
            }
            RfcParameter parameter = (RfcParameter)rows.F(index);
            return parameter == null ? 0 : parameter.GetBufferOffset();
        }

        /// <summary>
        /// Code 432 marks an index out of range and 508 a null entry. With setText true, SetText
        /// runs before SetString, and SetString's return value is passed back.
        /// </summary>
        public int BindText(int index, string value, bool setText)
        {
            if (ValidateColumn(index) != 0)
            {
                throw new DataException(432, "Invalid column index.");
            }
            RfcParameter parameter = (RfcParameter)rows.F(index);
            if (parameter == null)
            {
                throw new DataException(508, "Invalid column index.");
            }
            if (setText)
            {
                parameter.SetText(value);
            }
            return parameter.SetString(value);
        }

        public int BindInt(int index, int value)
        {
            if (ValidateColumn(index) != 0)
            {
                throw new DataException(432, "Invalid column index.");
            }
            RfcParameter parameter = (RfcParameter)rows.F(index);
            if (parameter == null)
            {
                throw new DataException(508, "Invalid column index.");
            }
            return parameter.SetIndex(value);
        }

        /// <summary>
        /// Works like GetBlobByName, but gives "" when no name matches; otherwise the blob is
        /// passed to EncodingHelper.E.
        /// </summary>
        public string GetTextByName(string name)
        {
            for (int index = 0; index < this.RowCount(); index++)
            {
                if (name.Equals(GetText(index)))
                {
                    return EncodingHelper.E(this.GetBlob(index));
                }
            }
            return "";
        }
    }
}
