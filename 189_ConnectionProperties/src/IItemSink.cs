namespace ConnectionProperties
{
	interface IItemSink
	{
		void Handle(IStringList item);
    }
}
