/*
 * Runs the inherited K step but passes on only the procedure named in the context's procedureName
 * value.
 */
namespace DataProvider.Metadata {
  class ProcedureFilterHandler : ProcedureHandlerBase, ICommand {
    private string procedureName;
    public void Execute(ExecutionContext context) {}
    protected internal void ProcessRequest(ExecutionContext context, ConnectionSettings settings) {
      // Stored before K runs, because FilterProcedure compares each name against this value.
      procedureName = context.Rw("procedureName");
      base.BB(context);
      this.dql = false;
      settings.WriteSettings(context, this.dqi);
      this.dqr = settings.GetOdataVersion(context);
      this.K(context);
    }
    /// <summary>
    /// Forwards to the base only when StringUtil.Mh matches name to procedureName; other procedures
    /// are dropped.
    /// </summary>
    protected internal override void FilterProcedure(ExecutionContext context, string name, string value1, string value2, string value3, string value4, string value5, string value6, string value7, bool flag1, bool flag2, bool flag3, string value8, string value9) {
      bool skip = !StringUtil.Mh(name, this.procedureName);
      if(!skip) {
        base.FilterProcedure(context, name, value1, value2, value3, value4, value5, value6, value7, flag1, flag2, flag3, value8, value9);
      }
    }
    public string GetDefaultText() {
      string text = "";
      return text;
    }
  }
}
