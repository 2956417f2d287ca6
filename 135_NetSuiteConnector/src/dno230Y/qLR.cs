/*
 * Rewrites a parsed query tree into the SuiteQL dialect by overriding three oL visitors from bG,
 * one each for value expressions, table references and conditions. Function calls are checked
 * against qLJ.l, isnull becomes nvl, and CASE conditions that are bare columns become comparisons
 * with 'T'. Column references get their table alias and schema, and date columns are wrapped in
 * TO_CHAR with a configurable format. Comparisons against literals are retyped by column type:
 * 'T'/'F' for type 3, TO_DATE or TO_TIMESTAMP_TZ calls for dates, and numeric or text literals
 * otherwise. Y and s must be called before oi starts the translation, and contextStack,
 * visitedTables and tableNameMap carry state between visits.
 */
using System;
using System.Linq;

using evdefen.brisaro;
using evdefen.brisaro.formulatranslator;
using evdefen.brisaro.core;
using evdefen.brisaro.constants;
using evdefen.util;
using evdefen.util.search;

namespace dno230Y
{
   internal class qLR : bG
   {
      /// <summary>
      /// Parameter values that ResolveLiteral matches against parameter literals; an empty hew
      /// until this is called.
      /// </summary>
      public void Y(hew parameters)
         {
            this.parameters = parameters;
         }
      /// <summary>
      /// When set, an Ayo met inside a COUNT call is replaced by a reference named after this
      /// expression's W().
      /// </summary>
      public void s(AmA countExpression)
         {
            this.countExpression = countExpression;
         }
      /// <summary>
      /// Kind markers given to contextStack: n for ordinary function calls, o for COUNT, B for AJV
      /// expressions.
      /// </summary>
      internal int n = 0;
      internal int o = 1;
      internal int B = 2;
      private qqf<int> contextStack = new qqf<int>();
      private static qqe DateFormats;
      private static qqe SqlDateFormats;
      private static qqe DateFunctions;
      /// <summary>
      /// Maps a table's custom name to the name from info.u(); the table visitor fills it and
      /// GetColumn reads it when a lookup by the visible name fails.
      /// </summary>
      private qqe tableNameMap = new qqe();
      private hKf context;
      /// <summary>
      /// Tables whose column references have been qualified so far; a reference that the current
      /// table cannot place is searched for in these.
      /// </summary>
      private readonly AXI<ARX> visitedTables = new AXI<ARX>();
      private hew parameters = new hew();
      private readonly APA tables;
      private readonly Kf columns;
      private readonly bool useCustomNames;
      private readonly hXJ<string, string> settings;
      private AmA countExpression;
      /// <summary>
      /// context may be null, in which case this.columns.M is skipped when a column reference is
      /// visited.
      /// </summary>
      public qLR(APA tables, Kf columns, bool useCustomNames, hXJ<string, string> settings, hKf context)
         {
            this.tables = tables;
            this.columns = columns;
            this.useCustomNames = useCustomNames;
            this.settings = settings;
            this.context = context;
         }
      /// <summary>
      /// The three tables share keys 5 and 6, the column types IsDateColumn treats as dates, so one
      /// lookup by column.b() gives a matching .NET pattern, SQL format string and SQL function.
      /// </summary>
      static qLR()
         {
            DateFormats = new qqe();
            DateFormats.e(5, "yyyy-MM-dd");
            DateFormats.e(6, "yyyy-MM-dd HH:mm:ss zzz");
            SqlDateFormats = new qqe();
            SqlDateFormats.e(5, "YYYY-MM-DD");
            SqlDateFormats.e(6, "YYYY-MM-DD HH24:MI:SS TZH:TZM");
            DateFunctions = new qqe();
            DateFunctions.e(5, "TO_DATE");
            DateFunctions.e(6, "TO_TIMESTAMP_TZ");
         }
      /// <summary>
      /// Any failure in the base traversal is rethrown as DD with code "500" and wn.gC(ex) as its
      /// text, so callers see one exception type.
      /// </summary>
      public override bool oi(Auq query)
         {
            try
               {
                  return base.oi(query);
               }
            catch(System.Exception ex)
               {
                  throw new DD("500", wn.gC(ex));
               }
         }
      protected override AmA oL(AmA expression)
         {
            // Function calls (AmK) and AJV expressions hand their kind to contextStack for the
            // length of the base traversal, which lets an Ayo inside a COUNT call be recognised
            // further down.
            if (expression is AmK || expression is AJV)
               {
                  AmA formula = expression;
                  int kind;
                  if (expression is AmK)
                     {
                        // The name must be one of the 111 entries of qLJ.l; anything else is
                        // rejected before any translation.
                        if (!wn.tq(qLJ.l, expression.W(), true))
                           {
                              throw new DD("FormulaException", string.Concat("Unsupported formula [", expression.W(), "]."));
                           }
                        kind = n;
                        if (wn.er(expression.W(), "isnull"))
                           {
                              // isnull is rebuilt as nvl with the same alias, arguments and flags,
                              // leaving the original node untouched.
                              formula = new AmK("nvl", expression.b(), ((AmK)expression).a(), expression.BP(), ((AmK)expression).M());
                           }
                        else if (wn.er(expression.W(), "count"))
                           {
                              kind = o;
                           }
                        else if (wn.er(expression.W(), "case"))
                           {
                              ARI<Ame> arguments = ((AmK)expression).a();
                              ARI<Ame> translated = new ARI<Ame>();
                              int count = arguments.H();
                              // Only a CASE whose first argument is null is rewritten, and its odd
                              // indexes are treated as conditions except for an odd last slot.
                              // Example: arguments [null, flagCol, 'a', 'b'] have count 4, so
                              // flagCol at index 1 becomes flagCol = 'T' while 'b' at index 3 is
                              // kept.
                              if (count > 0 && arguments.W(0) == null)
                                 {
                                    for (int index = 0; index < count; index++)
                                       {
                                          Ame argument = arguments.W(index);
                                          if (index % 2 == 0)
                                             {
                                                translated.Add(argument);
                                             }
                                          else if (argument is AJe && index + 1 != count)
                                             {
                                                Ayt trueLiteral = new Ayt(Ayf.HC, "T");
                                                translated.Add(new Amn(argument, Acc.a, (Ame)trueLiteral));
                                             }
                                          else if (argument is AmG)
                                             {
                                                // Logical and negated conditions go back through oL
                                                // so that their bare column operands are also
                                                // compared with 'T'.
                                                AmG logical = (AmG)this.oL(argument);
                                                translated.Add(logical);
                                             }
                                          else if (argument is Ams)
                                             {
                                                Ams negation = (Ams)this.oL(argument);
                                                translated.Add(negation);
                                             }
                                          else
                                             {
                                                translated.Add(argument);
                                             }
                                       }
                                    formula = new AmK("CASE", expression.b(), translated, ((AmK)expression).M());
                                 }
                           }
                     }
                  else
                     {
                        kind = B;
                     }
                  // X before and g after base.oL bracket the traversal of this formula's arguments
                  // with its kind, so the two calls must stay paired.
                  contextStack.X(kind);
                  AmA result = base.oL(formula);
                  contextStack.g();
                  return result;
               }
            if (expression is Ayo)
               {
                  // The Ayo is replaced only inside a COUNT call and only after s has supplied an
                  // expression; otherwise it falls through to base.oL at the end.
                  if (contextStack.a() == o && countExpression != null)
                     {
                        return new AJe(countExpression.W());
                     }
               }
            else if (expression is AJe)
               {
                  // reference carries the current table and schema from bbs.hV() so that GetColumn
                  // can find the column's metadata; GetColumn throws SqlException if the column is
                  // unknown.
                  AJe reference = new AJe(new AuR(bbs.hV().v(), bbs.hV().O()), expression.W(), expression.b());
                  if (context != null && !useCustomNames)
                     {
                        this.columns.M(yX.n(context, bbs.Y()));
                     }
                  AZb column = GetColumn(reference);
                  string alias = expression.W();
                  // With custom names on, the output name comes from the column's qLn.T entry
                  // through wn.eu.
                  if (useCustomNames)
                     {
                        alias = wn.eu(column.hL(qLn.T), expression.W());
                     }
                  AmA translated = expression;
                  // Under AcP.a a type 5 or 6 column is read as text: TO_CHAR(table.column,
                  // format), with the format from SqlDateFormats unless a SuiteQLDatetimeFormat
                  // (type 6) or SuiteQLDateFormat (type 5) setting is given. Example: a type 6
                  // column with neither setting gives TO_CHAR(t.col, 'YYYY-MM-DD HH24:MI:SS
                  // TZH:TZM').
                  if (bbr == AcP.a && IsDateColumn(column))
                     {
                        ARI<Ame> arguments = new ARI<Ame>();
                        string tableName = bbs.Qc(column.O()).v();
                        arguments.Add(new AJe(new AuR((string)null, (string)null, tableName, bbs.Qc(column.O()).O()), expression.W()));
                        string format = (string)SqlDateFormats.J(column.b());
                        if (!wn.sT(settings.M("SuiteQLDatetimeFormat")) && column.b() == 6)
                           {
                              format = settings.M("SuiteQLDatetimeFormat");
                           }
                        else if (!wn.sT(settings.M("SuiteQLDateFormat")) && column.b() == 5)
                           {
                              format = settings.M("SuiteQLDateFormat");
                           }
                        arguments.Add(new Ayt(Ayf.HC, format));
                        // The TO_CHAR call is always named by expression.b(), which replaces any
                        // custom name.
                        if (!wn.er(alias, expression.b()))
                           {
                              alias = expression.b();
                           }
                        translated = new AmK("TO_CHAR", alias, arguments);
                     }
                  else if (!wn.er(alias, expression.W()))
                     {
                        // Under AcP.a with contextStack.M() at 0, the custom name is emitted
                        // together with the reference's column name as a third argument; elsewhere
                        // only the custom name is used.
                        if (bbr == AcP.a && contextStack.M() == 0)
                           {
                              translated = new AJe(new AuR((string)null, (string)null, bbs.hV().v(), bbs.hV().O()), alias, expression.W());
                           }
                        else
                           {
                              translated = new AJe(new AuR((string)null, (string)null, bbs.hV().v(), bbs.hV().O()), alias);
                           }
                     }
                  // A reference comparison tells whether a rewrite happened, and only untouched
                  // references go on to be qualified below.
                  if (!object.ReferenceEquals(translated, expression))
                     {
                        return translated;
                     }
                  string tableAlias = "";
                  string schemaName = "";
                  // The column alias is kept only when BP() is set on the reference.
                  string columnAlias = expression.BP() ? expression.b() : "";
                  // A reference with its own table part is looked up in the current bbs first,
                  // then by expression.u() in every other visited table. That loop has no break,
                  // so when several tables match the last one visited wins, and when none match
                  // the table alias and schema stay empty.
                  if (expression.Bo() != null)
                     {
                        // Recording bbs here lets references visited later in other tables find
                        // columns of this one.
                        if (!visitedTables.Contains(bbs))
                           {
                              visitedTables.Add(bbs);
                           }
                        if (bbs.Qc(expression.Bo().v()) != null)
                           {
                              tableAlias = bbs.Qc(expression.Bo().v()).v();
                              schemaName = bbs.Qc(expression.Bo().v()).O();
                           }
                        else
                           {
                              using (qqh<ARX> enumerator = visitedTables.r())
                                 {
                                    while (enumerator.MoveNext())
                                       {
                                          ARX table = enumerator.Current;
                                          if (!object.ReferenceEquals(bbs, table) && table.Qc(expression.u()) != null)
                                             {
                                                tableAlias = table.Qc(expression.u()).v();
                                                schemaName = table.Qc(expression.u()).O();
                                             }
                                       }
                                 }
                           }
                        if (!wn.sT(columnAlias))
                           {
                              return new AJe(new AuR((string)null, (string)null, tableAlias, schemaName), expression.W(), columnAlias);
                           }
                        return new AJe(new AuR((string)null, (string)null, tableAlias, schemaName), expression.W());
                     }
                  // A reference without its own table part is qualified with the current table
                  // from bbs.hV().
                  if (!wn.sT(columnAlias))
                     {
                        return new AJe(new AuR((string)null, (string)null, bbs.hV().v(), bbs.hV().O()), expression.W(), columnAlias);
                     }
                  return new AJe(new AuR((string)null, (string)null, bbs.hV().v(), bbs.hV().O()), expression.W());
               }
            return base.oL(expression);
         }
      /// <summary>
      /// With custom names on, a known table that tables.g accepts and that has a non-empty qLb.N
      /// entry is renamed, and the pair is recorded in tableNameMap for GetColumn. Every branch
      /// drops the first two name parts and keeps the name, schema and remaining flags.
      /// </summary>
      protected override AuR oL(AuR table)
         {
            if (useCustomNames && !table.Un() && tables.M(table.v()) != null && tables.g(table.v()))
               {
                  hem info = tables.M(table.v());
                  string customName = info.hL(qLb.N);
                  if (!wn.sT(customName))
                     {
                        tableNameMap.e(customName, info.u());
                        AuR renamed = new AuR((string)null, (string)null, customName, table.O(), table.e(), table.n(), table.J(), table.g(), table.UO(), table.Ue());
                        // The renamed table goes through base.oL only when XB, UJ or Ug holds;
                        // otherwise it is returned as built.
                        if (table.XB() || table.UJ() || table.Ug())
                           {
                              return base.oL(renamed);
                           }
                        return renamed;
                     }
               }
            return base.oL(new AuR((string)null, (string)null, table.v(), table.O(), table.e(), table.n(), table.J(), table.g(), table.UO(), table.Ue()));
         }
      /// <summary>
      /// Comparisons get their literal retyped to suit the column. Logical and negated conditions
      /// are rebuilt when one of their sides changes, and a side that translates to null is
      /// dropped.
      /// </summary>
      protected override AmD oL(AmD condition)
         {
            if (condition is Amn)
               {
                  Amn comparison = (Amn)condition;
                  // A column reference and a literal are each looked for on either side of the
                  // comparison.
                  AJe reference = null;
                  Ayq value = null;
                  if (comparison.C() is AJe)
                     {
                        reference = (AJe)comparison.C();
                     }
                  else if (comparison.e() is AJe)
                     {
                        reference = (AJe)comparison.e();
                     }
                  if (comparison.C() is Ayt)
                     {
                        value = ResolveLiteral((Ayt)comparison.C());
                     }
                  else if (comparison.e() is Ayt)
                     {
                        value = ResolveLiteral((Ayt)comparison.e());
                     }
                  // Only a column paired with a resolved literal whose type is not Ayf.Ab is
                  // rewritten; any other comparison goes to base.oL unchanged.
                  if (reference != null && value != null && value.M() != Ayf.Ab)
                     {
                        // The reference first passes through the expression visitor, is then
                        // resolved to its column metadata, and is finally rebuilt against the
                        // column's own table from bbs.Qc.
                        reference = (AJe)base.oL((AmA)reference);
                        AZb column = GetColumn(reference);
                        AJe target = new AJe(new AuR((string)null, (string)null, bbs.Qc(column.O()).v(), bbs.Qc(column.O()).O()), reference.W());
                        // Type 3 columns compare against 'T' or 'F', chosen by wn.ee on the
                        // literal's text, with operator N turned into a and L into K; a null text
                        // falls through to base.oL.
                        if (column.b() == 3)
                           {
                              string text = value.QE((string)null);
                              if (text != null)
                                 {
                                    string flag = wn.ee(text, false) ? "T" : "F";
                                    Ayt literal = new Ayt(Ayf.HC, flag);
                                    Acc op = comparison.k();
                                    if (op == Acc.N)
                                       {
                                          op = Acc.a;
                                       }
                                    if (op == Acc.L)
                                       {
                                          op = Acc.K;
                                       }
                                    return new Amn((Ame)target, op, (Ame)literal);
                                 }
                           }
                        else
                           {
                              // Date literals are parsed with Dw.l, reformatted for the column
                              // type and wrapped in a conversion call with the matching SQL
                              // format. Example: a type 6 column with no settings yields column op
                              // TO_TIMESTAMP_TZ(text in yyyy-MM-dd HH:mm:ss zzz, 'YYYY-MM-DD
                              // HH24:MI:SS TZH:TZM').
                              if (column != null && IsDateColumn(column))
                                 {
                                    Dw date = Dw.l(value.QE(""), false, true);
                                    ARI<Ame> arguments = new ARI<Ame>();
                                    string format = (string)SqlDateFormats.J(column.b());
                                    // A custom datetime format makes the literal text yyyy-MM-dd
                                    // HH:mm:ss with no zone part, whereas a custom date format
                                    // keeps the DateFormats pattern.
                                    if (!wn.sT(settings.M("SuiteQLDatetimeFormat")) && column.b() == 6)
                                       {
                                          format = settings.M("SuiteQLDatetimeFormat");
                                          arguments.Add(new Ayt(Ayf.N9, date.iB("yyyy-MM-dd HH:mm:ss")));
                                       }
                                    else if (!wn.sT(settings.M("SuiteQLDateFormat")) && column.b() == 5)
                                       {
                                          format = settings.M("SuiteQLDateFormat");
                                          arguments.Add(new Ayt(Ayf.N9, date.iB((string)DateFormats.J(column.b()))));
                                       }
                                    else
                                       {
                                          arguments.Add(new Ayt(Ayf.N9, date.iB((string)DateFormats.J(column.b()))));
                                       }
                                    arguments.Add(new Ayt(Ayf.HC, format));
                                    string function = (string)DateFunctions.J(column.b());
                                    // Only date-time columns can swap the conversion function,
                                    // through SuiteQLDatetimeFormula; date columns always use
                                    // TO_DATE.
                                    if (!wn.sT(settings.M("SuiteQLDatetimeFormula")) && column.b() == 6)
                                       {
                                          function = settings.M("SuiteQLDatetimeFormula");
                                       }
                                    Ame call = new AmK(function, arguments);
                                    return new Amn((Ame)target, comparison.k(), call);
                                 }
                              // Types 11, 12, 8 and 21 get an Ayf.Number literal, and every other
                              // type gets an Ayf.HC text literal.
                              if (IsNumericType(column.b()))
                                 {
                                    Ayt number = new Ayt(Ayf.Number, value.QE((string)null));
                                    return new Amn((Ame)target, comparison.k(), (Ame)number);
                                 }
                              Ayt text = new Ayt(Ayf.HC, value.QE((string)null));
                              return new Amn((Ame)target, comparison.k(), (Ame)text);
                           }
                     }
               }
            else if (condition is AmG)
               {
                  AmG logical = (AmG)condition;
                  // Both sides are translated before either is checked. Example: if the left side
                  // becomes null and the right side is an AmD, the right side alone replaces the
                  // whole condition.
                  Ame left = this.oL(logical.b());
                  Ame right = this.oL(logical.s());
                  if (left == null)
                     {
                        return right is AmD ? (AmD)right : null;
                     }
                  if (right == null)
                     {
                        return left is AmD ? (AmD)left : null;
                     }
                  // A rebuild happens only when at least one side changed, and a side that came
                  // back as a bare column reference becomes column = 'T' so that it stays a valid
                  // condition.
                  if (!(object.ReferenceEquals(left, logical.b()) && object.ReferenceEquals(right, logical.s())))
                     {
                        if (left is AJe)
                           {
                              AJe reference = (AJe)left;
                              AZb column = GetColumn(reference);
                              Ayt trueLiteral = new Ayt(Ayf.HC, "T");
                              left = new Amn((Ame)new AJe(new AuR((string)null, (string)null, bbs.Qc(column.O()).v(), bbs.Qc(column.O()).O()), reference.W()), Acc.a, (Ame)trueLiteral);
                           }
                        if (right is AJe)
                           {
                              AJe reference = (AJe)right;
                              AZb column = GetColumn(reference);
                              Ayt trueLiteral = new Ayt(Ayf.HC, "T");
                              right = new Amn((Ame)new AJe(new AuR((string)null, (string)null, bbs.Qc(column.O()).v(), bbs.Qc(column.O()).O()), reference.W()), Acc.a, (Ame)trueLiteral);
                           }
                        return new AmG(left, logical.O(), right);
                     }
               }
            else if (condition is Ams)
               {
                  Ams negation = (Ams)condition;
                  // A negation whose operand translates to null is removed entirely, and a changed
                  // bare-column operand becomes column = 'T' under the negation.
                  Ame operand = this.oL(negation.t());
                  if (operand == null)
                     {
                        return null;
                     }
                  if (!object.ReferenceEquals(operand, negation.t()))
                     {
                        if (operand is AJe)
                           {
                              AJe reference = (AJe)operand;
                              AZb column = GetColumn(reference);
                              Ayt trueLiteral = new Ayt(Ayf.HC, "T");
                              operand = new Amn((Ame)new AJe(new AuR((string)null, (string)null, bbs.Qc(column.O()).v(), bbs.Qc(column.O()).O()), reference.W()), Acc.a, (Ame)trueLiteral);
                           }
                        return new Ams(operand);
                     }
               }
            return base.oL(condition);
         }
      /// <summary>
      /// A literal for which C() holds is matched by name against the parameters given to Y,
      /// ignoring a leading "@" on either side, and the first match supplies its b() and s() as the
      /// value. An unmatched or ordinary literal yields literal.BU().
      /// </summary>
      private Ayq ResolveLiteral(Ayt literal)
         {
            if (literal.C())
               {
                  using (ARK<heG> enumerator = parameters.a())
                     {
                        while (enumerator.MoveNext())
                           {
                              heG parameter = enumerator.Current;
                              if (wn.er(StripParameterPrefix(literal.u()), StripParameterPrefix(parameter.W())))
                                 {
                                    return new Ayq(parameter.b(), parameter.s(), (hes)null);
                                 }
                           }
                     }
               }
            return literal.BU();
         }
      private string StripParameterPrefix(string name)
         {
            string result = wn.tb(name, "@", false) ? qqw.t(name, 1) : name;
            return result;
         }
      /// <summary>
      /// The column is looked up first by the table name from bbs.g, then by the name that
      /// tableNameMap records for it as a custom name. If both fail, DD "SqlException" is thrown
      /// naming the column and table. Custom table names resolve only after the table visitor has
      /// run for that table.
      /// </summary>
      private AZb GetColumn(AJe reference)
         {
            string tableName = bbs.g(reference.u());
            int index = this.columns.s(tableName, null, reference.W(), null);
            if (index < 0)
               {
                  index = this.columns.s((string)this.tableNameMap.J(tableName), null, reference.W(), null);
               }
            if (index <= -1)
               {
                  string code = "SqlException";
                  string message = "Invalid column name '{0}' for table '{1}'.";
                  object[] values = new object[2];
                  values[0] = reference.W();
                  values[1] = tableName;
                  throw new DD(code, ZG.X(message, values));
               }
            return this.columns.a(index);
         }
      /// <summary>
      /// Null is accepted and gives false.
      /// </summary>
      private bool IsDateColumn(AZb column)
         {
            bool result = column != null && (column.b() == 6 || column.b() == 5);
            return result;
         }
      private bool IsNumericType(int type)
         {
            bool result = type == 11 || type == 12 || type == 8 || type == 21;
            return result;
         }
   }
}
