/*
 * Supports query planning and execution over cached result sets. An aggregate source reads batches
 * of rows from a wrapped reader and pushes each row into every registered aliased row. Each
 * aliased row buffers those rows, serves them under its own table alias, and calls back to the
 * source when its buffer runs out. A resolver rents aliased rows from a source, fetching one from
 * the query tree when it holds no real one. Dispatchers send each node to a source path or a
 * direct path depending on CF(). Two rewriters match narrow COUNT/SUM or MIN/MAX query shapes,
 * wrap them in an outer query, and return null as soon as any shape check fails.
 */
using System;
using System.Collections.Generic;

namespace Archiving
{
   /// <summary>
   /// Query node that always reports itself as terminal and builds its columns by re-wrapping the
   /// base class's column description.
   /// </summary>
   internal class ReferenceNode : global::QueryNodeBase, TableRef, IPlanNode, IOperatorNode, IQueryOperator, IValue
   {
      public ReferenceNode(FunctionCall Data, IOperatorNode Aggregator, ObjectName Ctx) : base(Data, Aggregator, Ctx)
      {
      }
      // *****************************************************************************
      // 
      // copy constructor
      // 
      // *****************************************************************************
      protected ReferenceNode(ReferenceNode Where) : base((TableRef)Where)
      {
      }

      /// <summary>
      /// Copying goes through the copy constructor, which hands the work to the base class's
      /// TableRef constructor.
      /// </summary>
      protected override FilterBase Clone()
      {
         FilterBase RetVal = new ReferenceNode(this);
         return RetVal;
      }

      /// <summary>
      /// Puts the result of CW(), cast to FunctionCall, into a one-element clause list, has the
      /// DriverProvider from Qm() process it with n, and passes that to the writer's pF. The writer
      /// pF returns is the result. The cast throws InvalidCastException if CW() yields any other
      /// kind of clause.
      /// </summary>
      public override HtmlWriter Accept(HtmlWriter Vendor)
      {
         DriverProvider RetValBuilder = DriverProvider.Qm();
         BufferList<Clause> CloneData = new BufferList<Clause>();
         CloneData.Add((FunctionCall)CW());
         HtmlWriter RetVal = Vendor.pF(RetValBuilder.n(CloneData));
         return (RetVal);
      }

      public override bool IsTerminal()
      {
         bool RetVal = true;
         return RetVal;
      }

      public override ColumnMetadata BuildColumn(int Index, int Step)
      {
         ColumnDefinition MaybePseudoParent = base.BuildColumn(Index, Step);
         // Keeps the index, the base column's alias and its default expression, passes empty
         // strings as the second and third arguments, and keeps the base column itself as the last
         // argument.
         ColumnMetadata RetVal = ColumnMetadata.B(Index, "", "", MaybePseudoParent.AliasName(), MaybePseudoParent.DefaultExpression(), MaybePseudoParent);
         return (RetVal);
      }
   }

   /// <summary>
   /// Base for readers that can keep an in-memory list of rows and serve converted values from the
   /// current one. MoveNext walks that list and calls Refill when it runs out. Length, width, reset
   /// and binding go straight to the wrapped reader.
   /// </summary>
   internal abstract class BufferedSourceBase : CacheReader, IRowBuffer
   {
      /// <summary>
      /// A null row list is valid only where it is checked. HasMoreRows tests for null, but
      /// MoveNext, Append, and the base GetRowCount and GetValueAt use the list directly, so an
      /// unbuffered subclass relies on its own overrides.
      /// </summary>
      protected BufferedSourceBase(CacheReader Rs, ValueConverter TableInfo, bool fBuffered)
      {
         m_Rs = Rs;
         context = TableInfo;
         // The cursor starts at the NoPosition marker, and MoveNext increments it before comparing
         // it with the list length.
         m_CurrentItemIndex = ResultSetCursor.NoPosition;
         if (fBuffered)
         {
            m_DataList = new ItemList2<object[]>();
         }
      }

      protected CacheReader GetSource()
      {
         CacheReader RetVal = m_Rs;
         return RetVal;
      }

      protected void Append(object[] Items)
      {
         m_DataList.Add(Items);
      }

      public virtual int GetRowCount()
      {
         int RetVal = m_DataList.GetLength();
         return (RetVal);
      }

      public bool HasMoreRows(int timeout)
      {
         // Asking this question resets the cursor to NoPosition as a side effect. The next
         // MoveNext then starts over from the first buffered row.
         m_CurrentItemIndex = ResultSetCursor.NoPosition;
         // Because of the short-circuit, the wrapped reader is asked only when the buffer is
         // absent or empty, and timeout reaches only that call.
         bool RetVal = (m_DataList != null && m_DataList.GetLength() > 0) || m_Rs.HasMoreRows(timeout);
         return (RetVal);
      }

      public bool IsDistinct()
      {
         bool RetVal = false;
         return (RetVal);
      }

      /// <summary>
      /// Example: with three buffered rows, the calls that move the cursor to 0, 1 and 2 succeed.
      /// The call that moves it to 3 fails the length check, so the buffer is cleared and refilled.
      /// </summary>
      public bool MoveNext()
      {
         m_CurrentItemIndex++;
         if (m_CurrentItemIndex < m_DataList.GetLength())
         {
            return true;
         }
         else
         {
            // The cursor goes back to NoPosition before Refill, so the increment after a
            // successful refill lands on the same start position as the first call after
            // construction.
            m_CurrentItemIndex = ResultSetCursor.NoPosition;
            m_DataList.Clear();
            // In an aliased row, Refill makes the owning source push a new batch into every
            // registered row. That batch is what refills this row's buffer after the Clear above.
            if (Refill() == true)
            {
               m_CurrentItemIndex++;
               return true;
            }
         }
         return (false);
      }

      public void Reset()
      {
         // Only the wrapped reader is reset. The buffer and the cursor stay as they are.
         m_Rs.Reset();
      }

      public virtual ColumnDefinition[] GetColumns()
      {
         ColumnDefinition[] RetVal = m_Rs.GetColumns();
         return RetVal;
      }

