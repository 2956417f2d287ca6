/*
 * A TDS server built on ServerBase that keeps named access rules, user credentials and server
 * details. It sends connection events to an IRemoteHandler set by SetRemoteHandler instead of to
 * the owner. Activate builds the session option set, registers built-in functions and starts
 * listening, once. Each accepted socket becomes a RemoteConnection that receives a 16-bit session
 * id from a counter shared by all instances. Rules are added by AddAccessRule, given members by
 * UpdateRule and filtered by GetAccessRules, where EnableGrant limits the results to rules that
 * list the caller.
 */
using System;

using System.Net.Sockets;

using System.Data.SqlTypes;

namespace App.Keyed
{
  /// <summary>
  /// TDSServer is a multithreaded socket server.
  /// </summary>
  internal sealed class TdsServerInstance : ServerBase, IRemoteServerHost
  {

    private static object SyncRoot = new object();
    /// <summary>
    /// Shared by all instances; see NextSessionId for its range.
    /// </summary>
    private static int nextId = 1;

    public static ServerDefaults Defaults = new ServerDefaults();
    private static string protocolName = "TDS";

    /// <summary>
    /// Null until SetRemoteHandler is called; every forwarding method does nothing while it is
    /// null.
    /// </summary>
    private IRemoteHandler handler;
    private bool activated;
    private SessionOptionSet session;
    private int verbosity;
    private ItemList<AccessRule> rules = new ItemList<AccessRule>();
    private ServerInfo info = new ServerInfo();
    private ItemList<ServerCredential> credentials = new ItemList<ServerCredential>();
    /// <summary>
    /// When false, GetAccessRules returns every rule; when true, it returns only rules whose
    /// members include the caller.
    /// </summary>
    private bool grantEnabled = false;

    public TdsServerInstance(object x)
      : base(x, TdsServerInstance.SyncRoot)
    {
      verbosity = 0;
      activated = false;
      g(2);
    }

    public void SetRemoteHandler(IRemoteHandler x) 
    {
      handler = x;
    }

    public string GetProtocolName() 
    {
      return protocolName;
    }

    /// <summary>
    /// activated is set only after Start succeeds, so a failed activation can be retried, and a
    /// later call does nothing once the server is active.
    /// </summary>
    public void Activate()
    {
      if (!activated) 
      {
        InitializeSession();

        try 
        {
          Start(true);
          activated = true;
        } 
        catch (ExceptionFormatter x)
        {
          // Rewrapped as a new ExceptionFormatter built from the formatted message only.
          throw new ExceptionFormatter(ExceptionFormatter.u(x));
        }
      }
    }

    public void ResetConnections(bool x)
    {
      ShutdownConnections();
    }

    public void AddAccessRule(string x, string ah, string ai)
    {
      // Rejects a missing name and, through FindRule's TextComparer.T match, any name that is
      // already registered.
      if (x == null || x.Equals(""))
      {
        throw new ExceptionFormatter(ErrorMessages.y);
      }
      else if (FindRule(x) != null)
      {
        throw new ExceptionFormatter(ErrorMessages.s(x));
      }
      AccessRule aj = new AccessRule();
      aj.Name = x;
      aj.Target = ah;
      rules.Add(aj);
    }

    /// <summary>
    /// Both parts must be non-empty; the same pair can be added more than once, and
    /// ValidateCredential stops at the first match.
    /// </summary>
    public void AddCredential(string x, string ah)
    {
      if (x == null || x.Equals(""))
      {
        throw new ExceptionFormatter(ErrorMessages.dez);
      }
      if (ah == null || ah.Equals(""))
      {
        throw new ExceptionFormatter(ErrorMessages.K);
      }
      ServerCredential ai = new ServerCredential();
      ai.UserName = x;
      ai.Password = ah;
      credentials.Add(ai);
    }

    public void DisableConnectionById(string x)
    {
      DisableConnection(x);
    }

