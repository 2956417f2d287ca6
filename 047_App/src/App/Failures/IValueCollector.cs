/*
 * Collects indexed text, a named byte array at an index, or an index alone.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IValueCollector {
    void CollectText(int index,string text);
    void CollectBlob(int index,string name,byte[] data);
    void CollectIndex(int index);
  }
}
