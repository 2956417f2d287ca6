using System;
using System.Collections.Generic;

namespace eo160m {
  /// <summary>
  /// A query resolver that converts a unit query into a schema-qualified query.
  /// </summary>
  internal sealed class Cmr : SS {
    private ClW<string, Cod<Con>> tableColumns;

    /// <summary>
    /// Create a new schema-qualification query generator.
    /// </summary>
    /// <param name="columns">The dictionary mapping tables to their column objects.</param>
    public Cmr(ClW<string, Cod<Con>> columns) {
      tableColumns = columns;
    }

    /// <summary>
    /// Create a copy of the provided expression with each component prefixed with its schema.
    /// </summary>
    protected override Con iX(Con expression) {
      CJJ column;
      String tableName;
      String key;
      Con match;
      Con result;
      if (expression is CJJ) {
        column = (CJJ)expression;
        if (column.pV() != null) {
          tableName = column.pV().Y();
          // The table name is normalised with WI.pj before lookup, so keys in tableColumns must be
          // stored in the same form.
          key = WI.pj(tableName);
          if (tableColumns.ContainsKey(key)) {
            match = R(column, tableColumns.K(key));
            if (match != null && match.pV() != null) {
              // The mode decides the output. KQ keeps the column's own name and alias. Gv and uB
              // take the matched column's name. Every other mode keeps only the column's t() name,
              // with no table.
              if (B == SS.Ks.KQ) {
                expression = (column.EC() ? (new CJJ(match.pV(), column.D(), column.t())) : (new CJJ(match.pV(), column.D())));
              } else if (B == SS.Ks.Gv || B == SS.Ks.uB) {
                expression = new CJJ(match.pV(), match.D());
              } else {
                expression = new CJJ(column.t());
              }
            }
          }
        }
      }
      result = expression;
      return result;
    }

    /// <summary>
    /// Create a copy of the provided Top component with each component prefixed with its schema.
    /// </summary>
    protected override CJr iX(CJr top) {
      Con qualified;
      CJr result;
      // Only in uV mode is the Top expression qualified. In all other modes the Top component
      // passes through unchanged.
      if (B == SS.Ks.uV) {
        if (top.S() is Con) {
          qualified = iX((Con)top.S());
          top = new CJr(qualified, top.b(), top.U(), top.N());
        }
      }
      result = top;
      return result;
    }

    private Con R(Con column, Cod<Con> candidates) {
      Con found = null;
      Con candidate;
      Con result;
      CoQ<Con> iterator = candidates.b();
      try {
        while (iterator.MoveNext()) {
          candidate = iterator.get_Current();
          // A column matches a candidate by either its D() or its t() name. The first candidate in
          // list order wins, and no match returns null.
          if (WI.FC(column.D(), candidate.D()) || WI.FC(column.D(), candidate.t())) {
            found = candidate;
            break;
          }
        }
      } finally {
        if (iterator != null) {
          iterator.Dispose();
        }
      }
      result = found;
      return result;
    }
  }

  /// <summary>
  /// Base visitor that rebuilds the expressions and filters of a query.
  /// </summary>
  internal abstract partial class CmH {
    /// <summary>
    /// Query that we are visiting
    /// </summary>
    protected internal Cov r;

    /// <summary>
    /// The kind of clause currently being visited.
    /// </summary>
    protected internal ii n;
    private Cov visited;


    #region Constructor

    protected internal CmH() {
      n = ii.None;
    }

    #endregion //Constructors

    #region Query Visiting
    /// <summary>
    /// Start visiting the query.
    /// </summary>
    /// <param name="query">Query we are visiting.</param>
    /// <returns>True if the visit produced a different query.</returns>
    protected internal bool e(Cov query) {
      r = query;
      CmH visitor = this;
      visited = visitor.EC(r);
      // This is a reference comparison. A visitor that returns the same instance reports
      // "unchanged" even if it edited that instance in place. EC(CJo) always builds a new CJo, so
      // any function call makes this true.
      bool changed = !((object)visited == (object)r);
      return changed;
    }

    /// <summary>
    /// Gets the results of the visitation
    /// </summary>
    /// <returns></returns>
    protected internal Cov I() {
      Cov result = visited;
      return result;
    }
    #region Expression visits

