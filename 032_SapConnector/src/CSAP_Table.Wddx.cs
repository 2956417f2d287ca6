/*
 * Keeps a table's column layout and row storage, and converts rows between flat byte buffers and
 * per-column fields. Columns are described by six parallel lists, and rows live either in m_vRows
 * as ResultRowEntry objects or, when m_bIsStructureType is set, in m_vCachedRows as plain
 * ByteBuffer objects. SetRowData slices a byte row into columns by offset and length. GetRowBytes
 * rebuilds a byte row with alignment, per-type encoding and trailing fill; in the cached mode,
 * both of these methods read or replace the stored buffer whole. m_u32Tag and m_bRawData shape new
 * rows as well as the integer and string byte forms.
 */
namespace SapConnector
{
    using System;

    internal sealed partial class TableParameter
    {
        /// <summary>
        /// Target length of a byte row. GetRowBytes fills shorter rows with 0x20 up to this length,
        /// and zero means no fill.
        /// </summary>
        private int m_u32LineLength;
        /// <summary>
        /// Set by SetEncoding. It is passed to MarshalHelper for codes 8 and 9 and handed to every
        /// row BuildRowBuffer creates.
        /// </summary>
        private int m_u32Tag = 0;
        /// <summary>
        /// Set by SetBigEndian. GetRowBytes uses it to choose the string byte form and integer
        /// layout, and new rows receive it as well.
        /// </summary>
        private bool m_bRawData = false;
        /// <summary>
        /// Set by SetStreaming. When true, rows are ByteBuffer entries in m_vCachedRows, and the
        /// column lists are not used to build or read them.
        /// </summary>
        private bool m_bIsStructureType;
        private string m_csTableName = "";
        private ObjectList m_vRows = new ObjectList();
        private ObjectList m_vCachedRows = new ObjectList();
        private string m_csTableType = "";
        /// <summary>
        /// Native table or structure handle. BindTableParameter and ExtractTableParameter fill it,
        /// and SetHandle sets it from outside.
        /// </summary>
        private IntPtr m_oHandler = IntPtr.Zero;
        /// <summary>
        /// Entry i of each of these six lists describes column i; AddColumnDefinition appends to
        /// all of them together.
        /// </summary>
        private ColumnList m_vColumnNames = new ColumnList();
        private ColumnList m_vColumnSizes = new ColumnList();
        private ColumnList m_vColumnScales = new ColumnList();
        private ColumnList m_vColumnTypes = new ColumnList();
        private ColumnList m_vColumnFlags = new ColumnList();
        private ColumnList m_vColumnAliases = new ColumnList();

        /// <summary>
        /// Works on m_vCachedRows in the cached mode and on m_vRows otherwise. When the list's Y()
        /// is at least u32Idx, it calls x(u32Idx); then it calls BuildRowBuffer while Y() is below
        /// u32Idx, for example three times for u32Idx 3 when Y() starts at 0. Returns 0.
        /// </summary>
        internal int EnsureRowCount(int u32Idx)
        {
            if (!this.m_bIsStructureType)
            {
                if (u32Idx <= this.m_vRows.Y())
                {
                    this.m_vRows.x(u32Idx);
                }
                while (this.m_vRows.Y() < u32Idx)
                {
                    this.BuildRowBuffer();
                }
            }
            else
            {
                if (u32Idx <= this.m_vCachedRows.Y())
                {
                    this.m_vCachedRows.x(u32Idx);
                }
                while (this.m_vCachedRows.Y() < u32Idx)
                {
                    this.BuildRowBuffer();
                }
            }
            return 0;
        }

        internal int SetEncoding(int u32NumFormat)
        {
            this.m_u32Tag = u32NumFormat;
            return 0;
        }

        internal int SetBigEndian(bool bFormat)
        {
            this.m_bRawData = bFormat;
            return 0;
        }

        /// <summary>
        /// Throws for a negative index and for any index at or above GetRowCount(), which counts
        /// the list the current mode uses.
        /// </summary>
        internal int ValidateRowIndex(int uRowIndex)
        {
            if ((uRowIndex < 0) || (uRowIndex >= this.GetRowCount()))
            {
                throw new RfcException2(0x1b0, "Invalid Row Index.");
            }
            return 0;
        }

