using System;

namespace ks230A {
  /// <summary>
  /// Base for column-like expressions. Name and alias are fixed at construction; only the cursor
  /// declaration can change afterwards.
  /// </summary>
  public abstract class Por : Pot, PbQ {
    private readonly System.String m_name;
    private readonly System.String m_alias;
    private Poz m_cursorDeclaration = null;

    public abstract System.Boolean Equals(System.String alias);

    protected Por(System.String name, System.String alias) {
      m_name = name;
      m_alias = alias;
    }

    /// <summary>
    /// Returns the column name.
    /// </summary>
    /// <returns>
    /// the column name.
    /// </returns>
    public virtual System.String X() {
      System.String l_name = m_name;
      return l_name;
    }

    /// <summary>
    /// Returns the alias.
    /// </summary>
    /// <returns>
    /// the alias.
    /// </returns>
    public virtual System.String k() {
      System.String l_alias = m_alias;
      return l_alias;
    }

    /// <summary>
    /// Returns the table reference on which the column is defined.
    /// </summary>
    /// <returns>
    /// the tabler reference or null if there is no table reference.
    /// </returns>
    public virtual PdM TL() {
      PdM l_table = null;
      return l_table;
    }

    /// <summary>
    /// Returns the schema on which the column is defined.
    /// </summary>
    /// <returns>
    /// the schema or null if there is no table reference.
    /// </returns>
    public System.String y() {
      // Null when there is no table reference, so the base class, whose TL is always null, always
      // returns null here.
      PdM l_table = TL();
      System.String l_schema;

      if (null != l_table) {
        l_schema = l_table.y();
      } else {
        l_schema = null;
      }

      return l_schema;
    }

    /// <summary>
    /// Returns the fully qualified table name on which the column is
    /// defined.
    /// </summary>
    /// <returns>
    /// the fully qualified table name or null.
    /// </returns>
    public System.String g() {
      // Builds "table.column", for example W() of "T1" and column "ID" give "T1.ID". The dot is
      // added only when the buffer already holds something, so with no table the result is just
      // the column.
      lly l_buf = new lly();
      PdM l_table = TL();
      System.String l_tableName;

      if (null != l_table) {
        l_buf.ff(l_table.W());
      }

      if (l_buf.v() > 0) {
        l_buf.ff(".");
      }

      // The name wins over the alias; if both are null the result is the table part alone,
      // possibly with a trailing dot, or an empty string.
      if (null != X()) {
        l_buf.ff(X());
      } else if (null != k()) {
        l_buf.ff(k());
      }

      l_tableName = l_buf.ToString();

      return l_tableName;
    }

    /// <summary>
    /// Returns the parent object or null if there isn't a parent object.
    /// </summary>
    /// <returns>
    /// the parent object or null.
    /// </returns>
    public virtual Pot Tc() {
      Pot l_pot = null;
      return l_pot;
    }

    /// <summary>
    /// Indicates whether or not this is an aggregate function.
    /// </summary>
    /// <returns>
    /// true if this is an aggregate function.
    /// </returns>
    public virtual System.Boolean Tu() {
      System.Boolean l_isAggrFunc = false;
      return l_isAggrFunc;
    }

    /// <summary>
    /// Indicates whether or not all columns have been retrieved.
    /// </summary>
    /// <returns>
    /// true if all columns have been retrieved.
    /// </returns>
    public virtual System.Boolean TS() {
      System.Boolean l_getAll = true;
      return l_getAll;
    }

    /// <summary>
    /// Returns a data value holder.
    /// </summary>
    /// <returns>
    /// a data value holder.
    /// </returns>
    public virtual Pdz U() {
      // Without a parent the column has no value of its own, so the empty holder from Pdz.n() is
      // returned.
      Pot l_parent = Tc();
      Pdz l_dvh;

      if (l_parent != null) {
        l_dvh = l_parent.AZ();
      } else {
        l_dvh = Pdz.n();
      }

      return l_dvh;
    }

    /// <summary>
    /// Returns the left expression or null if there isn't a left
    /// expression.
    /// </summary>
    /// <returns>
    /// the left expression or null.
    /// </returns>
    public virtual Pot Tx() {
      return null;
    }

    /// <summary>
    /// Indicates whether or not the column is aliased.
    /// </summary>
    /// <returns>
    /// true if the column is aliased.
    /// </returns>
    public virtual System.Boolean Tr() {
      System.Boolean l_aliased = false;

      // A column counts as aliased only when both name and alias are set and differ; a null on
      // either side means not aliased.
      if ((null != X()) && (null != k())) {
        if (X().Equals(k())) {
          l_aliased = false;
        } else {
          l_aliased = true;
        }
      }

      return l_aliased;
    }

    /// <summary>
    /// Returns the cursor declaration.
    /// </summary>
    /// <returns>
    /// the cursor declaration.
    /// </returns>
    public Poz E() {
      return m_cursorDeclaration;
    }

    /// <summary>
    /// Sets the cursor declaration.
    /// </summary>
    /// <param name="cd">
    /// the cursor declaration.
    /// </param>
    public void E(Poz cd) {
      m_cursorDeclaration = cd;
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
    /// Only the cursor declaration is copied; name and alias are readonly and already set by the
    /// constructor of the copy.
    /// </summary>
    protected override void IM(Pot p) {
      // Throws InvalidCastException if p is not a Por.
      Por cc = (Por)p;

      m_cursorDeclaration = cc.m_cursorDeclaration;
    }
  } // !Por
} // !ks230A
