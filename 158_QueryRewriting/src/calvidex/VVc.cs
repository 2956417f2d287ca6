/*
 * Resets a password on an LDAP entry: it requires DN and newpassword, chooses the attribute
 * (unicodePwd unless passwordAttribute is given), encodes the value, and runs "setpassword"
 * through an iiF with op 2 on value slot 0. The result code, description and success flag are
 * written to the request on both outcomes, then a message reports either success or the LDAP code.
 */
using System;
using System.Text;

namespace calvidex {
  internal class VVc : VVa, RS {

    /* LDAP RESET PASSWORD REQUEST */

    public string jC() {
      string result = "";
      return result;
    }

    public void jG(aGu request) {
      this.J = request;
      string passwordAttribute = "unicodePwd";
      bool check = !BV.Ag(request.rr("DN"));
      if (!check) {
        string code = "Reset Password Exception";
        string format = "Property \' {0} \' must be specified in the input.";
        object[] args = new object[1];
        args[0] = "DN";
        throw VVJ.Q(code, format, args);
      }
      check = !BV.Ag(request.rr("newpassword"));
      if (!check) {
        string passwordCode = "Reset Password Exception";
        string passwordFormat = "Property \' {0} \' must be specified in the input.";
        object[] passwordArgs = new object[1];
        passwordArgs[0] = "NewPassword";
        throw VVJ.Q(passwordCode, passwordFormat, passwordArgs);
      }
      check = BV.Ag(request.rr("passwordAttribute"));
      if (!check) {
        passwordAttribute = request.rr("passwordAttribute");
      }
      F = new iiF(this);
      K = "setpassword";
      u(K);
      L();
      string passwordText = null;
      byte[] passwordBytes = null;
      // For unicodePwd the password is wrapped in double quotes and encoded as UTF-16
      // little-endian, so "abc" becomes the 10 bytes of "\"abc\"". Other attributes use BV.KA on
      // the bare text.
      check = aFZ.L(passwordAttribute, "unicodePwd");
      if (check) {
        passwordText = "\"" + request.rr("newpassword") + "\"";
        try {
          passwordBytes = System.Text.Encoding.Unicode.GetBytes(passwordText);
        } catch (System.Exception) {
          throw VVJ.Q("Ldap Reset Password Exception", "The password text can\'t be encoded to UTF-16LE bytes.", new object[0]);
        }
      }
      else {
        passwordText = request.rr("newpassword");
        passwordBytes = BV.KA(passwordText);
      }
      // The attribute, the value and the op all use index 0 so that they describe the same
      // modification.
      F.S(passwordAttribute);
      F.L(0, passwordBytes);
      F.E(0, 2);
      F.L(request.rr("dn"));
      F.T();
      R();
      check = (F.k() == 0);
      if (check) {
        this.V = true;
      }
      request.fy("resultcode", F.k().ToString());
      request.fy("result", F.H());
      request.fy("success", this.V.ToString());
      w();
      aGu target = request;
      string message;
      // A non-zero result code gives the LDAP code and description message; a zero code gives the
      // success text.
      if (!this.V) {
        string resultFormat = "LDAP Code: {0}. Description: {1}";
        string[] resultArgs = new string[2];
        resultArgs[0] = F.k().ToString();
        resultArgs[1] = F.H();
        message = BV.Dc(resultFormat, resultArgs);
      }
      else {
        message = "Password modified successfully";
      }
      target.fn(message, null);
    }

  }

}
