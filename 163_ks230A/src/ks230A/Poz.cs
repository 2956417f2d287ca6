/*
 * Holds a Pzi value that is read with l and replaced with R, beside public string and flag fields.
 */
using System;

namespace ks230A {
  public class Poz {
    private Pzi m_value;

    public System.String H;
    public System.String O;
    public System.String bzk = "";
    public System.Boolean p = true;

    public Poz(Pzi value) {
      m_value = value;
    }

    public Pzi l() {
      return m_value;
    }

    public void R(Pzi value) {
      m_value = value;
    }
  } // !Poz
} // !ks230A
