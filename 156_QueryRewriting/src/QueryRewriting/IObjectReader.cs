namespace QueryRewriting
{
	/// <summary>
	/// Declares reads that return ProcedureParameterInfo items or an object located by name and
	/// index, or by index alone.
	/// </summary>
	internal interface IObjectReader
	{
		ProcedureParameterInfo[] ReadObjectItems();

		object ReadObjectByName(string name, int index);

		object ReadObjectByIndex(int index);
	}
}
