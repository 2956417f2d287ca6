/*
 * Returns two separate string arrays, a name array and a type-name array.
 */
namespace App.Failures {
  internal interface INameLists {
    string[] GetNameArray();
    string[] GetTypeNames();
  }
}
