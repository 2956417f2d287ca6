/*
 * Reads arguments of a table-valued function call and rewrites queries that apply such functions.
 * Position 0 is the source expression. Positions 1 and 2 (root path and flags) must be constants
 * when present. RewriteCrossApply clones the statement and lets CrossApplyVisitor take the
 * function off the table expression, removing the select items and predicates it covers. It
 * records how many items remain, then appends a copy of each chained function's first argument,
 * named __ca__1, __ca__2 and so on.
 */
using System;

namespace DataProvider {
  internal sealed class TableFunctionRewriter2 {

    public static Expression GetFirstArgument(CsvDialect bxrForSchemaPath) {
      Expression j = (null);
      j=GetArgumentAt(bxrForSchemaPath,0);
      return (j);
    }

    /// <summary>
    /// A missing argument gives null, and a non-constant one throws. Otherwise the constant is
    /// formatted with "" as its fallback.
    /// </summary>
    public static string GetRootPathArgument(CsvDialect bxrForSchemaPath) {
      Expression j = (null);
      string s = (null);
      j=GetArgumentAt(bxrForSchemaPath,1);
      if (j!=null) {
        if (j.GJ()==false) {
          throw ErrorFormatter.I("SqlException","Argument '{0}' to table-valued function '{1}' must be a constant expression.","RootPath",TableFunctionRewriter2.GetFunctionName(bxrForSchemaPath));
        }
        {
          SqlValue qdx = (null);
          qdx=j.GM();
          s = qdx.FormatOrDefault("");
        }
      }
      else 
      {
        s = (null);
      }
      return (s);
    }

    /// <summary>
    /// A missing argument gives 0, a non-constant one throws, and otherwise the constant is
    /// converted with 0 as its fallback.
    /// </summary>
    public static int GetFlagsArgument(CsvDialect bxrForSchemaPath) {
      Expression j = (null);
      int r = (0);
      j=GetArgumentAt(bxrForSchemaPath,2);
      if (j!=null) {
        if (j.GJ()==false) {
          throw ErrorFormatter.I("SqlException","Argument '{0}' to table-valued function '{1}' must be a constant expression.","Flags",TableFunctionRewriter2.GetFunctionName(bxrForSchemaPath));
        }
        {
          SqlValue qdx = (null);
          qdx=j.GM();
          r = qdx.ToInt(0);
        }
      }
      else 
      {
        r = 0;
      }
      return (r);
    }

    /// <summary>
    /// Positions past the end give null: with two arguments, position 2 returns null.
    /// </summary>
    public static Expression GetArgumentAt(CsvDialect bxrForSchemaPath,int intArgPosition) {
      FunctionCall bxD = bxrForSchemaPath.q();
      Expression j;
      if (bxD.GP().GetCount()>intArgPosition) {
        j = bxD.GP().GetAt(intArgPosition);
      }
      else 
      {
        j = (null);
      }
      return (j);
    }

    public static string GetFunctionName(CsvDialect bxrForSchemaPath) {
      FunctionCall bxD = bxrForSchemaPath.q();
      string s = bxD.j();
      return (s);
    }

    /// <summary>
    /// The count is taken after the visitor has removed covered items but before the copies are
    /// appended. With three items, one of them covered, and two chained functions, the count is 2
    /// and the final list has 4 items. The rewrite works on a clone; the result keeps the
    /// descriptor's index, alias and properties.
    /// </summary>
    public static NamedItem RewriteCrossApply(NamedItem tableDescriptor,int[] arrOutColumnCount) {
      ParsedStatement statement = (ParsedStatement)tableDescriptor.GetTarget().Clone2();
      QueryRewriterBase visitor = new CrossApplyVisitor();
      visitor.VisitNode(statement);
      arrOutColumnCount[0]=statement.AsSelect().Ga().GetCount();
      statement=AppendColumnCopies(tableDescriptor.GetTarget(),statement);
      NamedItem result = new NamedItem(statement,tableDescriptor.GetIndex(),(string)null,tableDescriptor.GetAlias());
      result.SetProperties(tableDescriptor.GetProperties());
      return (result);
    }

    private static ParsedStatement AppendColumnCopies(ParsedStatement original,ParsedStatement rewritten) {
      SelectStatement select = rewritten.AsSelect();
      // The function chain is read from the original statement and followed through g() until it
      // reaches null.
      CsvDialect tableFunction = original.AsSelect().GX().GetOrdering();
      ItemList2<SqlNode> columns = select.Ga();
      int i=0;
      while (tableFunction!=null) {
        i++;
        Expression firstArgument = GetFirstArgument(tableFunction);
        if (firstArgument==null) {
          throw ErrorFormatter.I("SqlException","Table-valued function '{0}' requires a column reference as the first argument.");
        }
        // Numbering starts at 1 and follows the order of the chain.
        SqlNode column = CloneWithName(firstArgument,"__ca__" + i);
        columns.Add(column);
        tableFunction=tableFunction.g();
      }
      select.ac(columns);
      return (new ParsedStatement((ColumnSchemaRow)select));
    }

