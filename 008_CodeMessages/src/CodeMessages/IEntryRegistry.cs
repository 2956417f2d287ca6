/*
 * Contract that finds ConnectionSettings by name and registers further ConnectionSettings entries.
 */
using CodeMessages;
namespace CodeMessages
{
    internal interface IEntryRegistry
    {
        ConnectionSettings Find(string name);
        void Register(ConnectionSettings entry);
    }
}
