/*
 * aYr opens an akL transport configured from the aTm settings, reads the server version, numbers
 * requests and authenticates databases. A must run before r, because A stores the version in
 * settings.E and r uses it to pick a mechanism. Authenticated databases are cached, so each is
 * authenticated once per client. aYk only holds four integers, of which n and A return the first
 * and third.
 */
namespace mivavik170g
{
  internal class aYk
  {
    public aYk(int b, int c, int d, int e)
    {
      this.first = b;
      this.second = c;
      this.third = d;
      this.fourth = e;
    }

    public int n()
    {
      int result = this.first;
      return result;
    }

    public int A()
    {
      int result = this.third;
      return result;
    }

    private int first;

    private int second;

    private int third;

    private int fourth;
  }

  internal sealed class aYr : aYb
  {
    public aYr(kE q, aTm p, string a)
    {
      this.settings = p;
      this.authenticated = new CfE<string>();
      this.requestId = 0;
      this.responses = new aqu();
      this.opened = false;
      this.name = a;
      this.logger = q;
    }

    private CfE<string> authenticated;

    private akL transport;

    private kE logger;

    private int requestId;

    private readonly aqu responses;

    private readonly aTm settings;

    private bool opened;

    private readonly string name;

    /// <summary>
    /// Builds a new transport from the settings. settings.R selects W("AUTOMATIC") over W("NONE"),
    /// and o is called only when settings.P is set. Under settings.y, the type names none, tunnel,
    /// socks4 and socks5 map to 0 through 3; any other name leaves VA uncalled.
    /// </summary>
    private void ConfigureTransport()
    {
      this.transport = new akL(this.settings.T, this.settings.k);
      this.transport.p(false);
      this.transport.A(this.settings.v);
      if (this.settings.R)
      {
        if (!XE.kD(this.settings.P))
        {
          this.transport.o(this.settings.f, this.settings.P, this.settings.U, this.settings.B);
        }
        this.transport.F(this.settings.o);
        this.transport.W("AUTOMATIC");
      }
      else
      {
        this.transport.W("NONE");
      }
      if (!XE.kD(this.settings.y))
      {
        this.transport.u(this.settings.y);
        this.transport.x(this.settings.byd);
        if (!XE.kD(this.settings.d))
        {
          this.transport.e(this.settings.d);
          this.transport.Vp(this.settings.X);
        }
        string proxyType = this.settings.n;
        if (CSP.Y(proxyType, "none"))
        {
          this.transport.VA(0);
        }
        else if (CSP.Y(proxyType, "tunnel"))
        {
          this.transport.VA(1);
        }
        else if (CSP.Y(proxyType, "socks4"))
        {
          this.transport.VA(2);
        }
        else if (CSP.Y(proxyType, "socks5"))
        {
          this.transport.VA(3);
        }
      }
      this.transport.n(this.name);
      this.transport.q(this.logger);
    }

    public void A()
    {
      this.ConfigureTransport();
      // One retry: when m() fails, VF(true) is set and m() is tried again before the error.
      if (!this.transport.m())
      {
        this.transport.VF(true);
        if (!this.transport.m())
        {
          throw aYP.o("open", "The connection fails.");
        }
      }
      // The response collection is attached before LoadServerVersion sends the first command.
      this.transport.s(this.responses);
      this.LoadServerVersion();
      this.opened = true;
    }

    public void x()
    {
      // x works before A as well, since the transport is checked for null.
      if (null != this.transport)
      {
        this.transport.s();
      }
      this.opened = false;
    }

    public bool r()
    {
      bool result = this.opened;
      return result;
    }

    public void Vz(string a, int c)
    {
      string text = "Connection: " + this.name;
      if (null != this.logger)
      {
        this.logger.Oa(c, text, a);
      }
    }

    /// <summary>
    /// Returns the current id, then advances it. Reaching int.MaxValue resets it to 0, so once
    /// 2147483646 is handed out the next id is 0.
    /// </summary>
    public int v()
    {
      int num = this.requestId;
      this.requestId++;
      if (this.requestId == 2147483647)
      {
        this.requestId = 0;
      }
      int result = num;
      return result;
    }

    public void L(byte[] a)
    {
      this.transport.b(a);
    }

    public aqu b()
    {
      aqu result = this.responses;
      return result;
    }

    /// <summary>
    /// Queries the version on settings.j, else settings.Q, else aYZ.C. The first column of the
    /// reply, read as a string, becomes settings.E, and GX runs only after it is read.
    /// </summary>
    private void LoadServerVersion()
    {
      string text;
      if (XE.kD(this.settings.j))
      {
        text = this.settings.Q;
      }
      else
      {
        text = this.settings.j;
      }
      if (XE.kD(text))
      {
        text = aYZ.C;
      }
      byte[] payload = aYZ.t();
      aqI request = new aqI(text, aYZ.W, this.settings.D);
      request.m = - 1;
      aqr versionColumn = aqr.A("version", "version");
      request.byz = payload;
      aqJ command = new aqJ(this, request, new aqL(this.settings, versionColumn));
      command.GN();
      string version = (string) command.RU(0);
      this.settings.E = new aTG(version);
      command.GX();
    }

    private bool IsAuthenticated(string a)
    {
      bool result = false;
      for (int i = 0; i < this.authenticated.W(); i++)
      {
        if (XE.ca(this.authenticated.TU(i), a))
        {
          result = true;
          break;
        }
      }
      return result;
    }

    /// <summary>
    /// Authenticates a, or settings.j when that is set. Nothing happens when settings.C is empty or
    /// the database is already cached.
    /// </summary>
    public void r(string a)
    {
      if (XE.kD(this.settings.C))
      {
        return;
      }
      if (this.IsAuthenticated(a))
      {
        return;
      }
      string text;
      if (XE.kD(this.settings.j))
      {
        text = a;
      }
      else
      {
        text = this.settings.j;
        if (this.IsAuthenticated(text))
        {
          return;
        }
      }
      bool success = false;
      CJC cJC = new CJC();
      afC authenticator;
      // With no mechanism set, or NONE, servers at or above aTG.O try SCRAM-SHA-1 and fall back to
      // MONGODB-CR; older servers use MONGODB-CR. A named mechanism is used as given. cJC gathers
      // messages from every attempt, and the error names a even when settings.j was the database
      // tried.
      if (XE.kD(this.settings.g) || XE.ca("NONE", this.settings.g))
      {
        if (this.settings.E.u >= aTG.O.u)
        {
          authenticator = afC.h(this, "SCRAM-SHA-1");
          success = authenticator.Vf(text, cJC);
          if (!success)
          {
            authenticator = afC.h(this, "MONGODB-CR");
          }
        }
        else
        {
          authenticator = afC.h(this, "MONGODB-CR");
        }
      }
      else
      {
        authenticator = afC.h(this, this.settings.g);
      }
      if (!success)
      {
        success = authenticator.Vf(text, cJC);
      }
      if (success)
      {
        // The cache holds the database actually authenticated, so with settings.j set, later calls
        // for any name return at the second check.
        this.authenticated.Add(text);
      }
      else
      {
        this.Vz(cJC.ToString(), 0);
        throw aYP.o("authDatabase", "Failed to authenticate database '{0}', {1}.", a, cJC.ToString());
      }
    }

    public aTm u()
    {
      aTm result = this.settings;
      return result;
    }
  }
}
