/*
 * Builds an OPU from one string, passing that same string to the base constructor as both its
 * string argument and its object argument.
 */
namespace dmp200O
{
  using System.Data.Common;
  using System.Transactions;
  using System.Net.NetworkInformation;
  using System.Security.Cryptography;
  using System.Security.AccessControl;
  using System.Security.Principal;

  internal sealed class StringKey : OPU
  {
    public StringKey(string name) : base(name, (object)name) {
    }
  }
}
