/*
 * Wraps command text in a PooledConnection, then runs it against the connection source given at
 * construction, so callers call CreateCommand before ExecuteCommand.
 */
namespace Archiving
{
    internal class RequestHandler : ConnectionFactory
    {
        private IConnectionSource connectionSource;

        public RequestHandler(IConnectionSource connectionSource)
        {
            this.connectionSource = connectionSource;
        }

        public PooledConnection CreateCommand(string text)
        {
            PooledConnection command = new PooledConnection(text);
            return command;
        }

        public void ExecuteCommand(PooledConnection command)
        {
            // Passing a null command throws NullReferenceException here.
            command.Ng(connectionSource);
        }
    }
}
