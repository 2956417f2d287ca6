/*
 * Supplies the shared machinery for rewriting select lists around a subquery, while its own
 * CreateStatement returns null. SubstituteTerm copies an expression tree, applying mapped
 * replacements. AreEquivalent and FindMatchingField compare fields structurally. TryRewriteTerm
 * and RewriteAll sort fields into inner and output lists and build nested derived queries for some
 * functions. BuildAliasMap maps each field to a column naming its inner alias, in the same
 * dictionary type SubstituteTerm takes.
 */
using System;

namespace QueryRewriting {
  internal class QueryRewriter : StatementHandler {

    public QueryRewriter(QueryPlanner planner) : base(planner) {
    }

    /// <summary>
    /// The base version never produces a statement; GroupingRewriter overrides it, and
    /// DefaultQueryRewriter inherits this null result.
    /// </summary>
    protected override ColumnSetNode CreateStatement(QueryPlanner planner, IStateNode state) {
      ColumnSetNode result = null;
      return result;
    }

    /// <summary>
    /// Delegates to TypeMapper.F with the table's catalog, schema and name; GroupingRewriter uses
    /// it to keep joins in place.
    /// </summary>
    protected static bool IsFilterable(SelectQuery table) {
      bool result = TypeMapper.F(table.GetCatalog(), table.GetSchema(), table.GetName());
      return result;
    }

    /// <summary>
    /// Sub ステートメントの言語要素を新しい Sub ステートメントの言語要素にコピーし、テーブル名または列名の出現箇所を、参照するサブクエリの言語要素の出現箇所で置き換えます。 
    /// </summary>
    protected static Expression SubstituteTerm(Expression term, PropertyDictionary<Expression2, Expression2> replacements) {
      Expression result;
      // The replacement map is checked first, so a mapped function or column is swapped whole
      // without visiting its arguments.
      if ((term is Expression2) && replacements.ContainsKey((Expression2)term)) {
        result = replacements.Y((Expression2)term);
      } else if (term is VariableExpression || term is ProcedureCall) {
        result = term;
      } else if (term is AliasedColumn) {
        AliasedColumn function = (AliasedColumn)term;
        ExpressionList<Expression> arguments = new ExpressionList<Expression>();
        foreach (Expression argument in function.U()) {
          Expression replaced = SubstituteTerm(argument, replacements);
          arguments.Add(replaced);
        }

        // AggregateWithContext is rebuilt as its own type so its extra constructor values carry
        // over; plain functions keep only F(), t() and the new arguments.
        if (function is AggregateWithContext) {
          result = new AggregateWithContext(((Expression2)function).F(), function.t(), arguments, function.A(), function.F(), ((AggregateWithContext)function).A());
        } else {
          result = new AliasedColumn(((Expression2)function).F(), function.t(), arguments);
        }
      } else if (term is LogicalCondition) {
        LogicalCondition condition = (LogicalCondition)term;
        Expression left = SubstituteTerm(condition.GetLeft(), replacements);
        Expression right = SubstituteTerm(condition.GetRight(), replacements);
        LogicalCondition copy = new LogicalCondition(left, condition.GetKind(), right);
        result = copy;
      } else if (term is BinaryExpression) {
        BinaryExpression binary = (BinaryExpression)term;
        Expression left = SubstituteTerm(binary.U(), replacements);
        Expression right = SubstituteTerm(binary.N(), replacements);
        BinaryExpression copy = new BinaryExpression(left, binary.G(), right);
        result = copy;
      } else if (term is WrapperNode) {
        WrapperNode wrapper = (WrapperNode)term;
        Expression inner = SubstituteTerm(wrapper.E(), replacements);
        WrapperNode copy = new WrapperNode(inner);
        result = copy;
      } else if (term is ArgumentHolder) {
        ArgumentHolder holder = (ArgumentHolder)term;
        Expression[] items = new Expression[holder.X().Length];
        int position = 0;
        foreach (Expression item in holder.X()) {
          Expression replaced = SubstituteTerm(item, replacements);
          items[position++] = replaced;
        }

        ArgumentHolder copy = new ArgumentHolder(items);
        result = copy;
      } else {
        result = term;
      }

      return result;
    }

