/*
 * Extends KH with callbacks for indexed items, keyed records, byte blobs with a flag, indexed text
 * and labels, and a parameterless OnDataEnd.
 */
namespace App.Failures {
  using System.Windows.Forms;







  internal interface IDataHandler :KH {
    void OnDataItem(int index,string name);
    void OnDataRecord(string name,int index,string value);
    void OnDataBlob(byte[] data,bool flag);
    void OnDataText(int index,string text);
    void OnDataLabel(int index,string label);
    void OnDataEnd();
  }
}
