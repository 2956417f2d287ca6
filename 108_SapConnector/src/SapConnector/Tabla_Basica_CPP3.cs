/*
 * Supplies low-level conversions and the remote query workflow for an RFC connector. NativeConvert
 * is a set of static helpers that swap byte order, read integers, characters and strings from byte
 * arrays or unmanaged pointers, and encode or decode text either as UTF-16 or through
 * BufferHelper, with a unicode flag choosing the path. ParameterDescriptor keeps a named parameter
 * value in a ByteBuffer together with kind, start, decimals, scale, description and alias. Each
 * RfcQueryHandler operation passes one of three remote function names
 * (RSAQ_REMOTE_QUERY_FIELDLIST, RSAQ_REMOTE_QUERY_CALL, RSAQ_REMOTE_QUERY_CALL_CATALOG) to P,
 * supplies named values through T, and turns the returned table parameters into field descriptors,
 * selection rows, result rows or catalog entries. A caller sets the query name and runs
 * LoadQueryFieldList, which sets the flag ExecuteQuery checks, and only then can run ExecuteQuery
 * and step through results with SetCurrentRow.
 */
#pragma warning disable 1591

namespace SapConnector
{
    using System;

/// <summary>
/// Every method is static. A byteOrder of 1 requests swapping and any other value leaves data
/// untouched; the unicode flag picks UTF-16 for text, leaves 16-bit values unswapped, and for
/// 32-bit values exchanges only the two 16-bit halves instead of reversing all four bytes.
/// </summary>
sealed class NativeConvert
{
	/// <summary>
	/// Exchanges the low and high byte: 0x1234 becomes 0x3412. Masking with 255 after the
	/// arithmetic right shift drops the sign bits, so the negative pattern 0x8001 still becomes
	/// 0x0180.
	/// </summary>
	private static short SwapBytes(short value)
	{
		short swapped = (short)((((int)value & 255) << 8) | (((int)value >> 8) & 255));
		return swapped;
	}

	private static int SwapInt32(int value, bool keepByteOrder)
	{
		// The old low half moves to the top and the old high half to the bottom; with
		// keepByteOrder false each half is also byte-swapped, so 0x11223344 becomes 0x44332211,
		// while with keepByteOrder true it becomes 0x33441122. The & 65535 masks stop a negative
		// short from sign-extending into the other half, and the unsigned shift keeps the top half
		// free of sign bits.
		int swapped = (((keepByteOrder ? ((short)value) : SwapBytes((short)value)) & 65535) << 16) | ((keepByteOrder ? ((short)(((uint)value) >> 16)) : SwapBytes((short)(((uint)value) >> 16))) & 65535);
		return swapped;
	}

	/// <summary>
	/// Reverses the range in place and hands back the same array object, which is why callers
	/// simply reassign their buffer variable.
	/// </summary>
	private static byte[] ReverseRange(byte[] data, int offset, int length)
	{
		Array.Reverse(data, offset, length);
		byte[] result = data;
		return result;
	}

	public static short ConvertShortByteOrder(short value, int byteOrder, bool unicode)
	{
		short result;
		// 16-bit values are swapped only for byteOrder 1 in non-unicode mode; in unicode mode they
		// pass through unchanged, matching what ToBytes16 does on the write side.
		if (byteOrder == 1 && !unicode)
		{
			result = SwapBytes(value);
		}
		else
		{
			result = value;
		}
		return result;
	}

	public static int ConvertIntByteOrder(int value, int byteOrder, bool unicode)
	{
		int result;
		// For byteOrder 1 the unicode flag goes to SwapInt32 as keepByteOrder: non-unicode
		// reverses all four bytes, unicode only exchanges the 16-bit halves. ToBytes32 produces
		// the same layout when writing.
		if (byteOrder == 1)
		{
			result = SwapInt32(value, unicode);
		}
		else
		{
			result = value;
		}
		return result;
	}

	public static int ReadInt32(byte[] data, int byteOrder, bool unicode)
	{
		// The value BufferHelper.O yields for the arguments 0, 4 and true is then put through
		// ConvertIntByteOrder, so the result depends on both byteOrder and unicode.
		int raw = BufferHelper.O(data, 0, 4, true);
		int result = ConvertIntByteOrder(raw, byteOrder, unicode);
		return result;
	}

	public static int ReadInt16(byte[] data, int byteOrder, bool unicode)
	{
		// Narrowing to short before conversion means the returned int is sign-extended: when no
		// swap applies, the 16-bit pattern 0xFFFE comes back as -2, not 65534.
		short raw = (short)BufferHelper.O(data, 0, 2, true);
		int result = ConvertShortByteOrder(raw, byteOrder, unicode);
		return result;
	}

	public static int ReadByte(byte[] data)
	{
		// The byte cast limits the result to 0 through 255.
		int result = (byte)BufferHelper.O(data, 0, 1, true);
		return result;
	}

	public static double ReadDouble(byte[] data)
	{
		double result = BitConverter.ToDouble(data, 0);
		return result;
	}

	public static int ReadInt32FromPointer(nint pointer, int offset, int byteOrder, bool unicode)
	{
		// Copies four bytes starting at pointer + offset one at a time with Marshal.ReadByte, then
		// decodes them with ReadInt32 so the same byte-order rules apply as for managed arrays.
		byte[] bytes = new byte[4];
		for (int i = 0; i < bytes.Length; i++)
		{
			bytes[i] = System.Runtime.InteropServices.Marshal.ReadByte(pointer, offset + i);
		}
		int result = ReadInt32(bytes, byteOrder, unicode);
		return result;
	}

