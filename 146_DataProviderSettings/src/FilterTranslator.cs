/*
 * Turns a parsed command into FilterValue entries and output text, and the subclass supplies the
 * text through BuildOutputText. Callers set Root, Context and Mode before calling Execute, which
 * picks a path by Mode. Select processes items, the filter, the select and sort parts and row
 * entries. Insert loads assigned values. Update does the filter and then the values. Delete does
 * the filter only. TranslateNode accepts AND trees of comparisons and CONTAINS calls; it stores
 * each accepted condition in Columns and records each refused node in Errors. Most hook methods
 * return a fixed true or false unless overridden.
 */
using System;
using evdefen.core;
using evdefen.odbc;
using evdefen.osrt;
using cloudmodel;
using DataProviderSettings;
namespace DataProviderSettings
{
   internal class FilterTranslator
   {
      protected internal ColumnSet Context;
      protected internal CommandBase Root;
      protected internal ParameterKind Mode;
      protected internal TableInfo Sink;
      protected internal string Label;
      protected internal string Output;
      protected internal string Alias;
      protected internal int PageSize;
      /// <summary>
      /// Keyed by lower-cased column name; holds both filter conditions and assigned values, and no
      /// member of this class clears it, so reusing an instance keeps earlier entries.
      /// </summary>
      protected internal ColumnMap<string, FilterValue> Columns = new ColumnMap<string, FilterValue>();
      protected internal bool IsComplete = false;
      private bool includeEmptyValues = false;
      protected internal RowList<UnsupportedExpression> Errors = new RowList<UnsupportedExpression>();
      /// <summary>
      /// Lower-cased names already used by a filter condition during the current walk; it is
      /// cleared before each walk of a filter.
      /// </summary>
      private readonly System.Collections.Generic.HashSet<string> filteredNames = new System.Collections.Generic.HashSet<string>();
      
      public FilterTranslator()
      {
      }
      
      /// <summary>
      /// A Mode other than the four compared here does nothing and leaves Output unchanged.
      /// </summary>
      public virtual void Execute()
      {
         bool a = !(Mode == ParameterKind.Select);
         if (!a)
         {
            ProcessQueryRoot(Root);
         }
         else
         {
            a = !(Mode == ParameterKind.Insert);
            if (!a)
            {
               this.Refresh();
            }
            else
            {
               a = !(Mode == ParameterKind.Update);
               if (!a)
               {
                  BuildOutput();
               }
               else
               {
                  a = !(Mode == ParameterKind.Delete);
                  if (!a)
                  {
                     this.ExtractColumns();
                  }
               }
            }
         }
      }
      
      public virtual void ExtractColumns()
      {
         RowList<FilterValue> a;
         bool b = Root.sQ() == null;
         if (!b)
         {
            a = new RowList<FilterValue>();
            // Clearing filteredNames here applies the one-condition-per-column rule to each
            // statement separately, while Columns still keeps entries from earlier runs.
            filteredNames.Clear();
            TranslateNode((EntityLink) Root.sQ(), a, false);
         }
         Output = this.BuildOutputText();
      }
      
      public virtual void BuildOutput()
      {
         RowList<FilterValue> a;
         bool b = Root.sQ() == null;
         if (!b)
         {
            a = new RowList<FilterValue>();
            filteredNames.Clear();
            TranslateNode((EntityLink) Root.sQ(), a, false);
         }
         // Values are loaded after the filter walk, so both kinds of entries are in Columns before
         // BuildOutputText reads them.
         LoadColumns();
         Output = this.BuildOutputText();
      }
      
      public virtual void Refresh()
      {
         LoadColumns();
         Output = this.BuildOutputText();
      }
      
      public virtual void LoadColumns()
      {
         FillColumns(Columns);
      }
      
