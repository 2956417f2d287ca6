/*
 * Composite node that carries an integer multiplier alongside its children. Clone passes the
 * multiplier to the copy, deep-clones each child in order, and then copies the remaining node
 * state with CopyFrom.
 */
using QueryEngine;

namespace QueryEngine
{
  internal class RepeatNode : CompositeNode
  {
    private int multiplier;

    /// <summary>
    /// The multiplier is stored as given, including zero or negative values.
    /// </summary>
    public RepeatNode(int multiplier) => this.multiplier = multiplier;

    public override object Clone()
    {
      RepeatNode copy = new RepeatNode(this.multiplier);
      using (Cursor2<ColumnSource> cursor = this.GetChildren().CreateEnumerator())
      {
        while (cursor.MoveNext())
          copy.AddChild((ColumnSource) cursor.Current.Clone());
      }
      copy.CopyFrom((IQueryNode) this);
      return (object) copy;
    }

    public int GetMultiplier() => this.multiplier;
  }
}