    /// <summary>
    /// ProgramName, Verbosity and EnableGrant are handled here, with names compared by
    /// StringSplitter.WS. Any other property becomes a "name=value" setting for GetSetting, so
    /// MaxConnections with 50 gives "MaxConnections=50". Errors from GetSetting are dropped.
    /// </summary>
    public void SetServerProperty(string x, object ah)
    {
      if (StringSplitter.WS(x, "ProgramName"))
      {
        info.ProductName = (string) ah;
      }
      else if (StringSplitter.WS(x, "Verbosity"))
      {
        // Verbosity is later passed to each RemoteConnection by CreateConnection.
        verbosity = StringSplitter.l((string)ah, 0);
      }
      else if (StringSplitter.WS(x, "EnableGrant"))
      {
        grantEnabled = StringSplitter.R((string)ah, false);
      }
      else
      {
        try 
        {
          GetSetting(new ConnectionSettings3(x+"="+ah));
        } 
        catch (Exception) 
        { 
        }
      }
    }

    public void Initialize()
    {}

    public void SetOptions(object x)
    {
      base.dH((CertificateItem) x);
    }

    /// <summary>
    /// Searches a copy of the rule list, but the rule objects are shared, so AddMember changes the
    /// stored rule. Only the first rule whose name matches x gets the member, and nothing happens
    /// when none matches.
    /// </summary>
    public void UpdateRule(string x, string ah, int ai)
    {
      AccessRule[] aj = GetDefaultHost();
      if (aj != null && aj.Length > 0) 
      {
        foreach (AccessRule ak in aj) 
        {
          if (StringSplitter.WS(ak.Name, x)) 
          {
            ak.AddMember(ah);
            break;
          }
        }
      }
    }

    public void SetPolicy(string x, ConnectionFactory ah)
    {
    }

    public void SetPort(int x)
    {
      SetLocalPort(x);
    }

    public void SetMaxConnections(int x)
    {
      base.SetMaxConnections(x);
    }

    public void SetQueueLimit(int x)
    {
      mj(x);
    }

    public void SetPacketLimit(int x)
    {
      mr(x);
    }

    public void SetEnabledFlag(bool x)
    {
      ma(x);
    }

    public void Configure(Log x)
    {
    }

    public bool IsConnectionActive(string x)
    {
      ConnectionSession ah = (ConnectionSession) GetConnections().X(x);

      // Unknown ids give false rather than an exception.
      return (ah != null && ah.YG());
    }

    public void CheckLicense(string x, string ah) 
    {
      // Only these three codes pass; any other value, null included, throws.
      if ("ENT".Equals(x) || "SRRF".Equals(x) || "1SRV".Equals(x))
      {
      }
      else
      {
        throw ErrorFactory.m("checkLicense", ErrorFactory.D("The TDS Remoting feature is only available with the Enterprise server license of the {0}.", new object[0]), new object[] { ah });
      }
    }

    /// <summary>
    /// These overrides replace ConnectionManager's observer forwarding with calls to the remote
    /// handler; data and disconnect events keep the base behavior.
    /// </summary>
    protected internal override void OnConnectionOpened(string x, int ah, string ai)
    {
      if (handler != null) 
      {
        handler.Ly(x, ah, ai);
      }
    }

    protected internal override void OnAuthorize(string x, int ah, bool[] ai)
    {
      if (handler != null) 
      {
        handler.LM(x, ah, ai);
      }
    }

    protected internal override void OnConnectionClosed(string x, int ah, string ai)
    {
      if (handler != null) 
      {
        handler.LG(x, ah, ai);
      }
    }

    protected internal override void OnError(string x, int ah, string ai)
    {
      if (handler != null) 
      {
        handler.LU(x, ah, ai);
      }
    }

    public void SendBytes(string x, byte[] ah)
    {
      if (handler != null) 
      {
        handler.yG(x, ah);
      }
    }

