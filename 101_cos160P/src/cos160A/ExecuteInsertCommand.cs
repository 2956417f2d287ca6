/*
 * Adapts the insert processor to the command interface: Execute runs the inherited Init and then
 * ProcessInsert. GetMetaInfo returns a fixed XML description of wildcard inputs and the id output.
 */
using System.Data.SqlClient;
using System.Runtime.CompilerServices;

namespace cos160A {
  class ExecuteInsertCommand : InsertProcessor, ICommand {

    public void Execute(RequestState state) {
      // This class declares no Init of its own, so base.Init calls the same inherited method that
      // plain Init would.
      base.Init(state);
      ProcessInsert(state);
    }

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
