/*
 * Converts integers, doubles, characters and strings between managed values, byte arrays and
 * unmanaged memory, keeps a named parameter with a byte-buffer value, and runs remote query calls.
 * The executor follows a fixed order. A query name, and optionally a user group, variant and
 * workspace flag, are set first. ReadFieldDefinitions then calls RSAQ_REMOTE_QUERY_FIELDLIST,
 * fills the field and selection-field lists and marks the query info as loaded. ExecuteQuery
 * refuses to run without that flag; it sends the selections through RSAQ_REMOTE_QUERY_CALL and
 * rebuilds fields and result rows from the returned LISTDESC and LDATA tables.
 * ReadSelectionCatalog is independent and lists stored selections from
 * RSAQ_REMOTE_QUERY_CALL_CATALOG.
 */
namespace SapConnector
{
    /// <summary>
    /// Stateless static helpers. A byteOrder of 1 requests swapping and keepByteOrder narrows what
    /// is swapped; any other byteOrder leaves values as they are.
    /// </summary>
    internal sealed class MarshalHelper
    {
        /// <summary>
        /// Exchanges the two bytes of a 16-bit value, for example 0x1234 becomes 0x3412. Masking
        /// with 255 after the right shift drops the sign bits a negative short would otherwise
        /// carry into the low byte.
        /// </summary>
        private static short SwapBytes(short value)
        {
            short swapped = (short)(((value & 255) << 8) | ((value >> 8) & 255));
            return swapped;
        }

        /// <summary>
        /// Moves the low 16-bit half to the top and the high half to the bottom. Unless
        /// keepByteOrder is set, each half is also byte-swapped, giving a full four-byte reversal.
        /// Example 0x11223344: with keepByteOrder false the result is 0x44332211, with true it is
        /// 0x33441122. The "&amp; 65535" stops a negative short from sign-extending over the other
        /// half.
        /// </summary>
        private static int SwapWords(int value, bool keepByteOrder)
        {
            int swapped = ((keepByteOrder ? (short)value : SwapBytes((short)value)) & 65535) << 16 | ((keepByteOrder ? (short)(value >> 16) : SwapBytes((short)(value >> 16))) & 65535);
            return swapped;
        }

        /// <summary>
        /// Reverses the range in place and hands back the same array, so callers that reassign the
        /// result still hold the original buffer.
        /// </summary>
        private static byte[] ReverseBytes(byte[] data, int offset, int count)
        {
            System.Array.Reverse(data, offset, count);
            byte[] result = data;
            return result;
        }

        /// <summary>
        /// For 16-bit values keepByteOrder cancels the swap entirely, because there is only one
        /// word to keep. This differs from ConvertInt32, where it still exchanges the halves.
        /// </summary>
        public static short ConvertInt16(short value, int byteOrder, bool keepByteOrder)
        {
            short result;
            if (byteOrder == 1 && !keepByteOrder)
            {
                result = SwapBytes(value);
            }
            else
            {
                result = value;
            }

            return result;
        }

        /// <summary>
        /// With byteOrder 1 the swap is delegated to SwapWords, where keepByteOrder decides between
        /// swapping halves only and full reversal; any other byteOrder returns the value untouched.
        /// </summary>
        public static int ConvertInt32(int value, int byteOrder, bool keepByteOrder)
        {
            int result;
            if (byteOrder == 1)
            {
                result = SwapWords(value, keepByteOrder);
            }
            else
            {
                result = value;
            }

            return result;
        }

        /// <summary>
        /// Only the first four bytes of data are decoded by CertificateEncoder.BytesToInt, and the
        /// order conversion is then applied to the resulting integer.
        /// </summary>
        public static int ReadInt32(byte[] data, int byteOrder, bool keepByteOrder)
        {
            int raw = CertificateEncoder.BytesToInt(data, 0, 4, true);
            int result = ConvertInt32(raw, byteOrder, keepByteOrder);
            return result;
        }

        public static int ReadInt16(byte[] data, int byteOrder, bool keepByteOrder)
        {
            // The decoded value is cut to 16 bits before conversion and widened back to int with
            // sign extension, so a raw 0xFFFF comes out as -1.
            short raw = (short)CertificateEncoder.BytesToInt(data, 0, 2, true);
            int result = ConvertInt16(raw, byteOrder, keepByteOrder);
            return result;
        }

        public static int ReadByte(byte[] data)
        {
            // The byte cast keeps only the low eight bits, so the result lies in 0..255.
            int result = (byte)CertificateEncoder.BytesToInt(data, 0, 1, true);
            return result;
        }

        /// <summary>
        /// BitConverter reads in the machine's native byte order; no byteOrder handling applies to
        /// doubles.
        /// </summary>
        public static double ReadDouble(byte[] data)
        {
            double result = System.BitConverter.ToDouble(data, 0);
            return result;
        }

        /// <summary>
        /// Copies four bytes from unmanaged memory starting at pointer + offset, one byte per read,
        /// and then applies the same decoding and order conversion as ReadInt32.
        /// </summary>
        public static int ReadInt32Native(System.IntPtr pointer, int offset, int byteOrder, bool keepByteOrder)
        {
            byte[] bytes = new byte[4];
            for (int position = 0; position < bytes.Length; position++)
            {
                bytes[position] = System.Runtime.InteropServices.Marshal.ReadByte(pointer, offset + position);
            }

            int result = ReadInt32(bytes, byteOrder, keepByteOrder);
            return result;
        }

        /// <summary>
        /// Without unicode one byte is widened straight to a char, so byte values map to
        /// U+0000..U+00FF with no code page. With unicode two bytes are decoded as little-endian
        /// UTF-16, and '\0' is returned if decoding yields no character.
        /// </summary>
        public static char ReadChar(System.IntPtr pointer, int offset, bool unicode)
        {
            char decoded = '\0';
            char result;
            if (!unicode)
            {
                result = (char)System.Runtime.InteropServices.Marshal.ReadByte(pointer, offset);
            }
            else
            {
                byte[] bytes = new byte[2];
                bytes[0] = System.Runtime.InteropServices.Marshal.ReadByte(pointer, offset);
                bytes[1] = System.Runtime.InteropServices.Marshal.ReadByte(pointer, offset + 1);
                char[] chars = System.Text.Encoding.Unicode.GetChars(bytes, 0, bytes.Length);
                if (chars.Length != 0)
                {
                    decoded = chars[0];
                }

                result = decoded;
            }

            return result;
        }