    /// <summary>
    /// Depending on the type of expression visiting.  this method will call the 
    /// specific overloaded method.
    /// </summary>
    /// <param name="query">query to visit</param>
    /// <returns></returns>
    protected internal virtual Cov EC(Cov query) {
      Cov visitedQuery = query;
      if (query is Con) {
        // The clause kind is set only once, from the top-level node. Nested visits keep the outer
        // kind.
        if (n == ii.None) {
          n = ii.Select;
        }

        visitedQuery = EC((Con)query);
      } else if (query is Cor) {
        if (n == ii.None) {
          n = ii.Where;
        }

        visitedQuery = EC((Cor)query);
      }

      Cov result;
      result = visitedQuery;
      return result;
    }

    /// <summary>
    /// Denote that you are visiting an Expression.
    /// </summary>
    /// <param name="query">Expression to visit</param>
    /// <returns>Modified expresssion.  If null, it should not be used.</returns>
    protected internal virtual Con EC(Con query) {
      Con visitedQuery = query;
      if (query is CJJ) {
        visitedQuery = EC((CJJ)query);
      } else if (query is CJo) {
        visitedQuery = EC((CJo)query);
      } else if (query is CJG) {
        visitedQuery = EC((CJG)query);
      } else if (query is CoZ) {
        visitedQuery = EC((CoZ)query);
      } else if (query is CmE) {
        visitedQuery = EC((CmE)query);
      }

      Con result;
      result = visitedQuery;
      return result;
    }

    /// <summary>
    /// Method to visit a column.
    /// </summary>
    /// <param name="query">Column query to visit.</param>
    /// <returns>Modified expresssion.  If null, it should not be used.</returns>
    protected internal virtual Con EC(CJJ query) {
      Con result = query;
      return result;
    }

    /// <summary>
    /// Method to visit a function call.
    /// </summary>
    /// <param name="query">Function Call query to visit.</param>
    /// <returns>Modified expresssion.  If null, it should not be used.</returns>
    protected internal virtual Con EC(CJo query) {
      Cod<Cov> arguments = new Cod<Cov>();
      // The clause kind is saved and restored around the arguments. Column visits can then tell
      // they are inside a function, and the caller's kind returns afterwards.
      ii previousState = n;
      n = ii.Function;
      Cov argument;
      Cov visitedArgument;
      Con function;
      Con result;
      CoQ<Cov> iterator = query.j().b();
      try {
        while (iterator.MoveNext()) {
          argument = iterator.get_Current();
          visitedArgument = EC(argument);
          arguments.Add(visitedArgument);
        }
      } finally {
        if (iterator != null) {
          iterator.Dispose();
        }
      }
      n = previousState;
      function = new CJo(query.D(), query.t(), arguments);
      result = function;
      return result;
    }

    /// <summary>
    /// Method to visit a Binary expression.
    /// </summary>
    /// <param name="query">Binary Call query to visit.</param>
    /// <returns>Modified expresssion.  If null, it should not be used.</returns>
    protected internal virtual Con EC(CJG query) {
      CJT binary = (CJT)query.EL();
      CJT rebuilt = binary;
      Cov left = binary.Eo();
      Cov right = binary.Ep();
      Cov visitedLeft = EC(left);
      Cov visitedRight = EC(right);
      Con result;
      // The binary node is rebuilt only when a side came back as a different instance. Otherwise
      // the original query object is returned, so the change detection in e() stays accurate.
      if ((object)visitedLeft != (object)left || (object)visitedRight != (object)right) {
        rebuilt = new CJT(binary.Ek(), visitedLeft, visitedRight);
      }

      if ((object)rebuilt != (object)binary) {
        result = new CJG(query.t(), rebuilt);
      } else {
        result = query;
      }

      return result;
    }

    /// <summary>
    /// Method to visit a local field expression.
    /// </summary>
    /// <param name="query">Local field call query to visit.</param>
    /// <returns>Modified expresssion.  If null, it should not be used.</returns>
    protected internal virtual Con EC(CmE query) {
      Con result = query;
      return result;
    }

    /// <summary>
    /// Method to visit a schema expression.
    /// </summary>
    /// <param name="query">Schema call query to visit.</param>
    /// <returns>Modified expresssion.  If null, it should not be used.</returns>
    protected internal virtual Con EC(CoZ query) {
      Con result = query;
      return result;
    }

    #endregion //Expression visits

    #region Filter visits

    protected internal virtual Cor EC(Cor query) {
      Cor result = query;
      return result;
    }
    #endregion //Filter visits
    #endregion //Query Visiting
  }

  /// <summary>
  /// A query resolver that converts a schema-qualified query into a unit query.
  /// </summary>
  internal sealed class CmW : CmH {
    internal CmI g = null;

    /// <summary>
    /// Creates a new Unit resolver.
    /// </summary>
    /// <param name="table">A table for the resolver to use.</param>
    protected internal CmW(CmI table) {
      g = table;
    }

