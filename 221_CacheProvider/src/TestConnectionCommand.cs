/*
 * Tests the connection by sending a GET for at most one opportunity record, using limit=1, through
 * PagingRequestHandler.
 */
namespace CacheProvider {
  using System;
  using System.Web;

  internal class TestConnectionCommand : QueryOperationBase, ICommand {
      public void Execute(ExecutionContext executionContext) {
        Initialize(executionContext);
        String url = request.qN("hosturl") +
             "/salesApi/resources/latest/opportunities?limit=1";
        
        request.mq("requesttype", "GET");
        request.mq("repeatelementxpath", "/json/items");
        request.mq("url", url);
        executionContext.Ji(new PagingRequestHandler(), request); 
      }


    public String GetInfo() {
      String result = "";
      return result;
    }
  }
}
