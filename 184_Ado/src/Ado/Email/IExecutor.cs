/*
 * A single call that combines eight inputs, including object state and int flags, into an
 * IOperationResult.
 */
namespace Ado.Email {
    internal interface IExecutor {
        IOperationResult Execute(Parser parser, CommandHost host, ScriptRunner runner, UserInputStore input, CommandHandle handle, CommandRequest request, object state, int flags);
    }
}
