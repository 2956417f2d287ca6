/*
 * Reads log pairs and names, returns text or a named entry with a bool option each, and clears the
 * log.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface ILogReader {
    KeyValueMap<string, string> GetLogPairs();
    CellList<string> GetLogNames();
    string GetLogText(bool flag);
    string GetLogEntry(string name,bool flag);
    void ClearLog();
  }
}
