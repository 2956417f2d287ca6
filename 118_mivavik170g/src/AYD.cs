/*
 * Serves catalog lookups and query execution for one connection. It uses aYr clients from a static
 * aYE pool shared by every instance and keyed by the connection's _userconnection property. Xw
 * must run first: it stores the connection, reads its settings and registers the connection in the
 * pool under that key. Each lookup turns a null catalog into connection.Dk() and an empty database
 * into settings.Q. It then authenticates the pooled client for that database with client.r and
 * asks an aff reader (afY, akN or akr) for the result.
 */
namespace mivavik170g
{
  using System;
  using System.Collections.Generic;

  internal class aYD : kD
  {
    private GX connection;

    private aTm settings;

    private string connectionKey;

    public override void Xw(GX b)
    {
      this.connection = b;
      this.settings = aTm.K(this.connection);
      this.connectionKey = this.connection.Dl("_userconnection");
      aYD.pool.g(this.connectionKey, b);
      if (this.connection is YT)
      {
        base.Xw(b);
      }
    }

    public override string[] XX()
    {
      // An explicit cast, so a connection that is not a YT throws InvalidCastException.
      string[] b = ((YT)this.connection).m();
      return b;
    }

    public override PO[] XM(string b)
    {
      if (null == b)
      {
        b = this.connection.Dk();
      }
      // With a default database set, the answer is that one database and the server is not asked.
      // Otherwise the client is authenticated against aYZ.C and afY lists the databases.
      if (!XE.kD(this.settings.Q))
      {
        PO[] databases = new PO[1];
        PO database = new PO(b, this.settings.Q, null);
        databases[0] = database;
        PO[] result = databases;
        return result;
      }
      aYr client = aYD.pool.J(this.connectionKey);
      client.r(aYZ.C);
      aff aff = new afY(client, b);
      PO[] result2 = aff.m();
      return result2;
    }

    public override Pv[] j(string b, string c, string d)
    {
      if (null == b)
      {
        b = this.connection.Dk();
      }
      if (XE.kD(c))
      {
        c = this.settings.Q;
      }
      aYr client = aYD.pool.J(this.connectionKey);
      // Still no database: every database from XM is authenticated in turn, and their tables are
      // gathered into one array in XM's order.
      if (XE.kD(c))
      {
        PO[] databases = this.XM(b);
        List<Pv> list = new List<Pv>();
        int i = 0;
        for (int num = databases.Length; i < num; i++)
        {
          PO pO = databases[i];
          client.r(pO.p());
          aff aff = new afY(client, b);
          Pv[] array = aff.n(pO.p());
          for (int j = 0; j < array.Length; j++)
          {
            Pv item = array[j];
            list.Add(item);
          }
        }
        Pv[] result = list.ToArray();
        return result;
      }
      client.r(c);
      aff aff2 = new afY(client, b);
      Pv[] result3 = aff2.n(c);
      return result3;
    }

    public override Pv[] R(string b, string c, string d)
    {
      if (null == b)
      {
        b = this.connection.Dk();
      }
      if (XE.kD(c))
      {
        c = this.settings.Q;
      }
      aYr client = aYD.pool.J(this.connectionKey);
      client.r(c);
      aff aff = new akN(client, b);
      Pv[] result = aff.RB(c);
      return result;
    }

    public override Pm[] G(string b, string c, string d)
    {
      if (null == b)
      {
        b = this.connection.Dk();
      }
      if (XE.kD(c))
      {
        c = this.settings.Q;
      }
      aYr client = aYD.pool.J(this.connectionKey);
      client.r(c);
      // Reader choice: akr when akD.g finds a pipeline for d, akN when d matches a name returned
      // by ON, and afY otherwise. An exception from ON also leads to afY.
      akD pipeline = akD.g(new vY(d), this.connection);
      aff aff;
      if (pipeline != null)
      {
        aff = new akr(client, b);
      }
      else
      {
        bool flag = false;
        try
        {
          Pv[] array = this.connection.ON(b, c, null);
          for (int i = 0; i < array.Length; i++)
          {
            Pv pv = array[i];
            if (XE.ca(pv.J(), d))
            {
              flag = true;
              break;
            }
          }
        }
        catch (System.Exception)
        {
        }
        if (flag)
        {
          aff = new akN(client, b);
        }
        else
        {
          aff = new afY(client, b);
        }
      }
      Pm[] array2 = aff.Vc(c, d);
      // base.G runs after the columns are read; the array returned is the one from Vc.
      base.G(b, c, d);
      Pm[] result = array2;
      return result;
    }

    public override Pb[] B(string b, string c, string d)
    {
      throw new DL("Get_indexes is not supported.");
    }

