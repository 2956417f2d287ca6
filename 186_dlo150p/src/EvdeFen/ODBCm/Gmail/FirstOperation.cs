/*
 * Runs the child operations of an rsb:first element in document order, and at construction rejects
 * the element unless it has no attributes and its compiled parent is a CallOperation or an
 * EnumOperation.
 */
namespace EvdeFen.ODBCm.Gmail
{
  /// <summary>
  /// The rsb:first element.
  /// </summary>
  internal sealed class FirstOperation : IOperation
  {
    /// <summary>Node of the element.</summary>
    private ScriptNode node;

    public FirstOperation(ScriptNode node)
    {
      this.node = node;
      // The parent is compiled first so that its Operation is set before the type check below
      // reads it.
      OperationFactory.Compile(node.Parent());

      if (!(node.Parent().Operation is CallOperation || node.Parent().Operation is EnumOperation))
        throw new ScriptNodeException("rsb:first", "rsb:first can only be within rsb:call or rsb:enum.", node);

      // A null attribute list counts the same as an empty one.
      if (node.Attributes != null && node.Attributes.Size() != 0)
        throw new ScriptNodeException("rsb:first", "rsb:first should not have any attributes.", node);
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

        if (operation != null)
          operation.Execute(context);
      }
    }
  }
}
