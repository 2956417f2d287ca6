/*
 * Builds and evaluates function-call expressions in a select list: CreateExpression picks a class
 * from the schema node, children are gathered through ReplaceOperand, Bind resolves a column
 * descriptor, and evaluation turns the child values into one cell. ExpressionBase caches the
 * descriptor from Bind and passes it to the row or aggregate plan hooks. SelectExpression
 * evaluates its children, invokes the function its column source supplies through a
 * ContextAdapter, and wraps the result in a ConstantCell; during binding, ScopedContext lets
 * column lookups see the expression's own children first. Subclasses change this for row
 * numbering, CASE, a single predicate child, and JSON functions that cache parsed documents in the
 * execution context.
 */
using System;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;

namespace QueryRewriting {
   /// <summary>
   /// Keeps the descriptor and child list, and sends both evaluation entry points to the abstract
   /// plan builders together with the descriptor that Bind produced.
   /// </summary>
   internal abstract class ExpressionBase : ExpressionBase2 /* SQLDTable */ {
      private ErrorInfo descriptor = null;

      private ValueList<IFieldValue> children = null;
      private IExecutionContext bindContext = null;

      protected abstract ErrorInfo BuildDescriptor(IExecutionContext context);

      protected abstract IDataValue BuildRowPlan(IRowList2 rows, ErrorInfo column);
      protected abstract IDataValue BuildAggregatePlan(IRowList2 rows, ErrorInfo column);

      internal ExpressionBase(NamedReference reference, string name, IFieldSet parent) : base(name, parent) {
         bm(reference);
      }

      protected IExecutionContext GetBindContext() {
         return bindContext;
      }

      /// <summary>
      /// Creates the descriptor with Y on first call and rebuilds it with WithCode whenever a
      /// different ordinal is asked for; offset is not used. For example, after pX(2, 0) another
      /// pX(2, 0) returns the same object, while pX(3, 0) replaces it.
      /// </summary>
      protected override ErrorInfo pX(int ordinal, int offset) {
         if (descriptor == null) {
            descriptor = Y(ordinal);
         }
         else if (descriptor.GetOrdinal() != ordinal) {
            descriptor = ErrorInfo.WithCode(ordinal, descriptor);
         }
         return descriptor;
      }

      /// <summary>
      /// Before a descriptor exists the base bound is used; afterwards it is the descriptor's
      /// ordinal, which pX may have changed.
      /// </summary>
      public override int GetUpperBound() {
         return (descriptor != null ? descriptor.GetOrdinal() : base.GetUpperBound());
      }

      /// <summary>
      /// A null oldValue appends newValue; otherwise only the first child that is the same
      /// reference is replaced, and nothing changes if no child is.
      /// </summary>
      public override void ReplaceOperand(IFieldValue oldValue, IFieldValue newValue) {
         ValueList<IFieldValue> list = GetChildren2();
         if (oldValue == null) {
            list.Add(newValue);
         } else {
            for (int i = 0; i < list.lK(); i++) {
               IFieldValue current = list.RX(i);
               if (current == oldValue) {
                  list.N(i, newValue);
                  break;
               }
            }
         }
      }

      /// <summary>
      /// Created on demand so every caller, ReplaceOperand included, works on the same list.
      /// </summary>
      public override ValueList<IFieldValue> GetChildren2() {
         if (children == null) children = new ValueList<IFieldValue>();
         return children;
      }

      /// <summary>
      /// True when every child is constant, and so also for an expression with no children.
      /// </summary>
      public override bool IsConstant() {
         foreach (IFieldSet child in GetChildren2().M()) if (!child.IsConstant()) return false;
         return true;
      }

      /// <summary>
      /// Must run before either evaluation method, because both pass the descriptor built here to
      /// the plan builders.
      /// </summary>
      public override void Bind(IExecutionContext context) {
         bindContext = context;
         descriptor = BuildDescriptor(context);
      }

      protected override IDataValue BuildEvaluator(IRowList2 rows) {
         return BuildRowPlan(rows, descriptor);
      }

      public override IDataValue Evaluate(IRowList2 rows) {
         return BuildAggregatePlan(rows, descriptor);
      }
   }

   // SQLDTableFromTable
   internal class SelectExpression : ExpressionBase {
      private readonly ColumnSource columnSource;

      protected string resultName;

      private readonly IMetadataSource2 metadata;

      private readonly EvaluationContext evaluationContext;

