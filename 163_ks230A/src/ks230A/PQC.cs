/*
 * Models a binary AND/OR node over two Pot operands that can be partly evaluated in advance. AB
 * decides whether the result is already known, either because both sides are evaluatable or
 * because one evaluatable side settles it alone. AZ then gives a boolean Pdz or the empty holder
 * from Pdz.n(). TG negates the tree in place, JB walks nested nodes for a Pbd visitor, and AD
 * copies the node.
 */
using System;

namespace ks230A {
  internal sealed class PQC : PQl {
    private PNy m_operator;

    private readonly Pot m_left;
    private readonly Pot m_right;
    public PQC(Pot l, PNy op, Pot r) {
      m_left = l;
      m_operator = op;
      m_right = r;
    }

    public override System.Boolean AB() {
      System.Boolean evaluatable = false;

      // A null operand leaves the node unevaluatable.
      if ((null != m_left) && (null != m_right)) {
        if ((true == m_right.AB()) && (true == m_left.AB())) {
          evaluatable = true;
        } else if (true == m_right.AB()) {
          if (PNy.AND == C()) {
            evaluatable = IsFalse(m_right);
          } else if (PNy.OR == C()) {
            evaluatable = IsTrue(m_right);
          }
        } else if (true == m_left.AB()) {
          if (PNy.AND == C()) {
            evaluatable = IsFalse(m_left);
          } else if (PNy.OR == C()) {
            evaluatable = IsTrue(m_left);
          }
        }
      }

      return evaluatable;
    }

    public override Pdz AZ() {
      Pdz l_trueDvh, l_falseDvh, l_dvh;

      if (true == AB()) {
        l_trueDvh = new Pdz(PwP.BOOLEAN, "TRUE");
        l_falseDvh = new Pdz(PwP.BOOLEAN, "FALSE");

        // Example: left unevaluatable and right FALSE under AND gives FALSE; under OR, a TRUE left
        // gives TRUE and the unknown right is ignored.
        if (PNy.AND == m_operator) {
          if ((((m_left.AB() == true) && (IsFalse(m_left)))) || (((m_right.AB() ==
              true) && (IsFalse(m_right))))) {
            l_dvh = l_falseDvh;
          } else if ((((m_left.AB() == true) && (IsTrue(m_left)))) && (((m_right.AB() ==
              true) && (IsTrue(m_right))))) {
            l_dvh = l_trueDvh;
          } else {
            l_dvh = Pdz.n();
          }
        } else if (PNy.OR == m_operator) {
          if ((((m_left.AB() == true) && (IsTrue(m_left)))) || (((m_right.AB() ==
              true) && (IsTrue(m_right))))) {
            l_dvh = l_trueDvh;
          } else {
            l_dvh = l_falseDvh;
          }
        } else {
          l_dvh = l_falseDvh;
        }
      } else {
        l_dvh = Pdz.n();
      }

      return l_dvh;
    }

    public override System.Boolean TM() {
      System.Boolean m_isNot = false;

      return m_isNot;
    }

    /// <summary>
    /// Negation is passed to both sides, and AND and OR are swapped.
    /// </summary>
    public override void TG() {
      // Any operator other than AND or OR is left unchanged.
      if (PNy.AND == m_operator) {
        m_operator = PNy.OR;
      } else if (PNy.OR == m_operator) {
        m_operator = PNy.AND;
      }

      // Operands that are not PQl are not negated.
      if (m_left is PQl) {
        ((PQl)m_left).TG();
      }

      if (m_right is PQl) {
        ((PQl)m_right).TG();
      }
    }

    public Pot v() {
      Pot l = m_left;
      return l;
    }

    public Pot q() {
      Pot r = m_right;
      return r;
    }

    public PNy C() {
      PNy x = m_operator;
      return x;
    }

    public override void JB(Pbd c) {
      Pot l = v();
      Pot r = q();

      // Nested PQC nodes are recursed into, so only leaf PQl operands reach the visitor's JZ.
      if (l is PQC) {
        ((PQC)l).JB(c);
      } else if (l is PQl) {
        c.JZ((PQl)l);
      }

      if (r is PQC) {
        ((PQC)r).JB(c);
      } else if (r is PQl) {
        c.JZ((PQl)r);
      }
    }

    public override System.Object AD() {
      Pot l = v();
      Pot r = q();
      System.Object j_obj;

      // Only PQl operands go through their own AD; other operands enter the new node as the same
      // references.
      if (l is PQl) {
        l = (Pot)((PQl)l).AD();
      }

      if (r is PQl) {
        r = (Pot)((PQl)r).AD();
      }

      j_obj = new PQC(l, C(), r);
      return j_obj;
    }

    private static System.Boolean IsFalse(Pot c) {
      System.Boolean l_res = false;

      // An exception, a null holder or a non-boolean type all yield false, so IsFalse and IsTrue
      // can both be false for one operand.
      try {
        Pdz dvh = c.AZ();

        if (null != dvh) {
          if (PwP.BOOLEAN == dvh.l()) {
            l_res = !((System.Boolean)dvh.P(true));
          }
        }
      } catch (System.Exception) {
        // Do nothing.
      }

      return l_res;
    }

    private static System.Boolean IsTrue(Pot c) {
      System.Boolean l_res = false;

      try {
        Pdz dvh = c.AZ();

        if (null != dvh) {
          if (PwP.BOOLEAN == dvh.l()) {
            l_res = (System.Boolean)dvh.P(false);
          }
        }
      } catch (System.Exception) {
        // Do nothing.
      }

      return l_res;
    }
  } // !PQC
} // !ks230A