    /// <summary>
    /// パラメータと一致するフィールドの検索
    /// </summary>
    private static Expression2 FindMatchingField(Expression2 field, ExpressionList<Expression2> candidates) {
      Expression2 match = null;

      // Candidates are scanned in list order and the first hit wins. A candidate matches when its
      // t() equals the field's F() (skipped when both are AliasedColumn) or when AreEquivalent
      // holds. Returns null when nothing matches.
      foreach (Expression2 candidate in candidates) {
        if (StringUtil.NamesEqual(candidate.t(), field.F()) && !((candidate is AliasedColumn) && (field is AliasedColumn))) {
          match = candidate;
          break;
        }

        if (AreEquivalent(candidate, field)) {
          match = candidate;
          break;
        }
      }

      return match;
    }

    /// <summary>
    /// パラメータで指定されたフィールド名が同じかどうかを検証します
    /// </summary>
    private static bool AreEquivalent(Expression left, Expression right) {
      bool result;
      // Equivalence is structural and needs the same node kind on both sides. Each branch compares
      // names with StringUtil.NamesEqual and recurses into children. Any unlisted kind or mixed
      // pair is false, even for the same instance.
      if (left is ColumnReference && right is ColumnReference) {
        result = StringUtil.NamesEqual(((ColumnReference)left).F(), ((ColumnReference)right).F());
      } else if (left is AliasedColumn && right is AliasedColumn) {
        AliasedColumn leftFunction = (AliasedColumn)left;
        AliasedColumn rightFunction = (AliasedColumn)right;
        if (StringUtil.NamesEqual(leftFunction.F(), rightFunction.F())) {
          ExpressionList<Expression> leftArguments = leftFunction.U();
          ExpressionList<Expression> rightArguments = rightFunction.U();
          // Functions must share the F() name and argument count, with every argument pair
          // equivalent in order; e.g. f(a, b) against f(a) fails on count before any argument is
          // checked.
          if (leftArguments.l() == rightArguments.l()) {
            result = true;
            for (int index = 0; index < leftArguments.l(); index++) {
              if (!AreEquivalent(leftArguments.t(index), rightArguments.t(index))) {
                result = false;
                break;
              }
            }
          } else {
            result = false;
          }
        } else {
          result = false;
        }
      } else if (left is ColumnAlias && right is ColumnAlias) {
        result = AreEquivalent(((ColumnAlias)left).Ld(), ((ColumnAlias)right).Ld());
      } else if (left is VariableExpression && right is VariableExpression) {
        VariableExpression leftVariable = (VariableExpression)left;
        VariableExpression rightVariable = (VariableExpression)right;
        // Two named variables must share scope id, name and value; when either lacks a name, their
        // scopes are compared through c() and k() instead.
        if (leftVariable.HasName() && rightVariable.HasName()) {
          if (leftVariable.GetScopeId() == rightVariable.GetScopeId()) {
            if (StringUtil.NamesEqual(leftVariable.GetName(), rightVariable.GetName())) {
              result = object.Equals(leftVariable.GetValue(), rightVariable.GetValue());
            } else {
              result = false;
            }
          } else {
            result = false;
          }
        } else {
          SqlValue leftScope = leftVariable.GetScope();
          SqlValue rightScope = rightVariable.GetScope();
          result = leftScope.c() == rightScope.c() && object.Equals(leftScope.k(), rightScope.k());
        }
      } else if (left is LogicalCondition && right is LogicalCondition) {
        result = ((LogicalCondition)left).GetKind() == ((LogicalCondition)right).GetKind() && AreEquivalent(((LogicalCondition)left).GetLeft(), ((LogicalCondition)right).GetLeft()) && AreEquivalent(((LogicalCondition)left).GetRight(), ((LogicalCondition)right).GetRight());
      } else if (left is BinaryExpression && right is BinaryExpression) {
        result = ((BinaryExpression)left).G() == ((BinaryExpression)right).G() && AreEquivalent(((BinaryExpression)left).U(), ((BinaryExpression)right).U()) && AreEquivalent(((BinaryExpression)left).N(), ((BinaryExpression)right).N());
      } else if (left is WrapperNode && right is WrapperNode) {
        WrapperNode leftWrapper = (WrapperNode)left;
        WrapperNode rightWrapper = (WrapperNode)right;
        result = AreEquivalent(leftWrapper.E(), rightWrapper.E());
      } else if (left is ArgumentHolder && right is ArgumentHolder) {
        ArgumentHolder leftHolder = (ArgumentHolder)left;
        ArgumentHolder rightHolder = (ArgumentHolder)right;
        // Argument holders need equal length and pairwise equivalence, as with function arguments.
        if (leftHolder.X().Length == rightHolder.X().Length) {
          result = true;
          for (int index = 0; index < leftHolder.X().Length; index++) {
            if (!AreEquivalent(leftHolder.X()[index], rightHolder.X()[index])) {
              result = false;
              break;
            }
          }
        } else {
          result = false;
        }
      } else {
        result = false;
      }

      return result;
    }