        /// <summary>
        /// The string is copied into COM task memory, which the caller owns and must release with
        /// Marshal.FreeCoTaskMem.
        /// </summary>
        public static System.IntPtr AllocString(string text, bool unicode)
        {
            System.IntPtr result;
            if (unicode)
            {
                result = System.Runtime.InteropServices.Marshal.StringToCoTaskMemUni(text);
            }
            else
            {
                result = System.Runtime.InteropServices.Marshal.StringToCoTaskMemAnsi(text);
            }

            return result;
        }

        /// <summary>
        /// Here length counts characters to copy, and the copy is not cut short at an embedded
        /// null.
        /// </summary>
        public static string ReadString(System.IntPtr pointer, int length, bool unicode)
        {
            string result;
            if (unicode)
            {
                result = System.Runtime.InteropServices.Marshal.PtrToStringUni(pointer, length);
            }
            else
            {
                result = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(pointer, length);
            }

            return result;
        }

        /// <summary>
        /// Unlike ReadString, length here counts bytes: six bytes read with unicode true decode to
        /// three characters. A length of zero or less returns an empty string without touching the
        /// pointer.
        /// </summary>
        public static string ReadUnicodeString(System.IntPtr pointer, int offset, int length, bool unicode)
        {
            string result = "";
            if (length > 0)
            {
                byte[] bytes = new byte[length];
                for (int position = 0; position < length; position++)
                {
                    bytes[position] = System.Runtime.InteropServices.Marshal.ReadByte(pointer, position + offset);
                }

                result = DecodeString(bytes, 0, length, unicode);
            }

            return result;
        }

        /// <summary>
        /// Reversing all four bytes and then each two-byte half gives the same result as SwapWords.
        /// Bytes [A,B,C,D] become [D,C,B,A], and with keepByteOrder they then become [C,D,A,B], so
        /// the halves are exchanged but their inner order is kept.
        /// </summary>
        public static byte[] GetInt32Bytes(int value, int byteOrder, bool keepByteOrder)
        {
            byte[] bytes = new byte[4];
            CertificateEncoder.IntToBytes(value, bytes, 0, 4);
            if (byteOrder == 1)
            {
                bytes = ReverseBytes(bytes, 0, 4);
                if (keepByteOrder)
                {
                    bytes = ReverseBytes(bytes, 0, 2);
                    bytes = ReverseBytes(bytes, 2, 2);
                }
            }

            return bytes;
        }

        /// <summary>
        /// Mirrors ConvertInt16: the two bytes are reversed only when byteOrder is 1 and
        /// keepByteOrder is false.
        /// </summary>
        public static byte[] GetInt16Bytes(short value, int byteOrder, bool keepByteOrder)
        {
            byte[] bytes = new byte[2];
            CertificateEncoder.IntToBytes(value, bytes, 0, 2);
            if (byteOrder == 1 && !keepByteOrder)
            {
                bytes = ReverseBytes(bytes, 0, 2);
            }

            return bytes;
        }

        public static byte[] GetDoubleBytes(double value)
        {
            // Native byte order, matching ReadDouble so a round trip returns the same value.
            byte[] bytes = System.BitConverter.GetBytes(value);
            return bytes;
        }

        /// <summary>
        /// Unicode text yields two bytes per character in little-endian UTF-16; otherwise the bytes
        /// come from CertificateEncoder.GetAnsiBytes.
        /// </summary>
        public static byte[] GetStringBytes(string text, bool unicode)
        {
            byte[] bytes;
            if (unicode)
            {
                bytes = System.Text.Encoding.Unicode.GetBytes(text);
            }
            else
            {
                bytes = CertificateEncoder.GetAnsiBytes(text);
            }

            return bytes;
        }

        /// <summary>
        /// offset and count are byte positions in data, not character positions.
        /// </summary>
        public static string DecodeString(byte[] data, int offset, int count, bool unicode)
        {
            string text;
            if (unicode)
            {
                text = System.Text.Encoding.Unicode.GetString(data, offset, count);
            }
            else
            {
                text = CertificateEncoder.GetAnsiString(data, offset, count);
            }

            return text;
        }

        /// <summary>
        /// Cuts the decoded text at its first NUL character, so "AB\0C" gives "AB"; text without a
        /// NUL is returned whole.
        /// </summary>
        public static string DecodeTrimmedString(byte[] data, int offset, int count, bool unicode)
        {
            string text = DecodeString(data, offset, count, unicode);
            for (int position = 0; position < text.Length; position++)
            {
                if (text[position] == '\0')
                {
                    text = CertificateEncoder.Substring(text, 0, position);
                    break;
                }
            }

            return text;
        }

        /// <summary>
        /// Gives the byte length the string takes in the chosen encoding: "ABC" counts 3 as ANSI
        /// and 6 as Unicode.
        /// </summary>
        public static int GetStringLength(string text, bool unicode)
        {
            int length = text.Length;
            if (unicode)
            {
                length *= 2;
            }

            return length;
        }

        public static string TrimTrailingSpaces(string text)
        {
            // TrimEnd with an empty array removes every trailing whitespace character, not only
            // spaces.
            string result = text.TrimEnd(new char[0]);
            return result;
        }

        /// <summary>
        /// Drops only trailing bytes equal to 32 and returns a copy, leaving the input array
        /// unchanged. An all-blank or empty input gives a zero-length copy.
        /// </summary>
        public static byte[] TrimTrailingBlanks(byte[] data)
        {
            int length = data.Length;
            while (length > 0 && data[length - 1] == 32)
            {
                length--;
            }

            byte[] result = CertificateEncoder.CopyBytes(data, 0, length);
            return result;
        }

        public static string ReadTrimmedString(byte[] data)
        {
            // Same first-NUL cut as DecodeTrimmedString, applied to the text produced by
            // CertificateEncoder.BytesToString.
            string text = CertificateEncoder.BytesToString(data);
            for (int position = 0; position < text.Length; position++)
            {
                if (text[position] == '\0')
                {
                    text = CertificateEncoder.Substring(text, 0, position);
                    break;
                }
            }

            return text;
        }

