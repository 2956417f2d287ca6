namespace ConnectionProperties
{
	/// <summary>
	/// Any implementer is also an INodeContext and an IEncodingProvider.
	/// </summary>
	interface IPropertyHost : INodeContext, IEncodingProvider
	{
		void SetHandler(IValueHandler handler);
	}
}