        /// <summary>
        /// Splits a flat byte row into the columns of row uRowIndex. Column i's bytes start at
        /// offset GetColumnSize(i) and span GetColumnScale(i). With bIsUnicodeToAnsi, both numbers
        /// are doubled and the slice is decoded as a string before it is stored. In the cached mode
        /// the bytes go to SetClientRow instead.
        /// </summary>
        public int SetRowData(int uRowIndex, byte[] abyData, RfcConnection2 oConverter, bool bUnicode, bool bIsUnicodeToAnsi)
        {
            if (this.m_bIsStructureType)
            {
                return this.SetClientRow(uRowIndex, abyData);
            }
            int num = 0;
            ByteBuffer2 body = new ByteBuffer2();
            this.ValidateRowIndex(uRowIndex);
            body.j(abyData);
            ResultRowEntry csapRow = (ResultRowEntry)this.m_vRows.M(uRowIndex);
            // An empty input calls csapRow.H() and returns before the column count is checked, so
            // an empty row is accepted even with no columns defined.
            if (body.e() == 0)
            {
                csapRow.H();
                return num;
            }
            csapRow.j();
            if (this.GetColumnCount() == 0)
            {
                throw new RfcException2(0x1fc, "Internal error: Missing column information.");
            }
            for (int i = 0; i < this.GetColumnCount(); i++)
            {
                ByteBuffer2 body2 = new ByteBuffer2();
                int offset = this.GetColumnSize(i);
                int length = this.GetColumnScale(i);
                if (bIsUnicodeToAnsi)
                {
                    offset *= 2;
                    length *= 2;
                }
                // There are three cases: the whole slice fits, the buffer ends inside the slice,
                // or it ends before the offset. With offset 10 and length 4, a body.e() of 14
                // passes 4 bytes, 12 passes the 2 that remain, and 8 calls body2.I().
                if (body.e() >= (offset + length))
                {
                    body2.l(body.Yn(offset), length);
                }
                else if (body.e() > offset)
                {
                    body2.l(body.Yn(offset), body.e() - offset);
                }
                else
                {
                    body2.I();
                }
                if (bIsUnicodeToAnsi)
                {
                    string a = MarshalHelper.DecodeString(body2.R(), 0, body2.e(), true);
                    body2.j(CertificateEncoder.vw(a));
                }
                // GetColumnSize(i) goes last here, matching the argument order BuildRowBuffer uses
                // when it creates the row.
                csapRow.f(this.GetColumnName(i), this.GetColumnScale(i), this.GetColumnType(i), this.GetColumnFlags(i), this.GetColumnSize(i), body2.R(), oConverter, bUnicode);
            }
            return num;
        }

        /// <summary>
        /// Passes the bytes from GetRowBytes to outText.j and returns whatever that call gives
        /// back.
        /// </summary>
        public int WriteRowTo(int uRowIndex, RfcTraceBuilder outText, RfcConnection2 oConverter)
        {
            return outText.j(this.GetRowBytes(uRowIndex, oConverter));
        }

