/*
 * Wraps a WSp engine created with this object and an owner, and forwards each public call to one
 * engine method. The methods that catch errors rethrow an Adl as a WXB built from it, while i, b,
 * A and w call the engine without that conversion. oo passes a code and message on to the optional
 * SkV handler.
 */
using System;
using rxo220u;

namespace rxo220u {
  internal class WXd : WSB, IDisposable {

    public WXd() : this(null) {
    }

    public WXd(SkV handler) : this(handler, null) {
    }

    private WSp engine = null;
    private SkV handler = null;

    /// <summary>
    /// If creating WSp throws an Adl, the exception is discarded and engine stays null; when no
    /// owner is given, the wrapper itself is passed as owner.
    /// </summary>
    public WXd (SkV handler, object owner) {
      this.handler = handler;

      try {
        engine = new WSp(this, owner == null ? this : owner);
      } catch (Adl) {
      }
    }

    /// <summary>
    /// Once engine is null, the forwarding methods have no target, so the object cannot be used
    /// after Dispose.
    /// </summary>
    public void Dispose() {
      if (engine != null) {
        engine = null;
      }
    }

    public String i()
    {
      String result = engine.q();
      return result;
    }

    public String b()
    {
      String result = engine.U();
      return result;
    }

    public int A()
    {
      int result = engine.l();
      return result;
    }

    public int w()
    {
      int result = engine.C();
      return result;
    }

    public void j()
    {
      try
      {
        engine.R();
      }
      catch (Adl ex)
      {
        throw new WXB(ex);
      }
    }

    public String m(String value)
    {
      try
      {
        return engine.U(value);
      }
      catch (Adl ex)
      {
        throw new WXB(ex);
      }
    }

    public string n()
    {
      try
      {
        return engine.f();
      }
      catch (Adl ex)
      {
        throw new WXB(ex);
      }
    }

    public string n(int index)
    {
      try
      {
        return engine.R(index);
      }
      catch (Adl ex)
      {
        throw new WXB(ex);
      }
    }

    public void G(string value)
    {
      try
      {
        engine.G(value);
      }
      catch (Adl ex)
      {
        throw new WXB(ex);
      }
    }

    public bool l()
    {
      try
      {
        return engine.j();
      }
      catch (Adl ex)
      {
        throw new WXB(ex);
      }
    }

    public void C(string value)
    {
      try
      {
        engine.C(value);
      }
      catch (Adl ex)
      {
        throw new WXB(ex);
      }
    }

    /// <summary>
    /// The stream is cast to cIZ, so any other kind of Stream throws InvalidCastException before
    /// the engine sees it.
    /// </summary>
    public void T(System.IO.Stream stream)
    {
      try
      {
        engine.d((cIZ)stream);
      }
      catch (Adl ex)
      {
        throw new WXB(ex);
      }
    }

    /// <summary>
    /// Does nothing when there is no handler; it is virtual, so a subclass may override it.
    /// </summary>
    public virtual void oo(int code, string message) {
      if (handler != null) {
        handler.eP(code, message);
      }
    }
  }
}
