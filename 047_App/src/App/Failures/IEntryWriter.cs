/*
 * Declares thirteen void writes over strings; seven take a single string. WriteFlaggedItem and
 * WriteFlaggedPair share one flagged signature, WritePropertyPair and WriteNamedPair share
 * another, and only WriteNumbered takes an index.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IEntryWriter {
    void WriteMarker(string name);
    void WriteItem(string name);
    void WriteFlaggedItem(string name,string value,string text,bool flag);
    void WriteBegin(string name);
    void WriteNumbered(int index,string name);
    void WriteList(string name,string[] values);
    void WriteEnd(string name);
    void WriteSection(string name);
    void WriteComment(string text);
    void WritePropertyPair(string name,string value);
    void WriteFlaggedPair(string name,string value,string text,bool flag);
    void WriteNamedPair(string name,string value);
    void WriteTerminator(string name);
  }
}