        public static byte[] ToBytes(RfcTraceBuilder builder)
        {
            byte[] bytes = CertificateEncoder.StringToBytes(builder.ToText());
            return bytes;
        }
    }

    /// <summary>
    /// Named parameter whose value lives in a ByteBuffer2, together with Size, Offset, Position and
    /// Index numbers that other code reads and sets.
    /// </summary>
    internal sealed class ParameterDescriptor : IRecordSource
    {
        public string Name = "";
        internal int Size;
        internal int Offset;
        internal int Position;
        internal int Index;
        private string text = "";
        private string description = "";
        /// <summary>
        /// Created with the object, so the constructors only reset or fill it and Value is never
        /// null after construction.
        /// </summary>
        public ByteBuffer2 Value = new ByteBuffer2();

        /// <summary>
        /// Empty parameter: blank name and value, size and offset zero, Position and Index -1.
        /// </summary>
        public ParameterDescriptor()
        {
            this.Name = "";
            this.description = "";
            Value.Clear();
            this.Size = 0;
            this.Offset = 0;
            this.Position = -1;
            this.Index = -1;
        }

        /// <summary>
        /// Stores the value as a string in the buffer and leaves Position and Index at -1 until
        /// they are set.
        /// </summary>
        public ParameterDescriptor(string name, string value, int size)
        {
            this.Name = name;
            this.description = "";
            Value.SetString(value);
            this.Size = size;
            this.Offset = 0;
            this.Position = -1;
            this.Index = -1;
        }

        /// <summary>
        /// Index still starts at -1 here even though Position is supplied. The text is stored
        /// through SetText, the same path later updates use.
        /// </summary>
        public ParameterDescriptor(string name, string value, string text, int size, int offset, int position, string description)
        {
            this.Name = name;
            this.description = description;
            Value.SetString(value);
            this.Size = size;
            this.Offset = offset;
            this.Position = position;
            this.Index = -1;
            this.SetText(text);
        }

        public byte[] GetBytes()
        {
            byte[] bytes = this.Value.GetBytes();
            return bytes;
        }

        public string GetName()
        {
            string name = this.Name;
            return name;
        }

        public int GetSize()
        {
            int size = this.Size;
            return size;
        }

        public int GetPosition()
        {
            int position = this.Position;
            return position;
        }

        public string GetValueText()
        {
            string valueText = this.Value.GetString();
            return valueText;
        }

        internal int GetValueLength()
        {
            int length = this.Value.GetLength();
            return length;
        }

        public int GetIndex()
        {
            int index = this.Index;
            return index;
        }

        public string GetText()
        {
            string result = this.text;
            return result;
        }

        public string GetDescription()
        {
            string result = this.description;
            return result;
        }

        /// <summary>
        /// The plain setters always return 0. The value setters below pass on the result of the
        /// matching ByteBuffer2 call.
        /// </summary>
        public int SetName(string name)
        {
            this.Name = name;
            int result = 0;
            return result;
        }

        public int SetValue(string value)
        {
            int result = this.Value.SetString(value);
            return result;
        }

        /// <summary>
        /// length is handed to the buffer together with the array, so the buffer can take fewer
        /// bytes than the array holds.
        /// </summary>
        public int LoadValue(byte[] data, int length)
        {
            int result = this.Value.LoadBytes(data, length);
            return result;
        }

        public int SetPosition(int position)
        {
            this.Position = position;
            int result = 0;
            return result;
        }

        public int SetIndex(int index)
        {
            this.Index = index;
            int result = 0;
            return result;
        }

        public int SetValueBytes(byte[] data)
        {
            int result = this.Value.SetBytes(data);
            return result;
        }

        public int SetSize(int size)
        {
            this.Size = size;
            int result = 0;
            return result;
        }

        public int SetText(string text)
        {
            this.text = text;
            int result = 0;
            return result;
        }
    }

    /// <summary>
    /// Runs a named query in three remote steps and keeps the last result in memory. Callers move
    /// through selection fields and result rows with an index for each, and every index is checked
    /// before use.
    /// </summary>
    internal sealed class QueryExecutor2 : QueryBase
    {
        /// <summary>
        /// Written as text into the DBACC import parameter on every ExecuteQuery call.
        /// </summary>
        private int connectionHandle;
        /// <summary>
        /// Only 0 or 1, enforced by SetWorkspaceFlag; 1 adds WORKSPACE = "X" to every remote call.
        /// </summary>
        private int workspace;
        /// <summary>
        /// Index into selectFields, -1 when nothing is selected.
        /// </summary>
        private int selectedIndex;
        /// <summary>
        /// Index into resultTable's rows, -1 until SetCurrentRowIndex succeeds.
        /// </summary>
        private int currentRowIndex;
        /// <summary>
        /// Set by ReadFieldDefinitions and cleared by SetQueryName and ClearState; ExecuteQuery
        /// refuses to run while it is false.
        /// </summary>
        private bool queryInfoLoaded;
        private IQueryListener listener = null;
        private RfcTraceBuilder queryName = new RfcTraceBuilder();
        /// <summary>
        /// Output field descriptors, rebuilt by ReadFieldDefinitions from FIELDS and again by
        /// ExecuteQuery from LISTDESC. Their order is the column order of resultTable.
        /// </summary>
        private ObjectList fields = new ObjectList();
        /// <summary>
        /// SelectionOption entries filled by ReadSelectionCatalog.
        /// </summary>
        private ObjectList selections = new ObjectList();
        /// <summary>
        /// Selection parameters from SEL_FIELDS; the entries attached to each are sent as
        /// SELECTION_TABLE rows by ExecuteQuery.
        /// </summary>
        private ObjectList selectFields = new ObjectList();
        private TableParameter resultTable = new TableParameter();
        private RfcTraceBuilder reserved = new RfcTraceBuilder();
        private RfcTraceBuilder userGroup = new RfcTraceBuilder();
        private RfcTraceBuilder variant = new RfcTraceBuilder();

