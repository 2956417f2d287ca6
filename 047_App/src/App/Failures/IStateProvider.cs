/*
 * Returns Pnv info, DbCommandRequest settings, an object list, and two maps of state values.
 */
namespace App.Failures {
  internal interface IStateProvider {
    Pnv GetStateInfo();
    DbCommandRequest GetStateSettings();
    CellList<object> GetStateValues();

    KeyValueMap<PnP,CellList<object>> GetStateMap();

    KeyValueMap<object, object> GetStateTable();
  }
}