      /// <summary>
      /// Routine references are tested by name in the order _ROW_NUMBER_, the JSON function names,
      /// CASE, and any other name gives a plain SelectExpression; binary predicates give a
      /// ScalarExpression, and any other node gives null.
      /// </summary>
      public static IFieldValue CreateExpression(DbObject dbObject, SchemaNode node, ConfigSource settings, IFieldSet parent) 
      {
         if (node is RoutineReference) {
            RoutineReference routine = (RoutineReference)node;
            string name = routine.GetName();
            ColumnSource source = ResultBuilder.H.lm(routine);
            IMetadataSource2 metadataSource = new QueryRewriting.vM(settings, dbObject, null);
            if (IdentifierUtils.C(name, "_ROW_NUMBER_")) {
               return new RowNumberExpression(routine, source, parent, metadataSource);
            }
            else if (IdentifierUtils.G(JsonFunctionExpression.JsonFunctionNames, name)) {
               return new JsonFunctionExpression(routine, name, source, parent, metadataSource);
            }
            else if (IdentifierUtils.C(name, "CASE")) {
               return new CaseExpression(routine, source, parent, metadataSource);
            }
            else {
               return new SelectExpression(routine, source, name, parent, metadataSource);
            }
         }
         else if (node is BinaryPredicate) {
            BinaryPredicate predicate = (BinaryPredicate)node;
            return new ScalarExpression(predicate, parent);
         }
         return null;
      }

      /// <summary>
      /// Stored only when there is no wS() to take the limit; GetLowerBound reports it.
      /// </summary>
      private int rowLimit = Int32.MaxValue;

      public SelectExpression(RoutineReference routine, ColumnSource source, string name, IFieldSet parent, IMetadataSource2 metadata) : base(routine, name, parent) {
         resultName = routine.GetAlias();
         // The alias names the result unless IdentifierUtils.j holds for it, in which case the
         // given name is used.
         if (IdentifierUtils.j(resultName)) {
            resultName = name;
         }
         this.metadata = metadata;
         this.evaluationContext = new ContextAdapter(metadata);
         columnSource = source;
         // A routine with no arguments gets an EmptyExpression child, which BuildPlan skips, so
         // the function is invoked with an empty argument array.
         if (routine.GetArguments().j() == 0) {
            ReplaceOperand(null, new EmptyExpression(this));
         }
      }

      // for SQLDLocal
      public SelectExpression(NamedReference reference, IFieldSet parent) : base(reference, reference.GetName(), parent) {
         // columnSource, metadata and evaluationContext stay null here; ScalarExpression, which
         // uses this constructor, overrides BuildDescriptor and BuildPlan, the members that read
         // them.
         resultName = reference.GetAlias();
         if (IdentifierUtils.j(resultName)) {
            resultName = reference.GetName();
         }
         columnSource = null;
         metadata = null;
         evaluationContext = null;
      }

      /// <summary>
      /// Children are bound first so that ScopedContext can find their descriptors. The resolved
      /// info then configures evaluationContext and supplies the type, the sizing values and, when
      /// DefaultValues2.q holds for info.w, an IsUnsigned=true property; the ordinal starts at -1
      /// until pX gives one.
      /// </summary>
      protected override ErrorInfo BuildDescriptor(IExecutionContext context) {
         foreach (IFieldValue child in GetChildren2().M()) child.Bind(context);
         ScopedContext scope = new ScopedContext(metadata, GetChildren2());
         ResolvedInfo info = columnSource.QU(scope);
         evaluationContext.F(info);
         return new ErrorInfo(-1, "", "", null, null, wf(), resultName, TypeResolver2.N(info.w),
            0, info.X, info.k, info.B, false, false, false, true, true, false, false, null, null,
            DefaultValues2.q(info.w) ? PairListHelper.AddPair(null, "IsUnsigned", "true") : null);
      }

      /// <summary>
      /// Passes the limit to wS() when there is one, else keeps it locally.
      /// </summary>
      public override void SetRowLimit(int limit) {
         if (wS() != null) wS().SetRowLimit(limit); else rowLimit = limit;
      }

      public override int GetLowerBound() {
         return rowLimit;
      }

      protected override IDataValue BuildRowPlan(IRowList2 rows, ErrorInfo column) {
         return BuildPlan(rows, column, false);
      }

      protected override IDataValue BuildAggregatePlan(IRowList2 rows, ErrorInfo column) {
         return BuildPlan(rows, column, true);
      }

