/*
 * Handles an XmlBuilder entry, with or without an extra name.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IEntryHandler {
    void HandleEntry(XmlBuilder builder);
    void HandleNamedEntry(XmlBuilder builder, string name);
  }
}
