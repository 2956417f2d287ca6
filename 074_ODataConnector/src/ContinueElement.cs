/*
 * Script element that accepts no attributes. Executing it calls context.i and context.Il with the
 * node's c value, then throws a BreakSignalException carrying the node, so enclosing code unwinds.
 */
namespace ODataConnector {
  internal sealed class ContinueElement : IExecutable {
    private ScriptNode node;
    public ContinueElement(ScriptNode element) {
      this.node=element;
      if (!(element.f==null) && element.f.m()!=0) {
        throw new LocatedScriptException("rsb:continue","rsb:continue should not have any attributes.",this.node);
      }
    }
    public void Execute(ExecutionContext context) {
      context.i();
      context.Il(this.node.c);
      throw new BreakSignalException(this.node);
    }
  }
}
