/*
 * Moves rows between this table object and native function-call handles, and turns those rows into
 * tag-shaped text or rebuilds them from parsed text. BindTableParameter gets or creates a table or
 * structure handle on an interface, and FillRowValues pushes each column through a setter chosen
 * by type code. ExtractTableParameter walks the handle's rows, and ReadRowValues pulls each column
 * back into its RfcField. Columns of types 5 and 0x11 recurse into another TableParameter, looked
 * up on the RfcConnection by index, so nested tables take the same path; WriteElement and
 * ExportRows or ExportSoapBody handle the text side row by row and column by column.
 */
namespace SapConnector
{
    using System;

    internal sealed partial class TableParameter
    {
        /// <summary>
        /// Writes this object's rows into a native parameter. With bReceive false the handle is
        /// fetched from hInterface by m_csTableName, through GetTable when bIsInput is set and
        /// through GetStructure otherwise. With bReceive true a new handle is built from the type
        /// description of m_csTableType and attached under the name csTableType. In both cases the
        /// local named zero ends up holding the handle that rows are written to. Each native call
        /// is checked on both its return code and err.Q, and a failure throws what
        /// BuildNetWeaverException returns.
        /// </summary>
        public void BindTableParameter(string csFType, string csFName, RfcConnection oFunHelper, IntPtr hInterface, bool bReceive, string csTableType, bool bIsInput)
        {
            long num;
            IntPtr zero = IntPtr.Zero;
            RfcConnection2.RfcReturnCode vt_res_info = RfcConnection2.RfcReturnCode.RFC_OK;
            ErrorTypes.ErrorInfo err = new ErrorTypes.ErrorInfo();
            if (!bReceive)
            {
                if (bIsInput)
                {
                    vt_res_info = oFunHelper.GetTable(csFType, csFName, this.m_csTableType, hInterface, this.m_csTableName, ref zero, ref err);
                    if (((vt_res_info != RfcConnection2.RfcReturnCode.RFC_OK) || (err.Q != RfcConnection2.RfcReturnCode.RFC_OK)) || (zero == IntPtr.Zero))
                    {
                        throw oFunHelper.BuildNetWeaverException(0x328, "Can't get table parameter handle, table name: " + this.m_csTableName + ".", ref err);
                    }
                }
                else
                {
                    vt_res_info = oFunHelper.GetStructure(csFType, csFName, this.m_csTableType, hInterface, this.m_csTableName, ref zero, ref err);
                    if (((vt_res_info != RfcConnection2.RfcReturnCode.RFC_OK) || (err.Q != RfcConnection2.RfcReturnCode.RFC_OK)) || (zero == IntPtr.Zero))
                    {
                        throw oFunHelper.BuildNetWeaverException(0x328, "Can't get structure parameter handle, structure name: " + this.m_csTableName + ".", ref err);
                    }
                }
                // Keeps the fetched handle so that the structure branch at the end, which fills
                // m_oHandler directly, targets the same handle the table branch uses through zero.
                this.m_oHandler = zero;
            }
            else
            {
                // The caller must name the target here, because csTableType becomes m_csTableName
                // and is the name the new handle is attached under; null or empty throws before
                // any native call is made.
                if ((csTableType == null) || (csTableType.Length == 0))
                {
                    throw new RfcException2(0x322, "Please set table name so that the table could be set as a table cell value or a parameter value, table type: " + this.m_csTableType + ".");
                }
                this.m_csTableName = csTableType;
                // The type description comes from m_csTableType and the connection handle, not
                // from hInterface, so m_csTableType has to be set before a receive-side bind.
                IntPtr intPtr = oFunHelper.GetTypeDesc(csFType, oFunHelper.ConnectionHandle, this.m_csTableType, ref err);
                if ((err.Q != RfcConnection2.RfcReturnCode.RFC_OK) || (intPtr == IntPtr.Zero))
                {
                    throw oFunHelper.BuildNetWeaverException(0x328, "Can't get table parameter type, data type: " + this.m_csTableType + ".", ref err);
                }
                // bIsInput picks table versus structure here as well: a structure gets a fresh
                // handle from CreateStructure and is attached with SetStructure, while a table
                // gets one from CloneStructure and is attached with SetTable.
                if (!bIsInput)
                {
                    this.m_oHandler = oFunHelper.CreateStructure(intPtr, ref err);
                    if ((err.Q != RfcConnection2.RfcReturnCode.RFC_OK) || (this.m_oHandler == IntPtr.Zero))
                    {
                        throw oFunHelper.BuildNetWeaverException(0x328, "Can't create structure handler, data type: " + this.m_csTableType + ".", ref err);
                    }
                    // zero is pointed at the new handle so that the row-writing code below uses
                    // the same variable whichever branch ran.
                    zero = this.m_oHandler;
                    vt_res_info = oFunHelper.SetStructure(csFType, csFName, this.m_csTableType, hInterface, this.m_csTableName, zero, ref err);
                    if ((vt_res_info != RfcConnection2.RfcReturnCode.RFC_OK) || (err.Q != RfcConnection2.RfcReturnCode.RFC_OK))
                    {
                        throw oFunHelper.BuildNetWeaverException(0x322, "Error when setting structure handle, table name: " + this.m_csTableName + ".", ref err);
                    }
                }
                else
                {
                    this.m_oHandler = oFunHelper.CloneStructure(intPtr, ref err);
                    if ((err.Q != RfcConnection2.RfcReturnCode.RFC_OK) || (this.m_oHandler == IntPtr.Zero))
                    {
                        throw oFunHelper.BuildNetWeaverException(0x328, "Can't create table handler, table type: " + this.m_csTableType + ".", ref err);
                    }
                    zero = this.m_oHandler;
                    vt_res_info = oFunHelper.SetTable(csFType, csFName, this.m_csTableType, hInterface, this.m_csTableName, zero, ref err);
                    if ((vt_res_info != RfcConnection2.RfcReturnCode.RFC_OK) || (err.Q != RfcConnection2.RfcReturnCode.RFC_OK))
                    {
                        throw oFunHelper.BuildNetWeaverException(0x322, "Error when setting table handler, table name: " + this.m_csTableName + ".", ref err);
                    }
                }
            }
            // Tables are written from scratch. DeleteAllRows runs first so rows already in the
            // handle are not kept, then num runs from 0 while it is below m_vRows.Y(), appending
            // one native row on each pass and filling it from m_vRows.M(num). When m_vRows.Y() is
            // 0 the handle is just left empty.
            if (bIsInput)
            {
                vt_res_info = oFunHelper.DeleteAllRows(csFType, this.m_csTableName, zero, ref err);
                if ((vt_res_info != RfcConnection2.RfcReturnCode.RFC_OK) || (err.Q != RfcConnection2.RfcReturnCode.RFC_OK))
                {
                    throw oFunHelper.BuildNetWeaverException(0x322, "Error when deleting data in table parameter, table name: " + this.m_csTableName + ".", ref err);
                }
                for (num = 0L; num < this.m_vRows.Y(); num += 1L)
                {
                    // AppendNewRow returns the handle of the row the values go into; a zero handle
                    // counts as a failure, just like a bad err.Q.
                    IntPtr ptrRow = oFunHelper.AppendNewRow(csFType, this.m_csTableName, zero, ref err);
                    if ((ptrRow == IntPtr.Zero) || (err.Q != RfcConnection2.RfcReturnCode.RFC_OK))
                    {
                        throw oFunHelper.BuildNetWeaverException(0x328, "Error creating row in table type parameter, table name: " + this.m_csTableName + ".", ref err);
                    }
                    ResultRowEntry csapRow = (ResultRowEntry)this.m_vRows.M((int)num);
                    this.FillRowValues(csFType, (int)num, oFunHelper, csapRow, ptrRow);
                }
            }
            else
            {
                // A structure has a single row, so only m_vRows.M(0) is written, and it goes
                // straight into m_oHandler rather than into an appended row.
                ResultRowEntry csapRow2 = (ResultRowEntry)this.m_vRows.M(0);
                this.FillRowValues(csFType, 0, oFunHelper, csapRow2, this.m_oHandler);
            }
        }

