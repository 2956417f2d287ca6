/*
 * Sets a CellList of ConfigProvider items at an int index.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IIndexedSetter {
    void SetIndexed(int index,CellList<ConfigProvider> items);
  }
}
