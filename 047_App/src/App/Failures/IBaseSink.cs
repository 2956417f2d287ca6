/*
 * Declares five void write methods over names, values, string arrays, flag arrays and raw bytes;
 * IDetailedSink, IExtendedBaseSink and IExtraBaseSink all extend it.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IBaseSink {
    void WriteBaseRecord(string name,string value,string text,string[] values,bool flag);
    void WriteBaseName(string name);
    void WriteBaseTriple(int index,string name,string value);
    void WriteBaseBlob(byte[] data,string name,string value,string text,string detail,string extra,bool[] flags);
    void WriteBaseNames(string[] names);
  }
}