      public virtual object GetRowValue(int ItemIndex)
      {
         // Uses the column's Precision() as the type argument for GetValueAt. An index outside the
         // column array throws IndexOutOfRangeException.
         object RetVal = GetValueAt(ItemIndex, GetColumns()[ItemIndex].Precision());
         return RetVal;
      }

      public virtual object GetValueAt(int RsOrdinalPosition, int ColumnType)
      {
         // Reads the raw value at the given ordinal of the current buffered row. It converts that
         // value with the column array and the converter passed at construction. MoveNext must
         // have placed the cursor on a row first.
         object RetVal = ResultSetCursor.ConvertValue(m_DataList.GetItem(m_CurrentItemIndex)[RsOrdinalPosition], RsOrdinalPosition, ColumnType,  GetColumns(), context);
         return (RetVal);
      }

      public int GetLength()
      {
         int RetVal = m_Rs.GetLength();
         return (RetVal);
      }

      public int GetWidth()
      {
         int RetVal = m_Rs.GetWidth();
         return (RetVal);
      }

      public void Bind(CreateProvider TableDone)
      {
         m_Rs.Bind(TableDone);
      }

      /// <summary>
      /// Loads the next batch and reports whether any row arrived. MoveNext counts on a true result
      /// meaning the buffer now holds rows.
      /// </summary>
      public abstract bool Refill();

      /// <summary>
      /// For an aliased row this is the owning aggregate source, which is why AliasedRow.Refill
      /// casts it to ISourceOwner.
      /// </summary>
      private CacheReader m_Rs;

      private int m_CurrentItemIndex;

      /// <summary>
      /// One object array per row, one element per column. Null when the object was built
      /// unbuffered.
      /// </summary>
      private ItemList2<object[]> m_DataList;

      /// <summary>
      /// Handed to ConvertValue on every read, and exposed by AggregateRowSource.GetContext to the
      /// aliased rows it feeds.
      /// </summary>
      protected ValueConverter context;
   }

   /// <summary>
   /// Unbuffered source that copies each row read from the wrapped reader to every registered sink
   /// instead of keeping it. It also holds a pool of pre-built aliased rows that Rent hands out.
   /// </summary>
   internal class AggregateRowSource : BufferedSourceBase, ISourceOwner, CacheReader, IRowBuffer
   {
      /// <summary>
      /// Pre-creates iRowSet aliased rows, and each one registers itself as a sink while it is
      /// constructed. Pooled rows therefore receive pumped data even before they are rented. Zero
      /// or a negative count creates none.
      /// </summary>
      internal AggregateRowSource(int iRowSet, CacheReader Rs, ValueConverter TableInfo) : base(Rs, TableInfo, false)
      {
         while (iRowSet-- > 0)
         {
            m_WorkingSet.Add(new AliasedRow(this));
         }
      }

      /// <summary>
      /// Returns true when at least one row was read. Example: with a batch size of 10 and 4 rows
      /// left, the loop stops after 4 because MoveNext fails and the result is true. The next call
      /// reads nothing and returns false.
      /// </summary>
      private bool PumpRows()
      {
         ColumnDefinition[] SourceMetaData = GetColumns();
         int Rows = GetRowCount();
         int i = 0;
         // The count is tested before MoveNext, so the reader is not advanced onto a row that
         // would then be dropped.
         while (i < Rows && GetSource().MoveNext())
         {
            // A new array is made for each row, and that same array instance is handed to every
            // sink.
            object[] NewData = new object[ SourceMetaData.Length];
            for (int j = 0; j < SourceMetaData.Length; ++j)
            {
               NewData[j] = GetSource().GetRowValue(j);
            }

            if (m_SinkList != null)
            {
               foreach (IRowWriter wsi in m_SinkList)
               {
                  wsi.AddRow(NewData);
               }
            }
            ++i;
         }

         return (i > 0) ? true : false; 
      }

      public override int GetRowCount()
      {
         // The batch size is the key count InListFilter.CountKeys reports for the wrapped reader.
         // When that count is zero or negative, ExecutionOptions.DefaultDepth is used instead.
         int RowCount = InListFilter.CountKeys(GetSource());
         int RowSetCount = RowCount > 0 ? RowCount : ExecutionOptions.DefaultDepth;
         return (RowSetCount);
      }

      public override bool Refill()
      {
         bool RetVal = PumpRows();
         return (RetVal);
      }

      /// <summary>
      /// This source keeps no rows of its own, so value reads always return null. Values come from
      /// the aliased rows it feeds.
      /// </summary>
      public override object GetRowValue(int ItemIndex)
      {
         object RetVal = null;
         return RetVal;
      }

      public override object GetValueAt(int RsOrdinalPosition, int ColumnType)
      {
         object RetVal = null;
         return RetVal;
      }

      public ValueConverter GetContext()
      {
         ValueConverter RetVal = context;
         return (RetVal);
      }

      /// <summary>
      /// Takes the last pooled row, or builds a new one (which registers itself as a sink) when the
      /// pool is empty. It then sets the alias, which rebuilds that row's column descriptions.
      /// </summary>
      public IRowWriter Rent(string VirtualTableName)
      {
         IRowWriter RetVal;
         if (m_WorkingSet.GetLength() > 0)
         {
            RetVal = m_WorkingSet.GetItem(m_WorkingSet.GetLength()-1);
            m_WorkingSet.RemoveAt(m_WorkingSet.GetLength()-1);
         }
         else
         {
            RetVal = new AliasedRow(this);
         }
         RetVal.SetAlias(VirtualTableName);
         return (RetVal);
      }

      public void Register(IRowWriter Sink)
      {
         // The sink list is created on first registration, which is why PumpRows checks it for
         // null.
         if (m_SinkList == null)
         {
            m_SinkList = new ItemList2<IRowWriter>();
         }
         m_SinkList.Add( Sink );
      }

      private ItemList2<IRowWriter> m_SinkList;

      /// <summary>
      /// Aliased rows not yet handed out. The constructor fills it and Rent drains it from the end.
      /// </summary>
      private ItemList2<IRowWriter> m_WorkingSet = new ItemList2<IRowWriter>();
   }

   /// <summary>
   /// Buffered view over an aggregate source. It receives rows the source pushes, presents them
   /// under a virtual table name, and asks the source for more when its buffer is empty.
   /// </summary>
   internal class AliasedRow : BufferedSourceBase, IRowWriter, CacheReader, IRowBuffer
   {
      private string m_VirtualName;

