/*
 * LoadAll takes no arguments; GetLoaded returns a CellList of ConfigProvider.
 */
namespace App.Failures {
  internal interface IDocumentLoader {
    void LoadAll();
    CellList<ConfigProvider> GetLoaded();
  }
}
