namespace ConnectionProperties
{
	interface IBoxProvider
	{
		object GetValue();

		object GetCopy();

		object GetRef();
    }
}
