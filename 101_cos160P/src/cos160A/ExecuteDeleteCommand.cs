/*
 * Adapts the delete processor to the command interface: Execute calls Init and then ProcessDelete
 * on the same request state. GetMetaInfo returns a fixed XML block that describes the command's
 * inputs and outputs.
 */
using System.Data.SqlClient;
using System.Runtime.CompilerServices;

namespace cos160A {
  class ExecuteDeleteCommand : DeleteProcessor, ICommand {

    public void Execute(RequestState state) {
      // Init runs on the same state before ProcessDelete, the same order every Execute method in
      // these commands follows.
      Init(state);
      ProcessDelete(state);
    }

    public string GetMetaInfo() {
      InfoWriter writer = new InfoWriter();

      writer.WriteLine("<rsb:info                     desc='Searches for an entity given an object type and entity name.'>");
      writer.WriteLine("<input name='*'               desc='Inputs may vary for various operations.' />");
      writer.WriteLine("<output name='id'             desc='Id of the returned entity.' />");
      writer.WriteLine("<output name='*'              desc='Entities may be returned with many values.' />");
      writer.WriteLine("</rsb:info>");

      return writer.ToString();
    }
  }
}
