/*
 * Holds one value that any caller can read but only subclasses, as SortKey.Adjust does, can
 * replace.
 */
namespace QueryEngine
{
	internal abstract class ValueHolder<TValue>
	{
		private TValue value;

		protected ValueHolder(TValue initial)
		{
			value = initial;
		}

		public TValue GetValue()
		{
			return value;
		}

		protected void SetValue(TValue newValue)
		{
			value = newValue;
		}
	}
}
