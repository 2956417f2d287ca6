namespace QueryEngine {
	/// <summary>
	/// Parameters can be read by name and index together, or by index alone.
	/// </summary>
	internal interface IRowReader {
		QueryEngine.IProcedureParameter[] GetParameters();
		object GetParameterValue(string name, int index);
		object GetParameterValueByIndex(int index);
	}
}
