/*
 * Extends KH with seven void writes of an index, a count, names and values, a long offset and
 * length range, or bytes; IFullSink and IPartialSink build on it.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IBaseWriter :KH {
    void WriteBaseIndex(int index);
    void WriteBaseItem(int index,string name);
    void WriteBasePair(string name,string value);
    void WriteBaseTriple(int index,string name,string value);
    void WriteBaseRange(int index,long offset,long length,int count);
    void WriteBaseCount(int count);
    void WriteBaseBinary(int index,long offset,int count,byte[] data);
  }
}
