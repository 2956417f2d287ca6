/*
 * Wraps one statement source as an expression that never reports empty, handing the same source
 * back through GetWrapped.
 */
namespace AccessDataProvider
{
	internal sealed class NodeWrapper : IExpression
	{
		private readonly IStatementSource source;

		public NodeWrapper(IStatementSource source)
		{
			this.source = source;
		}

		public IStatementSource GetWrapped()
		{
			IStatementSource result = source;
			return result;
		}

		public override bool IsEmpty()
		{
			bool result = false;
			return result;
		}

		public override IValueExpression CreateState()
		{
			IValueExpression @this = IValueExpression.Y();
			return @this;
		}

		public override object Clone()
		{
			// Wraps the result of the source's own Clone; a result that isn't an IStatementSource
			// throws here on the cast.
			object result = new NodeWrapper((IStatementSource)source.Clone());
			return result;
		}

		/// <summary>
		/// An update copies nothing from other.
		/// </summary>
		protected override void OnUpdate(IExpression other)
		{
		}
	}

}