    private static Expression2 CreateAliasedCopy(Expression2 field) {
      // Each call draws a fresh name from CreateUniqueName. Function, aggregate and column copies
      // take it as their alias with the true flag, but other kinds go through TT() and do not
      // receive it.
      string alias = StatementHandler.CreateUniqueName("HPC0123456789");
      Expression2 result;

      if (field is AggregateWithContext) {
        result = new AggregateWithContext(field.F(), alias, (ExpressionList<Expression>)((AliasedColumn)field).U().TT(), true, ((AggregateWithContext)field).F(), ((AggregateWithContext)field).A());
      } else if (field is AliasedColumn) {
        result = new AliasedColumn(field.F(), alias, (ExpressionList<Expression>)((AliasedColumn)field).U().TT(), true, ((AliasedColumn)field).F());
      } else if (field is ColumnReference) {
        result = new ColumnReference(field.TB(), field.F(), alias, field.TM(), true);
      } else {
        result = (Expression2)field.TT();
      }

      return result;
    }

    /// <summary>
    /// メインクエリにサブクエリ結果のフィールドを追加します
    /// </summary>
    internal static bool TryRewriteTerm(IStateNode state, QueryPlanner planner, Expression2 field, bool suppressOutput, PropertyDictionary<string, string> functionMap, SelectQuery table, ExpressionList<Expression2> outputFields, ExpressionList<Expression2> innerFields, bool hasWildcard, ExpressionList<Expression2> handledFields) {
      Expression2 replacement = null;
      bool isConstant = true;
      // Only functions get special handling; any other field keeps isConstant true and falls
      // through to the inner and output steps.
      if (field is AliasedColumn) {
        AliasedColumn function = (AliasedColumn)field;
        IExpression evaluated = StatementHandler.EvaluateNode(function, planner);
        // A function that EvaluateNode cannot resolve rejects the whole term.
        if (evaluated == null) {
          return false;
        }

        if (!evaluated.IsConstant()) {
          isConstant = false;
        }

        // For a nullable result, handled starts as the caller's suppressOutput. With a
        // functionMap, a non-constant function or one whose upper-cased text is unmapped is
        // rejected. A mapped one becomes the mapped name applied to a fresh column on table and is
        // forced into the output.
        if (evaluated.IsNullable()) {
          bool handled = suppressOutput;
          if (functionMap != null) {
            if (!isConstant)
              return false;

            string functionName = evaluated.GetText().ToUpper();
            if (!(functionMap.ContainsKey(functionName))) {
              return false;
            } else {
              functionName = functionMap.Y(functionName);
              string uniqueName = StatementHandler.CreateUniqueName("HPC0123456789");
              Expression2 column = new ColumnReference(table, function.t(), uniqueName, (Expression)null, false);
              ExpressionList<Expression> arguments = new ExpressionList<Expression>();
              arguments.Add(column);
              replacement = new AliasedColumn(functionName, function.t(), arguments);
              handled = true;
              suppressOutput = false;
            }
          }

          // handledFields records the original function, not its replacement.
          if (handled && handledFields != null) {
            handledFields.Add(function);
          }
        } else {
          // A non-constant, non-nullable function is rejected when it has no arguments. Otherwise
          // it goes into a nested select over table that holds the current output fields plus this
          // one. The nested planner lists it as unsupported, and AliasReplacer turns that select
          // into a derived query.
          if (!isConstant) {
            if (function.U().l() == 0) {
              return false;
            }

            SelectNode select = new SelectNode((ConnectionOptions)null);

            string tableAlias = table.GetAlias();
            select.iM(SelectQuery.StartBuilder(table.GetName()).I(table.GetCatalog()).b(table.GetSchema()).N(tableAlias).S());

            ExpressionList<Expression2> selectFields = new ExpressionList<Expression2>();
            selectFields.X(outputFields);
            selectFields.Add(field);
            select.ix(selectFields);

            QueryPlanner nestedPlanner = new QueryPlanner(new ICommandText((QueryNode)select), planner.GetSettings(), planner.GetOptions(), planner.GetEnvironment());
            nestedPlanner.AddClause(field, ContextKey.UnsupportedFunctions);

            AliasReplacer replacer = new AliasReplacer(nestedPlanner, tableAlias);
            DerivedQueryBuilder derived = (DerivedQueryBuilder)replacer.GetStatement(state);

            if (derived != null) {
              ExpressionList<Expression2> derivedFields = derived.Th();

              // Only the first non-wildcard field of the derived query is added to the outputs;
              // its J() list goes to innerFields when given and to handledFields.
              foreach (Expression2 derivedField in derivedFields) {
                if (!(derivedField is WildcardExpression)) {
                  outputFields.Add(derivedField);
                  break;
                }
              }

              if (innerFields != null) {
                innerFields.X(derived.J());
              }
              handledFields.X(derived.J());
              return true;
            } else {
              return false;
            }
          }
        }
      }

      // Constant fields reach innerFields only when the caller passed a list; RewriteAll passes
      // null for fields the planner marked unsupported.
      if (isConstant && innerFields != null) {
        innerFields.Add(field);
      }

      if (!suppressOutput) {
        if (replacement == null) {
          // A field whose t() is "*" becomes a wildcard over table. Otherwise nothing is added
          // when hasWildcard is set, else a column on table named by t(). E.g. with hasWildcard
          // false, a field with t() X adds column X.
          replacement = StringUtil.NamesEqual(field.t(), "*") ? (Expression2)new WildcardExpression(table) : hasWildcard ? null : new ColumnReference(table, field.t());
        }

        if (replacement != null) {
          outputFields.Add(replacement);
        }
      }

      return true;
    }

