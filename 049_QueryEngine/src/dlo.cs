/*
 * Builds and binds the nodes of a query filter tree. LogicalFilter nodes fix an AND/OR result
 * early once enough of their inputs are known. Column nodes get their value in one of two ways: by
 * binding to a parameter or literal source, or by reading a row at a stored index. ColumnProxy
 * nodes stand in for another column and read from a row collection handed to them. FilterWalker
 * registers its proxies in a ColumnProxyTable during Bind, passes rows to them in ApplyRows, and
 * in VisitAll swaps matching leaf nodes for proxies; VisitAll needs Bind to have run first,
 * because ApplyRows only creates an empty table. SynchronizedTable is a Hashtable whose writes go
 * through a synchronized view of itself, while reads go to the table directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine
{
    /// <summary>
    /// Base for filter nodes built from an expression; subclasses supply ResultType, and the
    /// descriptor built here names the node with its alias, or an empty string when there is none.
    /// </summary>
    internal abstract class FilterNodeBase : NodeBase, IFilterNode, ColumnRef2, IRelation, IMatcher, IValue
    {
        /// <summary>
        /// The expression the node was built from, handed back unchanged by GetSource.
        /// </summary>
        private Expression source;

        public abstract Binding ResultType();

        public FilterNodeBase (String p_Name, IRelation p_Parent, Expression p_Op) : base (p_Name, p_Parent)
        {
            // Initialize runs before the field is assigned, so anything it reaches through
            // GetSource during that call sees null.
            Initialize (p_Op);
            source = p_Op;
        }

        protected override ColumnMetadata BuildColumnInfo (int p_Action, int p_RefType)
        {
            String pv = GetAliasName ();
            if (pv == null) pv = "";
            // The alias fills two slots of the descriptor; the remaining arguments are the same
            // for every filter node.
            ColumnMetadata p = new ExtendedDescriptor (p_Action, "", "", pv, pv, GetName (),
                GetFullName (), 3, 0, 1, 0, 0, false, false, false, true, true, false, false, null, null, null);
            return p;
        }

        public Expression GetSource ()
        {
            Expression v = source;
            return v;
        }
    }

    /// <summary>
    /// AND/OR node whose result type and alias come from the binding given at construction.
    /// </summary>
    internal class LogicalFilter : FilterNodeBase, IRelation, IMatcher
    {
        private Connective operatorKind;
        private bool nullable;
        private Binding binding;

        public LogicalFilter (BinaryExpression p_Expression, IRelation p_Parent, Binding p_Column, bool p_Null) : base ("LOGICAL", p_Parent, p_Expression)
        {
            // The connective is read from the expression once, so later changes to the expression
            // do not affect this node.
            operatorKind = p_Expression.GetConnective ();
            binding = p_Column;
            // Folded into ContainsNulls so the node can report nulls even when its base reports
            // none.
            nullable = p_Null;
        }

        public override Binding ResultType ()
        {
            Binding v = binding; return v;
        }

        public Connective GetOperatorKind () { Connective v = operatorKind; return v; }

        /// <summary>
        /// A result is fixed early when both sides are known, or when one known side cannot change
        /// the outcome: True under OR, False under AND. In every other case the result stays unset.
        /// </summary>
        public override void Resolve (ExecutionContext p_Context)
        {
            base.Resolve (p_Context);
            IValue lv = GetLeft ().GetResultOrNull ();
            IValue pv = GetRight ().GetResultOrNull ();
            if (lv != null || pv != null){
                if (lv != null && pv != null){
                    SetResult (Combine (lv, pv));
                }else{
                    // Worked cases: Or with left True and right unset yields True; And with left
                    // True and right unset leaves the result unset, since True alone cannot decide
                    // AND.
                    IValue av = lv != null ? lv : pv;
                    // && binds tighter than ||, so this reads as (Or and True) or (And and False).
                    if (GetOperatorKind () == Connective.Or && av.Equals (BooleanValue.True) || GetOperatorKind () == Connective.And && av.Equals (BooleanValue.False)){
                        SetResult (av);
                    }
                }
            }
        }

        protected override IValue Combine (IValue pv, IValue av){
            IValue v;
            // BooleanValue.LogicalAnd holds the OR truth table and LogicalOr the AND one, so each
            // connective takes the other's name here.
            if (GetOperatorKind () == Connective.Or) v = BooleanValue.LogicalAnd (pv, av);
            else if (GetOperatorKind () == Connective.And) v = BooleanValue.LogicalOr (pv, av);
            else{
                // Any connective other than Or or And fails the assertion; if execution continues,
                // the result is Unknown.
                AssertHelper.Assert (false, "Not expected logical operator " + operatorKind);
                v = BooleanValue.Unknown;
            }
            return v;
        }

        protected override IValue CombineWrapper (IValue pv, IValue av)
        {
            // Passes straight through to Combine with no extra handling.
            IValue v = Combine (pv, av);
            return v;
        }

        public override bool ContainsNulls ()
        {
            bool v = base.ContainsNulls () || nullable;
            return v;
        }

        public override bool IsConstantValue ()
        {
            // Reports a constant value whatever its children are.
            bool v = true;
            return v;
        }

        public override bool HasAlias ()
        {
            // True whenever a binding exists, even when GetAliasName returns null because the
            // binding has no field.
            bool v = binding != null || base.HasAlias ();
            return v;
        }

        public override String GetAliasName ()
        {
            // Null at the first missing step: no binding, or a binding without a field.
            String v = binding == null ? null :
                binding.GetField () == null ? null :
                binding.GetField ().GetAlias ();
            return v;
        }
    }

    internal class FilterWalker
    {
        private TypedList<ColumnProxy> proxies;
        private ColumnProxyTable proxyTable;

        public FilterWalker (TypedList<ColumnProxy> proxies) { this.proxies = proxies; }

        /// <summary>
        /// Walks depth first; only nodes whose child list is null are looked up, so a node with an
        /// empty but non-null list is neither descended into nor replaced. Every child must be an
        /// IRelation for the cast to succeed.
        /// </summary>
        private void ReplaceProxies (IRelation node)
        {
            if (node.GetChildren () != null)
            {
                using (Cursor2<ColumnRef2> children = node.GetChildren ().CreateEnumerator ())
                {
                    while (children.MoveNext ()) ReplaceProxies ((IRelation)children.Current);
                }
            }
            else{
                ColumnRef2 b = proxyTable.FindProxy (node);
                // A matching node with no parent is left in place, because only its parent can
                // swap it out.
                if (b != null && node.GetParent () != null && (node is ColumnRef2))
                    node.GetParent ().ReplaceChild ((ColumnRef2)node, b);
            }
        }

        public void Bind (ExecutionContext context)
        {
            if (proxyTable == null) proxyTable = new ColumnProxyTable ();
            using (Cursor2<ColumnProxy> items = proxies.CreateEnumerator ())
            {
                while (items.MoveNext ())
                {
                    ColumnProxy v = items.Current;
                    // AddProxy uses Swap, so a later proxy with the same key displaces an earlier
                    // one in the table; each proxy is still bound to the context.
                    proxyTable.AddProxy (v);
                    v.BindTo (context);
                }
            }
        }

        public void ApplyRows (IRowVisitor rows)
        {
            // Creates the table if needed but adds nothing to it. Until this runs, every proxy's
            // GetRowValue returns Null.
            if (proxyTable == null) proxyTable = new ColumnProxyTable ();
            using (Cursor2<ColumnProxy> items = proxies.CreateEnumerator ())
            {
                while (items.MoveNext ()) items.Current.SetCollection (rows);
            }
        }

        public TypedList<ColumnProxy> GetNodes () { TypedList<ColumnProxy> v = proxies; return v; }

        public void VisitAll (TypedList<IRelation> nodes) {
            // Each entry is the root of its own recursive walk, visited in index order.
            for (int i = 0; i < nodes.CountItems (); i++) {
                IRelation v = nodes.GetAt (i);
                ReplaceProxies (v);
            }
        }
    }

    /// <summary>
    /// Leaf column node. Most predicates (constant, nulls, grouped, ordered, windowed and so on)
    /// defer to the parent and are false when there is none.
    /// </summary>
    internal abstract class ColumnNodeBase : Record, ColumnRef2, IRelation, IMatcher, IValue
    {
        private IRelation parent;
        private IValue value;
        private ExpressionBase sourceColumn;
        private String columnName;
        private String fullName;
        private String aliasName;
        private QueryField typeInfo;
        private ColumnMetadata columnInfo;
        private ExpressionBase sourceRef;
        private QueryBinder.ColumnDictionary.ColumnEntry columnEntry;

        public abstract void CopyFrom (Record p_Prior);
        public abstract TextBuilder AppendPath (TextBuilder p_Buf);
        protected abstract ColumnNodeBase CloneEmpty ();
        public abstract void Reset ();

        /// <summary>
        /// Minus one marks an index or depth as not yet set; rowIndex, ordinal and valueIndex are
        /// each checked against that elsewhere.
        /// </summary>
        private int rowIndex = -1;
        private int ordinal = -1;
        private int valueIndex = -1;
        private bool bound = false;
        private bool pseudo = false;
        private int depth = -1;

        protected ColumnNodeBase (ExpressionBase p_SourceRef, ExpressionBase p_SourceColumn, String p_Column, QueryField p_Type, String p_FullName, String p_Alias, IRelation p_Parent)
        {
            sourceColumn = p_SourceColumn;
            sourceRef = p_SourceRef;
            columnName = p_Column;
            typeInfo = p_Type;
            fullName = p_FullName;
            // Alias precedence: the explicit alias, else the type's alias, else null.
            aliasName = p_Alias == null ? p_Type == null ? null : p_Type.GetAlias () : p_Alias;
            parent = p_Parent;
        }

        public Record CloneBound ()
        {
            // Keeps this node's current depth and column entry.
            Record v = CloneWith (depth, columnEntry);
            return v;
        }

        public Record CloneWith (int p_Depth, QueryBinder.ColumnDictionary.ColumnEntry p_Entry)
        {
            // The clone gets value, indexes and source reference from this node, and depth and
            // entry from the arguments. columnInfo and the bound flag are not copied, so the clone
            // binds afresh on its next BindTo.
            ColumnNodeBase v = CloneEmpty ();
            v.value = value;
            v.ordinal = ordinal;
            v.valueIndex = valueIndex;
            v.rowIndex = rowIndex;
            v.sourceRef = sourceRef;
            v.depth = p_Depth;
            v.columnEntry = p_Entry;
            Record s = v;
            return s;
        }

        private ColumnMetadata CreateColumnMetadata (String p_Name, int p_DataType, int p_Size)
        {
            // Metadata built here carries action -1 and empty schema, catalog, alias and table
            // slots.
            ColumnMetadata v = new ExtendedDescriptor (-1, "", "", "", "", p_Name, GetFullName (),
                p_DataType, 0, p_Size, 0, 0, false, false, false, true, true, false, false, null,
                null, null);
            return v;
        }

        public void Initialize (Object p_Attribute) { }

        public bool IsSourceOf (Object p_B)
        {
            // Compares by reference, not by value.
            bool v = p_B != null && (object)sourceRef == p_B;
            return v;
        }

        public bool IsAnySourceOf (TypedList<Object> pv)
        {
            bool v = false;
            if (pv != null)
            {
                using (Cursor2<Object> items = pv.CreateEnumerator ())
                {
                    while (items.MoveNext ())
                    {
                        // Stops at the first match; a null list gives false.
                        if (IsSourceOf (items.Current)) { v = true; break; }
                    }
                }
            }
            return v;
        }

        public bool HasColumnRef () { bool v = ColumnRefHelper.IsColumnRef (sourceColumn); return v; }

        public ExpressionBase GetSourceRef () { ExpressionBase v = sourceRef; return v; }

        public void SetParent (IRelation p_Parent) { parent = p_Parent; }

        protected void SetColumnName (String p_Column) { columnName = p_Column; }

        public void SetType (QueryField p_T)
        {
            typeInfo = p_T;
            // The alias changes only when the new type carries a non-empty alias; otherwise the
            // previous alias is kept.
            if (p_T != null && p_T.GetAlias () != null && p_T.GetAlias ().Length > 0)
                aliasName = p_T.GetAlias ();
        }

        public String GetColumnName () { String v = columnName; return v; }

        public QueryField GetTypeInfo () { QueryField v = typeInfo; return v; }

        public String GetFullName () { String v = fullName; return v; }

        public String GetAliasName () { String v = aliasName; return v; }

        public virtual bool IsConstantValue ()
        {
            bool v = GetParent () != null && GetParent ().IsConstantValue ();
            return v;
        }

        public virtual bool ContainsNulls ()
        {
            bool v = GetParent () != null && GetParent ().ContainsNulls ();
            return v;
        }

        public bool HasAliasValue ()
        {
            bool v = GetParent () != null && GetParent ().HasAliasValue ();
            return v;
        }

        public virtual bool HasSource ()
        {
            bool v = sourceColumn != null;
            return v;
        }

        public bool IsGrouped ()
        {
            bool v = GetParent () != null && GetParent ().IsGrouped ();
            return v;
        }

        public bool IsAggregate ()
        {
            bool v = GetParent () != null && GetParent ().IsAggregate ();
            return v;
        }

        public bool IsOrdered ()
        {
            bool v = GetParent () != null && GetParent ().IsOrdered ();
            return v;
        }

        public void ApplyOptions (IRowPlan p_Plan)
        {
        }

        public bool IsWindowed ()
        {
            bool v = GetParent () != null && GetParent ().IsWindowed ();
            return v;
        }

        public virtual IRelation GetParent () { IRelation v = parent; return v; }

        public Object GetValue ()
        {
            // Requires value to be set first, by BindTo or by GetRowValue on a sourceless node.
            Object v = value.GetValue ();
            return v;
        }

        public void ClearValue (Object p_Value) { }

        public void SetValue (Object p_Value)
        {
            // Does nothing while no value is held.
            if (value != null) value.SetConvertedValue (p_Value);
        }

        public virtual void BindTo (ExecutionContext p_Context)
        {
            // The bound flag makes binding happen once; later calls, even with another context,
            // change nothing.
            if (!bound)
            {
                if (HasSource ())
                {
                    bool strictDates = p_Context.GetComparerSource ().UseStrictDates ();
                    if (HasColumnRef ())
                    {
                        // Parameter source: the value and metadata come from the named parameter,
                        // and the metadata size is the length of the constant's text.
                        ColumnRef parameterRef = (ColumnRef)sourceColumn;
                        String parameterName = parameterRef.GetParameterName ();
                        DataValue parameter = p_Context.GetComparerSource ().GetParameter (parameterName);
                        ConstantValue2 constant = new ConstantValue2 (parameter.GetValue (), parameter.ToText (), parameter.GetPrecision (), strictDates);
                        value = constant;
                        String text = constant.ToString ();
                        columnInfo = CreateColumnMetadata (parameter.GetName (), parameter.GetPrecision (), text.Length);
                    }
                    else
                    {
                        // Literal source: null renders as "<null>". When the full name is empty
                        // the text becomes the column name, so text "abc" gives a column named
                        // "abc" of size 3.
                        ColumnMeta meta = sourceColumn.GetMeta ();
                        String text = meta.ToText ("<null>");
                        value = CreateValue (meta, text, strictDates);
                        String name = GetFullName ();
                        if (name == null || name.Length == 0) name = text;
                        columnInfo = CreateColumnMetadata (name, meta.GetDataType (), text.Length);
                    }
                }
                // Once set, pseudo stays set; a node without a source gets no metadata here and
                // keeps its previous flag, yet is still marked bound.
                pseudo = pseudo || columnInfo != null && IdentifierComparer.NamesEqual (columnInfo.GetFacetValue ("IsPseudoColumn"), "true");
                bound = true;
            }
        }

        public static IValue CreateValue (ColumnMeta p_Meta, String p_Text, bool p_StrictDates)
        {
            ValueKind kind = p_Meta.GetKind ();
            int dataType = p_Meta.GetDataType ();
            IValue v;
            // Chooses the value by kind. Boolean, DateTime and Number keep a null raw value as
            // null, and the strict-date flag reaches only the date-text path. A raw CLR DateTime
            // is wrapped in DateTimeValue first.
            if (kind == ValueKind.Boolean)
                v = new ConstantValue2 (p_Meta.GetRawValue () == null ? null : (object)p_Meta.ToBoolean (false), p_Text, dataType, false);
            else if (kind == ValueKind.DateTime)
            {
                Object raw = p_Meta.GetRawValue ();
                if (raw is DateTime)
                {
                    raw = new DateTimeValue ((DateTime)raw);
                    v = new ConstantValue2 (raw, p_Text, dataType, false);
                }
                else
                    v = new ConstantValue2 ((object)(p_Meta.GetRawValue () == null ? null : p_Meta.ToDateText (null)), p_Text, dataType, p_StrictDates);
            }
            else if (kind == ValueKind.Number)
                v = new ConstantValue2 (p_Meta.GetRawValue () == null ? null : p_Meta.ToNumber ((object)0d), p_Text, dataType, false);
            else if (kind == ValueKind.Null)
                v = ConstantValue2.Null;
            else if (kind == ValueKind.String)
                v = new ConstantValue2 ((object)p_Meta.ToText (null), p_Text, dataType, false);
            else
                v = new ConstantValue2 (p_Meta.GetRawValue (), p_Text, dataType, false);
            return v;
        }

        public virtual IValue GetRowValue (IRowVisitor p_Row)
        {
            IValue v;
            // Pseudo columns, and sourceless columns with no row index, read as Null. A sourceless
            // column otherwise reads the row at rowIndex and caches it in value; a sourced column
            // returns its bound value.
            if (IsPseudo () && rowIndex < 0) v = ConstantValue2.Null;
            else if (!HasSource () && rowIndex < 0) v = ConstantValue2.Null;
            else
            {
                if (!HasSource ()) value = p_Row.GetAt (rowIndex);
                v = value;
            }
            return v;
        }

        public virtual IValue GetIndexedValue (IRowVisitor p_Row)
        {
            // Returns null instead of throwing: with ordinal 3 and a row of count 3, the ordinal
            // is out of range and the result is null.
            IValue v = ordinal < 0 || p_Row == null || p_Row.Count <= ordinal ? null : p_Row.GetAt (ordinal);
            return v;
        }

        public virtual int CompareTo (IValue p_L, ComparerSource p_C)
        {
            // Both null gives 0; only this value null gives -2147483647; only the argument null
            // gives int.MaxValue; otherwise the value does the comparison.
            int v = value == null ? p_L == null ? 0 : -2147483647 : p_L == null ? int.MaxValue : value.CompareValues (p_L, p_C);
            return v;
        }

        public void SetRowIndex (int p_Index) { rowIndex = p_Index; }

        public int GetRowIndex () { int v = rowIndex; return v; }

        public void SetOrdinal (int p_Ordinal) { ordinal = p_Ordinal; }

        public int GetOrdinal () { int v = ordinal; return v; }

        public void SetValueIndex (int p_Index)
        {
            // With a parent, the index goes to the parent and this node's own valueIndex stays as
            // it was.
            if (GetParent () != null)
                GetParent ().SetValueIndex (p_Index);
            else valueIndex = p_Index;
        }

        public int GetValueIndex () { int v = valueIndex; return v; }

        public bool HasNoValue () { bool v = value == null || value.IsNull (); return v; }

        public int GetDataType () { int v = value == null ? ValueBase.DataTypeKind.Empty.GetCode () : value.GetTypeCode (); return v; }

        /// <summary>
        /// -99 stands for no value held.
        /// </summary>
        public virtual int GetKind () { int v = value == null ? -99 : value.GetFormatCode (); return v; }

        public virtual void ReplaceChild (ColumnRef2 p_Old, ColumnRef2 p_New) { }

        public virtual TypedList<ColumnRef2> GetChildren () { TypedList<ColumnRef2> v = null; return v; }

        /// <summary>
        /// Checks run in order: parameter references match by parameter name; a sourced node never
        /// matches a sourceless one; sourced nodes are bound, which is a side effect, and then
        /// compared by value; sourceless nodes must share column name and type alias before
        /// AliasedExpression decides. Non-Record nodes are matched by name first.
        /// </summary>
        public bool IsEquivalent (IRelation pv, ExecutionContext g)
        {
            bool v;
            if (pv is Record)
            {
                Record dv = (Record)pv;
                if (HasColumnRef () || dv.HasColumnRef ())
                {
                    if (HasColumnRef () && dv.HasColumnRef ())
                    {
                        ColumnRef mine = (ColumnRef)GetSourceColumn ();
                        ColumnRef theirs = (ColumnRef)dv.GetSourceColumn ();
                        v = IdentifierComparer.NamesEqual (mine.GetParameterName (), theirs.GetParameterName ());
                    }
                    else v = false;
                }
                else if (HasSource () ^ dv.HasSource ())
                    v = false;
                else if (HasSource ())
                {
                    BindTo (g);
                    dv.BindTo (g);
                    v = CompareTo (dv, g.GetComparerSource ()) == 0;
                }
                else if (!(IdentifierComparer.NamesEqual (GetColumnName (), dv.GetColumnName ()) &&
                    IdentifierComparer.NamesEqual (GetTypeInfo ().GetAlias (), dv.GetTypeInfo ().GetAlias ())))
                    v = false;
                else
                    v = AliasedExpression.AreEqual (this, pv, g);
            }
            else if (!IdentifierComparer.NamesEqual (GetName (), pv.GetName ()))
                v = false;
            else
                v = AliasedExpression.AreEqual (this, pv, g);
            return v;
        }

        /// <summary>
        /// Column leaves hold no resolved result, so Resolve-style folding in parents always sees
        /// null from them.
        /// </summary>
        public void SetResult (IValue lv) { }
        public IValue GetResultOrNull () { IValue v = null; return v; }

        public String GetName () { String v = GetColumnName (); return v; }

        public ExpressionBase GetSourceColumn () { ExpressionBase v = sourceColumn; return v; }

        public IRelation[] GetChildArray () {
            // A single-element array holding the node itself.
            IRelation[] ccv = new IRelation[1];
            ccv[0] = this;
            IRelation[] v = ccv;
            return v;
        }

        public virtual ColumnMetadata CreateColumnInfo (int pv, int p_Index)
        {
            // Needs columnInfo, which only BindTo or Rebind sets.
            ColumnMetadata v = ExtendedDescriptor.FromDescriptor (pv, columnInfo.GetSchemaName (), columnInfo.GetCatalogName (),
                columnInfo.GetDisplayName (), columnInfo.GetTableName (), columnInfo);
            return v;
        }

        public void Rebind (int pv, ColumnMetadata p_Md) {
            // A "*" column takes its name and full name from the metadata's table name.
            if (IdentifierComparer.NamesEqual (GetColumnName (), "*")){
                columnName = p_Md.GetTableName ();
                fullName = p_Md.GetTableName ();
            }
            rowIndex = pv;
            String Dv = GetAliasName ();
            String En;
            // Placeholders, and aliases starting with that fixed prefix, take column name, schema
            // and catalog from the metadata; other nodes use the type's column name and their own
            // alias.
            if ((this is QueryBinder.PlaceholderExpression) || !IdentifierComparer.IsNullOrEmpty (Dv) && Dv.StartsWith ("mq1234567890")){
                columnName = p_Md.GetDisplayName ();
                En = p_Md.GetSchemaName ();
                Dv = p_Md.GetCatalogName ();
            }else{
                En = GetTypeInfo ().GetColumnName ();
                Dv = GetAliasName ();
            }
            // The ordinal in the rebuilt descriptor comes from the metadata, not from the index
            // passed in.
            columnInfo = ExtendedDescriptor.FromDescriptor (p_Md.GetOrdinal (), En, Dv, GetName (), GetFullName (), p_Md);
        }

        public bool IsPseudo () { bool v = pseudo; return v; }

        public void SetPseudo (bool lv)
        { pseudo = lv; }

        public virtual bool IsBoundLiteral () { bool v = false; return v; }

        public int GetDepth () { int v = depth; return v; }

        protected void SetDepth (int pv) { depth = pv; }

        public QueryBinder.ColumnDictionary.ColumnEntry GetColumnInfo () { QueryBinder.ColumnDictionary.ColumnEntry v = columnEntry; return v; }
        public static string ConstantMarker = "@Const@";
    }

    internal class ColumnNode : ColumnNodeBase
    {
        /// <summary>
        /// The column serves as its own source reference, and the pseudo flag is read from its
        /// binding's metadata facet when present.
        /// </summary>
        public ColumnNode (ColumnBase p_Column, IRelation p_Parent, QueryField p_Type) : this ((ExpressionBase)p_Column, p_Column.GetSourceColumn (),
            p_Column.GetColumnName (), p_Type, p_Column.GetFullName (), null, p_Parent)
        {
            ColumnBinding cw = p_Column.GetBinding ();
            if (cw != null) {
                ColumnMetadata pv = cw.GetMetadata ();
                if (pv != null) SetPseudo (IdentifierComparer.NamesEqual (pv.GetFacetValue ("IsPseudoColumn"), "true"));
            }
        }

        /// <summary>
        /// Copies ordinal, value index and pseudo; value and row index are left for CloneWith to
        /// fill.
        /// </summary>
        protected ColumnNode (Record p_Column) : this (p_Column.GetSourceRef (), p_Column.GetSourceColumn (), p_Column.GetColumnName (),
            p_Column.GetTypeInfo (), p_Column.GetFullName (), p_Column.GetAliasName (), p_Column.GetParent ())
        { SetOrdinal (p_Column.GetOrdinal ()); SetValueIndex (p_Column.GetValueIndex ()); SetPseudo (p_Column.IsPseudo ()); }

        protected ColumnNode (ExpressionBase p_SourceRef, ExpressionBase p_SourceColumn, String p_Column, QueryField p_Type,
            String p_FullName, String p_Alias, IRelation p_Parent) : base (p_SourceRef, p_SourceColumn,
                p_Column, p_Type, p_FullName, p_Alias, p_Parent) { }

        /// <summary>
        /// A constant prior is ignored. Equal depths raise an ambiguous-column error; otherwise the
        /// node adopts the prior's depth, name and type. For example, depths 1 and 1 throw, while 1
        /// and 2 adopt depth 2.
        /// </summary>
        public override void CopyFrom (Record p_Prior)
        {
            if (p_Prior.IsConstantValue ())
                return;

            if (GetDepth () == p_Prior.GetDepth ())
            {
                QueryBinder.ThrowAmbiguousColumn (GetColumnName (), GetTypeInfo ());
            }

            SetDepth (p_Prior.GetDepth ());
            SetColumnName (p_Prior.GetColumnName ());
            SetType (p_Prior.GetTypeInfo ());
        }

        protected override ColumnNodeBase CloneEmpty ()
        {
            ColumnNodeBase ab = new ColumnNode (this);
            return ab;
        }

        public override String ToString ()
        {
            string Dv;
            // Produces "<name:type:alias>", and String.Concat renders null parts as empty.
            object[] AE = new object[7];
            AE[0] = "<";
            AE[1] = GetColumnName ();
            AE[2] = ":";
            AE[3] = GetTypeInfo ();
            AE[4] = ":";
            AE[5] = GetAliasName ();
            AE[6] = ">";
            Dv = String.Concat (AE);
            return Dv;
        }

        public override TextBuilder AppendPath (TextBuilder p_Buf)
        {
            TextBuilder v;
            // With alias t and column id, and names needing no escaping, the path reads
            // "[t].[id]"; without an alias, just "[id]".
            if (!IdentifierComparer.IsNullOrEmpty (GetAliasName ())){
                p_Buf = AppendBracketed (p_Buf, GetAliasName ()).Append (".");
            }
            v = AppendBracketed (p_Buf, GetColumnName ());
            return v;
        }

        public override void Reset () { }

        public static TextBuilder AppendBracketed (TextBuilder p_Buf, string p_Column)
        {
            p_Column = IdentifierQuoter2.Escape (p_Column, "[", "]");
            p_Buf.Append ("[").Append (p_Column).Append ("]");

            TextBuilder ab = p_Buf;
            return ab;
        }
    }

    // A column that stands in for another column and reads its value
    // from a row collection set on it.
    internal class ColumnProxy : ColumnNode
    {
        private Record wrapped;
        private IRowVisitor rows;

        /// <summary>
        /// The base constructor copies the wrapped node's fields, including its parent. The old
        /// parent is read before the wrapped node is reparented to the proxy, and then the old
        /// parent's child is replaced, splicing the proxy in between.
        /// </summary>
        public ColumnProxy (Record p_NewColumn) : base (p_NewColumn)
        {
            IRelation JU = p_NewColumn.GetParent ();
            p_NewColumn.SetParent (this);

            if (JU != null) JU.ReplaceChild (p_NewColumn, this);
            wrapped = p_NewColumn;
        }

        public override void BindTo (ExecutionContext p_Context)
        {
            // Binding goes to the wrapped node; the proxy's own bound state and value are left
            // untouched.
            wrapped.BindTo (p_Context);
        }

        public override IValue GetRowValue (IRowVisitor p_Row)
        {
            // Ignores the row passed in and reads from the collection given to SetCollection,
            // returning Null until one is set.
            IValue v = rows == null ? ConstantValue2.Null : base.GetRowValue (rows);
            return v;
        }

        public override bool HasSource ()
        {
            bool v = wrapped.HasSource ();
            return v;
        }

        protected override ColumnNodeBase CloneEmpty ()
        {
            // Building the clone reruns the splicing constructor, which reparents the wrapped node
            // to the clone.
            ColumnNodeBase v = new ColumnProxy (wrapped);
            return v;
        }

        public override TypedList<ColumnRef2> GetChildren ()
        {
            // A fresh one-element list on each call, which makes ReplaceProxies descend into the
            // wrapped node.
            TypedList<ColumnRef2> list = new TypedList<ColumnRef2> ();
            list.Add (wrapped);
            TypedList<ColumnRef2> v = list;
            return v;
        }

        public override void ReplaceChild (ColumnRef2 p_Old, ColumnRef2 p_New)
        {
            // Replaces only when the old node is the current wrapped node by reference and the new
            // one is a Record; otherwise the call is ignored.
            if (ReferenceEquals (p_Old, wrapped) && (p_New is Record))
                wrapped = (Record)p_New;
        }

        public override IRelation GetParent ()
        {
            IRelation v = base.GetParent ();
            return v;
        }

        public void SetCollection (IRowVisitor p_Rows) { rows = p_Rows; }

        public Record GetWrappedNode () { Record v = wrapped; return v; }
    }

    /// <summary>
    /// The type arguments appear only in casts: stored objects are cast to TKey or TValue as they
    /// are read back.
    /// </summary>
    internal class SynchronizedTable<TKey, TValue> : Hashtable
    {
        private readonly Hashtable synced;

        public SynchronizedTable ()
        {
            // The synchronized view wraps this same instance, so writes through it land in this
            // table.
            synced = Hashtable.Synchronized (this);
        }

        public TValue GetItem (TKey p_Key)
        {
            object stored = base[p_Key];
            // A missing key, or a stored null, yields default(TValue).
            TValue v = stored != null ? (TValue)stored : default (TValue);
            return v;
        }

        public virtual TValue Swap (TKey p_Key, TValue p_Value)
        {
            // The old value is read before the write, so the caller gets back what was replaced,
            // or the default.
            object old = base[p_Key];
            synced[p_Key] = p_Value;
            TValue v = old != null ? (TValue)old : default (TValue);
            return v;
        }

        public TValue RemoveItem (TKey p_Key)
        {
            object old = base[p_Key];
            synced.Remove (p_Key);
            TValue v = old != null ? (TValue)old : default (TValue);
            return v;
        }

        public int GetCount () { int v = base.Count; return v; }

        public ICollection GetKeys () { ICollection v = base.Keys; return v; }

        public AttributeEnumerator GetKeyList ()
        {
            // The keys are copied into a new ArrayList, so later changes to the table don't show
            // in the result.
            AttributeEnumerator v = new ArrayListWrapper (new ArrayList (base.Keys));
            return v;
        }

        public ICollection<TKey> GetKeyCollection ()
        {
            List<TKey> keys = new List<TKey> ();
            // A key of another type added through the base Hashtable would throw
            // InvalidCastException here.
            foreach (object key in base.Keys) keys.Add ((TKey)key);
            ICollection<TKey> v = keys;
            return v;
        }

        public ICollection<TValue> GetValueCollection ()
        {
            List<TValue> values = new List<TValue> ();
            foreach (object item in base.Values) values.Add ((TValue)item);
            ICollection<TValue> v = values;
            return v;
        }

        public override object Clone ()
        {
            // Shallow copy: the entries go into a new table, and the values are shared rather than
            // cloned.
            SynchronizedTable<TKey, TValue> copy = new SynchronizedTable<TKey, TValue> ();
            IDictionaryEnumerator entries = GetEnumerator ();
            while (entries.MoveNext ())
                copy.Add (entries.Key, entries.Value);
            object v = copy;
            return v;
        }
    }

    internal class ColumnProxyTable : SynchronizedTable<string, ColumnProxy>
    {
        private static string MakeKey (IRelation p_Node)
        {
            // For example, alias "T" and full name "Orders.Id" give "t->orders.id". A null alias
            // concatenates as empty, and lower-casing makes lookups case-insensitive.
            string key = p_Node.GetAliasName () + "->" + p_Node.GetFullName ();
            string v = key.ToLower ();
            return v;
        }

        public ColumnProxy FindProxy (IRelation p_Node)
        {
            ColumnProxy v;
            // A null node finds nothing.
            if (p_Node == null) v = null;
            else v = base.GetItem (MakeKey (p_Node));
            return v;
        }

        public void AddProxy (ColumnProxy p_Proxy)
        {
            // A null proxy is ignored; a proxy whose key is already present displaces the earlier
            // entry.
            if (p_Proxy != null)
                Swap (MakeKey (p_Proxy), p_Proxy);
        }
    }
}