    /// <summary>
    /// Method to visit a column.
    /// </summary>
    /// <param name="query">Column query to visit.</param>
    /// <returns>Modified expresssion
    ///   If null, it should not be used.</returns>
    protected internal override Con EC(CJJ query) {
      // The matching source column is found by CmZ.t among the selected columns of g's S(). A null
      // result leaves a plain column untouched.
      Con resolved = query;
      Con source = CmZ.t((Con)query, g.S().pf());
      Con result;
      if (query is CmB) {
        // CmB columns are resolved everywhere except inside function arguments, where they stay as
        // written.
        if (n != ii.Function) {
          resolved = R(source, query);
        }
      } else if (source != null) {
        resolved = R(source, query);
        // Inside a function argument the alias is dropped, because an alias is not valid there.
        if (n == ii.Function) {
          if (resolved.EC()) {
            if (resolved is CJJ) {
              resolved = new CJJ(resolved.pV(), resolved.D());
            }
          }
        }
      }

      result = resolved;
      return result;
    }

    #region Filter visits

    protected internal override Cor EC(Cor query) {
      Cor resolved = query;
      CoH logical;
      Cov left;
      Cov right;
      CoS comparison;
      CoF negation;
      Cor result;
      if (query is CoH) {
        logical = (CoH)query;
        left = EC(logical.l());
        right = EC(logical.R());
        resolved = new CoH(left, logical.m(), right);
      } else if (query is CoS) {
        comparison = (CoS)query;
        left = EC(comparison.F());
        right = EC(comparison.x());
        resolved = new CoS(left, comparison.b(), comparison.S(), right, comparison.R());
      } else if (query is CoF) {
        negation = (CoF)query;
        resolved = new CoF(EC(negation.c()));
      }

      result = resolved;
      return result;
    }
    #endregion

    /// <summary>
    /// Rebuilds a source expression of the statement against the table
    ///   of the column that refers to it.
    /// </summary>
    /// <param name="source">The expression we are resolving.</param>
    /// <param name="column">The column that refers to the expression.</param>
    /// <returns>The resolved expression.</returns>
    private static Con R(Con source, Con column) {
      Con result = source;
      CmI table;
      CmI sourceTable;
      CmI columnTable;
      bool keepAlias;
      string name;
      string alias;
      CJo function;
      Cod<Cov> arguments;
      CmS resolver;
      Cov argument;
      Cov resolvedArgument;
      CJG binary;
      Con output;
      if (source is CJJ) {
        if (column != null) {
          if (column is CmB) {
            if (!(source is CmB)) {
              if (column.pV() != null) {
                table = column.pV();
                if (source.pV() != null) {
                  sourceTable = source.pV();
                  columnTable = column.pV();
                  // When the source column's table (by c()) differs from the referring column's
                  // table, the source's own table is kept.
                  if (!WI.FF(sourceTable.c(), columnTable.c())) {
                    table = source.pV();
                  }
                }

                if (source.EC()) {
                  result = new CJJ(table, source.D(), source.t());
                } else {
                  result = new CJJ(table, source.D());
                }
              } else {
                result = source;
              }
            }
          } else {
            table = column.pV();
            if (column.EC()) {
              result = new CJJ(table, source.D(), column.t());
            } else {
              keepAlias = true;
              name = source.D();
              alias = column.D();
              // Equals here is ordinal and case-sensitive. The alias is omitted only for an exact
              // match, so "Name AS name" keeps its alias.
              if (name.Equals(alias)) {
                keepAlias = false;
              }

              if (keepAlias) {
                result = new CJJ(table, name, alias);
              } else {
                result = new CJJ(table, name);
              }
            }
          }
        } else {
          // With no referring column, the source is returned through pG() rather than used
          // directly.
          result = (Con)source.pG();
        }
      } else if (source is CJo) {
        function = (CJo)source;
        if (column != null) {
          arguments = new Cod<Cov>();
          // Function arguments are requalified against the referring column's table, one CmS pass
          // per argument.
          resolver = new CmS(column.pV());
          CoQ<Cov> iterator = function.j().b();
          try {
            while (iterator.MoveNext()) {
              argument = iterator.get_Current();
              resolver.e(argument);
              resolvedArgument = resolver.I();
              arguments.Add(resolvedArgument);
            }
          } finally {
            if (iterator != null) {
              iterator.Dispose();
            }
          }
          result = new CJo(source.D(), column.t(), arguments);
        } else {
          result = (Con)source.pG();
        }
      } else if (source is CoZ) {
        if (column != null) {
          result = new CoZ(column.t(), (Cmp)source.EL());
        } else {
          result = (Con)source.pG();
        }
      } else if (source is CJG) {
        if (column != null) {
          resolver = new CmS(column.pV());
          resolver.e(source);
          binary = (CJG)resolver.I();
          result = new CJG(column.t(), (CJT)binary.EL());
        } else {
          result = (Con)source.pG();
        }
      } else if (source is CmE) {
        if (column != null) {
          result = new CmE(column.t(), (CmU)source.EL());
        } else {
          result = (Con)source.pG();
        }
      }

      output = result;
      return output;
    }
  }

