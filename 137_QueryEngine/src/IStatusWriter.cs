namespace QueryEngine {
	/// <summary>
	/// Writes a status by code and clears one by code.
	/// </summary>
	internal interface IStatusWriter {
		void WriteStatus(int code, string message);
		void ClearStatus(int code);
	}
}
