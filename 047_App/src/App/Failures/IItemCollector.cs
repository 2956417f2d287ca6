/*
 * Handles one CommandContext or a CellList of ConfigProvider items, the same shapes as
 * IItemObserver.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IItemCollector {
    void HandleCollectedItem(CommandContext context);
    void HandleCollection(CellList<ConfigProvider> items);
  }
}
