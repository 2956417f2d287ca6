/*
 * Declares a single step that turns a chain and an input into a result.
 */
namespace QueryEngine {
internal interface ITransform<TResult, TInput> {
TResult Transform2222(IChainable<TInput> source, TInput input);
}
}