      /// <summary>
      /// Null until SetAlias runs, so GetColumns returns null before then.
      /// </summary>
      private ColumnDefinition[] m_DataArray;

      /// <summary>
      /// The parent becomes the wrapped reader and supplies the converter. Registering here means
      /// every later pump feeds this row.
      /// </summary>
      internal AliasedRow(ISourceOwner Parent) : base(Parent, Parent.GetContext(), true)
      {
         Parent.Register(this);
      }
      private void BuildColumns()
      {
         // Make a local table data description
         ColumnDefinition[] ParentDataArray = GetSource().GetColumns();
         // Each parent column is copied with the same ordinal, table name, alias and default
         // expression. m_VirtualName goes in as the third argument and the parent column as the
         // last.
         m_DataArray = new ColumnDefinition[ParentDataArray.Length];
         for (int i = 0; i < ParentDataArray.Length; ++i)
         {
            ColumnDefinition P = ParentDataArray[i];
            ColumnDefinition C = ColumnMetadata.B(P.Ordinal(), P.TableName(), m_VirtualName, P.AliasName(), P.DefaultExpression(), P);
            m_DataArray[i] = C;
         }
      }

      public override ColumnDefinition[] GetColumns()
      {
         ColumnDefinition[] RetVal = m_DataArray;
         return (RetVal);
      }

      public override bool Refill()
      {
         // The parent pumps the next batch into every registered aliased row, not just this one.
         // The result tells MoveNext whether anything arrived.
         bool RetVal = ((ISourceOwner)GetSource()).Refill();
         return (RetVal);
      }

      public void AddRow(object[] NewData)
      {
         Append(NewData);
      }

      /// <summary>
      /// Must run before columns or values are read, because GetColumns returns the array built
      /// here. Rent calls it on every row it hands out.
      /// </summary>
      public void SetAlias(string VirtualTableName)
      {
         m_VirtualName = VirtualTableName;
         BuildColumns();
      }
   }

   /// <summary>
   /// Placeholder source that carries only an integer. It is built with no reader, no converter and
   /// an empty pool, and SliceResolver treats it as having no real target.
   /// </summary>
   internal class ConstantSource : AggregateRowSource
   {
      public static ConstantSource Of(int Index)
      {
         ConstantSource RetVal = new ConstantSource(Index);
         return (RetVal);
      }

      /// <summary>
      /// With a null reader and converter, methods that forward to the wrapped reader cannot be
      /// used here. Only GetValue carries meaning.
      /// </summary>
      private ConstantSource(int Index) : base(0, null, null)
      {
         m_SurrogateConnIndex = Index;
      }

      public int GetValue()
      {
         int RetVal = m_SurrogateConnIndex;
         return (RetVal);
      }

      private int m_SurrogateConnIndex;
   }

   internal sealed class SliceResolver
   {
      internal SliceResolver(QueryTree qe, string V, string N, ISourceOwner Curr)
      {
         m_Queue = qe;
         m_VirtualTableName = V;
         m_Parent = Curr;
         m_VirtualColumnName = N;
      }

      public bool HasTarget()
      {
         // False both for a null owner and for a ConstantSource placeholder.
         bool RetVal = (m_Parent != null && !(m_Parent is ConstantSource));
         return (RetVal);
      }

      public IRowWriter Resolve(CacheReader Parent)
      {
         IRowWriter RetVal;
         if (HasTarget())
         {
            RetVal = Create();
         }
         else
         {
            // Asks the query tree's RY for an owner by virtual table name and the given reader.
            // The owner is stored, so later calls skip this lookup once a real one is held.
            m_Parent = m_Queue.RY(m_VirtualTableName, Parent);
            RetVal = Create();
         }
         return (RetVal);
      }

      public IRowWriter Create()
      {
         // Rents with m_VirtualColumnName as the alias, not the table name. A null owner yields
         // null instead of an exception.
         IRowWriter RetVal = m_Parent == null ? null : m_Parent.Rent(m_VirtualColumnName);
         return (RetVal);
      }

      private QueryTree m_Queue;

      private ISourceOwner m_Parent;

      private string m_VirtualTableName;

      private string m_VirtualColumnName;
   }

   /// <summary>
   /// Pairs a slicing kind with a position. The constructor normalises both, and nothing changes
   /// them afterwards.
   /// </summary>
   internal class SlicingMode
   {
      /// <summary>
      /// Passes -1 as the position. For TheFirst and TheFirstAndTheLast the main constructor raises
      /// it to 1.
      /// </summary>
      public SlicingMode(SlicingMode.SliceModeKind SM) : this(SM, -1)
      {
      }
      private int m_Position = -1;
      private SlicingMode.SliceModeKind m_Mode = SliceModeKind.No;
      /// <summary>
      /// Example: (TheFirst, -5) becomes TheFirst with 1. (TheNeighborhoodOfAPosition, 1) becomes
      /// TheFirst with 1, which equals new SlicingMode(TheFirst, 1). For No, the position stays -1
      /// whatever is passed.
      /// </summary>
      public SlicingMode(SlicingMode.SliceModeKind SM, int Position)
      {
         if (SM == SliceModeKind.TheFirst || SM == SliceModeKind.TheFirstAndTheLast)
         {
            m_Position = Position;
            if (m_Position <= 0)
            {
               m_Position = 1;
            }
         }
         else if (SM == SliceModeKind.TheNeighborhoodOfAPosition)
         {
            // Any position is kept here, including zero or negative ones. Only the value 1 changes
            // the mode.
            m_Position = Position;
            if (m_Position == 1)
            {
               SM = SliceModeKind.TheFirst;
            }
         }
         m_Mode = SM;
      }

      public bool HasMode()
      {
         bool RetVal = (m_Mode != SliceModeKind.No);
         return (RetVal);
      }

      public bool IsSliced()
      {
         // True for TheFirst and TheNeighborhoodOfAPosition. TheFirstAndTheLast is reported by
         // IsFullMode instead.
         bool RetVal = (m_Mode == SliceModeKind.TheFirst || m_Mode == SliceModeKind.TheNeighborhoodOfAPosition);
         return (RetVal);
      }

