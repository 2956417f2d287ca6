using System.Resources;

namespace QueryRewriting
{
	/// <summary>
	/// _ROW_NUMBER_ reads its value from the store, so the source passed in must be a
	/// CreateDefaultStore or the cast throws. Because the node is never constant, it is never
	/// folded.
	/// </summary>
	internal sealed class RowNumberFunction : Qcw
	{
		public RowNumberFunction(RoutineReference routine, ValueList<ColumnSource> arguments) : base(routine, "_ROW_NUMBER_", arguments)
		{
		}

		public override object Evaluate(IMetadataSource2 source, DataReaderWrapper reader)
		{
			return ((CreateDefaultStore)source).h();
		}

		public override bool IsConstant()
		{
			return false;
		}
	}
}
