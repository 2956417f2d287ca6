/*
 * Tokenizes a type string for a caller that reads it in order: n yields the next token, Q demands
 * that it equal s, and B returns the whole text.
 */
using System;

namespace fi240Q {
  class CCO {
    private string m_text;
    private int m_pos;
    public CCO(string s) {
      m_text = s;
      m_pos = 0;
    }
    public void Q(string s) {
      if(!hdP.C(s,n())) {
        throw new tW("","Expected " + s + " but statement ended prematurely.");
      }
    }
    /// <summary>
    /// Each of &lt; , : &gt; ( ) is a token on its own and ends any text gathered so far; that text
    /// is trimmed, and null marks the end.
    /// </summary>
    public string n() {
      hdR sb=new hdR();
      char c=' ';
      while(m_pos<m_text.Length) {
        c=m_text[m_pos];
        if(c=='<' || c==',' || c==':' || c=='>' || c=='(' || c==')') {
          if(sb.o()==0) {
            m_pos++;
            return ""+c;
          } else {
            break;
          }
        }
        sb.GM(c);
        m_pos++;
      }
      return sb.o()==0 ? null : sb.ToString().Trim();
    }
    public string B() {
      return m_text;
    }
  }
}
