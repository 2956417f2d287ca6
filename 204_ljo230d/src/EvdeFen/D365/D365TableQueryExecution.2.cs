using System.Data.Common;

using EvdeFen.Cluster;

namespace EvdeFen.D365 {
  /// <summary>
  /// Reads a table page by page without a semaphore or a page key, so no concurrency limit applies
  /// here.
  /// </summary>
  internal sealed class D365TableQueryExecution : D365QueryExecution {

    private EvdeFen.Cluster.ICommand execPlan;
    private EvdeFen.Cluster.IObjectIterator it;

    public D365TableQueryExecution(EvdeFen.AdoNetServices.ConnectionSettingsBase connObj, EvdeFen.AdoNetServices.Command command, object provider, EvdeFen.Collections.Map properties, EvdeFen.Cluster.ICommand execPlan) : base(connObj, command, provider, properties) {
      this.execPlan = execPlan;
    }

    public override void PrepareExecution() {
      // cmd must be a string here. Any other type makes the cast throw.
      EvdeFen.Cluster.QueryPlan queryPlan = ClusterProvider.ParseQueryPlan((string)this.cmd);
      EvdeFen.Collections.Map additionalProps = this.props;

      if (additionalProps == null) {
        additionalProps = new EvdeFen.Collections.Map();
      }
      if (queryPlan != null) {
        this.it = ClusterProvider.CreateIterator(this.connSettings, queryPlan, additionalProps, (EvdeFen.Cluster.ICommand)execPlan);
      }

      if (this.it != null) {
        this.it.PageSize(1);
        // Same paging setup as the select execution, but the request timeout is not overridden.
        this.it.MaximumPages(-1);
        if (execPlan is EvdeFen.Cluster.Processor) {
          this.it.Throttler((EvdeFen.Cluster.Processor)execPlan);
        }
      }
    }

    public override EvdeFen.Collections.List<IResultSet> Execute() {
      EvdeFen.Collections.List<IResultSet> ret = new EvdeFen.Collections.List<IResultSet>();
      if (this.it == null) {
        return ret;
      }

      while (!this.it.IsDone() && this.it.NextPage(-1)) {
        ret.Add(this.it.Result());
      }
      return ret;
    }
  }
}