        /// <summary>
        /// Notifications reach the owner only when it implements IQueryListener; otherwise every
        /// Notify call does nothing.
        /// </summary>
        public QueryExecutor2(object owner, object connection) : base(owner, connection)
        {
            if (owner is IQueryListener)
            {
                this.listener = (IQueryListener)owner;
            }

            this.ClearState();
        }

        /// <summary>
        /// Forwards progress to the listener and silently drops it when there is none. The three
        /// Notify overrides below behave the same way.
        /// </summary>
        public override void NotifyProgress(int progress, string message)
        {
            if (this.listener != null)
            {
                this.listener.OnProgress(progress, message);
            }
        }

        public override void NotifyInfo(string message)
        {
            if (this.listener != null)
            {
                this.listener.OnInfo(message);
            }
        }

        public override void NotifyMessage(string message)
        {
            if (this.listener != null)
            {
                this.listener.OnMessage(message);
            }
        }

        public override void NotifyResultData(byte[] data, string first, string second, string third, bool[] flags)
        {
            if (this.listener != null)
            {
                this.listener.OnResultData(data, first, second, third, flags);
            }
        }

        /// <summary>
        /// Brings the executor back to its constructed state: no handle, no selection or row,
        /// workspace 0, query info not loaded, all lists emptied and result streaming switched off.
        /// </summary>
        private void ClearState()
        {
            this.connectionHandle = 0;
            this.selectedIndex = -1;
            this.currentRowIndex = -1;
            this.workspace = 0;
            this.queryInfoLoaded = false;
            this.queryName.Clear();
            this.fields.Clear();
            this.selections.Clear();
            this.resultTable.Reset();
            this.resultTable.SetStreaming(false);
            this.reserved.Clear();
            this.userGroup.Clear();
            this.variant.Clear();
            this.selectFields.Clear();
        }

        public void SetConnectionHandle(int handle)
        {
            this.connectionHandle = handle;
        }

        /// <summary>
        /// Any name change, even to the same name, clears the loaded flag, so ReadFieldDefinitions
        /// must run again before ExecuteQuery.
        /// </summary>
        public void SetQueryName(string name)
        {
            this.queryInfoLoaded = false;
            this.queryName.Set(name);
        }

        public void SetUserGroup(string group)
        {
            this.userGroup.Set(group);
        }

        public void SetVariant(string name)
        {
            this.variant.Set(name);
        }

        /// <summary>
        /// Any value other than 0 or 1 throws with code 804 and keeps the current flag.
        /// </summary>
        public void SetWorkspaceFlag(int flag)
        {
            if (flag == 0 || flag == 1)
            {
                this.workspace = flag;
            }
            else
            {
                throw new RfcException2(804, "Invalid WorkSpace.");
            }
        }

        /// <summary>
        /// Validation runs before the assignment, so a bad index throws and leaves the previous
        /// selection in place.
        /// </summary>
        public void SetSelectedIndex(int index)
        {
            this.ValidateSelectionIndex(index);
            this.selectedIndex = index;
        }

        public int GetSelectedIndex()
        {
            int index = this.selectedIndex;
            return index;
        }

        public int CheckSelectedIndex()
        {
            int result = this.ValidateSelectionIndex(this.selectedIndex);
            return result;
        }

        /// <summary>
        /// Either returns 0 or throws with code 432; it never returns a failure value. With no
        /// selection fields loaded every index fails.
        /// </summary>
        public int ValidateSelectionIndex(int index)
        {
            if (index < 0 || index >= this.selectFields.GetCount())
            {
                throw new RfcException2(432, "Invalid Selection Parameter Index (out of bounds).");
            }

            int result = 0;
            return result;
        }

        public int CheckCurrentRow()
        {
            int result = this.ValidateRowIndex(this.currentRowIndex);
            return result;
        }

        /// <summary>
        /// Same rule for result rows: 0..row count - 1 is accepted, anything else throws code 432.
        /// </summary>
        public int ValidateRowIndex(int index)
        {
            if (index < 0 || index >= this.resultTable.GetRowCount())
            {
                throw new RfcException2(432, "Invalid Query Result Row Index (out of bounds).");
            }

            int result = 0;
            return result;
        }

        /// <summary>
        /// Hands out the live list, so later calls to ReadFieldDefinitions or ExecuteQuery change
        /// what the caller holds.
        /// </summary>
        public ObjectList GetFieldList()
        {
            ObjectList list = this.fields;
            return list;
        }

        public ObjectList GetSelectionList()
        {
            ObjectList list = this.selections;
            return list;
        }

        /// <summary>
        /// Throws when no valid current row is set, for example right after construction or Reset
        /// while the index is still -1.
        /// </summary>
        public ObjectList GetCurrentResultRow()
        {
            this.CheckCurrentRow();
            ObjectList row = this.resultTable.GetRow(this.currentRowIndex).GetFields();
            return row;
        }

        /// <summary>
        /// With a valid selection this returns the selected descriptor's entry list, which
        /// ExecuteQuery later reads. With no valid selection it returns a fresh list held nowhere,
        /// so additions to it are lost.
        /// </summary>
        public ObjectList GetCurrentSelection()
        {
            ObjectList entries;
            if (this.selectedIndex >= 0 && this.selectedIndex < this.selectFields.GetCount())
            {
                SelectFieldDescriptor selectField = this.GetCurrentSelectField();
                if (selectField != null)
                {
                    entries = selectField.GetEntries();
                }
                else
                {
                    entries = new ObjectList();
                }
            }
            else
            {
                entries = new ObjectList();
            }

            return entries;
        }

        public int GetRowCount()
        {
            int count = this.resultTable.GetRowCount();
            return count;
        }

        /// <summary>
        /// A rejected index throws and leaves the current row unchanged.
        /// </summary>
        public void SetCurrentRowIndex(int index)
        {
            this.ValidateRowIndex(index);
            this.currentRowIndex = index;
        }

        public int GetSelectFieldCount()
        {
            int count = this.selectFields.GetCount();
            return count;
        }

        /// <summary>
        /// CheckSelectedIndex either returns 0 or throws, so an invalid index surfaces as an
        /// exception from this method rather than as null.
        /// </summary>
        private SelectFieldDescriptor GetCurrentSelectField()
        {
            SelectFieldDescriptor selectField;
            if (this.CheckSelectedIndex() == 0)
            {
                selectField = (SelectFieldDescriptor)this.selectFields.GetItem(this.selectedIndex);
            }
            else
            {
                selectField = null;
            }

            return selectField;
        }

