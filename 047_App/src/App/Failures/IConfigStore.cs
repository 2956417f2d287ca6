/*
 * Stores, loads and removes gEF configs keyed by name, or clears them all.
 */
namespace App.Failures {
  internal interface IConfigStore {
    void StoreConfig(string name,gEF config);
    gEF LoadConfig(string name);
    void RemoveConfig(string name);
    void ClearConfig();
  }
}
