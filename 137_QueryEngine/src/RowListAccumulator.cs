/*
 * Collects value nodes through the overridden SetValue. AppendEvaluated then reduces them with
 * ListEvaluator into the inherited value, writing through base.SetValue so the result is not
 * appended again.
 */
using System;
namespace QueryEngine
{
	internal sealed class RowListAccumulator : CounterValue
	{
		private ItemList<IValueNode> values = new ItemList<IValueNode>();
		public RowListAccumulator()
		: base(null)
		{
		}
		public void AppendEvaluated(int mode, IQueryContext context)
		{
			// With nothing pending, the inherited value stays unchanged.
			if (this.values.CountItems() == 0)
			{
				return;
			}
			IValueNode result = new ListEvaluator(context).L(this.values, mode);
			this.values.Clear();
			base.SetValue(result.GetValue());
		}
		/// <summary>
		/// Copies only the pending nodes; the inherited value is not carried over.
		/// </summary>
		public override CounterValue CloneCounter()
		{
			RowListAccumulator clone = new RowListAccumulator();
			ColumnEnumerator<IValueNode> enumerator = this.values.CreateEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					clone.values.Add(enumerator.Current);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return clone;
		}
		protected override void ResetValue()
		{
			this.values.Clear();
			base.SetValue(null);
		}
		/// <summary>
		/// Reports no value while nodes are still waiting to be evaluated.
		/// </summary>
		public override bool HasValue()
		{
			return this.values.CountItems() == 0 && base.HasValue();
		}
		public override void SetValue(object value)
		{
			this.values.Add((IValueNode)value);
		}
	}
}
