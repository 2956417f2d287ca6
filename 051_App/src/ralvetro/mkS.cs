/*
 * Holds one contact group: title, self and edit links, a system-group flag and a list of mkz
 * extended properties. mkQ.O fills it while reading a group entry. n() renders an Atom entry for
 * it, and e copies its values to a wgo item.
 */
using System;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace ralvetro {  
  sealed class mkS : mkp {  
    public mkS() {}
    
    private wzz extendedProperties = new wzz ();
    
    private string title = "";
    private string selfLink = "";
    private string editLink = "";
    private bool systemGroup = false;
    
    public void n (string value) {
      title = value;
    }

    public string O () {
      string result = title;
      return result;
    }
    
    public bool L () {
      bool result = systemGroup;
      return result;
    }
    
    public void F (bool value) {
      systemGroup = value;
    }
  
    /// <summary>
    /// Appends without checking names, so repeated names are all kept.
    /// </summary>
    public void Ic (string name, string value, mSD type) {
      extendedProperties.Add (new mkz (name, value, type));
    }
    
    /// <summary>
    /// Rebuilds the list without every property whose name matches case-insensitively, so all
    /// duplicates go at once.
    /// </summary>
    public void D (string name) {
      wzz remaining = new wzz();
      for (int i = 0; i < extendedProperties.U(); i++) {
        mkz property = (mkz) extendedProperties.i(i);
        
        bool matches = property.i().ToLower().Equals (name.ToLower());
        if (!matches) {
          remaining.Add (property);
        }
      }
    
      extendedProperties.Clear();
      extendedProperties.e (remaining);
    }
    
    /// <summary>
    /// Unlike the n(string) setter, this overload builds the XML. Only the title, escaped through
    /// UnV.Qc, and each property's q() are included; the links and the system flag are not.
    /// </summary>
    public string n () {
      mXR builder = new mXR();
      builder.fV ("<atom:entry xmlns:atom=\"http://www.w3.org/2005/Atom\" xmlns:gd=\"http://schemas.google.com/g/2005\">");
      builder.fV ("<atom:category scheme=\"http://schemas.google.com/g/2005#kind\" term=\"http://schemas.google.com/contact/2008#group\"/>");
      builder.fV ("<atom:title type=\"text\">" + UnV.Qc (title) + "</atom:title>");
      for (int i = 0; i < extendedProperties.U(); i++) {
        builder.fV (((mkz) extendedProperties.i(i)).q ());
      }
      
      builder.fV ("</atom:entry>");
      
      string result = builder.ToString();
      return result;
    }
    
    public void i(string value) {
      selfLink = value;
    }
    public string R() {
      string result = selfLink;
      return result;
    }

    public void t(string value) {
      this.editLink = value;
    }
    public string C() {
      string result = this.editLink;
      return result;
    }
    
    public void e (wgo item) {
      item.NN ("group", O ());
      item.NN ("selflink", this.R());
      item.NN ("editlink", C());
      // Written through bool.ToString, so the output is "True" or "False".
      item.NN ("systemgroup", "" + L());
      for (int i = 0; i < extendedProperties.U(); i++) {
        ((mkz) extendedProperties.i(i)).M (item);
      }      
    }    
  }
}
