/*
 * Maps one name string to an encoded string result.
 */
namespace App.Failures {
  internal interface INameEncoder {
    string EncodeName(string name);
  }
}
