/*
 * Builds and sends one request. Headers, body, URL parameters and optional request and response
 * sinks are collected in fields and buffers, then handed on at send time. SendText, SendBytes and
 * SendRange each run Prepare, set the payload and then call Execute. Execute passes parameters and
 * sinks on, captures a DriveException and reports it through OnCompleted. BuildQueryString
 * assembles a URL from a base URL and a list of ImapFetchCriteria options, and Initialize,
 * repeated by ResetState, puts the fields back to their starting values.
 */
using System;

namespace CalendarEvents
{
    class TransferRequest : TransferBase
    {
	/// <summary>
	/// -1 means no status has been set; Initialize restores it and SetStatusCode overwrites it.
	/// </summary>
	protected internal int StatusCode;

	private bool entryIdAsUrl;

	protected internal TextBuffer RequestLine = new TextBuffer();

	protected internal StringList Sequence = new StringList();

	protected internal TextBuffer HeaderBuffer = new TextBuffer();

	protected internal TextBuffer UrlBuffer = new TextBuffer();

	/// <summary>
	/// Text collected by AppendBody; WriteBody passes its whole content to cE again when a send is
	/// prepared.
	/// </summary>
	private TextBuffer body = new TextBuffer();

	private FileNameInfo parameters = new FileNameInfo();

	/// <summary>
	/// Both sinks start null and stay null unless set through SetRequestSink or SetResponseSink;
	/// Execute passes them on and Initialize clears them.
	/// </summary>
	private ContentStream requestSink = null;

	private ContentStream responseSink = null;

	/// <summary>
	/// Exceptions from Initialize are dropped, and entryIdAsUrl ends up false either way.
	/// </summary>
	public TransferRequest(Object owner, Object settings) : base(owner, settings)
	{
		try
		{
			Initialize();

			entryIdAsUrl = false;
		}
		catch (System.Exception)
		{
		}
	}

	/// <summary>
	/// Called from the constructor and from ResetState. It clears the sinks, status, sequence,
	/// buffers and parameters, and passes "utf-8" to ContentDecoder twice.
	/// </summary>
	private void Initialize()
	{
		requestSink = null;

		responseSink = null;

		StatusCode = -1;

		Sequence.T(0);

		RequestLine.O();

		parameters.u();

		body.O();

		this.HeaderBuffer.O();

		co(0L);

		ContentDecoder.y("utf-8");

		ContentDecoder.Q("utf-8");

		base.u();

		hz();

		cX(1);

		Yt(Int32.MinValue);

		return;
	}

	public string GetRequestLine()
	{
		string line = RequestLine.g();

		return line;
	}

	public virtual void SetRequestLine(string line)
	{
		RequestLine.F(line);

		return;
	}

	/// <summary>
	/// Always passes notify as false; the base SetStatusCode ignores notify, so only an override
	/// can react to it.
	/// </summary>
	public void SetStatus(int status)
	{
		this.SetStatusCode(status, false);

		return;
	}

	public virtual void SetStatusCode(int status, bool notify)
	{
		StatusCode = status;

		return;
	}

	public int GetSequence()
	{
		int sequence = Sequence.u();

		return sequence;
	}

	public void WriteHeaderBlock(TextBuffer output)
	{
		// Both write methods throw DriveException 631 unless hk() returns true, and then write
		// nothing.
		bool enabled = hk();

		if (!enabled) {
		    throw new DriveException(631, "You must set TransferredRequest to On first.");
		}

		output.V(StringUtil.Rq(ahm) + StringUtil.Rq(ahn.H()));

		return;
	}

	public void WriteStatusLine(TextBuffer output)
	{
		bool enabled = hk();

		if (!enabled) {
		    throw new DriveException(631, "You must set TransferredRequest to On first.");
		}

		TextBuffer target = output;

		// The output is three pieces separated by CRLF; the third is built from hd() through
		// StringUtil.RC.
		string[] parts = new string[5];
		parts[0] = hq();
		parts[1] = "\r\n";
		parts[2] = hB();
		parts[3] = "\r\n";
		parts[4] = StringUtil.RC(hd());

		target.V(parts[0] + parts[1] + parts[2] + parts[3] + parts[4]);

		return;
	}

	public virtual void ResetState()
	{
		Initialize();

		return;
	}

	public string GetHeaders()
	{
		string headers = this.HeaderBuffer.g();

		return headers;
	}

	/// <summary>
	/// The header goes into HeaderBuffer and to ck at once. Execute clears HeaderBuffer after each
	/// send, so GetHeaders shows only the headers added since the last send.
	/// </summary>
	public void AddHeader(string header)
	{
		this.HeaderBuffer.F(header);

		ck(header);

		return;
	}

	public void AppendBody(string text)
	{
		body.F(text);

		cE(text);

		return;
	}

	public void AddParameter(string parameter)
	{
		parameters.y(parameter);

		return;
	}

	public void AddParameters(FileNameInfo source)
	{
		parameters.u(source);

		return;
	}

	/// <summary>
	/// TransferredHeaders can only be read; a write attempt returns "" and changes nothing. Other
	/// names go to the base class.
	/// </summary>
	protected internal override string GetTransferredHeaders(PropertyBag property)
	{
		string result;

		if (property.T("TransferredHeaders")) {
		    if (property.K()) {
			result = hB();
		    }
		    else {
			result = "";
		    }
		}
		else {
		    result = base.GetTransferredHeaders(property);
		}

		return result;
	}

	public virtual void OnSent()
	{
		return;
	}