	public static char ReadCharFromPointer(nint pointer, int offset, bool unicode)
	{
		char result;
		if (!unicode)
		{
			// Non-unicode mode widens one byte straight to a char without any code page, so byte
			// 0x41 gives 'A' and 0xE9 gives U+00E9.
			result = (char)System.Runtime.InteropServices.Marshal.ReadByte(pointer, offset);
		}
		else
		{
			char first = '\0';
			byte[] bytes = new byte[2];
			bytes[0] = System.Runtime.InteropServices.Marshal.ReadByte(pointer, offset);
			bytes[1] = System.Runtime.InteropServices.Marshal.ReadByte(pointer, offset + 1);
			// Unicode mode reads two bytes and decodes them as little-endian UTF-16 via
			// Encoding.Unicode; '\0' is returned only if decoding yields no character.
			char[] chars = System.Text.Encoding.Unicode.GetChars(bytes, 0, bytes.Length);
			if (chars.Length != 0)
			{
				first = chars[0];
			}
			result = first;
		}
		return result;
	}

	/// <summary>
	/// Either way the string is copied into memory from the COM task allocator that belongs to the
	/// caller, who must release it with Marshal.FreeCoTaskMem.
	/// </summary>
	public static nint AllocStringPointer(string text, bool unicode)
	{
		nint result;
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
	/// length is passed straight to the Marshal call: PtrToStringUni treats it as a count of UTF-16
	/// characters, PtrToStringAnsi as a count of bytes.
	/// </summary>
	public static string ReadPointerString(nint pointer, int length, bool unicode)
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

	public static string ReadByteStringFromPointer(nint pointer, int offset, int length, bool unicode)
	{
		string result = "";
		// A length of zero or less returns an empty string without reading the pointer at all.
		if (length > 0)
		{
			byte[] bytes = new byte[length];
			for (int i = 0; i < length; i++)
			{
				bytes[i] = System.Runtime.InteropServices.Marshal.ReadByte(pointer, i + offset);
			}
			// length counts bytes, not characters: in unicode mode a length of 6 decodes to three
			// characters.
			result = DecodeString(bytes, 0, length, unicode);
		}
		return result;
	}

	public static byte[] ToBytes32(int value, int byteOrder, bool unicode)
	{
		byte[] bytes = new byte[4];
		BufferHelper.L(value, bytes, 0, 4);
		// For byteOrder 1 the four bytes are reversed and, in unicode mode, each two-byte half is
		// reversed back, so [a,b,c,d] becomes [d,c,b,a] or [c,d,a,b] respectively; this mirrors
		// ConvertIntByteOrder on the read side.
		if (byteOrder == 1)
		{
			bytes = ReverseRange(bytes, 0, 4);
			if (unicode)
			{
				bytes = ReverseRange(bytes, 0, 2);
				bytes = ReverseRange(bytes, 2, 2);
			}
		}
		return bytes;
	}

	public static byte[] ToBytes16(short value, int byteOrder, bool unicode)
	{
		byte[] bytes = new byte[2];
		BufferHelper.L(value, bytes, 0, 2);
		// Two-byte values are reversed only for byteOrder 1 without unicode, the same rule
		// ConvertShortByteOrder applies when reading.
		if (byteOrder == 1 && !unicode)
		{
			bytes = ReverseRange(bytes, 0, 2);
		}
		return bytes;
	}

	public static byte[] ToBytesDouble(double value)
	{
		// As with ReadDouble, the bytes are in machine order and byteOrder plays no part.
		byte[] bytes = BitConverter.GetBytes(value);
		return bytes;
	}

	public static byte[] EncodeString(string text, bool unicode)
	{
		byte[] bytes;
		if (unicode)
		{
			// Encoding.Unicode gives little-endian UTF-16, two bytes per UTF-16 code unit, and
			// GetBytes adds no byte-order mark.
			bytes = System.Text.Encoding.Unicode.GetBytes(text);
		}
		else
		{
			bytes = BufferHelper.Id(text);
		}
		return bytes;
	}

	public static string DecodeString(byte[] data, int offset, int length, bool unicode)
	{
		string text;
		if (unicode)
		{
			// Unicode mode decodes length bytes from offset as little-endian UTF-16; the other
			// mode goes through BufferHelper.F.
			text = System.Text.Encoding.Unicode.GetString(data, offset, length);
		}
		else
		{
			text = BufferHelper.F(data, offset, length);
		}
		return text;
	}

	public static string DecodeTrimmedString(byte[] data, int offset, int length, bool unicode)
	{
		string text = DecodeString(data, offset, length, unicode);
		// Scans for the first NUL character; when found, BufferHelper.J receives the text, 0 and
		// its index, and the scan stops, so later NULs play no part. Without a NUL the decoded
		// text is returned as is.
		for (int i = 0; i < text.Length; i++)
		{
			if (text[i] == '\0')
			{
				text = BufferHelper.J(text, 0, i);
				break;
			}
		}
		return text;
	}

	public static int GetStringByteSize(string text, bool unicode)
	{
		// Counts UTF-16 code units, doubled in unicode mode: "abc" gives 3, or 6 with unicode.
		int size = text.Length;
		if (unicode)
		{
			size *= 2;
		}
		return size;
	}

	public static string TrimEndWhitespace(string text)
	{
		// TrimEnd with an empty char array removes all trailing white-space characters as defined
		// by char.IsWhiteSpace, not only spaces.
		string result = text.TrimEnd(new char[0]);
		return result;
	}

	public static byte[] TrimTrailingSpaceBytes(byte[] data)
	{
		int length = data.Length;
		// Walks back over trailing 0x20 bytes only: for bytes 41 20 20 the length drops to 1, an
		// all-space array drops to 0, and a tab or NUL stops the walk.
		while (length > 0 && data[length - 1] == 32)
		{
			length--;
		}
		byte[] result = BufferHelper.M(data, 0, length);
		return result;
	}

	public static string DecodeTrimmedText(byte[] data)
	{
		// Same first-NUL cut as DecodeTrimmedString, applied to the string BufferHelper.II
		// produces from the bytes.
		string text = BufferHelper.II(data);
		for (int i = 0; i < text.Length; i++)
		{
			if (text[i] == '\0')
			{
				text = BufferHelper.J(text, 0, i);
				break;
			}
		}
		return text;
	}

	public static byte[] ToBytesFromValue(TextBuffer3 value)
	{
		byte[] bytes = BufferHelper.IB(value.w());
		return bytes;
	}

};

/// <summary>
/// Holds one named parameter: its value lives in the per-instance Buffer and is read back through
/// GetBytes, GetValueText and GetBufferLength, while kind, start, decimals, scale, description and
/// alias are plain fields.
/// </summary>
sealed class ParameterDescriptor : RfcParamBase
{

