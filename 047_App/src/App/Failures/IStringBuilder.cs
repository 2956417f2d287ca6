/*
 * Returns an ArrayList by name, joins a value with a separator, lists parts, and builds a string.
 */
namespace App.Failures {
  using System.Windows.Forms;
  using System.Collections;

  internal interface IStringBuilder {
    System.Collections.ArrayList GetList(string name);
    string JoinWith(string value,string separator);
    string[] GetParts();
    string Build();
  }
}
