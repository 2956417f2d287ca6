/*
 * Turns a parsed query (Hzl) into the pieces of an OData request: $select, $filter, $orderby and
 * $expand text, an $apply pipeline for compute, groupby, aggregate and having, and an entity key
 * path when equality filters pin every key column. L(Hzl) drives the build in a fixed order, and
 * the getters only read back the strings it stored, so the setters (version, column metadata dwh,
 * flags and formats) have to run before it. The select pass fills the shared expansion lists in C,
 * which the filter pass (one pass per expansion at version 4) and BuildExpand then read by index.
 * The filter walk in H also feeds keyPredicate, clears filterFullySupported and records every
 * criterion it cannot send in dwz, grouped by kind.
 */
using System;
using System.Collections;
using System.Data.Odbc;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Net.NetworkInformation;
using System.Data.Sql;
using System.Security.Cryptography;
using System.Drawing.Design;
using System.Resources;
using System.Security;

namespace belmelia {
   internal class QpQ {
      /// <summary>
      /// Builds every clause for one query. The order matters: gM registers navigation expansions
      /// in C and may write compute text into applyParts.M; gF then adds per-expansion filters into
      /// C.H; BuildHavingFilter and gA run before applyParts.y and applyParts.v are set for this
      /// call; BuildExpand comes last because it reads everything gathered in C.
      /// </summary>
      public virtual void L(Hzl query) {
         // With aggregation enabled (dwo) and at least one aggregate in the select list, the list
         // becomes aggregate text for $apply, and no $select or count mode is computed; countMode
         // then keeps whatever value it held before.
         if (this.dwo && this.HasAggregate(query.Pg()))
         {
            this.BuildAggregates(query.Pg());
         }
         else
         {
            // The select clause is built only while rH.Le(selectClause) holds. The count mode is
            // decided first, from the same select items.
            if (rH.Le(this.selectClause))
            {
               this.DetermineCountMode(query);
               string select = this.gM(query);
               this.selectClause = select;
            }
         }
         // Stored as $filter text and, a few steps later, as applyParts.y, so that t() can place
         // the row filter ahead of groupby inside $apply.
         this.filterClause = this.gF(query);
         // The having text becomes the last filter(...) step of $apply. It is null unless
         // aggregation is enabled and the query carries a having clause.
         this.applyParts.k = this.BuildHavingFilter(query);
         this.orderByClause = this.gA(query);
         this.applyParts.y = this.filterClause;
         // Grouping keys are resolved against dwh with R as the navigation prefix. BuildGroupBy
         // yields null when no key resolves, which lets t() omit groupby.
         this.applyParts.v = QpQ.BuildGroupBy(query.vJ(), this.dwh, false, this.R);
         this.expandClause = this.BuildExpand();
         return;
      }
      /// <summary>
      /// c(), k(), L() and w() return the select, order-by, filter and expand texts stored by the
      /// most recent L(Hzl) call.
      /// </summary>
      public string c() {
         string select = this.selectClause;
         return select;
      }
      public string k() {
         string orderBy = this.orderByClause;
         return orderBy;
      }
      public string L() {
         string filter = this.filterClause;
         return filter;
      }
      public string w() {
         string expand = this.expandClause;
         return expand;
      }
      /// <summary>
      /// Returns the key-addressed entity path only when O is set, which is the default.
      /// keyPredicate.i adds the parenthesised keys only if gF's walk matched every key column with
      /// an equality; otherwise no path is added to its text.
      /// </summary>
      public virtual string c(string serviceUrl, string entitySet, string entityPath) {
         string result;
         if (this.O)
         {
            result = this.keyPredicate.i(serviceUrl, entitySet, entityPath, this.dwn, this.odataVersion, this.dwq, QpQ.dateFormat, this.dateTimeFormat, this.dateTimeOffsetFormat, this.dwx);
         }
         else
         {
            result = "";
         }
         return result;
      }
      /// <summary>
      /// Names the count mode chosen by DetermineCountMode. Any mode other than the two count modes
      /// reads "None".
      /// </summary>
      public virtual string b() {
         string mode;
         if (this.countMode == QpQ.es.InlineCount)
         {
            mode = "InlineCount";
         }
         else
         {
            if (this.countMode == QpQ.es.CountOnly)
            {
               mode = "CountOnly";
            }
            else
            {
               mode = "None";
            }
         }
         return mode;
      }
      /// <summary>
      /// Size limit used by H and N. The default of -1 means no limit. With any other value, a
      /// combined text whose i() would exceed the limit is dropped and reported as Unsupported.
      /// </summary>
      public int q() {
         int length = this.I;
         return length;
      }
      public void c(int value) {
         this.I = value;
         return;
      }
      /// <summary>
      /// Passes the text and the current version to rH.t. The version picks the syntax everywhere.
      /// Below 4 it gives substringof and nav/column paths in the top-level select. At 4 and above
      /// it gives contains, a nested $select inside $expand, and per-expansion filters.
      /// </summary>
      public void e(string value) {
         this.odataVersion = rH.t(value, this.odataVersion);
         return;
      }
      /// <summary>
      /// Column metadata for the entity set. Most methods dereference it without a null check, so
      /// it must be set before L, gF or gp run.
      /// </summary>
      public void b(pd value) {
         this.dwh = value;
         return;
      }
      /// <summary>
      /// Turns on aggregate handling: select aggregates go to $apply, having filters are built, and
      /// ORDER BY aggregates are mapped to their select aliases.
      /// </summary>
      public void k(bool value) {
         this.dwo = value;
         return;
      }
      /// <summary>
      /// Lets non-aggregate functions in the select list, when p() accepts them, be emitted as
      /// "expr as alias" inside compute(...).
      /// </summary>
      public void M(bool value) {
         this.dwp = value;
         return;
      }
      public void o(string value) {
         this.dateTimeFormat = value;
         return;
      }
      public void A(string value) {
         this.dateTimeOffsetFormat = value;
         return;
      }
      /// <summary>
      /// Writes the static dateFormat, so one value is shared by every instance, including key
      /// predicates and the UpdateDateTime date rewriting.
      /// </summary>
      public void F(string value) {
         QpQ.dateFormat = value;
         return;
      }
      /// <summary>
      /// Values that rH.Le flags leave the current operator (default "any") in place. The operator
      /// is spliced into collection filters as col/op(x: x ...), and "none" makes H refuse
      /// collection comparisons.
      /// </summary>
      public void p(string value) {
         if (!rH.Le(value))
         {
            this.lambdaOperator = value;
         }
         return;
      }
      public void i(bool value) {
         this.dwq = value;
         return;
      }
      public void vL(string value) {
         this.dwn = value;
         return;
      }
      /// <summary>
      /// Sets navigation mode g. In this mode w() seeds R as the first expansion, U places
      /// non-parent columns under R, BuildExpand writes every expansion name, and gF disables the
      /// key predicate.
      /// </summary>
      public void vc(bool value) {
         this.g = value;
         return;
      }
      public void ve(bool value) {
         this.dwr = value;
         return;
      }
      public void vb(string value) {
         this.dwm = value;
         return;
      }
      public void vk(string value) {
         this.R = value;
         return;
      }
      public void vM(string value) {
         this.dwd = value;
         return;
      }
      public void vo(bool value) {
         this.dwx = value;
         return;
      }
      /// <summary>
      /// Replaces the custom filter column set with lower-cased copies. H lower-cases column names
      /// before comparing, so matching ignores case. Comparisons on these columns are handed to aR
      /// instead of being sent.
      /// </summary>
      public void vA(string[] columns) {
         this.customFilterColumns = new HBv<string>();
         foreach (string column in columns)
         {
            this.customFilterColumns.Add(column.ToLower());
         }
         return;
      }
      public void vF(bool value) {
         this.dwt = value;
         return;
      }
      public void vp(bool value) {
         this.dwu = value;
         return;
      }
      public void vi(bool value) {
         this.dwv = value;
         return;
      }
      /// <summary>
      /// Turns false once any criterion has been dropped or refused. Nothing in this class sets it
      /// back to true, so the value covers every filter this instance has built.
      /// </summary>
      public bool h() {
         bool supported = this.filterFullySupported;
         return supported;
      }
      /// <summary>
      /// Compared with "navigation_single" in H. At version 2 or below it is the only way a
      /// navigation-property filter is allowed, and dww must also be set.
      /// </summary>
      public void gL(string value) {
         this.f = value;
         return;
      }
      /// <summary>
      /// Gates c(string, string, string). When false, no key path is produced at all.
      /// </summary>
      public void gc(bool value) {
         this.O = value;
         return;
      }
      public string r() {
         string mode = this.dwd;
         return mode;
      }
      /// <summary>
      /// When set, a selected column missing from dwh is still added to $select through
      /// AddUnknownColumn. Otherwise it is left out without notice.
      /// </summary>
      public void ge(bool value) {
         this.dxa = value;
         return;
      }
      /// <summary>
      /// Assembles the $apply pipeline from applyParts. It returns null when the compute,
      /// aggregate, groupby and having parts all satisfy rH.Le, so a row filter alone does not
      /// start a pipeline. Steps are joined with "/" in the order compute, filter,
      /// groupby/aggregate, then filter for having.
      /// </summary>
      public string t() {
         QTT apply;
         string result;
         if (rH.Le(this.applyParts.M) && rH.Le(this.applyParts.b) && rH.Le(this.applyParts.v) && rH.Le(this.applyParts.k))
         {
            result = null;
         }
         else
         {
            apply = new QTT();
            QpQ.AppendTransformation(apply, "compute", this.applyParts.M);
            if (!rH.Le(this.applyParts.y))
            {
               QpQ.AppendTransformation(apply, "filter", rH.Lp(this.applyParts.y));
            }
            // With both keys and aggregates, the aggregate nests inside groupby: v "(Region)"
            // gives groupby((Region),aggregate(...)). Aggregates without keys become a standalone
            // aggregate(...) step.
            if (this.applyParts.v != null && this.applyParts.b != null)
            {
               QpQ.AppendTransformation(apply, "groupby", this.applyParts.v + ",aggregate(" + rH.Lp(this.applyParts.b) + ")");
            }
            else
            {
               QpQ.AppendTransformation(apply, "groupby", this.applyParts.v);
               if (this.applyParts.b != null)
               {
                  QpQ.AppendTransformation(apply, "aggregate", rH.Lp(this.applyParts.b));
               }
            }
            if (!rH.Le(this.applyParts.k))
            {
               QpQ.AppendTransformation(apply, "filter", rH.Lp(this.applyParts.k));
            }
            result = apply.ToString();
         }
         return result;
      }
      /// <summary>
      /// Records an item under a kind in dwz and creates the list on first use. Items are appended
      /// without any duplicate check. H uses kind vQH.J for each criterion it cannot send.
      /// </summary>
      protected internal void i(vQH kind, object item) {
         HBv<object> items = this.dwz.b(kind);
         if (items == null)
         {
            items = new HBv<object>();
            this.dwz.k(kind, items);
         }
         items.Add(item);
         return;
      }
      public vJd<vQH, HBv<object>> o() {
         vJd<vQH, HBv<object>> items = this.dwz;
         return items;
      }
      /// <summary>
      /// Sets countMode from the select list only. With dwv off the mode is None. Count items alone
      /// give CountOnly (COUNT(*)), and count items plus anything else give InlineCount (COUNT(*),
      /// Name). A list without a count item, including an empty list, leaves countMode unchanged.
      /// </summary>
      private void DetermineCountMode(Hzl query) {
         bool hasCount = false;
         bool hasOther = false;
         foreach (HYY column in query.Pg())
         {
            // Any HYp whose name rH.Dm matches to "count" is a count item, whatever its arguments.
            // Every other item, column or function, sets hasOther.
            if (column is HYp && rH.Dm(column.c(), "count"))
            {
               hasCount = true;
            }
            else
            {
               hasOther = true;
            }
         }
         if (!this.dwv)
         {
            this.countMode = QpQ.es.None;
         }
         else
         {
            if (hasCount && !hasOther)
            {
               this.countMode = QpQ.es.CountOnly;
            }
            else
            {
               if (hasCount)
               {
                  this.countMode = QpQ.es.InlineCount;
               }
            }
         }
         return;
      }
      /// <summary>
      /// Stops at the first item that F(HYp, aggregateFunctions) accepts. Plain columns never
      /// qualify.
      /// </summary>
      private bool HasAggregate(Hpd<HYY> columns) {
         bool found = false;
         foreach (HYY column in columns)
         {
            if (column is HYp && QpQ.F((HYp)column, this.aggregateFunctions))
            {
               found = true;
               break;
            }
         }
         bool result = found;
         return result;
      }
      protected internal virtual string gM(Hzl query) {
         HBv<string> added = new HBv<string>();
         string select = this.w(query, added);
         return select;
      }
      /// <summary>
      /// Builds the $select text. As side effects it fills the parallel expansion lists in C and
      /// may set applyParts.M. The same added list goes to every append within the call. The final
      /// shape depends on dwd: "ExpandAll", "UseStar" or any other value.
      /// </summary>
      public virtual string w(Hzl query, HBv<string> added) {
         HBv<string> columnNames = new HBv<string>();
         QTT select = new QTT();
         QTT compute = new QTT();
         bool hasNavigation = false;
         // In navigation mode, R becomes expansion 0 with empty nested select and filter texts and
         // B set to true, so BuildExpand always writes it. Each registration here and below adds
         // one entry to each of x, dxb, H and B, keeping them index-aligned.
         if (this.g)
         {
            this.C.x.Add(this.R);
            this.C.dxb.Add(new QTT());
            this.C.H.Add(new QTT());
            this.C.B.Add(true);
         }
         // columnNames starts with every selectable column. F later removes each column the query
         // names, so an empty list afterwards means the query asked for every column.
         for (int index = 0; index < this.dwh.h(); index++)
         {
            vvU column = this.dwh.b(index);
            string name = this.F() ? column.w() : QFF.Hx(column);
            if (!this.co(column.w()) && !columnNames.Contains(name))
            {
               columnNames.Add(name);
            }
            // Outside navigation mode, each navigation column whose select is allowed registers
            // its nav property once (checked against C.x) with B false. Such an expansion is
            // written only if it is later marked or given options.
            bool isNavigation = rH.DF(column.dE("other:isnavigation"), false);
            bool supportsSelect = rH.DF(column.dE("other:supportsselect"), true);
            string navProperty = column.dE("other:navproperty");
            if (!this.g && isNavigation && supportsSelect && !this.C.x.Contains((object)navProperty))
            {
               hasNavigation = true;
               this.C.x.Add(navProperty);
               this.C.dxb.Add(new QTT());
               this.C.H.Add(new QTT());
               this.C.B.Add(false);
            }
         }
         bool selectAll = false;
         foreach (HYY item in query.Pg())
         {
            // A star item resets the select text with F(0) and ends the scan, so items after it
            // are not visited.
            if (item is vUN)
            {
               select.F(0);
               selectAll = true;
               break;
            }
            else
            {
               if (item is HGI)
               {
                  this.F(query, (HGI)item, added, columnNames, select);
               }
               else
               {
                  if (item is HYp)
                  {
                     this.s(query, (HYp)item, added, columnNames, select);
                     // A translatable non-aggregate function (dwp on, p() true) also adds "expr as
                     // alias" to compute, joined by ", ". The columns it uses were already
                     // selected by s.
                     if (this.dwp && QpQ.p((HYp)item, this.aggregateFunctions))
                     {
                        compute.BK(compute.i() > 0 ? ", " : "").BK(this.FormatFunction((HYp)item)).BK(" as ").BK(item.u());
                     }
                  }
               }
            }
         }
         if (compute.i() > 0)
         {
            this.applyParts.M = compute.ToString();
         }
         bool useDefault = false;
         // When every column is named (columnNames empty) and the mode is not ExpandAll, UseStar
         // replaces the list with "*". Any other mode drops the list and clears all nested
         // selects, so expansions carry no $select.
         if (!this.dwd.Equals("ExpandAll") && columnNames.SW() == 0)
         {
            select.F(0);
            if (this.dwd.Equals("UseStar"))
            {
               select.BK("*");
               useDefault = true;
            }
            else
            {
               this.C.dxb.Clear();
            }
         }
         else
         {
            // ExpandAll together with a star lists every column explicitly through
            // ExpandAllColumns instead of writing "*".
            if (this.dwd.Equals("ExpandAll") && selectAll)
            {
               columnNames.Clear();
               this.ExpandAllColumns(columnNames, select, added);
               useDefault = true;
            }
            else
            {
               QTT target;
               // Navigation mode with explicit columns. Below version 4 this applies when no
               // select entry holds "/", and at 4 and above when nested selects exist. The first
               // selectable non-parent column (QFF.k false) is then added so the expansion is not
               // empty. At version 4 that column goes into expansion 0's nested select while that
               // select is still empty.
               if (!selectAll && this.g && columnNames.SW() > 0 && ((this.odataVersion < 4d && select.w("/") == -1) || (this.odataVersion >= 4d && this.C.dxb.F() > 0)))
               {
                  target = select;
                  if (this.odataVersion >= 4d && this.C.dxb.e(0).i() == 0)
                  {
                     target = this.C.dxb.e(0);
                  }
                  for (int position = 0; position < this.dwh.h(); position++)
                  {
                     vvU candidate = this.dwh.b(position);
                     if (!QFF.k(candidate) && !this.co(candidate.w()) && !this.F() && rH.DF(candidate.dE("other:supportsselect"), true))
                     {
                        this.Jl(candidate, QpQ.wF(candidate.w(), this.dwh), target, added);
                        break;
                     }
                  }
               }
               else
               {
                  // A star or a complete column list falls back to the default, so navigation
                  // expansions can be appended below.
                  if (selectAll || columnNames.SW() == 0)
                  {
                     useDefault = true;
                  }
               }
            }
         }
         // Runs only when the default applies and at least one navigation property was registered
         // above. ExpandAll first lists every column, and then each navigation column is added
         // under its expansion, which is marked B true.
         if (useDefault && hasNavigation)
         {
            if (this.dwd.Equals("ExpandAll"))
            {
               this.ExpandAllColumns(columnNames, select, added);
            }
            QpQ.AddNavigationExpansions(select, this.odataVersion, this.dwh, this.C, added);
         }
         // With K set (expansions nest under $expand=K), an empty select still requests "id".
         if (this.F() && select.i() == 0)
         {
            select.BK("id");
         }
         string result = select.ToString();
         return result;
      }
      /// <summary>
      /// Lists each non-skipped column once, by resolved name. Columns whose metadata disallows
      /// select are still recorded in columnNames, so they are not retried. Outside navigation
      /// mode, navigation columns go under their expansion and mark it B true. Every other column
      /// goes to the top-level select, cut at its first dot, so "Address.City" becomes "Address".
      /// </summary>
      private void ExpandAllColumns(HBv<string> columnNames, QTT select, HBv<string> added) {
         for (int index = 0; index < this.dwh.h(); index++)
         {
            vvU column = this.dwh.b(index);
            string name = QpQ.wF(column.w(), this.dwh);
            if (!this.co(column.w()) && !columnNames.Contains(name))
            {
               columnNames.Add(name);
               bool isNavigation = rH.DF(column.dE("other:isnavigation"), false);
               bool supportsSelect = rH.DF(column.dE("other:supportsselect"), true);
               if (!supportsSelect)
               {
                  continue;
               }
               string navProperty = column.dE("other:navproperty");
               if (!this.g && isNavigation && !this.C.x.Contains((object)navProperty))
               {
                  QpQ.U(column, column.w(), select, added, navProperty, true, this.odataVersion, this.C);
                  for (int position = 0; position < this.C.x.F(); position++)
                  {
                     if (navProperty.Equals(this.C.x.e(position)))
                     {
                        this.C.B.M(true, position);
                        break;
                     }
                  }
               }
               else
               {
                  name = name.IndexOf('.') > 0 ? QTA.X(name, 0, name.IndexOf('.')) : name;
                  this.Jl(column, name, select, added);
               }
            }
         }
         return;
      }
      /// <summary>
      /// Walks every navigation column whose select is allowed. A "*" is written first when select
      /// is still empty, so the parent's own properties stay selected. At version 4 each column
      /// gets a fresh added list, because nested selects are separate texts. Below 4 the shared
      /// list is used, because nav/col names land in the top-level select.
      /// </summary>
      private static void AddNavigationExpansions(QTT select, double version, pd columns, QpQ.eV expansions, HBv<string> added) {
         for (int index = 0; index < columns.h(); index++)
         {
            vvU column = columns.b(index);
            bool isNavigation = rH.DF(column.dE("other:isnavigation"), false);
            bool supportsSelect = rH.DF(column.dE("other:supportsselect"), true);
            string navProperty = column.dE("other:navproperty");
            if (isNavigation && supportsSelect)
            {
               if (select.i() == 0)
               {
                  select.BK("*");
               }
               QpQ.U(column, QpQ.wF(column.w(), columns), select, version < 4d ? added : new HBv<string>(), navProperty, true, version, expansions);
               for (int position = 0; position < expansions.x.F(); position++)
               {
                  // The first expansion with that name is marked, so BuildExpand writes it even
                  // without options.
                  if (!rH.Le(navProperty) && navProperty.Equals(expansions.x.e(position)))
                  {
                     expansions.B.M(true, position);
                     break;
                  }
               }
            }
         }
         return;
      }
      /// <summary>
      /// Handles one column reference from the select list. Unknown columns are added only with
      /// dxa. Plain columns of the main table (table null, or named like query.Y()) are removed
      /// from columnNames and appended. Navigation columns go to their expansion and mark it. Other
      /// main-table columns are only removed from columnNames.
      /// </summary>
      protected internal virtual void F(Hzl query, HGI column, HBv<string> added, HBv<string> columnNames, QTT select) {
         HzG table = query.dU(column.k());
         if (!this.dwh.s(column.c()))
         {
            if (this.dxa)
            {
               this.AddUnknownColumn(select, column, added);
            }
         }
         else
         {
            vvU definition = this.dwh.A(column.c());
            bool isPseudo = rH.DF(definition.dE("IsPseudoColumn"), false);
            bool isNavigation = rH.DF(definition.dE("other:isnavigation"), false);
            bool supportsSelect = rH.DF(definition.dE("other:supportsselect"), true);
            if (!isPseudo && !isNavigation && supportsSelect && (table == null || table.M().Equals(query.Y())))
            {
               string name = this.F() ? column.c() : QpQ.wF(column.c(), this.dwh);
               if (!this.co(column.c()))
               {
                  string dataType = definition.dE("other:internaldatatype");
                  if (columnNames.Contains(name))
                  {
                     columnNames.Remove(name);
                  }
                  // A "|" in the internal data type marks a complex-typed column. Only its
                  // top-level property is selected, so "Address.City" becomes "Address".
                  if (!rH.Le(dataType) && dataType.Contains("|"))
                  {
                     name = name.IndexOf('.') > 0 ? QTA.X(name, 0, name.IndexOf('.')) : name;
                  }
                  this.Jl(definition, name, select, added);
               }
            }
            else
            {
               // A navigation column is placed under its own nav property with navigation mode
               // forced on, and the matching expansion is marked for output.
               if (isNavigation && supportsSelect)
               {
                  string name = QpQ.wF(column.c(), this.dwh);
                  string navProperty = definition.dE("other:navproperty");
                  QpQ.U(definition, name, select, added, navProperty, true, this.odataVersion, this.C);
                  for (int position = 0; position < this.C.x.F(); position++)
                  {
                     if (navProperty.Equals(this.C.x.e(position)))
                     {
                        this.C.B.M(true, position);
                        break;
                     }
                  }
               }
               else
               {
                  // Pseudo columns and columns without select support are not written. They still
                  // leave columnNames, so they do not trigger the all-columns fallback.
                  if (table == null || table.M().Equals(query.Y()))
                  {
                     string name = QpQ.wF(column.c(), this.dwh);
                     if (columnNames.Contains(name))
                     {
                        columnNames.Remove(name);
                     }
                  }
               }
            }
         }
         return;
      }
      /// <summary>
      /// Wraps an unknown reference in a new vvU built from its c() and u(), so it goes through the
      /// normal append path.
      /// </summary>
      private void AddUnknownColumn(QTT select, HGI column, HBv<string> added) {
         this.Jl(new vvU(column.c(), column.u()), column.c(), select, added);
         return;
      }
      /// <summary>
      /// Builds the aggregate list for $apply. Column items are skipped because they are grouping
      /// keys. Each aggregate becomes one entry, and entries are joined by ",". Translatable
      /// non-aggregate functions go to compute when dwp is on. For example, SUM(Amount) with u()
      /// Total yields "Amount with sum as Total".
      /// </summary>
      private void BuildAggregates(Hpd<HYY> columns) {
         QTT aggregate = new QTT();
         QTT aggregates = new QTT();
         QTT compute = new QTT();
         foreach (HYY column in columns)
         {
            // aggregate is reset for each item, and only non-empty results are appended to
            // aggregates.
            aggregate.F(0);
            if (column is HGI)
            {
               continue;
            }
            if (column is HYp && QpQ.F((HYp)column, this.aggregateFunctions))
            {
               this.AppendAggregate((HYp)column, (HYp)null, aggregate);
            }
            else
            {
               if (column is HYp && this.dwp && QpQ.p((HYp)column, this.aggregateFunctions))
               {
                  compute.BK(compute.i() > 0 ? ", " : "").BK(this.FormatFunction((HYp)column)).BK(" as ").BK(column.u());
               }
            }
            if (aggregate.i() > 0)
            {
               aggregates.BK(aggregates.i() > 0 ? "," : "").BK(aggregate);
            }
         }
         if (aggregates.i() > 0)
         {
            this.applyParts.b = aggregates.ToString();
         }
         if (compute.i() > 0)
         {
            this.applyParts.M = compute.ToString();
         }
         return;
      }
      /// <summary>
      /// Writes one aggregate into text, recursing into nested functions. A name missing from
      /// aggregateFunctions is formatted as a function and inserted at the front, which is how an
      /// inner expression ends up before " with ...". COUNT(DISTINCT x) recurses into the DISTINCT
      /// item with count as parent, giving "x with countdistinct as" followed by the DISTINCT
      /// item's u(). A listed "$count" gives "$count as alias".
      /// </summary>
      private void AppendAggregate(HYp function, HYp parent, QTT text) {
         string name = QpQ.GetAggregateName(function, parent);
         if (QpQ.ContainsIgnoreCase(name, this.aggregateFunctions))
         {
            if (name.Equals("countdistinct") && rH.Dm(function.c(), "count") && function.s().o(0) is HYp)
            {
               this.AppendAggregate((HYp)function.s().o(0), function, text);
            }
            else
            {
               if (!name.Equals("$count"))
               {
                  // Arguments are handled after the " with name as alias" text is written, so each
                  // column or literal is inserted in front of it. A star argument adds nothing.
                  text.BK(" with " + name + " as " + function.u());
                  foreach (HYF argument in function.s())
                  {
                     if (argument is HYp)
                     {
                        this.AppendAggregate((HYp)argument, function, text);
                     }
                     else
                     {
                        if (argument is vUN)
                        {
                           continue;
                        }
                        else
                        {
                           if (argument is HGI)
                           {
                              this.PrependColumn((HGI)argument, text);
                           }
                           else
                           {
                              if (argument is vUM)
                              {
                                 this.PrependLiteral((vUM)argument, text);
                              }
                           }
                        }
                     }
                  }
               }
               else
               {
                  text.BK("$count as " + function.u());
               }
            }
         }
         else
         {
            text.ST(0, this.FormatFunction(function));
         }
         return;
      }
      /// <summary>
      /// Inserts the column path in front of the existing text. With empty text, nothing is
      /// written.
      /// </summary>
      private void PrependColumn(HGI column, QTT text) {
         string path = QpQ.GetColumnPath(column, this.dwh, this.R);
         if (text.i() > 0)
         {
            text.ST(0, path);
         }
         return;
      }
      /// <summary>
      /// Literals that rH.pY accepts are inserted bare. Others are wrapped in single quotes. Both
      /// go at the front of the text.
      /// </summary>
      private void PrependLiteral(vUM literal, QTT text) {
         string value = literal.u();
         if (rH.pY(value))
         {
            text.ST(0, value);
         }
         else
         {
            text.ST(0, "'" + value + "'");
         }
         return;
      }
      /// <summary>
      /// Walks the arguments of a select-list function and selects every column it uses, recursing
      /// into nested functions and skipping star arguments, so the server returns the function's
      /// inputs.
      /// </summary>
      protected internal virtual void s(Hzl query, HYp function, HBv<string> added, HBv<string> columnNames, QTT select) {
         foreach (HYF argument in function.s())
         {
            if (argument is HYp)
            {
               this.s(query, (HYp)argument, added, columnNames, select);
            }
            else
            {
               if (argument is vUN)
               {
                  continue;
               }
               else
               {
                  if (argument is HGI)
                  {
                     this.F(query, (HGI)argument, added, columnNames, select);
                  }
               }
            }
         }
         return;
      }
      /// <summary>
      /// Decides whether a function counts as an aggregate. It does if its aggregate name from
      /// GetAggregateName is listed, or if it is COUNT with a single DISTINCT function argument and
      /// "countdistinct" is listed.
      /// </summary>
      public static bool F(HYp function, string[] aggregates) {
         bool found = QpQ.ContainsIgnoreCase(QpQ.GetAggregateName(function, null), aggregates);
         if (!found && rH.Dm("count", function.c()) && function.s().r() == 1 && function.s().o(0) is HYp && rH.Dm("distinct", ((HYp)function.s().o(0)).c()))
         {
            foreach (string aggregate in aggregates)
            {
               if (rH.Dm(aggregate, "countdistinct"))
               {
                  found = true;
                  break;
               }
            }
         }
         bool result = found;
         return result;
      }
      private static bool ContainsIgnoreCase(string name, string[] names) {
         bool found = false;
         foreach (string candidate in names)
         {
            if (rH.Dm(name, candidate))
            {
               found = true;
               break;
            }
         }
         bool result = found;
         return result;
      }
      /// <summary>
      /// Decides whether a function can be sent as an expression. Any name in dvy qualifies, and
      /// exceptions from that lookup are swallowed. A listed aggregate qualifies only when its
      /// first argument is itself a qualifying function: SUM(LEN(x)) qualifies, SUM(x) does not.
      /// All other names give false.
      /// </summary>
      public static bool p(HYp function, string[] aggregates) {
         bool supported = false;
         string name = null;
         try
         {
            name = QpQ.ValidateFunctionName(function.c(), false);
         }
         catch (System.Exception) {
         }
         if (!rH.Le(name))
         {
            supported = true;
         }
         else
         {
            if (QpQ.ContainsIgnoreCase(QpQ.GetAggregateName(function, null), aggregates))
            {
               if (function.s().r() > 0 && function.s().o(0) is HYp)
               {
                  supported = QpQ.p((HYp)function.s().o(0), aggregates);
               }
               else
               {
                  supported = false;
               }
            }
         }
         bool result = supported;
         return result;
      }
      /// <summary>
      /// Adds a column using this instance's navigation property R and mode g.
      /// </summary>
      protected internal virtual void Jl(vvU column, string name, QTT select, HBv<string> added) {
         QpQ.U(column, name, select, added, this.R, this.g, this.odataVersion, this.C);
         return;
      }
      /// <summary>
      /// Decides where a column name lands. In navigation mode with a nav property, parent columns
      /// (QFF.k) stay in the top-level select. Other columns become navProperty/name below version
      /// 4, or go into that expansion's nested select at 4 and above; nothing is written if
      /// navProperty is not registered in expansions.x. Without a nav property, only non-parent
      /// columns are written. Outside navigation mode, any non-navigation column goes to select.
      /// </summary>
      protected internal static void U(vvU column, string name, QTT select, HBv<string> added, string navProperty, bool navigationMode, double version, QpQ.eV expansions) {
         if (navigationMode)
         {
            if (!rH.Le(navProperty))
            {
               if (QFF.k(column))
               {
                  QFF.e(name, select, added);
               }
               else
               {
                  if (version < 4d)
                  {
                     QFF.e(navProperty + "/" + name, select, added);
                  }
                  else
                  {
                     for (int index = 0; index < expansions.x.F(); index++)
                     {
                        if (navProperty.Equals(expansions.x.e(index)))
                        {
                           QFF.e(name, expansions.dxb.e(index), added);
                           break;
                        }
                     }
                  }
               }
            }
            else
            {
               if (!QFF.k(column))
               {
                  QFF.e(name, select, added);
               }
            }
         }
         else
         {
            if (!rH.DF(column.dE("other:isnavigation"), false))
            {
               QFF.e(name, select, added);
            }
         }
         return;
      }
      /// <summary>
      /// Builds $orderby. Each item that H resolves is appended, with " desc" when item.M() is
      /// HYS.d and ascending otherwise. Aliases exist only with dwo, so without it aggregate sort
      /// items are dropped.
      /// </summary>
      protected internal virtual string gA(Hzl query) {
         QTT orderBy = new QTT();
         vJd<string, string> aliases = null;
         if (this.dwo)
         {
            aliases = QpQ.wi(query.Pg(), this.aggregateFunctions);
         }
         foreach (HzO item in query.Pz())
         {
            // applyParts.i() serves as noApply here. Inside L this runs before applyParts.y and
            // applyParts.v are set for the current query, so only this call's compute and having
            // parts affect it.
            string expression = QpQ.H(item, this.dwh, this.R, this.dwm, this.applyParts.i(), this.aggregateFunctions, aliases);
            if (!rH.Le(expression))
            {
               QFF.e(expression + (item.M() == HYS.d ? " desc" : ""), orderBy, (HBv<string>)null);
            }
         }
         string result = orderBy.ToString();
         return result;
      }
      /// <summary>
      /// Returns the sort expression for one ORDER BY item, or null to skip it. Collection,
      /// navigation and non-sortable columns are skipped, as are paths under the "EvdeFen/"
      /// prefix.
      /// </summary>
      public static string H(HzO item, pd columns, string navProperty, string navigationMode, bool noApply, string[] aggregates, vJd<string, string> aliases) {
         // Column items are looked up with ez.sj. Ordering is suppressed when there is no $apply
         // and navigationMode is "navigation_set". Aggregate items are keyed with ww and replaced
         // by their select alias; without an alias they are skipped.
         string expression = null;
         if (item.r() is HGI)
         {
            HGI column = (HGI)item.r();
            string name = column.c();
            vvU definition = belmelia.ez.sj(name, columns);
            if (!rH.DF(definition.dE("other:iscollection"), false) && !rH.DF(definition.dE("other:isnavigation"), false) && rH.DF(definition.dE("other:supportsorderby"), true))
            {
               string path = QpQ.GetColumnPath(column, columns, navProperty);
               if (!(noApply && rH.Dm("navigation_set", navigationMode)) && !path.StartsWith("EvdeFen/"))
               {
                  expression = path;
               }
            }
         }
         else
         {
            if (item.r() is HYp && QpQ.F((HYp)item.r(), aggregates))
            {
               QTT key = new QTT();
               QpQ.ww((HYp)item.r(), key);
               if (aliases != null && aliases.ContainsKey(key.ToString()))
               {
                  expression = aliases.b(key.ToString());
               }
            }
         }
         string result = expression;
         return result;
      }
      /// <summary>
      /// Builds $expand from the parallel lists in C, one entry per index. Each entry gets $select
      /// and $filter options joined by ";". An entry is written when navigation mode is on, when it
      /// has options, or when B marks it. For example, x ["Orders"] with nested select "Id,Total"
      /// and no filter gives "Orders($select=Id,Total)".
      /// </summary>
      private string BuildExpand() {
         QTT expand = new QTT();
         if (this.C.x.F() > 0)
         {
            for (int index = 0; index < this.C.x.F(); index++)
            {
               QTT options = new QTT();
               if (this.C.dxb.F() > index)
               {
                  QTT select = this.C.dxb.e(index);
                  if (select.i() > 0)
                  {
                     options.BK("$select=" + select);
                  }
               }
               if (this.C.H.F() > 0)
               {
                  QTT filter = this.C.H.e(index);
                  if (filter.i() > 0)
                  {
                     options.BK((options.i() > 0 ? ";" : "") + "$filter=" + filter);
                  }
               }
               if (this.g || options.i() > 0 || this.C.B.e(index))
               {
                  expand.BK(expand.i() > 0 ? "," : "").BK(this.C.x.e(index));
               }
               if (options.i() > 0)
               {
                  expand.BK("(");
                  // With K set and a single expansion, the options move one level down:
                  // "Orders($select=id;$expand=K(...))", with K's value in place of K.
                  if (this.C.x.F() == 1 && this.F())
                  {
                     expand.BK("$select=id;$expand=").BK(this.K).BK("(").BK(options.ToString()).BK("))");
                  }
                  else
                  {
                     expand.BK(options.ToString()).BK(")");
                  }
               }
               else
               {
                  if (this.C.x.F() == 1 && this.F())
                  {
                     expand.BK("($select=id;$expand=").BK(this.K).BK(")");
                  }
               }
            }
         }
         string result = expand.ToString();
         return result;
      }
      /// <summary>
      /// Builds $filter. In navigation mode the key predicate is disabled; otherwise key columns
      /// are counted from dwh.q(). At version 4 each registered expansion first gets its own filter
      /// text in C.H (inExpand true, with that nav property), and then the main pass runs with R. A
      /// raw filter captured from an EvdeFen.Filter comparison replaces the built text.
      /// </summary>
      public virtual string gF(Hzl query) {
         QTT filter = new QTT();
         QTT rawFilter = new QTT();
         if (this.g)
         {
            this.keyPredicate.m = null;
         }
         else
         {
            this.keyPredicate.t(this.dwh.q());
         }
         if (query.PS() != null)
         {
            if (this.odataVersion >= 4d)
            {
               for (int index = 0; index < this.C.x.F(); index++)
               {
                  this.H(this.C.H.e(index), (QTT)null, (HYF)query.PS(), true, (vJd<string, string>)null, this.C.x.e(index));
               }
            }
            this.L(filter, rawFilter, (HYF)query.PS(), false, (vJd<string, string>)null);
         }
         string result;
         if (rawFilter.i() > 0)
         {
            result = rawFilter.ToString();
         }
         else
         {
            result = filter.ToString();
         }
         return result;
      }
      /// <summary>
      /// Runs the same walk as gF and reports whether the filter can be sent whole. It returns
      /// false on an Unsupported root, or when any earlier walk on this instance cleared
      /// filterFullySupported. It repeats gF's side effects, appending again to C.H and dwz and
      /// updating keyPredicate.
      /// </summary>
      public bool gp(Hzl query) {
         QTT filter = new QTT();
         QTT rawFilter = new QTT();
         if (this.g)
         {
            this.keyPredicate.m = null;
         }
         else
         {
            this.keyPredicate.t(this.dwh.q());
         }
         QpQ.ee state = QpQ.ee.Supported;
         if (query.PS() != null)
         {
            if (this.odataVersion >= 4d)
            {
               for (int index = 0; index < this.C.x.F(); index++)
               {
                  this.H(this.C.H.e(index), (QTT)null, (HYF)query.PS(), true, (vJd<string, string>)null, this.C.x.e(index));
               }
            }
            state = this.L(filter, rawFilter, (HYF)query.PS(), false, (vJd<string, string>)null);
         }
         bool result;
         if (state == QpQ.ee.Unsupported || !this.filterFullySupported)
         {
            result = false;
         }
         else
         {
            result = true;
         }
         return result;
      }
      protected internal virtual QpQ.ee L(QTT filter, QTT rawFilter, HYF criteria, bool inExpand, vJd<string, string> aliases) {
         QpQ.ee result = this.H(filter, rawFilter, criteria, inExpand, aliases, this.R);
         return result;
      }
      /// <summary>
      /// Recursive filter translator. Supported means text was written to filter. Ignored means the
      /// criterion is left out without counting as a failure. Unsupported means it is left out,
      /// filterFullySupported is cleared, and the criterion is recorded in dwz under vQH.J at the
      /// end of this method. navProperty is R for the main pass, or an expansion name for a
      /// per-expansion pass.
      /// </summary>
      protected internal virtual QpQ.ee H(QTT filter, QTT rawFilter, HYF criteria, bool inExpand, vJd<string, string> aliases, string navProperty) {
         QpQ.ee result = QpQ.ee.Supported;
         if (criteria is Hpl)
         {
            Hpl logical = (Hpl)criteria;
            // gi is a veto hook, and the base version returns true.
            if (!this.gi(logical))
            {
               this.i(vQH.J, criteria);
               this.filterFullySupported = false;
               return QpQ.ee.Unsupported;
            }
            QTT leftText = new QTT();
            QpQ.ee leftResult = this.H(leftText, rawFilter, logical.s(), inExpand, aliases, navProperty);
            HGx op = logical.G();
            string joiner = "";
            // The joiner depends only on op and the left text, and is written only when both sides
            // produce text. An OR also disables the key predicate, because it no longer pins a
            // single value per key.
            if (op == HGx.you && leftText.i() > 1)
            {
               joiner = " and ";
            }
            else
            {
               if (op == HGx.xw && leftText.i() > 1)
               {
                  joiner = " or ";
                  this.keyPredicate.m = null;
               }
            }
            QTT rightText = new QTT();
            QpQ.ee rightResult = this.H(rightText, rawFilter, logical.q(), inExpand, aliases, navProperty);
            QTT combined = new QTT();
            // Each side is kept only if it is not Unsupported, has text, and stays within I. A
            // side that overflows becomes Unsupported, and an overflowing right side of an AND is
            // also recorded in dwz.
            if (leftResult != QpQ.ee.Unsupported && leftText.i() > 0)
            {
               if (this.I == -1 || (combined.i() + leftText.i() <= this.I))
               {
                  combined.BK(leftText);
               }
               else
               {
                  leftResult = QpQ.ee.Unsupported;
                  this.filterFullySupported = false;
               }
            }
            if (rightResult != QpQ.ee.Unsupported && rightText.i() > 0)
            {
               if (this.I == -1 || (combined.i() + rightText.i() <= this.I))
               {
                  if (combined.i() > 0)
                  {
                     combined.BK(joiner);
                  }
                  combined.BK(rightText);
               }
               else
               {
                  rightResult = QpQ.ee.Unsupported;
                  this.filterFullySupported = false;
                  if (op == HGx.you)
                  {
                     this.i(vQH.J, logical.q());
                  }
               }
            }
            // Dropping one side of an AND only widens the result, but dropping a side of an OR
            // would lose rows. So an OR with any unsupported side writes nothing and becomes
            // Unsupported below.
            if ((leftResult == QpQ.ee.Unsupported || rightResult == QpQ.ee.Unsupported) && op == HGx.xw)
            {
               combined.F(0);
            }
            if ((leftResult == QpQ.ee.Unsupported || rightResult == QpQ.ee.Unsupported) && op == HGx.you && filter.L("not ") == (filter.i() - 4))
            {
               combined.F(filter.i() - 4);
            }
            if (combined.i() > 0 && (((filter.i() + combined.i()) <= this.I) || (this.I == -1)))
            {
               filter.BK((op == HGx.xw ? "(" : "") + combined.ToString() + (op == HGx.xw ? ")" : ""));
            }
            else
            {
               result = QpQ.ee.Unsupported;
               this.filterFullySupported = false;
            }
         }
         else
         {
            // A NOT writes "not " before its child and removes those four characters with q(...)
            // if the child is Unsupported. A negation also disables the key predicate.
            if (criteria is Hpc)
            {
               this.keyPredicate.m = null;
               filter.BK("not ");
               result = this.H(filter, rawFilter, ((Hpc)criteria).r(), inExpand, aliases, navProperty);
               if (result == QpQ.ee.Unsupported)
               {
                  filter.q(filter.i() - 4, filter.i());
               }
            }
            else
            {
               if (criteria is HYp)
               {
                  // A bare function used as a condition is written as its formatted text, and only
                  // when dwu allows functions in filters. Its return type is not checked.
                  if (this.dwu)
                  {
                     this.keyPredicate.m = null;
                     QpQ.et operand = this.ResolveFunctionOperand((HYp)criteria, aliases);
                     if (!rH.Le(operand.m))
                     {
                        filter.BK(operand.m);
                     }
                  }
                  else
                  {
                     result = QpQ.ee.Unsupported;
                  }
               }
               else
               {
                  if (criteria is HpJ)
                  {
                     // Both operands are resolved to et values (column, literal, function, or HGA
                     // value list) before any check runs. A function on the left is also allowed
                     // when having aliases are supplied.
                     HpJ comparison = (HpJ)criteria;
                     QpQ.et left = new QpQ.et();
                     QpQ.et right = new QpQ.et();
                     string leftColumn = "";
                     string rightColumn = "";
                     try
                     {
                        if (comparison.q() is HGI)
                        {
                           left = this.cL((HGI)comparison.q());
                           leftColumn = ((HGI)comparison.q()).c();
                        }
                        else
                        {
                           if (comparison.q() is vUM)
                           {
                              left = (QpQ.et)belmelia.ez.sM((vUM)comparison.q(), new QpQ.et());
                           }
                           else
                           {
                              if (comparison.q() is HYp)
                              {
                                 if (this.dwu || (aliases != null && aliases.n() > 0))
                                 {
                                    left = this.ResolveFunctionOperand((HYp)comparison.q(), aliases);
                                 }
                                 else
                                 {
                                    result = QpQ.ee.Unsupported;
                                 }
                              }
                           }
                        }
                        if (comparison.o() is HGI)
                        {
                           right = this.cL((HGI)comparison.o());
                           rightColumn = ((HGI)comparison.o()).c();
                        }
                        else
                        {
                           if (comparison.o() is vUM)
                           {
                              right = (QpQ.et)belmelia.ez.sM((vUM)comparison.o(), new QpQ.et());
                           }
                           else
                           {
                              if (comparison.o() is HYp)
                              {
                                 if (this.dwu)
                                 {
                                    right = this.ResolveFunctionOperand((HYp)comparison.o(), aliases);
                                 }
                                 else
                                 {
                                    result = QpQ.ee.Unsupported;
                                 }
                              }
                              else
                              {
                                 if (comparison.o() is HGA)
                                 {
                                    right = (QpQ.et)belmelia.ez.si((HGA)comparison.o(), new QpQ.et());
                                 }
                                 else
                                 {
                                    if (comparison.o() is Hzp)
                                    {
                                       result = QpQ.ee.Unsupported;
                                    }
                                 }
                              }
                           }
                        }
                     }
                     catch (OW error)
                     {
                        // Errors whose F() reads "SQL Exception", the text passed to QzQ.D when
                        // function formatting rejects a function, make only this comparison
                        // Unsupported. Any other OW propagates. In both cases the key predicate is
                        // disabled.
                        this.keyPredicate.m = null;
                        if (error.F().Equals("SQL Exception"))
                        {
                           result = QpQ.ee.Unsupported;
                        }
                        else
                        {
                           throw;
                        }
                     }
                     // Captures the key predicate. An equality between a key column (r.G()) that
                     // is not a pseudo operand and a literal records the literal under that column
                     // and counts a match. Any other comparison, including a repeated key column,
                     // disables the predicate. For example, "Id eq 5" on a single-key set later
                     // yields entityPath followed by the formatted 5 in parentheses.
                     if (this.keyPredicate.m != null && comparison.h() == HFF.B && comparison.q() is HGI && left.r != null && left.r.G() && left.w != belmelia.ez.pI.a && comparison.o() is vUM && !this.keyPredicate.m.ContainsKey(left.r))
                     {
                        this.keyPredicate.m.k(left.r, right.m);
                        this.keyPredicate.H += 1;
                     }
                     else
                     {
                        if (this.keyPredicate.m != null && comparison.h() == HFF.B && comparison.o() is HGI && right.r != null && right.r.G() && right.w != belmelia.ez.pI.a && comparison.q() is vUM && !this.keyPredicate.m.ContainsKey(right.r))
                        {
                           this.keyPredicate.m.k(right.r, left.m);
                           this.keyPredicate.H += 1;
                        }
                        else
                        {
                           this.keyPredicate.m = null;
                        }
                     }
                     bool filterable = false;
                     // Both operand columns must allow filtering (other:supportsfilter, default
                     // true). A collection operand also needs a lambda operator other than "none".
                     if ((left.r == null || rH.DF(left.r.dE("other:supportsfilter"), true)) && (right.r == null || rH.DF(right.r.dE("other:supportsfilter"), true)))
                     {
                        filterable = !right.O && !left.O || !this.lambdaOperator.Equals("none");
                     }
                     if (!filterable)
                     {
                        result = QpQ.ee.Unsupported;
                     }
                     else
                     {
                        // IN and NOT IN need a non-empty value list on the right. Every other
                        // operator must not have one.
                        if (comparison.h() == HFF.D || comparison.h() == HFF.O)
                        {
                           if (!(right.M != null && right.M.SW() != 0))
                           {
                              result = QpQ.ee.Unsupported;
                           }
                        }
                        else
                        {
                           if (right.M != null && right.M.SW() > 0)
                           {
                              result = QpQ.ee.Unsupported;
                           }
                           else
                           {
                              // Outside expansion passes, an equality between the EvdeFen.Filter
                              // pseudo column and a pI.g operand puts that operand's text into
                              // rawFilter, replacing anything already there. gF then returns that
                              // text instead of the built filter. Comparisons on other pseudo
                              // operands are Ignored.
                              if (!inExpand && comparison.h() == HFF.B && ((left.w == belmelia.ez.pI.a && rH.Dm("EvdeFen.Filter", left.m) && right.w == belmelia.ez.pI.g) || (right.w == belmelia.ez.pI.a && rH.Dm("EvdeFen.Filter", right.m) && left.w == belmelia.ez.pI.g)))
                              {
                                 string pseudoName = "";
                                 string pseudoValue = "";
                                 if (left.w == belmelia.ez.pI.a)
                                 {
                                    pseudoName = left.m;
                                    pseudoValue = right.m;
                                 }
                                 else
                                 {
                                    pseudoName = right.m;
                                    pseudoValue = left.m;
                                 }
                                 if (QTA.c(pseudoName, "EvdeFen.Filter"))
                                 {
                                    rawFilter.F(0);
                                    rawFilter.BK(pseudoValue);
                                 }
                              }
                              else
                              {
                                 if (left.w == belmelia.ez.pI.a || right.w == belmelia.ez.pI.a)
                                 {
                                    result = QpQ.ee.Ignored;
                                 }
                              }
                           }
                        }
                     }
                     // The operator is looked up even when the comparison is already Unsupported,
                     // and "skipcriteria" forces Unsupported. For custom filter columns the result
                     // is overwritten by aR: Ignored when it returns true, Unsupported otherwise.
                     // Since the base returns false, such comparisons never reach the filter text
                     // by default.
                     string operatorName = this.F(comparison, left, right);
                     if (operatorName.Equals("skipcriteria"))
                     {
                        result = QpQ.ee.Unsupported;
                     }
                     else
                     {
                        if (this.customFilterColumns != null && ((comparison.q() is HGI && this.customFilterColumns.Contains(((HGI)comparison.q()).c().ToLower())) || (comparison.o() is HGI && this.customFilterColumns.Contains(((HGI)comparison.o()).c().ToLower()))))
                        {
                           result = this.aR(comparison.q(), comparison.h(), comparison.o()) ? QpQ.ee.Ignored : QpQ.ee.Unsupported;
                        }
                     }
                     // Applies in navigation mode or when a nav property is given. A column under
                     // the current nav property, or any non-parent column in navigation mode,
                     // needs dww plus a version above 2 or f "navigation_single". Outside an
                     // expansion pass it is prefixed as navProperty/column. With no nav property,
                     // a parent column on the left makes the comparison Ignored; on the right it
                     // only sets inExpand.
                     bool hasNavProperty = !rH.Le(navProperty);
                     bool navigationFilter = false;
                     bool isParentColumn = false;
                     if (this.g || hasNavProperty)
                     {
                        if (left.w == belmelia.ez.pI.m)
                        {
                           vvU definition = this.dwh.A(leftColumn);
                           bool isNavigation = rH.DF(definition.dE("other:isnavigation"), false);
                           bool supportsSelect = rH.DF(definition.dE("other:supportsselect"), true);
                           string columnNavProperty = definition.dE("other:navproperty");
                           isParentColumn = QFF.k(definition);
                           if ((this.g && !isParentColumn && hasNavProperty) || (hasNavProperty && isNavigation && supportsSelect && navProperty.Equals(columnNavProperty)))
                           {
                              if (this.dww && (this.odataVersion > 2d || this.f.Equals("navigation_single")))
                              {
                                 navigationFilter = true;
                                 if (!inExpand)
                                 {
                                    left.m = navProperty + "/" + left.m;
                                 }
                              }
                              else
                              {
                                 result = QpQ.ee.Unsupported;
                              }
                           }
                           else
                           {
                              if (isParentColumn && !hasNavProperty)
                              {
                                 result = QpQ.ee.Ignored;
                              }
                           }
                        }
                        if (right.w == belmelia.ez.pI.m)
                        {
                           vvU definition = this.dwh.A(rightColumn);
                           bool isNavigation = rH.DF(definition.dE("other:isnavigation"), false);
                           bool supportsSelect = rH.DF(definition.dE("other:supportsselect"), true);
                           string columnNavProperty = definition.dE("other:navproperty");
                           isParentColumn = QFF.k(definition);
                           if ((this.g && !isParentColumn && hasNavProperty) || (hasNavProperty && isNavigation && supportsSelect && navProperty.Equals(columnNavProperty)))
                           {
                              if (this.dww && (this.odataVersion > 2d || this.f.Equals("navigation_single")))
                              {
                                 navigationFilter = true;
                                 if (!inExpand)
                                 {
                                    right.m = navProperty + "/" + right.m;
                                 }
                              }
                              else
                              {
                                 result = QpQ.ee.Unsupported;
                              }
                           }
                           else
                           {
                              if (isParentColumn && !hasNavProperty)
                              {
                                 inExpand = true;
                              }
                           }
                        }
                     }
                     // In an expansion pass, a navigation comparison is Ignored and writes nothing
                     // to that expansion's filter.
                     if (inExpand && navigationFilter)
                     {
                        result = QpQ.ee.Ignored;
                     }
                     // Text is built only for comparisons that are still Supported. The data type
                     // comes from t() and any enum type from u(). A comparison against a column
                     // whose resolved name is empty produces empty text.
                     if (result == QpQ.ee.Supported)
                     {
                        string dataType = this.t(left, right);
                        string enumType = this.u(left, right);
                        string expression = "";
                        if (!(left.w == belmelia.ez.pI.m && left.m.Equals("")) && (!(right.w == belmelia.ez.pI.m && right.m.Equals(""))))
                        {
                           // Value lists go through N, which yields an OR chain, or nothing when
                           // the chain exceeds I.
                           if (right.M != null && right.M.SW() > 0)
                           {
                              expression = this.N(left, right, dataType, enumType, rightColumn, leftColumn, comparison);
                              if (rH.Le(expression))
                              {
                                 result = QpQ.ee.Unsupported;
                              }
                           }
                           else
                           {
                              // Collection operands become a lambda. Element types outside the
                              // Edm. namespace without an enum type are refused, and throw an
                              // error when dws is set. Otherwise the column is moved to the left
                              // and the operator mirrored, so 5 lt Tags becomes Tags/any(x: x gt
                              // 5) with the default lambda operator. like is refused here.
                              if (left.O || right.O)
                              {
                                 if (dataType.IndexOf("Edm.") == -1 && rH.Le(enumType))
                                 {
                                    result = QpQ.ee.Unsupported;
                                    if (this.dws)
                                    {
                                       throw new OW("500", "Unable to support filtering on collections of complex types.");
                                    }
                                 }
                                 else
                                 {
                                    if (left.w != belmelia.ez.pI.m)
                                    {
                                       QpQ.et swap = right;
                                       right = left;
                                       left = swap;
                                       if (operatorName.Equals("gt"))
                                       {
                                          operatorName = "lt";
                                       }
                                       else
                                       {
                                          if (operatorName.Equals("ge"))
                                          {
                                             operatorName = "le";
                                          }
                                          else
                                          {
                                             if (operatorName.Equals("lt"))
                                             {
                                                operatorName = "gt";
                                             }
                                             else
                                             {
                                                if (operatorName.Equals("le"))
                                                {
                                                   operatorName = "ge";
                                                }
                                             }
                                          }
                                       }
                                    }
                                    if (operatorName.Equals("like"))
                                    {
                                       result = QpQ.ee.Unsupported;
                                    }
                                    expression = left.m + "/" + this.lambdaOperator + "(x: x " + operatorName + " " + this.JK(right, dataType, enumType, leftColumn) + ")";
                                 }
                              }
                              else
                              {
                                 // like needs dwt and an edm.string type as Qzl.r normalises it.
                                 // Operands of kinds g, b, w, y or B are formatted first, and the
                                 // pattern goes through k(). A pattern that k() cannot map yields
                                 // Unsupported.
                                 if (operatorName.Equals("like"))
                                 {
                                    if (this.dwt && Qzl.r(dataType).Equals("edm.string"))
                                    {
                                       if (left.w == belmelia.ez.pI.g || left.w == belmelia.ez.pI.b || left.w == belmelia.ez.pI.w || left.w == belmelia.ez.pI.y || left.w == belmelia.ez.pI.B)
                                       {
                                          left.m = this.JK(left, dataType, enumType, rightColumn);
                                       }
                                       expression = this.k(left.m, right.m);
                                       result = rH.Le(expression) ? QpQ.ee.Unsupported : result;
                                    }
                                    else
                                    {
                                       result = QpQ.ee.Unsupported;
                                       this.filterFullySupported = false;
                                    }
                                 }
                                 else
                                 {
                                    // For a boolean formula, an empty right side, or "TRUE" with
                                    // dwy, writes the left text alone. Otherwise the left text is
                                    // compared with eq against the formatted right value.
                                    if (operatorName.Equals("booleanformula"))
                                    {
                                       if (right.m.Equals(""))
                                       {
                                          expression = left.m;
                                       }
                                       else
                                       {
                                          if (right.m.Equals("TRUE") && this.dwy)
                                          {
                                             expression = left.m;
                                          }
                                          else
                                          {
                                             if (right.w == belmelia.ez.pI.g || right.w == belmelia.ez.pI.b || right.w == belmelia.ez.pI.w || right.w == belmelia.ez.pI.y || right.w == belmelia.ez.pI.B)
                                             {
                                                right.m = this.JK(right, dataType, enumType, leftColumn);
                                             }
                                             expression = left.m + " eq " + right.m;
                                          }
                                       }
                                    }
                                    else
                                    {
                                       // For an ordinary comparison, operands of value kinds on
                                       // either side are formatted against the other side's
                                       // column. h() then joins left, operator and right, for
                                       // example Price gt 10 with 10 formatted for Price's type.
                                       if (left.w == belmelia.ez.pI.g || left.w == belmelia.ez.pI.b || left.w == belmelia.ez.pI.w || left.w == belmelia.ez.pI.y || left.w == belmelia.ez.pI.B)
                                       {
                                          left.m = this.JK(left, dataType, enumType, rightColumn);
                                       }
                                       if (right.w == belmelia.ez.pI.g || right.w == belmelia.ez.pI.b || right.w == belmelia.ez.pI.w || right.w == belmelia.ez.pI.y || right.w == belmelia.ez.pI.B)
                                       {
                                          right.m = this.JK(right, dataType, enumType, leftColumn);
                                       }
                                       expression = this.h(left, operatorName, right, left.U);
                                    }
                                 }
                              }
                           }
                        }
                        // In navigation_set mode, a main-pass comparison on a non-parent column is
                        // wrapped in any() over the navigation property, so Lines/Qty gt 1 becomes
                        // Lines/any(Lines: Lines/Qty gt 1).
                        if (hasNavProperty && !inExpand && this.dwm.Equals("navigation_set") && !isParentColumn)
                        {
                           expression = navProperty + "/any(" + navProperty + ": " + expression + ")";
                        }
                        // Y is a final veto hook, and the base accepts every expression.
                        if (result != QpQ.ee.Unsupported && this.Y(expression, comparison))
                        {
                           filter.BK(expression);
                        }
                        else
                        {
                           result = QpQ.ee.Unsupported;
                        }
                     }
                  }
                  else
                  {
                     this.filterFullySupported = false;
                  }
               }
            }
         }
         // The single place where refused criteria are recorded. A logical node whose side failed
         // may be recorded together with that side.
         if (result == QpQ.ee.Unsupported)
         {
            this.filterFullySupported = false;
            this.i(vQH.J, criteria);
         }
         return result;
      }
      /// <summary>
      /// Returns the enum type of the first column operand that is flagged other:isenumeration and
      /// whose type contains ".Edm.". Text after the last "|" is kept, then everything from ".Edm."
      /// on is removed, so "Sales.Color.Edm.Int32" gives "Sales.Color". Otherwise the result keeps
      /// its initial value.
      /// </summary>
      protected internal string u(QpQ.et left, QpQ.et right) {
         string enumType = "";
         if (left.w == belmelia.ez.pI.m && left.r != null && rH.DF(left.r.dE("other:isenumeration"), false) && (left.U.IndexOf(".Edm.") > -1))
         {
            enumType = left.U;
            if (enumType.IndexOf('|') > -1)
            {
               enumType = QTA.M(enumType, enumType.LastIndexOf('|') + 1);
            }
            enumType = QTA.X(enumType, 0, enumType.IndexOf(".Edm."));
         }
         else
         {
            if (right.w == belmelia.ez.pI.m && right.r != null && rH.DF(right.r.dE("other:isenumeration"), false) && (right.U.IndexOf(".Edm.") > -1))
            {
               enumType = right.U;
               if (enumType.IndexOf('|') > -1)
               {
                  enumType = QTA.M(enumType, enumType.LastIndexOf('|') + 1);
               }
               enumType = QTA.X(enumType, 0, enumType.IndexOf(".Edm."));
            }
         }
         string result = enumType;
         return result;
      }
      protected internal virtual string h(QpQ.et left, string operatorName, QpQ.et right, string dataType) {
         string expression = left.m + " " + operatorName + " " + right.m;
         return expression;
      }
      protected internal virtual string N(QpQ.et left, QpQ.et right, string dataType, string enumType, string rightColumn, string leftColumn, HpJ comparison) {
         QTT values = new QTT();
         string expression;
         if (left.w == belmelia.ez.pI.g || left.w == belmelia.ez.pI.b || left.w == belmelia.ez.pI.w || left.w == belmelia.ez.pI.y || left.w == belmelia.ez.pI.B)
         {
            left.m = this.JK(left, dataType, enumType, rightColumn);
         }
         this.X(values, left, right, dataType, leftColumn, enumType, comparison.h());
         if (values.i() > 0 && (((values.i() <= this.I) || (this.I == -1))))
         {
            if (comparison.h() == HFF.O)
            {
               expression = "not(" + values.ToString() + ")";
            }
            else
            {
               expression = "(" + values.ToString() + ")";
            }
         }
         else
         {
            expression = "";
         }
         return expression;
      }
      /// <summary>
      /// Enumerates the value list and formats each value for the column's type. The enum type
      /// applies only when the right operand is of kind pI.g. The enumerator is disposed even if
      /// formatting throws.
      /// </summary>
      protected internal virtual void X(QTT text, QpQ.et left, QpQ.et right, string dataType, string column, string enumType, HFF op) {
         QOp<string> values = right.M.r();
         try
         {
            while (values.MoveNext())
            {
               string value = values.Current;
               string formatted = this.JK(value, dataType, ((right.w == belmelia.ez.pI.g) ? enumType : ""), column);
               text.BK((text.i() > 0 ? " or " : "") + left.m + " eq " + formatted);
            }
         }
         finally
         {
            if (values != null)
            {
               ((System.IDisposable)values).Dispose();
            }
         }
         return;
      }
      /// <summary>
      /// Checks a criterion against routine parameters. connection.Jv looks up entries for the
      /// table, the first entry's parameters are fetched through belmelia.ez.V and indexed by
      /// lower-cased name, and D then walks the criterion.
      /// </summary>
      protected internal virtual bool L(HYF criteria, er connection, string table) {
         vQM[] procedures = connection.Jv(connection.Iz(), connection.aC(), table);
         vQW[] parameters = belmelia.ez.V(connection, procedures[0].k());
         vJd<string, vQW> byName = new vJd<string, vQW>();
         foreach (vQW parameter in parameters)
         {
            byName.k(parameter.k().ToLower(), parameter);
         }
         bool result = this.D(criteria, byName);
         return result;
      }
      /// <summary>
      /// Returns true when every comparison names a parameter whose direction rH.Dm matches to
      /// "IN". Both sides of a logical node are always evaluated, so every failing comparison is
      /// recorded in dwz. Other node kinds pass. The column is taken from the left operand, or from
      /// the right when the left is not a column.
      /// </summary>
      protected internal virtual bool D(HYF criteria, vJd<string, vQW> parameters) {
         bool leftResult;
         if (criteria is Hpl)
         {
            leftResult = this.D(((Hpl)criteria).s(), parameters);
            bool rightResult = this.D(((Hpl)criteria).q(), parameters);
            return leftResult && rightResult;
         }
         if (criteria is Hpc)
         {
            return this.D(((Hpc)criteria).r(), parameters);
         }
         if (criteria is HpJ)
         {
            bool isInput = false;
            HpJ comparison = (HpJ)criteria;
            string name;
            if (comparison.q() is HGI)
            {
               name = ((HGI)comparison.q()).c();
            }
            else
            {
               name = ((HGI)comparison.o()).c();
            }
            vQW parameter = parameters.b(name.ToLower());
            if (parameter != null && rH.Dm(parameter.dE("direction"), "IN"))
            {
               isInput = true;
            }
            if (!isInput)
            {
               this.i(vQH.J, criteria);
               return false;
            }
         }
         return true;
      }
      /// <summary>
      /// Hook for custom filter columns. The base never accepts, so such comparisons are
      /// Unsupported.
      /// </summary>
      protected internal virtual bool aR(HYF left, HFF op, HYF right) {
         bool result = false;
         return result;
      }
      protected internal virtual bool Y(string expression, HpJ comparison) {
         bool result = true;
         return result;
      }
      protected internal virtual bool gi(Hpl logical) {
         bool result = true;
         return result;
      }
      /// <summary>
      /// Maps a like pattern to an OData call according to TY.r's kind. TY.e.h drops the first and
      /// last characters and uses contains(col,'v') above version 3, or substringof('v',col)
      /// otherwise. TY.e.w drops the last character for startswith, TY.e.B drops the first for
      /// endswith, and TY.e.M compares with eq. Other kinds give empty text, which H treats as
      /// Unsupported.
      /// </summary>
      protected internal virtual string k(string column, string pattern) {
         string expression = "";
         string value = pattern;
         TY.e kind = TY.r(value);
         if (kind.Equals(TY.e.h))
         {
            value = QTA.X(value, 1, value.Length - 1);
            if (this.odataVersion > 3d)
            {
               expression = "contains(" + column + ",'" + value + "')";
            }
            else
            {
               expression = "substringof('" + value + "'," + column + ")";
            }
         }
         else
         {
            if (kind.Equals(TY.e.w))
            {
               value = QTA.X(value, 0, value.Length - 1);
               expression = "startswith(" + column + ", '" + value + "')";
            }
            else
            {
               if (kind.Equals(TY.e.B))
               {
                  value = QTA.M(value, 1);
                  expression = "endswith(" + column + ", '" + value + "')";
               }
               else
               {
                  if (kind.Equals(TY.e.M))
                  {
                     expression = column + " eq '" + value + "'";
                  }
               }
            }
         }
         string result = expression;
         return result;
      }
      /// <summary>
      /// Chooses the type used to format both operands: left.U, else right.U, else QFF.M(8) when
      /// either side is of kind pI.b, else QFF.M(16).
      /// </summary>
      protected internal string t(QpQ.et left, QpQ.et right) {
         string dataType = left.U;
         if (rH.Le(dataType))
         {
            dataType = right.U;
         }
         if (rH.Le(dataType))
         {
            dataType = right.U;
         }
         if (rH.Le(dataType))
         {
            if (right.w == belmelia.ez.pI.b || left.w == belmelia.ez.pI.b)
            {
               dataType = QFF.M(8);
            }
            else
            {
               dataType = QFF.M(16);
            }
         }
         return dataType;
      }
      /// <summary>
      /// Gives the operator name for a comparison against a bare value by calling F with no left
      /// operand.
      /// </summary>
      protected internal virtual string c(HpJ comparison, string value) {
         QpQ.et operand = new QpQ.et();
         operand.m = value;
         string result = this.F(comparison, (QpQ.et)null, operand);
         return result;
      }
      /// <summary>
      /// Maps the comparison's HFF operator to an OData operator name. left is not read. HFF.g
      /// gives eq for a null right value, booleanformula for "TRUE", and skipcriteria otherwise.
      /// HFF.m gives skipcriteria for null and ne otherwise. HFF.D and HFF.O both give "in", and N
      /// tells them apart. Unknown operators give skipcriteria.
      /// </summary>
      protected internal virtual string F(HpJ comparison, QpQ.et left, QpQ.et right) {
         string value = right.m;
         string operatorName = "";
         if ((comparison.h() == HFF.B))
         {
            operatorName = "eq";
         }
         else
         {
            if ((comparison.h() == HFF.y))
            {
               operatorName = "ne";
            }
            else
            {
               if ((comparison.h() == HFF.J))
               {
                  operatorName = "gt";
               }
               else
               {
                  if ((comparison.h() == HFF.l))
                  {
                     operatorName = "ge";
                  }
                  else
                  {
                     if ((comparison.h() == HFF.W))
                     {
                        operatorName = "lt";
                     }
                     else
                     {
                        if ((comparison.h() == HFF.a))
                        {
                           operatorName = "le";
                        }
                        else
                        {
                           if ((comparison.h() == HFF.g))
                           {
                              if (value == null)
                              {
                                 operatorName = "eq";
                              }
                              else
                              {
                                 if (value.Equals("TRUE"))
                                 {
                                    operatorName = "booleanformula";
                                 }
                                 else
                                 {
                                    operatorName = "skipcriteria";
                                 }
                              }
                           }
                           else
                           {
                              if ((comparison.h() == HFF.m))
                              {
                                 if (value == null)
                                 {
                                    operatorName = "skipcriteria";
                                 }
                                 else
                                 {
                                    operatorName = "ne";
                                 }
                              }
                              else
                              {
                                 if ((comparison.h() == HFF.h))
                                 {
                                    operatorName = "like";
                                 }
                                 else
                                 {
                                    if ((comparison.h() == HFF.v))
                                    {
                                       operatorName = "booleanformula";
                                    }
                                    else
                                    {
                                       if (comparison.h() == HFF.D || comparison.h() == HFF.O)
                                       {
                                          operatorName = "in";
                                       }
                                       else
                                       {
                                          operatorName = "skipcriteria";
                                       }
                                    }
                                 }
                              }
                           }
                        }
                     }
                  }
               }
            }
         }
         string result = operatorName;
         return result;
      }
      /// <summary>
      /// Turns a column reference into a filter operand. Internal names under the "EvdeFen."
      /// prefix and pseudo columns become pseudo operands, and complex-type paths use "/".
      /// </summary>
      protected internal QpQ.et cL(HGI column) {
         // The type, collection flag and column metadata come from the definition found by ez.sj.
         // other:internalcolumnname is preferred over w() as the operand text.
         QpQ.et operand = new QpQ.et();
         operand.w = belmelia.ez.pI.m;
         vvU definition = belmelia.ez.sj(column.c(), this.dwh);
         operand.r = definition;
         operand.O = rH.DF(definition.dE("other:iscollection"), operand.O);
         operand.U = definition.dE("other:internaldatatype");
         string name = definition.dE("other:internalcolumnname");
         if (rH.Le(name))
         {
            name = definition.w();
         }
         if (name.StartsWith("EvdeFen."))
         {
            operand.w = belmelia.ez.pI.a;
         }
         else
         {
            // For example, "Address.City" with a "|" type becomes "Address/City". Names with the
            // EvdeFen. prefix keep their dots.
            if (name.IndexOf('.') > -1 && !rH.Le(operand.U) && operand.U.Contains("|"))
            {
               name = name.Replace('.', '/');
            }
         }
         operand.m = name;
         if (this.cM(column.c()))
         {
            operand.w = belmelia.ez.pI.a;
         }
         return operand;
      }
      /// <summary>
      /// Resolves function operands. Non-aggregates become their formatted text. Aggregates, as in
      /// a having clause, are replaced by the alias of the same aggregate in SELECT, found by ww
      /// key; without one, an OW "500" is thrown. The type comes from GetFunctionReturnType, so the
      /// other side is formatted to match.
      /// </summary>
      private QpQ.et ResolveFunctionOperand(HYp function, vJd<string, string> aliases) {
         QpQ.et operand = new QpQ.et();
         operand.w = belmelia.ez.pI.h;
         QTT key;
         if (!QpQ.F(function, this.aggregateFunctions))
         {
            operand.m = this.FormatFunction(function);
         }
         else
         {
            key = new QTT();
            QpQ.ww(function, key);
            if (aliases.ContainsKey(key.ToString()))
            {
               operand.m = aliases.b(key.ToString());
            }
            else
            {
               throw new OW("500", "Unable to resolve a match for the Having element " + function.u() + ". Value must also be specified in SELECT.");
            }
         }
         operand.U = this.GetFunctionReturnType(function);
         return operand;
      }
      /// <summary>
      /// Joins the resolved grouping keys with ",", so Region and Year give "(Region,Year)". When
      /// no key resolves the result is null, and t() then omits groupby.
      /// </summary>
      private static string BuildGroupBy(Hpd<HYF> items, pd columns, bool flag, string navProperty) {
         QTT groupBy = new QTT();
         foreach (HYF item in items)
         {
            string name = QpQ.i(item, columns, flag, navProperty);
            if (!rH.Le(name))
            {
               groupBy.BK(groupBy.i() > 0 ? "," : "").BK(rH.Lp(name));
            }
         }
         string result;
         if (groupBy.i() > 0)
         {
            result = "(" + groupBy.ToString() + ")";
         }
         else
         {
            result = null;
         }
         return result;
      }
      /// <summary>
      /// Only column references known to dwh give a key. The resolved path is used (with the nav
      /// prefix and "/" for complex types), or the raw name if no path came back. Anything else
      /// yields null and is skipped.
      /// </summary>
      public static string i(HYF item, pd columns, bool flag, string navProperty) {
         string none = null;
         if (item is HGI && columns.s(((HGI)item).c()))
         {
            string path = QpQ.GetColumnPath((HGI)item, columns, navProperty);
            if (path == null)
            {
               path = ((HGI)item).c();
            }
            return path;
         }
         return none;
      }
      /// <summary>
      /// Builds having text for $apply, only with dwo and a having clause; the query is treated as
      /// Hzc. Each aggregate in SELECT is keyed by ww so the having walk can refer to it by alias:
      /// SUM(Amount) AS Total lets HAVING SUM(Amount) &gt; 100 become Total gt followed by the
      /// formatted 100. A throwaway raw filter keeps pseudo filters out of $filter.
      /// </summary>
      private string BuildHavingFilter(Hzl query) {
         if (!this.dwo || ((Hzc)query).D() == null)
         {
            return null;
         }
         vJd<string, string> aliases = QpQ.wi(query.Pg(), this.aggregateFunctions);
         QTT key = new QTT();
         foreach (HYY column in query.Pg())
         {
            if (column is HYp && QpQ.F((HYp)column, this.aggregateFunctions))
            {
               QpQ.ww(column, key);
               aliases.k(key.ToString(), column.u());
               key.F(0);
            }
         }
         QTT having = new QTT();
         this.L(having, new QTT(), (HYF)((Hzc)query).D(), false, aliases);
         string result = having.ToString();
         return result;
      }
      /// <summary>
      /// Maps the ww key of each aggregate in the list to its u(). For example, when c() gives SUM
      /// and Amount, the key "SUM_Amount" maps to "Total". The key buffer is reset after each item.
      /// </summary>
      public static vJd<string, string> wi(Hpd<HYY> columns, string[] aggregates) {
         vJd<string, string> aliases = new vJd<string, string>();
         QTT key = new QTT();
         foreach (HYY column in columns)
         {
            if (column is HYp && QpQ.F((HYp)column, aggregates))
            {
               QpQ.ww(column, key);
               aliases.k(key.ToString(), column.u());
               key.F(0);
            }
         }
         return aliases;
      }
      /// <summary>
      /// Builds a structural key for matching the same aggregate across clauses: the name, then "_"
      /// and each argument's key in turn. Nested items recurse, literals add their u(), and other
      /// arguments add only the "_". COUNT(DISTINCT x) gives "COUNT_DISTINCT_x" when c() returns
      /// those names.
      /// </summary>
      public static void ww(HYY item, QTT key) {
         key.BK(item.c());
         if (item is HYp)
         {
            foreach (HYF argument in ((HYp)item).s())
            {
               key.BK("_");
               if (argument is HYY)
               {
                  QpQ.ww((HYY)argument, key);
               }
               else
               {
                  if (argument is vUM)
                  {
                     key.BK(((vUM)argument).u());
                  }
               }
            }
         }
         return;
      }
      private string FormatFunction(HYp function) {
         string text = this.AppendFunction(new QTT(), function);
         return text;
      }
      /// <summary>
      /// Writes name(args). The name is mapped, and an unknown name throws. The argument count is
      /// checked against GetArgumentTypes, except that COUNT with one argument becomes "count()".
      /// For expr the name is omitted and the three arguments are read as operator, left and right,
      /// so expr('*', Price, 2) gives "(Price mul 2)" with 2 formatted.
      /// </summary>
      private string AppendFunction(QTT text, HYp function) {
         string name = this.MapFunctionName(function.c());
         string[] argumentTypes = this.GetArgumentTypes(name);
         int index;
         if (function.s().r() > argumentTypes.Length)
         {
            if (rH.Dm(name, "count") && function.s().r() == 1)
            {
               text.BK((!name.Equals("expr") ? name : "") + "(");
               text.BK(")");
            }
            else
            {
               throw QzQ.D("SQL Exception", "The function {0} has too many inputs. Input a maximum of {1} inputs.", new object[] {
                  function.c(),
                  argumentTypes.Length
               });
            }
         }
         else
         {
            text.BK((!name.Equals("expr") ? name : "") + "(");
            // When the mapped name swaps contains and substringof for the version, the two
            // arguments are swapped as well, because substringof takes the search text first. So
            // CONTAINS(Name,'a') at version 3 gives substringof with 'a' first and Name second.
            if (function.s().r() == 2 && ((name.Equals("contains") && rH.Dm("substringof", function.c())) || (name.Equals("substringof") && rH.Dm("contains", function.c()))))
            {
               this.AppendFunctionArgument(function.s().o(1), argumentTypes[1], text);
               text.BK(", ");
               this.AppendFunctionArgument(function.s().o(0), argumentTypes[0], text);
            }
            else
            {
               if (function.s().r() == 3 && name.Equals("expr"))
               {
                  this.AppendArithmetic(text, function, function.s().o(1), function.s().o(0), function.s().o(2));
               }
               else
               {
                  for (index = 0; index < function.s().r(); index++)
                  {
                     if (index > 0)
                     {
                        text.BK(", ");
                     }
                     this.AppendFunctionArgument(function.s().o(index), argumentTypes[index], text);
                  }
               }
            }
            text.BK(")");
         }
         return text.ToString();
      }
      /// <summary>
      /// Formats one argument. Nested functions recurse, columns become paths under R, and literals
      /// are formatted for the expected type; a "datatype" slot goes through QYp.k. Comparisons are
      /// translated by the filter walk directly into text.
      /// </summary>
      private void AppendFunctionArgument(HYF argument, string dataType, QTT text) {
         if (argument is HYp)
         {
            text.BK(this.FormatFunction((HYp)argument));
         }
         else
         {
            if (argument is HGI)
            {
               text.BK(QpQ.GetColumnPath((HGI)argument, this.dwh, this.R));
            }
            else
            {
               if (argument is vUM)
               {
                  string value = ((vUM)argument).u();
                  if (dataType.Equals("datatype"))
                  {
                     value = QYp.k(value);
                     text.BK(value);
                  }
                  else
                  {
                     text.BK(this.X(value, dataType, ""));
                  }
               }
               else
               {
                  if (argument is HpJ)
                  {
                     this.L(text, (QTT)null, argument, false, (vJd<string, string>)null);
                  }
               }
            }
         }
         return;
      }
      /// <summary>
      /// Returns the lower-cased aggregate name used for lookups in aggregateFunctions. AVG becomes
      /// average. A top-level COUNT with no argument, or with a single column or literal, becomes
      /// $count. DISTINCT under COUNT, or COUNT wrapping DISTINCT, becomes countdistinct. Any other
      /// function keeps its own name.
      /// </summary>
      private static string GetAggregateName(HYp function, HYp parent) {
         string name = function.c();
         if (rH.Dm(function.c(), "avg"))
         {
            name = "average";
         }
         else
         {
            if ((parent == null && rH.Dm(function.c(), "count") && (function.s().r() == 0 || (function.s().r() == 1 && function.s().o(0) is HGI || (function.s().r() == 1 && function.s().o(0) is vUM)))))
            {
               name = "$count";
            }
            else
            {
               if (rH.Dm(function.c(), "distinct") && parent != null && rH.Dm("count", parent.c()))
               {
                  name = "countdistinct";
               }
               else
               {
                  if (rH.Dm("count", function.c()) && function.s().r() == 1 && function.s().o(0) is HYp && rH.Dm("distinct", ((HYp)function.s().o(0)).c()))
                  {
                     name = "countdistinct";
                  }
               }
            }
         }
         string result = name.ToLower();
         return result;
      }
      /// <summary>
      /// Validates the name against dvy, throwing if it is unknown. It then switches contains and
      /// substringof to the version's spelling and renames charindex, len, lower and upper to
      /// indexof, length, tolower and toupper.
      /// </summary>
      private string MapFunctionName(string name) {
         name = QpQ.ValidateFunctionName(name, true);
         if (this.odataVersion < 4d)
         {
            if (name.Equals("contains"))
            {
               name = "substringof";
            }
         }
         else
         {
            if (name.Equals("substringof"))
            {
               name = "contains";
            }
         }
         if (name.Equals("charindex"))
         {
            name = "indexof";
         }
         else
         {
            if (name.Equals("len"))
            {
               name = "length";
            }
            else
            {
               if (name.Equals("lower"))
               {
                  name = "tolower";
               }
               else
               {
                  if (name.Equals("upper"))
                  {
                     name = "toupper";
                  }
               }
            }
         }
         string result = name;
         return result;
      }
      /// <summary>
      /// Lower-cases the name and looks it up in dvy. An unknown name throws a "SQL Exception" when
      /// throwIfUnknown is set, and returns "" otherwise.
      /// </summary>
      private static string ValidateFunctionName(string name, bool throwIfUnknown) {
         name = name.ToLower();
         bool known = false;
         string[] functions = QpQ.dvy;
         foreach (string function in functions)
         {
            if (rH.Dm(function, name))
            {
               known = true;
               break;
            }
         }
         if (!known && throwIfUnknown)
         {
            throw QzQ.D("SQL Exception", "The function {0} is not a recognized OData function.", new object[] {
               name
            });
         }
         string result;
         if (known)
         {
            result = name;
         }
         else
         {
            result = "";
         }
         return result;
      }
      /// <summary>
      /// Gives the expected argument types per function. The array length is also the maximum
      /// argument count AppendFunction allows. Unlisted names such as count get an empty array.
      /// Date-part functions expect edm.datetimeoffset at version 4 and above, and edm.datetime
      /// below.
      /// </summary>
      private string[] GetArgumentTypes(string name) {
         string[] types = new string[0];
         name = name.ToLower();
         if (name.Equals("now") || name.Equals("maxdatetime") || name.Equals("mindatetime"))
         {
         }
         else
         {
            if (name.Equals("length") || name.Equals("tolower") || name.Equals("toupper") || name.Equals("trim") || name.Equals("len"))
            {
               types = new string[] {
                  "edm.string"
               };
            }
            else
            {
               if (name.Equals("substringof") || name.Equals("startswith") || name.Equals("indexof") || name.Equals("endswith") || name.Equals("contains") || name.Equals("concat") || name.Equals("charindex"))
               {
                  types = new string[] {
                     "edm.string",
                     "edm.string"
                  };
               }
               else
               {
                  if (name.Equals("replace"))
                  {
                     types = new string[] {
                        "edm.string",
                        "edm.string",
                        "edm.string"
                     };
                  }
                  else
                  {
                     if (name.Equals("substring"))
                     {
                        types = new string[] {
                           "edm.string",
                           "edm.int",
                           "edm.int"
                        };
                     }
                     else
                     {
                        if (name.Equals("day") || name.Equals("hour") || name.Equals("minute") || name.Equals("month") || name.Equals("second") || name.Equals("year") || name.Equals("fractionalseconds") || name.Equals("totaloffsetminutes") || name.Equals("date") || name.Equals("time"))
                        {
                           if (this.odataVersion >= 4d)
                           {
                              types = new string[] {
                                 "edm.datetimeoffset"
                              };
                           }
                           else
                           {
                              types = new string[] {
                                 "edm.datetime"
                              };
                           }
                        }
                        else
                        {
                           if (name.Equals("round") || name.Equals("floor") || name.Equals("ceiling"))
                           {
                              types = new string[] {
                                 "edm.double"
                              };
                           }
                           else
                           {
                              if (name.Equals("isof") || name.Equals("cast"))
                              {
                                 types = new string[] {
                                    "expression",
                                    "datatype"
                                 };
                              }
                              else
                              {
                                 if (name.Equals("totalseconds"))
                                 {
                                    types = new string[] {
                                       "edm.duration"
                                    };
                                 }
                                 else
                                 {
                                    if (name.Equals("geo.distance") || name.Equals("geo.intersects"))
                                    {
                                       types = new string[] {
                                          "edm.geometrypoint",
                                          "edm.geometrypoint"
                                       };
                                    }
                                    else
                                    {
                                       if (name.Equals("geo.length"))
                                       {
                                          types = new string[] {
                                             "edm.geometrylinestring"
                                          };
                                       }
                                       else
                                       {
                                          if (name.Equals("expr"))
                                          {
                                             types = new string[] {
                                                "edm.double",
                                                "edm.string",
                                                "edm.double"
                                             };
                                          }
                                       }
                                    }
                                 }
                              }
                           }
                        }
                     }
                  }
               }
            }
         }
         string[] result = types;
         return result;
      }
      /// <summary>
      /// Gives the result type of a function, used to format values compared with it and for
      /// arithmetic typing. Unlisted names default to edm.string. round, floor and ceiling take
      /// their argument's type but turn anything other than double or decimal into edm.double, so
      /// round(Qty) over an integer column gives edm.double.
      /// </summary>
      private string GetFunctionReturnType(HYp function) {
         string name = function.c();
         name = name.ToLower();
         string type = "edm.string";
         if (name.Equals("substringof") || name.Equals("endswith") || name.Equals("startswith") || name.Equals("isof") || name.Equals("contains") || name.Equals("geo.intersects"))
         {
            type = "edm.boolean";
         }
         else
         {
            if (name.Equals("length") || name.Equals("indexof") || name.Equals("day") || name.Equals("hour") || name.Equals("minute") || name.Equals("month") || name.Equals("second") || name.Equals("year") || name.Equals("totaloffsetminutes") || name.Equals("charindex") || name.Equals("len"))
            {
               type = "edm.int";
            }
            else
            {
               if (name.Equals("replace") || name.Equals("substring") || name.Equals("tolower") || name.Equals("toupper") || name.Equals("trim") || name.Equals("concat"))
               {
                  type = "edm.string";
               }
               else
               {
                  if (name.Equals("totalseconds") || name.Equals("fractionalseconds"))
                  {
                     type = "edm.decimal";
                  }
                  else
                  {
                     if (name.Equals("geo.distance") || name.Equals("geo.length"))
                     {
                        type = "edm.double";
                     }
                     else
                     {
                        if (name.Equals("date"))
                        {
                           type = "edm.date";
                        }
                        else
                        {
                           if (name.Equals("now") || name.Equals("maxdatetime") || name.Equals("mindatetime"))
                           {
                              type = "edm.datetimeoffset";
                           }
                           else
                           {
                              if (name.Equals("time"))
                              {
                                 type = "edm.timeofday";
                              }
                              else
                              {
                                 if (name.Equals("round") || name.Equals("floor") || name.Equals("ceiling"))
                                 {
                                    if (function.s().r() > 0 && function.s().o(0) is HGI)
                                    {
                                       type = this.GetColumnDataType(((HGI)function.s().o(0)).c());
                                    }
                                    else
                                    {
                                       if (function.s().r() > 0 && function.s().o(0) is HYp)
                                       {
                                          type = this.GetFunctionReturnType((HYp)function.s().o(0));
                                       }
                                    }
                                    type = type.ToLower();
                                    if (!(type.Equals("edm.double") || type.Equals("edm.decimal")))
                                    {
                                       type = "edm.double";
                                    }
                                 }
                                 else
                                 {
                                    if (name.Equals("expr"))
                                    {
                                       type = this.GetArithmeticExpressionType(function);
                                    }
                                    else
                                    {
                                       if (name.Equals("avg"))
                                       {
                                          type = this.GetAggregateReturnType(function);
                                       }
                                       else
                                       {
                                          if (name.Equals("min") || name.Equals("max") || name.Equals("sum"))
                                          {
                                             type = this.GetAggregateReturnType(function);
                                          }
                                          else
                                          {
                                             if (name.Equals("count"))
                                             {
                                                type = this.GetAggregateReturnType(function);
                                             }
                                             else
                                             {
                                                if (name.Equals("cast") && function.s().r() == 2 && function.s().o(1) is vUM)
                                                {
                                                   type = QYp.k(((vUM)function.s().o(1)).u());
                                                   type = type.ToLower();
                                                }
                                             }
                                          }
                                       }
                                    }
                                 }
                              }
                           }
                        }
                     }
                  }
               }
            }
         }
         string result = type;
         return result;
      }
      /// <summary>
      /// count gives edm.int. min, max, sum and avg start from the first argument's type. sum turns
      /// non-floating types into edm.int64, avg turns them into edm.double, and min and max keep
      /// the argument type.
      /// </summary>
      private string GetAggregateReturnType(HYp function) {
         string type = "edm.int";
         if (rH.Dm(function.c(), "count"))
         {
         }
         else
         {
            if (rH.Dm("min", function.c()) || rH.Dm("max", function.c()) || rH.Dm("sum", function.c()) || rH.Dm("avg", function.c()))
            {
               if (function.s().r() > 0)
               {
                  HYF argument = function.s().o(0);
                  if (argument is HYp)
                  {
                     type = this.GetFunctionReturnType((HYp)argument);
                  }
                  else
                  {
                     if (argument is HGI)
                     {
                        type = this.GetColumnDataType(((HGI)argument).c());
                     }
                     else
                     {
                        if (argument is vUM)
                        {
                           type = QYp.p(((vUM)argument).r());
                        }
                     }
                  }
               }
               if (rH.Dm("sum", function.c()))
               {
                  if (!(rH.Dm(type, "edm.double") || rH.Dm(type, "edm.decimal")))
                  {
                     type = "edm.int64";
                  }
               }
               else
               {
                  if (rH.Dm("avg", function.c()))
                  {
                     if (!(rH.Dm(type, "edm.double") || rH.Dm(type, "edm.decimal")))
                     {
                        type = "edm.double";
                     }
                  }
               }
            }
         }
         string result = type;
         return result;
      }
      /// <summary>
      /// All formatting overloads funnel into the string JK. The operand overload drops the enum
      /// type unless the operand is of kind pI.g, and X formats without a column.
      /// </summary>
      protected internal virtual string X(string value, string dataType, string enumType) {
         string result = this.JK(value, dataType, enumType, "");
         return result;
      }
      protected internal virtual string JK(QpQ.et operand, string dataType, string enumType, string column) {
         enumType = (operand.w == belmelia.ez.pI.g) ? enumType : "";
         string result = this.JK(operand.m, dataType, enumType, column);
         return result;
      }
      /// <summary>
      /// First adjusts date values for the column, then shortens or drops the enum type according
      /// to typeNameMode, and finally hands everything to Qzl.w with this instance's version and
      /// formats.
      /// </summary>
      protected internal virtual string JK(string value, string dataType, string enumType, string column) {
         value = !rH.Le(column) ? this.o(value, dataType, column) : value;
         enumType = this.ck(enumType);
         string result = Qzl.w(dataType, value, this.odataVersion, enumType, this.dwq, QpQ.dateFormat, this.dateTimeFormat, this.dateTimeOffsetFormat, this.dwn, this.timeFormat, false, this.dwr);
         return result;
      }
      protected internal virtual string o(string value, string dataType, string column) {
         vvU definition = !rH.Le(column) ? this.dwh.A(column) : null;
         string result = QpQ.i(value, dataType, (object)definition);
         return result;
      }
      /// <summary>
      /// For Edm.Date values of a column flagged UpdateDateTime (read from QzU.t or from vvU
      /// metadata), the value is parsed by OK.F and rewritten with the static dateFormat. Anything
      /// else passes through unchanged. The key predicate uses this as well.
      /// </summary>
      protected internal static string i(string value, string dataType, object column) {
         dataType = Qzl.r(dataType);
         if (dataType.Equals("edm.date") && column != null)
         {
            bool updateDateTime = false;
            if (column is QzU)
            {
               updateDateTime = rH.DF(((QzU)column).t.b("UpdateDateTime"), false);
            }
            else
            {
               if (column is vvU)
               {
                  updateDateTime = rH.DF(((vvU)column).dE("UpdateDateTime"), false);
               }
            }
            if (updateDateTime)
            {
               value = OK.F(value, false).L(QpQ.dateFormat, false);
            }
         }
         string result = value;
         return result;
      }
      /// <summary>
      /// Writes an enum type name as it appears in literals. Full keeps it, Short keeps the text
      /// after the last ".", so "Sales.Color" becomes "Color", and Omitted drops it. typeNameMode
      /// starts at Full.
      /// </summary>
      public virtual string ck(string typeName) {
         string result;
         if (this.typeNameMode == QpQ.el.Short)
         {
            if (typeName.LastIndexOf(".") != -1)
            {
               result = QTA.M(typeName, typeName.LastIndexOf(".") + 1);
            }
            else
            {
               result = typeName;
            }
         }
         else
         {
            if (this.typeNameMode == QpQ.el.Omitted)
            {
               result = "";
            }
            else
            {
               result = typeName;
            }
         }
         return result;
      }
      /// <summary>
      /// Reads the pseudo flag for a column known to dwh; unknown columns are not pseudo. cL uses
      /// it to turn an operand into a pseudo operand.
      /// </summary>
      protected internal virtual bool cM(string column) {
         bool isPseudo = false;
         if (this.dwh.s(column))
         {
            isPseudo = rH.DF(this.dwh.A(column).dE("IsPseudoColumn"), isPseudo);
         }
         bool result = isPseudo;
         return result;
      }
      /// <summary>
      /// True for columns that are never selected: internal names under the "EvdeFen." prefix, or
      /// columns flagged as pseudo columns.
      /// </summary>
      protected internal virtual bool co(string column) {
         bool skip = false;
         string name = QpQ.wF(column, this.dwh);
         if (name.StartsWith("EvdeFen."))
         {
            skip = true;
         }
         else
         {
            if (this.dwh.s(column) && rH.DF(this.dwh.A(column).dE("ispseudocolumn"), false))
            {
               skip = true;
            }
         }
         bool result = skip;
         return result;
      }
      /// <summary>
      /// True when K is set. This switches select to raw column names with an "id" fallback, and
      /// nests a single expansion under $expand=K.
      /// </summary>
      public bool F() {
         bool result = !rH.Le(this.K);
         return result;
      }
      /// <summary>
      /// Returns the internal data type of a named column; the result keeps its initial value when
      /// ez.sj finds no definition. belmelia.ez is the namespace-level type, not the nested QpQ.ez.
      /// </summary>
      private string GetColumnDataType(string column) {
         string dataType = "";
         vvU definition = belmelia.ez.sj(column, this.dwh);
         if (definition != null)
         {
            dataType = this.GetInternalDataType(definition);
         }
         string result = dataType;
         return result;
      }
      private string GetInternalDataType(vvU column) {
         string dataType = "";
         if (column != null)
         {
            dataType = column.dE("other:internaldatatype");
         }
         string result = dataType;
         return result;
      }
      /// <summary>
      /// Resolves a column to its output name through QFF.Hx when ez.sj finds a definition. Unknown
      /// names pass through unchanged.
      /// </summary>
      protected internal static string wF(string column, pd columns) {
         string name = column;
         vvU definition = belmelia.ez.sj(column, columns);
         if (definition != null)
         {
            name = QFF.Hx(definition);
         }
         string result = name;
         return result;
      }
      /// <summary>
      /// Builds the output path for a column. There is no nav prefix when rH.Le(navProperty) holds
      /// or when the column is a parent column (QFF.k); otherwise the path is navProperty/name.
      /// Complex-typed columns then turn dots into "/", so "Customer" with "Address.City" gives
      /// "Customer/Address/City".
      /// </summary>
      private static string GetColumnPath(HGI column, pd columns, string navProperty) {
         string path = null;
         vvU definition = belmelia.ez.sj(column.c(), columns);
         if (rH.Le(navProperty))
         {
            path = QpQ.wF(column.c(), columns);
         }
         else
         {
            if (QFF.k(definition))
            {
               path = QpQ.wF(column.c(), columns);
            }
            else
            {
               path = navProperty + "/" + QpQ.wF(column.c(), columns);
            }
         }
         string result;
         if (definition != null && !rH.Le(definition.dE("other:internaldatatype")) && definition.dE("other:internaldatatype").Contains("|"))
         {
            result = path.Replace('.', '/');
         }
         else
         {
            result = path;
         }
         return result;
      }
      /// <summary>
      /// Adds name(argument) to the pipeline, with a "/" before every step after the first, so
      /// compute followed by groupby gives "compute(...)/groupby(...)". Arguments that rH.Le flags
      /// add nothing.
      /// </summary>
      private static void AppendTransformation(QTT apply, string name, string argument) {
         if (!rH.Le(argument))
         {
            apply.BK(apply.i() > 0 ? "/" : "").BK(name).BK("(").BK(argument).BK(")");
         }
         return;
      }
      /// <summary>
      /// Writes "left op right" for expr. Both operand types are computed with edm.double as the
      /// fallback, aligned, and used to format each side, so a literal adopts the type of a column
      /// or type-preserving function on the other side.
      /// </summary>
      private void AppendArithmetic(QTT text, HYp function, HYF leftOperand, HYF operatorItem, HYF rightOperand) {
         string operatorName = this.GetArithmeticOperator(operatorItem);
         QpQ.OperandType leftType = this.GetOperandType(leftOperand, "edm.double");
         QpQ.OperandType rightType = this.GetOperandType(rightOperand, "edm.double");
         QpQ.AlignOperandTypes(leftType, rightType);
         this.AppendFunctionArgument(leftOperand, leftType.TypeName, text);
         text.BK(" ").BK(operatorName).BK(" ");
         this.AppendFunctionArgument(rightOperand, rightType.TypeName, text);
         return;
      }
      /// <summary>
      /// When exactly one side has a fixed type, the other side's type becomes QYp.Y of the two.
      /// When both or neither are fixed, nothing changes.
      /// </summary>
      private static void AlignOperandTypes(QpQ.OperandType left, QpQ.OperandType right) {
         if (!left.FixedType && right.FixedType)
         {
            left.TypeName = QYp.Y(left.TypeName, right.TypeName);
         }
         else
         {
            if (left.FixedType && !right.FixedType)
            {
               right.TypeName = QYp.Y(left.TypeName, right.TypeName);
            }
         }
         return;
      }
      /// <summary>
      /// round, floor, ceiling and expr derive their own type, so their results are not treated as
      /// fixed when arithmetic operands are aligned.
      /// </summary>
      private static bool IsTypePreserving(HYp function) {
         bool preserving = true;
         if (rH.Dm(function.c(), "round") || rH.Dm(function.c(), "floor") || rH.Dm(function.c(), "ceiling") || rH.Dm(function.c(), "expr"))
         {
            preserving = false;
         }
         bool result = preserving;
         return result;
      }
      /// <summary>
      /// Computes the result type of expr from its operator (argument 0) and operand types
      /// (arguments 1 and 2). Missing parts leave the Edm.Double default.
      /// </summary>
      private string GetArithmeticExpressionType(HYp function) {
         QpQ.OperandType left = null;
         string operatorName = null;
         QpQ.OperandType right = null;
         if (function.s().r() >= 1)
         {
            operatorName = this.GetArithmeticOperator(function.s().o(0));
         }
         if (function.s().r() >= 2)
         {
            left = this.GetOperandType(function.s().o(1), "edm.double");
         }
         if (function.s().r() >= 3)
         {
            right = this.GetOperandType(function.s().o(2), "edm.double");
         }
         string result = this.GetArithmeticResultType(left, operatorName, right);
         return result;
      }
      /// <summary>
      /// For add and sub, equal types stay; otherwise a fixed left type wins, else the right type.
      /// For mul and div a floating side decides, preferring equal types and then the fixed side.
      /// mul of two non-floating types uses QYp.Y, while div gives Edm.Double. A floating left with
      /// a non-floating right leaves Edm.Double. For mod, a floating left gives Edm.Int32,
      /// otherwise the left type. An Edm.Int32 column times an Edm.Double literal gives Edm.Double.
      /// </summary>
      private string GetArithmeticResultType(QpQ.OperandType left, string operatorName, QpQ.OperandType right) {
         string type = "Edm.Double";
         if (left != null && right != null && operatorName != null)
         {
            if (operatorName.Equals("add") || operatorName.Equals("sub"))
            {
               if (rH.Dm(left.TypeName, right.TypeName))
               {
                  type = left.TypeName;
               }
               else
               {
                  if (left.FixedType)
                  {
                     type = left.TypeName;
                  }
                  else
                  {
                     type = right.TypeName;
                  }
               }
            }
            else
            {
               if (operatorName.Equals("mul"))
               {
                  if (rH.Dm(left.TypeName, "Edm.Double") || rH.Dm(left.TypeName, "Edm.Decimal"))
                  {
                     if (rH.Dm(left.TypeName, right.TypeName))
                     {
                        type = left.TypeName;
                     }
                     else
                     {
                        if (rH.Dm(right.TypeName, "Edm.Double") || rH.Dm(right.TypeName, "Edm.Decimal"))
                        {
                           if (left.FixedType)
                           {
                              type = left.TypeName;
                           }
                           else
                           {
                              if (right.FixedType)
                              {
                                 type = right.TypeName;
                              }
                              else
                              {
                                 type = "Edm.Double";
                              }
                           }
                        }
                     }
                  }
                  else
                  {
                     if (rH.Dm(right.TypeName, "Edm.Double") || rH.Dm(right.TypeName, "Edm.Decimal"))
                     {
                        type = right.TypeName;
                     }
                     else
                     {
                        type = QYp.Y(left.TypeName, right.TypeName);
                     }
                  }
               }
               else
               {
                  if (operatorName.Equals("div"))
                  {
                     if (rH.Dm(left.TypeName, "Edm.Double") || rH.Dm(left.TypeName, "Edm.Decimal"))
                     {
                        if (rH.Dm(left.TypeName, right.TypeName))
                        {
                           type = left.TypeName;
                        }
                        else
                        {
                           if (rH.Dm(right.TypeName, "Edm.Double") || rH.Dm(right.TypeName, "Edm.Decimal"))
                           {
                              if (left.FixedType)
                              {
                                 type = left.TypeName;
                              }
                              else
                              {
                                 if (right.FixedType)
                                 {
                                    type = right.TypeName;
                                 }
                                 else
                                 {
                                    type = "Edm.Double";
                                 }
                              }
                           }
                        }
                     }
                     else
                     {
                        if (rH.Dm(right.TypeName, "Edm.Double") || rH.Dm(right.TypeName, "Edm.Decimal"))
                        {
                           type = right.TypeName;
                        }
                        else
                        {
                           type = "Edm.Double";
                        }
                     }
                  }
                  else
                  {
                     if (operatorName.Equals("mod"))
                     {
                        if (rH.Dm(left.TypeName, "Edm.Double") || rH.Dm(left.TypeName, "Edm.Decimal"))
                        {
                           type = "Edm.Int32";
                        }
                        else
                        {
                           type = left.TypeName;
                        }
                     }
                  }
               }
            }
         }
         return type;
      }
      /// <summary>
      /// Maps the SQL arithmetic symbols * / % + - to mul, div, mod, add and sub. Any other item
      /// gives null.
      /// </summary>
      private string GetArithmeticOperator(HYF item) {
         string operatorName = null;
         if (item is vUM)
         {
            string symbol = ((vUM)item).u();
            if (symbol.Equals("*"))
            {
               operatorName = "mul";
            }
            else
            {
               if (symbol.Equals("/"))
               {
                  operatorName = "div";
               }
               else
               {
                  if (symbol.Equals("%"))
                  {
                     operatorName = "mod";
                  }
                  else
                  {
                     if (symbol.Equals("+"))
                     {
                        operatorName = "add";
                     }
                     else
                     {
                        if (symbol.Equals("-"))
                        {
                           operatorName = "sub";
                        }
                     }
                  }
               }
            }
         }
         string result = operatorName;
         return result;
      }
      /// <summary>
      /// Functions take their return type and are fixed unless IsTypePreserving says otherwise.
      /// Columns take their metadata type and are fixed. Literals take QYp.p of their r() and stay
      /// flexible. Any other item gives null.
      /// </summary>
      private QpQ.OperandType GetOperandType(HYF item, string defaultType) {
         QpQ.OperandType operand = null;
         if (item is HYp)
         {
            operand = new QpQ.OperandType();
            operand.TypeName = this.GetFunctionReturnType((HYp)item);
            operand.FixedType = QpQ.IsTypePreserving((HYp)item);
         }
         else
         {
            if (item is HGI && !(item is vUN))
            {
               operand = new QpQ.OperandType();
               operand.TypeName = this.GetColumnDataType(((HGI)item).c());
               operand.FixedType = true;
            }
            else
            {
               if (item is vUM)
               {
                  operand = new QpQ.OperandType();
                  operand.TypeName = QYp.p(((vUM)item).r());
                  operand.FixedType = false;
               }
            }
         }
         QpQ.OperandType result = operand;
         return result;
      }
      /// <summary>
      /// Version 3 syntax applies until e() sets another version.
      /// </summary>
      private double odataVersion = 3d;
      /// <summary>
      /// Lambda operator for collection filters; "none" disables them.
      /// </summary>
      private string lambdaOperator = "any";
      private string dateTimeFormat = "yyyy-MM-dd'T'HH:mm:ss";
      private string dateTimeOffsetFormat = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
      private string timeFormat = "HH:mm:ss";
      /// <summary>
      /// Select mode compared against "ExpandAll" and "UseStar", and read back through r().
      /// </summary>
      protected internal string dwd = "";
      private string selectClause = "";
      private string filterClause = "";
      private string orderByClause = "";
      private string expandClause = "";
      protected internal QpQ.eV C = new QpQ.eV();
      /// <summary>
      /// Names treated as aggregates, taken from QFe.y and matched against the lower-cased names
      /// from GetAggregateName.
      /// </summary>
      private string[] aggregateFunctions = QFe.y;
      private QpQ.es countMode = QpQ.es.None;
      private QpQ.el typeNameMode = QpQ.el.Full;
      protected internal pd dwh = null;
      private HBv<string> customFilterColumns = null;
      /// <summary>
      /// Holds the $apply parts: M for compute, b for aggregate, y for the row filter, v for
      /// groupby and k for having.
      /// </summary>
      private QpQ.ej applyParts = new QpQ.ej();
      /// <summary>
      /// Key predicate state filled during the filter walk and read by c(string, string, string).
      /// </summary>
      private QpQ.ez keyPredicate = new QpQ.ez();
      private bool filterFullySupported = true;
      /// <summary>
      /// -1 means the filter text has no size limit.
      /// </summary>
      protected internal int I = -1;
      /// <summary>
      /// Navigation property of the current entity. It prefixes paths and names the main filter
      /// pass.
      /// </summary>
      protected internal string R = "";
      /// <summary>
      /// When set, expansions nest under $expand with this name and select falls back to "id".
      /// </summary>
      protected internal string K = "";
      /// <summary>
      /// Navigation mode name, compared with "navigation_set" for ordering and for any() wrapping
      /// in filters.
      /// </summary>
      protected internal string dwm = "";
      protected internal string f = "";
      protected internal string dwn = null;
      protected internal bool dwo = false;
      protected internal bool dwp = false;
      protected internal bool dwq = false;
      protected internal bool g = false;
      protected internal bool dwr = false;
      protected internal bool dws = false;
      protected internal bool dwt = true;
      protected internal bool dwu = false;
      protected internal bool dwv = true;
      /// <summary>
      /// Starts true and gates filters on navigation-property columns in H.
      /// </summary>
      protected internal bool dww = true;
      protected internal bool dwx = false;
      protected internal bool O = true;
      protected internal bool dwy = false;
      /// <summary>
      /// Criteria that could not be translated, grouped by kind and read through o().
      /// </summary>
      protected internal vJd<vQH, HBv<object>> dwz = new vJd<vQH, HBv<object>>();
      protected internal bool dxa = false;
      public QpQ() {
      }
      /// <summary>
      /// Function names accepted by ValidateFunctionName. Input names are lower-cased before
      /// lookup.
      /// </summary>
      public static string[] dvy = new string[] {
         "CAST", "CEILING", "CHARINDEX", "CONCAT", "CONTAINS", "COUNT", "DATE", "DAY", "ENDSWITH", "EXPR", "FLOOR", "FRACTIONALSECONDS", "GEO.DISTANCE", "GEO.INTERSECTS", "GEO.LENGTH", "HOUR", "INDEXOF", "ISOF", "LEN", "LENGTH", "LOWER", "MAXDATETIME", "MINDATETIME", "MINUTE", "MONTH", "NOW", "REPLACE", "ROUND", "SECOND", "STARTSWITH", "SUBSTRING", "SUBSTRINGOF", "TIME", "TRIM", "TOLOWER", "TOTALOFFSETMINUTES", "TOTALSECONDS", "TOUPPER", "UPPER", "YEAR"
      };
      /// <summary>
      /// Static, so F(string) sets it for all instances at once.
      /// </summary>
      private static string dateFormat = "yyyy-MM-dd";
      /// <summary>
      /// Count modes reported by b(): CountOnly when only count items are selected, InlineCount
      /// when count items are mixed with other items.
      /// </summary>
      public enum es {
         None,
         CountOnly,
         InlineCount
      }
      /// <summary>
      /// Controls how ck writes enum type names.
      /// </summary>
      public enum el {
         Full,
         Short,
         Omitted
      }
      /// <summary>
      /// Outcome of translating one criterion in H.
      /// </summary>
      public enum ee {
         Ignored,
         Supported,
         Unsupported
      }
      /// <summary>
      /// A resolved filter operand. U is its data type and O marks a collection. The text m, the
      /// kind w, the column metadata r and the value list M are members of GJ.
      /// </summary>
      public sealed class et : GJ {
         public string U = "";
         public bool O = false;
         public et() {
         }
      }
      /// <summary>
      /// Expansion lists kept in step by index: x holds names, dxb nested selects, H nested
      /// filters, and B flags that force output. Registrations in w add to all four; dxb may be
      /// cleared when no nested selects are wanted, and BuildExpand checks its size.
      /// </summary>
      protected internal sealed class eV {
         public QOK<bool> B = new QOK<bool>();
         public QOK<string> x = new QOK<string>();
         public QOK<QTT> dxb = new QOK<QTT>();
         public QOK<QTT> H = new QOK<QTT>();
         public eV() {
         }
      }
      /// <summary>
      /// Type and fixedness of an arithmetic operand. A fixed type wins when operands are aligned.
      /// </summary>
      internal sealed class OperandType {
         public string TypeName = null;
         public bool FixedType = false;
         public OperandType() {
         }
      }
      /// <summary>
      /// i() reports whether compute, row filter, groupby and having are all null, and gA uses it
      /// as the no-$apply signal.
      /// </summary>
      protected internal sealed class ej {
         public bool i() {
            bool empty = this.M == null && (this.y == null && (this.v == null && this.k == null));
            return empty;
         }
         public string b = null;
         public string M = null;
         public string y = null;
         public string v = null;
         public string k = null;
         public ej() {
         }
      }
      /// <summary>
      /// Key predicate state. x is the number of key columns, H the number of key equalities
      /// matched, and m the literal for each matched key column. The filter walk sets m to null
      /// whenever a criterion rules out a single-entity lookup.
      /// </summary>
      public sealed class ez {
         public void t(vvU[] columns) {
            // Key columns are counted only once per instance. Internal "EvdeFen." key columns are
            // not counted.
            if (this.x == 0)
            {
               foreach (vvU column in columns)
               {
                  if (column.G() && (rH.Le(column.dE("other:internalcolumnname")) || !column.dE("other:internalcolumnname").StartsWith("EvdeFen.")))
                  {
                     this.x++;
                  }
               }
            }
            return;
         }
         /// <summary>
         /// Builds entityPath(keys) only when every key column was matched exactly once and the map
         /// was not disabled; otherwise no path is added. entityPath defaults to the service URL
         /// plus the entity set, adding "/" only when missing, so "svc" and "Orders" give
         /// "svc/Orders". With two keys the result reads like svc/Orders(Id=1,Line=2), with each
         /// value formatted by Qzl.F.
         /// </summary>
         public string i(string serviceUrl, string entitySet, string entityPath, string customFormat, double version, bool formatFlag, string dateFormat, string dateTimeFormat, string dateTimeOffsetFormat, bool sortKeys) {
            if (rH.Le(entityPath))
            {
               entityPath = serviceUrl + (serviceUrl.EndsWith("/") ? "" : "/") + entitySet;
            }
            QTT predicate = new QTT();
            if (this.m != null && this.m.n() > 0 && (this.m.n() == this.x && this.x == this.H))
            {
               string[] parts = null;
               // With sortKeys, multi-key parts are written in ordinal order of "name=value",
               // independent of map order, and names pass through rH.Lp.
               if (sortKeys)
               {
                  parts = new string[this.m.n()];
               }
               int count = 0;
               predicate.BK(entityPath).BK("(");
               QOJ keys = this.m.b();
               bool first = true;
               while (keys.yf())
               {
                  vvU key = (vvU)keys.yC();
                  string dataType = key.dE("other:internaldatatype");
                  string name = key.dE("other:internalcolumnname");
                  if (rH.Le(name))
                  {
                     name = key.w();
                  }
                  if (rH.Le(dataType))
                  {
                     dataType = QYp.p(key.Y());
                  }
                  // A single key is written bare, as in Orders(5); several keys are written as
                  // name=value joined by ",". Names come from other:internalcolumnname, else w().
                  // Types come from other:internaldatatype, else QYp.p of Y().
                  if (this.m.n() > 1)
                  {
                     if (!sortKeys)
                     {
                        predicate.BK(first ? "" : ",").BK(name).BK("=").BK(Qzl.F(dataType, QpQ.i(this.m.b(key), dataType, (object)key), version, "", formatFlag, dateFormat, dateTimeFormat, dateTimeOffsetFormat, customFormat, true));
                     }
                     else
                     {
                        parts[count++] = rH.Lp(name) + "=" + Qzl.F(dataType, QpQ.i(this.m.b(key), dataType, (object)key), version, "", formatFlag, dateFormat, dateTimeFormat, dateTimeOffsetFormat, customFormat, true);
                     }
                  }
                  else
                  {
                     predicate.BK(Qzl.F(dataType, QpQ.i(this.m.b(key), dataType, (object)key), version, "", formatFlag, dateFormat, dateTimeFormat, dateTimeOffsetFormat, customFormat, true));
                  }
                  first = false;
               }
               if (sortKeys)
               {
                  System.Array.Sort<string>(parts, (System.Collections.Generic.IComparer<string>)System.StringComparer.Ordinal);
                  for (int index = 0; index < parts.Length; index++)
                  {
                     if (parts[index] != null)
                     {
                        predicate.BK((index > 0 ? "," : "")).BK(parts[index]);
                     }
                  }
               }
               predicate.BK(")");
            }
            string result = predicate.ToString();
            return result;
         }
         public int x = 0;
         public int H = 0;
         public vJd<vvU, string> m = new vJd<vvU, string>();
         public ez() {
         }
      }
   }
}