	public string Name = "";
	private string description = "";
	private string alias = "";
	internal int Kind;
	internal int Start;
	/// <summary>
	/// Decimals and Scale start at -1 from the first two constructors; Scale stays -1 from all
	/// three until SetScale runs.
	/// </summary>
	internal int Decimals;
	internal int Scale;
	public ByteBuffer Buffer = new ByteBuffer();


	/// <summary>
	/// Prepares Buffer with A() rather than writing a value, and keeps the empty description from
	/// its initializer.
	/// </summary>
	public ParameterDescriptor()
	{
		this.Name = "";
		this.alias = "";
		Buffer.A();
		Kind = 0;
		Start = 0;
		Decimals = -1;
		Scale = -1;
	}

	public ParameterDescriptor(string name, string value, int kind)
	{
		this.Name = name;
		this.alias = "";
		Buffer.s(value);
		Kind = kind;
		Start = 0;
		Decimals = -1;
		Scale = -1;
	}

	/// <summary>
	/// Description is stored through SetDescription, whose 0 result is discarded.
	/// </summary>
	public ParameterDescriptor(string name, string value, string description, int kind, int start, int decimals, string alias)
	{
		this.Name = name;
		this.alias = alias;
		Buffer.s(value);
		Kind = kind;
		Start = start;
		Decimals = decimals;
		Scale = -1;
		SetDescription(description);
	}

	/// <summary>
	/// Gets the data of this parameter.
	/// </summary>
	/// <returns>Parameter data.</returns>
	public byte[] GetBytes()
	{
		byte[] data = Buffer.F();
		return data;
	}

	public string GetName()
	{
		string name = this.Name;
		return name;
	}

	public int GetKind()
	{
		int kind = Kind;
		return kind;
	}

	public int GetDecimals()
	{
		int decimals = Decimals;
		return decimals;
	}

	public string GetValueText()
	{
		string text = Buffer.x();
		return text;
	}

	internal int GetBufferLength()
	{
		int length = Buffer.J();
		return length;
	}

	public int GetScale()
	{
		int scale = Scale;
		return scale;
	}

	public string GetDescription()
	{
		string text = description;
		return text;
	}

	public string GetAlias()
	{
		string text = this.alias;
		return text;
	}

	/// <summary>
	/// Like the other plain setters here, always returns 0; only WriteText, ReadFrom and WriteBytes
	/// pass on a result from Buffer.
	/// </summary>
	public int SetName(string name)
	{
		this.Name = name;
		int result = 0;
		return result;
	}

	public int WriteText(string text)
	{
		int result = Buffer.s(text);
		return result;
	}

	public int ReadFrom(byte[] data, int length)
	{
		int result = Buffer.Y(data, length);
		return result;
	}

	public int SetDecimals(int decimals)
	{
		Decimals = decimals;
		int result = 0;
		return result;
	}

	public int SetScale(int scale)
	{
		Scale = scale;
		int result = 0;
		return result;
	}

	public int WriteBytes(byte[] data)
	{
		int result = Buffer.V(data);
		return result;
	}

	public int SetKind(int kind)
	{
		Kind = kind;
		int result = 0;
		return result;
	}

	public int SetDescription(string text)
	{
		description = text;
		int result = 0;
		return result;
	}

};


    /// <summary>
    /// Keeps the query settings between calls along with the parsed output of the last call:
    /// listDescriptions is refilled by LoadQueryFieldList and again by ExecuteQuery, selections by
    /// LoadQueryFieldList, results by ExecuteQuery and catalogEntries by ExecuteCatalogQuery.
    /// </summary>
    sealed class RfcQueryHandler : RfcHandlerBase
    {
        /// <summary>
        /// Sent as the DBACC value by ExecuteQuery; set through SetCurrentIndex.
        /// </summary>
        private int dbAccess;
        /// <summary>
        /// Only 0 or 1, enforced by SetWorkspace; 1 adds WORKSPACE = X to every call built here.
        /// </summary>
        private int workspace;
        /// <summary>
        /// Index into selections, -1 until SetSelectedIndex accepts a value.
        /// </summary>
        private int selectedIndex;
        /// <summary>
        /// Index into results for GetCurrentResultRow, -1 until SetCurrentRow accepts one.
        /// </summary>
        private int currentRow;
        /// <summary>
        /// Set true only at the end of LoadQueryFieldList and cleared by SetQueryName and
        /// ClearState; ExecuteQuery refuses to run while it is false.
        /// </summary>
        private bool queryInfoLoaded;
        /// <summary>
        /// Stays null when the owner is not a CallbackHost, in which case every Report method does
        /// nothing.
        /// </summary>
        private CallbackHost host = null;
        private TextBuffer3 queryName = new TextBuffer3();
        private ObjectList listDescriptions = new ObjectList();
        private ObjectList catalogEntries = new ObjectList();
        private ObjectList selections = new ObjectList();
        private DataTable2 results = new DataTable2();
        private TextBuffer3 auxiliaryText = new TextBuffer3();
        private TextBuffer3 userGroup = new TextBuffer3();
        private TextBuffer3 variant = new TextBuffer3();