  /// <summary>
  /// Resolves a specified schema query into an unqualified one.
  /// </summary>
  internal sealed class CmS : CmH {
    private CmI table;

    /// <summary>
    /// Creates a new Simple Query resolver with a specified table.
    /// </summary>
    /// <param name="table">The table used to qualify columns.</param>
    protected internal CmS(CmI table) {
      this.table = table;
    }

    /// <summary>
    /// Method to visit a column.
    /// </summary>
    /// <param name="query">Column query to visit.</param>
    /// <returns>Modified expresssion.  If null, it should not be used.</returns>
    protected internal override Con EC(CJJ query) {
      Con resolved = query;
      CmI columnTable = query.pV();
      CmI qualifier;
      Con result;
      // Only columns whose table reports W() are rewritten. Only the qualifier's Y() name carries
      // over into the new CmI, and a null resolver table yields an unqualified column.
      if (columnTable != null && columnTable.W()) {
        qualifier = null;
        if (table != null) {
          qualifier = new CmI(table.Y());
        }

        if (query.EC()) {
          resolved = new CJJ(qualifier, query.D(), query.t());
        } else {
          resolved = new CJJ(qualifier, query.D());
        }
      }

      result = resolved;
      return result;
    }
  }

  /// <summary>
  /// Qualifies Queries
  /// </summary>
  internal sealed class CmX : SS {
    private CmI table;

    /// <summary>
    /// Creates a query resolver for the specified table.  This resolves
    ///   a simple query into a qualified one.
    /// </summary>
    /// <param name="table">The table to qualify columns with.</param>
    public CmX(CmI table) {
      this.table = table;
    }

    /// <summary>
    /// Creates a copy of the provided expression tree with all data references qualified.
    /// </summary>
    protected override Con iX(Con expression) {
      Con column;
      CJo function;
      Cod<Cov> arguments;
      Cov argument;
      Con result;
      if (expression is CJJ) {
        column = expression;
        // Gv and uB qualify the column with this resolver's table. uV and a1 resolve it against
        // the selected columns through Cml.b. In any other mode the column is left as is.
        if (B == SS.Ks.Gv || B == SS.Ks.uB) {
          expression = new CJJ(table, column.D());
        } else if (B == SS.Ks.uV) {
          expression = Cml.b(column, g.pf());
        } else if (B == SS.Ks.a1) {
          expression = Cml.b(column, g.pf());
        }
      } else if (expression is CJo) {
        // Function arguments are qualified only in Gv mode. The rebuilt call keeps the function
        // name but not its t() value.
        if (B == SS.Ks.Gv) {
          function = (CJo)expression;
          arguments = new Cod<Cov>();
          CoQ<Cov> iterator = function.j().b();
          try {
            while (iterator.MoveNext()) {
              argument = iterator.get_Current();
              arguments.Add(this.iX(argument));
            }
          } finally {
            if (iterator != null) {
              iterator.Dispose();
            }
          }

          expression = new CJo(function.D(), arguments);
        }
      }

      result = expression;
      return result;
    }

    /// <summary>
    /// Create a copy of the provided Top component.
    /// </summary>
    /// <param name="top">Component to copy.</param>
    /// <returns>A qualified copy of the component.</returns>
    protected override CJr iX(CJr top) {
      Con qualified;
      CJr result;
      // As in Cmr, the Top expression is requalified only in uV mode.
      if (B == SS.Ks.uV) {
        if (top.S() is Con) {
          qualified = iX((Con)top.S());
          top = new CJr(qualified, top.b(), top.U(), top.N());
        }
      }

      result = top;
      return result;
    }
  }

  /// <summary>
  /// A QueryCheckerException is an exception that involves checking a query.
  /// </summary>
  internal sealed class CmF : HK {
    private static string I(System.Collections.Generic.IList<System.Exception> errors) {
      ECv builder = new ECv();
      System.Exception error;
      string message;
      System.Collections.Generic.IEnumerator<System.Exception> iterator = errors.GetEnumerator();
      try {
        while (iterator.MoveNext()) {
          error = iterator.Current;
          // A WI.bdn separator goes only between messages. An empty error list gives an empty
          // message.
          if (builder.j() > 0) {
            builder.da(WI.bdn);
          }

          builder.da(WI.Ax(error));
        }
      } finally {
        if (iterator != null) {
          iterator.Dispose();
        }
      }

      message = builder.ToString();
      return message;
    }

