/*
 * Gives generated names to unnamed numbered columns of select statements in a statement tree. A
 * pair statement is handled by recursing into both of its sides. Any other statement source first
 * has a nested visitor run over it. Its column list is then rebuilt in order. Statements that are
 * not sources are left unchanged.
 */
namespace AccessDataProvider {
  internal sealed class UniqueNameRewriter : IRewriter {
    public UniqueNameRewriter(IRewriter parent, System.Collections.Generic.IList<System.Exception> errors) : base(parent, errors) {
    }
    public override void Visit(IStatement statement, IEngineOptions options) {
      NestedVisitor visitor;
      SelectStatement select;
      IColumnList<IValueRow> columns;
      int count;
      IValueRow column;
      if (statement is IStatementSource) {
        if (statement is IPairAtom) {
          // The left side is visited before the right.
          this.Visit(((IPairAtom)statement).Left(), options);
          this.Visit(((IPairAtom)statement).Right(), options);
        } else {
          visitor = new NestedVisitor(this, this.Errors, options);
          statement.Accept(visitor);
          select = (SelectStatement)statement;
          columns = new IColumnList<IValueRow>();
          count = 0;
          ListEnumerator<IValueRow> enumerator = select.Columns().GetEnumerator();
          try {
            while (enumerator.MoveNext()) {
              column = enumerator.Current;
              if (column.HasName()) {
                columns.Add(column);
              } else if (column is NumberedVariable) {
                // Only unnamed numbered columns advance the counter, so columns [a, unnamed, b,
                // unnamed] become [a, c1, b, c2].
                count++;
                columns.Add(new NumberedVariable(column.Owner(), string.Concat("c", count), ((NumberedVariable)column).DataType(), ((NumberedVariable)column).Index()));
              } else {
                columns.Add(column);
              }
            }
          }
          finally {
            if (enumerator != null) {
              ((System.IDisposable)enumerator).Dispose();
            }
          }
          // The original column list stays in place when no column was renamed.
          if (count > 0) {
            select.SetColumns(columns);
          }
        }
      }
    }
  }
}
