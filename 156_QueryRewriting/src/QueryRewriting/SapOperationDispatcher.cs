/*
 * Runs one named SAP utility operation and copies its results to the output. ApplyKey picks the
 * command from operationname and runs it with this object as visitor. Visit collects each row's
 * result source, and ApplyQueries then writes each collected source into a new output row.
 */
using System;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

using EvdeFen.Util;
using EvdeFen.Sql;

using QueryRewriting;

namespace QueryRewriting
{
  internal class SapOperationDispatcher : SapMetadataBase, IKeyProvider2, IReportVisitor
  {
    private RowValues results = new RowValues();
    public string GetKeyText()
    {
      string str = "";
      return str;
    }

    public void ApplyKey(RequestContext e)
    {
      this.Initialize(e);
      IKeyProvider2 tMVar = (IKeyProvider2) null;
      string str = e.aa("operationname");
      if (str.Equals("sapListQueries"))
        tMVar = (IKeyProvider2) new SapQueryVariantCommand();
      else if (str.Equals("sapTestSapConnection"))
        tMVar = (IKeyProvider2) new SapConnectionCommand();
      // Cleared before the run because Visit only appends.
      this.results.Clear();
      ((IExecutionHost) e).oM(tMVar, this.RequestContext, (IReportVisitor) this);
      this.ApplyQueries();
    }

    public void ApplyQueries()
    {
      for (int index = 0; index < this.results.p(); ++index)
      {
        ResultSource source = (ResultSource) this.results.U(index);
        ResultSource target = ((RowResult) this.Command.ef()).U();
        target.wN(source.Y());
        this.Command.ew();
      }
    }

    public void Visit(ResultRow e)
    {
      ResultSource fGi = ((RowResult) e).U();
      this.results.Add((object) fGi);
    }
  }
}
