/*
 * Extends IBaseSink with twenty-one more void writes, most taking a leading name and index
 * followed by strings. Several differ only by method name. WriteDetailRecord, WriteDetailGroup,
 * WriteDetailHeader, WriteDetailQuery, WriteDetailExtra and WriteDetailOptional all take (string,
 * int, string, string, string). WriteDetailSextet, WriteDetailLabelled, WriteDetailNamed and
 * WriteDetailTagged take one more string, and WriteDetailShort and WriteDetailMarker take one
 * fewer. An implementation has to keep these apart by the method called, not by the arguments.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IDetailedSink : IBaseSink {
    void WriteDetailText(int index,string text);
    void WriteDetailKeyed(string name,int index,string value);
    void WriteDetailItem(int index,string name);
    void WriteDetailRecord(string name,int index,string value,string text,string detail);
    void WriteDetailBlob(string name,byte[] data);
    void WriteDetailBytes(string name,byte[] data);
    /// <summary>
    /// Two bools and a long offset sit between the strings, so argument order has to be matched
    /// exactly.
    /// </summary>
    void WriteDetailFull(string name,string value,string text,bool flag,long offset,string detail,bool enabled);
    void WriteDetailGroup(string name,int index,string value,string text,string detail);
    void WriteDetailList(string name,int index,string value,string text,string detail,string[] values);
    /// <summary>
    /// Widest member: a name, index and three strings, then a long offset, int count, byte array
    /// and flag array.
    /// </summary>
    void WriteDetailComplex(string name,int index,string value,string text,string detail,long offset,int count,byte[] data,bool[] flags);
    void WriteDetailNumbered(string name,int index,string value,int count);
    void WriteDetailSextet(string name,int index,string value,string text,string detail,string extra);
    void WriteDetailLabelled(string name,int index,string value,string text,string detail,string extra);
    void WriteDetailNamed(string name,int index,string value,string text,string detail,string extra);
    void WriteDetailHeader(string name,int index,string value,string text,string detail);
    void WriteDetailQuery(string name,int index,string value,string text,string detail);
    void WriteDetailShort(string name,int index,string value,string text);
    void WriteDetailMarker(string name,int index,string value,string text);
    void WriteDetailExtra(string name,int index,string value,string text,string detail);
    void WriteDetailTagged(string name,int index,string value,string text,string detail,string extra);
    void WriteDetailOptional(string name,int index,string value,string text,string detail);
  }
}