    /// <summary>
    /// パラメータの検証内容とフィールドリストに応じて、メインクエリフィールドの別名を変更して、メインクエリにサブクエリの結果フィールドを追加します 
    /// </summary>
    protected static bool RewriteAll(IStateNode state, QueryPlanner planner, ExpressionList<Expression2> fields, SelectQuery table, ExpressionList<Expression2> outputFields, ExpressionList<Expression2> innerFields, PropertyDictionary<string, string> functionMap, ExpressionList<Expression2> handledFields) {
      // Any field whose F() is "*" sets hasWildcard for every field, so plain columns then add no
      // explicit output.
      ResultList<object> unsupported = planner.GetClauses(ContextKey.UnsupportedFunctions);
      bool hasWildcard = false;

      foreach (Expression2 field in fields) {
        if (StringUtil.NamesEqual(field.F(), "*")) {
          hasWildcard = true;
          break;
        }
      }

      foreach (Expression2 field in fields) {
        bool keepInner = true;

        if (unsupported != null) {
          // Unsupported clauses are matched by reference, so an equal but distinct field still
          // goes to innerFields.
          foreach (object clause in unsupported) {
            if (clause == field) {
              keepInner = false;
              break;
            }
          }
        }

        // The first rejected field ends the loop with false; whatever earlier fields added to
        // outputFields, innerFields and handledFields stays.
        if (!TryRewriteTerm(state, planner, field, false, functionMap, table, outputFields, keepInner ? innerFields : null, hasWildcard, handledFields)) {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// パラメータで指定されたフィールドリストの変更後の別名リストを取得します
    /// </summary>
    protected static PropertyDictionary<Expression2, Expression2> BuildAliasMap(IStateNode state, QueryPlanner planner, ExpressionList<Expression2> fields, SelectQuery table, ExpressionList<Expression2> outputFields, ExpressionList<Expression2> innerFields, PropertyDictionary<string, string> functionMap, ExpressionList<Expression2> handledFields) {
      // The wildcard check here reads innerFields, not fields, and decides whether unmatched plain
      // fields may get a generated alias.
      bool hasWildcard = false;
      
      foreach (Expression2 innerField in innerFields) {
        if (StringUtil.NamesEqual(innerField.F(), "*")) {
          hasWildcard = true;
          break;
        }
      }
      // duplicateOf holds 1 plus the index of an earlier equivalent field, with 0 meaning none.
      // The outer loop ascends, so the last earlier match is kept. For A, A', A'' it ends as {0,
      // 1, 2}, and the alias pass copies A's alias forward along that chain.
      int[] duplicateOf = new int[fields.l()];

      for (int index = 0; index < fields.l(); index++) {
        for (int other = index + 1; other < fields.l(); other++) {
          if (AreEquivalent(fields.t(index), fields.t(other))) {
            duplicateOf[other] = index + 1;
          }
        }
      }
      string[] aliases = new string[fields.l()];

      for (int index = 0; index < fields.l(); index++) {
        Expression2 field = fields.t(index);

        if (duplicateOf[index] > 0) {
          aliases[index] = aliases[duplicateOf[index] - 1];
          continue;
        }
        
        // A field with no duplicate takes the t() of its match in innerFields; without a match, a
        // function, or any field when there is no wildcard, gets no alias.
        Expression2 match = FindMatchingField(field, innerFields);
        string alias;

        if (match != null) {
          alias = match.t();
        } else {
          if (!hasWildcard || (field is AliasedColumn)) {
            alias = null;
          } else {
            Expression2 copy = CreateAliasedCopy(field);
            alias = copy.t();
            // The aliased copy is registered in the inner query with its output suppressed, so the
            // map's alias exists without being shown twice. When it is rejected, no alias is mapped.
            if (!TryRewriteTerm(state, planner, copy, true, functionMap, table, outputFields, innerFields, hasWildcard, handledFields)) {
              alias = null;
            }
          }
        }

        aliases[index] = alias;
      }

      PropertyDictionary<Expression2, Expression2> map = new PropertyDictionary<Expression2, Expression2>();
      
      // Fields without an alias are left out of the map. Each mapped value is a column with no
      // table, whose name and alias are both the alias.
      for (int index = 0; index < fields.l(); index++) {
        string alias = aliases[index];

        if (alias == null)
          continue;

        Expression2 field = fields.t(index);
        map.W(field, (Expression2) new ColumnReference((SelectQuery)null, alias, alias, (Expression)null, false));
      }

      return map;
    }
  }
}