    /// <summary>
    /// Creates a new QueryCheckerException from a list of errors.
    /// </summary>
    /// <param name="component">Shows which component threw the exception.</param>
    /// <param name="errors">The errors whose messages make up the exception message.</param>
    public CmF(string component, System.Collections.Generic.IList<System.Exception> errors) : base(component, I(errors)) {
    }
  }

  internal sealed class CmZ {
    /// <summary>
    /// Finds the column in the list that corresponds to the specified expression.
    /// </summary>
    /// <param name="expression">The expression we are resolving.</param>
    /// <param name="columns">A list of columns.</param>
    /// <returns>The matching column, or null.</returns>
    protected internal static Con t(Con expression, Cod<Con> columns) {
      Con found = null;
      Con column;
      Con result;
      CoQ<Con> iterator = columns.b();
      try {
        while (iterator.MoveNext()) {
          column = iterator.get_Current();
          // A CmB expression takes the first column in the list. An empty list returns null.
          if (expression is CmB) {
            found = column;
            break;
          }

          // Other expressions match a column by comparing the expression's D() with the column's
          // t().
          if (WI.FC(expression.D(), column.t())) {
            found = column;
            break;
          }
        }
      } finally {
        if (iterator != null) {
          iterator.Dispose();
        }
      }

      result = found;
      return result;
    }

    /// <summary>
    /// Finds the list of columns and calculated columns in the column array
    /// </summary>
    protected internal static void b(Cod<CmI> tables, CmI table) {
      // Flattens a source into the list. Plain tables are added as they are, and otherwise a new
      // CmI is built from x() (plus Y() when W() holds). Joined right-hand sides are then added
      // recursively.
      if (!table.U()) {
        tables.Add(table);
      } else if (table.v()) {
        if (table.W()) {
          tables.Add(table);
        }

        b(tables, table.g());
      } else if (table.W()) {
        tables.Add(new CmI(table.x(), table.Y()));
      } else {
        tables.Add(new CmI(table.x()));
      }

      if (table.q()) {
        b(tables, table.b().R());
      }
    }

    /// <summary>
    /// Finds the list of output tables in the statements
    /// </summary>
    protected internal static Cod<CmI> K(CJS statement) {
      Cod<CmI> tables = new Cod<CmI>();
      Cod<CmI> sources;
      CmI source;
      Cod<CmI> result;
      if (v(statement)) {
        sources = ((CJZ)statement).b();
        CoQ<CmI> iterator = sources.b();
        try {
          while (iterator.MoveNext()) {
            source = iterator.get_Current();
            b(tables, source);
          }
        } finally {
          if (iterator != null) {
            iterator.Dispose();
          }
        }
      } else {
        b(tables, statement.ps());
      }

      result = tables;
      return result;
    }

    /// <summary>
    /// Determines if the select statement includes a join statement
    /// </summary>
    protected internal static bool v(CJS statement) {
      bool hasJoin = false;
      CJZ select;
      bool result;
      if (statement is CJZ) {
        select = (CJZ)statement;
        // Counts as a join only when a CJZ select has more than one source.
        if ((select.b().e() > 1)) {
          hasJoin = true;
        }
      }

      result = hasJoin;
      return result;
    }

    /// <summary>
    /// Determines if the select statement includes a aggregate 
    /// </summary>
    protected internal static bool c(CJS statement) {
      bool hasAggregate = false;
      Cod<Con> columns = statement.pf();
      Con column;
      CJo function;
      string name;
      bool isSumOrCount;
      Cod<Cov> arguments;
      bool result;
      // Only a single-column select qualifies. A list of two columns, such as "MAX(a), b", returns
      // false.
      if (1 == columns.e()) {
        column = columns.j(0);
        if (column is CJo) {
          function = (CJo)column;
          name = function.D();
          // SUM and COUNT are excluded on purpose, so of the names P accepts only AVG, MIN and MAX
          // count. They also need exactly one argument of type Cmp.
          isSumOrCount = WI.FF("SUM", WI.pj(name)) || WI.FF("COUNT", WI.pj(name));
          if (P(name) && !isSumOrCount) {
            arguments = function.j();
            if (1 == arguments.e() && arguments.j(0) is Cmp) {
              hasAggregate = true;
            }
          }
        } else if (column is CoZ) {
          // A lone CoZ column counts when there is no table, or when the statement's Y() is the
          // NO_TABLE_QUERY_TABLE name.
          if (statement.ps() == null || WI.FF("NO_TABLE_QUERY_TABLE", ((CoC)statement).Y())) {
            hasAggregate = true;
          }
        }
      }

      result = hasAggregate;
      return result;
    }