      /// <summary>
      /// Writes into the map it is given, and LoadColumns passes Columns. Each entry is named after
      /// the ColumnInfo that Context.h returns for the item, and is keyed by that name lower-cased.
      /// </summary>
      public virtual void FillColumns(ColumnMap<string, FilterValue> a)
      {
         CommandNode b;
         CommandOptions e;
         FilterValue g;
         ColumnInfo k;
         // The enumerator is disposed in the finally block.
         RowValueEnumerator<CommandNode> l = Root.se().M();
         
         try
         {
            while (l.MoveNext())
            {
               b = l.Current;
               e = new CommandOptions();
               bool m = !(b.HI() == null);
               // An item with no value expression is skipped; later items are still read.
               if (!m)
               {
                  continue;
               }
               nc.LN((ValueExpression) (object)b.HI(), (IDeclaration) e);
               // An item whose extracted Location is null is dropped unless includeEmptyValues is
               // true; that field starts false and no member of the class sets it.
               m = e.Location == null && !includeEmptyValues;
               if (!m)
               {
                  g = new FilterValue();
                  k = Context.h(b.L());
                  g.SetName(k.X());
                  g.SetDefinition(k);
                  g.SetValue(e.Location);
                  // The value is converted before it is stored, so the output builder sees the
                  // formatted date string.
                  FormatDateValue(g);
                  a.L(g.GetName().ToLower(), g);
               }
            }
         }
         finally {
            bool m = l == null;

            if (!m)
            {
               ((IDisposable)l).Dispose();
            }
         }
      }
      
      /// <summary>
      /// Converts only when the value is non-null and the definition's b() is 5 or 6. It converts
      /// through DateConverter.d and the pattern yyyy-MM-dd'T'HH:mm:ssZ; any other value is written
      /// back unchanged.
      /// </summary>
      public virtual void FormatDateValue(FilterValue a)
      {
         string b = a.GetValue();
         int e = a.GetDefinition().b();
         bool g = b == null || e != 5 && e != 6;
         if (!g)
         {
            b = DateConverter.d(b, false, true).VK("yyyy-MM-dd'T'HH:mm:ssZ");
         }
         a.SetValue(b);
      }
      
      /// <summary>
      /// The return values of all Accept hooks are ignored here; Output is built last, after items,
      /// the filter, the T() and v() parts and each HH() entry have been handled.
      /// </summary>
      public virtual void ProcessQueryRoot(CommandBase a)
      {
         ProcessItems(a.se());
         RowList<FilterValue> b;
         SortItem e;
         bool g = a.sQ() == null;
         if (!g)
         {
            b = new RowList<FilterValue>();
            filteredNames.Clear();
            TranslateNode((EntityLink) a.sQ(), b, false);
         }
         // A Select root must be a RestrictionBag, because these casts throw InvalidCastException
         // for any other CommandBase.
         g = ((RestrictionBag) a).T() == null;
         if (!g)
         {
            AcceptSelect(((RestrictionBag) a).T());
         }
         g = ((RestrictionBag) a).v() == null;
         if (!g)
         {
            AcceptSortItem(((RestrictionBag) a).v());
         }
         g = ((RestrictionBag) a).HH() == null;
         if (!g)
         {
            RowValueEnumerator<SortItem> k = ((RestrictionBag) a).HH().M();
            
            try
            {
               while (k.MoveNext())
               {
                  e = k.Current;
                  AcceptRow(e);
               }
            }
            finally {
               g = k == null;

               if (!g)
               {
                  ((IDisposable)k).Dispose();
               }
            }
         }
         Output = this.BuildOutputText();
      }
      
      /// <summary>
      /// Each of the four Execute paths ends here, so a subclass that does not override this gets
      /// ProviderException.
      /// </summary>
      public virtual string BuildOutputText()
      {
         throw new ProviderException("Generic Core", "You must override this method.");
      }
      
      public virtual void ProcessItems(ColumnList<CommandNode> a)
      {
         CommandNode b;
         RowValueEnumerator<CommandNode> e = a.M();
         
         try
         {
            while (e.MoveNext())
            {
               b = e.Current;
               AcceptItem(b);
            }
         }
         finally {
            bool g = e == null;

            if (!g)
            {
               ((IDisposable)e).Dispose();
            }
         }
      }
      
      /// <summary>
      /// Accepts every item unless overridden.
      /// </summary>
      public virtual bool AcceptItem(CommandNode a)
      {
         bool b = true;
         return b;
      }
      
