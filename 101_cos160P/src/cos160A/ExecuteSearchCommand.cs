/*
 * Runs a search request by calling Init and then ProcessSearch on the request state.
 */
using System.Data.SqlClient;
using System.Runtime.CompilerServices;


namespace cos160A {
  class ExecuteSearchCommand : SearchProcessor, ICommand {

    public void Execute(RequestState state) {
      Init(state);
      ProcessSearch(state);
    }

  }
}