        public RfcQueryHandler(object owner, object context) : base(owner, context)
        {
            if (owner is CallbackHost callbackHost)
            {
                host = callbackHost;
            }
            // ClearState runs after the base constructor so every field starts from the same
            // values Reset later restores.
            ClearState();
        }


        /// <summary>
        /// Each Report override forwards to the matching host callback when a host exists and
        /// otherwise drops the call.
        /// </summary>
        public override void ReportError(int code, string message)
        {
            if (host != null)
            {
                host.E(code, message);
            }
        }


        public override void ReportInfo(string message)
        {
            if (host != null)
            {
                host.jk(message);
            }
        }


        public override void ReportStatus(string tableName)
        {
            if (host != null)
            {
                host.jr(tableName);
            }
        }


        public override void ReportData(byte[] data, string tableName, string type, string desc, bool[] useOriginalNames)
        {
            if (host != null)
            {
                host.g(data, tableName, type, desc, useOriginalNames);
            }
        }


        /// <summary>
        /// Restores fresh state: both indexes to -1, the flag and the DBACC value to 0, all text
        /// settings and lists emptied.
        /// </summary>
        private void ClearState()
        {
            dbAccess = 0;
            selectedIndex = -1;
            currentRow = -1;
            workspace = 0;
            queryInfoLoaded = false;
            queryName.R();
            listDescriptions.Clear();
            catalogEntries.Clear();
            results.Reset();
            results.SetDirect(false);
            auxiliaryText.R();
            userGroup.R();
            variant.R();
            selections.Clear();
        }


        /// <summary>
        /// Stores the value ExecuteQuery sends as DBACC; it does not touch selectedIndex or
        /// currentRow.
        /// </summary>
        public void SetCurrentIndex(int value)
        {
            dbAccess = value;
        }


        public void SetQueryName(string name)
        {
            // A new name clears queryInfoLoaded, so LoadQueryFieldList has to run again before
            // ExecuteQuery.
            queryInfoLoaded = false;
            queryName.G(name);
        }


        public void SetUserGroup(string group)
        {
            userGroup.G(group);
        }

        public void SetVariant(string name)
        {
            variant.G(name);
        }


        public void SetWorkspace(int value)
        {
            // Any value other than 0 or 1 throws RfcException 804 and leaves the previous
            // workspace in place.
            if (value == 0 || value == 1)
            {
                workspace = value;
            }
            else
            {
                throw new RfcException(804, "Invalid WorkSpace.");
            }
        }


        public void SetSelectedIndex(int index)
        {
            // Validation comes first, so an out-of-range index throws 432 and selectedIndex keeps
            // its old value.
            ValidateSelectionIndex(index);
            selectedIndex = index;
        }


        public int GetSelectedIndex()
        {
            int index = selectedIndex;
            return index;
        }


        public int ValidateSelectionStatus()
        {
            int result = ValidateSelectionIndex(this.selectedIndex);
            return result;
        }


        public int ValidateSelectionIndex(int index)
        {
            int result;
            // Never returns anything but 0: an index below 0 or not below selections.h() throws
            // RfcException 432.
            if (index < 0 || index >= selections.h())
            {
                throw new RfcException(432, "Invalid Selection Parameter Index (out of bounds).");
            }
            result = 0;
            return result;
        }


        public int ValidateCurrentQueryRow()
        {
            int result = ValidateQueryRow(this.currentRow);
            return result;
        }


        public int ValidateQueryRow(int row)
        {
            int result;
            // Same contract against the row count of results, which ExecuteQuery fills.
            if (row < 0 || row >= results.GetRowCount())
            {
                throw new RfcException(432, "Invalid Query Result Row Index (out of bounds).");
            }
            result = 0;
            return result;
        }


        public ObjectList GetListDescriptions()
        {
            ObjectList list = listDescriptions;
            return list;
        }


        public ObjectList GetCatalogEntries()
        {
            ObjectList list = catalogEntries;
            return list;
        }


        public ObjectList GetCurrentResultRow()
        {
            // Throws 432 when no valid current row is set, for example right after Reset, where
            // currentRow is -1.
            ValidateCurrentQueryRow();
            ObjectList list = results.GetRow(this.currentRow).GetRows();
            return list;
        }


        public ObjectList GetCurrentSelectionFields()
        {
            ObjectList list;
            // Bounds are checked here first, so an unset or stale index yields an empty list
            // instead of the 432 exception GetSelectedRow would raise.
            if (selectedIndex < 0 || selectedIndex >= selections.h())
            {
                list = new ObjectList();
            }
            else
            {
                SelectionRow row = GetSelectedRow();
                if (row != null)
                {
                    list = row.Q();
                }
                else
                {
                    list = new ObjectList();
                }
            }
            return list;
        }


        public int GetResultRowCount()
        {
            int count = results.GetRowCount();
            return count;
        }


