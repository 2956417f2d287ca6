/*
 * Creates provider errors: W passes the single shared instance, the code, the message and the
 * arguments to tQV.W. NE swaps a message for a registered replacement only when kind equals tQV.y
 * and the replacement passes the tQr.ai check; otherwise the message comes back unchanged.
 */
using System;
using System.Data.SqlTypes;
using System.Xml.XPath;
using System.Data.Common;

using amazons3ADOOpsApi;

namespace sx220t {
  internal class Eur: tKx {
    private Eur() {
      this.messages = new Nmm<string, string>();
      this.messages.sw("Column {0} is required", "");
      this.messages.sw("Operator {0} not supported", "");
    }
    
    private static Eur instance = new Eur();
    
    public static thD W(string code, string message, params object[] args) {
      thD error = tQV.W(Eur.instance, code, message, args);
      return error;
    }
    
    private Nmm<string, string> messages;
    
    public string NE(string kind, string message) {
      string result = message;
      if (kind.Equals(tQV.y)) {
        string replacement = this.messages.k(message);
        if (!tQr.ai(replacement)) {
          result = replacement;
        }
      }
      
      string text = result;
      return text;
    }
  }
  
}
