/*
 * Extends IBaseSink with twelve void writes. Four take one string, and WriteExtraText,
 * WriteExtraItem and WriteExtraIndexed all take an int and a string. WriteExtraFlagged and
 * WriteExtraSized share a name, value, byte array and flag array signature.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IExtraBaseSink : IBaseSink {
    void WriteExtraText(int index,string text);
    void WriteExtraKeyed(string name,int index,string value);
    void WriteExtraItem(int index,string name);
    void WriteExtraIndexed(int index,string name);
    void WriteExtraName(string name);
    void WriteExtraBlob(string name,byte[] data);
    void WriteExtraFlagged(string name,string value,byte[] data,bool[] flags);
    void WriteExtraMarker(string name);
    void WriteExtraSized(string name,string value,byte[] data,bool[] flags);
    void WriteExtraTriple(string name,string value,byte[] data);
    void WriteExtraEnd(string name);
    void WriteExtraValue(string value);
  }
}
