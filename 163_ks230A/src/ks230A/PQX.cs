using System;

namespace ks230A {
  /// <summary>
  /// A function call. The clone gets a copy of the name and the arguments, so changing one does not
  /// affect the other.
  /// </summary>
  public class PQX : PbQ, Pbo {
    /// <summary>
    /// The function alias.
    /// </summary>
    private readonly System.String m_alias;

    /// <summary>
    /// The function name.
    /// </summary>
    private readonly PjN<System.String> m_name;

    /// <summary>
    /// The argument vector.
    /// </summary>
    private readonly PdC m_arguments;

    /// <summary>
    /// Specifies whether or not the function is aggregate.
    /// </summary>
    private readonly System.Boolean m_aggregate;
    public PQX(System.String alias,
               PjN<System.String> name,
               PdC arguments,
               System.Boolean aggregate) {
      m_alias = alias;
      m_name = name;
      m_arguments = arguments;
      m_aggregate = aggregate;
    }

    private PQX(PQX p) {
      m_alias = p.l();
      m_aggregate = p.k();
      // Throws if the name or arguments are null.
      m_name = (PjN<System.String>)p.X().Clone();
      m_arguments = (PdC)p.R().AD();
    }

    /// <summary>
    /// Returns the argument vector.
    /// </summary>
    /// <returns>
    /// the argument vector.
    /// </returns>
    public PdC R() {
      return m_arguments;
    }

    /// <summary>
    /// Returns the function alias.
    /// </summary>
    /// <returns>
    /// the function alias.
    /// </returns>
    public System.String l() {
      return m_alias;
    }

    /// <summary>
    /// Returns the function name.
    /// </summary>
    /// <returns>
    /// the function name.
    /// </returns>
    public PjN<System.String> X() {
      return m_name;
    }

    /// <summary>
    /// Accepts a clause.
    /// </summary>
    /// <param name="c">
    /// a clause.
    /// </param>
    public void JB(Pbd c) {
      c.JZ(this);
    }

    /// <summary>
    /// Make a clone of this instance.
    /// </summary>
    /// <returns>
    /// a clone.
    /// </returns>
    public System.Object AD() {
      System.Object l_obj = new PQX(this);
      return l_obj;
    }

    /// <summary>
    /// Determined whether or not the function is aggregate.
    /// </summary>
    /// <returns>
    /// true if the function is aggregate.
    /// </returns>
    public System.Boolean k() {
      return m_aggregate;
    }
  }
} // !ks230A
