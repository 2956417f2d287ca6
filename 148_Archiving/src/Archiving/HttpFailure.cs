/*
 * Turns an HTTP failure (exception, URL, status code) into a thrown LogException when it matches
 * known connection problems or configured marker texts. Optional settings are attached through
 * chained With* setters before ThrowClassified runs. ThrowClassified resolves a message and
 * prefixes the host and port. When connection checking is on, it tests message patterns, a 504
 * status and ClientException codes, then checks any marker substrings. CreateError builds every
 * thrown error, and ThrowClassified returns normally when nothing matches.
 */
using System;
namespace Archiving
{
	internal class HttpFailure
	{
  private Exception exception;

  private string message;

  private string url;

  private int statusCode;

  private string fallbackMessage;

  private bool checkConnection;

  private string[] errorMarkers;

  /// <summary>
  /// Caller-supplied builder for the error report; CreateError clears it on first use, so a later
  /// error from this instance gets a fresh Http-category builder.
  /// </summary>
  private ErrorReport.ErrorReportBuilder reportBuilder;

  public HttpFailure(Exception exception, string url, int statusCode)
  {
    this.exception = exception;
    this.url = url;
    this.statusCode = statusCode;
  }

  public HttpFailure WithMessage(string message)
  {
    this.message = message;
    return this;
  }

  public HttpFailure WithFallbackMessage(string fallbackMessage)
  {
    this.fallbackMessage = fallbackMessage;
    return this;
  }

  public HttpFailure WithConnectionCheck(bool checkConnection)
  {
    this.checkConnection = checkConnection;
    return this;
  }

  public HttpFailure WithErrorMarkers(string[] errorMarkers)
  {
    this.errorMarkers = errorMarkers;
    return this;
  }

  public HttpFailure WithActivity(ErrorReport.ErrorReportBuilder reportBuilder)
  {
    this.reportBuilder = reportBuilder;
    return this;
  }

  /// <summary>
  /// An explicit message always wins. Otherwise the exception's text is used, except for a
  /// ClientException whose dlz() is 301: outside 2xx (e.g. status 404) that case returns
  /// fallbackMessage, which may be null.
  /// </summary>
  public string ResolveMessage()
  {
    string text = this.message;
    if (this.exception != null && StringUtil.IsBlank(text))
    {
      if (this.exception is ClientException && ((ClientException)this.exception).dlz() == 301)
      {
        if (this.statusCode >= 200 && this.statusCode <= 299)
        {
          text = StringUtil.GetExceptionMessage(this.exception);
        }
        else
        {
          text = this.fallbackMessage;
        }
      }
      else
      {
        text = StringUtil.GetExceptionMessage(this.exception);
      }
    }
    return text;
  }

  /// <summary>
  /// Exact statuses are tested before ranges so 401 and 429 keep their own codes; e.g. 403 gives
  /// 262146, 503 gives 262149, and 302 or 0 gives defaultCode.
  /// </summary>
  public static int MapErrorCode(int status, int defaultCode)
  {
    int result;
    if (status == 401)
    {
      result = 262147;
    }
    else if (status == 429)
    {
      result = 262148;
    }
    else if (status >= 400 && status <= 499)
    {
      result = 262146;
    }
    else if (status >= 500 && status <= 599)
    {
      result = 262149;
    }
    else
    {
      result = defaultCode;
    }
    return result;
  }

  /// <summary>
  /// Yields null for blank or unparseable URLs; ":port" is appended only when UriInfo reports a
  /// port other than -1.
  /// </summary>
  public static string GetHostAndPort(string url)
  {
    string result;
    if (StringUtil.IsBlank(url))
    {
      result = null;
    }
    else
    {
      try
      {
        UriInfo uriInfo = new UriInfo(url);
        string text = uriInfo.GetHost();
        if (uriInfo.GetPort() != -1)
        {
          text = text + ":" + uriInfo.GetPort();
        }
        result = text;
      }
      catch (Exception)
      {
        result = null;
      }
    }
    return result;
  }

  private LogException CreateError(int code, string text)
  {
    ErrorReport.ErrorReportBuilder builder = this.reportBuilder;
    // Clearing the field before building means a supplied builder is used for exactly one error.
    this.reportBuilder = null;
    if (builder == null)
    {
      builder = new ErrorReport.ErrorReportBuilder().SetCategory(ErrorCode.Http).AddDetailIfNotNull("http.status_code", this.statusCode + "").AddDetailIfNotNull("exception.code", this.statusCode + "").AddDetailIfNotEmpty("http.url", this.url);
    }
    builder.SetCode(code).SetMessage(text);
    return ExceptionFactory.CreateErrorWithCause(builder.Build(), this.exception);
  }
		
