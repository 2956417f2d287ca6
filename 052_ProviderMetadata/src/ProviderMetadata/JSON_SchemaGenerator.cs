/*
 * Runs a request for an operation's uri or inline text and feeds the response to Output,
 * optionally through ResultSink. RequestExecutor drives the call. HeaderCapturingResponse gathers
 * headers for URI types 11 and 12. ChunkFlushWriter calls CompleteRequest once 4096 characters
 * reach it, which happens only when there is no sink and parsing is off. Errors raised while
 * feeding the sink are parked in PendingError and thrown only after Output is closed. The aborted
 * flag that CompleteRequest sets makes later exceptions in ExecuteRequest be dropped.
 */
using System;
using ProviderMetadata;

namespace ProviderMetadata {
internal class RequestExecutor
{
	internal HeaderCapturingResponse ResponseHandler;
	protected internal xcp ResultSink;
	private xcb errorChecker;
	protected internal qmL Output = null;
	/// <summary>
	/// Holds a ConnectorException from feeding or finishing the sink. ExecuteRequest throws it
	/// after closing Output unless another exception already failed the call.
	/// </summary>
	protected internal ConnectorException PendingError = null;
	/// <summary>
	/// Set once by CompleteRequest. From then on, exceptions inside ExecuteRequest are dropped and
	/// CompleteRequest does nothing.
	/// </summary>
	private bool aborted = false;

	protected internal void ExecuteRequest(ActionContext op)
	{
		ConnectionSettings settings = (ConnectionSettings)op.uF("connection");
		string fileLocation = op.uO("filelocation");
		string uri = op.uO("uri");
		string text = op.uO("text");
		bool ignoreContentType = StringUtil.fG(op.uO("ignorecontenttype"), false);
		bool skipParsing = !StringUtil.fG(op.uO("parsedata"), true);
		if (StringUtil.Jf(uri) && StringUtil.Jf(text))
		{
			throw new OperationException("The uri or text attribute must be specified.");
		}
		if (!StringUtil.Jf(uri))
		{
			bool failed = false;
			try
			{
				qDD uriType = qFj.G(uri, settings);
				// Resolution type 0 is rejected outright. For type 13, the uri is combined with
				// filelocation before use.
				if (uriType == (qDD)0)
				{
					throw new OperationException("Could not resolve URI " + uri + ", check that a file exists there");
				}
				if (uriType == (qDD)13)
				{
					uri = StringUtil.S(fileLocation, StringUtil.J(uri));
				}
				HttpRequest request = op.gv();
				StringUtil.Tn(op.gs(), request, false);
				request.OL("URI", uri);
				ConnectionHelper.R(request, settings);
				CommonSettings.h(op, request, settings);
				qFx client = new qFx(op, request);
				// With a sink, the result code settings are copied under errorcodepath and
				// successcodepath, and an xcb built from the request is handed to the sink.
				// Without a sink and with parsing off, a ChunkFlushWriter receives the output
				// instead.
				if (ResultSink != null)
				{
					request.Ot("errorcodepath", request.uu("resultcodexpath"));
					request.Ot("successcodepath", request.uu("resultsuccesscode"));
					request.Ot("errormessagepath", request.uu(""));
					errorChecker = new xcb(request);
					ResultSink.D(errorChecker);
					client.U(ResultSink);
				}
				else if (skipParsing)
				{
					client.U(new ChunkFlushWriter(this));
				}
				if (uriType == (qDD)11 || uriType == (qDD)12)
				{
					ResponseHandler = new HeaderCapturingResponse(client, ResultSink);
					ResponseHandler.SetSkipContentType(ignoreContentType);
					Output = qFu.X().Q(client, ResponseHandler);
				}
				else
				{
					Output = qFu.X().y(client);
				}
				qDF source = new qDF(client.V(), client.B());
				Output.mpk(source);
				CheckResultError();
			}
			catch (Exception ex)
			{
				failed = true;
				// If CompleteRequest already ran, the exception is dropped and failed is cleared
				// so that a parked PendingError still surfaces in finally.
				if (aborted)
				{
					failed = false;
				}
				else
				{
					if (ex is ConnectorException)
					{
						throw;
					}
					// A ConnectorException passes through unchanged; anything else is wrapped in
					// OperationException.
					throw new OperationException(ex);
				}
			}
			finally
			{
				CloseOutput();
				if (!failed && PendingError != null)
				{
					throw PendingError;
				}
			}
		}
		else
		{
			// For inline text the sink receives the text directly. Errors from these calls stay in
			// PendingError and are not thrown here.
			SendText(text);
			FinishOutput();
		}
	}

