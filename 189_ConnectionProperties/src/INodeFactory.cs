namespace ConnectionProperties
{
	interface INodeFactory
	{
		ProviderDefaults Create(IParameterValue value);
    }
}
