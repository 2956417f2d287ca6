/*
 * Calls a getStore(string) method on a target object through MethodDispatcher slot 0 and wraps
 * whatever it returns in a TokenStoreAdapter.
 */
using System;
using System.Transactions;

namespace DataProvider
{
  internal class StoreProvider
  {
    private MethodDispatcher dispatcher;
    
    public StoreProvider (object target) {
      dispatcher = new MethodDispatcher (target, 1);
      MethodDispatcher methods = dispatcher;
      int index = 0;
      string name = "getStore";
      System.Type[] parameterTypes = new System.Type[]{MethodDispatcher.StringType};
      methods.Register (index, name, parameterTypes);
    }
    
    public ITagStore GetStore (string name) {
      MethodDispatcher methods = dispatcher;
      int index = 0;
      object[] arguments = new object[]{name};
      // A null result makes the TokenStoreAdapter constructor throw ArgumentException.
      return new TokenStoreAdapter (methods.Invoke (index, arguments));
    }
  }
}
