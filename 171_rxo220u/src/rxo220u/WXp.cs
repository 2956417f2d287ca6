/*
 * Wraps a WSA engine created with this object and an owner, and forwards each public method to one
 * engine method; most of them rethrow an Adl as a WXB built from it. The constructor also calls
 * engine.p(0) and engine.d(""), and Dispose calls engine.h() before dropping the engine. ss and HH
 * relay to the current Skl handler, which K can replace at any time.
 */
using System;
using rxo220u;

namespace rxo220u {
  internal class WXp : Wcl, IDisposable {

    public WXp() : this(null) {
    }

    public WXp(Skl handler) : this(handler, null) {
    }

    private WSA engine = null;
    private Skl handler = null;

    /// <summary>
    /// If creating or initialising WSA throws an Adl, the exception is discarded; engine stays null
    /// when creation itself fails. With no owner given, the wrapper passes itself as owner.
    /// </summary>
    public WXp (Skl handler, object owner) {
      this.handler = handler;

      try {
        engine = new WSA(this, owner == null ? this : owner);
        engine.p(0);
        engine.d("");
      } catch (Adl) {
      }
    }

    /// <summary>
    /// engine.h() runs only once, because engine is cleared afterwards and a second Dispose skips
    /// it.
    /// </summary>
    public void Dispose() {
      if (engine != null) {
        engine.h();

        engine = null;
      }
    }

    public void K(Skl handler) {
      this.handler = handler;
    }

    /// <summary>
    /// f, V, j, h, K, d() and A() call the engine directly, so an Adl thrown from them reaches the
    /// caller unconverted.
    /// </summary>
    public string f()
    {
      String result = engine.q();
      return result;
    }

    /// <summary>
    /// Only an Adl is converted, and it is kept as the inner exception through WXB(Adl); other
    /// exceptions pass through unchanged.
    /// </summary>
    public void m(string value)
    {
      try
      {
        engine.h(value);
      }
      catch (Adl ex)
      {
        throw new WXB(ex);
      }
    }

    public int V()
    {
      int result = engine.E();
      return result;
    }

    /// <summary>
    /// Forwards to the same engine.p call that the constructor makes with 0.
    /// </summary>
    public void w(int value)
    {
      try
      {
        engine.p(value);
      }
      catch (Adl ex)
      {
        throw new WXB(ex);
      }
    }

    public string j()
    {
      String result = engine.O();
      return result;
    }

    public void x(string value)
    {
      try
      {
        engine.T(value);
      }
      catch (Adl ex)
      {
        throw new WXB(ex);
      }
    }

    public void E(bool value)
    {
      try
      {
        engine.b(value);
      }
      catch (Adl ex)
      {
        throw new WXB(ex);
      }
    }

    public int h()
    {
      int result = engine.x();
      return result;
    }

    public int K()
    {
      int result = engine.C();
      return result;
    }

    public void T(int value)
    {
      try
      {
        engine.Y(value);
      }
      catch (Adl ex)
      {
        throw new WXB(ex);
      }
    }

    public String d()
    {
      String result = engine.w();
      return result;
    }

    public void d(String value)
    {
      try
      {
        engine.l(value);
      }
      catch (Adl ex)
      {
        throw new WXB(ex);
      }
    }

    public bool A()
    {
      bool result = engine.V();
      return result;
    }

    public string U(string value)
    {
      try
      {
        return engine.i(value);
      }
      catch (Adl ex)
      {
        throw new WXB(ex);
      }
    }

    public void f(int first, int second)
    {
      try
      {
        engine.U(first, second);
      }
      catch (Adl ex)
      {
        throw new WXB(ex);
      }
    }

    public void A(int first, int second)
    {
      try
      {
        engine.K(first, second);
      }
      catch (Adl ex)
      {
        throw new WXB(ex);
      }
    }

    public void R()
    {
      try
      {
        engine.S();
      }
      catch (Adl ex)
      {
        throw new WXB(ex);
      }
    }

    public string m()
    {
      try
      {
        return engine.b();
      }
      catch (Adl ex)
      {
        throw new WXB(ex);
      }
    }

    public int A(int value)
    {
      try
      {
        return engine.R(value);
      }
      catch (Adl ex)
      {
        throw new WXB(ex);
      }
    }

    public void G(int first, int second)
    {
      try
      {
        engine.i(first, second);
      }
      catch (Adl ex)
      {
        throw new WXB(ex);
      }
    }

    public void S(int first, int second)
    {
      try
      {
        engine.b(first, second);
      }
      catch (Adl ex)
      {
        throw new WXB(ex);
      }
    }

    public void Y(int value)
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

    public void mK(string value)
    {
      try
      {
        engine.E(value);
      }
      catch (Adl ex)
      {
        throw new WXB(ex);
      }
    }

    public void z()
    {
      try
      {
        engine.A();
      }
      catch (Adl ex)
      {
        throw new WXB(ex);
      }
    }

    public void mm(string value)
    {
      try
      {
        engine.w(value);
      }
      catch (Adl ex)
      {
        throw new WXB(ex);
      }
    }

    public void G(int first, int second, int third, int fourth)
    {
      try
      {
        engine.w(first, second, third, fourth);
      }
      catch (Adl ex)
      {
        throw new WXB(ex);
      }
    }

    public void Y(int index, string value)
    {
      try
      {
        engine.E(index, value);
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
    public void mF(System.IO.Stream stream)
    {
      try
      {
        engine.x((cIZ)stream);
      }
      catch (Adl ex)
      {
        throw new WXB(ex);
      }
    }

    /// <summary>
    /// Both callbacks do nothing while no handler is set; they are virtual, so a subclass may
    /// override them.
    /// </summary>
    public virtual void ss(int code, string message) {
      if (handler != null) {
        handler.et(code, message);
      }
    }

    /// <summary>
    /// The values array is passed to the handler as given.
    /// </summary>
    public virtual void HH (string first, string second, string[] values) {
      if (handler != null) {
        handler.HW (first, second, values);
      }
    }
  }
}
