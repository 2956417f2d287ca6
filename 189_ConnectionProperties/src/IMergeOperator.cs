namespace ConnectionProperties
{
	interface IMergeOperator
	{
		bool Merge(IParameterValue left, IParameterValue right);

		IParameterValue Combine(IParameterValue left, IParameterValue right);
    }
}