        /// <summary>
        /// Rebuilds row uRowIndex as bytes, column by column. Each column is encoded by its type
        /// code and fitted to GetColumnScale(i), after the alignment fill and before the
        /// line-length fill. In the cached mode the stored buffer is returned instead.
        /// </summary>
        public byte[] GetRowBytes(int uRowIndex, RfcConnection2 oConverter)
        {
            if (this.m_bIsStructureType)
            {
                return this.GetClientRowBytes(uRowIndex);
            }
            ByteBuffer csapRow = new ByteBuffer();
            this.ValidateRowIndex(uRowIndex);
            ResultRowEntry row2 = (ResultRowEntry)this.m_vRows.M(uRowIndex);
            if (row2 == null)
            {
                throw new RfcException2(0x1fc, "Error indexing row in GetRowData.");
            }
            ByteBuffer2 body = new ByteBuffer2();
            for (int i = 0; i < this.GetColumnCount(); i++)
            {
                RfcField column = (RfcField)row2.q().M(i);
                if (column == null)
                {
                    throw new RfcException2(0x1fc, "Error building row from column data.");
                }
                body.j(column.rawValue);
                // Fills with zero bytes until the buffer reaches the field alignment.
                while (csapRow.GetLength() < column.GetAlignment())
                {
                    csapRow.AppendByte(0);
                }
                switch (this.GetColumnType(i))
                {
                    // Codes 8 and 9 are encoded by MarshalHelper using m_u32Tag and m_bRawData.
                    // Code 10 is a single byte from an unchecked cast, so 300 becomes 44.
                    case 8:
                        csapRow.Append(MarshalHelper.GetInt32Bytes(body.f(), this.m_u32Tag, this.m_bRawData));
                        break;

                    case 9:
                        csapRow.Append(MarshalHelper.GetInt16Bytes((short) body.f(), this.m_u32Tag, this.m_bRawData));
                        break;

                    case 10:
                        {
                            byte[] buffer = new byte[1];
                            buffer[0] = (byte) body.f();
                            csapRow.Append(buffer);
                            break;
                        }
                    // Code 7 text that double.Parse rejects is written as 0.0.
                    case 7:
                    {
                        double d = 0.0;
                        try
                        {
                            d = double.Parse(body.o());
                        }
                        catch (Exception)
                        {
                        }
                        csapRow.Append(MarshalHelper.GetDoubleBytes(d));
                        break;
                    }
                    // Codes 1 and 3 ('D' and 'T'): with m_bRawData set, the text is re-encoded
                    // through GetStringBytes with true. Then, when body.e() is above the scale, Yq
                    // gets the scale, and while it is below, the encoded "0" is passed to Y.
                    case 1:
                    case 3:
                        {
                            if (this.m_bRawData)
                            {
                                body.H(CertificateEncoder.vG(body.R()));
                                body.j(MarshalHelper.GetStringBytes(body.o(), true));
                            }
                            if (body.e() > this.GetColumnScale(i))
                            {
                                body.Yq(this.GetColumnScale(i));
                            }
                            while (body.e() < this.GetColumnScale(i))
                            {
                                body.Y(MarshalHelper.GetStringBytes("0", this.m_bRawData));
                            }
                            csapRow.Append(body.R());
                            break;
                        }
                    // Code 6 ('N') puts its zeros in outBuf ahead of the current text, so with
                    // scale 5 the text 42 becomes 00042. In raw mode, half the shortfall is the
                    // count of encoded "0" pieces: scale 10 with a body.e() of 6 gives 2.
                    case 6:
                        {
                            if (this.m_bRawData)
                            {
                                body.H(CertificateEncoder.vG(body.R()));
                                body.j(MarshalHelper.GetStringBytes(body.o(), true));
                            }
                            if (body.e() > this.GetColumnScale(i))
                            {
                                body.Yq(this.GetColumnScale(i));
                            }
                            if (body.e() < this.GetColumnScale(i))
                            {
                                RfcTraceBuilder outBuf = new RfcTraceBuilder();
                                if (!this.m_bRawData)
                                {
                                    outBuf.x(this.GetColumnScale(i) - body.e(), '0');
                                }
                                else
                                {
                                    int num5 = (this.GetColumnScale(i) - body.e()) / 2;
                                    for (int j = 0; j < num5; j++)
                                    {
                                        outBuf.I(MarshalHelper.GetStringBytes("0", true));
                                    }
                                }
                                outBuf.e(body.o());
                                body.f(outBuf);
                            }
                            csapRow.Append(body.R());
                            break;
                        }
                    // Codes 0, 0x1c and 0x1d are handled like codes 1 and 3, but the fill is the
                    // encoded space instead of "0".
                    case 0:
                    case 0x1c:
                    case 0x1d:
                        {
                            if (this.m_bRawData)
                            {
                                body.H(CertificateEncoder.vG(body.R()));
                                body.j(MarshalHelper.GetStringBytes(body.o(), true));
                            }
                            if (body.e() > this.GetColumnScale(i))
                            {
                                body.Yq(this.GetColumnScale(i));
                            }
                            while (body.e() < this.GetColumnScale(i))
                            {
                                body.Y(MarshalHelper.GetStringBytes(" ", this.m_bRawData));
                            }
                            csapRow.Append(body.R());
                            break;
                        }
                    // Code 2 ('P'): empty text is replaced by "0". ConvertBcdToChar then writes
                    // into a buffer of column.GetLength() bytes, and that buffer is what goes into
                    // the row, whatever the length of the text.
                    case 2:
                    {
                        if (body.e() == 0)
                        {
                            body.H("0");
                        }
                        if (this.m_bRawData)
                        {
                            body.j(MarshalHelper.GetStringBytes(body.o(), true));
                        }
                        byte[] abyData = new byte[column.GetLength()];
                        oConverter.ConvertBcdToChar(body.R(), body.e(), ref column.app, abyData, abyData.Length);
                        csapRow.Append(abyData);
                        break;
                    }
                    // Every other code, 4 ('X') included, passes '\0' to body.g while body.e() is
                    // below the scale, and is never cut.
                    default:
                        while (body.e() < this.GetColumnScale(i))
                        {
                            body.g('\0');
                        }
                        csapRow.Append(body.R());
                        break;
                }
            }
            // Pads the tail with 0x20 bytes up to the line length.
            while (csapRow.GetLength() < this.GetLineLength())
            {
                csapRow.AppendByte(0x20);
            }
            return csapRow.ToArray();
        }

        /// <summary>
        /// Cached-mode row read: returns ToArray of the ByteBuffer stored at uRowIndex.
        /// </summary>
        public byte[] GetClientRowBytes(int uRowIndex)
        {
            if (uRowIndex >= this.m_vCachedRows.Y())
            {
                throw new RfcException2(0x1fc, "Error indexing row in GetRowData.");
            }
            ByteBuffer csapRow = (ByteBuffer)this.m_vCachedRows.d(uRowIndex);
            return csapRow.ToArray();
        }

        /// <summary>
        /// Cached-mode row write: AssignAll puts abyData into the buffer already at uRowIndex. The
        /// row must exist first, for example from BuildRowBuffer.
        /// </summary>
        public int SetClientRow(int uRowIndex, byte[] abyData)
        {
            if (uRowIndex >= this.m_vCachedRows.Y())
            {
                throw new RfcException2(0x1fc, "Error indexing row in GetRowData.");
            }
            ByteBuffer csapRow = (ByteBuffer)this.m_vCachedRows.d(uRowIndex);
            csapRow.AssignAll(abyData);
            return 0;
        }
    }
}