      /// <summary>
      /// Returns true only when every condition in the tree was accepted. e becomes true below an
      /// IAliasNode, and it reaches AddFilterableColumn as g, which refuses the condition.
      /// </summary>
      public virtual bool TranslateNode(EntityLink a, RowList<FilterValue> b, bool e)
      {
         LogicalExpression g;
         LogicalOperator k;
         RowList<FilterValue> l;
         bool m, o;
         BinaryExpression s;
         string t;
         ComparisonOperator v;
         CommandOptions y, aa;
         bool ab;
         bool ac = !((object) a is LogicalExpression);
         if (!ac)
         {
            g = (LogicalExpression) (object) a;
            k = g.i();
            // The left side is translated into the fresh list l and the right side into b. Both
            // sides always run, so errors from the right side are recorded even when the left side
            // fails.
            l = new RowList<FilterValue>();
            // Only AND is translated; any other logical operator leaves both flags false and the
            // node is recorded as unsupported.
            m = false;
            o = false;
            ac = !(k == LogicalOperator.And);
            if (!ac)
            {
               m = TranslateNode(g.T(), l, e);
               o = TranslateNode(g.y(), b, e);
            }
            else
            {
               Errors.Add(new UnsupportedExpression(a, ErrorCode.Unsupported));
            }
            // ab is true only if both sides returned true; for example, left true and right false
            // gives false.
            ab = !o ? false : m;
         }
         else
         {
            ac = !((object) a is IAliasNode);
            if (!ac)
            {
               ab = TranslateNode(((IAliasNode) (object) a).G(), b, true);
            }
            else
            {
               // A node that is neither logical nor an IAliasNode is cast to BinaryExpression, so
               // other node types throw here; the callers in the processor bases catch this and
               // report false.
               s = (BinaryExpression) (object) a;
               ac = !((object) s.L() is FunctionCall);
               if (!ac)
               {
                  // Upper-casing makes contains and Contains match CONTAINS as well.
                  t = s.v().ToUpper();
                  ac = !t.Equals("CONTAINS");
                  if (!ac)
                  {
                     ab = TranslateContainsOperator(s);
                  }
                  else
                  {
                     ab = TranslateOtherOperator(s);
                  }
               }
               else
               {
                  v = s.i();
                  y = new CommandOptions();
                  aa = new CommandOptions();
                  // Custom comparisons go to TranslateOperation, which refuses them unless
                  // overridden, and this branch records no error for them.
                  ac = !(v == ComparisonOperator.Custom);
                  if (!ac)
                  {
                     ab = TranslateOperation(s, y, aa, Context, v, "other:internalname", s.X());
                  }
                  else
                  {
                     // For other operators nc.n must succeed before TryTranslateColumn is reached;
                     // otherwise the node is recorded as unsupported.
                     ac = !nc.n(s, (IDeclaration) y, (IDeclaration) aa, Context, v, "other:internalname");
                     if (!ac)
                     {
                        ab = TryTranslateColumn(v, y, aa, e, a);
                     }
                     else
                     {
                        Errors.Add(new UnsupportedExpression(a, ErrorCode.Unsupported));
                        ab = false;
                     }
                  }
               }
            }
         }
         return ab;
      }
      
      public virtual bool TranslateOperation(BinaryExpression a, CommandOptions b, CommandOptions e, ColumnSet g, ComparisonOperator k, string l, string m)
      {
         bool o = false;
         return o;
      }
      
      /// <summary>
      /// A column is accepted only when the condition is not negated (g) and the column is marked
      /// filterable and lists this operator as supported; a second condition on the same column is
      /// not accepted.
      /// </summary>
      public virtual bool AddFilterableColumn(ComparisonOperator a, CommandOptions b, CommandOptions e, bool g)
      {
         bool k = true;
         bool l;
         // The checks short-circuit left to right, so filteredNames.Add runs only after the others
         // pass, and a refused condition does not reserve the name. Example: two equality
         // conditions on Name that both pass the checks store "name" once, and the second returns
         // false.
         bool m = !g && ch.nT(b.Columns.sg("other:filterable"), false) && nc.Lv(b.Columns.sg("other:supportedoperators"), a) && filteredNames.Add(b.Columns.X().ToLower());
         if (!m)
         {
            k = false;
         }
         else
         {
            // The key is the lower-cased column name.
            Columns.L(b.Columns.X().ToLower(), new FilterValue(b.Location, e.Location, a, b.Columns));
         }
         l = k;
         return l;
      }
      