    /// <summary>
    /// Gives a copy of the expression the new name, choosing the node kind by the expression's
    /// type. Binary expressions become ExpressionWrapper, bare values become ConstantWrapper, and
    /// source expressions become ColumnItem. Any other type throws.
    /// </summary>
    private static SqlNode CloneWithName(Expression expression,string newName) {
      ColumnExpression columnRef = (expression as ColumnExpression);
      if (columnRef!=null) {
        return (new ColumnExpression(columnRef.Gk(),columnRef.q(),newName));
      }
      ConstantWrapper constant = (expression as ConstantWrapper);
      if (constant!=null) {
        return (new ConstantWrapper(newName,(ValueExpression)constant.Gi()));
      }
      NamedColumn namedColumn = (expression as NamedColumn);
      if (namedColumn!=null) {
        return (new NamedColumn(namedColumn.q(),newName,namedColumn.GP(),true,namedColumn.Gc(),namedColumn.U()));
      }
      FunctionCall functionCall = (expression as FunctionCall);
      if (functionCall!=null) {
        return (new FunctionCall(functionCall.q(),newName,functionCall.GP(),functionCall.Gc()));
      }
      ExpressionWrapper wrapper = (expression as ExpressionWrapper);
      if (wrapper!=null) {
        return (new ExpressionWrapper(newName,(BinaryExpression)wrapper.GetExpression()));
      }
      BinaryExpression binary = (expression as BinaryExpression);
      if (binary!=null) {
        return new ExpressionWrapper(newName,binary);
      }
      ValueExpression value = (expression as ValueExpression);
      if (value!=null) {
        return new ConstantWrapper(newName,value);
      }
      SourceExpression source = (expression as SourceExpression);
      if (source!=null) {
        return new ColumnItem(newName,source);
      }
      throw ErrorFactory5.d("simplifyCrossApplyQuery","Invalid expression type");
    }

    /// <summary>
    /// Remembers the last function taken off a table expression. Select items it covers are
    /// removed, and predicates whose operands rewrite to null are dropped; a null return means the
    /// node is dropped.
    /// </summary>
    private sealed class CrossApplyVisitor:QueryRewriterBase {
      private CsvDialect outerSource;

      protected override QualifiedName RewriteTableExpression(QualifiedName tableExpression) {
        if (tableExpression.HasOrdering()==true) {
          outerSource=tableExpression.GetOrdering();
          // The table expression is rebuilt with the same catalog, schema, name, alias, condition,
          // parent, source and options, with null passed to F and to the CsvDialect slot l.
          return (QualifiedName.BeginWithParts(tableExpression.GetCatalog(),tableExpression.GetSchema(),tableExpression.GetName()).U(tableExpression.GetAlias()).o(tableExpression.GetCondition()).E(tableExpression.GetParent()).H(tableExpression.GetSource()).r(tableExpression.GetOptions()).F(null).l((CsvDialect)null).U());
        }
        return (tableExpression);
      }

      /// <summary>
      /// For join nodes and single-operand comparisons, a null operand drops the predicate and a
      /// changed operand builds a new node. Two-operand comparisons are dropped when the first or
      /// second operand is null; only the third may be null. Unchanged nodes go to the base
      /// rewrite.
      /// </summary>
      protected override Predicate RewriteCondition(Predicate condition) {
        if (condition is BinaryPredicate) {
          return (RewriteBinary((BinaryPredicate)condition));
        }
        if (condition is IJoinNode) {
          IJoinNode joinNode = (IJoinNode)condition;
          Expression operand = RewriteValueExpression(joinNode.r());
          if (operand==null) {
            return (null);
          }
          if (operand!=joinNode.r()) {
            return (new IJoinNode(operand,joinNode.tu(),joinNode.tb(),joinNode.d()));
          }
        }
        else 
        {
          if (condition is ComparePredicate) {
            ComparePredicate compare = (ComparePredicate)condition;
            Expression first = RewriteValueExpression(compare.r());
            if (compare.C()==null) {
              if (first==null) {
                return (null);
              }
              if (first!=compare.r()) {
                return (new ComparePredicate(first,compare.d(),compare.A(),(Expression)null,compare.rt()));
              }
            }
            else 
            {
              Expression second = RewriteValueExpression(compare.C());
              Expression third = RewriteValueExpression(compare.rt());
              if (first==null||second==null) {
                return (null);
              }
              if (first!=compare.r()||second!=compare.C()||third!=compare.rt()) {
                return (new ComparePredicate(first,compare.d(),compare.A(),second,third));
              }
            }
          }
        }
        return (base.RewriteCondition(condition));
      }

      /// <summary>
      /// For any operator except And, a null side drops the whole predicate. For And, the surviving
      /// side is kept if it is a Predicate, so "x AND y" with y removed becomes x.
      /// </summary>
      private Predicate RewriteBinary(BinaryPredicate binary) {
        Expression left = RewriteValueExpression(binary.GetLeft());
        Expression right = RewriteValueExpression(binary.GetRight());
        if ((left==null||right==null)&&binary.GetOperator()!=CompareOperator.And) {
          return (null);
        }
        if (left==null) {
          if (right is Predicate) {
            return ((Predicate)right);
          }
          return (null);
        }
        if (right==null) {
          if (left is Predicate) {
            return ((Predicate)left);
          }
          return (null);
        }
        if (left!=binary.GetLeft()||right!=binary.GetRight()) {
          return (new BinaryPredicate(left,binary.GetOperator(),right));
        }
        return (binary);
      }

      protected override SqlNode RewriteSelectItem(SqlNode column) {
        if (IsCoveredColumn(column)==true) {
          return ((SqlNode)null);
        }
        return (column);
      }

      /// <summary>
      /// Only plain column references are checked, by asking the queried function whether it covers
      /// the column.
      /// </summary>
      private bool IsCoveredColumn(SqlNode column) {
        if (column is ColumnExpression) {
          CsvDialect source = GetQueriedSource();
          if (source!=null) {
            return (source.U(column,true));
          }
        }
        return (false);
      }

      /// <summary>
      /// The current node's own function takes priority; otherwise the one recorded by
      /// RewriteTableExpression is used.
      /// </summary>
      private CsvDialect GetQueriedSource() {
        CsvDialect current = (base.currentNode.GX().GetOrdering());
        CsvDialect source = current!=null?current:outerSource;
        return source;
      }
    }
  }
}
