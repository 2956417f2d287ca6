/*
 * Defines a table's columns and creates and counts its rows. Column definitions come in through
 * AddColumn, AddTypedColumn or AddColumnDefinition, and type letters are mapped to the numeric
 * codes the row code switches on. BuildRowBuffer adds one empty row in the current storage mode,
 * and ReadRow builds a row and then fills it from bytes.
 */
namespace SapConnector
{
    using System;

    internal sealed partial class TableParameter : IRecordSource
    {
        /// <summary>
        /// Maps a type letter to its code, for example 'I' to 8 and both 'u' and 'v' to 0x11.
        /// Letters are case-sensitive, and any other char gives -1, which AddTypedColumn stores
        /// unchanged.
        /// </summary>
        public static int GetTypeCode(char chType)
        {
            switch (chType)
            {
                case 'C':
                    return 0;

                case 'D':
                    return 1;

                case 'F':
                    return 7;

                case 'I':
                    return 8;

                case 'N':
                    return 6;

                case 'P':
                    return 2;

                case 'T':
                    return 3;

                case 'X':
                    return 4;

                case 'b':
                    return 10;

                case 'g':
                    return 0x1d;

                case 'h':
                    return 5;

                case 's':
                    return 9;

                case 'u':
                case 'v':
                    return 0x11;

                case 'y':
                    return 30;
            }
            return -1;
        }

        public TableParameter()
        {
            this.Reset();
        }

        /// <summary>
        /// Clears rows, cached rows, layout, names, flags and aliases so the object can be refilled.
        /// Returns 0.
        /// </summary>
        public int Reset()
        {
            // m_bIsStructureType and m_oHandler are not changed here, so a reset keeps the storage
            // mode and the native handle.
            this.m_u32LineLength = 0;
            this.m_vRows.Clear();
            this.m_vColumnNames.H();
            this.m_vColumnSizes.H();
            this.m_vColumnScales.H();
            this.m_vColumnTypes.H();
            this.m_vColumnFlags.H();
            this.m_vColumnAliases.H();
            this.m_u32Tag = 0;
            this.m_bRawData = false;
            this.m_vCachedRows.Clear();
            this.m_csTableName = "";
            this.m_csTableType = "";
            return 0;
        }

        /// <summary>
        /// Chooses the storage mode that BuildRowBuffer, GetRowCount, SetRowData and GetRowBytes
        /// follow. Rows built earlier stay in the list they were built in.
        /// </summary>
        public int SetStreaming(bool bStreaming)
        {
            this.m_bIsStructureType = bStreaming;
            return 0;
        }

        /// <summary>
        /// Negative lengths throw, while zero is accepted and means GetRowBytes adds no trailing
        /// fill.
        /// </summary>
        public int SetLineLength(int u32LineLength)
        {
            if (u32LineLength < 0)
            {
                throw new RfcException2(-1, "Invalid table line length.");
            }
            this.m_u32LineLength = u32LineLength;
            return 0;
        }

        public int SetTableName(string csTableName)
        {
            this.m_csTableName = csTableName;
            return 0;
        }

        public int GetLineLength()
        {
            return this.m_u32LineLength;
        }

        public string GetTableName()
        {
            return this.m_csTableName;
        }

        public string GetTypeName()
        {
            return this.m_csTableType;
        }

        public int SetTypeName(string csTableType)
        {
            this.m_csTableType = csTableType;
            return 0;
        }

        public IntPtr GetHandle()
        {
            return this.m_oHandler;
        }

        public int SetHandle(IntPtr hHandle)
        {
            this.m_oHandler = hHandle;
            return 0;
        }

        /// <summary>
        /// Adds a column with flags 0 and an empty alias.
        /// </summary>
        public int AddColumn(string csName, int u32Size, int u32Scale, char chType)
        {
            return this.AddTypedColumn(csName, u32Size, u32Scale, 0, chType, "");
        }