    /// <summary>
    /// Determines if the name passed is a standard SQL aggregate function
    /// </summary>
    protected internal static bool P(string name) {
      bool isAggregate = false;
      // The match is done through ECB.U against this fixed list. A null name is never an
      // aggregate.
      string[] aggregates = { "AVG", "SUM", "MIN", "MAX", "COUNT" };
      bool result;
      if (name != null) {
        foreach (string aggregate in aggregates) {
          if (ECB.U(aggregate, name)) {
            isAggregate = true;
            break;
          }
        }
      }

      result = isAggregate;
      return result;
    }

    /// <summary>
    /// Checks to see if the fieldlist element (CmI) is syntactically able to be a group by element
    /// if the element is a calculated column its sub selections cannot have group-by expressions
    /// </summary>
    protected internal static bool x(CmI table) {
      bool canGroup = false;
      CJd join;
      bool result;
      // True when the table satisfies v(). Otherwise only a joined table is considered, and the
      // answer comes from its right-hand side.
      if (table.v()) {
        canGroup = true;
      } else if (table.q()) {
        join = table.b();
        canGroup = x(join.R());
      }

      result = canGroup;
      return result;
    }

    /// <summary>
    /// Checks to see if the fieldlist element (CmI) is syntactically able to be an aggregate
    /// if the element is a calculated column its sub selections cannot have aggregate expressions
    /// </summary>
    protected internal static bool I(CmI table) {
      bool canAggregate = false;
      CJd join;
      CmI left;
      CmI right;
      bool joinedOnColumns;
      bool otherJoinType;
      bool result;
      if (table.v()) {
        // For a v() table, the inner table returned by g() must itself allow aggregation before
        // the join is checked.
        canAggregate = I(table.g());
      } else {
        canAggregate = true;
      }

      if (canAggregate) {
        if (table.q()) {
          join = table.b();
          left = table;
          if (table.v()) {
            left = g(table.g());
          }

          right = Z(join.R());
          joinedOnColumns = D(join.g(), left, right);
          // The join must be of a type other than CIH.v9. Its condition must compare a column of
          // the left table with one of the right, in either order. The right side is then checked
          // recursively.
          otherJoinType = (join.x() != CIH.v9);
          canAggregate = otherJoinType && joinedOnColumns;

          if (canAggregate) {
            canAggregate = I(right);
          }
        } else {
          canAggregate = true;
        }
      }

      result = canAggregate;
      return result;
    }

    protected internal static bool D(Cor filter, CmI left, CmI right) {
      bool matches = false;
      CJJ first;
      CJJ second;
      bool direct;
      bool reversed;
      bool result;
      if (filter is CoS) {
        if (N(filter)) {
          first = (CJJ)((CoS)filter).F();
          second = (CJJ)((CoS)filter).x();
          // Compares c() names with FF. The column order of the comparison does not matter.
          direct = WI.FF(left.c(), first.K()) && WI.FF(right.c(), second.K());
          reversed = WI.FF(left.c(), second.K()) && WI.FF(right.c(), first.K());
          if (direct || reversed) {
            matches = true;
          }
        }
      }

      result = matches;
      return result;
    }

    protected internal static bool b(CJd join) {
      bool onlyColumns = true;
      bool result;
      if (join != null) {
        onlyColumns = N(join.g());
        if (onlyColumns) {
          onlyColumns = b(join.R().b());
        }
      }

      result = onlyColumns;
      return result;
    }

    protected internal static bool N(Cor filter) {
      bool onlyColumns = true;
      CoS comparison;
      Cov left;
      Cov right;
      CoH logical;
      bool result;
      if (filter is CoS) {
        comparison = (CoS)filter;
        left = comparison.F();
        right = comparison.x();
        if (!(left is CJJ && right is CJJ)) {
          onlyColumns = false;
        }
      } else if (filter is CoH) {
        logical = (CoH)filter;
        // A logical node whose operator is CJK.blu counts as columns-only without inspecting its
        // sides.
        if ((CJK.blu == logical.m())) {
          onlyColumns = true;
        } else {
          onlyColumns = N((Cor)logical.l());
          if (onlyColumns) {
            onlyColumns = N((Cor)logical.R());
          }
        }
      }

      result = onlyColumns;
      return result;
    }

