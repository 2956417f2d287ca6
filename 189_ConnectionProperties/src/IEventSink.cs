namespace ConnectionProperties
{
	interface IEventSink
	{
		void Handle(ColumnMapping mapping);
    }
}
