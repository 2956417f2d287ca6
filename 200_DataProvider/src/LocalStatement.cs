/*
 * Executes the query through a NativeExecuteFactory that wraps the command factory: it builds the
 * handle, stores it, and runs it with the current execution mode.
 */
namespace DataProvider
{
    internal sealed class LocalStatement : DataStatement
    {
        protected internal override ResultSet BuildResult()
        {
            NativeExecuteFactory factory = new NativeExecuteFactory(Database, this.GetCommandFactory());
            PreparedCommand = factory.CreateTableHandle(new NamedItem(Query, this.GetOptions(), null, null));
            ResultSet result = factory.CreateTable(PreparedCommand, Parameters2, ExecutionMode());
            return result;
        }
    }
}