        /// <summary>
        /// Hides the base SetCurrentRow: this one moves the cursor over query results, while the
        /// parsing code below calls base.SetCurrentRow while walking rows of the table parameters.
        /// </summary>
        public new void SetCurrentRow(int row)
        {
            ValidateQueryRow(row);
            currentRow = row;
        }


        public int GetSelectionCount()
        {
            int count = selections.h();
            return count;
        }

        private SelectionRow GetSelectedRow()
        {
            SelectionRow row;
            // ValidateSelectionStatus either returns 0 or throws, so with selectedIndex out of
            // range this method and the GetSelection accessors throw 432 rather than falling back
            // to empty values.
            if (ValidateSelectionStatus() == 0)
            {
                row = (SelectionRow)selections.O(selectedIndex);
            }
            else
            {
                row = null;
            }
            return row;
        }


        public string GetSelectionName()
        {
            SelectionRow row = GetSelectedRow();
            string text;
            if (row != null)
            {
                text = row.N();
            }
            else
            {
                text = "";
            }
            return text;
        }


        public string GetSelectionOption()
        {
            SelectionRow row = GetSelectedRow();
            string text;
            if (row != null)
            {
                text = row.O();
            }
            else
            {
                text = "";
            }
            return text;
        }


        public string GetSelectionValue()
        {
            SelectionRow row = GetSelectedRow();
            string text;
            if (row != null)
            {
                text = row.m();
            }
            else
            {
                text = "";
            }
            return text;
        }


        public int GetSelectionType()
        {
            SelectionRow row = GetSelectedRow();
            int type;
            if (row != null)
            {
                type = row.i();
            }
            else
            {
                type = 0;
            }
            return type;
        }


        public int GetSelectionLength()
        {
            SelectionRow row = GetSelectedRow();
            int length;
            if (row != null)
            {
                length = row.V();
            }
            else
            {
                length = 0;
            }
            return length;
        }


        public override int Reset()
        {
            // Local state is cleared before the base reset, and the base result is returned.
            ClearState();
            int result = base.Reset();
            return result;
        }


