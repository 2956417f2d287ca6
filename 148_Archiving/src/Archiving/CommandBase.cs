/*
 * Abstract command tied to one connection: callers fill Parameters and Request through the
 * setters, then call CreateResult, which each subclass implements to return a reader for its work.
 */
namespace Archiving {
  internal abstract class CommandBase {
    protected internal EvdeFenConnection Connection;

    protected internal CommandParameterList Parameters;

    protected internal PlanOwner Request;

    public CommandBase(EvdeFenConnection connection) {
      Connection = connection;
    }

    public void SetParameters(CommandParameterList parameters) {
      Parameters = parameters;
    }

    public void SetRequest(PlanOwner queryInfo) {
      Request = queryInfo;
    }

    public abstract CacheReader CreateResult(int p);
  }
}