        /// <summary>
        /// Returns the SPNAME value of the selected field, or throws when the selection index is
        /// out of range.
        /// </summary>
        public string GetSelectFieldName()
        {
            SelectFieldDescriptor selectField = this.GetCurrentSelectField();
            string result;
            if (selectField != null)
            {
                result = selectField.GetParameterName();
            }
            else
            {
                result = "";
            }

            return result;
        }

        /// <summary>
        /// Returns the FNAME value read from SEL_FIELDS, which is also the SELNAME that
        /// ExecuteQuery sends for this field.
        /// </summary>
        public string GetSelectFieldValue()
        {
            SelectFieldDescriptor selectField = this.GetCurrentSelectField();
            string result;
            if (selectField != null)
            {
                result = selectField.GetFieldName();
            }
            else
            {
                result = "";
            }

            return result;
        }

        /// <summary>
        /// Returns the FTEXT value stored as the selected field's text.
        /// </summary>
        public string GetSelectFieldOption()
        {
            SelectFieldDescriptor selectField = this.GetCurrentSelectField();
            string result;
            if (selectField != null)
            {
                result = selectField.GetText();
            }
            else
            {
                result = "";
            }

            return result;
        }

        public int GetSelectFieldLength()
        {
            SelectFieldDescriptor selectField = this.GetCurrentSelectField();
            int result;
            if (selectField != null)
            {
                result = selectField.GetLength();
            }
            else
            {
                result = 0;
            }

            return result;
        }

        public int GetSelectFieldDecimals()
        {
            SelectFieldDescriptor selectField = this.GetCurrentSelectField();
            int result;
            if (selectField != null)
            {
                result = selectField.GetDecimals();
            }
            else
            {
                result = 0;
            }

            return result;
        }

        /// <summary>
        /// Local state is cleared before the base reset runs, and the result of the base reset is
        /// returned.
        /// </summary>
        public override int Reset()
        {
            this.ClearState();
            int result = base.Reset();
            return result;
        }

