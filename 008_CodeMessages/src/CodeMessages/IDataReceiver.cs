/*
 * Contract for a receiver that takes an ExecutionContext through a single Receive call.
 */
using CodeMessages;
namespace CodeMessages
{
    internal interface IDataReceiver
    {
        void Receive(ExecutionContext context);
    }
}
