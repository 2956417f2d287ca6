/*
 * Traces each incoming chunk through the tracer, then forwards it unchanged to the inner sink and
 * returns that sink's result.
 */
namespace SapHanaConnector;

internal sealed class TracingDataSink : IDataSink
{
	private IDataSink inner;

	private TraceSink tracer;

	public TracingDataSink(IDataSink inner, TraceSink tracer)
	{
		this.inner = inner;
		this.tracer = tracer;
	}

	public bool WriteData(byte[] data, int offset, int length)
	{
		tracer.TraceDataIn(data, offset, length);
		bool result = inner.WriteData(data, offset, length);
		return result;
	}
}