      public bool IsRangeMode()
      {
         bool RetVal = (m_Mode == SliceModeKind.TheNeighborhoodOfAPosition);
         return (RetVal);
      }

      public bool IsFullMode()
      {
         bool RetVal = (m_Mode == SliceModeKind.TheFirstAndTheLast);
         return (RetVal);
      }

      public int GetCount()
      {
         int RetVal = m_Position;
         return (RetVal);
      }

      public override string ToString()
      {
         string RetVal = "<SlicingMode:" + m_Mode + "(" + m_Position + ")>";
         return (RetVal);
      }

      public override bool Equals(object Obj)
      {
         // Compares the normalised mode and position, so instances built from different arguments
         // can be equal.
         bool RetVal = Obj is SlicingMode && ((SlicingMode)Obj).m_Mode == m_Mode && ((SlicingMode)Obj).m_Position == m_Position;
         return (RetVal);
      }

      public enum SliceModeKind
      {
         No = 0,
         TheFirst = 1,
         TheNeighborhoodOfAPosition = 2,
         TheFirstAndTheLast = 4
      }
   }

   /// <summary>
   /// Collects re-created table references. Each added table is replaced by a copy, which is
   /// swapped into the table's aggregator when it has one.
   /// </summary>
   internal class ChildCollection
   {
      public ChildCollection()
      {
      }

      public void AddChild(int Origin, int ConnIndex, TableRef Table)
      {
         // The table must be non-null. Its aggregator is read before RR creates the copy, so the
         // old reference can be handed to ku alongside the new one.
         Precondition.xS(Table != null);
         IOperatorNode ParentAgg = Table.EW();
         TableRef NewTable = Table.RR(Origin, this);
         NewTable.Ca(ConnIndex);
         if (ParentAgg != null)
         {
            ParentAgg.ku(Table, NewTable);
         }
         // The copy is stored, not the table that was passed in.
         m_TempList.Add(NewTable);
      }

      public bool HasMultipleRoots()
      {
         int EndCount = 0;
         foreach (TableRef Tm in m_TempList)
         {
            // Counts stored tables whose Eh() is false. Two or more give true; zero or one give
            // false.
            if (Tm.Eh() == false)
            {
               ++EndCount;
            }
         }

         bool RetVal = (EndCount > 1);
         return (RetVal);
      }

      public ItemList2<TableRef> GetChildren()
      {
         // Returns the internal list itself, so changes made through it affect this collection.
         ItemList2<TableRef> RetVal = m_TempList;
         return (RetVal);
      }

      private ItemList2<TableRef> m_TempList = new ItemList2<TableRef>();
   }

   internal sealed class ColumnSet : ColumnNode
   {
      private bool m_IsRoot;

      /// <summary>
      /// A ColumnSet argument keeps its root flag and kind. Any other ColumnNode gives a root set
      /// of kind FromAnyTable. CopyFrom then copies the remaining state.
      /// </summary>
      public ColumnSet(ColumnNode S) : this(S, (S is ColumnSet) ? ((ColumnSet)S).m_IsRoot : true, (ColumnKind) ((S is ColumnSet) ? ((ColumnSet)S).m_Kind : ColumnKind.FromAnyTable))
      {
      }

      private BufferList<Clause> m_Arguments = new BufferList<Clause>();

      private HashSet<string> m_Names;

      private ColumnSet.ColumnKind m_Kind = ColumnSet.ColumnKind.FromAnyTable;

      public ColumnSet(ColumnNode S, bool IsRoot, ColumnSet.ColumnKind I) : base(S.V())
      {
         m_IsRoot = IsRoot;
         m_Kind = I;
         // The flags are assigned before CopyFrom, which replaces the argument list and, for a
         // ColumnSet source, the name set.
         CopyFrom(S);
      }

      public BufferList<Clause> GetArguments()
      {
         BufferList<Clause> RetVal = m_Arguments;
         return RetVal;
      }
      public override object Clone()
      {
         ColumnSet S = new ColumnSet(this);
         object ret = S;
         return (ret);
      }

      protected override void CopyFrom(SqlStatement2 S)
      {
         base.CopyFrom(S);
         if (S is ColumnSet)
         {
            // From a ColumnSet, the argument list comes through NB(), and the name set is rebuilt
            // as a new set, so AddName on one set does not change the other. From any other
            // statement the argument list starts empty and the name set is left as it was.
            m_Arguments = (BufferList<Clause>) ((ColumnSet)S).m_Arguments.NB();
            if (((ColumnSet)S).m_Names != null)
            {
               m_Names = new HashSet<string>();
               foreach (string N in ((ColumnSet)S).m_Names)
               {
                  m_Names.Add(N);
               }
            }
         }
         else
         {
            m_Arguments = new BufferList<Clause>();
         }
      }
      public bool IsDistinct()
      {
         // Reports only the root flag fixed at construction.
         bool RetVal = m_IsRoot;
         return (RetVal);
      }

      public bool IsPlain()
      {
         bool RetVal = m_Kind == ColumnKind.FromAnyTable;
         return (RetVal);
      }

      public bool IsGrouped()
      {
         bool RetVal = m_Kind == ColumnKind.FromQueryTableOnly;
         return (RetVal);
      }

      public void AddName(ObjectName x)
      {
         if (m_Names == null)
         {
            m_Names = new HashSet<string>();
         }

         string N = x.X();
         if (N != null)
         {
            // Names are stored lower-cased so ContainsName ignores case; for example, adding
            // Orders makes ORDERS and orders match. A null X() is skipped, but the set is still
            // created.
            m_Names.Add(N.ToLower());
         }
      }

      public bool ContainsName(ObjectName x)
      {
         // False when no name was ever added or x.X() is null.
         bool RetVal = m_Names != null && x.X() != null && m_Names.Contains(x.X().ToLower());
         return (RetVal);
      }

      public enum ColumnKind
      {
         FromAnyTable = 0,
         FromQueryTableOnly = 1
      }
   }

   internal sealed class NamedNode : LimitNode
   {
      private string m_Name;

      private bool m_IsOptional;

