/*
 * Writes indexed names, a record with an index, three strings, a flag and three more strings, an
 * int pair, and two byte arrays with strings and an offset-count range.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IPrefixSink {
    void WritePrefixed(int index,string name);
    void WritePrefixRecord(int index,string name,string value,bool flag,string text,string detail,string extra);
    void WritePrefixPair(int index,int count);
    void WritePrefixBlobs(byte[] data,string name,byte[] extraData,string value,int offset,int count);
  }
}
