/*
 * Creates results through the base factory, then wraps each one in a WrappedResult before
 * returning it.
 */
namespace ExcelOnline.Settings
{
	internal sealed class DecoratedFactory : ResultFactoryBase
	{
		public DecoratedFactory(FactoryHost b, IDataProvider c) : base(b, c)
		{
		}

		public override Result Create(Handle b, Options c)
		{
			// The cast throws InvalidCastException if the base returns anything other than an
			// InnerResult.
			InnerResult rVar = (InnerResult)base.Create(b, c);
			Result vVar = new WrappedResult(rVar);
			return vVar;
		}
	}
}