    protected internal static bool j(Cor filter, CmI left, CmI right) {
      bool matches = false;
      CoH logical;
      Cov first;
      Cov second;
      CoS comparison;
      bool result;
      if (filter is CoH) {
        logical = (CoH)filter;
        // Only a CJK.ble logical node is searched, and just its two immediate comparisons. The
        // first one linking the two tables by Y() name wins.
        if ((logical.m() == CJK.ble)) {
          first = logical.l();
          second = logical.R();
          if (first is CoS && N((CoS)first)) {
            comparison = (CoS)first;
            matches = t(comparison, left.Y(), right.Y());
          }

          if (!matches && second is CoS && N((CoS)second)) {
            comparison = (CoS)second;
            matches = t(comparison, left.Y(), right.Y());
          }
        }
      } else if (filter is CoS) {
        matches = t((CoS)filter, left.Y(), right.Y());
      }

      result = matches;
      return result;
    }

    protected internal static bool t(CoS comparison, string left, string right) {
      bool matches = false;
      Con first = (Con)comparison.F();
      Con second = (Con)comparison.x();
      bool result;
      // Matches by table name with FC in either direction. For example, left "A" and right "B"
      // match both "A.x = B.y" and "B.y = A.x".
      if ((WI.FC(left, first.K()) && WI.FC(right, second.K()))) {
        matches = true;
      } else if ((WI.FC(left, second.K()) && WI.FC(right, first.K()))) {
        matches = true;
      }

      result = matches;
      return result;
    }

    /// <summary>
    /// Follows join right-hand sides to the last table in the chain.
    /// </summary>
    private static CmI g(CmI table) {
      CmI innermost = table;
      CJd join;
      CmI joined;
      CmI result;
      if (table.q()) {
        join = table.b();
        joined = join.R();
        innermost = g(joined);
      }

      result = innermost;
      return result;
    }

    /// <summary>
    /// Follows g() through nested v() tables to the innermost one.
    /// </summary>
    private static CmI Z(CmI table) {
      CmI innermost = table;
      CmI inner;
      CmI result;
      if (table.v()) {
        inner = table.g();
        innermost = Z(inner);
      }

      result = innermost;
      return result;
    }
  }

  /// <summary>
  /// The SchemaVisitor visits the query tree, collects the tables of the statement,
  /// and reports a violation if a column refers to a table alias that is not found.
  /// </summary>
  internal sealed class CAy : WZ {
    /// <summary>
    /// Tables collect here across every statement this visitor sees. Columns are checked against
    /// everything added so far, so statements must be visited before their expressions.
    /// </summary>
    private Cod<CmI> tables = new Cod<CmI>();

    #region Constructor + Property getter/setters
    /// <summary>
    /// Creates a new SchemaVisitor
    /// </summary>
    protected internal CAy() {
    }
    #endregion //Constructor + Property getter/setters

    #region Query visits

    /// <summary>
    /// Visits a CSourceCalculated (calculated column)
    /// </summary>
    /// <param name="query">CSourceCalculated (calculated column) to visit.</param>
    public void @is(CmI query) {
      CmI current = query;
      // Walks the chain of joins from left to right, visiting each join's filter before moving to
      // the right-hand table.
      while (current != null && current.q()) {
        CJd join = current.b();
        @is(join.g());
        current = join.R();
      }
    }

    /// <summary>
    /// Method to visit a statement object.
    /// </summary>
    /// <param name="query">Statement object to visit.</param>
    public void @is(CoC query) {
      Cod<CmI> sources;
      CmI source;
      System.Exception error;
      if (query is CJZ) {
        sources = ((CJZ)query).b();
        CoQ<CmI> iterator = sources.b();
        try {
          while (iterator.MoveNext()) {
            source = iterator.get_Current();
            try {
              eo160m.CmZ.b(tables, source);
            } catch (System.Exception ex) {
              error = ex;
              // Any failure while collecting tables is rethrown as HK under the "SqlQueryChecker"
              // component, keeping only the message from WI.Ax.
              throw new eo160m.HK("SqlQueryChecker", eo160m.WI.Ax(error));
            }
          }
        } finally {
          if (iterator != null) {
            iterator.Dispose();
          }
        }
      } else if (query is CmC) {
        try {
          ((CmC)query).t().pX(this);
          ((CmC)query).K().pX(this);
        } catch (System.Exception ex) {
          error = ex;
          throw new eo160m.HK("SqlQueryChecker", eo160m.WI.Ax(error));
        }
      }
    }