        /// <summary>
        /// Writes the columns of one row entry into the native row ptrRow. For each i below
        /// oCSAP_Row.g(), str2 from oCSAP_Row.d(i) is passed as the field name, and dataType from
        /// oCSAP_Row.j(i) picks the setter. The case values line up with the codes GetTypeCode
        /// returns. Any setter failure throws with the table name and the column name.
        /// </summary>
        private void FillRowValues(string csFType, int u32RowIdx, RfcConnection oFunHelper, ResultRowEntry oCSAP_Row, IntPtr ptrRow)
        {
            RfcConnection2.RfcReturnCode vt_res_info = RfcConnection2.RfcReturnCode.RFC_OK;
            ErrorTypes.ErrorInfo err = new ErrorTypes.ErrorInfo();
            // The text tableName_rowIndex, for example ITEMS_3 for row 3 of ITEMS, is passed as
            // the second argument to every setter and becomes csFName for nested binds.
            string str = this.m_csTableName + "_" + u32RowIdx;
            for (int i = 0; i < oCSAP_Row.g(); i++)
            {
                string str2 = oCSAP_Row.d(i);
                int dataType = oCSAP_Row.j(i);
                ByteBuffer2 body = new ByteBuffer2();
                body.j(oCSAP_Row.N(i));
                switch (dataType)
                {
                    // Codes 2 and 7, which GetTypeCode gives for 'P' and 'F', are both written as
                    // a double through SetFloat.
                    case 2:
                    case 7:
                    {
                        double num3 = 0.0;
                        try
                        {
                            // double.Parse follows the current culture. Any text it rejects, an
                            // empty value included, is written as 0.0 instead of failing the call.
                            num3 = double.Parse(body.o());
                        }
                        catch (Exception)
                        {
                            num3 = 0.0;
                        }
                        vt_res_info = oFunHelper.SetFloat(csFType, str, ptrRow, str2, num3, ref err);
                        if ((vt_res_info != RfcConnection2.RfcReturnCode.RFC_OK) || (err.Q != RfcConnection2.RfcReturnCode.RFC_OK))
                        {
                            throw oFunHelper.BuildNetWeaverException(0x322, "Error setting row data in table type parameter, table name: " + this.m_csTableName + ", row name: " + str2 + ".", ref err);
                        }
                        break;
                    }
                    case 8:
                        // Code 8 ('I') passes body.f() to SetInt unchanged.
                        vt_res_info = oFunHelper.SetInt(csFType, str, ptrRow, str2, body.f(), ref err);
                        if ((vt_res_info != RfcConnection2.RfcReturnCode.RFC_OK) || (err.Q != RfcConnection2.RfcReturnCode.RFC_OK))
                        {
                            throw oFunHelper.BuildNetWeaverException(0x322, "Error setting row data in table type parameter, table name: " + this.m_csTableName + ", row name: " + str2 + ".", ref err);
                        }
                        break;

                    case 9:
                        // The short cast here, and the byte cast for code 10 below, are unchecked
                        // by default in C#, so only the low bits survive. For example, 300 reaches
                        // SetInt1 as 44, and 70000 reaches SetInt2 as 4464.
                        vt_res_info = oFunHelper.SetInt2(csFType, str, ptrRow, str2, (short) body.f(), ref err);
                        if ((vt_res_info != RfcConnection2.RfcReturnCode.RFC_OK) || (err.Q != RfcConnection2.RfcReturnCode.RFC_OK))
                        {
                            throw oFunHelper.BuildNetWeaverException(0x322, "Error setting row data in table type parameter, table name: " + this.m_csTableName + ", row name: " + str2 + ".", ref err);
                        }
                        break;

                    case 10:
                        vt_res_info = oFunHelper.SetInt1(csFType, str, ptrRow, str2, (byte) body.f(), ref err);
                        if ((vt_res_info != RfcConnection2.RfcReturnCode.RFC_OK) || (err.Q != RfcConnection2.RfcReturnCode.RFC_OK))
                        {
                            throw oFunHelper.BuildNetWeaverException(0x322, "Error setting row data in table type parameter, table name: " + this.m_csTableName + ", row name: " + str2 + ".", ref err);
                        }
                        break;

                    // Codes 0, 1, 3, 6, 0x1d and 30 are the values for 'C', 'D', 'T', 'N', 'g' and
                    // 'y'. They are all sent as a char array of whatever length the text has, and
                    // no padding or trimming is done here.
                    case 0:
                    case 1:
                    case 3:
                    case 6:
                    case 0x1d:
                    case 30:
                    {
                        char[] chArray = body.o().ToCharArray();
                        vt_res_info = oFunHelper.SetChars(csFType, str, ptrRow, str2, chArray, (uint) chArray.Length, ref err);
                        if ((vt_res_info != RfcConnection2.RfcReturnCode.RFC_OK) || (err.Q != RfcConnection2.RfcReturnCode.RFC_OK))
                        {
                            throw oFunHelper.BuildNetWeaverException(0x322, "Error setting row data in table type parameter, table name: " + this.m_csTableName + ", row name: " + str2 + ".", ref err);
                        }
                        break;
                    }
                    // Codes 0x17 and 0x18 have no GetTypeCode letter. They pass body.R() to
                    // SetDecF16 and SetDecF34 respectively, with no text parsing.
                    case 0x17:
                        vt_res_info = oFunHelper.SetDecF16(csFType, str, ptrRow, str2, body.R(), ref err);
                        if ((vt_res_info != RfcConnection2.RfcReturnCode.RFC_OK) || (err.Q != RfcConnection2.RfcReturnCode.RFC_OK))
                        {
                            throw oFunHelper.BuildNetWeaverException(0x322, "Fill type ptDecF16 parameter value error, table name: " + this.m_csTableName + ".", ref err);
                        }
                        break;

                    case 0x18:
                        vt_res_info = oFunHelper.SetDecF34(csFType, str, ptrRow, str2, body.R(), ref err);
                        if ((vt_res_info != RfcConnection2.RfcReturnCode.RFC_OK) || (err.Q != RfcConnection2.RfcReturnCode.RFC_OK))
                        {
                            throw oFunHelper.BuildNetWeaverException(0x322, "Fill type ptDecF34 parameter value error, table name: " + this.m_csTableName + ".", ref err);
                        }
                        break;

                    // Code 5 ('h') is a nested table. When oCSAP_Row.Y(i) is not -1, that value
                    // indexes a TableParameter on oFunHelper, which binds itself into this row as
                    // a receive-side table named after the column. With -1 the column is skipped
                    // and nothing is written for it.
                    case 5:
                        if (oCSAP_Row.Y(i) != -1)
                        {
                            TableParameter data = oFunHelper.GetTable(oCSAP_Row.Y(i));
                            data.BindTableParameter(csFType, str, oFunHelper, ptrRow, true, str2, true);
                        }
                        break;

                    // Code 0x11 ('u' or 'v') follows the same path as a nested structure. It
                    // passes bIsInput false, so the nested object creates its handle with
                    // CreateStructure and attaches it with SetStructure.
                    case 0x11:
                        if (oCSAP_Row.Y(i) != -1)
                        {
                            TableParameter table2 = oFunHelper.GetTable(oCSAP_Row.Y(i));
                            table2.BindTableParameter(csFType, str, oFunHelper, ptrRow, true, str2, false);
                        }
                        break;

                    // Code 14 has no GetTypeCode letter, and nothing is written for it.
                    case 14:
                        break;

                    // Every other code, including 4 ('X'), is sent through SetBytes as body.R(),
                    // with body.e() cast to uint as the length argument.
                    default:
                    {
                        vt_res_info = oFunHelper.SetBytes(csFType, str, ptrRow, str2, body.R(), (uint) body.e(), ref err);
                        if ((vt_res_info != RfcConnection2.RfcReturnCode.RFC_OK) || (err.Q != RfcConnection2.RfcReturnCode.RFC_OK))
                        {
                            throw oFunHelper.BuildNetWeaverException(0x322, "Error setting row data in table type parameter, table name: " + this.m_csTableName + ", row name: " + str2 + ".", ref err);
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Reads a native table or structure back into this object's rows. When bOutent is false,
        /// the handle is fetched from hInterface by m_csTableName, through GetTable if bReceive is
        /// set and GetStructure otherwise, and kept in m_oHandler. When bOutent is true, m_oHandler
        /// must already hold the handle; nested reads arrange this through SetHandle or an earlier
        /// bind. bReceive then chooses between a multi-row table read and a single-row structure
        /// read.
        /// </summary>
        public void ExtractTableParameter(string csFType, string csFName, RfcConnection oFunHelper, IntPtr hInterface, bool bOutent, bool bReceive)
        {
            uint num;
            IntPtr zero = IntPtr.Zero;
            RfcConnection2.RfcReturnCode vt_res_info = RfcConnection2.RfcReturnCode.RFC_OK;
            ErrorTypes.ErrorInfo err = new ErrorTypes.ErrorInfo();
            if (!bOutent)
            {
                if (bReceive)
                {
                    vt_res_info = oFunHelper.GetTable(csFType, csFName, this.m_csTableType, hInterface, this.m_csTableName, ref zero, ref err);
                    if (((vt_res_info != RfcConnection2.RfcReturnCode.RFC_OK) || (err.Q != RfcConnection2.RfcReturnCode.RFC_OK)) || (zero == IntPtr.Zero))
                    {
                        throw oFunHelper.BuildNetWeaverException(0x328, "Can't get table parameter handle, table name: " + this.m_csTableName + ".", ref err);
                    }
                }
                else
                {
                    vt_res_info = oFunHelper.GetStructure(csFType, csFName, this.m_csTableType, hInterface, this.m_csTableName, ref zero, ref err);
                    if (((vt_res_info != RfcConnection2.RfcReturnCode.RFC_OK) || (err.Q != RfcConnection2.RfcReturnCode.RFC_OK)) || (zero == IntPtr.Zero))
                    {
                        throw oFunHelper.BuildNetWeaverException(0x328, "Can't get structure parameter handle, structure name: " + this.m_csTableName + ".", ref err);
                    }
                }
                this.m_oHandler = zero;
            }
            else
            {
                // No lookup happens here; the handle comes from an earlier SetHandle or bind.
                zero = this.m_oHandler;
            }
            if (bReceive)
            {
                // EnsureRowCount(0) runs before the loop. The loop then calls BuildRowBuffer once
                // per native row and reads row i into m_vRows.M(i), so the entries built and the
                // indexes read advance together.
                this.EnsureRowCount(0);
                num = 0;
                vt_res_info = oFunHelper.GetRowCount(csFType, this.m_csTableName, zero, ref num, ref err);
                if ((vt_res_info != RfcConnection2.RfcReturnCode.RFC_OK) || (err.Q != RfcConnection2.RfcReturnCode.RFC_OK))
                {
                    throw oFunHelper.BuildNetWeaverException(0x322, "Can't get table parameter row count, table name: " + this.m_csTableName + ".", ref err);
                }
                // MoveToFirstRow is called only when the table has rows, so an empty table skips
                // both the move and the loop.
                if (num != 0)
                {
                    vt_res_info = oFunHelper.MoveToFirstRow(csFType, this.m_csTableName, zero, ref err);
                    if (((vt_res_info != RfcConnection2.RfcReturnCode.RFC_OK) || (err.Q != RfcConnection2.RfcReturnCode.RFC_OK)) || (zero == IntPtr.Zero))
                    {
                        throw oFunHelper.BuildNetWeaverException(0x322, "Can't move table parameter to first row, table name: " + this.m_csTableName + ".", ref err);
                    }
                }
                // The cursor advances after every row except the last. A 3-row table sees
                // MoveToFirstRow, read 0, next, read 1, next, read 2, so exactly two MoveToNextRow
                // calls happen. num is unsigned, but num - 1 is only evaluated inside the loop,
                // where num is at least 1.
                for (uint i = 0; i < num; i += 1)
                {
                    IntPtr ptrRow = oFunHelper.GetCurrentRow(zero, ref err);
                    if ((err.Q != RfcConnection2.RfcReturnCode.RFC_OK) || (ptrRow == IntPtr.Zero))
                    {
                        throw oFunHelper.BuildNetWeaverException(0x328, "Can't get table parameter row handle, table name: " + this.m_csTableName + ", row index: " + i + ".", ref err);
                    }
                    this.BuildRowBuffer();
                    ResultRowEntry csapRow = (ResultRowEntry)this.m_vRows.M((int)i);
                    this.ReadRowValues(csFType, (int)i, oFunHelper, csapRow, ptrRow);
                    if (i != (num - 1))
                    {
                        vt_res_info = oFunHelper.MoveToNextRow(zero, ref err);
                        if (((vt_res_info != RfcConnection2.RfcReturnCode.RFC_OK) || (err.Q != RfcConnection2.RfcReturnCode.RFC_OK)) || (zero == IntPtr.Zero))
                        {
                            throw oFunHelper.BuildNetWeaverException(0x322, "Can't move table parameter to next row, table name: " + this.m_csTableName + ".", ref err);
                        }
                    }
                }
            }
            else
            {
                // A structure is read from m_oHandler into the existing m_vRows.M(0). No row is
                // built here, so that entry has to exist beforehand.
                ResultRowEntry csapRow2 = (ResultRowEntry)this.m_vRows.M(0);
                this.ReadRowValues(csFType, 0, oFunHelper, csapRow2, this.m_oHandler);
            }
        }

        /// <summary>
        /// Reads every column of one native row into the RfcField at the same position, taken
        /// through oCSAP_Row.q().M(i). It switches on the same type codes FillRowValues uses.
        /// Numbers land in column.rawValue as text passed through a CertificateEncoder helper,
        /// DecF16 and DecF34 values as raw buffers, and character and byte fields as only the
        /// length the native call reports.
        /// </summary>
        private void ReadRowValues(string csFType, int u32RowIdx, RfcConnection oFunHelper, ResultRowEntry oCSAP_Row, IntPtr ptrRow)
        {
            RfcConnection2.RfcReturnCode vt_res_info = RfcConnection2.RfcReturnCode.RFC_OK;
            ErrorTypes.ErrorInfo err = new ErrorTypes.ErrorInfo();
            // Same tableName_rowIndex text as in FillRowValues; it is passed as the second
            // argument to each getter.
            string str = this.m_csTableName + "_" + u32RowIdx;
            for (int i = 0; i < oCSAP_Row.g(); i++)
            {
                string str2 = oCSAP_Row.d(i);
                int dataType = oCSAP_Row.j(i);
                RfcField column = (RfcField)oCSAP_Row.q().M(i);
                switch (dataType)
                {
                    case 2:
                    case 7:
                    {
                        double num3 = 0.0;
                        vt_res_info = oFunHelper.GetFloat(csFType, str, ptrRow, str2, ref num3, ref err);
                        if ((vt_res_info != RfcConnection2.RfcReturnCode.RFC_OK) || (err.Q != RfcConnection2.RfcReturnCode.RFC_OK))
                        {
                            throw oFunHelper.BuildNetWeaverException(0x322, "Get table column value error, table name: " + this.m_csTableName + ", column name: " + str2 + ".", ref err);
                        }
                        // double.ToString uses the current culture, the same culture double.Parse
                        // uses when FillRowValues writes the value back.
                        column.rawValue = CertificateEncoder.vw(num3.ToString());
                        break;
                    }
                    case 8:
                    {
                        int num4 = 0;
                        vt_res_info = oFunHelper.GetInt(csFType, str, ptrRow, str2, ref num4, ref err);
                        if ((vt_res_info != RfcConnection2.RfcReturnCode.RFC_OK) || (err.Q != RfcConnection2.RfcReturnCode.RFC_OK))
                        {
                            throw oFunHelper.BuildNetWeaverException(0x322, "Get type ptInt table column value error, table name: " + this.m_csTableName + ", column name: " + str2 + ".", ref err);
                        }
                        column.rawValue = CertificateEncoder.vP(num4 + "");
                        break;
                    }
                    case 9:
                    {
                        short num5 = 0;
                        vt_res_info = oFunHelper.GetInt2(csFType, str, ptrRow, str2, ref num5, ref err);
                        if ((vt_res_info != RfcConnection2.RfcReturnCode.RFC_OK) || (err.Q != RfcConnection2.RfcReturnCode.RFC_OK))
                        {
                            throw oFunHelper.BuildNetWeaverException(0x322, "Get type ptInt2 table column value error, table name: " + this.m_csTableName + ", column name: " + str2 + ".", ref err);
                        }
                        column.rawValue = CertificateEncoder.vP(num5 + "");
                        break;
                    }
                    case 10:
                    {
                        byte num6 = 0;
                        vt_res_info = oFunHelper.GetInt1(csFType, str, ptrRow, str2, ref num6, ref err);
                        if ((vt_res_info != RfcConnection2.RfcReturnCode.RFC_OK) || (err.Q != RfcConnection2.RfcReturnCode.RFC_OK))
                        {
                            throw oFunHelper.BuildNetWeaverException(0x322, "Get type ptInt1 table column value error, table name: " + this.m_csTableName + ", column name: " + str2 + ".", ref err);
                        }
                        column.rawValue = CertificateEncoder.vP(num6 + "");
                        break;
                    }
                    case 0x17:
                    {
                        // GetDecF16 fills an 8-byte buffer and GetDecF34 a 16-byte one. The bytes
                        // are stored as rawValue without any conversion.
                        byte[] buffer = new byte[8];
                        vt_res_info = oFunHelper.GetDecF16(csFType, str, ptrRow, str2, buffer, ref err);
                        if ((vt_res_info != RfcConnection2.RfcReturnCode.RFC_OK) || (err.Q != RfcConnection2.RfcReturnCode.RFC_OK))
                        {
                            throw oFunHelper.BuildNetWeaverException(0x322, "Get table column value error, table name: " + this.m_csTableName + ", column name: " + str2 + ".", ref err);
                        }
                        column.rawValue = buffer;
                        break;
                    }
                    case 0x18:
                    {
                        byte[] buffer2 = new byte[0x10];
                        vt_res_info = oFunHelper.GetDecF34(csFType, str, ptrRow, str2, buffer2, ref err);
                        if ((vt_res_info != RfcConnection2.RfcReturnCode.RFC_OK) || (err.Q != RfcConnection2.RfcReturnCode.RFC_OK))
                        {
                            throw oFunHelper.BuildNetWeaverException(0x322, "Get table column value error, table name: " + this.m_csTableName + ", column name: " + str2 + ".", ref err);
                        }
                        column.rawValue = buffer2;
                        break;
                    }
                    // Code 5 with a known nested index reads that TableParameter from the handle
                    // it already holds. Without one, the column's table handle is looked up with
                    // an empty type name, and a zero handle leaves the column untouched. Otherwise
                    // the type is described, registered with AddTableType under the column name
                    // and line length, and a new nested object is read from the handle.
                    case 5:
                        if (oCSAP_Row.Y(i) != -1)
                        {
                            TableParameter data = oFunHelper.GetTable(oCSAP_Row.Y(i));
                            data.ExtractTableParameter(csFType, str, oFunHelper, ptrRow, true, true);
                        }
                        else
                        {
                            IntPtr zero = IntPtr.Zero;
                            vt_res_info = oFunHelper.GetTable(csFType, str, "", ptrRow, str2, ref zero, ref err);
                            if ((err.Q != RfcConnection2.RfcReturnCode.RFC_OK) || (vt_res_info != RfcConnection2.RfcReturnCode.RFC_OK))
                            {
                                throw oFunHelper.BuildNetWeaverException(0x322, "Get table column value error, table name: " + this.m_csTableName + ", column name: " + str2 + ".", ref err);
                            }
                            if (zero != IntPtr.Zero)
                            {
                                IntPtr structDesc = oFunHelper.DescribeType(csFType, str, zero, ref err);
                                if ((err.Q != RfcConnection2.RfcReturnCode.RFC_OK) || (structDesc == IntPtr.Zero))
                                {
                                    throw oFunHelper.BuildNetWeaverException(0x328, "Can't get table type column failed, column name: " + str2 + ".", ref err);
                                }
                                uint pLineLength = 0;
                                uint pDecimals = 0;
                                vt_res_info = oFunHelper.GetTypeLength(csFType, str, structDesc, ref pLineLength, ref pDecimals, ref err);
                                if ((err.Q != RfcConnection2.RfcReturnCode.RFC_OK) || (vt_res_info != RfcConnection2.RfcReturnCode.RFC_OK))
                                {
                                    throw oFunHelper.BuildNetWeaverException(0x322, "Error getting table line length.", ref err);
                                }
                                oFunHelper.AddTableType(str2, (int) pLineLength, structDesc, true);
                                // The value IsRawLogEnabled returns, minus one, is used as the
                                // nested index: it is passed to oCSAP_Row.y for column i and to
                                // GetTable to get the nested object.
                                int num9 = oFunHelper.IsRawLogEnabled() - 1;
                                oCSAP_Row.y(i, num9);
                                TableParameter table2 = oFunHelper.GetTable(num9);
                                // SetHandle must come before ExtractTableParameter. That call
                                // passes bOutent true, so it reads from m_oHandler instead of
                                // looking the handle up.
                                table2.SetHandle(zero);
                                table2.ExtractTableParameter(csFType, this.m_csTableName, oFunHelper, ptrRow, true, true);
                            }
                        }
                        break;

                    // Code 0x11 mirrors code 5 for structures: it uses GetStructure instead of
                    // GetTable, registers with false instead of true, and reads with bReceive
                    // false, so only row 0 of the nested object is filled.
                    case 0x11:
                        if (oCSAP_Row.Y(i) != -1)
                        {
                            TableParameter table3 = oFunHelper.GetTable(oCSAP_Row.Y(i));
                            table3.ExtractTableParameter(csFType, str, oFunHelper, ptrRow, true, false);
                        }
                        else
                        {
                            IntPtr ptrValue = IntPtr.Zero;
                            vt_res_info = oFunHelper.GetStructure(csFType, str, "", ptrRow, str2, ref ptrValue, ref err);
                            if ((err.Q != RfcConnection2.RfcReturnCode.RFC_OK) || (vt_res_info != RfcConnection2.RfcReturnCode.RFC_OK))
                            {
                                throw oFunHelper.BuildNetWeaverException(0x322, "Get table column value error, table name: " + this.m_csTableName + ", column name: " + str2 + ".", ref err);
                            }
                            if (ptrValue != IntPtr.Zero)
                            {
                                IntPtr intPtr3 = oFunHelper.DescribeType(csFType, str, ptrValue, ref err);
                                if ((err.Q != RfcConnection2.RfcReturnCode.RFC_OK) || (intPtr3 == IntPtr.Zero))
                                {
                                    throw oFunHelper.BuildNetWeaverException(0x328, "Can't get structure type column failed, column name: " + str2 + ".", ref err);
                                }
                                uint num10 = 0;
                                uint num11 = 0;
                                vt_res_info = oFunHelper.GetTypeLength(csFType, str, intPtr3, ref num10, ref num11, ref err);
                                if ((err.Q != RfcConnection2.RfcReturnCode.RFC_OK) || (vt_res_info != RfcConnection2.RfcReturnCode.RFC_OK))
                                {
                                    throw oFunHelper.BuildNetWeaverException(0x322, "Error getting structure line length.", ref err);
                                }
                                oFunHelper.AddTableType(str2, (int) num10, intPtr3, false);
                                int num12 = oFunHelper.IsRawLogEnabled() - 1;
                                oCSAP_Row.y(i, num12);
                                TableParameter table4 = oFunHelper.GetTable(num12);
                                table4.SetHandle(ptrValue);
                                table4.ExtractTableParameter(csFType, str, oFunHelper, ptrRow, true, false);
                            }
                        }
                        break;

                    // Code 14 is skipped on read as well.
                    case 14:
                        break;

                    case 0:
                    case 1:
                    case 3:
                    case 6:
                    case 0x1d:
                    case 30:
                    {
                        uint num13 = 0;
                        // The receive buffer is a string of column.length * 2 + 1 NUL chars, for
                        // example 21 chars for a length-10 column. GetString reports in num13 how
                        // much of it holds data, and only that prefix is kept.
                        string str3 = new string(new char[(column.length * 2) + 1]);
                        vt_res_info = oFunHelper.GetString(csFType, str, ptrRow, str2, str3, (uint) str3.Length, ref num13, ref err);
                        if ((vt_res_info != RfcConnection2.RfcReturnCode.RFC_OK) || (err.Q != RfcConnection2.RfcReturnCode.RFC_OK))
                        {
                            throw oFunHelper.BuildNetWeaverException(0x322, "Get table column value error, table name: " + this.m_csTableName + ", row name: " + str2 + ".", ref err);
                        }
                        string str4 = str3.Substring(0, (int) num13);
                        // Code 6 ('N') drops leading zeros but keeps at least one char, so 000120
                        // becomes 120 and 0000 becomes 0.
                        if (dataType == 6)
                        {
                            while ((str4.Length > 1) && (str4[0] == '0'))
                            {
                                str4 = str4.Substring(1);
                            }
                        }
                        // column.stringValue is set only when GetIncludeColumnStr is true;
                        // rawValue is set in both cases.
                        if (oFunHelper.GetIncludeColumnStr())
                        {
                            column.stringValue = str4;
                        }
                        column.rawValue = CertificateEncoder.vw(str4);
                        break;
                    }
                    default:
                    {
                        uint num14 = 0;
                        // The buffer is column.length bytes long, and rawValue is cut to the num14
                        // bytes actually returned. A 16-byte column that returns 10 bytes
                        // therefore gets a 10-byte rawValue.
                        byte[] destinationArray = new byte[column.length];
                        vt_res_info = oFunHelper.GetXString(csFType, str, ptrRow, str2, destinationArray, (uint) column.length, ref num14, ref err);
                        if ((err.Q != RfcConnection2.RfcReturnCode.RFC_OK) || (vt_res_info != RfcConnection2.RfcReturnCode.RFC_OK))
                        {
                            throw oFunHelper.BuildNetWeaverException(0x322, "Get table column value error, table name: " + this.m_csTableName + ", row name: " + str2 + ".", ref err);
                        }
                        column.rawValue = new byte[num14];
                        Array.Copy(destinationArray, (long) 0, column.rawValue, (long) 0, (long) num14);
                        break;
                    }
                }
            }
        }

        public ResultRowEntry GetRow(int uRowIndex)
        {
            return (ResultRowEntry) this.m_vRows.M(uRowIndex);
        }

        /// <summary>
        /// Passes '&lt;', the table name and '&gt;' to csInput, then the rows through WriteContent,
        /// then '&lt;/', the name and '&gt;'. num is never changed, so the result is always 0.
        /// </summary>
        public int WriteElement(RfcTraceBuilder csInput, RfcConnection oReturn)
        {
            int num = 0;
            csInput.f('<');
            csInput.e(this.GetTableName());
            csInput.f('>');
            this.WriteContent(csInput, oReturn);
            csInput.e("</");
            csInput.e(this.GetTableName());
            csInput.f('>');
            return num;
        }

        /// <summary>
        /// Always passes bIsStructure false, so every row gets its own item tags.
        /// </summary>
        public int WriteContent(RfcTraceBuilder csInput, RfcConnection oReturn)
        {
            return this.WriteItems(csInput, false, oReturn);
        }

        /// <summary>
        /// With bIsStructure false, each row for i below m_vRows.Y() is written between
        /// "&lt;item&gt;" and "&lt;/item&gt;". With bIsStructure true, only m_vRows.M(0) is
        /// written, without item tags. Returns 0 in both cases.
        /// </summary>
        public int WriteItems(RfcTraceBuilder csInput, bool bIsStructure, RfcConnection oReturn)
        {
            int num = 0;
            if (!bIsStructure)
            {
                for (int i = 0; i < this.m_vRows.Y(); i++)
                {
                    ResultRowEntry oRow = (ResultRowEntry) this.m_vRows.M(i);
                    csInput.e("<item>");
                    this.WriteRowXml(csInput, oRow, oReturn);
                    csInput.e("</item>");
                }
            }
            else
            {
                ResultRowEntry oRow2 = (ResultRowEntry) this.m_vRows.M(0);
                this.WriteRowXml(csInput, oRow2, oReturn);
            }
            return num;
        }

        /// <summary>
        /// Writes one row's columns in column order. When alias.g rejects column i's alias, the
        /// open alias element is closed if alias.d() is positive, alias.p takes the new alias, and
        /// a new alias element opens if it is non-empty. So consecutive columns with aliases '', A,
        /// A, '' give a bare first column, then the second and third inside an A element. The last
        /// column is written only after that element is closed.
        /// </summary>
        private int WriteRowXml(RfcTraceBuilder csInput, ResultRowEntry oRow, RfcConnection oReturn)
        {
            int num = 0;
            // value and alias are reused across columns. alias carries the open group's name from
            // one column to the next, and the group is closed after the loop.
            RfcTraceBuilder value = new RfcTraceBuilder();
            RfcTraceBuilder alias = new RfcTraceBuilder();
            for (int i = 0; i < this.GetColumnCount(); i++)
            {
                RfcField column = (RfcField) oRow.q().M(i);
                if (!alias.g(this.GetColumnAlias(i)))
                {
                    if (alias.d() > 0)
                    {
                        csInput.e("</");
                        csInput.e(alias.w());
                        csInput.f('>');
                    }
                    alias.p(this.GetColumnAlias(i));
                    if (alias.d() > 0)
                    {
                        csInput.f('<');
                        csInput.e(alias.w());
                        csInput.f('>');
                    }
                }
                // Type 4 columns go out as raw bytes with no escaping. Type 5 columns go out as
                // text; when that text is empty and both oReturn and a non-negative index are
                // given, the nested table's rows are used instead. Every other type is passed
                // through EscapeText.
                if (column.GetDataType() == 4)
                {
                    value.p(column.GetRawValue(), column.GetRawValue().Length);
                }
                else if (column.GetDataType() == 5)
                {
                    value.p(column.GetText());
                    if (((oReturn != null) && (value.d() <= 0)) && (column.GetIndex() >= 0))
                    {
                        this.WriteNestedTable(value, column.GetIndex(), oReturn);
                    }
                }
                else
                {
                    value.p(column.GetText());
                    EscapeText(value);
                }
                // When the column name is empty, the value is written with no tags of its own.
                if (column.GetNameLength() > 0)
                {
                    csInput.f('<');
                    csInput.e(column.GetName());
                    csInput.f('>');
                }
                csInput.e(value.w());
                if (column.GetNameLength() > 0)
                {
                    csInput.e("</");
                    csInput.e(column.GetName());
                    csInput.f('>');
                }
            }
            // Closes the alias element that is still open after the last column, if there is one.
            if (alias.d() > 0)
            {
                csInput.e("</");
                csInput.e(alias.w());
                csInput.f('>');
            }
            return num;
        }

        /// <summary>
        /// Writes the nested table found at uIdx on objReturn into data as item-wrapped rows, the
        /// same form WriteContent produces at the top level; a negative index writes nothing.
        /// </summary>
        private void WriteNestedTable(RfcTraceBuilder data, int uIdx, RfcConnection objReturn)
        {
            if (uIdx >= 0)
            {
                TableParameter table = objReturn.GetTable(uIdx);
                table.WriteContent(data, objReturn);
            }
        }

        /// <summary>
        /// Feeds csOut's text to a new XmlStreamParser with DOM building turned on, then loads rows
        /// from it through ExportTo. Returns 0.
        /// </summary>
        public int ExportToDocument(RfcTraceBuilder csOut)
        {
            int num = 0;
            XmlStreamParser parser = new XmlStreamParser(null, new object());
            parser.SetBuildDom(true);
            parser.FeedText(csOut.w());
            this.ExportTo(parser);
            return num;
        }

        /// <summary>
        /// Always passes bIsTable false, so every row under the table element is loaded.
        /// </summary>
        public int ExportTo(XmlStreamParser oRootNode)
        {
            return this.ExportRows(oRootNode, false);
        }

        /// <summary>
        /// Loads rows from a parsed document under the path /TableName; if that path can't be
        /// selected, the rows are left as they are. With bIsTable true, one row is loaded from
        /// /TableName/. Otherwise EnsureRowCount gets GetNodeType() of the selected node, and row i
        /// is loaded from /TableName/[i + 1]/, so the path index is one-based: row 0 of ITEMS reads
        /// from /ITEMS/[1]/. Returns 0.
        /// </summary>
        public int ExportRows(XmlStreamParser oRootNode, bool bIsTable)
        {
            int num = 0;
            RfcTraceBuilder path = new RfcTraceBuilder();
            path.p("/");
            path.e(this.GetTableName());
            if (oRootNode.CanSelectPath(path.w()))
            {
                ResultRowEntry csapRow;
                oRootNode.ValidateXPath(path.w());
                if (bIsTable)
                {
                    this.EnsureRowCount(1);
                    csapRow = (ResultRowEntry) this.m_vRows.M(0);
                    path.e("/");
                    this.LoadRowFromDocument(path, oRootNode, csapRow);
                }
                else
                {
                    this.EnsureRowCount(oRootNode.GetNodeType());
                    // length saves the size of the /TableName prefix, and path.Ir(length) runs
                    // before each row's "/[", i + 1 and "]/" pieces, so every row starts from the
                    // same prefix.
                    int length = path.d();
                    for (int i = 0; i < this.GetRowCount(); i++)
                    {
                        csapRow = (ResultRowEntry) this.m_vRows.M(i);
                        path.Ir(length);
                        path.e("/[");
                        path.w(i + 1);
                        path.e("]/");
                        this.LoadRowFromDocument(path, oRootNode, csapRow);
                    }
                }
            }
            return num;
        }

        /// <summary>
        /// Fills one row's columns from the document. For each column the path is the row prefix,
        /// then the column alias and '/' when the alias is non-empty, then the column name, for
        /// example /ITEMS/[1]/ADDR/CITY. A column whose path can't be selected keeps whatever oRow
        /// holds after oRow.H().
        /// </summary>
        private int LoadRowFromDocument(RfcTraceBuilder csPath, XmlStreamParser oRootNode, ResultRowEntry oRow)
        {
            int num = 0;
            int num2 = csPath.d();
            RfcTraceBuilder value = new RfcTraceBuilder();
            oRow.H();
            for (int i = 0; i < this.GetColumnCount(); i++)
            {
                RfcField column = (RfcField) oRow.q().M(i);
                csPath.Ir(num2);
                if (this.GetColumnAliasSize(i) > 0)
                {
                    csPath.e(this.GetColumnAlias(i));
                    csPath.f('/');
                }
                csPath.e(column.GetName());
                if (oRootNode.CanSelectPath(csPath.w()))
                {
                    oRootNode.ValidateXPath(csPath.w());
                    value.p(oRootNode.GetNodeNamespace());
                    // Type 4 text goes to value.x(). Type 1 has its dashes removed and type 3 its
                    // colons, so 12:30:45 is stored as 123045. For type 5, GetCurrentValue() is
                    // passed to value.p.
                    if (column.GetDataType() == 4)
                    {
                        value.x();
                    }
                    else if (column.GetDataType() == 1)
                    {
                        RemoveDashes(value);
                    }
                    else if (column.GetDataType() == 3)
                    {
                        RemoveColons(value);
                    }
                    else if (column.GetDataType() == 5)
                    {
                        value.p(oRootNode.GetCurrentValue());
                    }
                    // The cleaned text is stored as the column's raw slice, starting at 0 and
                    // spanning value.d().
                    column.SetRawSlice(value.v(), 0, value.d());
                }
            }
            return num;
        }

        /// <summary>
        /// Always passes bIsTable false, so every row under the table element is loaded.
        /// </summary>
        public int ExportEnvelope(SoapRequest oResponse, bool OutputTable)
        {
            return this.ExportSoapBody(oResponse, false, OutputTable);
        }

        /// <summary>
        /// Same scheme as ExportRows, but the path starts with /Envelope/Body/[1]/ before the table
        /// name. SetSourceFilePath and SelectResponsePath take the place of CanSelectPath and
        /// ValidateXPath, and GetContentType() gives the row count. bIsFullPath is passed on as
        /// LoadRowFromResponse's UnicodeStringMode.
        /// </summary>
        public int ExportSoapBody(SoapRequest oResponse, bool bIsTable, bool bIsFullPath)
        {
            int num = 0;
            RfcTraceBuilder path = new RfcTraceBuilder();
            path.p("/Envelope/Body/[1]/");
            path.e(this.GetTableName());
            if (oResponse.SetSourceFilePath(path.w()))
            {
                ResultRowEntry csapRow;
                oResponse.SelectResponsePath(path.w());
                if (bIsTable)
                {
                    this.EnsureRowCount(1);
                    csapRow = (ResultRowEntry) this.m_vRows.M(0);
                    path.e("/");
                    this.LoadRowFromResponse(path, oResponse, csapRow, bIsFullPath);
                    // The single-row case returns here, so the per-row loop below never runs for
                    // it.
                    return num;
                }
                this.EnsureRowCount(oResponse.GetContentType());
                int length = path.d();
                for (int i = 0; i < this.GetRowCount(); i++)
                {
                    csapRow = (ResultRowEntry) this.m_vRows.M(i);
                    path.Ir(length);
                    path.e("/[");
                    path.w(i + 1);
                    path.e("]/");
                    this.LoadRowFromResponse(path, oResponse, csapRow, bIsFullPath);
                }
            }
            return num;
        }

        /// <summary>
        /// Works like LoadRowFromDocument, with three differences: it reads values through
        /// GetResultValue, has no special case for type 5, and, when UnicodeStringMode is set, also
        /// stores the cleaned text through SetStringValue.
        /// </summary>
        private int LoadRowFromResponse(RfcTraceBuilder csPath, SoapRequest oResponse, ResultRowEntry oRow, bool UnicodeStringMode)
        {
            int num = 0;
            int num2 = csPath.d();
            RfcTraceBuilder value = new RfcTraceBuilder();
            oRow.H();
            for (int i = 0; i < this.GetColumnCount(); i++)
            {
                RfcField column = (RfcField) oRow.q().M(i);
                csPath.Ir(num2);
                if (this.GetColumnAliasSize(i) > 0)
                {
                    csPath.e(this.GetColumnAlias(i));
                    csPath.f('/');
                }
                csPath.e(column.GetName());
                if (oResponse.SetSourceFilePath(csPath.w()))
                {
                    oResponse.SelectResponsePath(csPath.w());
                    value.p(oResponse.GetResultValue());
                    if (column.GetDataType() == 4)
                    {
                        value.x();
                    }
                    else if (column.GetDataType() == 1)
                    {
                        RemoveDashes(value);
                    }
                    else if (column.GetDataType() == 3)
                    {
                        RemoveColons(value);
                    }
                    column.SetRawSlice(value.v(), 0, value.d());
                    if (UnicodeStringMode)
                    {
                        column.SetStringValue(value.w());
                    }
                }
            }
            return num;
        }

        /// <summary>
        /// Keeps every char of data except '-', so 12-34-56 becomes 123456. LoadRowFromDocument and
        /// LoadRowFromResponse apply it to type 1 columns.
        /// </summary>
        public static void RemoveDashes(RfcTraceBuilder data)
        {
            RfcTraceBuilder result = new RfcTraceBuilder();
            for (int i = 0; i < data.d(); i++)
            {
                if (data.IU(i) != '-')
                {
                    result.f(data.IU(i));
                }
            }
            data.p(result.w());
        }

        /// <summary>
        /// Works like RemoveDashes but for ':'; the two row loaders apply it to type 3 columns.
        /// </summary>
        public static void RemoveColons(RfcTraceBuilder data)
        {
            RfcTraceBuilder result = new RfcTraceBuilder();
            for (int i = 0; i < data.d(); i++)
            {
                if (data.IU(i) != ':')
                {
                    result.f(data.IU(i));
                }
            }
            data.p(result.w());
        }

        /// <summary>
        /// WriteRowXml calls this for each column whose type is neither 4 nor 5. data's text goes
        /// through escaped.IA, and the result is handed back through data.Ie.
        /// </summary>
        public static void EscapeText(RfcTraceBuilder data)
        {
            RfcTraceBuilder escaped = new RfcTraceBuilder();
            escaped.IA(data.w());
            data.Ie(escaped);
        }
    }
}
