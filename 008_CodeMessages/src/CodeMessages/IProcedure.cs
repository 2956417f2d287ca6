/*
 * Contract that pairs a text description with Execute on an ExecutionContext; the three procedure
 * classes in jz.cs implement it.
 */
using CodeMessages;
namespace CodeMessages
{
    internal interface IProcedure
    {
        string Describe();
        void Execute(ExecutionContext context);
    }
}