    public void SendPayload(string x, byte[] ah)
    {
      if (handler != null) 
      {
        handler.yU(x, ah);
      }
    }

    public void SendResponse(int x, string ah, int ai, string aj, string[] ak, byte[] al)
    {
      if (handler != null) 
      {
        handler.P(x, ah, ai, aj, ak, al);
      }
    }

    protected internal override ConnectionBase CreateConnection(Socket x, string ah) 
    {
      RemoteConnection ai = new RemoteConnection(this, x, ah);
      if (ai.C(verbosity)) 
      {
        Connections.h(ah, ai);
      }
      // The shared id counter is advanced under cvu; a DatabaseException while assigning the id is
      // reported through SendResponse with code 1, and the connection is still returned.
      lock(cvu) 
      {
        try
        {
          ai.j(NextSessionId());
        }
        catch (DatabaseException aj)
        {
          SendResponse(1, ah, 0, ExceptionFormatter.u(aj), null, null);
        }
      }
      return ai; 
    }

    private AccessRule FindRule(string x)
    {
      foreach (AccessRule ah in rules) 
      {
        if (TextComparer.T(x, ah.Name)) 
        {
          return ah;
        }
      }
      return null;
    }

    public AccessRule[] GetAccessRules(string x)
    {
      ItemList<AccessRule> ah = new ItemList<AccessRule>();
      // Returns an empty array when StringSplitter.lt(x) holds; otherwise the rule list is read
      // under cvu.
      if (rules != null && (!StringSplitter.lt(x)))
      {
        lock(cvu) 
        {
          foreach (AccessRule ai in rules)
          {
            // With EnableGrant off, every rule is included; with it on, a rule is included only
            // when HasMember finds x.
            if (!grantEnabled || ai.HasMember(x))
            {
              ah.Add(ai);
            }
          }
        }
      }
      return (AccessRule[]) ah.ToArray(typeof(AccessRule));
    }

    public SessionOptionSet GetSession()
    {
      return session;
    }

    public AccessRule[] GetDefaultHost()
    {
      // Returns a snapshot array, so rules added later do not appear in it.
      ItemList<AccessRule> x = (ItemList<AccessRule>) rules.Clone();
      AccessRule[] ah = new AccessRule[x.dy()];
      for (int ai=0; ai<ah.Length; ai++)
      {
        ah[ai] = x.m(ai);
      }
      return ah;
    }

    public void ValidateCredential(string x, string ah)
    {
      foreach (ServerCredential ai in credentials)
      {
        // Exact, case-sensitive comparison of both fields; with no match, DatabaseException 14 is
        // thrown.
        if (ai.UserName.Equals(x) && ai.Password.Equals(ah))
        {
          return;
        }
      }
      throw new DatabaseException(14, ErrorMessages.aB(x));
    }

    public ServerInfo GetServerInfo()
    {
      return info;
    }

    /// <summary>
    /// Failures are reported through SendResponse with code 1 instead of being thrown, so Activate
    /// goes on to Start even when a step fails.
    /// </summary>
    private void InitializeSession()
    {
      this.session = new SessionOptionSet();
      try
      {
        this.session.Declare("@@SPID", SqlTypeInfo.e);
      }
      catch (DatabaseException x) 
      {
        SendResponse(1, "", 0, ExceptionFormatter.u(x), null, null);
      }
      try 
      {
        SystemFunction.RegisterBuiltins();
      }
      catch (Exception ah) 
      {
        SendResponse(1, "", 0, ExceptionFormatter.u(ah), null, null);
      }
    }

    private short NextSessionId()
    {
      // Ids run from 1 to 65534, because when the counter reaches 65535 it restarts at 1 before
      // use. The cast to short makes values above 32767 negative; 40000, for example, becomes
      // -25536.
      if (nextId == 65535)
      {
        nextId = 1;
      }
      return (short) (0xffff & nextId++);
    }

  }

}