      /// <summary>
      /// Evaluates the children in order into an object array, skipping the EmptyExpression
      /// placeholder, invokes the function from columnSource, and wraps the result in a
      /// ConstantCell sized by the column.
      /// </summary>
      protected virtual IDataValue BuildPlan(IRowList2 rows, ErrorInfo column, bool aggregate)
      {
         ValueList<object> values = new ValueList<object>();
         ValueList<IFieldValue> list = GetChildren2();

         for (int i = 0; i < list.lK(); i++) {
            var item = list.RX(i);
            if (item is SelectExpression.EmptyExpression) continue;
            object value = EvaluateChild(i, rows, item, aggregate);
            values.Add(value);
         }

         ConnectionFunction function = columnSource.Qp(metadata);
         object result = function.Invoke(evaluationContext, values.D(typeof(object)));

         // Only for these function types is the raw result passed through Ka with the column size
         // and offset before it is wrapped.
         if (function is jUg || function is ExpressionFunction || function is GreatestFunction || 
             function is QnH || function is LeastFunction || function is ModuloFunction || function is PowerFunction2) {
            result = metadata.nI().Ka(result, column.GetColumnSize(), column.GetOffset(), null);
         }
         
         return new ConstantCell(result, column.GetColumnSize(), GetBindContext().IsEnabled());
      }

      protected virtual object EvaluateChild(int index, IRowList2 rows, IFieldValue node, bool aggregate) {
         IDataValue value = EvaluateNode(node, rows, aggregate);
         return (value != null ? value.GetRawValue() : null);
      }

      /// <summary>
      /// Aggregate evaluation goes through Evaluate, per-row evaluation through JT.
      /// </summary>
      protected IDataValue EvaluateNode(IFieldValue node, IRowList2 rows, bool aggregate) {
         return (aggregate ? node.Evaluate(rows) : node.JT(rows));
      }
      protected IMetadataSource2 GetContext() {
         return metadata;
      }

      // DynamicQueryCatalog
      internal sealed class ContextAdapter : eQ {
         /// <summary>
         /// Every accessor below forwards to this source, so the invoked function sees the same
         /// readers, registry and converter as metadata.
         /// </summary>
         private readonly IMetadataSource2 source;
         public ContextAdapter(IMetadataSource2 source) : base(source.nw()) {
            this.source = source;
         }
         public override ConfigReader gJ() {
            return source.nw();
         }
         public override FunctionRegistry gf() {
            return source.nf();
         }
         public override jci gS() {
            return source.nI();
         }
         public override jci gm() {
            return source.nb();
         }
         public override IDataConverter ga() {
            return source.nJ();
         }
      }

      // DynamicTableNoFields
      private sealed class EmptyExpression : ColumnBinding {
         /// <summary>
         /// Placeholder child: binding does nothing, and both evaluation paths return
         /// LiteralValue2.Null.
         /// </summary>
         public EmptyExpression(IFieldSet parent) : base(new RowMatch(LiteralKind.NULLTYPE, null), parent, null) {
         }
         public override void Bind(IExecutionContext context) {
         }
         public override IDataValue JT(IRowList2 rows) {
            return LiteralValue2.Null;
         }

         public override IDataValue Evaluate(IRowList2 rows) {
            return LiteralValue2.Null;
         }

         protected override BoundColumnNode Jd() {
            return new SelectExpression.EmptyExpression(wS());
         }
      }

      // SQLDCatalogDynTbl 
      private sealed class ScopedContext : IMetadataSource2 {
         private readonly IMetadataSource2 inner;
         private readonly ValueList<IFieldValue> children;
         public ScopedContext(IMetadataSource2 inner, ValueList<IFieldValue> children) {
            this.inner = inner;
            this.children = children;
         }
         public override ConfigReader nw() {
            return inner.nw();
         }
         public override jci nI() {
            return inner.nI();
         }
         public override jci nb() {
            return inner.nb();
         }
         public override IDataConverter nJ() {
            return inner.nJ();
         }
         public override FunctionRegistry nf() {
            return inner.nf();
         }
         /// <summary>
         /// Every member but this one forwards to inner. The reference's alias, and its owner's
         /// alias or null when it has no owner, are matched against the children first; only when
         /// nothing matches does inner resolve it.
         /// </summary>
         public override ColumnDescriptor QH(NamedReference reference) {
            ErrorInfo found = FindDescriptor(children, reference.GetAlias(),
               (reference.GetOwner() == null ? null : reference.GetOwner().GetAlias()));
            return (found != null ? found : inner.QH(reference));
         }
         public override ConnectionFunction QZ(RoutineReference routine) {
            return inner.QZ(routine);
         }

         public override bool nS() {
            return bml;
         }

         public override LookupTable<string, object> nm() {
            return inner.nm();
         }

