/*
 * Uses the same parameter shapes as IItemCollector, under observe-prefixed names.
 */
namespace App.Failures {
  using System.Windows.Forms;

  internal interface IItemObserver {
    void ObserveItem(CommandContext context);
    void ObserveCollection(CellList<ConfigProvider> items);
  }
}
