/*
 * Gives a generated alias to each table in a SELECT's FROM chain that wraps a subquery source or a
 * parent reference but has no alias yet. Compound queries are split and each side is handled
 * separately. For a plain select, a SubtreeWalker carrying this stage runs over the query first.
 * Then the first table and each joined table pass through ApplyAnonymousAlias, and any changed
 * links are swapped into the chain. One counter per instance supplies the numbers, so numbering
 * continues across all queries this stage visits.
 */
using System;

namespace DataProvider
{
  internal sealed class AnonymousAliasRewriter : RewriteStage
  {
    private static readonly string AnonymousAliasPrefix = "ANONYMOUSALIAS__";
    /// <summary>
    /// Incremented before use, so the first alias ends in 1; it is never reset.
    /// </summary>
    private int anonymousAliasCount;

    public AnonymousAliasRewriter(RewriteStage previous, RecordList2<Exception> errors) : base(previous, errors)
    {
    }

    public override void Visit(ColumnSchemaRow query, ILookupProvider lookup)
    {
      checked
      {
        if (!(query is SelectStatement)) return;
        if (query is CompoundSource)
        {
          Visit(((CompoundSource)query).GetLeft(), lookup);
          Visit(((CompoundSource)query).GetRight(), lookup);
        }
        else
        {
          SubtreeWalker walker = new SubtreeWalker(this, Errors, lookup);
          query.Accept(walker);
          DerivedTable select = (DerivedTable)query;
          if (select.GetSourceTable() == null) return;
          QualifiedName source = ApplyAnonymousAlias(select.GetSourceTable());
          Projection join = source.GetCondition();
          while (join != null)
          {
            QualifiedName table = join.GetTable();
            QualifiedName aliased = ApplyAnonymousAlias(table);
            // ApplyAnonymousAlias returns the same reference when it changes nothing, so the
            // reference check decides whether the link must be replaced.
            if (table != aliased) source = ExpressionTreeUtil.ReplaceChainLink(source, join, new Projection(join.GetKind(), aliased, join.GetCondition(), join.GetModifier(), join.GetHints()));
            join = aliased.GetCondition();
          }
          select.SetSourceTable(source);
        }
      }
    }

    private QualifiedName ApplyAnonymousAlias(QualifiedName table)
    {
      QualifiedName result;
      // The prefix is joined to a running count, so each generated alias is distinct; an alias
      // that is already set is never touched.
      if (table.HasSource() && !NameRules.HasText(table.GetAlias()))
      {
        // The rebuilt name keeps only name, alias, join condition and source; catalog, schema,
        // parent, options, ordering and hint are cleared.
        table = QualifiedName.BeginWithParts(null, null, table.GetName()).WithAlias(AnonymousAliasPrefix + (++anonymousAliasCount)).WithCondition(table.GetCondition()).WithParent(null).WithSource(table.GetSource()).WithOptions(null).WithOrdering(null).WithHint(null).Build();
      }
      // After the first branch the table already has an alias, so a table with both a source and a
      // parent still gets only one generated name.
      if (table.HasParent() && !NameRules.HasText(table.GetAlias()))
      {
        table = QualifiedName.BeginWithParts(null, null, table.GetName()).WithAlias(AnonymousAliasPrefix + (++anonymousAliasCount)).WithCondition(table.GetCondition()).WithParent(table.GetParent()).WithSource(null).WithOptions(null).WithOrdering(null).WithHint(null).Build();
      }
      result = table;
      return result;
    }
  }
}