    public override PN[] H(string b, string c, string d)
    {
      if (null == b)
      {
        b = this.connection.Dk();
      }
      if (XE.kD(c))
      {
        c = this.settings.Q;
      }
      aYr client = aYD.pool.J(this.connectionKey);
      client.r(c);
      aff aff = new afY(client, b);
      PN[] result = aff.v(c);
      return result;
    }

    public override PS[] U(string b, string c, string d)
    {
      if (null == b)
      {
        b = this.connection.Dk();
      }
      if (XE.kD(c))
      {
        c = this.settings.Q;
      }
      aYr client = aYD.pool.J(this.connectionKey);
      client.r(c);
      aff aff = new afY(client, b);
      PS[] result = aff.g(c, d);
      return result;
    }

    public override GY Xf(PJ b)
    {
      GY result = null;
      return result;
    }

    /// <summary>
    /// The database comes from the query's table when it names one, else from settings.Q. An HE
    /// during authentication is reported as a missing database. Three paths follow: aqT when b.m()
    /// has entries and the query has a table; a table query, using aqY when akD.g finds a pipeline
    /// and otherwise aqf with d equal to 16 as a flag; or the query text parsed by akH as a shell
    /// command.
    /// </summary>
    public override GY k(PJ b, PD c, int d)
    {
      IL query = b.L();
      vY table = null;
      if (null != query.o())
      {
        table = query.o().Tl();
      }
      string text;
      if (null != table && null != table.v())
      {
        text = table.v();
      }
      else
      {
        text = this.settings.Q;
      }
      aYr client = aYD.pool.J(this.connectionKey);
      try
      {
        client.r(text);
      }
      catch (HE)
      {
        throw aYP.o("executeQuery", "The database '{0}' doesn't exist.", text);
      }
      aqG executor;
      GY result;
      if (null != b.m() && b.m().e() > 0 && null != query.o())
      {
        executor = new aqT(this.connection, client, b, c);
        result = executor.GG().GR();
      }
      else if (null != table)
      {
        akD pipeline = akD.g(table, this.connection);
        if (null != pipeline)
        {
          executor = new aqY(this.connection, client, query.o(), c);
        }
        else
        {
          executor = new aqf(this.connection, client, query.o(), c, d == 16);
        }
        result = executor.GG().GR();
      }
      else
      {
        akH parser = new akH(query.J());
        try
        {
          parser.A();
        }
        catch (System.Exception ex)
        {
          throw aYP.o("executeQuery", "Unable to parse the shell command, {0}, {1}.", query.J(), XE.QA(ex));
        }
        // More than one entry in parser.F().m() sends the command to aqY; otherwise it goes to
        // aqf.
        if (parser.F().m().W() > 1)
        {
          executor = new aqY(this.connection, client, parser.F(), null);
        }
        else
        {
          executor = new aqf(this.connection, client, parser.F(), null, false);
        }
        aTY aTY = executor.GG();
        // Only this path checks GG for null: the query is logged as unsupported at level 0 and an
        // empty aqO is returned.
        if (null != aTY)
        {
          result = aTY.GR();
        }
        else
        {
          client.Vz(aYP.L("The query '{0}' is not supported.", query.J()), 0);
          result = new aqO();
        }
      }
      return result;
    }

    /// <summary>
    /// Builds and opens a new aYr, taking its logger from connection.Dw(), then authenticates
    /// settings.Q. It closes the client at once when no default database is set, and also when HE
    /// is thrown, before reporting the database as missing.
    /// </summary>
    public override void XD()
    {
      aYr client = new aYr(this.connection.Dw(), this.settings, this.connectionKey);
      client.A();
      if (XE.kD(this.settings.Q))
      {
        client.x();
        return;
      }
      try
      {
        client.r(this.settings.Q);
      }
      catch (HE)
      {
        client.x();
        throw aYP.o("executeQuery", "The database '{0}' doesn't exist.", this.settings.Q);
      }
    }

    public override void XQ()
    {
      // Looks up the pooled client for this key; the returned client is not used.
      aYD.pool.J(this.connectionKey);
      if (this.connection is YT)
      {
        base.XQ();
      }
    }

    public override void XV()
    {
      aYD.pool.t(this.connectionKey);
    }

    public override mk Oz()
    {
      mk result = null;
      return result;
    }

    public override void XI(mq t)
    {
    }

    public override mq Oy()
    {
      mq result = null;
      return result;
    }

    /// <summary>
    /// Static, so one pool serves every aYD; entries are told apart by connectionKey.
    /// </summary>
    private static aYE pool = new aYE();
  }
}
