/*
 * Declares a public class whose only member is an empty parameterless constructor.
 */
using System.Data.Common;
using System.Data.Odbc;
using System.ComponentModel.Design;
using System.Security.Permissions;
namespace ZenraRa {
  public class OdbcAdapter {
    public OdbcAdapter() {
    }
  }
}
