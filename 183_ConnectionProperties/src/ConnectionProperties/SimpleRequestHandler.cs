/*
 * Sends one request that needs no result handler. Execute runs Initialize, which sets path / and
 * method get, then SendRequest. SendRequest calls the subclass's PrepareCommand before handing
 * Identifier, path and method to the sink, and then calls GetRequestSettings. GetNextLink always
 * returns an empty string.
 */
namespace ConnectionProperties
{
  internal abstract class SimpleRequestHandler : CoreQueryOperation, CallDefinition
  {

    public abstract void PrepareCommand();

    public virtual void Execute(ContextHandle a)
    {
      this.Initialize(a);
   SendRequest();
    }

    public virtual void Initialize(ContextHandle a)
    {
      InitializeOperation(a);
      RequestPath = "/";
      this.HttpMethod = "get";
    }

    public virtual void SendRequest()
    {
      PrepareCommand();
      ResultSink.il(Identifier);
      ResultSink.AddRepeatElement(RequestPath);
      ResultSink.SetRequestType(this.HttpMethod);
      GetRequestSettings(this.ResultMapper, Properties, ResultSink);
    }

    public string GetNextLink()
    {
      string a = "";
      return a;
    }
  }
}