	/// <summary>
	/// Appends url to target, then handles each option in list order.
	/// </summary>
	protected internal void BuildQueryString(string url, TextBuffer target, ObjectList options)
	{
		target.F(url);

		target.u();

		TextBuffer query = new TextBuffer();

		for (int index = 0; index < options.A(); index++) {
		    ImapFetchCriteria option = (ImapFetchCriteria)options.y(index);

		    string name = option.GetCriteria();

		    string value = option.GetOptions();

		    TextBuffer prefix = new TextBuffer();

		    prefix.V(name);
		    prefix.V("=");

		    // An option is skipped when target.jj on its "name=" text returns anything other than
		    // -1.
		    if (target.jj(prefix.g()) != -1) {
			continue;
		    }

		    if (m(name, "entryID") == 0 && entryIdAsUrl) {
			target.F(value);

			return;
		    }

		    // A category value becomes path segments after "-/" instead of a query pair. Slashes
		    // split segments only at brace depth 0 or below: "a/{b/c}/d" gives jE("a"), "/",
		    // jE("{b/c}"), "/", jE("d"), so the slash inside the braces is kept.
		    if (((ErrorCodes)this).I(name, "category") == 0) {
			if (!target.n("/")) {
			    target.V("/");
			}

			target.V("-/");

			int depth = 0;
			TextBuffer segment = new TextBuffer();

			for (int position = 0; position < this.y(value); position++) {
			    char ch = value[position];

			    if (ch == '/' && depth <= 0) {
				target.jE(segment.g());

				target.V("/");

				segment.O();
			    }
			    else {
				if (ch == '{') {
				    depth++;
				}
				else if (ch == '}') {
				    depth--;
				}

				segment.O(ch);
			    }
			}

			if (segment.n() > 0) {
			    target.jE(segment.g());
			}
		    }
		    else {
			// Other options are joined as name=value with "&" between them, and each name and
			// value passes through jE.
			if (query.n() > 0) {
			    query.V("&");
			}

			query.jE(name);

			query.V("=");

			query.jE(value);
		    }
		}

		// The query is attached with "?" when target.jj("?") returns -1, and with "&" otherwise.
		if (query.n() > 0) {
		    if (target.jj("?") == -1) {
			target.V("?");
		    }
		    else {
			target.V("&");
		    }

		    target.V(query.g());
		}

		return;
	}

	protected internal void SendText(string contentType, int operation, int method, string text)
	{
		Prepare(contentType, operation);

		this.SetTextBody(text);

		Execute(operation, method, true);

		return;
	}

	protected internal void SendBytes(string contentType, int operation, int method, byte[] data)
	{
		Prepare(contentType, operation);

		hq(data);

		Send(operation, method);

		return;
	}

	protected internal void SendRange(string contentType, int operation, int method, byte[] data, int length)
	{
		SendRangeCore(contentType, operation, method, data, length, true);

		return;
	}

	protected internal void SendRangeCore(string contentType, int operation, int method, byte[] data, int length, bool notify)
	{
		Prepare(contentType, operation);

		this.C(data, 0, length);

		Execute(operation, method, notify);

		return;
	}

	void Send(int operation, int method)
	{
		Execute(operation, method, true);

		return;
	}

	/// <summary>
	/// Operation 5 with method 5 sets cI to "PATCH" for the call and back to "" afterwards. Only
	/// DriveException is caught, and it is passed to OnCompleted after HeaderBuffer is cleared. Any
	/// other exception leaves the method before that cleanup.
	/// </summary>
	void Execute(int operation, int method, bool notify)
	{
		DriveException error = null;

		try {
		    if (operation == 5 && method == 5) {
			cI("PATCH");
		    }

		    // When parameters.L() is not positive, i still receives an empty string.
		    if (parameters.L() > 0) {
			this.i(parameters.r());
		    }
		    else {
			this.i("");
		    }

		    F(responseSink);

		    g(requestSink);

		    hI(method);
		}
		catch (DriveException ex) {
		    error = ex;
		}

		this.HeaderBuffer.O();

		OnCompleted(error, notify);

		if (operation == 5 && method == 5) {
		    cI("");
		}

		return;
	}

	protected internal virtual void WriteBody(int operation)
	{
		cE(body.g());

		return;
	}

	protected internal virtual void OnCompleted(DriveException error, bool notify)
	{
		return;
	}

	protected internal virtual void OnStatusChanged(int status)
	{
		return;
	}

	/// <summary>
	/// When ByteBuffer.m matches data with Utf8Bom, decoding starts after those three bytes, so a
	/// 10-byte array decodes 7 bytes from offset 3. Otherwise all bytes go to ContentDecoder.K.
	/// </summary>
	protected internal void ReadContent(TextBuffer output)
	{
		byte[] data = hd();

		if (ByteBuffer.m(data, Utf8Bom)) {
		    output.F(ContentDecoder.g(data, Utf8Bom.Length, data.Length - Utf8Bom.Length));
		}
		else {
		    output.F(ContentDecoder.K(data));
		}

		return;
	}

	/// <summary>
	/// WriteBody runs first, then the UrlBuffer text and the content type are passed on. Each send
	/// method calls this before setting its payload.
	/// </summary>
	void Prepare(string contentType, int operation)
	{
		WriteBody(operation);

		ha(UrlBuffer.g());

		ht(contentType);

		return;
	}

	void SetTextBody(string text)
	{
		byte[] data = ContentDecoder.B(text);

		hq(data);

		return;
	}

	public void SetRequestSink(ContentStream sink)
	{
		requestSink = sink;

		return;
	}

	public void SetResponseSink(ContentStream sink)
	{
		responseSink = sink;

		return;
	}

	/// <summary>
	/// The three-byte UTF-8 byte order mark that ReadContent skips.
	/// </summary>
	protected internal static byte[] Utf8Bom = new byte[]{(byte)239, (byte)187, (byte)191};
    }
}
