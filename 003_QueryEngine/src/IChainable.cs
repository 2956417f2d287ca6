/*
 * Declares a link that chains a transform onto itself and returns its next link.
 */
namespace QueryEngine {
internal interface IChainable<T> {
void Chain<TResult>(ITransform<TResult, T> transform);

IChainable<T> Next();
}
}
