/*
 * Adapts the update processor to the command interface: Execute runs the inherited Init and then
 * ProcessUpdate on the request state. This class also lists IMetaInfo directly, and GetMetaInfo
 * returns a fixed XML description.
 */
using System.Data.SqlClient;
using System.Runtime.CompilerServices;

namespace cos160A {
  class ExecuteUpdateCommand : UpdateProcessor, ICommand, IMetaInfo {

    public void Execute(RequestState state) {
      base.Init(state);
      ProcessUpdate(state);
    }

    /// <summary>
    /// The returned text is built fresh on each call and does not depend on any request state.
    /// </summary>
    public string GetMetaInfo() {
      InfoWriter writer = new InfoWriter();

      writer.WriteLine("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
      writer.WriteLine("<input name='*'               desc='Inputs may vary for various operations.' />");
      writer.WriteLine("<output name='id'             desc='Id of the returned entity.' />");
      writer.WriteLine("<output name='*'              desc='Entities may be returned with many values.' />");
      writer.WriteLine("</rsb:info>");

      return writer.ToString();
    }
  }
}
