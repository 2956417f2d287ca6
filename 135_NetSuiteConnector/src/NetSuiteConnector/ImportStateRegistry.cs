/*
 * Hands out one ImportState per name, creating it under a lock on first request so concurrent
 * callers with the same name share one instance. A name flagged by the Ot check yields null.
 */
namespace NetSuiteConnector
{
  internal class ImportStateRegistry 
  {
    private readonly object syncRoot = new object();
    private LookupTable<string, ImportState> states = new LookupTable<string, ImportState>();

    public ImportState GetState(string name) 
    {
      ImportState result;

      if(StringUtil.Ot(name))
      {
        result = null;
      }
      else
      {
        lock(syncRoot)
        {
          if(! states.ContainsKey(name))
          {
            ImportState state = new ImportState();
            states.J(name, state);
          }

          result = states.w(name);
        }
      }

      return result;
    }
  }
}
