/*
 * Parses character streams as delimited text (CsvParser) or fixed-width text (FixedWidthParser)
 * and passes each field and each row end to a RowSink. CsvParser is a state machine: callers feed
 * characters through AppendString, AppendCharArray, AppendCharRange or Write, then call
 * CompleteRecord at end of input so the last row is closed. RowWriter and BufferedRowWriter are
 * sinks that build a ColumnEncodings header from the first row they see and pass later rows to an
 * IFileSystemView writer. ValueOptions turns chosen values into null for RowWriter. The file also
 * holds a code-page number to encoding-name table, schema holder types, and CryptoHelper, which
 * wraps a cipher engine and Windows DPAPI.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using EvdeFen.Sql;
using Microsoft.Win32;

namespace QueryRewriting
{
	internal class EmptyStringHolder
	{
		private static string[] emptyArray = new string[0];
	}

	internal class StaticUtilities
	{
		/// <summary>
		/// A private constructor means the class cannot be instantiated from outside itself.
		/// </summary>
		private StaticUtilities()
		{
		}
	}

	internal class CodePageTable
	{
		/// <summary>
		/// Runs once, before the first use of any member, and fills CodePages; the entries are
		/// added only when JO() returns 0 on the freshly created table.
		/// </summary>
		static CodePageTable()
		{
			CodePageTable.CodePages = new LookupTable<int, string>();
			CodePageTable.SyncRoot = new object();
			object t = CodePageTable.SyncRoot;
			lock (t)
			{
				if (CodePageTable.CodePages.JO() == 0)
				{
					// Each entry pairs a Windows code page number with an encoding name; 50220 and
					// 50222 both map to "iso-2022-jp", and 20932 and 51932 map to "EUC-JP" and
					// "euc-jp".
					CodePageTable.CodePages.j(37, "IBM037");
					CodePageTable.CodePages.j(437, "IBM437");
					CodePageTable.CodePages.j(500, "IBM500");
					CodePageTable.CodePages.j(708, "ASMO-708");
					CodePageTable.CodePages.j(720, "DOS-720");
					CodePageTable.CodePages.j(737, "ibm737");
					CodePageTable.CodePages.j(775, "ibm775");
					CodePageTable.CodePages.j(850, "ibm850");
					CodePageTable.CodePages.j(852, "ibm852");
					CodePageTable.CodePages.j(855, "IBM855");
					CodePageTable.CodePages.j(857, "ibm857");
					CodePageTable.CodePages.j(858, "IBM00858");
					CodePageTable.CodePages.j(860, "IBM860");
					CodePageTable.CodePages.j(861, "ibm861");
					CodePageTable.CodePages.j(862, "DOS-862");
					CodePageTable.CodePages.j(863, "IBM863");
					CodePageTable.CodePages.j(864, "IBM864");
					CodePageTable.CodePages.j(865, "IBM865");
					CodePageTable.CodePages.j(866, "cp866");
					CodePageTable.CodePages.j(869, "ibm869");
					CodePageTable.CodePages.j(870, "IBM870");
					CodePageTable.CodePages.j(874, "windows-874");
					CodePageTable.CodePages.j(875, "cp875");
					CodePageTable.CodePages.j(932, "shift_jis");
					CodePageTable.CodePages.j(936, "gb2312");
					CodePageTable.CodePages.j(949, "ks_c_5601-1987");
					CodePageTable.CodePages.j(950, "big5");
					CodePageTable.CodePages.j(1026, "IBM1026");
					CodePageTable.CodePages.j(1047, "IBM01047");
					CodePageTable.CodePages.j(1140, "IBM01140");
					CodePageTable.CodePages.j(1141, "IBM01141");
					CodePageTable.CodePages.j(1142, "IBM01142");
					CodePageTable.CodePages.j(1143, "IBM01143");
					CodePageTable.CodePages.j(1144, "IBM01144");
					CodePageTable.CodePages.j(1145, "IBM01145");
					CodePageTable.CodePages.j(1146, "IBM01146");
					CodePageTable.CodePages.j(1147, "IBM01147");
					CodePageTable.CodePages.j(1148, "IBM01148");
					CodePageTable.CodePages.j(1149, "IBM01149");
					CodePageTable.CodePages.j(1200, "utf-16");
					CodePageTable.CodePages.j(1201, "unicodeFFFE");
					CodePageTable.CodePages.j(1250, "windows-1250");
					CodePageTable.CodePages.j(1251, "windows-1251");
					CodePageTable.CodePages.j(1252, "windows-1252");
					CodePageTable.CodePages.j(1253, "windows-1253");
					CodePageTable.CodePages.j(1254, "windows-1254");
					CodePageTable.CodePages.j(1255, "windows-1255");
					CodePageTable.CodePages.j(1256, "windows-1256");
					CodePageTable.CodePages.j(1257, "windows-1257");
					CodePageTable.CodePages.j(1258, "windows-1258");
					CodePageTable.CodePages.j(1361, "Johab");
					CodePageTable.CodePages.j(10000, "macintosh");
					CodePageTable.CodePages.j(10001, "x-mac-japanese");
					CodePageTable.CodePages.j(10002, "x-mac-chinesetrad");
					CodePageTable.CodePages.j(10003, "x-mac-korean");
					CodePageTable.CodePages.j(10004, "x-mac-arabic");
					CodePageTable.CodePages.j(10005, "x-mac-hebrew");
					CodePageTable.CodePages.j(10006, "x-mac-greek");
					CodePageTable.CodePages.j(10007, "x-mac-cyrillic");
					CodePageTable.CodePages.j(10008, "x-mac-chinesesimp");
					CodePageTable.CodePages.j(10010, "x-mac-romanian");
					CodePageTable.CodePages.j(10017, "x-mac-ukrainian");
					CodePageTable.CodePages.j(10021, "x-mac-thai");
					CodePageTable.CodePages.j(10029, "x-mac-ce");
					CodePageTable.CodePages.j(10079, "x-mac-icelandic");
					CodePageTable.CodePages.j(10081, "x-mac-turkish");
					CodePageTable.CodePages.j(10082, "x-mac-croatian");
					CodePageTable.CodePages.j(12000, "utf-32");
					CodePageTable.CodePages.j(12001, "utf-32BE");
					CodePageTable.CodePages.j(20000, "x-Chinese_CNS");
					CodePageTable.CodePages.j(20001, "x-cp20001");
					CodePageTable.CodePages.j(20002, "x_Chinese-Eten");
					CodePageTable.CodePages.j(20003, "x-cp20003");
					CodePageTable.CodePages.j(20004, "x-cp20004");
					CodePageTable.CodePages.j(20005, "x-cp20005");
					CodePageTable.CodePages.j(20105, "x-IA5");
					CodePageTable.CodePages.j(20106, "x-IA5-German");
					CodePageTable.CodePages.j(20107, "x-IA5-Swedish");
					CodePageTable.CodePages.j(20261, "x-cp20261");
					CodePageTable.CodePages.j(20269, "x-cp20269");
					CodePageTable.CodePages.j(20108, "x-IA5-Norwegian");
					CodePageTable.CodePages.j(20127, "us-ascii");
					CodePageTable.CodePages.j(20273, "IBM273");
					CodePageTable.CodePages.j(20277, "IBM277");
					CodePageTable.CodePages.j(20278, "IBM278");
					CodePageTable.CodePages.j(20280, "IBM280");
					CodePageTable.CodePages.j(20284, "IBM284");
					CodePageTable.CodePages.j(20285, "IBM285");
					CodePageTable.CodePages.j(20290, "IBM290");
					CodePageTable.CodePages.j(20297, "IBM297");
					CodePageTable.CodePages.j(20420, "IBM420");
					CodePageTable.CodePages.j(20423, "IBM423");
					CodePageTable.CodePages.j(20424, "IBM424");
					CodePageTable.CodePages.j(20833, "x-EBCDIC-KoreanExtended");
					CodePageTable.CodePages.j(20838, "IBM-Thai");
					CodePageTable.CodePages.j(20866, "koi8-r");
					CodePageTable.CodePages.j(20871, "IBM871");
					CodePageTable.CodePages.j(20880, "IBM880");
					CodePageTable.CodePages.j(20905, "IBM905");
					CodePageTable.CodePages.j(20924, "IBM00924");
					CodePageTable.CodePages.j(20932, "EUC-JP");
					CodePageTable.CodePages.j(20936, "x-cp20936");
					CodePageTable.CodePages.j(20949, "x-cp20949");
					CodePageTable.CodePages.j(21025, "cp1025");
					CodePageTable.CodePages.j(21866, "koi8-u");
					CodePageTable.CodePages.j(28591, "iso-8859-1");
					CodePageTable.CodePages.j(28592, "iso-8859-2");
					CodePageTable.CodePages.j(28593, "iso-8859-3");
					CodePageTable.CodePages.j(28594, "iso-8859-4");
					CodePageTable.CodePages.j(28595, "iso-8859-5");
					CodePageTable.CodePages.j(28596, "iso-8859-6");
					CodePageTable.CodePages.j(28597, "iso-8859-7");
					CodePageTable.CodePages.j(28598, "iso-8859-8");
					CodePageTable.CodePages.j(28599, "iso-8859-9");
					CodePageTable.CodePages.j(28603, "iso-8859-13");
					CodePageTable.CodePages.j(28605, "iso-8859-15");
					CodePageTable.CodePages.j(29001, "x-Europa");
					CodePageTable.CodePages.j(38598, "iso-8859-8-i");
					CodePageTable.CodePages.j(50220, "iso-2022-jp");
					CodePageTable.CodePages.j(50221, "csISO2022JP");
					CodePageTable.CodePages.j(50222, "iso-2022-jp");
					CodePageTable.CodePages.j(50225, "iso-2022-kr");
					CodePageTable.CodePages.j(50227, "x-cp50227");
					CodePageTable.CodePages.j(51932, "euc-jp");
					CodePageTable.CodePages.j(51936, "EUC-CN");
					CodePageTable.CodePages.j(51949, "euc-kr");
					CodePageTable.CodePages.j(54936, "GB18030");
					CodePageTable.CodePages.j(52936, "hz-gb-2312");
					CodePageTable.CodePages.j(57002, "x-iscii-de");
					CodePageTable.CodePages.j(57003, "x-iscii-be");
					CodePageTable.CodePages.j(57004, "x-iscii-ta");
					CodePageTable.CodePages.j(57005, "x-iscii-te");
					CodePageTable.CodePages.j(57006, "x-iscii-as");
					CodePageTable.CodePages.j(57007, "x-iscii-or");
					CodePageTable.CodePages.j(57008, "x-iscii-ka");
					CodePageTable.CodePages.j(57009, "x-iscii-ma");
					CodePageTable.CodePages.j(57010, "x-iscii-gu");
					CodePageTable.CodePages.j(57011, "x-iscii-pa");
					CodePageTable.CodePages.j(65000, "utf-7");
					CodePageTable.CodePages.j(65001, "utf-8");
				}
			}
		}

		/// <summary>
		/// Keyed by code page number, with the encoding name as the value; filled by the static
		/// constructor.
		/// </summary>
		public static LookupTable<int, string> CodePages;

		/// <summary>
		/// Lock object held while the static constructor fills CodePages.
		/// </summary>
		public static object SyncRoot;
	}

	internal class SchemaRegistry
	{
		public SchemaRegistry()
		{
			// tables.o() is read before the Add, so the "" entry stores its value from before the
			// unnamed schema is appended.
			this.tableIndex.j("", this.tables.o());
			this.tables.Add(new TableSchema(null));
		}

		private LookupTable<string, int> tableIndex = new LookupTable<string, int>();

		private ItemList<TableSchema> tables = new ItemList<TableSchema>();
	}

	internal sealed class TableSchema
	{
		/// <summary>
		/// A null name is what SchemaRegistry passes for its default entry under the "" key.
		/// </summary>
		public TableSchema(string name)
		{
			this.name = name;
		}

		private string name = null;

		private LookupTable<string, int> columnIndex = new LookupTable<string, int>();

		private ItemList<ColumnInfo> columns = new ItemList<ColumnInfo>();
	}

	internal sealed class ColumnInfo
	{
		public int Index = 0;

		public string Name = null;

		public string Format = null;
	}

	internal class RowWriter : RowSink
	{
		/// <summary>
		/// Normalization applies only after the header exists or when names are generated, so a
		/// header row taken from the data keeps its raw text (an empty header cell is not turned
		/// into null).
		/// </summary>
		public virtual void AddValue(string value)
		{
			if ((this.useGeneratedNames || this.headerMap != null) && this.valueOptions.IsActive())
			{
				value = this.valueOptions.Normalize(value);
			}
			this.currentRow.Add(value);
		}

		/// <summary>
		/// The first call builds the header; data is written only when BuildHeader returns false,
		/// which happens on every later row and also on the first row when names are generated.
		/// </summary>
		public virtual void EndRow()
		{
			if (!this.BuildHeader())
			{
				if (this.includeRowNumbers)
				{
					// The counter is incremented before use, so the first written row gets "1";
					// its column is the extra "rows@next" slot that BuildHeader adds.
					this.currentRow.Add((this.rowCounter = this.rowCounter + 1).ToString());
				}
				try
				{
					IStringList target = this.writer.aS();
					target.HR(true);
					target.Hw(this.headerMap);
					target.HI(this.currentRow);
					this.Flush(this.writer);
				}
				catch (CodedException ex)
				{
					// A CodedException from writing is kept in LastError instead of being thrown,
					// so parsing continues with the next row.
					this.LastError = ex;
				}
			}
			// A new list is created rather than the old one being cleared, so the list just handed
			// to the writer is not changed by later AddValue calls.
			this.currentRow = new StringList2();
		}

		public virtual void Flush(IFileSystemView view)
		{
			this.writer.ac();
		}

		/// <summary>
		/// Works only while headerMap is null, so it acts on the first row alone. Example: row
		/// ["Id","Name"] with lowerCaseNames and namePrefix "t." gives "t.id"→0 and "t.name"→1,
		/// plus "rows@next"→2 when row numbers are on.
		/// </summary>
		protected internal bool BuildHeader()
		{
			if (this.headerMap == null)
			{
				this.headerMap = new ColumnEncodings();
				int num = 0;
				foreach (object obj in this.currentRow)
				{
					string str;
					if (this.useGeneratedNames)
					{
						// Generated names ignore the cell values: "Col0", "Col1", and so on, by
						// position.
						str = "Col" + num;
					}
					else
					{
						str = obj.ToString();
						if (this.lowerCaseNames)
						{
							str = str.ToLower();
						}
						if (this.nameTransformer != null)
						{
							str = this.nameTransformer.r(str);
						}
					}
					// The prefix is added after lower-casing and the transformer, so neither of
					// them changes it.
					if (this.namePrefix != null)
					{
						str = this.namePrefix + str;
					}
					this.headerMap.u(str, num++);
				}
				if (this.includeRowNumbers)
				{
					this.headerMap.u("rows@next", num);
				}
				// true means the row was used up as the header; generated names leave the row to
				// be written as data too.
				return !this.useGeneratedNames;
			}
			return false;
		}

		private string namePrefix;

		protected internal IFileSystemView writer;

		/// <summary>
		/// Null until the first EndRow; once set, it also turns on value normalization in AddValue.
		/// </summary>
		protected internal ColumnEncodings headerMap;

		protected internal StringList2 currentRow;

		private bool includeRowNumbers;

		private bool useGeneratedNames;

		/// <summary>
		/// Count of rows written so far; starts at 0.
		/// </summary>
		private int rowCounter;

		private NameTransformer nameTransformer;

		private ValueOptions valueOptions;

		protected internal bool lowerCaseNames;

		/// <summary>
		/// Holds the most recent write failure; a later successful row does not clear it.
		/// </summary>
		public CodedException LastError;
	}

	internal class TextOptions
	{
		public enum TrimMode
		{
			None,
			Both,
			Leading,
			Trailing
		}
	}

	internal class BufferedRowWriter : RowSink
	{
		/// <summary>
		/// Writes each pending row in order, calling ac() after each one, and then starts a new
		/// pending list.
		/// </summary>
		private void FlushRows()
		{
			for (int i = 0; i < this.pendingRows.o(); i++)
			{
				this.writer.aS().HI(this.pendingRows.o(i));
				this.writer.ac();
			}
			this.pendingRows = new ItemList<ItemList<object>>();
		}

		/// <summary>
		/// After the header, only modes 0, 1 and 2 store the value; any other mode value adds
		/// nothing for that field.
		/// </summary>
		public void AddValue(string v)
		{
			// Before the header is written, values are stored raw because they become column
			// names.
			if (this.headerWritten)
			{
				if (this.mode == BufferedRowWriter.ModePassThrough)
				{
					this.currentRow.Add(v);
					return;
				}
				if (this.mode == BufferedRowWriter.ModeEscape)
				{
					this.currentRow.Add(StringUtil.hk(StringUtil.FQ(v, this.separator)));
					return;
				}
				if (this.mode == BufferedRowWriter.ModeSeparatorReplace)
				{
					// Example: with separator ";", the value "a;b" is stored as "a,b".
					this.currentRow.Add(v.Replace(this.separator, ","));
					return;
				}
			}
			else
			{
				this.currentRow.Add(v);
			}
		}

		/// <summary>
		/// The first row becomes the header and is written at once; later rows are buffered and
		/// written in batches by FlushRows.
		/// </summary>
		public void EndRow()
		{
			try
			{
				if (!this.headerWritten)
				{
					this.headerMap = new ColumnEncodings();
					for (int i = 0; i < this.currentRow.o(); i++)
					{
						// Each header cell is mapped to its column position, so the first cell
						// maps to 0.
						this.headerMap.u(this.currentRow.o(i), i);
					}
					this.writer.aS().HR(true);
					this.writer.aS().Hw(this.headerMap);
					this.headerWritten = true;
				}
				else
				{
					// Empty rows are dropped unless keepEmptyRows is set. Rows are flushed only
					// when the pending count equals batchSize: with batchSize 3, rows one and two
					// wait and the third writes all three.
					if (this.currentRow.o() > 0 || this.keepEmptyRows)
					{
						this.pendingRows.Add(this.currentRow);
						if (this.pendingRows.o() == this.batchSize)
						{
							this.FlushRows();
						}
					}
				}
				this.currentRow = new ItemList<object>();
			}
			catch (Exception ex)
			{
				// The error is recorded and the row discarded before rethrowing, so the next row
				// starts from an empty list.
				this.lastError = ex;
				this.currentRow = new ItemList<object>();
				throw;
			}
		}

		private IFileSystemView writer;

		private Exception lastError;

		private ItemList<object> currentRow;

		private ItemList<ItemList<object>> pendingRows;

		private ColumnEncodings headerMap;

		private string separator;

		private int mode;

		private int batchSize;

		private bool keepEmptyRows;

		private bool headerWritten;

		public static int ModePassThrough = 0;

		public static int ModeEscape = 1;

		public static int ModeSeparatorReplace = 2;
	}

	internal class CsvParser : ICharSink, IBufferWriter
	{
		/// <summary>
		/// Uses untrimmed quoted fields and no custom row delimiter, so rows end at CR or LF.
		/// </summary>
		public CsvParser(RowSink sink, string fieldDelimiter, TextOptions.TrimMode trimMode) : this(sink, fieldDelimiter, false, trimMode, null)
		{
		}

		/// <summary>
		/// If StringUtil.uu is true for fieldDelimiter, a comma is used instead; a rowDelimiter for
		/// which uu is true is stored as null, which makes IsRowDelimiterStart accept CR or LF.
		/// </summary>
		public CsvParser(RowSink sink, string fieldDelimiter, bool trimQuoted, TextOptions.TrimMode trimMode, string rowDelimiter)
		{
			if (StringUtil.uu(fieldDelimiter))
			{
				fieldDelimiter = ",";
			}
			this.FieldDelimiter = fieldDelimiter;
			this.rowDelimiter = (StringUtil.uu(rowDelimiter) ? null : rowDelimiter);
			this.sink = sink;
			this.trimQuoted = trimQuoted;
			this.trimMode = trimMode;
			// The quote is '"' and no escape character is set, so a quote inside a quoted field is
			// written as two quotes.
			this.quoteChar = '"';
			this.escapeChar = '\0';
			// The delimiter check waits for the first append instead of running here.
			this.delimitersChecked = false;
			this.ResetState();
		}

		public bool HasEscapeChar()
		{
			return this.escapeChar != '\0';
		}

		public void AppendChar(char b)
		{
			// MaxLength -1 means no limit; otherwise characters that arrive once buffer.Y()
			// reaches MaxLength are dropped, while parsing of the rest of the field carries on.
			if (this.MaxLength == -1 || this.buffer.Y() < this.MaxLength)
			{
				this.buffer.ZT(b);
			}
		}

		public void AppendString(string b)
		{
			// The prefix check runs once, on the first input, before any character reaches
			// ProcessChar.
			if (!this.delimitersChecked)
			{
				this.CheckDelimiters();
			}
			for (int i = 0; i < b.Length; i++)
			{
				this.ProcessChar(b[i]);
			}
		}

		public void AppendCharArray(char[] b)
		{
			if (!this.delimitersChecked)
			{
				this.CheckDelimiters();
			}
			this.AppendCharRange(b, 0, b.Length);
		}

		public void AppendCharRange(char[] b, int offset, int count)
		{
			if (!this.delimitersChecked)
			{
				this.CheckDelimiters();
			}
			for (int i = 0; i < count; i++)
			{
				this.ProcessChar(b[offset + i]);
			}
		}

		public void ResetState()
		{
			this.state = 0;
			this.rowCompleted = false;
			this.ResetField();
		}

		/// <summary>
		/// Call this at end of input. If a row is still open, the row delimiter (when set) and then
		/// '\n' are fed in to close it; if that input leaves the parser inside an unclosed quoted
		/// field (state 5), it throws.
		/// </summary>
		public void CompleteRecord()
		{
			if (this.state != 0)
			{
				if (!StringUtil.uu(this.rowDelimiter))
				{
					this.AppendString(this.rowDelimiter);
				}
				this.ProcessChar('\n');
			}
			if (this.state == 5)
			{
				throw ExceptionFactory.r(new ErrorRecord.ErrorRecordBuilder().SetMessage("The format for the csv file is not correct.").SetCode(327685).Build());
			}
			this.ResetState();
		}

		/// <summary>
		/// The state machine picks a delimiter from its first character, so neither delimiter may
		/// begin the other. For example, field "," with row ",\n" is rejected.
		/// </summary>
		private void CheckDelimiters()
		{
			if (this.FieldDelimiter != null && this.rowDelimiter != null)
			{
				if (this.FieldDelimiter.StartsWith(this.rowDelimiter))
				{
					throw ExceptionFactory.r(new ErrorRecord.ErrorRecordBuilder().SetMessageFormat("Row delimiter '{0}' cannot be a prefix of field delimiter '{1}'", new object[]
					{
						this.rowDelimiter,
						this.FieldDelimiter
					}).SetCode(327685).Build());
				}
				if (this.rowDelimiter.StartsWith(this.FieldDelimiter))
				{
					throw ExceptionFactory.r(new ErrorRecord.ErrorRecordBuilder().SetMessageFormat("Field delimiter '{0}' cannot be a prefix of row delimiter '{1}'", new object[]
					{
						this.FieldDelimiter,
						this.rowDelimiter
					}).SetCode(327685).Build());
				}
			}
			// Set only after both checks pass, so a failing check runs again on the next append.
			this.delimitersChecked = true;
		}

		private void SetState(int b)
		{
			this.state = b;
		}

		/// <summary>
		/// Clears the field buffer, the trimming mark, the partial matches of both delimiters and
		/// the quoted flag, ready for the next field.
		/// </summary>
		private void ResetField()
		{
			this.buffer.C(0);
			this.trimmedLength = 0;
			this.fieldDelimiterIndex = 0;
			this.rowDelimiterIndex = 0;
			this.quoted = false;
		}

		/// <summary>
		/// The buffer is used whole for a quoted field when trimQuoted is false, or whenever
		/// trailing trimming is off. Otherwise it is cut at trimmedLength, the buffer.Y() recorded
		/// after the last non-whitespace character, and a zero mark gives "". Leading whitespace
		/// was already skipped in state 1.
		/// </summary>
		private void EmitField(bool quoted)
		{
			if (this.sink != null)
			{
				string v = "";
				if ((quoted && !this.trimQuoted) || !this.TrimsTrailing())
				{
					v = this.buffer.ToString();
				}
				else
				{
					int num = Math.Min(this.trimmedLength, this.buffer.Y());
					if (num > 0)
					{
						v = StringSlice.j(this.buffer, 0, num);
					}
				}
				this.sink.AddValue(v);
			}
			this.ResetField();
		}

		/// <summary>
		/// The terminating character is kept in previousChar so state 0 can treat CR followed by LF
		/// as a single break.
		/// </summary>
		private void EndRow(char b)
		{
			this.rowCompleted = true;
			if (this.sink != null)
			{
				this.sink.EndRow();
			}
			this.previousChar = b;
			this.SetState(0);
		}

		/// <summary>
		/// States: 0 row start, 1 field start, 2 unquoted field, 5 inside quotes, 6 quote seen
		/// inside quotes, 8 after an escape character, 3 after the closing quote, 4 matching the
		/// field delimiter, 7 comment, 9 matching the row delimiter. Many branches switch state and
		/// then call ProcessChar again with the same character.
		/// </summary>
		private void ProcessChar(char b)
		{
			switch (this.state)
			{
			// An LF right after a CR is swallowed. A second CR after CR, or LF after LF, calls
			// EndRow with no field, so a blank line such as the middle of "a\r\n\r\nb" reaches the
			// sink as an empty row.
			case 0:
				if (this.previousChar == '\r' && b == '\n')
				{
					break;
				}
				if (this.previousChar == '\r' && b == '\r')
				{
					this.EndRow(b);
				}
				else if (this.previousChar == '\n' && b == '\n')
				{
					this.EndRow(b);
				}
				else if (this.allowComments && !this.rowCompleted && b == '#')
				{
					// rowCompleted is set by the first finished row and cleared only by
					// ResetState, so '#' starts a comment only on lines before the first row ends.
					this.SetState(7);
				}
				else
				{
					this.SetState(1);
					this.ProcessChar(b);
				}
				break;
			case 1:
				// skipFieldDelimiter and skipRowDelimiter are set only while a partly matched
				// delimiter is replayed, so its first character is taken as data instead of
				// starting another match.
				if (!this.skipFieldDelimiter && b == this.FieldDelimiter[0])
				{
					this.SetState(4);
					this.fieldDelimiterIndex = 1;
				}
				else if (!this.skipRowDelimiter && this.IsRowDelimiterStart(b))
				{
					this.SetState(9);
					this.ProcessChar(b);
				}
				else if (this.IsWhiteSpace(b))
				{
					// With leading trimming on, whitespace before the field content is dropped and
					// the state stays 1, so a quote that follows the spaces can still open a
					// quoted field.
					if (!this.TrimsLeading())
					{
						this.quoted = false;
						this.SetState(2);
						this.ProcessChar(b);
					}
				}
				else if (this.HasQuoteChar() && b == this.quoteChar)
				{
					// A quote opens a quoted field only at field start; a quote later in an
					// unquoted field is kept as data by state 2.
					this.quoted = true;
					this.SetState(5);
				}
				else
				{
					this.SetState(2);
					this.ProcessChar(b);
				}
				break;
			// Every non-delimiter character is stored; trimmedLength moves forward only after
			// non-whitespace characters, so trailing blanks can be cut later.
			case 2:
				if (!this.skipFieldDelimiter && b == this.FieldDelimiter[0])
				{
					this.SetState(4);
					this.fieldDelimiterIndex = 1;
				}
				else if (!this.skipRowDelimiter && this.IsRowDelimiterStart(b))
				{
					this.SetState(9);
					this.ProcessChar(b);
				}
				else
				{
					this.AppendChar(b);
					if (!this.IsWhiteSpace(b))
					{
						this.trimmedLength = this.buffer.Y();
					}
				}
				break;
			case 5:
				// With trimQuoted and leading trimming on, whitespace right after the opening
				// quote is skipped while the buffer is still empty.
				if (this.trimQuoted && this.TrimsLeading() && this.buffer.Y() == 0 && this.IsWhiteSpace(b))
				{
					break;
				}
				// When an escape character is set, a single quote always closes the field and
				// doubled quotes are not recognised.
				if (this.HasEscapeChar())
				{
					if (b == this.escapeChar)
					{
						this.SetState(8);
					}
					else if (b == this.quoteChar)
					{
						this.quoted = true;
						this.SetState(3);
					}
					else
					{
						this.AppendChar(b);
						if (!this.IsWhiteSpace(b))
						{
							this.trimmedLength = this.buffer.Y();
						}
					}
				}
				else if (b == this.quoteChar)
				{
					// Without an escape character, a quote may be either the first of a doubled
					// pair or the closing quote; state 6 decides which on the next character.
					this.SetState(6);
				}
				else
				{
					this.AppendChar(b);
					if (!this.IsWhiteSpace(b))
					{
						this.trimmedLength = this.buffer.Y();
					}
				}
				break;
			case 6:
				// A second quote is stored as one literal quote, so "a""b" becomes a"b; any other
				// character means the previous quote closed the field.
				if (b == this.quoteChar)
				{
					this.AppendChar(b);
					this.trimmedLength = this.buffer.Y();
					this.SetState(5);
				}
				else
				{
					this.quoted = true;
					this.SetState(3);
					this.ProcessChar(b);
				}
				break;
			case 8:
				// Escaping a quote stores only the quote; escaping anything else keeps both
				// characters. With escape '\', \" gives " and \t gives \t unchanged.
				if (b != this.quoteChar)
				{
					this.AppendChar(this.escapeChar);
				}
				this.AppendChar(b);
				if (!this.IsWhiteSpace(b))
				{
					this.trimmedLength = this.buffer.Y();
				}
				this.SetState(5);
				break;
			case 3:
				// After the closing quote, characters other than delimiter starts are dropped, so
				// "ab"x, yields ab.
				if (b == this.FieldDelimiter[0])
				{
					this.SetState(4);
					this.fieldDelimiterIndex = 1;
				}
				else if (this.IsRowDelimiterStart(b))
				{
					this.SetState(9);
					this.ProcessChar(b);
				}
				break;
			case 4:
				// The field is emitted only when the character after the full delimiter arrives;
				// that character then starts the next field. On a mismatch, the matched part is
				// fed back as data. With delimiter "||", the input a|b gives the single field
				// "a|b".
				if (this.fieldDelimiterIndex >= this.FieldDelimiter.Length)
				{
					this.EmitField(this.quoted);
					this.SetState(1);
					this.ProcessChar(b);
					this.skipFieldDelimiter = false;
				}
				else if (b != this.FieldDelimiter[this.fieldDelimiterIndex])
				{
					int matched = this.fieldDelimiterIndex;
					this.fieldDelimiterIndex = 0;
					this.skipFieldDelimiter = true;
					this.SetState(2);
					for (int i = 0; i < matched; i++)
					{
						this.ProcessChar(this.FieldDelimiter[i]);
						this.skipFieldDelimiter = false;
					}
					this.ProcessChar(b);
				}
				else
				{
					this.fieldDelimiterIndex++;
				}
				break;
			case 7:
				// Comment characters are stored nowhere; inComment makes FinishRow throw away the
				// line instead of emitting a row.
				this.inComment = true;
				if (this.IsRowDelimiterStart(b))
				{
					this.SetState(9);
					this.ProcessChar(b);
				}
				break;
			case 9:
				this.previousChar = b;
				// With CR/LF rows or a one-character row delimiter, the row ends at once;
				// previousChar is already set for the CRLF check in state 0.
				if (StringUtil.uu(this.rowDelimiter) || this.rowDelimiter.Length == 1)
				{
					this.FinishRow(b);
					break;
				}
				if (this.rowDelimiterIndex > this.rowDelimiter.Length)
				{
					this.FinishRow(b);
					this.previousChar = '\0';
					this.ProcessChar(b);
				}
				// Mismatch inside a multi-character row delimiter: in a comment the comment goes on;
				// otherwise the prefix is replayed as data with both delimiters suppressed for its
				// first character.
				if (this.inComment && this.rowDelimiter[this.rowDelimiterIndex] != b)
				{
					this.rowDelimiterIndex = 0;
					this.SetState(7);
					this.ProcessChar(b);
				}
				else if (this.rowDelimiter[this.rowDelimiterIndex] != b)
				{
					int matched = this.rowDelimiterIndex;
					this.rowDelimiterIndex = 0;
					this.skipRowDelimiter = true;
					this.skipFieldDelimiter = true;
					this.inComment = false;
					this.SetState(2);
					for (int i = 0; i < matched; i++)
					{
						this.ProcessChar(this.rowDelimiter[i]);
						this.skipRowDelimiter = false;
						this.skipFieldDelimiter = false;
					}
					this.ProcessChar(b);
				}
				else
				{
					// For a multi-character delimiter such as "||", the first '|' enters this
					// state and moves the index to 1, and the second moves it to 2, which ends the
					// row. previousChar is then cleared so the CR/LF rules of state 0 do not
					// apply.
					this.rowDelimiterIndex++;
					if (this.rowDelimiterIndex == this.rowDelimiter.Length)
					{
						this.FinishRow(b);
						this.previousChar = '\0';
					}
				}
				break;
			}
		}

		/// <summary>
		/// Outside a comment, this emits the last field and then ends the row; inside one, it only
		/// discards the buffer. In both cases the parser returns to row start.
		/// </summary>
		private void FinishRow(char b)
		{
			if (!this.inComment)
			{
				this.EmitField(this.quoted);
				this.EndRow(b);
			}
			else
			{
				this.ResetField();
			}
			this.SetState(0);
			this.inComment = false;
			this.skipFieldDelimiter = false;
		}

		private bool HasQuoteChar()
		{
			return this.quoteChar != '\0';
		}

		/// <summary>
		/// With no custom row delimiter, both CR and LF begin a row break.
		/// </summary>
		private bool IsRowDelimiterStart(char b)
		{
			return this.rowDelimiter != null ? b == this.rowDelimiter[0] : (b == '\r' || b == '\n');
		}

		private bool TrimsLeading()
		{
			return this.trimMode == TextOptions.TrimMode.Both || this.trimMode == TextOptions.TrimMode.Leading;
		}

		private bool TrimsTrailing()
		{
			return this.trimMode == TextOptions.TrimMode.Both || this.trimMode == TextOptions.TrimMode.Trailing;
		}

		private bool IsWhiteSpace(char b)
		{
			return char.IsWhiteSpace(b);
		}

		public void Write(char[] b, int offset, int count)
		{
			this.AppendCharRange(b, offset, count);
		}

		public readonly string FieldDelimiter;

		private readonly string rowDelimiter;

		private readonly bool trimQuoted;

		private readonly TextOptions.TrimMode trimMode;

		/// <summary>
		/// -1 means fields have no length limit; other values cap each field through AppendChar.
		/// </summary>
		public int MaxLength = -1;

		private int state = 0;

		private bool inComment = false;

		/// <summary>
		/// Only ever set here, so '#' comment lines are always recognised before the first row.
		/// </summary>
		private bool allowComments = true;

		private bool delimitersChecked = false;

		private bool skipFieldDelimiter = false;

		private bool skipRowDelimiter = false;

		private RowSink sink = null;

		private TextBuilder buffer = new TextBuilder();

		/// <summary>
		/// Value of buffer.Y() after the most recent non-whitespace character; EmitField uses it
		/// for trailing trimming.
		/// </summary>
		private int trimmedLength = 0;

		private int fieldDelimiterIndex;

		private int rowDelimiterIndex;

		private char previousChar;

		/// <summary>
		/// Tells EmitField whether the field was quoted, so the trimQuoted rule applies only to
		/// quoted fields.
		/// </summary>
		private bool quoted;

		private bool rowCompleted;

		private char quoteChar;

		/// <summary>
		/// '\0' means no escape character; the constructor sets it, so HasEscapeChar is false for
		/// parsers built here.
		/// </summary>
		private char escapeChar;
	}

	internal class ValueOptions
	{
		public ValueOptions(bool emptyAsNull, bool nullTextAsNull, string[] nullValues)
		{
			this.emptyAsNull = emptyAsNull;
			this.nullTextAsNull = nullTextAsNull;
			if (nullValues != null)
			{
				string[] array = new string[nullValues.Length];
				ArrayUtil.h(nullValues, 0, array, 0, nullValues.Length);
				this.nullValues = array;
			}
			else
			{
				this.nullValues = null;
			}
			// active is true when any of the three null rules is configured; RowWriter checks it
			// before calling Normalize.
			this.active = (emptyAsNull || nullTextAsNull || this.nullValues != null);
		}

		public bool IsActive()
		{
			return this.active;
		}

		/// <summary>
		/// Checks run in order: null passes through, then the empty-string rule, then the
		/// "null"-text rule via StringUtil.nk, then membership in nullValues via StringUtil.nU. The
		/// first match returns null.
		/// </summary>
		public string Normalize(string a)
		{
			if (a == null)
			{
				return null;
			}
			if (this.emptyAsNull && a.Length == 0)
			{
				return null;
			}
			if (this.nullTextAsNull && StringUtil.nk(a, "null"))
			{
				return null;
			}
			if (StringUtil.nU(this.nullValues, a))
			{
				return null;
			}
			return a;
		}

		private readonly bool emptyAsNull;

		private readonly bool nullTextAsNull;

		private readonly string[] nullValues;

		private readonly bool active;

		/// <summary>
		/// Every rule is off, so IsActive is false and values are never changed.
		/// </summary>
		public static ValueOptions Default = new ValueOptions(false, false, null);
	}

	/// <summary>
	/// Splits each line into fields using the widths in columnWidths, one column at a time, and
	/// reports them to the sink. A width of 0 produces a null field, and characters after the last
	/// column are ignored.
	/// </summary>
	internal class FixedWidthParser : ICharSink
	{
		public void AppendCharArray(char[] b)
		{
			this.AppendCharRange(b, 0, b.Length);
		}

		public void AppendCharRange(char[] b, int offset, int count)
		{
			for (int i = offset; i < offset + count; i++)
			{
				this.ProcessChar(b[i]);
			}
		}

		public void ResetState()
		{
			this.buffer.C(0);
			this.columnIndex = 0;
			this.rowEnded = false;
		}

		/// <summary>
		/// Emits a field still in the buffer and ends the row if the input did not end with a line
		/// break.
		/// </summary>
		public void CompleteRecord()
		{
			if (this.buffer.Y() > 0)
			{
				this.EmitField();
			}
			if (!this.rowEnded)
			{
				this.EndRow();
			}
		}

		private void EmitField()
		{
			string text = this.buffer.ToString();
			// Both uses string.Trim; Leading and Trailing pass a space to StringUtil.EF and
			// StringUtil.En.
			if (this.trimMode == TextOptions.TrimMode.Both)
			{
				text = text.Trim();
			}
			else if (this.trimMode == TextOptions.TrimMode.Leading)
			{
				text = StringUtil.EF(text, ' ');
			}
			else if (this.trimMode == TextOptions.TrimMode.Trailing)
			{
				text = StringUtil.En(text, ' ');
			}
			this.sink.AddValue(text);
			this.buffer.C(0);
			this.columnIndex++;
		}

		private void EmitNull()
		{
			this.sink.AddValue(null);
			this.columnIndex++;
		}

		private void EndRow()
		{
			this.sink.EndRow();
			this.columnIndex = 0;
			this.rowEnded = true;
		}

		private void ProcessChar(char b)
		{
			// Only the first CR or LF after content ends a row; later ones are ignored while
			// rowEnded is true, so CRLF and blank lines add no rows. Missing trailing columns are
			// not filled in.
			if (b == '\n' || b == '\r')
			{
				if (!this.rowEnded)
				{
					if (this.columnIndex < this.columnWidths.Length)
					{
						this.EmitField();
					}
					this.EndRow();
					return;
				}
			}
			else if (this.columnIndex < this.columnWidths.Length)
			{
				this.rowEnded = false;
				// A zero-width column emits null and passes the current character on to the next
				// column.
				if (this.columnWidths[this.columnIndex] == 0)
				{
					this.EmitNull();
					if (this.columnIndex < this.columnWidths.Length)
					{
						this.buffer.ZT(b);
						return;
					}
				}
				else if (this.buffer.Y() < this.columnWidths[this.columnIndex])
				{
					this.buffer.ZT(b);
					return;
				}
				else
				{
					// Once the column's width is reached, the next character closes the field and
					// starts the next column, if there is one.
					this.EmitField();
					if (this.columnIndex < this.columnWidths.Length)
					{
						this.buffer.ZT(b);
					}
				}
			}
		}

		private readonly RowSink sink;

		private readonly int[] columnWidths;

		private int columnIndex;

		private readonly TextBuilder buffer;

		private bool rowEnded;

		private readonly TextOptions.TrimMode trimMode;
	}

	internal class CryptoHelper
	{
		public static string EncryptToString(string a, byte[] b)
		{
			// The password length is counted in characters, and anything up to 16 is accepted. A
			// shorter one is padded with spaces, so "abc" becomes "abc" followed by 13 spaces.
			if (a.Length > 16)
			{
				throw ExceptionFactory.r(new ErrorRecord("The password of encrypt should be less than 16 bit."));
			}
			if (a.Length < 16)
			{
				a = CryptoHelper.PadToLength(a, ' ', 16);
			}
			string result;
			try
			{
				CipherEngine engine = new CipherEngine();
				byte[] array = StringUtil.EO(a, "utf-8");
				engine.P(array, 0, array.Length);
				engine.VwI(1);
				engine.Vwb(0);
				engine.N(b);
				engine.tt();
				byte[] array2 = engine.G();
				result = StringUtil.uQ(array2);
			}
			catch (Exception ex)
			{
				// Any failure, including a bad key, is rethrown through ExceptionFactory.s with
				// the cause attached.
				throw ExceptionFactory.s(ex, new ErrorRecord("Unable to encrypt value: " + ex.Message));
			}
			return result;
		}

		/// <summary>
		/// Uses the same password padding as EncryptToString; the input string is converted with
		/// StringUtil.uZ and the raw result bytes are returned.
		/// </summary>
		public static byte[] DecryptToBytes(string a, string b)
		{
			if (a.Length > 16)
			{
				throw ExceptionFactory.r(new ErrorRecord("The password of decrypt should be less than 16 bit."));
			}
			if (a.Length < 16)
			{
				a = CryptoHelper.PadToLength(a, ' ', 16);
			}
			byte[] result;
			try
			{
				CipherEngine engine = new CipherEngine();
				engine.VwI(1);
				engine.Vwb(0);
				engine.G(a);
				engine.N(StringUtil.uZ(b));
				engine.tW();
				byte[] array = engine.G();
				result = array;
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.s(ex, new ErrorRecord("Unable to decrypt value: " + ex.Message));
			}
			return result;
		}

		/// <summary>
		/// Calls DPAPI with the UTF-8 bytes of b as extra entropy. d picks the LocalMachine scope,
		/// otherwise CurrentUser, and the output is Base64.
		/// </summary>
		public static string ProtectString(string a, string b, bool d)
		{
			string result;
			try
			{
				byte[] bytes = Encoding.UTF8.GetBytes(a);
				byte[] bytes2 = Encoding.UTF8.GetBytes(b);
				byte[] inArray = ProtectedData.Protect(bytes, bytes2, d ? DataProtectionScope.LocalMachine : DataProtectionScope.CurrentUser);
				result = Convert.ToBase64String(inArray);
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.s(ex, new ErrorRecord("Unable to encrypt value: " + ex.Message));
			}
			return result;
		}

		/// <summary>
		/// Decryption needs the same entropy string and scope used by ProtectString; bad Base64 or
		/// a mismatch ends up in the wrapped exception.
		/// </summary>
		public static string UnprotectString(string a, string b, bool d)
		{
			string @string;
			try
			{
				byte[] array = Convert.FromBase64String(a);
				byte[] bytes = Encoding.UTF8.GetBytes(b);
				byte[] bytes2 = ProtectedData.Unprotect(array, bytes, d ? DataProtectionScope.LocalMachine : DataProtectionScope.CurrentUser);
				@string = Encoding.UTF8.GetString(bytes2);
			}
			catch (Exception ex)
			{
				throw ExceptionFactory.s(ex, new ErrorRecord("Unable to decrypt value: " + ex.Message));
			}
			return @string;
		}

		/// <summary>
		/// Appends b until the length reaches d; a string that is already d or longer is returned
		/// unchanged.
		/// </summary>
		public static string PadToLength(string a, char b, int d)
		{
			string str = a;
			for (int i = a.Length; i < d; i++)
			{
				str += b;
			}
			return str;
		}

		private static CipherHolder cipherHolder = new CipherHolder();
	}
}
