/*
 * Declares an internal class that adds no members to its WoB base.
 */
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;

namespace rro150C {
  internal class WEo : WoB {
  }
}
