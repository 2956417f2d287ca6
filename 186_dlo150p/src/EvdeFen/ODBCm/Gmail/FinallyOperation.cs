/*
 * Runs the child operations of an rsb:finally element in document order, and at construction
 * compiles the parent node and rejects the element unless its parent is call, try, render or
 * script.
 */
namespace EvdeFen.ODBCm.Gmail
{
  /// <summary>
  /// The rsb:finally element.
  /// </summary>
  internal sealed class FinallyOperation : IOperation
  {
    /// <summary>Node of the element.</summary>
    private ScriptNode node;

    public FinallyOperation(ScriptNode node)
    {
      this.node = node;
      OperationFactory.Compile(node.Parent());

      var parentName = node.Parent().LocalName();

      if (!(parentName.Equals("call") || parentName.Equals("try") || parentName.Equals("render") || parentName.Equals("script")))
        throw new ScriptNodeException("rsb:finally", "rsb:finally is not allowed as a child of " + node.Parent().QualifiedName() + ".", node);
    }

    public void Execute(ScriptContext context)
    {
      context.CheckState();
      context.SetLocation(node.Location);

      var children = node.Children().Iterator();

      while (children.HasNext())
      {
        var child = (ScriptNode)children.Next();
        var operation = (IOperation)child.Operation;

        // Children whose node carries no operation are skipped rather than treated as errors.
        if (operation != null)
          operation.Execute(context);
      }
    }
  }
}