      /// <summary>
      /// The base is built from S.Ql() and S.V(). CopyFrom takes the rest of S's state before the
      /// label and optional flag are set.
      /// </summary>
      public NamedNode(LimitNode S, string VirtualName, bool RS) : base(S.Ql(), S.V())
      {
         CopyFrom(S);
         m_Name = VirtualName;
         m_IsOptional = RS;
      }

      public string GetLabel()
      {
         string RetVal = m_Name;
         return (RetVal);
      }

      public bool IsOptional()
      {
         bool RetVal = m_IsOptional;
         return (RetVal);
      }
   }

   /// <summary>
   /// Query block made of child blocks. Visiting forwards the visitor to each child in insertion
   /// order. Binding ignores its keys, and the column list is always null.
   /// </summary>
   internal abstract class CompositeNode : QueryBlock
   {
      private ItemList2<QueryBlock> m_Items = new ItemList2<QueryBlock>();

      protected CompositeNode() : base(null)
      {
      }

      public void Add(QueryBlock eo)
      {
         m_Items.Add(eo);
      }

      public ItemList2<QueryBlock> GetItems()
      {
         ItemList2<QueryBlock> RetVal = m_Items;
         return (RetVal);
      }

      public override void Bind(BufferList<SortKey> function)
      {
      }

      public override BufferList<SortKey> GetColumns()
      {
         BufferList<SortKey> RetVal = null;
         return (RetVal);
      }

      public override void Visit(QueryVisitor X)
      {
         foreach (QueryBlock P in m_Items)
         {
            P.Visit(X);
         }
      }
   }

   internal class SequenceNode : CompositeNode
   {
      public override object Clone()
      {
         // Each child is cloned in order before CopyFrom copies this block's own state.
         SequenceNode S = new SequenceNode();
         foreach (QueryBlock P in GetItems())
         {
            S.Add((QueryBlock)P.Clone());
         }
         S.CopyFrom(this);
         object ret = S;
         return (ret);
      }
   }

   internal class LimitedNode : CompositeNode
   {
      private int m_Limit;
      public LimitedNode(int set)
      {
         m_Limit = set;
      }

      public override object Clone()
      {
         // Carries the limit over and clones the children in order, like SequenceNode.
         LimitedNode S = new LimitedNode(m_Limit);
         foreach (QueryBlock P in GetItems())
         {
            S.Add((QueryBlock)P.Clone());
         }

         S.CopyFrom(this);
         object ret = S;
         return (ret);
      }

      public int GetLimit()
      {
         int RetVal = m_Limit;
         return (RetVal);
      }
   }

   /// <summary>
   /// Base for visitors that pick one of two visit methods per node and expose one result object.
   /// </summary>
   internal abstract class NodeDispatcher<TResult, TArgs> : NodeVisitor<TResult, TArgs>
   {
      public abstract TResult GetResult();
      protected NodeDispatcher(TArgs Class)
      {
         // Initialize runs here, during base construction and before the derived constructor body.
         // An override can therefore rely only on its argument, not on fields the derived
         // constructor assigns.
         Setup(Class);
      }

      private TResult InvokeDirect(INode<TArgs> Node, TArgs Args)
      {
         try
         {
            // The catch rethrows with throw;, so the exception and its stack trace reach the
            // caller unchanged.
            return VisitDirect(Node, Args);
         }
         catch (Exception)
         {
            throw;
         }
      }

      private TResult InvokeSource(PlanNode<TArgs> Cynosure, TArgs Args)
      {
         try
         {
            return VisitSource(Cynosure, Args);
         }
         catch (Exception)
         {
            throw;
         }
      }

      public TResult Dispatch(INode<TArgs> Node, TArgs Args)
      {
         TResult RetVal;
         // A non-null node whose CF() is null is cast to PlanNode and sent to VisitSource. The
         // cast throws InvalidCastException if the node is of another type.
         if (Node != null && Node.CF() == null)
         {
            RetVal = InvokeSource((PlanNode<TArgs>)Node, Args);
         }
         else if (Node != null)
         {
            RetVal = InvokeDirect(Node, Args);
         }
         else
         {
            // A null node is not visited and yields default(TResult).
            RetVal = default(TResult);
         }
         return RetVal;
      }

      protected abstract TResult VisitDirect(INode<TArgs> Node, TArgs Args);

      protected abstract TResult VisitSource(PlanNode<TArgs> Cynosure, TArgs Args);

      protected abstract void Initialize(TArgs rX);

      private void Setup(TArgs rX)
      {
         Initialize(rX);
      }
   }

   internal class DirectDispatcher : NodeDispatcher<IResultTarget, QueryContext>
   {
      private IResultTarget m_Target;

      internal DirectDispatcher(QueryContext Args) : base(Args)
      {
      }

      protected override void Initialize(QueryContext rX)
      {
         // Created inside Initialize because it needs only the context argument. JC(false) is then
         // applied to it.
         m_Target = new KeyBuilder(rX);
         ApplyFlag(false);
      }

      public override IResultTarget GetResult()
      {
         IResultTarget RetVal = m_Target;
         return (RetVal);
      }

      private void ApplyFlag(bool Value)
      {
         GetResult().JC(Value);
      }

      protected override IResultTarget VisitDirect(INode<QueryContext> Node, QueryContext Args)
      {
         // Only PlanNode instances are bound, through BindColumns. Other nodes leave the target
         // untouched, and the target is returned either way.
         if (Node is PlanNode<QueryContext>)
         {
            ((PlanNode<QueryContext>)Node).BindColumns(GetResult());
         }
         IResultTarget RetVal = GetResult();
         return (RetVal);
      }

      protected override IResultTarget VisitSource(PlanNode<QueryContext> Cynosure, QueryContext Args)
      {
         // Source nodes bind with Bind rather than the BindColumns used on the direct path.
         Cynosure.Bind(GetResult());
         IResultTarget RetVal = GetResult();
         return (RetVal);
      }
   }

   /// <summary>
   /// Builds, for a source node, a chain with one plan per name from the target's JE(0), linked in
   /// order. Direct nodes yield null.
   /// </summary>
   internal class ChainDispatcher : NodeDispatcher<ChainPlan, QueryContext>
   {
      private IResultTarget m_Target;

      public override ChainPlan GetResult()
      {
         ChainPlan RetVal = m_RV;
         return (RetVal);
      }