        /// <summary>
        /// Needs a query name and a completed LoadQueryFieldList. Writes one SELECTION_TABLE row
        /// per selection option, runs GetExportParameters, rebuilds the column layout from LISTDESC
        /// and then splits the LDATA rows into result cells.
        /// </summary>
        public void ExecuteQuery()
        {
            if (queryName.J() == 0)
            {
                throw new RfcException(-1, "QueryName not specified.");
            }
            if (!queryInfoLoaded)
            {
                throw new RfcException(-1, "Missing query information. Call GetQueryInfo before attempting this operation.");
            }
            TextBuffer3 dbAccessText = new TextBuffer3();
            // The numeric DBACC setting is handed over as the text built by Y.
            dbAccessText.Y(dbAccess);
            P("RSAQ_REMOTE_QUERY_CALL");
            base.x();
            T("QUERY", queryName.w());
            T("USERGROUP", userGroup.w());
            T("VARIANT", variant.w());
            // SKIP_SELSCREEN and DATA_TO_MEMORY are always sent as X; USERGROUP and VARIANT are
            // sent even when empty.
            T("SKIP_SELSCREEN", "X");
            T("DATA_TO_MEMORY", "X");
            T("DBACC", dbAccessText.w());
            if (workspace == 1)
            {
                T("WORKSPACE", "X");
            }
            // Stops on the table for which i returns 0 with SELECTION_TABLE; the option rows below
            // go to whichever table is current when this loop ends.
            for (int table = 0; table < Q(); table++)
            {
                base.SelectTable(table);
                if (i(base.GetCurrentTableName(), "SELECTION_TABLE") == 0)
                {
                    break;
                }
            }
            // Each option of each selection becomes its own row, so a selection without options
            // adds no row; KIND, SIGN and OPTION text come from the static SelectionRow.n,
            // SelectionOption.B and SelectionOption.l helpers.
            for (int selection = 0; selection < selections.h(); selection++)
            {
                SelectionRow row = (SelectionRow)selections.O(selection);
                TextBuffer3 selName = new TextBuffer3();
                TextBuffer3 kind = new TextBuffer3();
                selName.G(row.O());
                SelectionRow.n(row.B(), kind);
                for (int optionIndex = 0; optionIndex < row.Q().h(); optionIndex++)
                {
                    SelectionOption option = (SelectionOption)row.Q().O(optionIndex);
                    TextBuffer3 sign = new TextBuffer3();
                    TextBuffer3 optionText = new TextBuffer3();
                    TextBuffer3 high = new TextBuffer3();
                    TextBuffer3 low = new TextBuffer3();
                    high.G(option.F());
                    low.G(option.A());
                    SelectionOption.B(option.K(), sign);
                    SelectionOption.l(option.J(), optionText);
                    // Appends a row: with two rows already present, SetRowSelection gets 3 and the
                    // base cursor moves to index 2, which the field loop then fills.
                    int newRow = GetRowCount();
                    SetRowSelection(newRow + 1);
                    base.SetCurrentRow(newRow);
                    // Fields are matched by name, so field order in the table does not matter;
                    // fields with other names keep whatever value they had.
                    for (int fieldIndex = 0; fieldIndex < base.GetRows().h(); fieldIndex++)
                    {
                        TextBuffer3 fieldName = new TextBuffer3();
                        RfcField field = (RfcField)base.GetRows().O(fieldIndex);
                        fieldName.G(field.GetName());
                        if (i(fieldName.w(), "SELNAME") == 0)
                        {
                            SetFieldValue(fieldIndex, selName.w(), selName.J());
                        }
                        else if (i(fieldName.w(), "KIND") == 0)
                        {
                            SetFieldValue(fieldIndex, kind.w(), kind.J());
                        }
                        else if (i(fieldName.w(), "SIGN") == 0)
                        {
                            SetFieldValue(fieldIndex, sign.w(), sign.J());
                        }
                        else if (i(fieldName.w(), "OPTION") == 0)
                        {
                            SetFieldValue(fieldIndex, optionText.w(), optionText.J());
                        }
                        else if (i(fieldName.w(), "LOW") == 0)
                        {
                            SetFieldValue(fieldIndex, low.w(), low.J());
                        }
                        else if (i(fieldName.w(), "HIGH") == 0)
                        {
                            SetFieldValue(fieldIndex, high.w(), high.J());
                        }
                    }
                }
            }
            // All selection rows are written before this call; the LISTDESC and LDATA tables are
            // searched only after it.
            GetExportParameters();
            for (int table = 0; table < Q(); table++)
            {
                base.SelectTable(table);
                if (i(base.GetCurrentTableName(), "LISTDESC") == 0)
                {
                    break;
                }
            }
            // If no table matched, the loop ends on the last table, so this name test fails and
            // RfcException 833 is raised.
            if (i(base.GetCurrentTableName(), "LISTDESC") != 0)
            {
                throw new RfcException(833, "Execute Query error, can't get LISTDESC table parameter.");
            }
            // Discards the descriptors from LoadQueryFieldList: after this point listDescriptions
            // holds one entry per LISTDESC row, in row order, and results gets a matching column
            // for each.
            listDescriptions.Clear();
            results.Reset();
            for (int rowIndex = 0; rowIndex < GetRowCount(); rowIndex++)
            {
                base.SetCurrentRow(rowIndex);
                FieldDescriptor descriptor = new FieldDescriptor();
                TextBuffer3 internalName = new TextBuffer3();
                TextBuffer3 newName = new TextBuffer3();
                TextBuffer3 typeCode = new TextBuffer3();
                TextBuffer3 length = new TextBuffer3();
                TextBuffer3 decimals = new TextBuffer3();
                TextBuffer3 description = new TextBuffer3();
                for (int fieldIndex = 0; fieldIndex < base.GetRows().h(); fieldIndex++)
                {
                    TextBuffer3 fieldName = new TextBuffer3();
                    ByteBuffer value = new ByteBuffer();
                    RfcField field = (RfcField)base.GetRows().O(fieldIndex);
                    fieldName.G(field.GetName());
                    value.V(field.GetValueBytes());
                    if (i(fieldName.w(), "FNAMEINT") == 0)
                    {
                        internalName.G(value.x());
                    }
                    else if (i(fieldName.w(), "FNAMENEW") == 0)
                    {
                        newName.G(value.x());
                    }
                    else if (i(fieldName.w(), "FTYP") == 0)
                    {
                        typeCode.G(value.x());
                    }
                    else if (i(fieldName.w(), "FLEN") == 0)
                    {
                        length.G(value.x());
                    }
                    else if (i(fieldName.w(), "FDEC") == 0)
                    {
                        decimals.G(value.x());
                    }
                    else if (i(fieldName.w(), "FDESC") == 0)
                    {
                        description.G(value.x());
                    }
                }
                descriptor.V(internalName.w());
                descriptor.G(decimals.O());
                descriptor.m(length.O());
                descriptor.N(description.w());
                descriptor.B(newName.w());
                // Only the first character of FTYP picks the column type.
                descriptor.i(DataTable2.ColumnTypeFromCode(typeCode.ol(0)));
                listDescriptions.Add(descriptor);
                // Column order in results follows listDescriptions, and the LDATA loop below
                // addresses both by the same column index.
                results.AddColumnRaw(descriptor.J(), 0, descriptor.Q(), descriptor.m(), descriptor.F(), "");
            }
            for (int table = 0; table < Q(); table++)
            {
                base.SelectTable(table);
                if (i(base.GetCurrentTableName(), "LDATA") == 0)
                {
                    break;
                }
            }
            if (i(base.GetCurrentTableName(), "LDATA") != 0)
            {
                throw new RfcException(833, "Execute Query Error (Table parameter LDATA not found).");
            }
            // column carries over between LDATA rows, so one result row may span several LDATA
            // lines and one line may hold several result rows.
            int columnCount = listDescriptions.h();
            int column = 0;
            QueryResult currentResult = null;
            for (int rowIndex = 0; rowIndex < GetRowCount(); rowIndex++)
            {
                base.SetCurrentRow(rowIndex);
                TextBuffer3 line = new TextBuffer3();
                RfcField dataField = (RfcField)base.GetRows().O(0);
                line.c(dataField.GetValueBytes());
                // Cells are taken from the front of line while line.J() exceeds 4. For each one,
                // lengthText is cut with Q(0, 3) and its O() value n gives cell.h the bounds 4 and
                // 4 + n, and the next cell begins at 4 + n + 1; with n = 10 that is offset 15, and
                // when 15 reaches line.J() the line is emptied with R instead.
                while (line.J() > 4)
                {
                    TextBuffer3 lengthText = new TextBuffer3();
                    ByteBuffer cell = new ByteBuffer();
                    lengthText.oJ(line);
                    cell.N(line);
                    lengthText.Q(0, 3);
                    cell.h(4, 4 + lengthText.O());
                    TrimLeadingZeros(column, cell);
                    int next = 4 + lengthText.O() + 1;
                    if (next >= line.J())
                    {
                        line.R();
                    }
                    else
                    {
                        line.w(next);
                    }
                    // Column 0 starts a new result row: FlushRow runs and the last row of results
                    // becomes the target, so currentResult is set before the first cell is stored.
                    if (column == 0)
                    {
                        results.FlushRow();
                        currentResult = results.GetRow(results.GetRowCount() - 1);
                    }
                    currentResult.ReadBytes(column, cell.F());
                    column++;
                    // Wraps to 0 after the last column; with 3 columns the cells go to columns 0,
                    // 1, 2, 0, 1, 2 across successive result rows.
                    column %= columnCount;
                }
            }
        }