         /// <summary>
         /// A depth-first search that returns the first match. A field with a nested child list is
         /// searched through that list and is not tested itself; any other field matches when it is
         /// a non-constant ITableRow whose IU matches name and, when owner is given, whose alias
         /// matches owner.
         /// </summary>
         private ErrorInfo FindDescriptor(ValueList<IFieldValue> list, string name, string owner) {
            foreach (IFieldValue item in list.M()) {
               IFieldSet[] fields = item.GetChildren();
               for (int i = 0; i < fields.Length; i++) {
                  IFieldSet field = fields[i];
                  ValueList<IFieldValue> nested = field.GetChildren2();
                  if (nested != null) {
                     ErrorInfo found = FindDescriptor(nested, name, owner);
                     if (found != null) {
                        return found;
                     }
                  }
                  else if (field is ITableRow && !field.IsConstant() && IdentifierUtils.C(field.IU(), name) &&
                           (IdentifierUtils.j(owner) || IdentifierUtils.C(field.GetAlias(), owner))) {
                     return field.pa(-1, 0);
                  }
               }
            }

            return null;
         }
      }
   }

   // SQLDashCol
   internal sealed class RowNumberExpression : SelectExpression {
      /// <summary>
      /// Kept across calls on the same instance; nothing here resets it.
      /// </summary>
      private int counter;

      public RowNumberExpression(RoutineReference routine, ColumnSource source, IFieldSet parent, IMetadataSource2 metadata) : base(routine, source, "_ROW_NUMBER_", parent, metadata) { counter = 0; }

      protected override IDataValue BuildRowPlan(IRowList2 rows, ErrorInfo column) {
         return new ConstantCell(null, column.GetColumnSize(), false);
      }

      /// <summary>
      /// Writes the running count into the cell at this expression's upper bound and returns null,
      /// so successive calls store 0, 1, 2 and so on.
      /// </summary>
      protected override IDataValue BuildAggregatePlan(IRowList2 rows, ErrorInfo column) {
         IDataValue cell = rows.RX(GetUpperBound());
         cell.SetState(counter++);
         return LiteralValue2.Null;
      }
   }

   // SQLDRowCaseExpr
   internal sealed class CaseExpression : SelectExpression {
      public CaseExpression(RoutineReference routine, ColumnSource source, IFieldSet parent, IMetadataSource2 metadata) : base(routine, source, "CASE", parent, metadata) { }

      /// <summary>
      /// Children are a subject, then when/then pairs, then an optional else. With six children
      /// (subject, w1, t1, w2, t2, else) the loop tests w1 at 1 and w2 at 3, and if neither hits,
      /// index ends at 5 and the else is used; with five children index also ends at 5, there is no
      /// else, and the result stays null.
      /// </summary>
      protected override IDataValue BuildPlan(IRowList2 rows, ErrorInfo column, bool aggregate)
      {
         ValueList<IFieldValue> list = GetChildren2();
         int count = list.lK();
         bool hit = false;
         IFieldValue item = list.RX(0);
         IDataValue subject = EvaluateNode(item, rows, aggregate);
         // A subject that evaluates to LiteralValue2.Null switches the loop to compare each when
         // value against ThreeValuedBool.True.
         bool hasSubject = (subject != LiteralValue2.Null);
         IExecutionContext context = GetBindContext();
         object result = null;
         int index = 1;

         // Found
         while (index + 1 < count) {
            IFieldValue whenNode = list.RX(index++);
            IDataValue whenValue = EvaluateNode(whenNode, rows, aggregate);
            
            if (hasSubject) {
               hit = (subject.CompareKeys(whenValue, context) == 0);
            }
            else {
               hit = (whenValue.CompareKeys(ThreeValuedBool.True, context) == 0);
            }
            if (hit) {
               IFieldValue thenNode = list.RX(index);
               IDataValue thenValue = EvaluateNode(thenNode, rows, aggregate);
               result = thenValue.GetRawValue();
               break;
            }
            index++;
         }

         // Didnt find
         if (!hit && index < count) {
            IFieldValue thenNode = list.RX(index);
            IDataValue thenValue = EvaluateNode(thenNode, rows, aggregate);
            result = thenValue.GetRawValue();
         }

         // Only a non-null result is coerced to the column size and offset.
         if (result != null) {
            result = GetContext().nI().Ka(result, column.GetColumnSize(), column.GetOffset(), null);
         }

         return new ConstantCell(result, column.GetColumnSize(), context.IsEnabled());
      }
   }

