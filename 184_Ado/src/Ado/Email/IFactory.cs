/*
 * Generic contract mapping a Key to a TResult.
 */
namespace Ado.Email {
    internal interface IFactory<TResult> {
        TResult Get(Key key);
    }
}
