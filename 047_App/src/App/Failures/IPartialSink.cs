/*
 * Extends IBaseWriter with flag-range writes and the seven-part and four-part record shapes that
 * IFullWriter also declares.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IPartialSink : IBaseWriter, KH {
    void WritePartialFlags(int index,int count,bool[] flags);
    void WritePartialRecord(string name,string value,string text,int index,string detail,long offset,string extra);
    void WritePartialQuad(string name, string value,string text,int index);
  }
}
