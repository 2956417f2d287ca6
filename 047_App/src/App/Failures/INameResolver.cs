/*
 * Resolves a string result from a name and a value.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface INameResolver {
    string ResolveName(string name,string value);
  }
}