      private ChainPlan m_RV;

      private BaseExecModel m_Callback;

      /// <summary>
      /// Initialize has already run from the base constructor and does nothing, so these
      /// assignments are the only setup.
      /// </summary>
      internal ChainDispatcher(QueryContext rX, BaseExecModel Callback, IResultTarget TabAndNodes) : base(rX)
      {
         m_Callback = Callback;
         m_Target = TabAndNodes;
      }

      private ChainPlan BuildPlan(PlanNode<QueryContext> Cynosure)
      {
         try
         {
            // The head is kept in m_RV, which GetResult returns. gS is then called on it with the
            // target, 0 and null.
            m_RV = BuildLinks(Cynosure);
            m_RV.gS(m_Target, 0, null);
            return m_RV;
         }
         catch (Exception)
         {
            throw;
         }
      }

      private void ApplyLimits(ChainPlan R, PlanNode<QueryContext> Cynosure)
      {
         // When ArgumentChecks.b on the target's uu().Ja() is true, the offset is fixed at 1.
         // Otherwise it comes from the statement's StartPosition().
         int offset = ArgumentChecks.b(m_Target.uu().Ja()) ? 1 : GetFirstIndex(Cynosure);
         int limit = GetSecondIndex(Cynosure);
         int Reverse = ExecutionOptions.DefaultDepth;
         int InvertedPageSize = m_Target.uu().Jz().D();

         // The limit comes from EndPosition(), and the third value is
         // ExecutionOptions.DefaultDepth. The four values are applied to the head plan only.
         R.id(offset, limit, Reverse, InvertedPageSize);
      }

      protected virtual ChainPlan BuildLinks(PlanNode<QueryContext> Cynosure)
      {
         // At least one name is expected, since vis[0] is read unconditionally.
         IList<ObjectName> vis = m_Target.JE(0);
         ObjectName vi = vis[0];
         DerivedTableNode FHead = vi.U();

         // The first plan always uses JoinMode.Sum.
         ChainPlan rV = NewPlan(Cynosure.GetSchema(), Cynosure.GetOwner(), vi, JoinMode.Sum);
         ChainPlan fs = rV;

         for (int pos = 1; pos < vis.Count; ++pos)
         {
            // Each later plan takes its mode from j() on the previous name's U() table. Example:
            // names A, B, C give A with Sum, then B with A's mode, then C with B's mode, each
            // attached to the one before through xB.
            JoinMode Mode = FHead.j();
            ObjectName FHigh = vis[pos];
            ChainPlan liTerrain = NewPlan(Cynosure.GetSchema(), Cynosure.GetOwner(), FHigh, Mode);
            fs.xB(liTerrain);
            fs = liTerrain;
            FHead = FHigh.U();
         }

         ApplyLimits(rV, Cynosure);
         return (rV);
      }

      protected virtual int GetFirstIndex(PlanNode<QueryContext> Cynosure)
      {
         // The schema is cast to ColumnNode, so a schema of any other type throws
         // InvalidCastException. GetSecondIndex does the same.
         ColumnNode rf = (ColumnNode)Cynosure.GetSchema();
         int offset = rf.StartPosition();
         return offset;
      }

      protected virtual int GetSecondIndex(PlanNode<QueryContext> Cynosure)
      {
         ColumnNode rf = (ColumnNode)Cynosure.GetSchema();
         int limit = rf.EndPosition();
         return (limit);
      }

      private ChainPlan NewPlan(SqlStatement2 rf, QueryContext rX, ObjectName vi, JoinMode Mode)
      {
         // Plan creation is handed to the callback's CreateStatement.
         ChainPlan RetVal = m_Callback.CreateStatement(rf, rX, vi, Mode);
         return (RetVal);
      }

      protected override ChainPlan VisitSource(PlanNode<QueryContext> Cynosure, QueryContext Args)
      {
         ChainPlan RetVal = BuildPlan(Cynosure);
         return (RetVal);
      }

      protected override ChainPlan VisitDirect(INode<QueryContext> Node, QueryContext Args)
      {
         ChainPlan RetVal = null;
         return RetVal;
      }

      protected override void Initialize(QueryContext rX)
      {
      }
   }

   /// <summary>
   /// Rewrites a query whose select items are all single-argument COUNT or SUM calls into an outer
   /// query over a copy of it. The copy's select list is reduced to one COUNT call, and the end
   /// comparison is re-expressed over a COUNT column.
   /// </summary>
   internal sealed class SumCountRewriter : SliceRewriterBase
   {
      public SumCountRewriter(QueryTree syO, ICacheStore Store) : base(syO, Store)
      {
      }
      // STATIC CONSTANTS
      private static string SumName = "SUM";
      private static string CountName = "COUNT";
      /// <summary>
      /// Holds calls accepted by CollectAggregate for which U(Match) was true. The checks fill it
      /// as a side effect, and nothing in this class clears it, so entries build up across Rewrite
      /// calls on the same instance.
      /// </summary>
      private ItemList2<FunctionCall> m_Collected = new ItemList2<FunctionCall>();

      private FunctionCall CreateCountCall()
      {
         BufferList<Expression> CloneData = new BufferList<Expression>();
         // COUNT gets one ArgumentPlaceholder argument, and each call builds a new FunctionCall.
         CloneData.Add(new ArgumentPlaceholder());

         FunctionCall RetVal = new FunctionCall(CountName, CloneData);

         return RetVal;
      }

      private FunctionCall CountCall()
      {
         FunctionCall RetVal = CreateCountCall();
         return (RetVal);
      }

      private bool IsIntegerLiteral(Expression Arg, bool fAllowEAChild)
      {
         // True only when Nx() is non-null and its f() is 11. When fAllowEAChild is set, Ck(-1000)
         // must also be 1, so the flag adds a requirement. Example: f() 11 with Ck(-1000) 0 passes
         // with false but fails with true.
         AggregateCall DT = Arg.Nx();
         bool Numeric = DT == null || DT.f() != 11 ||
         (fAllowEAChild && !(DT.Ck(-1000) == 1)) ? false : true;
         bool RetVal;
         if (Numeric)
         {
            RetVal = true;
         }
         else
         {
            RetVal = false;
         }
         return (RetVal);
      }

