/*
 * Extends IBaseSink with eight indexed or keyed void writes that carry up to four strings. The
 * widest, WriteExtBaseComplex, follows three strings with a long offset, int count, byte array and
 * flag array.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IExtendedBaseSink : IBaseSink {
    void WriteExtBaseText(int index,string text);
    void WriteExtBaseKeyed(string name,int index,string value);
    void WriteExtBaseRecord(string name,string value,bool flag,long offset,string text,bool enabled);
    void WriteExtBaseItem(int index,string name);
    void WriteExtBaseTriple(int index,string name,string value);
    void WriteExtBaseQuad(int index,string name,string value,string text);
    void WriteExtBaseMarker(int index,string name,string value);
    void WriteExtBaseComplex(int index,string name,string value,long offset,int count,byte[] data,bool[] flags);
  }
}
