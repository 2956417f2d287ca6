/*
 * Fills in a missing catalog and schema on table names through the lookup provider. For a plain
 * select, the first table and each joined table are qualified and the chain is rebuilt. For
 * ColumnNode, UpdateStatement2 and ParameterNode queries, the source table is qualified and the
 * attached subquery is visited. Nothing is qualified when lookup is null or when the select's
 * first table has options.
 */
using System;

namespace DataProvider
{
  internal class SelectRewriter : RewriteStage
  {

    public SelectRewriter(RewriteStage previous, RecordList2<Exception> errors) : base(previous, errors)
    {
    }

    public override void Visit(ColumnSchemaRow query, ILookupProvider lookup)
    {
      checked
      {
        if (query is SelectStatement)
        {
          if (query is CompoundSource)
          {
            Visit(((CompoundSource)query).GetLeft(), lookup);
            Visit(((CompoundSource)query).GetRight(), lookup);
          }
          else
          {
            DerivedTable select = (DerivedTable)query;
            SubtreeWalker walker = new SubtreeWalker(this, Errors, lookup);
            query.Accept(walker);
            if (lookup != null)
            {
              QualifiedName source = select.GetSourceTable();
              if (source != null)
              {
                if (!source.HasOptions())
                {
                  source = QualifyTable(source, lookup);
                  Projection join = source.GetCondition();
                  while (join != null)
                  {
                    QualifiedName table = QualifyTable(join.GetTable(), lookup);
                    // QualifyTable hands back the same reference when nothing changed, so only
                    // changed links are swapped into the chain.
                    if (table != join.GetTable()) source = ExpressionTreeUtil.ReplaceChainLink(source, join, new Projection(join.GetKind(), table, join.GetCondition(), join.GetModifier(), join.GetHints()));
                    join = table.GetCondition();
                  }
                  select.SetSourceTable(source);
                }
              }
            }
          }
        }
        else if (query is ColumnNode || query is UpdateStatement2 || query is ParameterNode)
        {
          if (lookup != null) query.SetSourceTable(QualifyTable(query.GetSourceTable(), lookup));
          SelectStatement subquery;
          if (query is ColumnNode)
            subquery = ((ColumnNode)query).GetSource();
          else if (query is UpdateStatement2)
            subquery = ((UpdateStatement2)query).GetSource();
          else
            subquery = ((ParameterNode)query).GetSource();
          if (subquery != null) Visit(subquery, lookup);
        }
      }
    }

    private QualifiedName QualifyTable(QualifiedName table, ILookupProvider lookup)
    {
      QualifiedName result;
      if (table.HasParent())
      {
        // A parent table is qualified by making it the source of a throwaway select with an empty
        // column list and visiting that select, so the parent's own join chain goes through the
        // same code.
        DerivedTable nested = new DerivedTable(null);
        nested.SetSourceTable(table.GetParent());
        nested.SetColumns(new ItemList2<SqlNode>());
        Visit(nested, lookup);
        // The rebuilt name keeps name, alias, condition and the qualified parent; catalog and
        // schema stay null.
        if (table.GetParent() != nested.GetSourceTable()) table = QualifiedName.BeginWithParts(null, null, table.GetName()).WithAlias(table.GetAlias()).WithCondition(table.GetCondition()).WithParent(nested.GetSourceTable()).WithSource(null).WithOptions(null).Build();
        result = table;
      }
      else if (!table.HasSource() && (table.GetCatalog() == null || table.GetSchema() == null))
      {
        string catalog = table.GetCatalog();
        string schema = table.GetSchema();
        if (catalog == null) catalog = lookup.GetPrimaryKey();
        if (schema == null) schema = lookup.GetAlternateKey();
        // Only catalog, schema, name, alias and join condition carry over to the new name.
        table = QualifiedName.BeginWithParts(catalog, schema, table.GetName()).WithAlias(table.GetAlias()).WithCondition(table.GetCondition()).Build();
        result = table;
      }
      else
      {
        result = table;
      }
      return result;
    }
  }
}
