/*
 * Runs a named command with an untyped argument list.
 */
namespace BigQueryConnector
{
    internal interface ICommandRunner
    {
        void Run(string command, object[] arguments);
    }
}
