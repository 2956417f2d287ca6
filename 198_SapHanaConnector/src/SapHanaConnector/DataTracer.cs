/*
 * Writes traffic traces to a logger once SetLogger has supplied one; until then every trace call
 * does nothing. Each trace logs a one-line length summary at level 3 and the raw bytes at level 5,
 * tagged with the receive or send category for the current connection id.
 */
namespace SapHanaConnector;

internal sealed class DataTracer : TraceSink
{
	private Logger logger = null;

	private string connectionId = null;

	public void TraceDataIn(byte[] data, int offset, int length)
	{
		if (logger != null)
		{
			logger.Log(3, LogCategories.Receive.ForConnection(connectionId), "DataIn, Length: " + length);
			logger.LogBytes(5, LogCategories.Receive.ForConnection(connectionId), data, offset, length);
		}
	}

	public void TraceDataOut(byte[] data, int offset, int length)
	{
		if (logger != null)
		{
			logger.Log(3, LogCategories.Send.ForConnection(connectionId), "Send Begin - Length: " + length);
			logger.LogBytes(5, LogCategories.Send.ForConnection(connectionId), data, offset, length);
		}
	}

	public void SetLogger(Logger logger)
	{
		this.logger = logger;
	}

	public void SetConnectionId(string connectionId)
	{
		this.connectionId = connectionId;
	}
}
