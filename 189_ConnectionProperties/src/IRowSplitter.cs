namespace ConnectionProperties
{
	interface IRowSplitter
	{
		CommandRequest[] Split(DataConnection connection, CommandRequest request); 
    }
}
