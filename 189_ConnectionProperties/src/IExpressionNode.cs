namespace ConnectionProperties
{
	/// <summary>
	/// GetType here hides object.GetType. Through this interface it returns ProviderDefaults, not
	/// System.Type, so a call through a concrete-class reference may bind to object.GetType
	/// instead.
	/// </summary>
	public interface IExpressionNode
	{
		ColumnInfo GetValue();

		ProviderDefaults GetType();
    }
}
