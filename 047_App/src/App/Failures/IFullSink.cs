/*
 * Extends IBaseWriter with six writes. WriteFullSink has the same parameter list as
 * IFullRecordWriter.WriteFullRecordEx. WriteSinkFlags, WriteSinkRange, WriteSinkFlagged and
 * WriteSinkRecord match that writer's flags, range, flagged and five-string record shapes.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IFullSink : IBaseWriter, KH {
    void WriteFullSink(string name,string value,int index,string text,long offset,string detail,string extra,string note,string label,bool flag,bool enabled,int count);
    void WriteSinkFlags(int index,int count,bool[] flags);
    void WriteSinkRange(string name,int index,int count);
    void WriteSinkFlagged(string name,string value,string text,bool flag,int index);
    void WriteSinkRecord(string name,string value,string text,string detail,string extra);
    void WriteSinkName(string name);
  }
}