	/// <summary>
	/// Has effect only once, because aborted is set before FinishOutput and Output.mpu run, and any
	/// exception from them is swallowed.
	/// </summary>
	public void CompleteRequest()
	{
		if (!aborted)
		{
			try
			{
				aborted = true;
				FinishOutput();
				if (Output != null)
				{
					Output.mpu();
				}
			}
			catch (Exception)
			{
			}
		}
	}

	public void SendText(string text)
	{
		try
		{
			if (ResultSink != null)
			{
				ResultSink.l(text);
			}
		}
		catch (ConnectorException ex)
		{
			PendingError = ex;
		}
	}

	public void FinishOutput()
	{
		try
		{
			CheckResultError();
			if (ResultSink != null)
			{
				ResultSink.n();
			}
		}
		catch (ConnectorException ex)
		{
			PendingError = ex;
		}
		catch (Exception ex)
		{
			PendingError = new OperationException(ex);
		}
	}

	/// <summary>
	/// The checker is consulted only while nothing is parked, so an earlier error is never
	/// replaced. A found error is thrown, and FinishOutput turns it into PendingError.
	/// </summary>
	private void CheckResultError()
	{
		if (PendingError == null && errorChecker != null)
		{
			ConnectorException error = errorChecker.P();
			if (error != null)
			{
				throw error;
			}
		}
	}

	private void CloseOutput()
	{
		if (Output != null)
		{
			Output.Lj();
		}
	}
}

internal sealed class HeaderCapturingResponse : qDz
{
	private readonly xcp resultSink;
	private bool skipContentType;
	private readonly KeyedMap<string, string> headers = new KeyedMap<string, string>();

	public HeaderCapturingResponse(qFx client, xcp sink) : base(client)
	{
		resultSink = sink;
	}

	public void SetSkipContentType(bool skip)
	{
		this.skipContentType = skip;
	}

	/// <summary>
	/// Names are stored lower-cased and repeated values are joined with commas, e.g. X-Tag: a then
	/// x-tag: b leaves "x-tag" as "a,b". Names matched to Set-Cookie by StringUtil.fB are not
	/// stored. Content-Type goes to resultSink.Q unless SetSkipContentType(true) was called.
	/// </summary>
	public override void OnHeaderSet(string name, string value)
	{
		base.OnHeaderSet(name, value);
		if (!StringUtil.fB(name, "Set-Cookie"))
		{
			if (headers.ContainsKey(name.ToLower()))
			{
				value = headers.Q(name.ToLower()) + "," + value;
			}
			headers.rZ(name.ToLower(), value);
		}
		if (resultSink != null && !this.skipContentType && name.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
		{
			resultSink.Q(value);
		}
	}

	public KeyedMap<string, string> GetHeaders()
	{
		return headers;
	}
}

internal sealed class ChunkFlushWriter : xcA
{
	private RequestExecutor executor;
	private bool stopped = false;
	/// <summary>
	/// Characters left before CompleteRequest is called. For example, writes of 3000 and 1500 take
	/// it to 1096 and then -404, so the second write triggers the call. Later writes call it again,
	/// but it returns at once because aborted is set.
	/// </summary>
	private int remaining = 4096;

	internal ChunkFlushWriter(RequestExecutor executor)
	{
		this.executor = executor;
	}

	public void WriteChars(char[] buffer)
	{
		if (!stopped)
		{
			this.remaining -= buffer.Length;
			if (this.remaining <= 0)
			{
				executor.CompleteRequest();
			}
		}
	}

	public void WriteRange(char[] buffer, int offset, int count)
	{
		if (!stopped)
		{
			this.remaining -= count;
			if (this.remaining <= 0)
			{
				executor.CompleteRequest();
			}
		}
	}

	public void Reset()
	{
		stopped = false;
		this.remaining = 4096;
	}

	public void Finish()
	{
	}
}
}