        /// <summary>
        /// Acts only on columns whose descriptor F() equals 6: value.O(1) is repeated while
        /// value.i("0") holds and value.J() is above 1, so the loop never takes J() below 1. Always
        /// returns 0.
        /// </summary>
        private int TrimLeadingZeros(int column, ByteBuffer value)
        {
            int result = 0;
            FieldDescriptor descriptor = (FieldDescriptor)listDescriptions.O(column);
            if (descriptor.F() == 6)
            {
                while (value.i("0") && value.J() > 1)
                {
                    value.O(1);
                }
            }
            return result;
        }


        /// <summary>
        /// Writes into field fieldIndex of the row last chosen with base.SetCurrentRow and passes
        /// on the SetValueText result, which ExecuteQuery ignores.
        /// </summary>
        private int SetFieldValue(int fieldIndex, string value, int length)
        {
            RfcField field = (RfcField)base.GetRows().O(fieldIndex);
            int result = field.SetValueText(value, length);
            return result;
        }

        /// <summary>
        /// Calls RSAQ_REMOTE_QUERY_FIELDLIST with QUERY, USERGROUP and an optional WORKSPACE, then
        /// fills listDescriptions from FIELDS and selections from SEL_FIELDS. queryInfoLoaded is
        /// set only after every table was read without an exception.
        /// </summary>
        public void LoadQueryFieldList()
        {
            if (queryName.J() == 0)
            {
                throw new RfcException(-1, "QueryName not specified.");
            }
            P("RSAQ_REMOTE_QUERY_FIELDLIST");
            base.x();
            // Old descriptors, results and selections are dropped; selectedIndex is not reset, so
            // an index chosen earlier may now be out of range and the selection accessors will
            // throw 432.
            listDescriptions.Clear();
            results.Reset();
            selections.Clear();
            T("QUERY", queryName.w());
            T("USERGROUP", userGroup.w());
            if (workspace == 1)
            {
                T("WORKSPACE", "X");
            }
            GetExportParameters();
            // Unlike ExecuteQuery, every table is visited, and tables named other than FIELDS or
            // SEL_FIELDS are ignored.
            for (int table = 0; table < Q(); table++)
            {
                base.SelectTable(table);
                if (i(base.GetCurrentTableName(), "FIELDS") == 0)
                {
                    for (int rowIndex = 0; rowIndex < GetRowCount(); rowIndex++)
                    {
                        base.SetCurrentRow(rowIndex);
                        FieldDescriptor descriptor = new FieldDescriptor();
                        TextBuffer3 listId = new TextBuffer3();
                        TextBuffer3 line = new TextBuffer3();
                        TextBuffer3 position = new TextBuffer3();
                        TextBuffer3 name = new TextBuffer3();
                        TextBuffer3 outputLength = new TextBuffer3();
                        TextBuffer3 decimals = new TextBuffer3();
                        TextBuffer3 currency = new TextBuffer3();
                        TextBuffer3 typeCode = new TextBuffer3();
                        for (int fieldIndex = 0; fieldIndex < base.GetRows().h(); fieldIndex++)
                        {
                            TextBuffer3 fieldName = new TextBuffer3();
                            ByteBuffer value = new ByteBuffer();
                            RfcField field = (RfcField)base.GetRows().O(fieldIndex);
                            fieldName.G(field.GetName());
                            value.V(field.GetValueBytes());
                            if (i(fieldName.w(), "LID") == 0)
                            {
                                listId.G(value.x());
                            }
                            else if (i(fieldName.w(), "LINE") == 0)
                            {
                                line.G(value.x());
                            }
                            else if (i(fieldName.w(), "POS") == 0)
                            {
                                position.G(value.x());
                            }
                            else if (i(fieldName.w(), "NAME") == 0)
                            {
                                name.G(value.x());
                            }
                            else if (i(fieldName.w(), "OLENG") == 0)
                            {
                                outputLength.G(value.x());
                            }
                            else if (i(fieldName.w(), "DECIMALS") == 0)
                            {
                                decimals.G(value.x());
                            }
                            else if (i(fieldName.w(), "CURRY") == 0)
                            {
                                currency.G(value.x());
                            }
                            else if (i(fieldName.w(), "TYPE") == 0)
                            {
                                typeCode.G(value.x());
                            }
                        }
                        // From each FIELDS row the descriptor keeps NAME, OLENG, DECIMALS and the
                        // first TYPE character.
                        descriptor.V(name.w());
                        descriptor.m(outputLength.O());
                        descriptor.G(decimals.O());
                        descriptor.i(DataTable2.ColumnTypeFromCode(typeCode.ol(0)));
                        listDescriptions.Add(descriptor);
                    }
                }
                else if (i(base.GetCurrentTableName(), "SEL_FIELDS") == 0)
                {
                    for (int rowIndex = 0; rowIndex < GetRowCount(); rowIndex++)
                    {
                        base.SetCurrentRow(rowIndex);
                        SelectionRow selection = new SelectionRow();
                        TextBuffer3 selName = new TextBuffer3();
                        TextBuffer3 fieldNameText = new TextBuffer3();
                        TextBuffer3 fieldText = new TextBuffer3();
                        TextBuffer3 length = new TextBuffer3();
                        TextBuffer3 kind = new TextBuffer3();
                        TextBuffer3 typeCode = new TextBuffer3();
                        for (int fieldIndex = 0; fieldIndex < base.GetRows().h(); fieldIndex++)
                        {
                            TextBuffer3 fieldName = new TextBuffer3();
                            ByteBuffer value = new ByteBuffer();
                            RfcField field = (RfcField)base.GetRows().O(fieldIndex);
                            fieldName.G(field.GetName());
                            value.V(field.GetValueBytes());
                            if (i(fieldName.w(), "KIND") == 0)
                            {
                                kind.G(value.x());
                            }
                            else if (i(fieldName.w(), "SPNAME") == 0)
                            {
                                selName.G(value.x());
                            }
                            else if (i(fieldName.w(), "FTEXT") == 0)
                            {
                                fieldText.G(value.x());
                            }
                            else if (i(fieldName.w(), "FNAME") == 0)
                            {
                                fieldNameText.G(value.x());
                            }
                            else if (i(fieldName.w(), "LENGTH") == 0)
                            {
                                length.G(value.x());
                            }
                            else if (i(fieldName.w(), "TYPE") == 0)
                            {
                                typeCode.G(value.x());
                            }
                        }
                        // Rows for which selName.h("%") holds are skipped and never become
                        // selections.
                        if (!selName.h("%"))
                        {
                            selection.i(DataTable2.ColumnTypeFromCode(typeCode.ol(0)));
                            selection.R(fieldText.w());
                            selection.B(selName.w());
                            selection.G(fieldNameText.w());
                            selection.N(length.O());
                            // Sets w(0) when kind.s("S") holds and w(1) for any other KIND,
                            // including an empty one.
                            if (kind.s("S"))
                            {
                                selection.w(0);
                            }
                            else
                            {
                                selection.w(1);
                            }
                            selections.Add(selection);
                        }
                    }
                }
            }
            queryInfoLoaded = true;
        }