        public int AddTypedColumn(string csName, int u32Size, int u32Scale, int u32Flags, char chType, string csAlias)
        {
            return this.AddColumnDefinition(csName, u32Size, u32Scale, u32Flags, GetTypeCode(chType), csAlias);
        }

        /// <summary>
        /// Appends to all six column lists, so column i is entry i in each. Duplicate names are not
        /// checked. Returns 0.
        /// </summary>
        public int AddColumnDefinition(string csName, int u32Size, int u32Scale, int u32Flags, int u32Type, string csAlias)
        {
            int num = 0;
            this.m_vColumnNames.o(csName);
            this.m_vColumnSizes.M(u32Size);
            this.m_vColumnScales.M(u32Scale);
            this.m_vColumnTypes.M(u32Type);
            this.m_vColumnFlags.M(u32Flags);
            this.m_vColumnAliases.o(csAlias);
            return num;
        }

        public string GetColumnName(int u32Idx)
        {
            return this.m_vColumnNames.g(u32Idx);
        }

        public int GetColumnSize(int u32Idx)
        {
            return this.m_vColumnSizes.j(u32Idx);
        }

        public int GetColumnScale(int u32Idx)
        {
            return this.m_vColumnScales.j(u32Idx);
        }

        public int GetColumnType(int u32Idx)
        {
            return this.m_vColumnTypes.j(u32Idx);
        }

        public int GetColumnFlags(int u32Idx)
        {
            return this.m_vColumnFlags.j(u32Idx);
        }

        public string GetColumnAlias(int u32Idx)
        {
            return this.m_vColumnAliases.g(u32Idx);
        }

        public int GetColumnAliasSize(int u32Idx)
        {
            return this.m_vColumnAliases.R(u32Idx);
        }

        /// <summary>
        /// The column count comes from the names list alone.
        /// </summary>
        public int GetColumnCount()
        {
            return this.m_vColumnNames.w();
        }

        /// <summary>
        /// Adds one empty row. In the cached mode that is a new ByteBuffer. Otherwise it is a
        /// ResultRowEntry that receives m_bRawData, m_u32Tag and, for each current column, its
        /// name, scale, type, flags and size.
        /// </summary>
        public int BuildRowBuffer()
        {
            if (this.m_bIsStructureType)
            {
                this.m_vCachedRows.Add(new ByteBuffer());
                return 0;
            }
            int num = 0;
            ResultRowEntry row = new ResultRowEntry();
            row.v(this.m_bRawData);
            row.w(this.m_u32Tag);
            for (int i = 0; i < this.GetColumnCount(); i++)
            {
                row.w(this.GetColumnName(i), this.GetColumnScale(i), this.GetColumnType(i), this.GetColumnFlags(i), this.GetColumnSize(i));
            }
            this.m_vRows.g(row);
            return num;
        }

        /// <summary>
        /// Uses bUnicode true and bIsUnicodeToAnsi false.
        /// </summary>
        public int ReadRow(byte[] abyData, RfcConnection2 oConverter)
        {
            return this.ReadRowCore(abyData, oConverter, true, false);
        }

        /// <summary>
        /// Adds a row and fills it from abyData. The index GetRowCount() - 1 works because
        /// BuildRowBuffer has just added that row to the list GetRowCount counts.
        /// </summary>
        public int ReadRowCore(byte[] abyData, RfcConnection2 oConverter, bool bUnicode, bool bIsUnicodeToAnsi)
        {
            int num = 0;
            this.BuildRowBuffer();
            this.SetRowData(this.GetRowCount() - 1, abyData, oConverter, bUnicode, bIsUnicodeToAnsi);
            return num;
        }

        /// <summary>
        /// Counts m_vCachedRows in the cached mode and m_vRows otherwise.
        /// </summary>
        internal int GetRowCount()
        {
            if (this.m_bIsStructureType)
            {
                return this.m_vCachedRows.Y();
            }
            return this.m_vRows.Y();
        }
    }
}
