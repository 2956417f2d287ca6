namespace App.Records
{
	internal sealed class WrappingResolver : ResolverBase
	{
		public WrappingResolver(HostContext context, ResolverOptions options) : base(context, options)
		{
		}

		public override QueryCursor Wrap(Request request, RecordReaderOptions options)
		{
			// The cast through object compiles even without a declared conversion, but throws
			// InvalidCastException unless the base cursor is an Element.
			Element element = (Element)(object)base.Wrap(request, options);
			// Callers receive the ElementResult wrapper rather than the base cursor itself.
			QueryCursor result = new ElementResult(element);
			return result;
		}
	}
}