      /// <summary>
      /// Each refusal from AddFilterableColumn records node k as Unsupported, which ApplyErrors in
      /// FilterProcessorBase later reads.
      /// </summary>
      public virtual bool TryTranslateColumn(ComparisonOperator a, CommandOptions b, CommandOptions e, bool g, EntityLink k)
      {
         bool l = AddFilterableColumn(a, b, e, g);
         bool m;
         bool o = l;
         if (!o)
         {
            Errors.Add(new UnsupportedExpression(k, ErrorCode.Unsupported));
         }
         m = l;
         return m;
      }
      
      /// <summary>
      /// Function comparisons other than CONTAINS are refused unless overridden, and TranslateNode
      /// records no error for them.
      /// </summary>
      public virtual bool TranslateOtherOperator(BinaryExpression a)
      {
         bool b = false;
         return b;
      }
      
      /// <summary>
      /// The function call's first argument must be a ColumnNode, its second argument and the
      /// comparison's right operand must be ValueExpressions; otherwise the casts throw.
      /// </summary>
      public virtual bool TranslateContainsOperator(BinaryExpression a)
      {
         CommandOptions b = new CommandOptions();
         CommandOptions e = new CommandOptions();
         ColumnList<EntityLink> g = ((FunctionCall) (object) a.L()).L();
         nc.v((ColumnNode) (object) g.u(0), (IDeclaration) b, Context, "other:filtername");
         nc.LN((ValueExpression) (object) g.u(1), (IDeclaration) e);
         // k comes from ch.nT on the right operand's d() with true as the second argument; its
         // negation is passed as the flag that AddFilterableColumn refuses when set.
         bool k = ch.nT((string) ((ValueExpression) (object) a.y()).d(), true);
         bool l = TryTranslateColumn(ComparisonOperator.Contains, b, e, !k, a);
         return l;
      }
      
      /// <summary>
      /// Accepts every row entry unless overridden; AcceptSelect and AcceptSortItem below behave
      /// the same way.
      /// </summary>
      public virtual bool AcceptRow(SortItem a)
      {
         bool b = true;
         return b;
      }
      
      public virtual bool AcceptSelect(EntityLink a)
      {
         bool b = true;
         return b;
      }
      
      public virtual bool AcceptSortItem(EntityLink a)
      {
         bool b = true;
         return b;
      }
      
      public void SetRoot(CommandBase a)
      {
         Root = a;
      }
      
      public void SetContext(ColumnSet a)
      {
         Context = a;
      }
      
      public virtual void SetSink(TableInfo a)
      {
         Sink = a;
      }
      
      public void SetLabel(string a)
      {
         Label = a;
      }
      
      public void SetMode(ParameterKind a)
      {
         Mode = a;
      }
      
      public virtual void SetAlias(string a)
      {
         Alias = a;
      }
      
      public virtual void SetPageSize(int a)
      {
         PageSize = a;
      }
      
      public ColumnMap<string, FilterValue> GetColumns()
      {
         ColumnMap<string, FilterValue> a = Columns;
         return a;
      }
      
      public RowList<UnsupportedExpression> GetErrors()
      {
         RowList<UnsupportedExpression> a = Errors;
         return a;
      }
      
      /// <summary>
      /// An empty list gives an empty string; otherwise a leading ? comes first and &amp; goes
      /// between pairs but not after the last one.
      /// </summary>
      public virtual string BuildQueryString(RowList<FilterValue> a)
      {
         StringBuffer b = new StringBuffer();
         int e = a.sB();
         bool g = e <= 0;
         if (!g)
         {
            b.PC("?");
         }
         for (int k = 0; k < e; k++)
         {
            // Only the value passes through ch.QR. Example: entries id/5 and x/7 give "?id=" +
            // QR("5") + "&x=" + QR("7").
            string l = a.Nx(k).GetName() + "=" + ch.QR(a.Nx(k).GetValue());
            b.PC(k == e - 1 ? l : l + "&");
         }
         string m = b.ToString();
         return m;
      }
   }
}