    /// <summary>
    /// Visits an expression object.
    /// </summary>
    /// <param name="query">Expression object to visit.</param>
    public void @is(Con query) {
      l(query, tables);
    }

    /// <summary>
    /// Method to visit a WHERE Filter object.
    /// </summary>
    /// <param name="query">WHERE Filter object to visit.</param>
    public void @is(Cor query) {
      CoS comparison;
      CoH logical;
      CoF negation;
      if (query is CoS) {
        comparison = (CoS)query;
        if (comparison.F() is Con) {
          @is((Con)comparison.F());
        }

        if (comparison.x() is Con) {
          @is((Con)comparison.x());
        }
      } else if (query is CoH) {
        logical = (CoH)query;
        if (logical.l() is Cor) {
          @is((Cor)logical.l());
        }

        if (logical.R() is Cor) {
          @is((Cor)logical.R());
        }
      } else if (query is CoF) {
        negation = (CoF)query;
        @is((Cor)negation.c());
      }
    }

    /// <summary>
    /// Check to see if the column has its table name populated
    /// </summary>
    /// <param name="column">Column we are analyzing.</param>
    /// <param name="collector">Collected tables to look the column's table up in.</param>
    /// <exception cref="QueryCheckerException">Thrown if the table name of the column is not found
    ///   and there is more than one table in the list of tables.</exception>
    private static void l(Con column, Cod<CmI> collector) {
      bool found = false;
      string tableName = null;
      CmI table;
      if (column.pV() != null) {
        tableName = column.pV().Y();
        CoQ<CmI> iterator = collector.b();
        try {
          while (iterator.MoveNext()) {
            table = iterator.get_Current();
            // The qualifier may match either the table's Y() name or its x() name. The first hit
            // stops the search.
            if (WI.FC(tableName, table.Y())) {
              found = true;
              break;
            }

            if (WI.FC(tableName, table.x())) {
              found = true;
              break;
            }
          }
        } finally {
          if (iterator != null) {
            iterator.Dispose();
          }
        }
      } else {
        // A column with no table qualifier always passes. Only qualified columns are looked up.
        found = true;
      }

      // With zero or one collected table an unknown alias is let through, so the check only bites
      // on joins. For example, "x.Name" against a single table named "Account" passes.
      if (collector.e() <= 1) {
        found = true;
      }

      if (!found) {
        throw eo160m.CmT.N("SqlQueryChecker", "No table found with the alias '{0}'.", tableName);
      }
    }
    #endregion //Query Visits
  }


  internal class CAC {
    public static CAC w = new CAC("", CAU.w4);
    public static CAC u = new CAC("NULL", CAU.nZ);
    public static CAC i = new CAC("?", CAU.i3);
    public static CAC v = new CAC("{", CAU.va);
    public static CAC D = new CAC("}", CAU.oq);
    public static CAC X = new CAC("(", CAU.gu);
    public static CAC C = new CAC(")", CAU.q9);
    public static CAC G = new CAC(".", CAU.ml);
    public CAU k;
    public string K;
    public bool blh = false;
    public CAC(string text, CAU type) : this(text, false, type) {
    }

    public CAC(string text, bool quoted, CAU type) {
      k = type;
      this.K = text;
      this.blh = quoted;
    }

    public bool b() {
      // A token is empty when it equals w, the "" token of type CAU.w4.
      bool isEmpty = Equals(w);
      return isEmpty;
    }

    public override string ToString() {
      string result;
      result = this.K;
      return result;
    }

    public bool j(string text) {
      bool matches;
      // Text matching applies only to unquoted tokens of type CAU.w4. Quoted tokens and tokens of
      // any other type never match.
      if (k != CAU.w4) {
        matches = false;
      } else if (this.blh) {
        matches = false;
      } else {
        matches = ECB.U(this.K, text);
      }

      return matches;
    }

    public override int GetHashCode() {
      // The text is lower-cased so texts that differ only in case hash alike. For example, with
      // type hash h, the result is 97*(97*7+h) plus the lower-cased text's hash.
      int hash = 7;
      hash = 97 * hash + k.GetHashCode();
      hash = 97 * hash + this.K.ToLower().GetHashCode();
      int result;
      result = hash;
      return result;
    }

    public override bool Equals(object other) {
      CAC token;
      string text;
      bool result;
      if (other is CAC) {
        token = (CAC)other;
        result = eo160m.ECB.U(this.K, token.K) && token.k == k;
      } else if (other is string) {
        text = (string)other;
        result = eo160m.ECB.U(this.K, text);
      } else {
        result = false;
      }

      return result;
    }
  }
}
