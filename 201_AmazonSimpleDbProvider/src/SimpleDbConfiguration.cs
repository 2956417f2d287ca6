/*
 * Keeps client settings and counters and forwards request, response, error, message and status
 * notifications to the owner when the owner implements ConfigurationListener. Response values such
 * as request id, box usage, error code and message, next token and signature are read back through
 * the ErrorResponseHandler created here. ResetState restores the defaults during construction.
 * ReadProperty handles four property names itself and passes every other name to the base class.
 */
namespace AmazonSimpleDbProvider
{
internal sealed class SimpleDbConfiguration : SimpleDbClientBase
{
  private ErrorResponseHandler errorHandler;
  private int pageSize = 0;
  private int timeout = 0;
  private int requestCount = 0;
  private int responseCount = 0;
  private int errorCount = 0;
  private bool throwExceptionOnError = false;
  private ObjectList results = new ObjectList();
  private StringBuffer region = new StringBuffer();
  private StringBuffer token = new StringBuffer();
  private StringBuffer signature = new StringBuffer();
  private StringBuffer responseText = new StringBuffer();
  private StringBuffer url = new StringBuffer();
  /// <summary>
  /// Stays null unless the owner given to the constructor implements ConfigurationListener. Each
  /// Notify override checks it before forwarding.
  /// </summary>
  private ConfigurationListener listener = null;

  public SimpleDbConfiguration(object owner, object context) : base(owner, context)
  {
    if (owner is ConfigurationListener)
      listener = (ConfigurationListener) owner;
    // Must be created before ResetState runs, because ResetState calls N on it.
    errorHandler = new ErrorResponseHandler(this);
    try
    {
      ResetState();
    }
    catch (SdbException ex)
    {
    }
  }

  public int GetRegionIndex(string value)
  {
    int i = region.h(value);
    return i;
  }

  public int GetTokenIndex(string value)
  {
    int i = this.token.h(value);
    return i;
  }

  public int SetPageSize(int value)
  {
    this.pageSize = value;
    int i = 0;
    return i;
  }

  public int SetTimeout(int value)
  {
    this.timeout = value;
    int i = 0;
    return i;
  }

  public int SetErrorFilter(string filter)
  {
    this.errorHandler.ee(filter);
    int i = 0;
    return i;
  }

  public ObjectList GetCachedResults()
  {
    ObjectList list = this.errorHandler.u();
    return list;
  }

  public ObjectList GetResultList()
  {
    ObjectList list = this.errorHandler.K();
    return list;
  }

  public string GetRequestId()
  {
    string text = this.errorHandler.pD();
    return text;
  }

  public string GetBoxUsage()
  {
    string text = this.errorHandler.pQ();
    return text;
  }

  public string GetErrorCode()
  {
    string text = this.errorHandler.pt();
    return text;
  }

  public string GetErrorMessage()
  {
    string text = this.errorHandler.pN();
    return text;
  }

  public string GetResponseText()
  {
    string text = this.errorHandler.pG();
    return text;
  }

  public string GetNextToken()
  {
    string text = this.errorHandler.pa();
    return text;
  }

  public string GetSignature()
  {
    string text = this.errorHandler.ps();
    return text;
  }

  /// <summary>
  /// Clears the result list and the text buffers, zeros the counters, page size and timeout, and
  /// turns throwExceptionOnError on. It always returns 0.
  /// </summary>
  public int ResetState()
  {
    this.V("2011-08-01");
    this.f();
    base.d();
    this.results.Clear();
    this.signature.h("");
    this.token.h("");
    this.errorHandler.N(true);
    this.requestCount = 0;
    this.responseCount = 0;
    this.errorCount = 0;
    this.throwExceptionOnError = true;
    this.region.h("");
    this.pageSize = 0;
    this.timeout = 0;
    int result = 0;
    return result;
  }

  /// <summary>
  /// For each recognised name, the branch taken when property.x() is true returns the current value
  /// as text through string.Concat, so a true flag becomes "True". The other branch stores the
  /// property's value and returns an empty string.
  /// </summary>
  protected internal override string ReadProperty(PropertyAccessor property)
  {
    string result;
    if (property.q("CacheContent"))
    {
      if (property.x())
        result = string.Concat(new object[]
        {
          errorHandler.J()
        });
      else
      {
        errorHandler.N(property.a());
        result = "";
      }
    }
    else if (property.q("ResolveXPathOnSet"))
    {
      if (property.x())
        result = string.Concat(new object[]
        {
          errorHandler.r()
        });
      else
      {
        errorHandler.V(property.a());
        result = "";
      }
    }
    else if (property.q("ThrowExceptionOnError"))
    {
      if (property.x())
        result = string.Concat(new object[]
        {
          throwExceptionOnError
        });
      else
      {
        throwExceptionOnError = property.a();
        result = "";
      }
    }
    else if (property.q("Url"))
    {
      if (property.x())
        result = url.P();
      else
      {
        url.h(property.f());
        result = "";
      }
    }
    else
      result = base.ReadProperty(property);
    return result;
  }

  public override void NotifyError(int code, string message)
  {
    if (listener != null)
      listener.j(code, message);
  }

  public override void NotifyRequest(string name, int code, string text, string extra)
  {
    // The extra argument is not passed on to the listener.
    if (listener != null)
      listener.c(name, code, text);
  }

  public override void NotifyResponse(int code, string text)
  {
    // The base class handles the response first, and only then is the listener told.
    base.NotifyResponse(code, text);
    if (listener != null)
      listener.o(code, text);
  }

  public override void NotifyMessage(string name, string text)
  {
    // Messages are forwarded only while zh is null.
    if (listener != null && zh == null)
    {
      listener.y(name, text);
    }
  }

  public override void NotifyStatus(string name, int code, string text)
  {
    if (listener != null)
    {
       listener.n(name, code, text);
    }
  }
}

}
