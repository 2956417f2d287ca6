/*
 * Writes script lines, blocks, indexed text, values and tags as strings, with parameterless
 * BeginScript and EndScript calls.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IScriptWriter {
    void WriteScriptLine(string line);
    void WriteScriptBlock(string block);
    void WriteScriptIndexed(int index,string text);
    void WriteScriptValue(string value);
    void WriteScriptTag(string tag);
    void BeginScript();
    void EndScript();
  }
}
