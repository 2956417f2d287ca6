/*
 * Holds one instant-messenger entry of a contact (address, protocol, primary flag). F turns it
 * into a gd:im XML element and q turns it into named outputs on a wgo item. Both branch on
 * protocol.v(): when it is true the protocol's a() text is written as a label and custom type,
 * otherwise as a standard protocol with rel.
 */
using System;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace ralvetro {  
  sealed class mkB {  
    public mkB(string address, mSU protocol, bool primary) {
      this.address = address;
      
      this.protocol = protocol;
      
      this.primary = primary;
    }
    
    /// <summary>
    /// Written only as the rel attribute in F's non-custom branch; no member here changes it.
    /// </summary>
    private mSX rel = mSX.r;

    private string address = "";
    
    private mSU protocol = mSU.T;
    
    private bool primary = false;

    public string F () {
      // When UnV.QF reports true for the address, F skips both branches and returns an empty
      // string.
      bool flag = !UnV.QF(address);
      if (flag) {
        flag = !protocol.v();
        if (!flag) {
          string xml = "<gd:im address=\"" + UnV.Qc (address) + "\" protocol=\"" + UnV.Qc (protocol.a()) + "\" " + (primary ? "primary=\"true\"" : "") + " label=\"" + UnV.Qc (protocol.a()) + "\" />";
          return xml;
          
        } else {
          string xml = "<gd:im address=\"" + UnV.Qc (address) + "\" protocol=\"" + protocol.U() + "\" " + (primary ? "primary=\"true\"" : "") + " rel=\"" + rel.p() + "\" />";
          return xml;
        }
      }
      
      string empty = "";
      return empty;
    }
    
    public mSU n () {
      mSU result = protocol;
      return result;
    }

    public bool J () {
      bool result = primary;
      return result;
    }
    
    public void q (wgo item) {
      // Lower-cased with underscores removed, so an a() of "Foo_Bar" becomes the key im_foobar#;
      // it is used only when v() is false.
      string typeName = protocol.a().ToLower().Replace ("_", "");
      bool flag = !protocol.v();
      if (!flag) {
        item.NN ("im_customtype#", protocol.a().ToLower ());
        item.NN ("im_custom#", address);
      } else {
        item.NN ("im_" + typeName + "#", address);
      }
    }
  }
}
