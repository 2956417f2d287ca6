namespace ConnectionProperties
{
	interface IKeyComparer
	{
		IParameterValue GetKey(ColumnEntry column);

		bool HasKey(ColumnEntry column);
    }
}