        /// <summary>
        /// Requires a query name and a prior ReadFieldDefinitions. It sends the selections, invokes
        /// the call, and replaces both the field list and the result table with what comes back.
        /// </summary>
        public void ExecuteQuery()
        {
            if (this.queryName.GetLength() == 0)
            {
                throw new RfcException2(-1, "QueryName not specified.");
            }

            if (!this.queryInfoLoaded)
            {
                throw new RfcException2(-1, "Missing query information. Call GetQueryInfo before attempting this operation.");
            }

            // The numeric connection handle travels as text in the DBACC parameter.
            RfcTraceBuilder databaseAccess = new RfcTraceBuilder();
            databaseAccess.SetInt(this.connectionHandle);
            this.SetFunctionName("RSAQ_REMOTE_QUERY_CALL");
            this.ClearParameters();
            this.SetImportParameter("QUERY", this.queryName.ToText());
            this.SetImportParameter("USERGROUP", this.userGroup.ToText());
            this.SetImportParameter("VARIANT", this.variant.ToText());
            this.SetImportParameter("SKIP_SELSCREEN", "X");
            this.SetImportParameter("DATA_TO_MEMORY", "X");
            this.SetImportParameter("DBACC", databaseAccess.ToText());
            if (this.workspace == 1)
            {
                this.SetImportParameter("WORKSPACE", "X");
            }

            // Makes SELECTION_TABLE the current table for the row writes below. If no table has
            // that name, the loop ends with the last table still selected.
            for (int tableIndex = 0; tableIndex < this.GetTableCount(); tableIndex++)
            {
                this.SelectTable(tableIndex);
                if (this.CompareNames(this.GetCurrentTableName(), "SELECTION_TABLE") == 0)
                {
                    break;
                }
            }

            // Each entry of each selection field becomes one row. The field's name and kind text
            // are shared by all its entries, and a field with no entries adds no rows.
            for (int fieldIndex = 0; fieldIndex < this.selectFields.GetCount(); fieldIndex++)
            {
                SelectFieldDescriptor selectField = (SelectFieldDescriptor)this.selectFields.GetItem(fieldIndex);
                RfcTraceBuilder selectionName = new RfcTraceBuilder();
                RfcTraceBuilder kind = new RfcTraceBuilder();
                selectionName.Set(selectField.GetFieldName());
                SelectFieldDescriptor.KindToText(selectField.GetKind(), kind);
                for (int entryIndex = 0; entryIndex < selectField.GetEntries().GetCount(); entryIndex++)
                {
                    SelectionEntry entry = (SelectionEntry)selectField.GetEntries().GetItem(entryIndex);
                    RfcTraceBuilder sign = new RfcTraceBuilder();
                    RfcTraceBuilder option = new RfcTraceBuilder();
                    RfcTraceBuilder high = new RfcTraceBuilder();
                    RfcTraceBuilder low = new RfcTraceBuilder();
                    high.Set(entry.GetHigh());
                    low.Set(entry.GetLow());
                    SelectionEntry.SignToText(entry.GetSign(), sign);
                    SelectionEntry.OptionToText(entry.GetOption(), option);
                    // Appends a row by growing the row count by one and selecting the new last
                    // index: with 2 rows present the count becomes 3 and row 2 is filled.
                    int newRow = this.GetTableRowCount();
                    this.SetTableRowCount(newRow + 1);
                    this.SelectRow(newRow);
                    // Columns are matched by name, so their order in the table does not matter,
                    // and columns with other names are left as they are.
                    for (int columnIndex = 0; columnIndex < this.GetRowFields().GetCount(); columnIndex++)
                    {
                        RfcTraceBuilder columnName = new RfcTraceBuilder();
                        RfcField column = (RfcField)this.GetRowFields().GetItem(columnIndex);
                        columnName.Set(column.GetName());
                        if (this.CompareNames(columnName.ToText(), "SELNAME") == 0)
                        {
                            this.SetFieldText(columnIndex, selectionName.ToText(), selectionName.GetLength());
                        }
                        else if (this.CompareNames(columnName.ToText(), "KIND") == 0)
                        {
                            this.SetFieldText(columnIndex, kind.ToText(), kind.GetLength());
                        }
                        else if (this.CompareNames(columnName.ToText(), "SIGN") == 0)
                        {
                            this.SetFieldText(columnIndex, sign.ToText(), sign.GetLength());
                        }
                        else if (this.CompareNames(columnName.ToText(), "OPTION") == 0)
                        {
                            this.SetFieldText(columnIndex, option.ToText(), option.GetLength());
                        }
                        else if (this.CompareNames(columnName.ToText(), "LOW") == 0)
                        {
                            this.SetFieldText(columnIndex, low.ToText(), low.GetLength());
                        }
                        else if (this.CompareNames(columnName.ToText(), "HIGH") == 0)
                        {
                            this.SetFieldText(columnIndex, high.ToText(), high.GetLength());
                        }
                    }
                }
            }

            this.Invoke();
            // The result tables are located by name after the call, because their position among
            // the table parameters is not relied on.
            for (int tableIndex = 0; tableIndex < this.GetTableCount(); tableIndex++)
            {
                this.SelectTable(tableIndex);
                if (this.CompareNames(this.GetCurrentTableName(), "LISTDESC") == 0)
                {
                    break;
                }
            }

            // The loop leaves the last table selected when nothing matched, so the name is checked
            // again to detect a missing LISTDESC.
            if (this.CompareNames(this.GetCurrentTableName(), "LISTDESC") != 0)
            {
                throw new RfcException2(833, "Execute Query error, can't get LISTDESC table parameter.");
            }

            // Field definitions from ReadFieldDefinitions are dropped here. Each LISTDESC row
            // becomes both a field descriptor and a result column, in the same order, so column n
            // of LDATA maps to fields[n].
            this.fields.Clear();
            this.resultTable.Reset();
            for (int rowIndex = 0; rowIndex < this.GetTableRowCount(); rowIndex++)
            {
                this.SelectRow(rowIndex);
                FieldDescriptor field = new FieldDescriptor();
                RfcTraceBuilder internalName = new RfcTraceBuilder();
                RfcTraceBuilder newName = new RfcTraceBuilder();
                RfcTraceBuilder type = new RfcTraceBuilder();
                RfcTraceBuilder length = new RfcTraceBuilder();
                RfcTraceBuilder decimals = new RfcTraceBuilder();
                RfcTraceBuilder description = new RfcTraceBuilder();
                // Columns are again matched by name. A column that is absent leaves its value
                // empty before the numeric conversions below.
                for (int columnIndex = 0; columnIndex < this.GetRowFields().GetCount(); columnIndex++)
                {
                    RfcTraceBuilder columnName = new RfcTraceBuilder();
                    ByteBuffer2 columnValue = new ByteBuffer2();
                    RfcField column = (RfcField)this.GetRowFields().GetItem(columnIndex);
                    columnName.Set(column.GetName());
                    columnValue.SetBytes(column.GetRawValue());
                    if (this.CompareNames(columnName.ToText(), "FNAMEINT") == 0)
                    {
                        internalName.Set(columnValue.GetString());
                    }
                    else if (this.CompareNames(columnName.ToText(), "FNAMENEW") == 0)
                    {
                        newName.Set(columnValue.GetString());
                    }
                    else if (this.CompareNames(columnName.ToText(), "FTYP") == 0)
                    {
                        type.Set(columnValue.GetString());
                    }
                    else if (this.CompareNames(columnName.ToText(), "FLEN") == 0)
                    {
                        length.Set(columnValue.GetString());
                    }
                    else if (this.CompareNames(columnName.ToText(), "FDEC") == 0)
                    {
                        decimals.Set(columnValue.GetString());
                    }
                    else if (this.CompareNames(columnName.ToText(), "FDESC") == 0)
                    {
                        description.Set(columnValue.GetString());
                    }
                }

                field.SetName(internalName.ToText());
                field.SetDecimals(decimals.ToInt());
                field.SetLength(length.ToInt());
                field.SetDescription(description.ToText());
                field.SetAlternateName(newName.ToText());
                // The type code is taken from the first character of FTYP only.
                field.SetDataType(TableParameter.GetTypeCode(type.CharAt(0)));
                this.fields.Add(field);
                this.resultTable.AddColumnDefinition(field.GetName(), 0, field.GetLength(), field.GetDecimals(), field.GetDataType(), "");
            }

            for (int tableIndex = 0; tableIndex < this.GetTableCount(); tableIndex++)
            {
                this.SelectTable(tableIndex);
                if (this.CompareNames(this.GetCurrentTableName(), "LDATA") == 0)
                {
                    break;
                }
            }

            if (this.CompareNames(this.GetCurrentTableName(), "LDATA") != 0)
            {
                throw new RfcException2(833, "Execute Query Error (Table parameter LDATA not found).");
            }

            // columnPosition and resultRow live outside the row loop, so one result row can span
            // several LDATA lines, and one line can hold several rows.
            int fieldCount = this.fields.GetCount();
            int columnPosition = 0;
            ResultRowEntry resultRow = null;
            for (int rowIndex = 0; rowIndex < this.GetTableRowCount(); rowIndex++)
            {
                this.SelectRow(rowIndex);
                RfcTraceBuilder line = new RfcTraceBuilder();
                RfcField lineField = (RfcField)this.GetRowFields().GetItem(0);
                line.SetBytes(lineField.GetRawValue());
                // Each line is a run of items: a length in its first three characters, the value
                // starting at index 4, and a gap of one character before the next item. A tail of
                // four characters or fewer is not parsed.
                while (line.GetLength() > 4)
                {
                    RfcTraceBuilder lengthText = new RfcTraceBuilder();
                    ByteBuffer2 value = new ByteBuffer2();
                    lengthText.Assign(line);
                    value.Assign(line);
                    // For an item with length 5 the value is kept by KeepRange(4, 9), and the rest
                    // of the line starts at index 10.
                    lengthText.Slice(0, 3);
                    value.KeepRange(4, 4 + lengthText.ToInt());
                    this.NormalizeValue(columnPosition, value);
                    int nextStart = 4 + lengthText.ToInt() + 1;
                    // When the next item would start at or past the end, the line is emptied
                    // instead so the while loop stops.
                    if (nextStart < line.GetLength())
                    {
                        line.RemoveStart(nextStart);
                    }
                    else
                    {
                        line.Clear();
                    }

                    // A new result row is built only when the column counter has wrapped to 0.
                    // Values in between fill the row created last.
                    if (columnPosition == 0)
                    {
                        this.resultTable.BuildRowBuffer();
                        resultRow = this.resultTable.GetRow(this.resultTable.GetRowCount() - 1);
                    }

                    resultRow.SetValue(columnPosition, value.GetBytes());
                    columnPosition++;
                    // Wraps after the last field, for example with 3 fields the counter runs 0, 1,
                    // 2, 0, ..., starting a fresh row on each return to 0.
                    columnPosition %= fieldCount;
                }
            }
        }

