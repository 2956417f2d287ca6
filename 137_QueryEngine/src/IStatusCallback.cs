namespace QueryEngine {
    /// <summary>
    /// Receives a status code and message.
    /// </summary>
    internal interface IStatusCallback {
		void OnStatus(int code, string message);
	}
}