   // DynamicTableSingles
   internal sealed class ScalarExpression : SelectExpression {
      public ScalarExpression(BinaryPredicate predicate, IFieldSet parent) : base(predicate, parent) {
      }

      /// <summary>
      /// Builds the descriptor from the default ResolvedInfo.c, because this expression's
      /// columnSource is null.
      /// </summary>
      protected override ErrorInfo BuildDescriptor(IExecutionContext context) {
         ResolvedInfo info = ResolvedInfo.c;
         return new ErrorInfo(-1, "", "", null, null, wf(), resultName,
            info.w, 0, info.X, info.k, info.B, false, false, false,
            true, true, false, false, null,
            null,
            (IList<string>)null);
      }

      /// <summary>
      /// base.Bind runs this class's BuildDescriptor, which binds no children, so the single child
      /// is bound here.
      /// </summary>
      public override void Bind(IExecutionContext context) {
         base.Bind(context);
         GetChildren2().RX(0).Bind(context);
      }

      /// <summary>
      /// Returns the child's row-level value for both row and aggregate evaluation.
      /// </summary>
      protected override IDataValue BuildPlan(IRowList2 rows, ErrorInfo column, bool aggregate) {
         return GetChildren2().RX(0).JT(rows);
      }
   }

   // SQLDJsonFunction
   internal sealed class JsonFunctionExpression : SelectExpression {
      public static string[] JsonFunctionNames = new string[] { "JSON_EXTRACT", "JSON_COUNT", "JSON_SUM", "JSON_MIN", "JSON_MAX" };

      public JsonFunctionExpression(RoutineReference routine, string name, ColumnSource source, IFieldSet parent, IMetadataSource2 metadata) : base(routine, source, name, parent, metadata) {
      }

      /// <summary>
      /// When the first argument is a table row, it is parsed only once for each row: the entry is
      /// reused while rows.GetLength() equals its stored index and is refilled otherwise. If
      /// IdentifierUtils.j holds for the evaluated text, null is returned and the entry keeps its
      /// earlier content.
      /// </summary>
      protected override object EvaluateChild(int index, IRowList2 rows, IFieldValue node, bool aggregate) {
         if (index == 0 && node is ITableRow) {
            CacheEntry entry = GetCacheEntry((ITableRow)node);
            int rowIndex = rows.GetLength();
            bool cached = entry.Matches(rowIndex);
            if (!cached) {
               string json = (string)base.EvaluateChild(index, rows, node, aggregate);
               if (!IdentifierUtils.j(json)) {
                  entry.Update(rowIndex, json);
               } else {
                  return null;
               }
            }
            return entry.content;
         }
         return base.EvaluateChild(index, rows, node, aggregate);
      }

      /// <summary>
      /// Entries live in the execution context's attribute map under a key built from the row, so
      /// expressions that read the same row column share one parsed document.
      /// </summary>
      private CacheEntry GetCacheEntry(ITableRow row) {
         IExecutionContext context = GetBindContext();
         LookupTable<string, object> map = context.GetAttributes();
         string key = BuildCacheKey(row);
         CacheEntry entry;

         if (map.ContainsKey(key))
            entry = (CacheEntry)map.t(key);
         else {
            entry = new CacheEntry();
            map.j(key, entry);
         }
         return entry;
      }

      /// <summary>
      /// The prefix is the same for every key; the bI text of the row's named expression tells rows
      /// apart.
      /// </summary>
      private static string BuildCacheKey(ITableRow row) {
         NamedExpression expression = new NamedExpression(row.bm(), row.ba());
         var list = new ColumnCollection<NamedReference>();
         list.Add(expression);
         string text = CodeContext.N().bI(list);
         return "JSONCoreFunc:QueryContextStateStoreKey:" + text;
      }

      // JsonFunctionDigest
      private sealed class CacheEntry {
         public JsonOptions content;
         /// <summary>
         /// The first update creates the JsonOptions; later ones call iS() on the existing object,
         /// then reapply the same settings and load the new text.
         /// </summary>
         public void Update(int index, string json) {
            if (content == null) {
               content = new JsonOptions(null);
            } else {
               content.iS();
            }
            content.N(true);
            content.iY("CacheContent=False");
            content.iY("FireEventsOnBrackets=True");
            content.iY("StringProcessingOptions=1");
            content.i(json);
            this.rowIndex = index;
         }
         public bool Matches(int index) {
            return (this.rowIndex == index);
         }
         
         /// <summary>
         /// Starts at -1, so Matches fails before the first Update for any non-negative row index.
         /// </summary>
         private int rowIndex = -1;
      }
   }
}