        /// <summary>
        /// Calls RSAQ_REMOTE_QUERY_CALL_CATALOG with the function area fixed to *, and builds one
        /// CatalogEntry per row of the first table parameter.
        /// </summary>
        public void ExecuteCatalogQuery()
        {
            if (queryName.J() == 0)
            {
                throw new RfcException(-1, "QueryName not specified.");
            }
            P("RSAQ_REMOTE_QUERY_CALL_CATALOG");
            base.x();
            T("GENERIC_FUNCAREA", "*");
            if (workspace == 1)
            {
                T("WORKSPACE", "X");
            }
            // An empty user group is widened to *.
            if (userGroup.J() != 0)
            {
                T("GENERIC_USERGROUP", userGroup.w());
            }
            else
            {
                T("GENERIC_USERGROUP", "*");
            }
            if (queryName.J() != 0)
            {
                T("GENERIC_QUERYNAME", queryName.w());
            }
            else
            {
                T("GENERIC_QUERYNAME", "*");
            }
            GetExportParameters();
            // catalogEntries is emptied only after GetExportParameters, so if that call throws the
            // previous catalog stays.
            catalogEntries.Clear();
            // Only table index 0 is read, and its name is not checked.
            base.SelectTable(0);
            for (int rowIndex = 0; rowIndex < GetRowCount(); rowIndex++)
            {
                base.SetCurrentRow(rowIndex);
                CatalogEntry entry = new CatalogEntry();
                for (int fieldIndex = 0; fieldIndex < base.GetRows().h(); fieldIndex++)
                {
                    TextBuffer3 fieldName = new TextBuffer3();
                    ByteBuffer value = new ByteBuffer();
                    RfcField field = (RfcField)base.GetRows().O(fieldIndex);
                    fieldName.G(field.GetName());
                    value.V(field.GetValueBytes());
                    if (i(fieldName.w(), "NUM") == 0)
                    {
                        entry.h(value.x());
                    }
                    else if (i(fieldName.w(), "QUERY") == 0)
                    {
                        entry.w(value.x());
                    }
                    else if (i(fieldName.w(), "VARIANT") == 0)
                    {
                        entry.R(value.x());
                    }
                }
                // An entry is added for every row even when none of NUM, QUERY or VARIANT is
                // present.
                catalogEntries.Add(entry);
            }
        }


        /// <summary>
        /// Handles the QueryFieldsOriginalName property itself and passes every other request to
        /// the base class.
        /// </summary>
        protected internal override string GetProperty(RfcMetadataContext context)
        {
            string result;
            if (context.Q("QueryFieldsOriginalName"))
            {
                int index = context.Y();
                // An index outside listDescriptions yields an empty string instead of an
                // exception; the list reflects LISTDESC after ExecuteQuery or FIELDS after
                // LoadQueryFieldList, whichever ran last.
                if (index < 0 || index >= listDescriptions.h())
                {
                    result = "";
                }
                else
                {
                    FieldDescriptor descriptor = (FieldDescriptor)listDescriptions.O(index);
                    // The descriptor's Y() value is returned only when context.U() holds;
                    // otherwise the result is empty.
                    if (context.U())
                    {
                        result = descriptor.Y();
                    }
                    else
                    {
                        result = "";
                    }
                }
            }
            else
            {
                result = base.GetProperty(context);
            }
            return result;
        }


    }


}
