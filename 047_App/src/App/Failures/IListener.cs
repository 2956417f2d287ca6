/*
 * Receives events as a blob with strings and flags, as a name-value pair, or as three strings
 * followed by int and string arrays. IRecordSink declares the same three shapes.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IListener {
    void OnEventBlob(string name,byte[] data,string value,string text,string detail,bool[] flags);
    void OnEventPair(string name,string value);
    void OnEventArrays(string name,string value,string text,int[] codes,string[] names,string[] values,string[] items);
  }
}
