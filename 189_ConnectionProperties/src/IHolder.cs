namespace ConnectionProperties
{
	interface IHolder
	{
		object GetValue();
    }
}
