/*
 * Extends IOperationResult with access to an ICursor over the result.
 */
namespace Ado.Email {
    internal interface IResultWithCursor : IOperationResult {
        ICursor GetResultCursor();
    }
}
