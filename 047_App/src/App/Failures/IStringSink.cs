/*
 * Writes int-coded text, four strings, or three strings with a byte array.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IStringSink {
    void WriteCodedText(int code,string text);
    void WriteQuad(string name,string value,string text,string detail);
    void WriteTripleBlob(string name,string value,string text,byte[] data);
  }
}
