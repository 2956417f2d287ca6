namespace ConnectionProperties
{
	interface IKeyHandler
	{
		void Handle(CommandContext context, QuerySpec spec);
    }
}