		public void ThrowClassified()
		{
			// Coalescing to "" lets the Contains and StartsWith checks below run without null
			// checks.
			string text = ResolveMessage() ?? "";
			// Falls back to fallbackMessage when the resolved message is blank; text2 is empty if
			// both are blank.
			string text2 = (!StringUtil.IsBlank(text) ? text : fallbackMessage) ?? "";
			string text3 = GetHostAndPort(url);
			int num = MapErrorCode(statusCode, 0);
			// The host prefix is skipped when the message already names the host, so it is not
			// repeated.
			if (!StringUtil.IsBlank(text3) && !text2.Contains(text3))
			{
				text2 = "Unable to connect to " + text3 + ". " + text2;
			}
			if (checkConnection)
			{
				// Some checks test the resolved text alone, others text2, which also carries the
				// fallback and host prefix.
				if (text.Contains("Action impossible while not connected."))
				{
					throw CreateError(num, text2);
				}
				if (text.StartsWith("Timeout"))
				{
            throw CreateError(262145, text2);
				}
				if (text.StartsWith("Connection failed: A connection attempt failed because the connected party did not properly respond after a period of time, or established connection failed because connected host has failed to respond"))
				{
					throw CreateError(262145,text2);
				}
				if (text.Contains("Connection failed: An existing connection was forcibly closed") || text.StartsWith("Connection failed: Connection reset by peer"))
				{
					throw CreateError(num,text2);
				}
				if (text2.Contains("Remote host disconnected during SSL negotiation"))
				{
					throw CreateError(num,text2);
				}
				if (text.StartsWith("Connection Closed") || text.StartsWith("Connection closed"))
				{
					throw CreateError(num,text2);
				}
				if (text2.Contains("An established connection was aborted by the software in your host machine"))
				{
					throw CreateError(num,text2);
				}
				// A 504 builds its own message instead of text2, so it carries no host prefix.
				if (statusCode==504) {
					HtmlWriter writer = new HtmlWriter();
					writer.pF("HTTP protocol error. 504 GATEWAY_TIMEOUT. ");
					if (!StringUtil.IsBlank(text)) {
						writer.pF(text);
					}
					throw CreateError(262149,writer.ToString());
				}
				// ThrowForSocketError can return without throwing, in which case the marker checks
				// still run.
				if (exception is ClientException)
				{
					ThrowForSocketError((ClientException)exception, text, text3);
				}
			}
			// Markers apply whether or not checkConnection is set; the first one found in text
			// throws.
			if (errorMarkers == null)
			{
				return;
			}
			string[] markers = errorMarkers;
			foreach (string text4 in markers)
			{
				if (text.Contains(text4))
				{
					throw this.CreateError(num,text2);
				}
			}
		}

  /// <summary>
  /// Throws only for the listed dlz() codes; code 276 throws with error code 0. The message falls
  /// back to fallbackMessage unless StringUtil.ContainsItem finds "OK" in it, then to the exception
  /// text. The host prefix is added even if the text already contains it.
  /// </summary>
  private void ThrowForSocketError(ClientException error, string message, string hostAndPort)
  {
    bool shouldThrow = false;
    int num = 0;
    int num2 = error.dlz();
    if (num2 == 10052 || num2 == 10060)
    {
      num = 262145;
      shouldThrow = true;
    }
    else if (num2 == 276)
    {
      shouldThrow = true;
    }
    else if (num2 == 163 || num2 == 164 || num2 == 165 || num2 == 32000 || num2 == 10054 || num2 == 10035)
    {
      num = MapErrorCode(this.statusCode, 0);
      shouldThrow = true;
    }
    if (shouldThrow)
    {
      string text = message;
      if (StringUtil.IsBlank(text) && !StringUtil.ContainsItem(this.fallbackMessage, "OK"))
      {
        text = this.fallbackMessage;
      }
      if (StringUtil.IsBlank(text))
      {
        text = StringUtil.GetExceptionMessage(this.exception);
      }
      if (!StringUtil.IsBlank(hostAndPort))
      {
        text = "Unable to connect to " + hostAndPort + ". " + text;
      }
      throw this.CreateError(num,text);
    }
  }
	}
}