        /// <summary>
        /// For fields with data type code 6, leading zeros are stripped but one character always
        /// remains: "000120" becomes "120" and "000" becomes "0". Other types pass through, and the
        /// return value is always 0.
        /// </summary>
        private int NormalizeValue(int fieldIndex, ByteBuffer2 value)
        {
            int result = 0;
            FieldDescriptor field = (FieldDescriptor)this.fields.GetItem(fieldIndex);
            if (field.GetDataType() == 6)
            {
                while (value.StartsWith("0") && value.GetLength() > 1)
                {
                    value.RemoveLeading(1);
                }
            }

            return result;
        }

        /// <summary>
        /// Writes into the column of the row currently selected by SelectRow; length is passed on
        /// to the field with the text.
        /// </summary>
        private int SetFieldText(int columnIndex, string text, int length)
        {
            RfcField column = (RfcField)this.GetRowFields().GetItem(columnIndex);
            int result = column.SetTextValue(text, length);
            return result;
        }

        /// <summary>
        /// Loads output fields and selection fields for the current query name, and sets the loaded
        /// flag that ExecuteQuery needs.
        /// </summary>
        public void ReadFieldDefinitions()
        {
            if (this.queryName.GetLength() == 0)
            {
                throw new RfcException2(-1, "QueryName not specified.");
            }

            this.SetFunctionName("RSAQ_REMOTE_QUERY_FIELDLIST");
            this.ClearParameters();
            // Lists are cleared before Invoke, so if the call throws they stay empty, and the
            // selected index may then point past the end of selectFields.
            this.fields.Clear();
            this.resultTable.Reset();
            this.selectFields.Clear();
            this.SetImportParameter("QUERY", this.queryName.ToText());
            this.SetImportParameter("USERGROUP", this.userGroup.ToText());
            if (this.workspace == 1)
            {
                this.SetImportParameter("WORKSPACE", "X");
            }

            this.Invoke();
            // Every table is scanned. Only FIELDS and SEL_FIELDS are read, and any other table is
            // ignored.
            for (int tableIndex = 0; tableIndex < this.GetTableCount(); tableIndex++)
            {
                this.SelectTable(tableIndex);
                if (this.CompareNames(this.GetCurrentTableName(), "FIELDS") == 0)
                {
                    for (int rowIndex = 0; rowIndex < this.GetTableRowCount(); rowIndex++)
                    {
                        this.SelectRow(rowIndex);
                        FieldDescriptor field = new FieldDescriptor();
                        RfcTraceBuilder listId = new RfcTraceBuilder();
                        RfcTraceBuilder lineNumber = new RfcTraceBuilder();
                        RfcTraceBuilder position = new RfcTraceBuilder();
                        RfcTraceBuilder name = new RfcTraceBuilder();
                        RfcTraceBuilder outputLength = new RfcTraceBuilder();
                        RfcTraceBuilder decimals = new RfcTraceBuilder();
                        RfcTraceBuilder currency = new RfcTraceBuilder();
                        RfcTraceBuilder type = new RfcTraceBuilder();
                        for (int columnIndex = 0; columnIndex < this.GetRowFields().GetCount(); columnIndex++)
                        {
                            RfcTraceBuilder columnName = new RfcTraceBuilder();
                            ByteBuffer2 columnValue = new ByteBuffer2();
                            RfcField column = (RfcField)this.GetRowFields().GetItem(columnIndex);
                            columnName.Set(column.GetName());
                            columnValue.SetBytes(column.GetRawValue());
                            if (this.CompareNames(columnName.ToText(), "LID") == 0)
                            {
                                listId.Set(columnValue.GetString());
                            }
                            else if (this.CompareNames(columnName.ToText(), "LINE") == 0)
                            {
                                lineNumber.Set(columnValue.GetString());
                            }
                            else if (this.CompareNames(columnName.ToText(), "POS") == 0)
                            {
                                position.Set(columnValue.GetString());
                            }
                            else if (this.CompareNames(columnName.ToText(), "NAME") == 0)
                            {
                                name.Set(columnValue.GetString());
                            }
                            else if (this.CompareNames(columnName.ToText(), "OLENG") == 0)
                            {
                                outputLength.Set(columnValue.GetString());
                            }
                            else if (this.CompareNames(columnName.ToText(), "DECIMALS") == 0)
                            {
                                decimals.Set(columnValue.GetString());
                            }
                            else if (this.CompareNames(columnName.ToText(), "CURRY") == 0)
                            {
                                currency.Set(columnValue.GetString());
                            }
                            else if (this.CompareNames(columnName.ToText(), "TYPE") == 0)
                            {
                                type.Set(columnValue.GetString());
                            }
                        }

                        field.SetName(name.ToText());
                        // The output length from OLENG becomes the field length; decimals and the
                        // first TYPE character follow.
                        field.SetLength(outputLength.ToInt());
                        field.SetDecimals(decimals.ToInt());
                        field.SetDataType(TableParameter.GetTypeCode(type.CharAt(0)));
                        this.fields.Add(field);
                    }
                }
                else if (this.CompareNames(this.GetCurrentTableName(), "SEL_FIELDS") == 0)
                {
                    for (int rowIndex = 0; rowIndex < this.GetTableRowCount(); rowIndex++)
                    {
                        this.SelectRow(rowIndex);
                        SelectFieldDescriptor selectField = new SelectFieldDescriptor();
                        RfcTraceBuilder parameterName = new RfcTraceBuilder();
                        RfcTraceBuilder fieldName = new RfcTraceBuilder();
                        RfcTraceBuilder text = new RfcTraceBuilder();
                        RfcTraceBuilder length = new RfcTraceBuilder();
                        RfcTraceBuilder kind = new RfcTraceBuilder();
                        RfcTraceBuilder type = new RfcTraceBuilder();
                        for (int columnIndex = 0; columnIndex < this.GetRowFields().GetCount(); columnIndex++)
                        {
                            RfcTraceBuilder columnName = new RfcTraceBuilder();
                            ByteBuffer2 columnValue = new ByteBuffer2();
                            RfcField column = (RfcField)this.GetRowFields().GetItem(columnIndex);
                            columnName.Set(column.GetName());
                            columnValue.SetBytes(column.GetRawValue());
                            if (this.CompareNames(columnName.ToText(), "KIND") == 0)
                            {
                                kind.Set(columnValue.GetString());
                            }
                            else if (this.CompareNames(columnName.ToText(), "SPNAME") == 0)
                            {
                                parameterName.Set(columnValue.GetString());
                            }
                            else if (this.CompareNames(columnName.ToText(), "FTEXT") == 0)
                            {
                                text.Set(columnValue.GetString());
                            }
                            else if (this.CompareNames(columnName.ToText(), "FNAME") == 0)
                            {
                                fieldName.Set(columnValue.GetString());
                            }
                            else if (this.CompareNames(columnName.ToText(), "LENGTH") == 0)
                            {
                                length.Set(columnValue.GetString());
                            }
                            else if (this.CompareNames(columnName.ToText(), "TYPE") == 0)
                            {
                                type.Set(columnValue.GetString());
                            }
                        }

                        // Rows whose SPNAME starts with "%" are not added as selection fields.
                        if (!parameterName.StartsWith("%"))
                        {
                            selectField.SetDataType(TableParameter.GetTypeCode(type.CharAt(0)));
                            selectField.SetText(text.ToText());
                            selectField.SetParameterName(parameterName.ToText());
                            selectField.SetFieldName(fieldName.ToText());
                            selectField.SetLength(length.ToInt());
                            // Kind "S" is stored as 0 and every other kind, including an empty
                            // one, as 1.
                            if (kind.IsEqual("S"))
                            {
                                selectField.SetKind(0);
                            }
                            else
                            {
                                selectField.SetKind(1);
                            }

                            this.selectFields.Add(selectField);
                        }
                    }
                }
            }

            // Reached only when Invoke and parsing complete without throwing.
            this.queryInfoLoaded = true;
        }

