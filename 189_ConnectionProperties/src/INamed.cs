namespace ConnectionProperties
{
	interface INamed
	{
		string GetName();
    }
}