      private bool CollectAggregate(Expression cd)
      {
         ColumnMatch Match = V(cd);
         bool RetVal;
         if (Match == null)
         {
            RetVal = false;
         }
         else if (NameUtil.O(Match.Sg(), CountName) || NameUtil.O(Match.Sg(), SumName))
         {
            // The cast assumes a match named COUNT or SUM is a FunctionCall. The call needs
            // exactly one argument, and that argument must pass IsIntegerLiteral with the stricter
            // flag.
            BufferList<Expression> Args = ((FunctionCall)cd).b();
            if (Args == null || Args.L() != 1 ||
               (!IsIntegerLiteral(Args.w(0), true)))
            {
               RetVal = false;
            }
            else
            {
               // Calls for which U(Match) is false are still accepted but not recorded.
               if (this.U(Match))
               {
                  m_Collected.Add((FunctionCall)cd);
               }
               RetVal = true;
            }
         }
         else
         {
            RetVal = false;
         }
         return (RetVal);
      }

      private Comparison RewriteComparison(Condition source)
      {
         Comparison RetVal;
         if (!(source is Comparison))
         {
            RetVal = null;
         }
         else
         {
            Comparison T = (Comparison) source;
            // The left side Qi() is tried first, then the right side Qg(). The aggregate side
            // becomes a column over a new COUNT call's U(), and the operator Ql() and the other
            // side are kept. Because CollectAggregate records as it goes, a failed first attempt
            // can still leave an entry in m_Collected.
            if (CollectAggregate(T.Qi()) && IsIntegerLiteral(T.Qg(), false))
            {
               RetVal = new Comparison(new ColumnExpression(CountCall().U()), T.Ql(), T.Qg());
            }
            else if (CollectAggregate(T.Qg()) && IsIntegerLiteral(T.Qi(), false))
            {
               RetVal = new Comparison(T.Qi(), T.Ql(), new ColumnExpression(CountCall().U()));
            }
            else
            {
               RetVal = null;
            }
         }
         return (RetVal);
      }

    protected override QueryBlock Rewrite(QueryTree syO)
    {
      // Any check that fails returns null, meaning no rewrite. The query must be a ColumnNode with
      // no order items and no GetColumns entries.
      QueryBlock query = syO.kk().O().I();
      if (!(query is ColumnNode))
      {
        return (null);
      }

      if (query.GetOrderItems() != null && query.GetOrderItems().L() > 0)
      {
        return (null);
      }

      if (query.GetColumns() != null && query.GetColumns().L() > 0)
      {
        return (null);
      }

      ObjectName syToken = query.NN();
      // Any of these four flags on the query's token rules the rewrite out.
      if (syToken.nX() || syToken.nn() || syToken.nd() || syToken.ni())
      {
        return (null);
      }

      BufferList<Clause> COList = query.NQ();

      if (COList.L() == 0)
      {
        return (null);
      }

      // Every select item must be accepted. One failure abandons the rewrite, though items
      // accepted before it stay recorded.
      foreach (Clause C in COList)
      {
        if (!CollectAggregate(C))
        {
          return (null);
        }
      }

      // A missing or non-Comparison end expression, or one whose sides do not fit, abandons the
      // rewrite.
      Comparison Begin = RewriteComparison(((ColumnNode)query).GetEndExpression());

      if (Begin == null)
      {
        return (null);
      }

      // At least one accepted aggregate must also have satisfied U(Match), counting entries from
      // both the select list and the comparison.
      if (m_Collected.GetLength() == 0)
      {
        return (null);
      }

      ColumnNode NewContents = (ColumnNode)(query.Clone());

      // The new token is built from query.t(), points at the inner copy through CS, and keeps the
      // original token's name X() through Cg.
      ObjectName SyToken = ObjectName.U(query.t()).CS(NewContents).Cg(query.NN().X()).QT();

      BufferList<Clause> CloneData = new BufferList<Clause>();
      foreach (Clause deq in query.NQ())
      {
        // Each outer item is a column of the new token using a new COUNT call's U() together with
        // the original item's U().
        Clause Opp = new ColumnExpression(SyToken, CountCall().U(), deq.U());
        CloneData.Add(Opp);
      }

      ColumnNode Outer = (ColumnNode)(query.Clone());
      Outer.P(null);

      BufferList<Clause> CountList = new BufferList<Clause>();
      CountList.Add(CountCall());

      // Both copies get P(null). The inner copy's select list then becomes the single COUNT call.
      NewContents.P(null);
      NewContents.ua(CountList);

      Outer.uv(SyToken);
      // The outer query reads from the inner copy through the new token and filters with the
      // rewritten comparison.
      Outer.uF(Begin);
      Outer.ua(CloneData);

      return (Outer);
    }
   }

   /// <summary>
   /// Rewrites a single-table query whose select items are all MIN, or all MAX, over one column.
   /// The inner copy is sorted on that column with a start expression of 1, and a wrapper reapplies
   /// the same aggregate.
   /// </summary>
   internal sealed class MinMaxRewriter : SliceRewriterBase
   {
    private ItemList2<FunctionCall> m_Collected = new ItemList2<FunctionCall>();

    public MinMaxRewriter(QueryTree syO, ICacheStore Store) : base(syO, Store)
    {
    }

    private bool CollectMinMax(Expression Candidate)
    {
      ColumnMatch Match = V(Candidate);
      bool RetVal;
      if (Match == null)
      {
        return false;
      }
      else if (NameUtil.O(Match.Sg(), MinName) || NameUtil.O(Match.Sg(), MaxName))
      {
        BufferList<Expression> Args = ((FunctionCall)Candidate).b();
        // Accepted calls need exactly one argument, and it must be a ColumnExpression.
        if (Args == null || Args.L() != 1 ||
           (!(Args.w(0) is ColumnExpression)))
        {
          RetVal = false;
        }
        else
        {
          // Unlike SumCountRewriter, calls are recorded only when U(Match) is false. Accepted
          // calls with U true do not take part in the rewrite.
          if (!this.U(Match))
          {
            m_Collected.Add((FunctionCall)Candidate);
          }
          RetVal = true;
        }
      }
      else
      {
        RetVal = false;
      }
      return (RetVal);
    }

