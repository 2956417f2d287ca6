/*
 * Contract for a callable that is run with an object array of arguments and reports its name,
 * arity, index, flags and validity.
 */
using CodeMessages;
namespace CodeMessages
{
    internal interface ICallable
    {
        object Invoke(object[] arguments);
        string GetTypeName();
        int GetArity();
        int GetIndex();
        int GetFlags();
        bool IsValid();
    }
}
