/*
 * Reads worksheet data from xlsx or xlsm packages and turns cells into row arrays handed to a
 * ReaderBase sink. SheetReader2 opens a WorkbookSession2, which builds one parser per package
 * part. The workbook, per-sheet relationships and tables, shared strings and styles are parsed up
 * front in Initialize. A selected sheet is copied into memory by XlsxStreamExtractor, fed in
 * 4096-byte chunks and split into tags by TagChunkParser. SheetReader2 is the sheet parser's
 * ISheetHandler, and its AdvanceRows, ParseCellValue, SetCellStyle and FlushRow methods build and
 * emit each row, so callers must call SelectSheet before pulling rows with HasMoreRows;
 * FormatCodeTokenizer splits number format codes into FormatToken values.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace App.Failures
{
	/// <summary>
	/// Extracts an entry from *.xlsx or *.xlsm files into memory and passes it to the sink tag by tag.
	/// </summary>
	internal sealed class XlsxStreamExtractor : PartReaderBase
	{
		
		/// <summary>
		/// Holds the whole extracted entry: created in OpenPart, filled by WriteBatchBlobSized,
		/// rewound by WriteBatchCount, drained by ReadNextChunk or ReadInto, and released by
		/// CloseBuffer, after which it is null.
		/// </summary>
		private System.IO.MemoryStream buffer;

		public XlsxStreamExtractor(OperationContext paramContext) : base(paramContext)
		{
		}

		/// <summary>
		/// Finds the first Options index j for which StringUtil2.pk(paramString, L(j)) is true and
		/// calls M with d(j) for it. Entries whose q(j) exceeds int.MaxValue are refused, because a
		/// MemoryStream holds at most int-sized content. It then creates an empty buffer and passes
		/// the entry name to Options.oJ. If no entry matches it throws, and a new extractor keeps a
		/// null buffer, so ContinueParsing returns false.
		/// </summary>
		public override void OpenPart(string paramString)
		{
			base.OpenPart(paramString);

			int i = base.Options.uC();
			bool bool1 = false;

			for (int j = 0; j < i; j++)
			{
				string str = base.Options.L(j);
				if (StringUtil2.pk(paramString, str))
				{
					base.Options.M(j, base.Options.d(j));
					if (base.Options.q(j) > 2147483647L)
					{
						throw new System.Exception("The CXLSXStreamExtractor does not support the size is over than Int.MAX");
					}


					buffer = new System.IO.MemoryStream();
					base.Options.oJ(paramString);
					bool1 = true;
					break;
				}
			}

			if (!bool1)
			{
				throw new System.Exception("The entry does not found. Entry:" + paramString);
			}
		}

		/// <summary>
		/// Each call handles one chunk; callers loop until it returns false.
		/// </summary>
		public override bool ContinueParsing()
		{
			return ReadNextChunk();
		}

		/// <summary>
		/// Reads up to 4096 bytes from the buffer and prepends any partial tag kept from the
		/// previous chunk. Each complete tag's text goes to sink.HHy, and the trailing partial tag
		/// is kept in pendingBytes. Returns true while a chunk was read; once the buffer is drained
		/// or null it closes the buffer and returns false. Example: a 10000-byte entry gives chunks
		/// of 4096, 4096 and 1808 bytes, and the fourth call returns false.
		/// </summary>
		private bool ReadNextChunk()
		{

			byte[] arrayOfByte2 = null;
			byte[] arrayOfByte1 = new byte[4096];

			int num = -1;

			if (buffer != null && buffer.Length - buffer.Position > 0L)
			{
				// Chunk size is the smaller of the bytes left and the scratch array length, so the
				// int cast never exceeds 4096.
				num = (int)(buffer.Length - buffer.Position < arrayOfByte1.Length ? buffer.Length - buffer.Position : arrayOfByte1.Length);

				buffer.Read(arrayOfByte1, 0, num);

				// Carry-over goes first so a tag split across the chunk boundary is rejoined
				// before parsing. Example: 10 pending bytes plus 4096 new ones give a 4106-byte
				// array.
				if (pendingBytes != null)
				{
					arrayOfByte2 = new byte[num + pendingBytes.Length];
					ArrayHelpers.j(pendingBytes, 0, arrayOfByte2, 0, pendingBytes.Length);
					ArrayHelpers.j(arrayOfByte1, 0, arrayOfByte2, pendingBytes.Length, num);


					// Cleared here; the next remainder is set after parsing.
					pendingBytes = null;
				}
				else
				{
					arrayOfByte2 = new byte[num];
					ArrayHelpers.j(arrayOfByte1, 0, arrayOfByte2, 0, num);
				}

			}

			bool bool1;
			if (arrayOfByte2 != null && arrayOfByte2.Length > 0)
			{
				TagChunkParser localParser = new TagChunkParser(arrayOfByte2);
				while (localParser.ReachTagEnd())
				{
					sink.HHy(localParser.ReadTagText());
				}

				// Null when the chunk ended exactly on delimiter byte 62, otherwise the unfinished
				// tail that the next call prepends.
				pendingBytes = localParser.TakeRemainder();
				// True in this branch whenever bytes were read, since arrayOfByte2 is only built
				// after num is set.
				bool1 = num != -1;
			}
			else
			{
				// Reached when the buffer is null or empty; any pendingBytes left at this point
				// are not sent to the sink.
				CloseBuffer();

				bool1 = false;
			}

			return bool1;
		}

		/// <summary>
		/// Releases the in-memory entry; does nothing when base.Options is null.
		/// </summary>
		public override void Reset()
		{
			if (base.Options != null)
			{
				CloseBuffer();
			}
		}

		/// <summary>
		/// Copies up to paramInt2 bytes from the buffer into paramArrayOfByte at offset paramInt1
		/// and returns the count, or -1 once the buffer is null or fully read. Example: with 100
		/// bytes left and paramInt2 of 4096 it copies and returns 100.
		/// </summary>
		public int ReadInto(byte[] paramArrayOfByte, int paramInt1, int paramInt2)
		{
			if (buffer != null && buffer.Length - buffer.Position > 0L)
			{
				paramInt2 = (int)(buffer.Length - buffer.Position < paramInt2 ? buffer.Length - buffer.Position : paramInt2);
				buffer.Read(paramArrayOfByte, paramInt1, paramInt2);
			}
			else
			{
				paramInt2 = -1;
			}

			return paramInt2;
		}
		/// <summary>
		/// Appends the whole array to the buffer; the string, long and int arguments are ignored,
		/// and calls before OpenPart or after CloseBuffer are dropped.
		/// </summary>
		public override void WriteBatchBlobSized(byte[] paramArrayOfByte, string paramString, long paramLong, int paramInt)
		{
			if (buffer == null || paramArrayOfByte == null)
			{
				return;
			}

			buffer.Write(paramArrayOfByte, 0, paramArrayOfByte.Length);
		}

		/// <summary>
		/// Rewinds the buffer to its start so reading begins at the first byte written; the count
		/// argument is ignored.
		/// </summary>
		public override void WriteBatchCount(int paramInt)
		{
			if (buffer == null)
			{
				return;
			}

			buffer.Seek(0L, System.IO.SeekOrigin.Begin);
		}

		/// <summary>
		/// Closing twice is harmless because the field is nulled; a failure from Close is rethrown
		/// wrapped, with the original as the inner exception.
		/// </summary>
		private void CloseBuffer()
		{
			try
			{
				if (buffer != null)
				{
					buffer.Close();

					buffer = null;
				}
			}
			catch (System.Exception localException)
			{
				throw new System.Exception("Closing CXLSXStreamExtractor is failed.", localException);
			}
		}
	}

	/// <summary>
	/// Splits one byte array into segments that each end with the delimiter byte 62, tracking start
	/// and position of the current segment. It is used once per chunk: ReachTagEnd in a loop,
	/// ReadTagText after each true result, then TakeRemainder.
	/// </summary>
	internal sealed class TagChunkParser
	{
		private byte[] data;

		private int position = 0;

		private int start = 0;

		public TagChunkParser(byte[] paramArrayOfByte)
		{
			data = paramArrayOfByte;
		}
		/// <summary>
		/// Starts a new segment at position and scans forward until byte 62 is consumed or the data
		/// runs out, returning true only in the first case. Example: for bytes [a, b, 62, c, d] the
		/// first call sets start 0 and position 3 and returns true. The second call sets start 3,
		/// reaches the end and returns false, leaving [c, d] as the segment.
		/// </summary>
		public bool ReachTagEnd()
		{
			int i = data.Length;
			byte b;

			// When the array is used up, start keeps its last value, so TakeRemainder still refers
			// to the final segment.
			if (position >= i)
			{
				return false;
			}

			start = position;
			do
			{
				b = data[position];
				position++;
				
				if (b == 62)
				{
					break;
				}
			} while (position < i);

			if (b == 62)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Decodes the bytes from start up to position, so the text includes the closing 62 byte.
		/// </summary>
		public string ReadTagText()
		{
			return StringUtil2.NV(data, start, position - start);
		}

		/// <summary>
		/// When the final byte is not 62, the last scan ended without a delimiter, and its bytes
		/// are copied out for the next chunk. Returns null for an empty array or one ending with
		/// 62.
		/// </summary>
		public byte[] TakeRemainder()
		{
			if (data.Length > 0 && data[data.Length - 1] != 62)
			{
				byte[] arrayOfByte = new byte[position - start];
				ArrayHelpers.j(data, start, arrayOfByte, 0, position - start);
				return arrayOfByte;
			}

			return null;
		}
	}

	/// <summary>
	/// Opens the parts of *.xlsx or *.xlsm files for reading.
	/// </summary>
	internal sealed class WorkbookSession2 : IBatchWriter
	{
		/// <summary>
		/// Created in the constructor with this session as its writer and the shared lock; every
		/// Open* method hands it to a new reader, and Close disposes it and sets it to null.
		/// </summary>
		private OperationContext context;

		private object lockObject;

		/// <summary>
		/// The lock object is passed on to the context and to every parser created here.
		/// </summary>
		public WorkbookSession2(object paramObject)
		{
			this.lockObject = paramObject;
			context = new OperationContext(this, paramObject);
		}

		/// <summary>
		/// Passes the path to context.QC, then calls context.uk(); Load does the same with a
		/// ByteStream through context.x. One of the two must run before any Open* method.
		/// </summary>
		public void Open(string paramString)
		{
			context.QC(paramString);
			context.uk();
		}

		/// <summary>
		/// Calls L() and Dispose on the context; a second call does nothing because the field is
		/// then null.
		/// </summary>
		public void Close()
		{
			if (context != null)
			{
				context.L();

				context.Dispose();

				context = null;
			}
		}

		/// <summary>
		/// Each call returns a new parser over a fresh SkipPartReader; the parser is not run here,
		/// and callers run it afterwards, as Initialize does with HHS().
		/// </summary>
		public WorkbookParser OpenWorkbook()
		{
			PartReaderBase localReader = new SkipPartReader(context);
			WorkbookParser localParser = new WorkbookParser(localReader, lockObject);
			return localParser;
		}

		public TableParser OpenTables(string paramString, CellList<string> paramList)
		{
			PartReaderBase localReader = new SkipPartReader(context);
			TableParser localParser = new TableParser(localReader, lockObject, paramString, paramList);
			return localParser;
		}

		/// <summary>
		/// Builds the part name from the sheet number, e.g. "3" gives
		/// "xl/worksheets/_rels/sheet3.xml.rels".
		/// </summary>
		public RelationshipsParser OpenRelations(string paramString)
		{
			PartReaderBase localReader = new SkipPartReader(context);
			RelationshipsParser localParser = new RelationshipsParser(localReader, lockObject, "xl/worksheets/_rels/sheet" + paramString + ".xml.rels");
			return localParser;
		}

		/// <summary>
		/// Unlike the other Open* methods, this uses XlsxStreamExtractor and opens the part at
		/// once, so a missing entry throws here. The returned parser reads the part through that
		/// extractor and reports to paramHandler.
		/// </summary>
		public SheetParser OpenSheet(string paramString, ISheetHandler paramHandler)
		{
			PartReaderBase localReader = new XlsxStreamExtractor(context);
			localReader.OpenPart(paramString);
			SheetParser localParser = new SheetParser(localReader, this.lockObject, paramHandler);
			return localParser;
		}

		public SharedStringsParser OpenSharedStrings()
		{
			PartReaderBase localReader = new SkipPartReader(context);
			SharedStringsParser localParser = new SharedStringsParser(localReader, this.lockObject);
			return localParser;
		}

		/// <summary>
		/// Returns a RelationshipsParser built without a part name; SheetReader2 stores it as
		/// relations and uses it to map sheet ids to part paths.
		/// </summary>
		public RelationshipsParser OpenStyles()
		{
			PartReaderBase localReader = new SkipPartReader(context);
			RelationshipsParser localParser = new RelationshipsParser(localReader, this.lockObject);
			return localParser;
		}

		/// <summary>
		/// Returns a StylesParser, which SheetReader2 stores as styles and queries for format codes
		/// and categories.
		/// </summary>
		public StylesParser OpenMetadata()
		{
			PartReaderBase localReader = new SkipPartReader(context);
			StylesParser localParser = new StylesParser(localReader, lockObject);
			return localParser;
		}
		public void Load(ByteStream paramStream)
		{
			context.x(paramStream);
			context.uk();
		}

		public OperationContext GetContext()
		{
			return context;
		}
		/// <summary>
		/// The IBatchWriter methods are empty on the session; XlsxStreamExtractor overrides
		/// WriteBatchBlobSized and WriteBatchCount in its own class.
		/// </summary>
		public void WriteBatchList(int paramInt, string[] paramArrayOfString)
		{
		}

		public void WriteBatchBlobSized(byte[] paramArrayOfByte, string paramString, long paramLong, int paramInt)
		{
		}

		public void WriteBatchNames(string[] paramArrayOfString, bool[] paramArrayOfBoolean)
		{
		}

		public void WriteBatchRecordFlagged(string paramString1, int paramInt1, int paramInt2, string paramString2, bool[] paramArrayOfBoolean)
		{
		}

		public void WriteBatchFlags(int paramInt, bool[] paramArrayOfBoolean)
		{
		}

		public void WriteBatchCount(int paramInt)
		{
		}
	}

	/// <summary>
	/// Four integers passed as a group to rowSink.Xi. End also sets the dense row width (End + 1
	/// slots), and Step becomes the starting lastRow.
	/// </summary>
	internal sealed class FormatRange
	{
		public readonly int Start;

		public readonly int End;

		public readonly int Step;

		public readonly int Offset;

		public static FormatRange Default = new FormatRange(1, 255, 1, 0);

		public FormatRange(int paramInt1, int paramInt2, int paramInt3, int paramInt4)
		{
			Start = paramInt1;
			End = paramInt2;
			Step = paramInt3;
			Offset = paramInt4;
		}
	}

	/// <summary>
	/// Reads document data from multiple entries in *.xlsx or *.xlsm files.
	/// </summary>
	internal sealed partial class SheetReader2 : ISheetHandler
	{
		private WorkbookSession2 session;

		private WorkbookParser workbook;

		/// <summary>
		/// One TableParser per sheet in workbook order, built by Initialize or LoadTables.
		/// </summary>
		private TableParser[] tables;

		/// <summary>
		/// RelationshipsParser from OpenStyles; maps a sheet's workbook relationship id to its part
		/// path.
		/// </summary>
		private RelationshipsParser relations;

		private SharedStringsParser sharedStrings;
		private SheetParser sheetParser;
		/// <summary>
		/// StylesParser from OpenMetadata, queried for the format code and category of a style id.
		/// </summary>
		private StylesParser styles;

		/// <summary>
		/// Receives finished rows, column categories and range settings; set by SelectSheet.
		/// </summary>
		private ReaderBase rowSink;

		/// <summary>
		/// Dense-mode row: slot 0 holds the row number, followed by End cell slots.
		/// </summary>
		private object[] currentRow;

		private FormatRange formatRange;

		/// <summary>
		/// Maps a style id string to its format category; created by Initialize and filled lazily
		/// by ParseCellValue.
		/// </summary>
		private KeyValueMap<string, int> formatCache = null;

		/// <summary>
		/// Number of the last emitted row, used by AdvanceRows to detect skipped rows.
		/// </summary>
		private int lastRow;

		private ReadFlags options;

		/// <summary>
		/// Sparse-mode row: element 0 is the row number, and SetValue places cells after it,
		/// padding with nulls.
		/// </summary>
		private CellList<object> rowValues;

		/// <summary>
		/// Mirrors phase: true for Dense, false for Sparse.
		/// </summary>
		private bool fixedWidth;

		/// <summary>
		/// Read from the workbook in Initialize and passed to every serial-date conversion.
		/// </summary>
		private bool date1904 = false;

		private object syncRoot = new object();

		/// <summary>
		/// Starts Undetermined, is set once by DeterminePhase and goes back to Undetermined in
		/// Reset.
		/// </summary>
		private ReadPhase phase;

		private bool preserveSpace = false;

		public SheetReader2(string paramString, bool paramBoolean)
		{
			preserveSpace = paramBoolean;
			session = new WorkbookSession2(syncRoot);
			session.Open(paramString);
			Initialize(null);
		}

		/// <summary>
		/// Reuses the parsers held in paramState instead of parsing those parts again.
		/// </summary>
		public SheetReader2(string paramString, ReaderState paramState, bool paramBoolean)
		{
			preserveSpace = paramBoolean;
			session = new WorkbookSession2(syncRoot);
			session.Open(paramString);
			Initialize(paramState);
		}

		/// <summary>
		/// When paramBoolean1 is true, only the workbook and, if paramBoolean2 is set, the tables
		/// are loaded. Shared strings, styles, relations and formatCache then stay null, and
		/// preserveSpace stays false in either case.
		/// </summary>
		public SheetReader2(string paramString, bool paramBoolean1, bool paramBoolean2)
		{
			session = new WorkbookSession2(syncRoot);
			session.Open(paramString);
			if (paramBoolean1)
			{
				LoadTables(paramBoolean2);
			}
			else
			{
				Initialize(null);
			}
		}

		/// <summary>
		/// Loads the package from a stream rather than a path.
		/// </summary>
		public SheetReader2(ByteStream paramStream, bool paramBoolean)
		{
			preserveSpace = paramBoolean;
			session = new WorkbookSession2(syncRoot);
			session.Load(paramStream);
			Initialize(null);
		}

		/// <summary>
		/// Packs the parsed parts so another SheetReader2 can be built over the same package
		/// without reparsing. The Tables array is packed too, though Initialize does not read it
		/// back.
		/// </summary>
		public ReaderState CaptureState()
		{
			ReaderState localState = new ReaderState();
			localState.Workbook = workbook;
			localState.Styles = relations;
			localState.SharedStrings = sharedStrings;
			localState.Metadata = styles;
			localState.Tables = tables;
			return localState;
		}

		/// <summary>
		/// Returns the defined name formula when StringUtil2.TU is true for the sheet lookup of
		/// paramString and false for that formula. In every other case, including a null workbook,
		/// it returns paramString unchanged.
		/// </summary>
		public string ResolveText(string paramString)
		{
			string str = paramString;
			if (workbook != null && StringUtil2.TU(workbook.GetRelIdBySheetName(paramString)))
			{
				string str1 = workbook.FindDefinedNameFormula(paramString);
				if (StringUtil2.TU(str1) == false)
				{
					str = str1;
				}
			}

			return str;
		}

		/// <summary>
		/// Copies Name and Hidden of each workbook sheet into SheetEntry fields i and T, in
		/// workbook order; returns an empty array when there is no workbook or sheet list.
		/// </summary>
		public SheetEntry[] GetSheetInfos()
		{
			if (workbook != null)
			{
				CellList<WorkbookParser.SheetInfo> localSheets = workbook.GetSheets();
				if (localSheets != null)
				{
					SheetEntry[] arrayOfEntries = new SheetEntry[localSheets.GB()];
					for (int i = 0; i < localSheets.GB(); i++)
					{
						WorkbookParser.SheetInfo localInfo = localSheets.Gr(i);
						SheetEntry localEntry = new SheetEntry();
						localEntry.i = localInfo.Name;
						localEntry.T = localInfo.Hidden;
						arrayOfEntries[i] = localEntry;
					}

					return arrayOfEntries;
				}
			}

			return new SheetEntry[0];
		}

		public KeyValueMap<string, string> GetProperties()
		{
			KeyValueMap<string, string> localMap;

			if (workbook != null)
			{
				localMap = workbook.BuildNameMap();
			}
			else
			{
				localMap = new KeyValueMap<string, string>();
			}

			return localMap;
		}

		/// <summary>
		/// Merges the maps of all TableParsers into one through Qr, sheet by sheet; returns an
		/// empty map when tables is null.
		/// </summary>
		public KeyValueMap<string, string> GetTableHeaders()
		{
			KeyValueMap<string, string> localMap = new KeyValueMap<string, string>();
			if (tables != null)
			{
				for (int i = 0; i < tables.Length; i++)
				{
					KeyValueMap<string, string> localMap1 = tables[i].GetTables();
					// Keys come from g() of a second GetTables() call, and values are looked up
					// with x in the first map.
					System.Collections.IEnumerator localObject = tables[i].GetTables().g().GetEnumerator();
					try
					{
						while (localObject.MoveNext())
						{
							string str = (string)localObject.Current;
							localMap.Qr(str, localMap1.x(str));
						}
					}
					finally
					{
						System.IDisposable localDisposable = localObject as System.IDisposable;
						if (localDisposable != null)
						{
							localDisposable.Dispose();
						}
					}


				}
			}

			return localMap;
		}

		public void SetOptions(ReadFlags paramFlags)
		{
			options = paramFlags;
		}

		/// <summary>
		/// Keeps the current range when StringUtil2.TU(paramString) is true; otherwise
		/// RangeHelpers.N must return at least four ints, used as Start, End, Step and Offset.
		/// Unlike SetFormatRange, this replaces an existing range and does not reach the sink until
		/// SelectSheet.
		/// </summary>
		public void SetFormat(string paramString)
		{
			if (StringUtil2.TU(paramString) == false)
			{
				int[] arrayOfInt = RangeHelpers.N(paramString);
				formatRange = new FormatRange(arrayOfInt[0], arrayOfInt[1], arrayOfInt[2], arrayOfInt[3]);
			}
		}
		/// <summary>
		/// Ends any previous sheet parser and maps the sheet name to a relationship id through the
		/// workbook, then to a part path through relations. It then opens that part, which copies
		/// it into memory. rowSink is stored before ApplyFormatRange because that method writes to
		/// it, and the first chunk is parsed before returning. Throws through ExceptionFactory.N
		/// when TU is true for the looked-up id.
		/// </summary>
		public void SelectSheet(string paramString, ReaderBase paramSink)
		{
			if (sheetParser != null)
			{
				sheetParser.OnEndDocument();
			}
			string str1 = workbook.GetRelIdBySheetName(paramString);
			if (StringUtil2.TU(str1))
			{
				string str2 = "";
				string str3 = "Sheet is invalid: {0}";
				object[] arrayOfObject = new object[1];
				arrayOfObject[0] = paramString;
				throw ExceptionFactory.N(str2, str3, arrayOfObject);
			}
			string str4 = relations.GetTargetPath(str1);
			
			sheetParser = session.OpenSheet(str4, this);
			
			if (preserveSpace)
			{
				sheetParser.SetPreserveSpace(true);
			}
			sheetParser.SetPrefix(workbook.R());
			rowSink = paramSink;
			if (formatRange != null)
			{
				ApplyFormatRange(formatRange);
			}
			if (sheetParser != null)
			{
				sheetParser.ContinueParsing();
			}
		}

		/// <summary>
		/// Closes the session first, then ends every parser that exists and resets phase; the
		/// fields are not nulled, so the parsers stay referenced.
		/// </summary>
		public void Reset()
		{
			if (session != null)
			{
				session.Close();
			}
			if (workbook != null)
			{
				workbook.HHA();
			}
			if (relations != null)
			{
				relations.HHA();
			}
			if (sharedStrings != null)
			{
				sharedStrings.OnEndDocument();
			}
			if (styles != null)
			{
				styles.HHA();
			}
			if (sheetParser != null)
			{
				sheetParser.OnEndDocument();
			}
			
			phase = ReadPhase.Undetermined;
		}

		/// <summary>
		/// Parses one more chunk of the selected sheet per call; returns false before SelectSheet
		/// or once the sheet data is used up.
		/// </summary>
		public bool HasMoreRows()
		{
			return sheetParser != null && sheetParser.ContinueParsing();
		}

		/// <summary>
		/// Only takes effect when no range is set yet, and needs rowSink to be set because
		/// ApplyFormatRange writes to it.
		/// </summary>
		public void SetFormatRange(int paramInt1, int paramInt2, int paramInt3, int paramInt4)
		{
			if (formatRange == null)
			{
				formatRange = new FormatRange(paramInt1, paramInt2, paramInt3, paramInt4);
				ApplyFormatRange(formatRange);
			}
		}

		/// <summary>
		/// Called with the number of a new row. It first emits placeholder rows for any numbers
		/// skipped since lastRow; these hold only the row number, and dense ones are padded to End
		/// + 1 slots. Then it starts the new row. Example: lastRow 3 and paramInt 6 give i = 3, so
		/// rows 4 and 5 are emitted before row 6 starts.
		/// </summary>
		public void AdvanceRows(int paramInt)
		{
			int i = paramInt - lastRow;

			// Must run before fixedWidth is read, since the first call decides the mode.
			this.DeterminePhase();

			if (fixedWidth)
			{
				if (i > 1)
				{
					for (int m = 0; m < i - 1; m++)
					{
						object[] arrayOfObject = new object[formatRange.End + 1];
						arrayOfObject[0] = lastRow + 1 + m;
						rowSink.HHn(arrayOfObject);
					}

				}

				currentRow = new object[formatRange.End + 1];
				currentRow[0] = paramInt;
			}
			else
			{
				if (i > 1)
				{
					for (int m = 0; m < i - 1; m++)
					{
						object[] arrayOfObject = new object[1];
						arrayOfObject[0] = lastRow + 1 + m;
						rowSink.HHn(arrayOfObject);
					}

				}

				rowValues = new CellList<object>();
				rowValues.Add(paramInt);
			}
		}

		/// <summary>
		/// In Sparse phase the row array comes from rowValues.Y(), while in Dense phase currentRow
		/// is sent as filled. lastRow is then updated so the next AdvanceRows can detect gaps.
		/// </summary>
		public void FlushRow(int paramInt)
		{
			if (phase == ReadPhase.Sparse)
			{
				currentRow = new object[rowValues.GB()];
				currentRow = rowValues.Y();
			}
			rowSink.HHn(currentRow);
			lastRow = paramInt;
		}

		/// <summary>
		/// Converts one raw cell value and stores it at column paramInt2 of the current row. The
		/// cell type in paramString2 is checked first (shared string index, literal string,
		/// boolean). Next, the style id in paramString1 picks a format category. Anything not
		/// handled there is parsed as a number, and parse failures store the raw value instead.
		/// </summary>
		public void ParseCellValue(int paramInt1, int paramInt2, object paramObject, string paramString1, string paramString2)
		{
			if (null == paramObject)
			{
				return;
			}
			// Dense rows have a fixed width, so columns past the array end are dropped.
			if (phase == ReadPhase.Dense && paramInt2 >= currentRow.Length)
			{
				return;
			}

			// With AllowNulls set, a string starting with "#" is dropped when
			// RangeHelpers.O("FORMULA", value) is true.
			if (options != null && options.AllowNulls && (paramObject != null && paramObject is string && ((string)paramObject).StartsWith("#") && RangeHelpers.O("FORMULA", (string) paramObject)))
			{
				return;
			}

			if ("s".Equals(paramString2))
			{
				// The value is an index into the shared string table; a non-numeric value throws
				// here and is not caught.
				int i = int.Parse((string) paramObject);
				string str = sharedStrings.GetString(i);
				SetValue(paramInt2, str);
				return;
			}
			if (("str".Equals(paramString2)) || ("inlineStr".Equals(paramString2)))
			{
				SetValue(paramInt2, paramObject);
				return;
			}
			if ("b".Equals(paramString2))
			{
				// Only the exact string "1" becomes true; anything else, including "TRUE", becomes
				// false.
				bool boolValue = "1".Equals(paramObject);
				SetValue(paramInt2, boolValue);
				return;
			}

			if (paramString1 != null)
			{
				int i;
				// Categories are cached per style id string, so each id reaches the styles parser
				// once; formatCache must already exist, which Initialize ensures.
				if (formatCache.ContainsKey(paramString1))
				{
					i = formatCache.x(paramString1);
				}
				else
				{
					int j = int.Parse(paramString1);
					if (options != null && options.TrimValues)
					{
						// With TrimValues the category comes from the styles parser, and -99 falls
						// back to RangeHelpers.V on the format code; otherwise RangeHelpers.s
						// decides.
						i = styles.GetFormatCategory(j);
						if (i == -99)
						{
							i = RangeHelpers.V(styles.GetFormatCode(j));
						}
					}
					else
					{
						i = RangeHelpers.s(styles.GetFormatCode(j));
					}
					formatCache.Qr(paramString1, i);
				}
				switch (i)
				{
				// These categories, and any not listed, leave the switch and take the generic
				// numeric parsing below.
				case 7:
				case 9:
				case 10:
					break;
				// Integer parse unless UseCache is set; a value such as "12.5" fails int.Parse and
				// is kept as the string.
				case 11:
					if (options != null && options.UseCache)
					{
						SetValue(paramInt2, paramObject);
					}
					else
					{
						try
						{
							object localObject = int.Parse((string) paramObject);
							SetValue(paramInt2, localObject);
						}
						catch (System.Exception localException2)
						{
							SetValue(paramInt2, paramObject);
						}
					}
					return;
				// Parsed with the invariant culture, so "1.5" reads the same under any locale;
				// UseCache keeps the string.
				case 8:
					if (options != null && options.UseCache)
					{
						SetValue(paramInt2, paramObject);
					}
					else
					{
						try
						{
							object localObject = double.Parse((string) paramObject, NumberFormatInfo.InvariantInfo);
							SetValue(paramInt2, localObject);
						}
						catch (System.Exception localException4)
						{
							SetValue(paramInt2, paramObject);
						}

					}
					return;
				// Serial date converted through SerialDates with date1904, then wrapped by
				// DateSerializer.j; a non-numeric value is kept as is.
				case 5:
					try
					{
						DateTime localDateTime = SheetReader2.SerialDates.ToDateTime(double.Parse((string) paramObject, NumberFormatInfo.InvariantInfo), date1904);
						object dateValue = DateSerializer.j(localDateTime);
						SetValue(paramInt2, dateValue);
					}
					catch (System.Exception localException5)
					{
						SetValue(paramInt2, paramObject);
					}
					return;
				// Same serial conversion, producing a TimeSpan wrapped by TimeSpanSerializer.j.
				case 17:
					try
					{
						TimeSpan localTimeSpan = SheetReader2.SerialDates.ToTimeSpan(double.Parse((string) paramObject, NumberFormatInfo.InvariantInfo), date1904);
						object timeValue = TimeSpanSerializer.j(localTimeSpan);
						SetValue(paramInt2, timeValue);
					}
					catch (System.Exception localException6)
					{
						SetValue(paramInt2, paramObject);
					}
					return;
				// Same conversion, but the DateTime is wrapped in a DateTimeCell.
				case 6:
					try
					{
						DateTime localDateTime2 = SheetReader2.SerialDates.ToDateTime(double.Parse((string) paramObject, NumberFormatInfo.InvariantInfo), date1904);
						object dateTimeValue = new DateTimeCell(localDateTime2);
						SetValue(paramInt2, dateTimeValue);
					}
					catch (System.Exception localException7)
					{
						SetValue(paramInt2, paramObject);
					}
					return;
				// Category 16 keeps the raw value; SetCellStyle also uses 16 for a column without
				// a style.
				case 16:
					SetValue(paramInt2, paramObject);
					return;
				}
			}

			// Generic path: UseCache keeps the raw string. Otherwise the value is parsed as a
			// double, and with TrimValues a whole number is reparsed as an int from the original
			// text. Example: "3" gives int 3 and "2.5" gives double 2.5. "3.0" passes the
			// whole-number test, but int.Parse rejects it, so the string "3.0" is stored.
			if (options != null && options.UseCache)
			{
				SetValue(paramInt2, paramObject);
			}
			else
			{
				object localValue;
				try
				{
					double localObject = double.Parse((string) paramObject, NumberFormatInfo.InvariantInfo);
					if ((options != null) && (options.TrimValues) && (localObject % 1.0D == 0.0D))
					{
						localValue = int.Parse((string) paramObject);
					}
					else
					{
						localValue = localObject;
					}
				}
				catch (System.Exception localException3)
				{
					SetValue(paramInt2, paramObject);
					return;
				}
				SetValue(paramInt2, localValue);
			}
		}

		/// <summary>
		/// Computes a column's format category the same way ParseCellValue does, but without the
		/// cache, and reports it through rowSink.nX; a null style id gives category 16.
		/// </summary>
		public void SetCellStyle(int paramInt, string paramString)
		{
			// Settles the phase before anything is sent to the sink, as AdvanceRows also does.
			this.DeterminePhase();

			int i;
			if (paramString != null)
			{
				int j = int.Parse(paramString);
				if (options != null && options.TrimValues)
				{
					i = styles.GetFormatCategory(j);
					if (i == -99)
					{
						i = RangeHelpers.V(styles.GetFormatCode(j));
					}
				}
				else
				{
					i = RangeHelpers.s(styles.GetFormatCode(j));
				}
			}
			else
			{
				i = 16;
			}

			rowSink.nX(paramInt, i);
		}

		/// <summary>
		/// Opens the parts not supplied by paramState in a fixed order, starting with the workbook,
		/// because its sheet count sizes tables. Then come the per-sheet tables, relations, shared
		/// strings and styles, each run through HHS() or ProcessParts. Finally it reads the 1904
		/// flag and starts an empty formatCache.
		/// </summary>
		private void Initialize(ReaderState paramState)
		{
			if (!(paramState == null))
			{
				workbook = paramState.Workbook;
				relations = paramState.Styles;
				sharedStrings = paramState.SharedStrings;
				styles = paramState.Metadata;
			}

			if ((workbook == null))
			{
				workbook = session.OpenWorkbook();
				workbook.HHS();
			}
			
			if (tables == null)
			{
				tables = new TableParser[workbook.GetSheets().GB()];
				for (int i = 0; i < tables.Length; i++)
				{
					// Sheet relationships are opened by position, i + 1, so the first sheet reads
					// sheet1.xml.rels.
					RelationshipsParser localRels = session.OpenRelations(System.Convert.ToString(i + 1));
					localRels.HHS();
					CellList<string> localList1 = localRels.GetAllTargets();
					CellList<string> localList2 = new CellList<string>();
					for (int j = 0; j < localList1.GB(); j++)
					{
						string str1 = localList1.Gr(j);
						string str2 = localRels.GetTargetPath(str1);
						// Only table targets are kept, with every "../" removed:
						// "xl/../tables/table1.xml" becomes "xl/tables/table1.xml" and
						// "../tables/table2.xml" becomes "tables/table2.xml".
						if ((str2.StartsWith("xl/../tables/")) || (str2.StartsWith("../tables/")))
						{
							localList2.Add(str2.Replace("../", ""));
						}
					}

					tables[i] = session.OpenTables(workbook.GetSheets().Gr(i).Name, localList2);
					tables[i].ProcessParts();
				}
			}
			if (relations == null)
			{
				relations = session.OpenStyles();
				relations.HHS();
			}
			if (sharedStrings == null)
			{
				sharedStrings = session.OpenSharedStrings();
				// preserveSpace must be set before HHS() parses the shared strings, so the
				// constructors assign it before calling Initialize.
				if (preserveSpace)
				{
					sharedStrings.SetPreserveSpace(true);
				}
				sharedStrings.HHS();
			}
			if (styles == null)
			{
				styles = session.OpenMetadata();
				styles.HHS();
			}

			if (workbook != null)
			{
				date1904 = workbook.HasDate1904();
			}

			this.formatCache = new KeyValueMap<string, int>();
		}

		/// <summary>
		/// Loads only the workbook and, when paramBoolean is true, rebuilds the tables array the
		/// same way Initialize does.
		/// </summary>
		private void LoadTables(bool paramBoolean)
		{
			if ((workbook == null))
			{
				workbook = session.OpenWorkbook();
				workbook.HHS();
			}

			if (paramBoolean)
			{
				tables = new TableParser[workbook.GetSheets().GB()];
				for (int i = 0; i < tables.Length; i++)
				{
					WorkbookParser.SheetInfo localInfo = workbook.GetSheets().Gr(i);
					RelationshipsParser localRels = session.OpenRelations(System.Convert.ToString(i + 1));
					localRels.HHS();
					CellList<string> localList1 = localRels.GetAllTargets();
					CellList<string> localList2 = new CellList<string>();
					for (int j = 0; j < localList1.GB(); j++)
					{
						string str1 = localList1.Gr(j);
						string str2 = localRels.GetTargetPath(str1);
						if ((str2.StartsWith("xl/../tables/")) || (str2.StartsWith("../tables/")))
						{
							localList2.Add(str2.Replace("../", ""));
						}
					}

					tables[i] = session.OpenTables(localInfo.Name, localList2);
					tables[i].ProcessParts();
				}
			}
		}

		/// <summary>
		/// Sends the four range values to rowSink.Xi and sets lastRow to Step, from which
		/// AdvanceRows measures gaps. Example: Step 1 and a first row of 1 give i = 0, so no
		/// placeholder rows are emitted.
		/// </summary>
		private void ApplyFormatRange(FormatRange paramRange)
		{
			if (paramRange != null)
			{
				rowSink.Xi(paramRange.Start, paramRange.End, paramRange.Step, paramRange.Offset);
				lastRow = paramRange.Step;
			}
		}
		/// <summary>
		/// Dense rows write straight into the fixed slot; sparse rows grow as needed. Example:
		/// rowValues [7] and paramInt 3 give count 2, so two nulls are added and the list becomes
		/// [7, null, null, value].
		/// </summary>
		private void SetValue(int paramInt, object paramObject)
		{
			if (fixedWidth)
			{
				currentRow[paramInt] = paramObject;
			}
			else
			{
				int i = paramInt;
				if (i == rowValues.GB())
				{
					rowValues.Add(paramObject);
				}
				else if (i < rowValues.GB())
				{
					rowValues.O(i, paramObject);
				}
				else
				{
					int count = i - rowValues.GB();
					for (int j = 0; j < count; j++)
					{
						rowValues.Add(null);
					}

					rowValues.Add(paramObject);
				}
			}
		}

		/// <summary>
		/// Decides once per phase cycle: Dense with fixedWidth when RangeHelpers.F(formatRange) is
		/// true, Sparse otherwise, and the choice is passed to rowSink.HHk.
		/// </summary>
		private void DeterminePhase()
		{
			if ((phase == SheetReader2.ReadPhase.Undetermined))
			{
				if ((RangeHelpers.F(formatRange)))
				{
					phase = SheetReader2.ReadPhase.Dense;
					fixedWidth = true;
				}
				else
				{
					phase = SheetReader2.ReadPhase.Sparse;
					fixedWidth = false;
				}
				rowSink.HHk(fixedWidth);
			}
		}
		private static class SerialDates
		{
			/// <summary>
			/// Values above 2.95846599E+006 return DateTime.MaxValue. Otherwise 1462 is added when
			/// paramBoolean is set, and 1 more when the result is still below 60, before
			/// FromSerialDate. Example: 30 without the flag becomes 31, while 100 stays 100.
			/// </summary>
			public static DateTime ToDateTime(double paramDouble, bool paramBoolean)
			{
				if (paramDouble > 2.95846599E+006d)
				{
					return DateTime.MaxValue;
				}
				else
				{


					if (paramBoolean)
					{
						paramDouble += 1462.0D;
					}
					if (paramDouble < 60.0D)
					{
						paramDouble += 1.0D;
					}

					return SheetReader2.SerialDates.FromSerialDate(paramDouble);
				}
			}
			/// <summary>
			/// Same adjustments as ToDateTime, returning TimeSpan.MaxValue in the out-of-range case
			/// and converting through FromSerialSpan.
			/// </summary>
			public static TimeSpan ToTimeSpan(double paramDouble, bool paramBoolean)
			{
				if (paramDouble > 2.95846599E+006d)
				{
					return TimeSpan.MaxValue;
				}
				else
				{


					if (paramBoolean)
					{
						paramDouble += 1462.0D;
					}
					if (paramDouble < 60.0D)
					{
						paramDouble += 1.0D;
					}

					return SheetReader2.SerialDates.FromSerialSpan(paramDouble);
				}
			}

			/// <summary>
			/// Scales the serial by i and rounds half away from zero, then adds n / j and
			/// multiplies by j to get the tick count. Example: 1.5 gives 129600000. Adding
			/// 59926435200000 gives 59926564800000, and times 10000 that is 599265648000000000
			/// ticks.
			/// </summary>
			public static DateTime FromSerialDate(double paramDouble)
			{
				int i = 86400000;
				long j = 10000L;
				long k = 864000000000L;
				int m = 693593;
				long n = m * k;

				long l = (long)(paramDouble * i + (paramDouble >= 0.0D ? 0.5D : -0.5D));
				// For negative values the fraction is mirrored while whole days stay. Example:
				// -1.25 gives -108000000, with remainder -21600000; subtracting it doubled leaves
				// -64800000, the same as -0.75.
				if (l < 0L)
				{
					l -= l % i * 2L;
				}
				l += n / j;
				l *= j;

				return new DateTime(l);
			}

			/// <summary>
			/// Same arithmetic as FromSerialDate, producing a TimeSpan from the same tick count,
			/// day offset n included.
			/// </summary>
			public static TimeSpan FromSerialSpan(double paramDouble)
			{
				int i = 86400000;
				long j = 10000L;
				long k = 864000000000L;
				int m = 693593;
				long n = m * k;

				long l = (long)(paramDouble * i + (paramDouble >= 0.0D ? 0.5D : -0.5D));
				if (l < 0L)
				{
					l -= l % i * 2L;
				}
				l += n / j;
				l *= j;

				return new TimeSpan(l);
			}
		}
	}
    /// <summary>
    /// Splits a number format code into FormatToken values, one per NextToken call: Kind 1 for
    /// bracketed text, 2 for literal text, 3 for everything else, and the shared Empty token (Kind
    /// 4) at the end of input.
    /// </summary>
    internal sealed class FormatCodeTokenizer
	{
		public static string[] AmPmMarkers;
		public static string[] ExponentMarkers;
		private string text;

		private int position;

		private FormatToken current;

		/// <summary>
		/// Markers are tried in array order, so "E+" and "E-" are matched before the bare "E".
		/// </summary>
		static FormatCodeTokenizer()
		{
			string[] arrayOfString1 = new string[4];
			arrayOfString1[0] = "AM/PM";
			arrayOfString1[1] = "am/pm";
			arrayOfString1[2] = "A/P";
			arrayOfString1[3] = "a/p";
			AmPmMarkers = arrayOfString1;

			string[] arrayOfString2 = new string[6];
			arrayOfString2[0] = "E+";
			arrayOfString2[1] = "E-";
			arrayOfString2[2] = "e+";
			arrayOfString2[3] = "e-";
			arrayOfString2[4] = "E";
			arrayOfString2[5] = "e";
			ExponentMarkers = arrayOfString2;
		}

		public FormatCodeTokenizer(string paramString)
		{
			text = paramString;
			position = 0;
			current = FormatToken.Empty;
		}

		/// <summary>
		/// Reads one token from position. A backslash escapes the next character, quotes and
		/// brackets read up to their closing mark, and "_" consumes the next character and yields a
		/// space. "*" pairs with the next character, a digit run forms one token, and anything else
		/// is a special marker or a single character. Example: 0.00"kg" gives "0", ".", "00" and
		/// "kg".
		/// </summary>
		public FormatToken NextToken()
		{
			if( AtEnd() )
			{
				current = FormatToken.Empty;
				return FormatToken.Empty;
			}
			char c = Peek();
			current = FormatToken.Empty;
			if( c == '\\' )
			{
				Read();
				// A trailing backslash yields Empty with the input consumed.
				if( !AtEnd() )
				{
					current = new FormatToken(2, Convert.ToString(Read()));
				}
			}
			else
			if( c == '"' )
			{
				Read();
				current = ReadQuoted();
			}
			else
			if( c == '[' )
			{
				Read();
				current = ReadBracketed();
			}
			else
			if( c == '_' )
			{
				Read();
				if( !AtEnd() )
				{
					Read();
					current = new FormatToken(2, " ");
				}
			}
			else
			if( c == '*' )
			{
				Read();
				if( !AtEnd() )
				{
					// Built from c, which still holds the "*" seen by Peek, so "*-" gives the text
					// "*-".
					current = new FormatToken(3, Convert.ToString(c) + Read());
				}
			}
			else
			if( Char.IsDigit(c) )
			{
				current = ReadNumber();
			}
			else
			{
				// A matched marker is consumed by its full length; otherwise one character becomes
				// its own kind 3 token.
				current = MatchSpecialMarker();
				if( current.Kind == 3 )
				{
					position += current.Text.Length;
				}
				else
				{
					Read();
					current = new FormatToken(3, Convert.ToString(c));
				}
			}
			return current;
		}

		/// <summary>
		/// Checks with PathUtil.K(text, position) whether the text there starts with an AM/PM
		/// marker, then an exponent marker; position is not moved.
		/// </summary>
		public FormatToken MatchSpecialMarker()
		{
			for( int k = 0; k < AmPmMarkers.Length; k++ )
			{
				string s = AmPmMarkers[k];
				if( position < text.Length && PathUtil.K(text, position).StartsWith(s) )
				{
					return new FormatToken(3, s);
				}
			}

			for( int l = 0; l < ExponentMarkers.Length; l++ )
			{
				string s = ExponentMarkers[l];
				if( position < text.Length && PathUtil.K(text, position).StartsWith(s) )
				{
					return new FormatToken(3, s);
				}
			}

			return FormatToken.Empty;
		}

		/// <summary>
		/// Collects characters up to the closing quote, which is consumed; an unclosed quote takes
		/// the rest of the input, and empty quotes give Empty.
		/// </summary>
		public FormatToken ReadQuoted()
		{
			XmlBuilder stringbuilder = new XmlBuilder();
			do
			{
				if( AtEnd() )
				{
					break;
				}
				char c = Read();
				if( c == '"' )
				{
					break;
				}
				stringbuilder.Bn(c);
			} while( true );
			return stringbuilder.L() <= 0 ? FormatToken.Empty : new FormatToken(2, stringbuilder.ToString());
		}

		/// <summary>
		/// Works like ReadQuoted but stops at "]" and produces a Kind 1 token, e.g. "[Red]" gives
		/// "Red".
		/// </summary>
		public FormatToken ReadBracketed()
		{
			XmlBuilder stringbuilder = new XmlBuilder();
			do
			{
				if( AtEnd() )
				{
					break;
				}
				char c = Read();
				if( c == ']' )
				{
					break;
				}
				stringbuilder.Bn(c);
			} while( true );
			return stringbuilder.L() <= 0 ? FormatToken.Empty : new FormatToken(1, stringbuilder.ToString());
		}

		/// <summary>
		/// Collects consecutive digits and steps back over the first non-digit, so the next call
		/// reads it.
		/// </summary>
		public FormatToken ReadNumber()
		{
			XmlBuilder stringbuilder = new XmlBuilder();
			do
			{
				if( AtEnd() )
				{
					break;
				}
				char c = Read();
				if( Char.IsDigit(c) )
				{
					stringbuilder.Bn(c);
					continue;
				}
				StepBack();
				break;
			} while( true );
			return stringbuilder.L() <= 0 ? FormatToken.Empty : new FormatToken(3, stringbuilder.ToString());
		}

		/// <summary>
		/// Throws at the end of input; Peek has no such check, so NextToken tests AtEnd first.
		/// </summary>
		private char Read()
		{
			if( AtEnd() )
			{
				throw new Exception("End of input text was reached.");
			}
			else
			{
				return text[position++];
			}
		}

		private char Peek()
		{
			return text[position];
		}

		public bool AtEnd()
		{
			return position >= text.Length;
		}

		/// <summary>
		/// Only meaningful right after a Read, as in ReadNumber.
		/// </summary>
		public void StepBack()
		{
			position--;
		}
	}

	/// <summary>
	/// A class that defines the instance of the token.
	/// </summary>
	internal sealed class FormatToken
	{
		
		public int Kind;
		
		public string Text = "";
		
		public FormatToken(int paramInt, string paramString)
		{
			Kind = paramInt;
			Text = paramString;
		}
		
		/// <summary>
		/// Shared instance with Kind 4 and empty text, returned wherever no token was read.
		/// </summary>
		public static FormatToken Empty = new FormatToken(4, "");
	}

	/// <summary>
	/// Holds the parsed workbook, relationships, shared strings, styles and tables.
	/// </summary>
	internal class ReaderState
	{
		/// <summary>
		/// Field names cross over: Styles holds the RelationshipsParser and Metadata the
		/// StylesParser, matching how CaptureState fills them and Initialize reads them.
		/// </summary>
		internal SharedStringsParser SharedStrings;
		internal WorkbookParser Workbook;
		internal StylesParser Metadata;
		internal RelationshipsParser Styles;
		internal TableParser[] Tables;
	}
}