    protected override QueryBlock Rewrite(QueryTree syO)
    {
      QueryBlock query = syO.kk().O().I();
      // Any failed check returns null, meaning no rewrite. Besides the shape checks shared with
      // SumCountRewriter, the query must have no end expression and exactly one entry in D().
      if (!( query is ColumnNode))
      {
        return (null);
      }

      if (query.GetOrderItems() != null && query.GetOrderItems().L() > 0)
      {
        return (null);
      }

      if (query.GetColumns() != null && query.GetColumns().L() > 0)
      {
        return (null);
      }

      ColumnNode QData = (ColumnNode)query;
      if (QData.GetEndExpression() != null)
      {
        return (null);
      }

      BufferList<ObjectName> TL = QData.D();
      if (TL == null || TL.L() != 1)
      {
        return (null);
      }

      ObjectName syToken = query.NN();
      if (syToken.nX() || syToken.nn() || syToken.nd() || syToken.ni())
      {
        return (null);
      }

      BufferList<Clause> COList = query.NQ();
      foreach (Clause deq in COList)
      {
        if (!CollectMinMax(deq))
        {
          return (null);
        }
      }

      ColumnExpression MorM = null;
      FunctionCall Root = null;

      BufferList<Clause> SelectList = null;

      foreach (FunctionCall Node in m_Collected)
      {
         BufferList<Expression> args = Node.b();
         if (args == null || args.L() > 1)
         {
            return (null);
         }

         Expression Arg = args.w(0);
         if (!(Arg is ColumnExpression))
         {
            return (null);
         }

         ColumnExpression var = (ColumnExpression)Arg;
         if (MorM == null)
         {
            MorM = var;
            Root = Node;
         }
         else if (!NameUtil.O(MorM.D(), var.D()) || !NameUtil.O(((Clause)Root).D(), ((Clause)Node).D()))
         {
            return (null);
         }

         // Each inner select item is a column over a copy of the token from NB(), named by var.D()
         // and the call's U().
         Clause op = new ColumnExpression((ObjectName)syToken.NB(), var.D(), Node.U());
         if (SelectList == null)
         {
            SelectList = new BufferList<Clause>();
         }
         SelectList.Add(op);
      }

      // Null when nothing was recorded, including when every accepted call had U(Match) true.
      if (MorM == null)
      {
        return (null);
      }

      bool IsMin = NameUtil.O(((Clause)Root).D(), MinName);

      ColumnNode NewQuery = (ColumnNode)query.Clone();
      NewQuery.ua(SelectList);

      Clause ColExpr = new ColumnExpression((ObjectName)syToken.NB(), MorM.D());
      // MIN sorts the column with SliceMode.Ascending and MAX with SliceMode.Descending. The start
      // expression 1 is set next.
      SortKey NewCFunc = new SortKey(ColExpr, IsMin ? SliceMode.Ascending : SliceMode.Descending, true, false);
      BufferList<SortKey> NewValueExpList = new BufferList<SortKey>();
      NewValueExpList.Add(NewCFunc);
      NewQuery.Bind(NewValueExpList);
      NewQuery.SetStartExpression(new ParameterExpression(ValueKind.Integer, "1"));

      BufferList<Clause> NewColValList = new BufferList<Clause>();
      foreach (Clause Val in SelectList)
      {
        BufferList<Expression> CloneData = new BufferList<Expression>();
        CloneData.Add(new ColumnExpression(Val.U()));
        // The wrapper reapplies the same aggregate to each inner item through a column over
        // Val.U().
        FunctionCall NewNode = new FunctionCall(IsMin ? MinName : MaxName, CloneData);
        NewColValList.Add(NewNode);
      }

      // The wrapper's token points at the sorted inner copy and keeps the original token's name.
      ObjectName NewToken = ObjectName.q(NewQuery).Cg(syToken.X()).A();
      ColumnNode Wrapper = new ColumnNode(query.V());
      Wrapper.uv(NewToken);
      Wrapper.ua(NewColValList);

      return (Wrapper);
    }

    protected override global::IPlanNode CreatePlan(BaseExecModel BW, QueryTree syO, bool FeedBack)
    {
      PlanOwner rT = syO.kk();
      // The plan kind from EvaluateQuery decides the path. Unsupported gives null. A PassThrough
      // plan must pass the AggregateStep check c() before falling through to the base plan. Any
      // other kind goes straight to the base.
      IPlanTree Integration = BW.EvaluateQuery(syO);
      PlanKind Entity = Integration.TN();
      ILogger Changes;
      switch (Entity)
      {
        case PlanKind.PassThrough:
          Changes = QueryExecModel.GetTracer(syO);
          AggregateStep A =new AggregateStep(rT.O().H(), BW.GetConnection(), BW.GetCacheSettings(), Changes);
          A.D(Integration, false);
          // The tracer records the evaluated plan together with A.V() before the c() check.
          Changes.Tu(Integration, A.V());
          if (!A.c())
          {
            return (null);
          }
          else
          {
            break;
          }
        case PlanKind.Unsupported:
          return (null);
        default:
          {
            return base.CreatePlan(BW, syO, FeedBack);
          }
      }
      global::IPlanNode RetVal = base.CreatePlan(BW, syO, FeedBack);
      return RetVal;
    }
    private static string MinName = "MIN";
    private static string MaxName = "MAX";
    }

    internal sealed class DelegatingRewriter : SliceRewriterBase
    {
        public DelegatingRewriter(IRewriter Wrapper, QueryTree syO, ICacheStore Store) : base(syO, Store)
        {
        m_Wrapper = Wrapper;
        }

        private IRewriter m_Wrapper;
      protected override QueryBlock Rewrite(QueryTree syO)
      {
        // Rewriting is handed entirely to the wrapped rewriter's e.
        QueryBlock RetVal = m_Wrapper.e(syO);
        return (RetVal);
      }

      protected override global::IPlanNode CreatePlan(BaseExecModel BW, QueryTree syO, bool FeedBack)
      {
         // The caller's FeedBack is not used; the wrapped rewriter's xQ() is passed in its place.
         global::IPlanNode RetVal = base.CreatePlan(BW, syO, m_Wrapper.xQ());
         return (RetVal);
      }
   }
}
