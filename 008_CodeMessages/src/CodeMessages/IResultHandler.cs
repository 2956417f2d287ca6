/*
 * Contract for handling an ExecutionContext and for emitting a list of IRecord rows.
 */
using CodeMessages;
namespace CodeMessages
{
    internal interface IResultHandler
    {
        void Handle(ExecutionContext context);
        void Emit(ItemList<IRecord> rows);
    }
}
