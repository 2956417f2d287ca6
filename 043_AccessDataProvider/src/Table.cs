/*
 * Loads a table definition from database pages, then reads, inserts, rewrites and deletes rows on
 * the table's data pages. The constructor joins continuation pages, reads counters, accessors,
 * columns, indexes and per-column usage maps, and fixes column order; every later call works from
 * those lists. Data pages are slotted: each slot packs a 13-bit row start with deleted and
 * overflow flags, and rows are placed from the page end downward. Reads go through a WriteContext
 * that caches the located page, row header, variable offsets and decoded values; every WritePage
 * bumps modCount so stale contexts reset themselves. Static WriteTablePage and WriteUsageMaps
 * build the pages for a new table from an IPageBuilder.
 */
namespace AccessDataProvider
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;

    internal partial class Table : TableBase<IDataRecord>, IResultRow, IEnumerable<IDataRecord>, IEnumerable
    {
      /// <summary>
      /// IsSystemTable compares tableType only with UserKind, so any other type byte counts as
      /// system; WriteTableDefinitionHeader always writes UserKind.
      /// </summary>
      public static byte SystemKind = (byte)'S';
      public static byte UserKind = (byte)'N';
      /// <summary>
      /// Slot value layout: the low 13 bits (mask 8191) give the row start, bit 15 (32768) marks
      /// deleted and bit 14 (16384) marks overflow. Example: slot 0x4F00 has OverflowFlag set and a
      /// start of 0x0F00 = 3840.
      /// </summary>
      private static ushort OffsetMask = (ushort)8191;
      private static ushort DeletedFlag = (ushort)32768;
      private static ushort OverflowFlag = (ushort)16384;
      /// <summary>
      /// ReadVarOffsets adds this amount once per jump to each variable offset after the jump, so
      /// stored offsets only need to span one block.
      /// </summary>
      private static uint OffsetBlockSize = 256U;
      /// <summary>
      /// Both comparers compare with &lt; and &gt; rather than subtraction, so no int values can
      /// overflow the result.
      /// </summary>
      private static IComparer<Column> VariableIndexComparer = new Table.IdComparer();
      private static IComparer<Column> DisplayOrderComparer = new Table.OrderComparer();
      private readonly IDatabase database;
      private readonly ResultList<Column> columns;
      private readonly CodeMap<string, Column> columnsByName;
      private readonly ResultList<Column> variableColumns;
      private readonly ResultList<Column> autoNumberColumns;
      private readonly ResultList<Index> indexes;
      private readonly ResultList<Accessor> accessors;
      /// <summary>
      /// Filled in ReadIndexes from every accessor's fields; UpdateRow and UpdateRowCore read these
      /// columns' old values so accessors can be given them.
      /// </summary>
      private readonly ICollection<Column> indexColumns;
      /// <summary>
      /// Bit value 8 of these flags is what IsTemporary tests.
      /// </summary>
      private readonly int flags;
      private readonly byte tableType;
      private readonly int indexCount;
      private readonly int logicalIndexCount;
      private readonly int tableDefinitionPage;
      private readonly short maxColumnCount;
      private readonly short maxVarColumnCount;
      private readonly string tableName;
      private readonly PageList ownedPages;
      private readonly PageList freeSpacePages;
      private readonly PageAllocator addRowAllocator;
      private readonly PageAllocator headerAllocator;
      private readonly PageFactory pageFactory;
      private readonly ChangeLog changeLog;
      private readonly PageAllocator readAllocator;
      /// <summary>
      /// rowCount, lastRowId and idCounter are read in the constructor and written back by every
      /// UpdateTableDefinition call.
      /// </summary>
      private int rowCount;
      private int lastRowId;
      private int idCounter;
      /// <summary>
      /// Bumped by every WritePage; a WriteContext whose snapshot no longer matches drops its
      /// cached state in EnsureCurrent.
      /// </summary>
      private int modCount;
      private ErrorHandler errorHandler;
      /// <summary>
      /// Both cachedPosition and tableHeader are filled on first use and kept for the table's
      /// lifetime.
      /// </summary>
      private IParameterList cachedPosition;
      private TableHeader tableHeader;
      /// <summary>
      /// Null means GetConstraintsEnabled falls back to the database's DDt().
      /// </summary>
      private Nullable<bool> constraintsEnabled;
      private RowStore rowStore;
      private bool frozen;

      protected internal Table(IDatabase database, BufferView buffer, int pageNumber, string name, int flags)
      {
        columns = new ResultList<Column>();
        columnsByName = new CodeMap<string, Column>();
        variableColumns = new ResultList<Column>();
        autoNumberColumns = new ResultList<Column>();
        indexes = new ResultList<Index>();
        accessors = new ResultList<Accessor>();
        indexColumns = new KindSet<Column>();
        addRowAllocator = PageAllocator.N(PageFactory.PageFactoryMode.Soft);
        headerAllocator = PageAllocator.N(PageFactory.PageFactoryMode.Soft);
        pageFactory = PageFactory.CO(PageFactory.PageFactoryMode.Soft, true);
        readAllocator = PageAllocator.N(PageFactory.PageFactoryMode.Soft);
        this.database = database;
        tableDefinitionPage = pageNumber;
        tableName = name;
        this.flags = flags;
        // A definition spread over several pages comes back from LoadDefinition as one combined
        // buffer, so all layout offsets below index into a single view.
        buffer = this.LoadDefinition(buffer);
        rowCount = buffer.DtC(this.GetLayout().e);
        lastRowId = buffer.DtC(this.GetLayout().x);
        // A negative flo position means the layout has no id counter field; idCounter then stays 0
        // and UpdateTableDefinition skips writing it.
        if (this.GetLayout().flo >= 0)
        {
          idCounter = buffer.DtC(this.GetLayout().flo);
        }
        tableType = buffer.DtG(this.GetLayout().R);
        maxColumnCount = buffer.DtK(this.GetLayout().l);
        maxVarColumnCount = buffer.DtK(this.GetLayout().N);
        short columnCount = buffer.DtK(this.GetLayout().a);
        logicalIndexCount = buffer.DtC(this.GetLayout().flp);
        indexCount = buffer.DtC(this.GetLayout().q);
        buffer.p(this.GetLayout().flq);
        ownedPages = PageList.V((IDatabase)(object)GetDatabase(), buffer);
        buffer.p(this.GetLayout().H);
        freeSpacePages = PageList.V((IDatabase)(object)GetDatabase(), buffer);
        // Accessors are read before ReadColumns, which places the column block indexCount * iV
        // bytes past layout.w, and before ReadIndexes, which fills them in.
        for (int i = 0; i < indexCount; i++)
        {
          accessors.Add(Accessor.A(this, buffer, i, this.GetLayout()));
        }
        ReadColumns(buffer, columnCount);
        ReadIndexes(buffer);
        // Trailing entries carry per-column usage maps: a column number, then an owned and a
        // free-space PageList. The loop ends on -1 or once F() is below 2.
        while (buffer.F() >= 2)
        {
          short columnNumber = buffer.DfJ();
          if (columnNumber == -1)
          {
            break;
          }
          int position = buffer.q();
          PageList ownedUsage = null;
          PageList freeUsage = null;
          try
          {
            ownedUsage = PageList.V((IDatabase)(object)GetDatabase(), buffer);
            freeUsage = PageList.V((IDatabase)(object)GetDatabase(), buffer);
          }
          catch (CodeException error)
          {
            // A malformed entry does not stop loading: both maps become null, p(position + 8) is
            // called, a level-3 message is logged and the column below still receives fv(null,
            // null).
            ownedUsage = null;
            freeUsage = null;
            buffer.p(position + 8);
            LogMessage(3, WithContext("Invalid column " + columnNumber + " usage map definition: " + error));
          }
          // Linear match on A(); an entry whose number matches no column is ignored.
          IEnumeratorOf<Column> columnEnum = columns.p();
          try
          {
            while (columnEnum.MoveNext())
            {
              Column column = columnEnum.Current;
              if (column.A() == columnNumber)
              {
                column.fv(ownedUsage, freeUsage);
                break;
              }
            }
          }
          finally
          {
            if (columnEnum != null)
            {
              ((IDisposable)columnEnum).Dispose();
            }
          }
        }
        // Unless DDX() is IndexMode.Data, columns are re-sorted with DisplayOrderComparer by m(),
        // so list order can then differ from the numbering V() gave in ReadColumns.
        if (GetDatabase().DDX() != IndexMode.Data)
        {
          Column[] sorted = columns.q();
          Array.Sort<Column>(sorted, DisplayOrderComparer);
          columns.Clear();
          columns.R(sorted);
        }
        IEnumeratorOf<Column> initEnum = columns.p();
        try
        {
          while (initEnum.MoveNext())
          {
            Column column = initEnum.Current;
            // DBa runs on every column only after the final column order is set.
            column.DBa();
          }
        }
        finally
        {
          if (initEnum != null)
          {
            ((IDisposable)initEnum).Dispose();
          }
        }
        // The change log is created only once columns and indexes are loaded.
        changeLog = new ChangeLog(this);
        // Only user tables call UP(null) on their columns; system tables skip this loop.
        if (!IsSystemTable())
        {
          initEnum = columns.p();
          try
          {
            while (initEnum.MoveNext())
            {
              Column column = initEnum.Current;
              column.UP(null);
            }
          }
          finally
          {
            if (initEnum != null)
            {
              ((IDisposable)initEnum).Dispose();
            }
          }
        }
      }

      /// <summary>
      /// Decodes every column, or only those whose En() is in columnNames (null means all), into a
      /// batch keyed by the context's original row id; each decoded value is also cached in the
      /// context.
      /// </summary>
      private static RowBatch ReadRowValues(TableLayout layout, Table.WriteContext context, BufferView buffer,
        ICollection<Column> columnList,
        ICollection<string> columnNames)
      {
        RowBatch batch = new RowBatch(context.GetOriginalRowId(), columnList.Count);
        foreach (Column column in columnList)
        {
          if (columnNames == null || columnNames.Contains(column.En()))
          {
            column.fy((IDictionary<string, object>)batch, ReadColumnValue(layout, buffer, column, context, (CodeMap<Column, byte[]>)null));
          }
        }
        return batch;
      }

      /// <summary>
      /// Decodes one column from a row buffer, preferring values the context already holds. Null
      /// bits come from the cached row header; fixed columns sit at column.F() past the fixed data
      /// start, variable ones are located through the offset trailer. Raw variable bytes go into
      /// rawData when given, so FillRowBuffer can reuse them unchanged. Any exception is passed to
      /// the context's error handler, whose return value becomes the result.
      /// </summary>
      private static object ReadColumnValue(TableLayout layout, BufferView buffer,
        Column column, Table.WriteContext context, CodeMap<Column, byte[]> rawData)
      {
        byte[] data = null;
        try
        {
          RowHeader header = context.GetRowHeader(buffer);
          bool isNull = header.d(column);
          // For DBG() columns the value is taken only from the null bit via W(isNull);
          // FillRowBuffer stores such columns as a header bit and writes no bytes for them.
          if (column.DBG())
          {
            return context.SetValue(column.EU(), column.W(isNull));
          }
          if (isNull)
          {
            return null;
          }
          // A value decoded earlier for the same row is returned without reading the buffer again.
          object cached = context.GetValue(column.EU());
          if (cached != null)
          {
            return cached;
          }
          buffer.j();
          int rowStart = buffer.q();
          int start = 0;
          int length = 0;
          if (!column.Ev())
          {
            // layout.be moves past the leading column count that FillRowBuffer writes before the
            // fixed data, whose column positions are measured from just after it.
            int dataStart = rowStart + layout.be;
            start = dataStart + column.F();
            length = column.Ew().e(column.Zt());
          }
          else
          {
            int varStart;
            int varEnd;
            // With layout.ia equal to 2 the entries are read straight from the trailer end: past
            // the header and 4 more, one step of 2 per column index. varEnd is the entry 2
            // earlier, which mirrors the reversed order FillRowBuffer emits its offsets after
            // varDataEnd.
            if (layout.ia == 2)
            {
              int offsetPosition = buffer.V() - header.L() - 4 - column.j() * 2;
              varStart = buffer.DtK(offsetPosition);
              varEnd = buffer.DtK(offsetPosition - 2);
            }
            else
            {
              // Other layouts use block-relative offsets that must be expanded by ReadVarOffsets.
              short[] offsets = ReadVarOffsets(context, buffer, rowStart, header);
              varStart = offsets[column.j()];
              varEnd = offsets[column.j() + 1];
            }
            start = rowStart + varStart;
            length = varEnd - varStart;
          }
          buffer.p(start);
          data = PageIO.o(buffer, length);
          if (rawData != null && column.Ev())
          {
            rawData.Add((object)column, (object)data);
          }
          return context.SetValue(column.EU(), column.Zy(data));
        }
        catch (Exception error)
        {
          // Whatever bytes were read are stored via Column.Vh so later calls for this column see
          // the same fallback value instead of decoding again.
          context.SetValue(column.EU(), Column.Vh(data));
          return context.ReportError(column, data, error);
        }
      }

      /// <summary>
      /// Builds the absolute variable offsets of a row once per context and caches them. Offsets
      /// are stored from the row end backwards, and jump entries before them list the offset
      /// indexes where a further 256 must be added. Example: a 600-byte row gives jumpCount = 599 /
      /// 256 = 2, reduced to 1 if the space before the offset table holds fewer than 2 whole
      /// blocks. An offset at index i then gets 256 added for each jump entry whose value is at
      /// most i.
      /// </summary>
      private static short[] ReadVarOffsets(Table.WriteContext context, BufferView buffer, int rowStart, RowHeader header)
      {
        short[] offsets = context.GetOffsets();
        if (offsets != null)
        {
          return offsets;
        }
        int headerLength = header.L();
        int rowEnd = rowStart + buffer.F() - 1;
        int varCount = PageIO.d(buffer, rowEnd - headerLength);
        offsets = new short[varCount + 1];
        int rowLength = rowEnd - rowStart + 1;
        int jumpCount = (rowLength - 1) / (int)OffsetBlockSize;
        int offsetPosition = rowEnd - headerLength - jumpCount - 1;
        // The estimate above assumes every block needs a jump; if the bytes before the offset
        // table span fewer blocks, one jump is dropped.
        if ((offsetPosition - rowStart - varCount) / (long)OffsetBlockSize < jumpCount)
        {
          jumpCount--;
        }
        int jumps = 0;
        for (int i = 0; i < varCount + 1; i++)
        {
          while (jumps < jumpCount && i == PageIO.d(buffer, rowEnd - headerLength - jumps - 1))
          {
            jumps++;
          }
          offsets[i] = (short)(PageIO.d(buffer, offsetPosition - i) + jumps * (long)OffsetBlockSize);
        }
        context.SetOffsets(offsets);
        return offsets;
      }

      /// <summary>
      /// Points the context at rowId and records the row's state from its slot flags. A context
      /// already positioned on the same row returns at once and keeps its state, and an unknown row
      /// sets AtHeader and returns null. Deleted is tested before overflow, so a slot carrying both
      /// flags, as UpdateRow leaves it, reads as Deleted.
      /// </summary>
      public static BufferView LocateRow(Table.WriteContext context, RowId rowId)
      {
        BufferView buffer = context.SeekRow(rowId);
        if (context.IsWriteStarted())
        {
          return buffer;
        }
        if (!context.HasRow())
        {
          context.SetWriteLevel(Table.WriteLevel.AtHeader);
          return null;
        }
        short slot = buffer.DtK(SlotPosition(rowId.p(), ((Table)(object)context.GetTable()).GetLayout()));
        Table.RowState state = Table.RowState.Normal;
        if (HasDeletedBit(slot))
        {
          state = Table.RowState.Deleted;
        }
        else if (HasOverflowBit(slot))
        {
          state = Table.RowState.Overflow;
        }
        context.SetState(state);
        context.SetWriteLevel(Table.WriteLevel.AtHeader);
        return buffer;
      }

      /// <summary>
      /// Returns the buffer of a row's actual data, following overflow pointers to the page that
      /// holds the bytes. A context at AtFinal for the same row reuses the resolved row id and
      /// buffer instead of chasing the chain again. Missing or deleted rows give null.
      /// </summary>
      public static BufferView LoadRowBuffer(Table.WriteContext context, RowId rowId)
      {
        LocateRow(context, rowId);
        if (!context.HasRow() || context.IsDeletedRow())
        {
          context.SetWriteLevel(Table.WriteLevel.AtFinal);
          return null;
        }
        BufferView buffer = context.GetBuffer();
        int rowNumber = context.GetRowId().p();
        TableLayout layout = ((Table)(object)context.GetTable()).GetLayout();
        if (context.IsInsertMode())
        {
          return Page.Y(buffer, (int)ReadSlotValue(buffer, rowNumber, layout), (int)ReadSlotEnd(buffer, rowNumber, layout));
        }
        while (true)
        {
          short rowStart = buffer.DtK(SlotPosition(rowNumber, layout));
          short rowEnd = ReadSlotEnd(buffer, rowNumber, layout);
          bool overflow = HasOverflowBit(rowStart);
          rowStart = (short)(rowStart & OffsetMask);
          if (!overflow)
          {
            context.SetWriteLevel(Table.WriteLevel.AtFinal);
            return Page.Y(buffer, (int)rowStart, (int)rowEnd);
          }
          // An overflow row must hold at least 4 bytes: the target row number at rowStart and the
          // target page from rowStart + 1, which is what UpdateRowCore writes.
          if (rowEnd - rowStart < 4)
          {
            throw new IOException(((Table)(object)context.GetTable()).WithContext("invalid overflow row info"));
          }
          int overflowRow = PageIO.d(buffer, rowStart);
          int overflowPage = PageIO.R(buffer, rowStart + 1);
          // SeekOverflow moves rowId to the target while originalRowId keeps the header row, and
          // the loop repeats in case the target is itself flagged overflow.
          buffer = context.SeekOverflow(new RowId(overflowPage, overflowRow));
          rowNumber = overflowRow;
        }
      }

      /// <summary>
      /// Writes the definition page (or pages) for a new table, after WriteUsageMaps has given
      /// every index and column map a page and entry number. totalSize adds the layout's fixed
      /// parts, per-column and per-index entries, 10 bytes per usage-map definition and each name's
      /// 2-byte length plus 2 bytes per character. A definition larger than layout.V is cut into
      /// pages linked through layout.g.
      /// </summary>
      protected internal static void WriteTablePage(IPageBuilder builder)
      {
        WriteUsageMaps(builder);
        TableLayout layout = builder.u();
        int indexSize = builder.h() * (layout.iV + layout.flr) + builder.z() * layout.Z;
        int usageSize = builder.WW().ln() * 10;
        int totalSize = layout.im + layout.iO * builder.e().ln() + indexSize + usageSize + layout.ij;
        IEnumeratorOf<IndexColumnDefinition> definitionEnum = builder.e().p();
        try
        {
          while (definitionEnum.MoveNext())
          {
            IndexColumnDefinition definition = definitionEnum.Current;
            int nameSize = definition.d().Length * 2;
            totalSize += nameSize + 2;
          }
        }
        finally
        {
          if (definitionEnum != null)
          {
            ((IDisposable)definitionEnum).Dispose();
          }
        }
        IEnumeratorOf<IndexName> indexNameEnum = builder.S().p();
        try
        {
          while (indexNameEnum.MoveNext())
          {
            IndexName indexName = indexNameEnum.Current;
            int nameSize = indexName.A().Length * 2;
            totalSize += nameSize + 2;
          }
        }
        finally
        {
          if (indexNameEnum != null)
          {
            ((IDisposable)indexNameEnum).Dispose();
          }
        }
        Page page = builder.j();
        // The buffer is never shorter than one page, even when totalSize is smaller.
        BufferView buffer = Page.A(Math.Max(totalSize, layout.V));
        WriteTableDefinitionHeader(builder, buffer, totalSize);
        if (builder.k())
        {
          Accessor.b(builder, buffer);
        }
        Column.b(builder, buffer);
        if (builder.k())
        {
          Accessor.q(builder, buffer);
          Index.N(builder, buffer);
        }
        // Each usage-map reference is a row number followed by a page; owned and free-space
        // references both use usage.W(), which is why WriteUsageMaps keeps both entries on one
        // page.
        definitionEnum = builder.WW().p();
        try
        {
          while (definitionEnum.MoveNext())
          {
            IndexColumnDefinition definition = definitionEnum.Current;
            buffer.DtO(definition.T());
            IPageBuilder.JG usage = builder.N(definition);
            buffer.DtB(usage.V());
            PageIO.c(buffer, usage.W());
            buffer.DtB(usage.k());
            PageIO.c(buffer, usage.W());
          }
        }
        finally
        {
          if (definitionEnum != null)
          {
            ((IDisposable)definitionEnum).Dispose();
          }
        }
        // Two 255 bytes, which read as a short give the -1 that ends the usage-map loop in the
        // constructor.
        buffer.DtB((byte)255);
        buffer.DtB((byte)255);
        if (totalSize <= layout.V)
        {
          // The value at layout.ba is the written length less 8.
          buffer.CU(layout.ba, (short)(buffer.F() - 8));
          page.e(buffer, builder.V());
        }
        else
        {
          // Split case: the first part goes to builder.V(), each later part gets WritePageHeader
          // and a page from page.Y(), and every part but the last stores the next page number at
          // layout.g, which LoadDefinition follows until it finds 0.
          BufferView partBuffer = page.R();
          buffer.Y();
          int nextPage = -1;
          while (buffer.A())
          {
            partBuffer.p();
            if (nextPage == -1)
            {
              nextPage = builder.V();
            }
            else
            {
              WritePageHeader(partBuffer);
            }
            int currentPage = nextPage;
            int chunkSize = Math.Min(partBuffer.F(), buffer.F());
            partBuffer.HP(buffer.T(), buffer.q(), chunkSize);
            PageIO.I(buffer, chunkSize);
            if (buffer.A())
            {
              nextPage = page.Y();
              partBuffer.Cw(layout.g, nextPage);
            }
            partBuffer.CU(layout.ba, (short)(partBuffer.F() - 8));
            page.e(partBuffer, currentPage);
          }
        }
      }

      /// <summary>
      /// Writes the definition header fields in order: totalSize, fixed values, UserKind, the
      /// column counts, the builder's z() and h() values, then references to entries 0 and 1 of the
      /// first usage-map page, in the same row-then-page form as the column usage references.
      /// </summary>
      private static void WriteTableDefinitionHeader(IPageBuilder builder, BufferView buffer, int totalSize)
      {
        ResultList<IndexColumnDefinition> definitions = builder.e();
        WritePageHeader(buffer);
        buffer.Dtf(totalSize);
        buffer.Dtf(1625);
        buffer.Dtf(0);
        buffer.Dtf(0);
        buffer.DtB((byte)1);
        for (int i = 0; i < 15; i++)
        {
          buffer.DtB((byte)0);
        }
        buffer.DtB(UserKind);
        buffer.DtO((short)definitions.ln());
        buffer.DtO(Column.Va(definitions));
        buffer.DtO((short)definitions.ln());
        buffer.Dtf(builder.z());
        buffer.Dtf(builder.h());
        buffer.DtB((byte)0);
        PageIO.c(buffer, builder.F());
        buffer.DtB((byte)1);
        PageIO.c(buffer, builder.F());
      }

      /// <summary>
      /// Header for every continuation page of a split definition; LoadDefinition drops the first 8
      /// bytes of each continuation page when joining them.
      /// </summary>
      private static void WritePageHeader(BufferView buffer)
      {
        buffer.DtB((byte)2);
        buffer.DtB((byte)1);
        buffer.DtB((byte)0);
        buffer.DtB((byte)0);
        buffer.Dtf(0);
      }

      /// <summary>
      /// Writes the length of the encoded text as a short before the encoded bytes.
      /// </summary>
      internal static void WriteString(BufferView buffer, string text, SortOrder sortOrder)
      {
        BufferView encoded = Column.V(text, sortOrder);
        buffer.DtO((short)encoded.F());
        buffer.DtB(encoded);
      }

      /// <summary>
      /// Lays out usage-map entries on fresh pages for a new table: entry 0, entry 1, one per index
      /// name, then two per column definition (owned then free-space). Entries are placed from the
      /// page end downward, mapSize bytes apart, and a page is flushed once its free space falls to
      /// one entry step or the last entry is placed. Example: with 3 indexes and 2 definitions,
      /// indexStart is 5 and totalEntries is 9.
      /// </summary>
      private static void WriteUsageMaps(IPageBuilder builder)
      {
        ResultList<IndexColumnDefinition> definitions = builder.WW();
        int indexStart = 2 + builder.h();
        int totalEntries = indexStart + definitions.ln() * 2;
        TableLayout layout = builder.u();
        int mapSize = layout.bR + layout.ik;
        int entrySize = SlotStep(mapSize, layout);
        Page page = builder.j();
        int pageNumber = -1;
        BufferView buffer = null;
        int freeSpace = 0;
        int rowStart = 0;
        int entryCount = 0;
        for (int i = 0; i < totalEntries; i++)
        {
          if (buffer == null)
          {
            if (pageNumber == -1)
            {
              // The first page is builder.F(), which WriteTableDefinitionHeader references for
              // entries 0 and 1; later pages come from builder.Wd().
              pageNumber = builder.F();
            }
            else
            {
              pageNumber = builder.Wd();
            }
            freeSpace = layout.i;
            buffer = page.R();
            buffer.DtB((byte)1);
            buffer.DtB((byte)1);
            buffer.DtO((short)freeSpace);
            buffer.Dtf(0);
            buffer.Dtf(0);
            buffer.DtO(0);
            // On an empty page ReadSlotEnd for row 0 is layout.V, so the first entry starts
            // mapSize before that.
            rowStart = ReadSlotEnd(buffer, 0, layout) - mapSize;
            entryCount = 0;
          }
          buffer.CU(SlotPosition(entryCount, layout), (short)rowStart);
          if (i == 0)
          {
            buffer.Cv(rowStart, 1);
          }
          else if (i == 1)
          {
            buffer.Cv(rowStart, 0);
          }
          else if (i < indexStart)
          {
            // Index entries get a page of their own from page.Y(), and the entry's row number and
            // page are recorded in the builder's usage object for later writing.
            IndexName indexName = builder.S().rM(i - 2);
            int usagePage = page.Y();
            IPageBuilder.JP usage = builder.T(indexName);
            usage.k(usagePage);
            usage.p((byte)entryCount);
            usage.V(pageNumber);
            buffer.Cv(rowStart, 0);
            buffer.Cw(rowStart + 1, usagePage);
            buffer.Cv(rowStart + 5, 1);
          }
          else
          {
            int definitionIndex = i - indexStart;
            int part = definitionIndex % 2;
            definitionIndex /= 2;
            IndexColumnDefinition definition = definitions.rM(definitionIndex);
            IPageBuilder.JG usage = builder.N(definition);
            buffer.Cv(rowStart, 0);
            // If a definition's free-space entry would land on a page other than its owned entry,
            // the owned entry is placed again on this page and i is stepped back so the free-space
            // entry follows it; the earlier entry on the previous page is left unreferenced.
            if (part == 1 && pageNumber != usage.W())
            {
              i--;
              part = 0;
            }
            if (part == 0)
            {
              usage.V((byte)entryCount);
              usage.W(pageNumber);
            }
            else
            {
              usage.k((byte)entryCount);
            }
          }
          rowStart -= mapSize;
          freeSpace -= entrySize;
          entryCount++;
          // freeSpace is tested after subtracting the step, so a page is closed while one more
          // step would still be free.
          if (freeSpace <= entrySize || i == totalEntries - 1)
          {
            buffer.CU(layout.ba, (short)freeSpace);
            buffer.CU(layout.bk, (short)entryCount);
            page.e(buffer, pageNumber);
            buffer = null;
          }
        }
      }

      /// <summary>
      /// Writes back into row the value each listed column holds in values; callers pass
      /// autoNumberColumns to return generated numbers, or all columns.
      /// </summary>
      private static void CopyValuesToDictionary(IDictionary<string, object> row, object[] values, ResultList<Column> columnList)
      {
        IEnumeratorOf<Column> columnEnum = columnList.p();
        try
        {
          while (columnEnum.MoveNext())
          {
            Column column = columnEnum.Current;
            column.fy(row, column.UU(values));
          }
        }
        finally
        {
          if (columnEnum != null)
          {
            ((IDisposable)columnEnum).Dispose();
          }
        }
      }

      /// <summary>
      /// Walks the InnerException chain; any IOException that is not a StorageException counts as a
      /// write failure, which AddRows treats as losing every row of the batch.
      /// </summary>
      private static bool IsWriteFailure(Exception error)
      {
        while (error != null)
        {
          if (error is IOException && !(error is StorageException))
          {
            return true;
          }
          error = error.InnerException;
        }
        return false;
      }

      /// <summary>
      /// Scans owned pages in order and returns the first one also in the free-space list whose
      /// Dfr() is 1; null when the cursor runs out (a negative page number).
      /// </summary>
      internal static BufferView FindPage(PageList ownedPages, PageList freeSpacePages, PageAllocator allocator)
      {
        PageList.PageCursor cursor = ownedPages.d();
        cursor.j();
        while (true)
        {
          int pageNumber = cursor.p();
          if (pageNumber < 0)
          {
            return null;
          }
          if (freeSpacePages.k(pageNumber))
          {
            BufferView buffer = allocator.b(ownedPages.p(), pageNumber);
            if (buffer.Dfr() == 1)
            {
              return buffer;
            }
          }
        }
      }

      /// <summary>
      /// Returns null when input values are not used, and also when the supplied value is
      /// Column.fgy or Column.fgx, so those markers get a generated number like a missing value.
      /// </summary>
      private static object GetInputAutoValue(bool useInputValues, Column column, object[] values)
      {
        if (!useInputValues)
        {
          return null;
        }
        object value = column.UU(values);
        if (value == Column.fgy || value == Column.fgx)
        {
          value = null;
        }
        return value;
      }

      /// <summary>
      /// Pads the row so its final length with the reserved trailer reaches minLength. Example:
      /// position 80, reserved 12, minLength 120 gives 28 bytes of padding; at minLength 0 nothing
      /// is added.
      /// </summary>
      private static void PadBuffer(BufferView buffer, int minLength, int reserved)
      {
        int position = buffer.q();
        if (position + reserved < minLength)
        {
          int padding = minLength - (position + reserved);
          PageIO.L(buffer, position, position + padding);
          PageIO.I(buffer, padding);
        }
      }

      /// <summary>
      /// Appends a slot for a row of rowSize bytes and returns its row number. Free space shrinks
      /// by rowSize plus one slot, the count grows by one, and the row starts rowSize bytes below
      /// the previous row's start. Example: with 2 rows and row 1 at 3900, a 100-byte row becomes
      /// row 2 starting at 3800, with rowFlags ORed into its slot.
      /// </summary>
      public static int InsertSlotEntry(BufferView buffer, int rowSize, TableLayout layout, int rowFlags)
      {
        int step = SlotStep(rowSize, layout);
        short freeSpace = buffer.DtK(layout.ba);
        buffer.CU(layout.ba, (short)(freeSpace - step));
        short rowNumber = buffer.DtK(layout.bk);
        buffer.CU(layout.bk, (short)(rowNumber + 1));
        short rowStart = ReadSlotEnd(buffer, (int)rowNumber, layout);
        rowStart -= (short)rowSize;
        buffer.CU(SlotPosition((int)rowNumber, layout), (short)(rowStart | rowFlags));
        buffer.p((int)rowStart);
        return rowNumber;
      }

      /// <summary>
      /// A null buffer, or one whose DtG(0) is not 1, counts as holding no rows.
      /// </summary>
      internal static int ReadSlotCount(BufferView buffer, TableLayout layout)
      {
        int count = 0;
        if (buffer != null && buffer.DtG(0) == 1)
        {
          count = buffer.DtK(layout.bk);
        }
        return count;
      }

      public static bool HasDeletedBit(short slot)
      {
        return (slot & DeletedFlag) != 0;
      }

      public static bool HasOverflowBit(short slot)
      {
        return (slot & OverflowFlag) != 0;
      }

      public static short ClearFlags(short slot)
      {
        return (short)(slot & OffsetMask);
      }

      public static short ReadSlotValue(BufferView buffer, int rowNumber, TableLayout layout)
      {
        return ClearFlags(buffer.DtK(SlotPosition(rowNumber, layout)));
      }

      /// <summary>
      /// Slots are an array from layout.bt with ii bytes each; if bt were 14 and ii 2, row 3's slot
      /// would be at 20.
      /// </summary>
      public static int SlotPosition(int rowNumber, TableLayout layout)
      {
        return layout.bt + layout.ii * rowNumber;
      }

      /// <summary>
      /// Row 0 ends at layout.V; any other row ends where the previous row starts, flags masked
      /// off.
      /// </summary>
      public static short ReadSlotEnd(BufferView buffer, int rowNumber, TableLayout layout)
      {
        return (short)(rowNumber == 0 ? layout.V : ClearFlags(buffer.DtK(PreviousSlotPosition(rowNumber, layout))));
      }

      public static int PreviousSlotPosition(int rowNumber, TableLayout layout)
      {
        return layout.bt + layout.ii * (rowNumber - 1);
      }

      public static int SlotStep(int rowSize, TableLayout layout)
      {
        return rowSize + layout.ii;
      }

      /// <summary>
      /// Both the bytes needed (row plus slot) and the row limit layout.bq must allow the row.
      /// </summary>
      public static bool FitsInPage(int rowSize, BufferView buffer, TableLayout layout)
      {
        int needed = SlotStep(rowSize, layout);
        short freeSpace = buffer.DtK(layout.ba);
        int rowsOnPage = ReadSlotCount(buffer, layout);
        return needed <= freeSpace && rowsOnPage < layout.bq;
      }

      /// <summary>
      /// Pads with nulls or truncates to length; the copy is always a plain object[].
      /// </summary>
      internal static object[] CopyToLength(object[] values, int length)
      {
        object[] copy = new object[length];
        ArrayCopier.V(values, 0, copy, 0, Math.Min(values.Length, length));
        return copy;
      }

      private static string BuildContextMessage(string message, IDatabase db, string name)
      {
        return message + " (Db=" + db.x() + ";Table=" + name + ")";
      }

      public string Name()
      {
        return tableName;
      }

      public bool IsTemporary()
      {
        return (flags & 8) != 0;
      }

      public bool IsSystemTable()
      {
        return tableType != UserKind;
      }

      public int ColumnCount()
      {
        return columns.ln();
      }

      public IDataSet GetDatabase()
      {
        return database;
      }

      public TableLayout GetLayout()
      {
        // Layout and page space come from the database on each call and are not cached here.
        return ((IDatabase)(object)GetDatabase()).b();
      }

      public Page GetPageSpace()
      {
        return ((IDatabase)(object)GetDatabase()).p();
      }

      /// <summary>
      /// A per-table handler wins; otherwise the database's DXP() handler is used.
      /// </summary>
      public ErrorHandler GetErrorHandler()
      {
        return errorHandler != null ? errorHandler : GetDatabase().DXP();
      }

      public void SetErrorHandler(ErrorHandler handler)
      {
        errorHandler = handler;
      }

      /// <summary>
      /// The table's id is its definition page number, which GetForeignKeyIndex compares against.
      /// </summary>
      public int GetId()
      {
        return tableDefinitionPage;
      }

      public bool GetConstraintsEnabled()
      {
        return constraintsEnabled.HasValue ? constraintsEnabled.Value : GetDatabase().DDt();
      }

      public void SetConstraintsEnabled(Nullable<bool> enabled)
      {
        constraintsEnabled = enabled;
      }

      public Table.WriteContext CreateWriteContext()
      {
        return new Table.WriteContext(this, PageFactory.PageFactoryMode.Hard);
      }

      public PageList.PageCursor GetPageCursor()
      {
        return ownedPages.d();
      }

      protected internal PageAllocator GetReadAllocator()
      {
        return readAllocator;
      }

      public ResultList<IDataColumn> GetColumnList()
      {
        ResultList<IDataColumn> list = new ResultList<IDataColumn>();
        IEnumeratorOf<Column> columnEnum = columns.p();
        try
        {
          while (columnEnum.MoveNext())
          {
            Column column = columnEnum.Current;
            list.Add(column);
          }
        }
        finally
        {
          if (columnEnum != null)
          {
            ((IDisposable)columnEnum).Dispose();
          }
        }
        return list;
      }

      public IDataColumn GetColumn(string name)
      {
        return FindColumn(name, true);
      }

      /// <summary>
      /// Builds the name map on first use, keyed by lowercased En(), and looks names up lowercased,
      /// so the match ignores case; a null name looks up "". Missing names throw only when required
      /// is true, otherwise null is returned.
      /// </summary>
      public IDataColumn FindColumn(string name, bool required)
      {
        if (columnsByName.vs() == 0)
        {
          BuildColumnLookup();
        }
        string key = name == null ? "" : name.ToLower();
        if (!columnsByName.ContainsKey((object)key))
        {
          if (required)
          {
            throw new ArgumentException(
              WithContext("Column with name " + name + " does not exist in this table"));
          }
          return null;
        }
        return columnsByName.N(key);
      }

      private void BuildColumnLookup()
      {
        IEnumeratorOf<Column> columnEnum = columns.p();
        try
        {
          while (columnEnum.MoveNext())
          {
            Column column = columnEnum.Current;
            string columnName = column.En();
            columnsByName.T(columnName.ToLower(), column);
          }
        }
        finally
        {
          if (columnEnum != null)
          {
            ((IDisposable)columnEnum).Dispose();
          }
        }
      }

      /// <summary>
      /// Unlike FindColumn, compares every column name with StringUtil.k and does not use the name
      /// map.
      /// </summary>
      public bool HasColumn(string name)
      {
        IEnumeratorOf<Column> columnEnum = columns.p();
        try
        {
          while (columnEnum.MoveNext())
          {
            Column column = columnEnum.Current;
            if (StringUtil.k(column.En(), name))
            {
              return true;
            }
          }
        }
        finally
        {
          if (columnEnum != null)
          {
            ((IDisposable)columnEnum).Dispose();
          }
        }
        return false;
      }

      public IParameterList GetCachedPosition()
      {
        if (cachedPosition == null)
        {
          cachedPosition = this.GetTableHeader().V();
        }
        return cachedPosition;
      }

      public TableHeader GetTableHeader()
      {
        if (tableHeader == null)
        {
          tableHeader = ((IDatabase)(object)GetDatabase()).d(tableDefinitionPage);
        }
        return tableHeader;
      }

      public ResultList<Index> GetIndexes()
      {
        return indexes;
      }

      public IDataTable GetIndexByName(string name)
      {
        IEnumeratorOf<Index> indexEnum = indexes.p();
        try
        {
          while (indexEnum.MoveNext())
          {
            Index index = indexEnum.Current;
            if (StringUtil.k(index.DDa(), name))
            {
              return index;
            }
          }
        }
        finally
        {
          if (indexEnum != null)
          {
            ((IDisposable)indexEnum).Dispose();
          }
        }
        // No index matched, so the lookup fails with an ArgumentException rather than returning
        // null.
        throw new ArgumentException(
          WithContext("Index with name " + name + " does not exist on this table"));
      }

      public IDataTable GetPrimaryKeyIndex()
      {
        IEnumeratorOf<Index> indexEnum = indexes.p();
        try
        {
          while (indexEnum.MoveNext())
          {
            Index index = indexEnum.Current;
            if (index.DDy())
            {
              return index;
            }
          }
        }
        finally
        {
          if (indexEnum != null)
          {
            ((IDisposable)indexEnum).Dispose();
          }
        }
        throw new ArgumentException(
          WithContext("No primary key index found"));
      }

      /// <summary>
      /// Picks the first index for which DDO() is true and whose R() refers to the other table's
      /// definition page; throws if none does.
      /// </summary>
      public IDataTable GetForeignKeyIndex(IResultRow other)
      {
        IEnumeratorOf<Index> indexEnum = indexes.p();
        try
        {
          while (indexEnum.MoveNext())
          {
            Index index = indexEnum.Current;
            if (index.DDO() && index.R() != null && index.R().V() == ((Table)(object)other).GetId())
            {
              return index;
            }
          }
        }
        finally
        {
          if (indexEnum != null)
          {
            ((IDisposable)indexEnum).Dispose();
          }
        }
        throw new ArgumentException(
          WithContext("No foreign key reference to " + other.Name() + " found"));
      }

      public IRowCollection GetRowStore()
      {
        if (this.rowStore == null)
        {
          this.rowStore = RowStore.V(this);
        }
        return this.rowStore;
      }

      public RowEnumerator CreateRowEnumerator()
      {
        return new RowEnumerator(this);
      }

      public void FlushRowStore()
      {
        GetRowStore().Zl();
      }

      /// <summary>
      /// Both delete calls use the row store's own context from c(), so they share its cached
      /// position.
      /// </summary>
      public IDataRecord DeleteRow(IDataRecord record)
      {
        DeleteRowById(record.DtC());
        return record;
      }

      public IRowReference DeleteRowById(IRowReference rowReference)
      {
        UpdateRow(((RowStore)(object)GetRowStore()).c(), (RowId)(object)rowReference);
        return rowReference;
      }

      /// <summary>
      /// Deletes a row: sets DeletedFlag and OverflowFlag on its header slot, tells each accessor
      /// and lowers the stored row count by one. An already deleted row returns without change.
      /// When accessors exist, the index columns are first decoded from the row's data (which may
      /// sit on an overflow page) so accessors and the change log get the old values; LocateRow
      /// then returns to the header page before the slot is changed.
      /// </summary>
      public void UpdateRow(Table.WriteContext context, RowId rowId)
      {
        ValidateRowId(rowId);
        // Write paths bracket their work between GetPageSpace().e() and b(); b() sits in finally
        // so it runs on every exit.
        GetPageSpace().e();
        try
        {
          BufferView buffer = LocateRow(context, rowId);
          if (context.IsDeletedRow())
          {
            return;
          }
          ValidateRowState(context, rowId);
          int pageNumber = context.GetOriginalRowId().x();
          int rowNumber = context.GetOriginalRowId().p();
          object[] rowValues = null;
          if (accessors.ln() > 0)
          {
            buffer = LoadRowBuffer(context, rowId);
            foreach (Column column in indexColumns)
            {
              ReadColumnValue(GetLayout(), buffer, column, context, (CodeMap<Column, byte[]>)null);
            }
            rowValues = context.CopyValues();
            changeLog.N(rowValues);
            buffer = LocateRow(context, rowId);
          }
          int slotPosition = SlotPosition(rowNumber, GetLayout());
          buffer.CU(slotPosition, (short)(buffer.DtK(slotPosition) | DeletedFlag | OverflowFlag));
          WritePage(buffer, pageNumber);
          IEnumeratorOf<Accessor> accessorEnum = accessors.p();
          try
          {
            while (accessorEnum.MoveNext())
            {
              Accessor accessor = accessorEnum.Current;
              accessor.F(rowValues, rowId);
            }
          }
          finally
          {
            if (accessorEnum != null)
            {
              ((IDisposable)accessorEnum).Dispose();
            }
          }
          // UpdateTableDefinition(-1) also writes back lastRowId, idCounter and the accessor
          // values.
          UpdateTableDefinition(-1);
        }
        finally
        {
          GetPageSpace().b();
        }
      }

      public IDataRecord GetLastRow()
      {
        return GetRowStore().ZZ();
      }

      public object ReadColumn(Table.WriteContext context, RowId rowId, Column column)
      {
        // A column from another table is rejected, because its positions would not match this
        // table's rows.
        if ((object)this != (object)column.EJ())
        {
          throw new ArgumentException(
            WithContext("Given column " + column + " is not from this table"));
        }
        ValidateRowId(rowId);
        BufferView buffer = LoadRowBuffer(context, rowId);
        ValidateRowState(context, rowId);
        return ReadColumnValue(GetLayout(), buffer, column, context, (CodeMap<Column, byte[]>)null);
      }

      public RowBatch ReadBatch(Table.WriteContext context, RowId rowId, ICollection<string> columnNames)
      {
        ValidateRowId(rowId);
        BufferView buffer = LoadRowBuffer(context, rowId);
        ValidateRowState(context, rowId);
        return ReadRowValues(GetLayout(), context, buffer, (ICollection<Column>)columns, columnNames);
      }

      /// <summary>
      /// The header sits at the row's end: the column total is read with width iN, and the header
      /// of the size that total gives is read from V() minus its length.
      /// </summary>
      private RowHeader ReadRowHeader(BufferView buffer)
      {
        buffer.j();
        int columnTotal = PageIO.h(buffer, GetLayout().iN);
        RowHeader header = new RowHeader(columnTotal);
        buffer.p(buffer.V() - header.L());
        header.N(buffer);
        return header;
      }

      public override RowCursor<IDataRecord> ZU()
      {
        return GetRowStore().ZU();
      }

      /// <summary>
      /// Follows the layout.g chain until it reads 0, appending each continuation page's bytes
      /// after its first 8 to a new combined buffer.
      /// </summary>
      private BufferView LoadDefinition(BufferView buffer)
      {
        int nextPage = buffer.DtC(GetLayout().g);
        BufferView pageBuffer = null;
        while (nextPage != 0)
        {
          if (pageBuffer == null)
          {
            pageBuffer = GetPageSpace().R();
          }
          GetPageSpace().Y(pageBuffer, nextPage);
          nextPage = pageBuffer.DtC(GetLayout().g);
          BufferView combined = Page.A(buffer.d() + GetLayout().V - 8);
          combined.DtB(buffer);
          combined.HP(pageBuffer.T(), 8, GetLayout().V - 8);
          buffer = combined;
          buffer.S();
        }
        return buffer;
      }

      /// <summary>
      /// Names are stored after all columnTotal fixed-size definitions, so they are read first;
      /// each Column.S then parses its definition from its own absolute position. After the natural
      /// sort, V() numbers columns in that order, auto-number columns are collected, and variable
      /// columns are ordered by j(), the order FillRowBuffer writes them in.
      /// </summary>
      private void ReadColumns(BufferView buffer, short columnTotal)
      {
        int columnStart = GetLayout().w + indexCount * GetLayout().iV;
        buffer.p(columnStart + columnTotal * GetLayout().ib);
        ResultList<string> names = new ResultList<string>();
        for (int i = 0; i < columnTotal; i++)
        {
          names.Add(ReadName(buffer));
        }
        int ordinal = 0;
        for (int i = 0; i < columnTotal; i++)
        {
          Column column = Column.S(this, buffer, columnStart + i * GetLayout().ib, names.rM(i), ordinal++);
          columns.Add(column);
          if (column.Ev())
          {
            variableColumns.Add(column);
          }
        }
        Column[] sorted = columns.q();
        Array.Sort<Column>(sorted);
        columns.Clear();
        columns.R(sorted);
        CollectAutoNumberColumns();
        int columnIndex = 0;
        IEnumeratorOf<Column> columnEnum = columns.p();
        try
        {
          while (columnEnum.MoveNext())
          {
            Column column = columnEnum.Current;
            column.V(columnIndex++);
          }
        }
        finally
        {
          if (columnEnum != null)
          {
            ((IDisposable)columnEnum).Dispose();
          }
        }
        Column[] sortedVariable = variableColumns.q();
        Array.Sort<Column>(sortedVariable, VariableIndexComparer);
        variableColumns.Clear();
        variableColumns.R(sortedVariable);
      }

      /// <summary>
      /// Fills each accessor and collects its columns, then reads logicalIndexCount index entries
      /// followed by their names in the same order, and sorts the indexes.
      /// </summary>
      private void ReadIndexes(BufferView buffer)
      {
        for (int i = 0; i < indexCount; i++)
        {
          Accessor accessor = accessors.rM(i);
          accessor.p(buffer, columns);
          IEnumeratorOf<IFieldInfo> fieldEnum = accessor.d().p();
          try
          {
            while (fieldEnum.MoveNext())
            {
              IFieldInfo field = fieldEnum.Current;
              indexColumns.Add((Column)(object)field.DDr());
            }
          }
          finally
          {
            if (fieldEnum != null)
            {
              ((IDisposable)fieldEnum).Dispose();
            }
          }
        }
        for (int i = 0; i < logicalIndexCount; i++)
        {
          indexes.Add(new Index(buffer, accessors, GetLayout()));
        }
        for (int i = 0; i < logicalIndexCount; i++)
        {
          indexes.rM(i).V(ReadName(buffer));
        }
        Index[] sorted = indexes.q();
        Array.Sort<Index>(sorted);
        indexes.Clear();
        indexes.R(sorted);
      }

      /// <summary>
      /// Every page write also refreshes addRowAllocator for that page and bumps modCount, so open
      /// contexts notice the change.
      /// </summary>
      private void WritePage(BufferView buffer, int pageNumber)
      {
        GetPageSpace().e(buffer, pageNumber);
        addRowAllocator.k(pageNumber, buffer);
        modCount++;
      }

      /// <summary>
      /// A name is a length of width layout.il followed by that many bytes, decoded with the
      /// database's DXZ() value.
      /// </summary>
      private string ReadName(BufferView buffer)
      {
        int length = ReadNameLength(buffer);
        byte[] bytes = PageIO.o(buffer, length);
        return Column.g(bytes, GetDatabase().DXZ());
      }

      private int ReadNameLength(BufferView buffer)
      {
        return PageIO.h(buffer, GetLayout().il);
      }

      public object[] ToValueArray(IDictionary<string, object> row)
      {
        return ToValueArrayCore(row, null, false);
      }

      /// <summary>
      /// Despite the name, the only difference from ToValueArray is an extra trailing slot holding
      /// Column.H, which AddRows replaces with the new RowId.
      /// </summary>
      public object[] ToValueArrayWithDefaults(IDictionary<string, object> row)
      {
        return ToValueArrayCore(row, null, true);
      }

      /// <summary>
      /// Every column missing from the dictionary is filled with Column.fgy, so UpdateRowCore keeps
      /// its stored value.
      /// </summary>
      public object[] ToValueArrayWithSentinel(IDictionary<string, object> row)
      {
        return ToValueArrayCore(row, Column.fgy, false);
      }

      /// <summary>
      /// Reads the RowId that AddRows put in the slot after the last column.
      /// </summary>
      public IRowReference GetRowFromArray(object[] values)
      {
        return (IRowReference)values[columns.ln()];
      }

      /// <summary>
      /// Copies values for columns whose En() is a key of row; a null row leaves only the fill and
      /// row id marker. Example: 3 columns with includeRowId gives 4 slots, the last set to
      /// Column.H.
      /// </summary>
      private object[] ToValueArrayCore(IDictionary<string, object> row, object fill, bool includeRowId)
      {
        int length = columns.ln();
        if (includeRowId)
        {
          length += 1;
        }
        object[] values = new object[length];
        if (fill != null)
        {
          for (int i = 0; i < values.Length; i++)
          {
            values[i] = fill;
          }
        }
        if (includeRowId)
        {
          values[length - 1] = Column.H;
        }
        if (row != null)
        {
          IEnumeratorOf<Column> columnEnum = columns.p();
          try
          {
            while (columnEnum.MoveNext())
            {
              Column column = columnEnum.Current;
              if (row.ContainsKey(column.En()))
              {
                column.fy(values, column.UU(row));
              }
            }
          }
          finally
          {
            if (columnEnum != null)
            {
              ((IDisposable)columnEnum).Dispose();
            }
          }
        }
        return values;
      }

      public object[] InsertValues(params object[] values)
      {
        return AddRows(ArrayUtil.m(values), false).rM(0);
      }

      /// <summary>
      /// The array from ToValueArray already has exactly one slot per column, so AddRows writes
      /// generated numbers into it in place and they can be copied back into the dictionary.
      /// </summary>
      public TRow InsertDictionary<TRow>(TRow row)
        where TRow : IDictionary<string, object>
      {
        object[] values = ToValueArray((IDictionary<string, object>)row);
        InsertValues(values);
        CopyValuesToDictionary((IDictionary<string, object>)row, values, autoNumberColumns);
        return row;
      }

      public ResultList<object[]> InsertRows(ResultList<object[]> rows)
      {
        return AddRows(rows, true);
      }

      /// <summary>
      /// Relies on AddRows filling the same arrays held in valueRows; each has exact column length
      /// and type, so none is replaced by a copy.
      /// </summary>
      public ResultList<TRow> InsertDictionaries<TRow>(ResultList<TRow> rows)
        where TRow : IDictionary<string, object>
      {
        ResultList<object[]> valueRows = new ResultList<object[]>();
        IEnumeratorOf<TRow> rowEnum = rows.p();
        try
        {
          while (rowEnum.MoveNext())
          {
            IDictionary<string, object> row = (IDictionary<string, object>)rowEnum.Current;
            valueRows.Add(ToValueArray(row));
          }
        }
        finally
        {
          if (rowEnum != null)
          {
            ((IDisposable)rowEnum).Dispose();
          }
        }
        InsertRows(valueRows);
        if (autoNumberColumns.ln() > 0)
        {
          for (int i = 0; i < valueRows.ln(); i++)
          {
            IDictionary<string, object> row = (IDictionary<string, object>)rows.rM(i);
            object[] values = valueRows.rM(i);
            CopyValuesToDictionary(row, values, autoNumberColumns);
          }
        }
        return rows;
      }

      /// <summary>
      /// Inserts rows in order, filling pages in memory and writing a page only when moving on and
      /// after the last row. Per row: values are normalized with VV() (skipping auto-number
      /// columns), numbers are generated, the row is encoded and size-checked, a page with room is
      /// chosen and accessors are told before the slot is added. If isBatch is false any failure is
      /// rethrown; otherwise RowInsertException carries how many rows were kept.
      /// </summary>
      private ResultList<object[]> AddRows(ResultList<object[]> rows, bool isBatch)
      {
        if (rows.ln() == 0)
        {
          return rows;
        }
        GetPageSpace().e();
        try
        {
          BufferView dataPage = null;
          int pageNumber = -1;
          int rowsWritten = 0;
          int rowsPrepared = 0;
          Table.WriteCounter counter = autoNumberColumns.ln() > 0 ? new Table.WriteCounter() : null;
          try
          {
            ResultList<object[]> copiedRows = null;
            int columnTotal = columns.ln();
            for (int i = 0; i < rows.ln(); i++)
            {
              object[] row = rows.rM(i);
              // Short arrays or arrays of a derived element type are replaced by exact-length
              // copies; the list is copied once first, so the caller's list is untouched and the
              // copied list is the one returned.
              if (row.Length < columnTotal || row.GetType() != typeof(object[]))
              {
                row = CopyToLength(row, columnTotal);
                if (copiedRows == null)
                {
                  copiedRows = new ResultList<object[]>();
                  copiedRows.R(rows.q());
                  rows = copiedRows;
                }
                copiedRows.e(i, row);
              }
              IEnumeratorOf<Column> columnEnum = columns.p();
              try
              {
                while (columnEnum.MoveNext())
                {
                  Column column = columnEnum.Current;
                  if (!column.EP())
                  {
                    column.fy(row, column.VV(column.UU(row)));
                  }
                }
              }
              finally
              {
                if (columnEnum != null)
                {
                  ((IDisposable)columnEnum).Dispose();
                }
              }
              HandleAutoNumbersForAdd(row, counter);
              rowsPrepared++;
              BufferView rowBuffer = BuildRowBuffer(row, pageFactory.d(GetPageSpace()));
              int rowSize = rowBuffer.F();
              if (rowSize > GetLayout().b)
              {
                throw new IOException(WithContext("Row size " + rowSize + " is too large"));
              }
              dataPage = GetPageWithSpace(rowSize, dataPage, pageNumber);
              pageNumber = addRowAllocator.x();
              // The new row number is the current slot count, which InsertSlotEntry below hands
              // out, so accessors see the same RowId that the slot gets.
              int rowNumber = ReadSlotCount(dataPage, GetLayout());
              RowId rowId = new RowId(pageNumber, rowNumber);
              if (accessors.ln() > 0)
              {
                Accessor.AccessorResult result = null;
                try
                {
                  changeLog.V(row);
                  IEnumeratorOf<Accessor> accessorEnum = accessors.p();
                  try
                  {
                    while (accessorEnum.MoveNext())
                    {
                      Accessor accessor = accessorEnum.Current;
                      result = accessor.R(row, rowId, result);
                    }
                  }
                  finally
                  {
                    if (accessorEnum != null)
                    {
                      ((IDisposable)accessorEnum).Dispose();
                    }
                  }
                  // Accessor results chain through every accessor; Accessor.u runs after all
                  // succeed and Accessor.x runs on WriteException before it is rethrown, and no
                  // slot is added for that row.
                  Accessor.u(result);
                }
                catch (WriteException writeError)
                {
                  Accessor.x(result);
                  throw writeError;
                }
              }
              InsertSlotEntry(dataPage, rowSize, GetLayout(), 0);
              dataPage.DtB(rowBuffer);
              // Only rows carrying the Column.H marker after the columns get their RowId written
              // back.
              if (row.Length > columnTotal && row[columnTotal] == Column.H)
              {
                row[columnTotal] = rowId;
              }
              rowsWritten++;
            }
            WritePage(dataPage, pageNumber);
            // The row count grows by the whole list only after the last page is written.
            UpdateTableDefinition(rows.ln());
          }
          catch (Exception error)
          {
            bool writeFailure = IsWriteFailure(error);
            // A row that got auto numbers but was not written has them handed back through
            // RestoreAutoNumbers, except when the failure is a write failure.
            if (!writeFailure && rowsPrepared > rowsWritten)
            {
              RestoreAutoNumbers(rows.rM(rowsPrepared - 1));
            }
            if (!isBatch)
            {
              if (error is IOException)
              {
                throw (IOException)error;
              }
              throw error;
            }
            // After a write failure no row is reported as kept; otherwise rows written before the
            // failing one are persisted, and if that also fails the count drops to 0 and the
            // secondary error becomes the cause.
            if (writeFailure)
            {
              rowsWritten = 0;
            }
            else if (rowsWritten > 0)
            {
              try
              {
                WritePage(dataPage, pageNumber);
                UpdateTableDefinition(rowsWritten);
              }
              catch (Exception secondaryError)
              {
                LogMessage(3, WithContext(
                  "Secondary row failure which preceded the write failure" + error));
                rowsWritten = 0;
                error = secondaryError;
              }
            }
            throw new RowInsertException(rowsWritten, WithContext("Failed adding rows"), error);
          }
        }
        finally
        {
          GetPageSpace().b();
        }
        return rows;
      }

      /// <summary>
      /// Writes the record's values back to its row through UpdateRowDictionary and returns the
      /// record with every column value copied into it.
      /// </summary>
      public IDataRecord ReadRowCopy(IDataRecord record)
      {
        return UpdateRowDictionary<IDataRecord>(((RowStore)(object)GetRowStore()).c(),
          (RowId)(object)record.DtC(), record);
      }

      public object[] UpdateRowValues(IRowReference rowReference, params object[] values)
      {
        return UpdateRowCore(((RowStore)(object)GetRowStore()).c(), (RowId)(object)rowReference, values);
      }

      /// <summary>
      /// All other columns carry Column.fgy, so only this column changes and the rest keep their
      /// stored values.
      /// </summary>
      public void UpdateColumnValue(IDataColumn column, IRowReference rowReference, object value)
      {
        object[] values = new object[columns.ln()];
        for (int i = 0; i < values.Length; i++)
        {
          values[i] = Column.fgy;
        }
        column.fy(values, value);
        UpdateRowValues(rowReference, values);
      }

      public TRow UpdateRowDictionary<TRow>(Table.WriteContext context, RowId rowId, TRow row)
        where TRow : IDictionary<string, object>
      {
        object[] values = UpdateRowCore(context, rowId,
          ToValueArrayWithSentinel((IDictionary<string, object>)row));
        CopyValuesToDictionary((IDictionary<string, object>)row, values, columns);
        return row;
      }

      /// <summary>
      /// Rewrites a row. Columns whose value is Column.fgy keep their stored value (with raw
      /// variable bytes kept for reuse); others are normalized with VV() when they differ by
      /// reference from the old value. The new row is padded to at least the old size and written
      /// in place if it fits; otherwise it goes to a page with space and the old row becomes an
      /// overflow pointer to it.
      /// </summary>
      public object[] UpdateRowCore(Table.WriteContext context, RowId rowId, params object[] values)
      {
        ValidateRowId(rowId);
        GetPageSpace().e();
        try
        {
          BufferView rowBuffer = LoadRowBuffer(context, rowId);
          int oldRowSize = rowBuffer.F();
          ValidateRowState(context, rowId);
          if (values.Length < columns.ln() || values.GetType() != typeof(object[]))
          {
            values = CopyToLength(values, columns.ln());
          }
          CodeMap<Column, byte[]> rawData =
            variableColumns.ln() > 0 ? new CodeMap<Column, byte[]>() : null;
          IEnumeratorOf<Column> columnEnum = columns.p();
          try
          {
            while (columnEnum.MoveNext())
            {
              Column column = columnEnum.Current;
              if (!column.EP())
              {
                object value = column.UU(values);
                if (value == Column.fgy)
                {
                  value = ReadColumnValue(GetLayout(), rowBuffer, column, context, rawData);
                }
                else
                {
                  object oldValue = Column.fgy;
                  if (indexColumns.Contains(column))
                  {
                    // Index columns are decoded so accessors get their real old values; other
                    // columns only use what the context has already cached.
                    oldValue = ReadColumnValue(GetLayout(), rowBuffer, column, context, (CodeMap<Column, byte[]>)null);
                  }
                  else
                  {
                    oldValue = context.GetValue(column.EU());
                  }
                  if (oldValue != value)
                  {
                    value = column.VV(value);
                  }
                }
                column.fy(values, value);
              }
            }
          }
          finally
          {
            if (columnEnum != null)
            {
              ((IDisposable)columnEnum).Dispose();
            }
          }
          HandleAutoNumbersForUpdate(values, rowBuffer, context);
          BufferView newRowBuffer = FillRowBuffer(values, pageFactory.d(GetPageSpace()), oldRowSize, rawData);
          if (newRowBuffer.V() > GetLayout().b)
          {
            throw new IOException(
              WithContext("Row size " + newRowBuffer.V() + " is too large"));
          }
          if (accessors.ln() > 0)
          {
            Accessor.AccessorResult result = null;
            try
            {
              object[] oldValues = context.CopyValues();
              changeLog.h(oldValues, values);
              IEnumeratorOf<Accessor> accessorEnum = accessors.p();
              try
              {
                while (accessorEnum.MoveNext())
                {
                  Accessor accessor = accessorEnum.Current;
                  result = accessor.j(oldValues, rowId, values, result);
                }
              }
              finally
              {
                if (accessorEnum != null)
                {
                  ((IDisposable)accessorEnum).Dispose();
                }
              }
              Accessor.u(result);
            }
            catch (WriteException writeError)
            {
              Accessor.x(result);
              throw writeError;
            }
          }
          rowBuffer.j();
          int newRowSize = newRowBuffer.F();
          BufferView dataPage = null;
          int pageNumber = -1;
          // Because FillRowBuffer pads to oldRowSize, an in-place write fills the whole old slot.
          if (oldRowSize >= newRowSize)
          {
            rowBuffer.DtB(newRowBuffer);
            dataPage = context.GetBuffer();
            pageNumber = context.GetRowId().x();
          }
          else
          {
            dataPage = GetPageWithSpace(newRowSize, null, -1);
            pageNumber = addRowAllocator.x();
            RowId headerRowId = context.GetOriginalRowId();
            // The header page is reloaded through the context's row allocator; if the new data
            // lands on the same page, that one buffer is used for both changes so neither
            // overwrites the other.
            BufferView headerPage = context.LoadBuffer();
            if (pageNumber == headerRowId.x())
            {
              dataPage = headerPage;
            }
            // The moved data carries DeletedFlag in its slot, so LocateRow treats it as deleted if
            // it is addressed directly.
            int overflowRowNumber = InsertSlotEntry(dataPage, newRowSize, GetLayout(), (int)DeletedFlag);
            dataPage.DtB(newRowBuffer);
            rowBuffer = Page.Y(headerPage,
              (int)ReadSlotValue(headerPage, headerRowId.p(), GetLayout()),
              (int)ReadSlotEnd(headerPage, headerRowId.p(), GetLayout()));
            // The old row now holds the new row number, then the page, matching what LoadRowBuffer
            // reads back, and its slot gains OverflowFlag.
            rowBuffer.DtB((byte)overflowRowNumber);
            PageIO.c(rowBuffer, pageNumber);
            PageIO.m(rowBuffer);
            int slotPosition = SlotPosition(headerRowId.p(), GetLayout());
            headerPage.CU(slotPosition, (short)(headerPage.DtK(slotPosition) | OverflowFlag));
            if (pageNumber != headerRowId.x())
            {
              WritePage(headerPage, headerRowId.x());
            }
          }
          WritePage(dataPage, pageNumber);
          // Delta 0 keeps the row count but still persists counters and accessor values.
          UpdateTableDefinition(0);
        }
        finally
        {
          GetPageSpace().b();
        }
        return values;
      }

      /// <summary>
      /// Returns a page that fits rowSize: with no current page it takes a listed free page or a
      /// new one, otherwise it keeps the current page. A page that cannot fit the row is dropped
      /// from the free-space list and, if the caller had already changed it, written out first;
      /// pages taken from FindPage are unchanged, so they are not written.
      /// </summary>
      private BufferView GetPageWithSpace(int rowSize, BufferView dataPage, int pageNumber)
      {
        bool pendingWrite = true;
        if (dataPage == null)
        {
          dataPage = FindPage(ownedPages, freeSpacePages, addRowAllocator);
          if (dataPage == null)
          {
            // A new page is returned without a fit check; callers reject rows larger than layout.b
            // before asking.
            return CreateDataPage();
          }
          pageNumber = addRowAllocator.x();
          pendingWrite = false;
        }
        if (!FitsInPage(rowSize, dataPage, GetLayout()))
        {
          if (pendingWrite)
          {
            WritePage(dataPage, pageNumber);
          }
          freeSpacePages.S(pageNumber);
          dataPage = CreateDataPage();
        }
        return dataPage;
      }

      /// <summary>
      /// Applies rowCountDelta and writes row count, lastRowId, the id counter (when the layout has
      /// one) and every accessor's value into the definition page, calling fY() on each accessor
      /// after its value is written.
      /// </summary>
      private void UpdateTableDefinition(int rowCountDelta)
      {
        BufferView header = headerAllocator.b(GetPageSpace(), tableDefinitionPage);
        rowCount += rowCountDelta;
        header.Cw(GetLayout().e, rowCount);
        header.Cw(GetLayout().x, lastRowId);
        int idCounterPosition = GetLayout().flo;
        if (idCounterPosition >= 0)
        {
          header.Cw(idCounterPosition, idCounter);
        }
        IEnumeratorOf<Accessor> accessorEnum = accessors.p();
        try
        {
          while (accessorEnum.MoveNext())
          {
            Accessor accessor = accessorEnum.Current;
            header.Cw(accessor.e(), accessor.V());
            accessor.fY();
          }
        }
        finally
        {
          if (accessorEnum != null)
          {
            ((IDisposable)accessorEnum).Dispose();
          }
        }
        GetPageSpace().e(header, tableDefinitionPage);
      }

      /// <summary>
      /// Starts a data page whose header names this table's definition page, writes it at once and
      /// adds it to both the owned and the free-space lists.
      /// </summary>
      private BufferView CreateDataPage()
      {
        BufferView buffer = addRowAllocator.Y(GetPageSpace());
        buffer.DtB((byte)1);
        buffer.DtB((byte)1);
        buffer.DtO((short)GetLayout().i);
        buffer.Dtf(tableDefinitionPage);
        buffer.Dtf(0);
        buffer.DtO(0);
        int newPageNumber = addRowAllocator.x();
        GetPageSpace().e(buffer, newPageNumber);
        ownedPages.V(newPageNumber);
        freeSpacePages.V(newPageNumber);
        return buffer;
      }

      protected internal BufferView BuildRowBuffer(object[] values, BufferView buffer)
      {
        return FillRowBuffer(values, buffer, 0, new CodeMap<Column, byte[]>());
      }

      /// <summary>
      /// Encodes a row: the column count, fixed columns at their F() positions, variable data in
      /// j() order, then the offset trailer and finally the null-bit header at the end. maxDataSize
      /// budgets the variable data: page limit less fixed part and trailer, less layout.@is for
      /// each non-null column whose Ew().A() is true; when such a column is encoded its actual size
      /// is charged and its reserve given back.
      /// </summary>
      private BufferView FillRowBuffer(object[] values, BufferView buffer, int minRowSize, CodeMap<Column, byte[]> rawData)
      {
        buffer.DtO(maxColumnCount);
        RowHeader header = new RowHeader(maxColumnCount);
        int rowStart = buffer.q();
        int fixedEnd = rowStart;
        IEnumeratorOf<Column> columnEnum = columns.p();
        try
        {
          while (columnEnum.MoveNext())
          {
            Column column = columnEnum.Current;
            if (!column.Ev())
            {
              object value = column.UU(values);
              if (column.DBG())
              {
                // DBG() columns store only the header bit decided by k(value) and take no bytes.
                if (column.k(value))
                {
                  header.p(column);
                }
                value = null;
              }
              if (value != null)
              {
                header.p(column);
                buffer.p(rowStart + column.F());
                buffer.DtB(column.fP(value, 0));
              }
              // Space for every fixed column is kept even when null, and fixedEnd tracks the
              // furthest end.
              buffer.p(rowStart + column.F() + column.Zt());
              if (buffer.q() > fixedEnd)
              {
                fixedEnd = buffer.q();
              }
            }
          }
        }
        finally
        {
          if (columnEnum != null)
          {
            ((IDisposable)columnEnum).Dispose();
          }
        }
        buffer.p(fixedEnd);
        if (maxVarColumnCount > 0)
        {
          int maxDataSize = GetLayout().b;
          maxDataSize -= buffer.q();
          // The trailer holds the header, 4 more bytes for varDataEnd and the count, and one entry
          // of 2 per possible variable column.
          int trailerSize = header.L() + 4 + maxVarColumnCount * 2;
          maxDataSize -= trailerSize;
          columnEnum = variableColumns.p();
          try
          {
            while (columnEnum.MoveNext())
            {
              Column column = columnEnum.Current;
              if (column.Ew().A() && column.UU(values) != null)
              {
                maxDataSize -= GetLayout().@is;
              }
            }
          }
          finally
          {
            if (columnEnum != null)
            {
              ((IDisposable)columnEnum).Dispose();
            }
          }
          short[] offsets = new short[(int)maxVarColumnCount];
          int offsetIndex = 0;
          columnEnum = variableColumns.p();
          try
          {
            while (columnEnum.MoveNext())
            {
              Column column = columnEnum.Current;
              short offset = (short)buffer.q();
              object value = column.UU(values);
              if (value != null)
              {
                header.p(column);
                byte[] rawValue = null;
                BufferView encoded = null;
                byte[] cached = rawData.N(column);
                rawValue = cached;
                // Raw bytes kept by ReadColumnValue are reused only while they still fit the
                // remaining budget; otherwise the value is encoded again with maxDataSize as its
                // limit.
                if (cached != null && rawValue.Length <= maxDataSize)
                {
                  encoded = BufferView.L(rawValue);
                }
                else
                {
                  encoded = column.fP(value, maxDataSize);
                }
                maxDataSize -= encoded.F();
                if (column.Ew().A())
                {
                  maxDataSize += GetLayout().@is;
                }
                try
                {
                  buffer.DtB(encoded);
                }
                catch (SizeException)
                {
                  throw new IOException(
                    WithContext("Row size " + buffer.V() + " is too large"));
                }
              }
              // Every offset index up to this column's j() takes its start, so skipped indexes and
              // null values give zero-length entries.
              while (offsetIndex <= column.j())
              {
                offsets[offsetIndex++] = offset;
              }
            }
          }
          finally
          {
            if (columnEnum != null)
            {
              ((IDisposable)columnEnum).Dispose();
            }
          }
          // Indexes past the last variable column point at the data end.
          while (offsetIndex < offsets.Length)
          {
            offsets[offsetIndex++] = (short)buffer.q();
          }
          int varDataEnd = buffer.q();
          PadBuffer(buffer, minRowSize, trailerSize);
          // Offsets are written in reverse after varDataEnd, which puts offsets[0] nearest the
          // end, as ReadColumnValue expects.
          buffer.DtO((short)varDataEnd);
          for (int i = maxVarColumnCount - 1; i >= 0; i--)
          {
            buffer.DtO(offsets[i]);
          }
          buffer.DtO(maxVarColumnCount);
        }
        else
        {
          PadBuffer(buffer, minRowSize, header.L());
        }
        header.R(buffer);
        buffer.S();
        return buffer;
      }

      /// <summary>
      /// Gives each auto-number column a value: a supplied one goes through fU(), a missing one is
      /// generated by ZO(); the shared counter restarts for every row.
      /// </summary>
      private void HandleAutoNumbersForAdd(object[] values, Table.WriteCounter counter)
      {
        if (autoNumberColumns.ln() != 0)
        {
          // When GetConstraintsEnabled() is false, supplied values are ignored and every
          // auto-number column is generated.
          bool useInputValues = GetConstraintsEnabled();
          counter.ResetCounter();
          IEnumeratorOf<Column> columnEnum = autoNumberColumns.p();
          try
          {
            while (columnEnum.MoveNext())
            {
              Column column = columnEnum.Current;
              object inputValue = GetInputAutoValue(useInputValues, column, values);
              Column.ColumnWriter writer = column.R();
              object value = inputValue == null ? writer.ZO(counter) : writer.fU(counter, inputValue);
              column.fy(values, value);
            }
          }
          finally
          {
            if (columnEnum != null)
            {
              ((IDisposable)columnEnum).Dispose();
            }
          }
        }
      }

      private void HandleAutoNumbersForUpdate(object[] values, BufferView rowBuffer, Table.WriteContext context)
      {
        if (autoNumberColumns.ln() != 0)
        {
          // The cast in the next line binds to WriteCounter.ResetCounter, because WriteContext
          // hides that method with new instead of overriding it, so only the counter restarts and
          // the cached row stays.
          bool useInputValues = GetConstraintsEnabled();
          ((Table.WriteCounter)context).ResetCounter();
          IEnumeratorOf<Column> columnEnum = autoNumberColumns.p();
          try
          {
            while (columnEnum.MoveNext())
            {
              Column column = columnEnum.Current;
              // On update a missing value keeps the number already stored in the row instead of
              // generating a new one.
              object inputValue = GetInputAutoValue(useInputValues, column, values);
              object value = inputValue == null
                ? ReadColumnValue(GetLayout(), rowBuffer, column, context, (CodeMap<Column, byte[]>)null)
                : column.R().fU(context, inputValue);
              column.fy(values, value);
            }
          }
          finally
          {
            if (columnEnum != null)
            {
              ((IDisposable)columnEnum).Dispose();
            }
          }
        }
      }

      /// <summary>
      /// Hands the auto numbers of a row that was prepared but not written back through each
      /// writer's ZK().
      /// </summary>
      private void RestoreAutoNumbers(object[] values)
      {
        if (autoNumberColumns.ln() != 0)
        {
          IEnumeratorOf<Column> columnEnum = autoNumberColumns.p();
          try
          {
            while (columnEnum.MoveNext())
            {
              Column column = columnEnum.Current;
              column.R().ZK(column.UU(values));
            }
          }
          finally
          {
            if (columnEnum != null)
            {
              ((IDisposable)columnEnum).Dispose();
            }
          }
        }
      }

      public int GetRowCount()
      {
        return rowCount;
      }

      internal int IncrementRowId()
      {
        return ++lastRowId;
      }

      internal int GetLastRowId()
      {
        return lastRowId;
      }

      /// <summary>
      /// Only raises lastRowId, never lowers it.
      /// </summary>
      internal void SetMaxRowId(int value)
      {
        if (value > lastRowId)
        {
          lastRowId = value;
        }
      }

      /// <summary>
      /// Stores value - 1 so the next IncrementRowId returns value; SetIdCounter works the same way
      /// for idCounter.
      /// </summary>
      internal void SetLastRowId(int value)
      {
        lastRowId = value - 1;
      }

      internal int IncrementIdCounter()
      {
        return ++idCounter;
      }

      internal int GetIdCounter()
      {
        return idCounter;
      }

      internal void SetIdCounterMax(int value)
      {
        if (value > idCounter)
        {
          idCounter = value;
        }
      }

      internal void SetIdCounter(int value)
      {
        idCounter = value - 1;
      }

      public override string ToString()
      {
        // tableType plus a string prints the type byte as a number followed by USER or SYSTEM.
        return DebugBuilder.S(this)
          .T("type", (object)(tableType + (!IsSystemTable() ? " (USER)" : " (SYSTEM)")))
          .T("name", (object)tableName)
          .T("rowCount", (object)rowCount)
          .T("columnCount", (object)columns.ln())
          .T("indexCount(data)", (object)indexCount)
          .T("logicalIndexCount", (object)logicalIndexCount)
          .T("columns", (object)columns)
          .T("indexes", (object)indexes)
          .T("ownedPages", (object)ownedPages)
          .ToString();
      }

      private void ValidateRowId(RowId rowId)
      {
        if (!rowId.b())
        {
          throw new ArgumentException(WithContext("Given rowId is invalid: " + rowId));
        }
      }

      /// <summary>
      /// An unknown row is an ArgumentException while a deleted row is a CodeException, so callers
      /// can tell them apart.
      /// </summary>
      private void ValidateRowState(Table.WriteContext context, RowId rowId)
      {
        if (!context.HasRow())
        {
          throw new ArgumentException(WithContext("Given rowId is invalid for this table: " + rowId));
        }
        if (context.IsDeletedRow())
        {
          throw new CodeException(WithContext("Row is deleted: " + rowId));
        }
      }

      private void CollectAutoNumberColumns()
      {
        IEnumeratorOf<Column> columnEnum = columns.p();
        try
        {
          while (columnEnum.MoveNext())
          {
            Column column = columnEnum.Current;
            if (column.EP())
            {
              autoNumberColumns.Add(column);
            }
          }
        }
        finally
        {
          if (columnEnum != null)
          {
            ((IDisposable)columnEnum).Dispose();
          }
        }
      }

      private string WithContext(string message)
      {
        return BuildContextMessage(message, (IDatabase)(object)GetDatabase(), Name());
      }

      public void LogMessage(int level, string message)
      {
        database.DXf().Cy(level, message);
      }

      public void SetFrozen(bool value)
      {
        frozen = value;
      }

      public bool IsFrozen()
      {
        return frozen;
      }

      IEnumerator<IDataRecord> IEnumerable<IDataRecord>.GetEnumerator()
      {
        return d();
      }

      private sealed class IdComparer : IComparer<Column>
      {
        public int Compare(Column x, Column y)
        {
          return x.j() < y.j() ? -1 : x.j() > y.j() ? 1 : 0;
        }
      }

      private sealed class OrderComparer : IComparer<Column>
      {
        public int Compare(Column x, Column y)
        {
          return x.m() < y.m() ? -1 : x.m() > y.m() ? 1 : 0;
        }
      }

      /// <summary>
      /// Counter shared with auto-number writers during one row; HandleAutoNumbersForAdd resets it
      /// for each row.
      /// </summary>
      public class WriteCounter
      {
        private int counter = 0;

        public int GetCounter()
        {
          return counter;
        }

        public void SetCounter(int value)
        {
          counter = value;
        }

        public void ResetCounter()
        {
          counter = 0;
        }
      }

      /// <summary>
      /// Cursor state for one row: page buffers from two allocators (header page and overflow
      /// page), the located and resolved row ids, row state and progress level, cached header,
      /// offsets and decoded values. A snapshot of the table's modCount lets it drop the cache
      /// after any page write.
      /// </summary>
      public sealed class WriteContext : Table.WriteCounter, IRowLabel
      {
        private readonly PageAllocator rowAllocator;
        private readonly object[] values;
        private int pageRowCount;
        private BufferView buffer;
        private bool hasValues;
        private RowHeader rowHeader;
        private int modCount;
        private ErrorHandler errorHandler;
        private short[] offsets;
        private Table table;
        private readonly PageAllocator overflowAllocator = PageAllocator.N(PageFactory.PageFactoryMode.Soft);
        private RowId originalRowId = RowId.M;
        private Table.WriteLevel writeLevel = Table.WriteLevel.Initial;
        private Table.RowState state = Table.RowState.Initial;
        private RowId rowId = null;

        internal WriteContext(Table table, PageFactory.PageFactoryMode mode)
        {
          this.table = table;
          rowAllocator = PageAllocator.N(mode);
          values = new object[table.ColumnCount()];
          modCount = table.modCount;
        }

        public IResultRow GetTable()
        {
          return table;
        }

        public ErrorHandler GetErrorHandler()
        {
          return errorHandler != null ? errorHandler : GetTable().GetErrorHandler();
        }

        public void SetErrorHandler(ErrorHandler handler)
        {
          errorHandler = handler;
        }

        /// <summary>
        /// Clears everything cached for the current row; values are wiped only when SetValue has
        /// stored something since the last reset.
        /// </summary>
        public new void ResetCounter()
        {
          base.ResetCounter();
          rowId = null;
          buffer = null;
          pageRowCount = 0;
          writeLevel = Table.WriteLevel.Initial;
          state = Table.RowState.Initial;
          offsets = null;
          rowHeader = null;
          if (hasValues)
          {
            for (int i = 0; i < values.Length; i++)
            {
              values[i] = null;
            }
            hasValues = false;
          }
        }

        public bool IsCurrent()
        {
          return table.modCount == modCount;
        }

        /// <summary>
        /// After any table write the cached row and both allocators are reset, so old page images
        /// are not reused.
        /// </summary>
        private void EnsureCurrent()
        {
          if (!IsCurrent())
          {
            ResetCounter();
            rowAllocator.h();
            overflowAllocator.h();
            modCount = table.modCount;
          }
        }

        internal BufferView GetBuffer()
        {
          if (buffer == null)
          {
            buffer = LoadBuffer();
          }
          return buffer;
        }

        public RowId GetRowId()
        {
          if (rowId == null)
          {
            rowId = GetOriginalRowId();
          }
          return rowId;
        }

        internal void SetState(Table.RowState value)
        {
          state = value;
        }

        /// <summary>
        /// True for Valid and the states ordered after it in RowState, which LocateRow sets after a
        /// successful seek.
        /// </summary>
        public bool HasRow()
        {
          return state >= Table.RowState.Valid;
        }

        public bool IsDeletedRow()
        {
          return state == Table.RowState.Deleted;
        }

        public bool IsPastLookup()
        {
          return state > Table.RowState.InvalidPage;
        }

        internal void SetWriteLevel(Table.WriteLevel value)
        {
          writeLevel = value;
        }

        public bool IsWriteStarted()
        {
          return writeLevel >= Table.WriteLevel.AtHeader;
        }

        /// <summary>
        /// AtFinal is set once LoadRowBuffer has resolved any overflow chain.
        /// </summary>
        public bool IsInsertMode()
        {
          return writeLevel >= Table.WriteLevel.AtFinal;
        }

        internal object SetValue(int index, object value)
        {
          hasValues = true;
          values[index] = value;
          return value;
        }

        internal object GetValue(int index)
        {
          object value = values[index];
          // Only cached values that pass Column.Vg count; others read as null so the column is
          // decoded again.
          return Column.Vg(value) ? value : null;
        }

        public object[] CopyValues()
        {
          return Table.CopyToLength(values, values.Length);
        }

        public RowHeader GetRowHeader(BufferView rowBuffer)
        {
          if (rowHeader == null)
          {
            rowHeader = table.ReadRowHeader(rowBuffer);
          }
          return rowHeader;
        }

        internal short[] GetOffsets()
        {
          return offsets;
        }

        internal void SetOffsets(short[] value)
        {
          offsets = value;
        }

        public RowId GetOriginalRowId()
        {
          return originalRowId;
        }

        public int GetCounterValue()
        {
          return pageRowCount;
        }

        internal BufferView LoadBuffer()
        {
          EnsureCurrent();
          return rowAllocator.L(table.GetPageSpace());
        }

        /// <summary>
        /// Staying on the same row after LocateRow keeps all cached state; moving resets it. A page
        /// not owned by the table gives InvalidPage, a row number outside the page's slot count
        /// gives InvalidRow, and both return null.
        /// </summary>
        internal BufferView SeekRow(RowId target)
        {
          EnsureCurrent();
          if (IsWriteStarted() && GetOriginalRowId().Equals((object)target))
          {
            return HasRow() ? LoadBuffer() : null;
          }
          ResetCounter();
          originalRowId = target;
          rowId = target;
          int pageNumber = target.x();
          int rowNumber = target.p();
          if (pageNumber < 0 || !table.ownedPages.k(pageNumber))
          {
            SetState(Table.RowState.InvalidPage);
            return null;
          }
          buffer = rowAllocator.b(table.GetPageSpace(), pageNumber);
          pageRowCount = Table.ReadSlotCount(buffer, table.GetLayout());
          if (rowNumber < 0 || rowNumber >= pageRowCount)
          {
            SetState(Table.RowState.InvalidRow);
            return null;
          }
          SetState(Table.RowState.Valid);
          return buffer;
        }

        /// <summary>
        /// Only allowed while the table is unchanged and the current row is flagged overflow; the
        /// target page goes to overflowAllocator so the header page buffer from rowAllocator is
        /// kept.
        /// </summary>
        public BufferView SeekOverflow(RowId overflowRowId)
        {
          if (!IsCurrent())
          {
            throw new CodeException(((Table)(object)GetTable()).WithContext("Table modified while searching?"));
          }
          if (state != Table.RowState.Overflow)
          {
            throw new CodeException(((Table)(object)GetTable()).WithContext("Row is not an overflow row?"));
          }
          rowId = overflowRowId;
          buffer = overflowAllocator.b(table.GetPageSpace(), overflowRowId.x());
          return buffer;
        }

        public object ReportError(Column column, byte[] data, Exception error)
        {
          return GetErrorHandler().BG(column, data, this, error);
        }

        public override string ToString()
        {
          return DebugBuilder.R(this).T("headerRowId", (object)originalRowId).T("finalRowId", (object)rowId).ToString();
        }
      }
    }
}
