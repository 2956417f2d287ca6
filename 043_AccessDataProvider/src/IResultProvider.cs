/*
 * Reports the kind of result produced.
 */
namespace AccessDataProvider {
    internal interface IResultProvider {
        ResultKind GetResultKind();
    }
}