        /// <summary>
        /// Lists stored selections for the current query. User group and query name are sent as
        /// generic patterns, with "*" when the user group is empty, and every function area is
        /// covered by "*".
        /// </summary>
        public void ReadSelectionCatalog()
        {
            if (this.queryName.GetLength() == 0)
            {
                throw new RfcException2(-1, "QueryName not specified.");
            }

            this.SetFunctionName("RSAQ_REMOTE_QUERY_CALL_CATALOG");
            this.ClearParameters();
            this.SetImportParameter("GENERIC_FUNCAREA", "*");
            if (this.workspace == 1)
            {
                this.SetImportParameter("WORKSPACE", "X");
            }

            if (this.userGroup.GetLength() != 0)
            {
                this.SetImportParameter("GENERIC_USERGROUP", this.userGroup.ToText());
            }
            else
            {
                this.SetImportParameter("GENERIC_USERGROUP", "*");
            }

            if (this.queryName.GetLength() != 0)
            {
                this.SetImportParameter("GENERIC_QUERYNAME", this.queryName.ToText());
            }
            else
            {
                this.SetImportParameter("GENERIC_QUERYNAME", "*");
            }

            this.Invoke();
            // Cleared only after Invoke returns, so a failed call keeps the previous catalog.
            this.selections.Clear();
            // Only the first table parameter is read, whatever its name.
            this.SelectTable(0);
            for (int rowIndex = 0; rowIndex < this.GetTableRowCount(); rowIndex++)
            {
                this.SelectRow(rowIndex);
                SelectionOption selection = new SelectionOption();
                for (int columnIndex = 0; columnIndex < this.GetRowFields().GetCount(); columnIndex++)
                {
                    RfcTraceBuilder columnName = new RfcTraceBuilder();
                    ByteBuffer2 columnValue = new ByteBuffer2();
                    RfcField column = (RfcField)this.GetRowFields().GetItem(columnIndex);
                    columnName.Set(column.GetName());
                    columnValue.SetBytes(column.GetRawValue());
                    if (this.CompareNames(columnName.ToText(), "NUM") == 0)
                    {
                        selection.SetNumber(columnValue.GetString());
                    }
                    else if (this.CompareNames(columnName.ToText(), "QUERY") == 0)
                    {
                        selection.SetQuery(columnValue.GetString());
                    }
                    else if (this.CompareNames(columnName.ToText(), "VARIANT") == 0)
                    {
                        selection.SetVariant(columnValue.GetString());
                    }
                }

                this.selections.Add(selection);
            }
        }

        /// <summary>
        /// When the column context carries the QueryFieldsOriginalName setting and its flag is
        /// true, the FNAMENEW name of that column's field is returned. A false flag or an index
        /// outside the field list gives an empty string. Without the setting the base naming
        /// applies. Alternate names are set only in ExecuteQuery's LISTDESC pass.
        /// </summary>
        protected internal override string GetFieldName(ColumnContext context)
        {
            string result;
            if (context.IsSetting("QueryFieldsOriginalName"))
            {
                int index = context.GetColumnIndex();
                if (index >= 0 && index < this.fields.GetCount())
                {
                    FieldDescriptor field = (FieldDescriptor)this.fields.GetItem(index);
                    if (context.GetBool())
                    {
                        result = field.GetAlternateName();
                    }
                    else
                    {
                        result = "";
                    }
                }
                else
                {
                    result = "";
                }
            }
            else
            {
                result = base.GetFieldName(context);
            }

            return result;
        }
    }
}
