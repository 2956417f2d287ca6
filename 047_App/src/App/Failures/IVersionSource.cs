/*
 * Returns version strings for a catalog, schema and name triple.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IVersionSource {
    string[] GetVersions(string catalog,string schema,string name);
  }
}
