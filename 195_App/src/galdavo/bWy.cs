/*
 * Visits a node tree, recursing into both children of bld nodes; for other brV nodes it applies a
 * bhT visitor, then gives each bqc column not passing Ol() a sequential name c1, c2, and so on.
 */
namespace galdavo
{
  #region Using Directives

  #endregion

  internal sealed class bWy : bWx
  {
    #region Constructors

    public bWy(bWx c, System.Collections.Generic.IList<System.Exception> e)
      : base(c, e)
    {
    }

    #endregion

    #region Class Methods

    public override void nn(bTd node, Vd context)
    {
      if(!(node is brV))
      {
        // do nothing
      }
      else if(node is bld)
      {
        // Both children go back through nn, so nested bld nodes are handled at any depth.
        nn(((bld)node).e(), context);
        nn(((bld)node).I(), context);
      }
      else
      {
        bhT visitor = new bhT(this, s, context);
        node.lD(visitor);

        blb query = (blb)node;
        bTy<bTq> columns = new bTy<bTq>();
        int aliasCount = 0;

        bTc<bTq> enumerator = query.tC().g();
        try
        {
          while(enumerator.MoveNext())
          {
            bTq column = enumerator.Current;
            if(column.Ol())
              columns.Add(column);
            else if(column is bqc)
            {
              aliasCount++;
              // Incrementing first makes the first renamed column c1; the remaining constructor
              // values come from the old column.
              columns.Add(new bqc(column.u(), "c" + aliasCount, ((bqc)column).H(), ((bqc)column).L()));
            }
            else
              columns.Add(column);
          }
        }
        finally
        {
          if(enumerator != null)
            ((System.IDisposable)enumerator).Dispose();
        }

        // Without any renamed column, the query's column list is left as it was.
        if(aliasCount > 0)
          query.lU(columns);
      }
    }

    #endregion
  }
}
