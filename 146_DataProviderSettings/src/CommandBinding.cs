/*
 * Pairs a target command with an execution stage in a binding whose two fields cannot be changed
 * after construction.
 */
namespace DataProviderSettings
{
    internal class CommandBinding
    {
        public readonly ExecutionStage Handler;

        public readonly CommandBase Target;
        public CommandBinding(CommandBase target, ExecutionStage handler)
        {
            this.Target = target;
            this.Handler = handler;
        }
    }
}
