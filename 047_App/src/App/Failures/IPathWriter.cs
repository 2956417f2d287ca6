/*
 * Declares twelve void writes. Six take one string; the others take a flagged record, an indexed
 * path, a name with a string array, or name-value pairs. ITokenWriter declares the same twelve
 * signatures in the same order.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IPathWriter {
    void WritePath(string path);
    void WriteFolder(string path);
    void WritePathRecord(string name,string value,string text,bool flag);
    void WriteFile(string path);
    void WritePathIndexed(int index,string path);
    void WritePathList(string name,string[] values);
    void WriteRoot(string path);
    void WriteLink(string path);
    void WriteTarget(string path);
    void WritePathPair(string name,string value);
    void WritePathFlagged(string name,string value,string text,bool flag);
    void WritePathNamed(string name,string value);
  }
}
