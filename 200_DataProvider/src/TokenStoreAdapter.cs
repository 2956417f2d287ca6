/*
 * Adapts an arbitrary object to ITagStore by binding four of its methods, by name and parameter
 * types, in a MethodDispatcher. readToken, writeToken, acquireLock and releaseLock go into slots 0
 * to 3. Each ITagStore member forwards its arguments to its slot, so the slot numbers in the
 * methods must match the registration order in the constructor.
 */
using System;
using System.Transactions;

namespace DataProvider
{
  internal class TokenStoreAdapter : ITagStore
  {
    private MethodDispatcher dispatcher;
    
    public TokenStoreAdapter (object store) {
      // A null store is rejected before any method is bound.
      if (store == null) {
        throw new ArgumentException (ErrorFactory5.Format ("ITokenStore implementation cannot return null token store"));
      }
      
      dispatcher = new MethodDispatcher (store, 4);
      
      MethodDispatcher readMethods = dispatcher;
      int readIndex = 0;
      string readName = "readToken";
      System.Type[] parameterTypes = new System.Type[]{MethodDispatcher.StringType};
      readMethods.Register (readIndex, readName, parameterTypes);
      
      MethodDispatcher writeMethods = dispatcher;
      int writeIndex = 1;
      string writeName = "writeToken";
      parameterTypes = new System.Type[]{MethodDispatcher.StringType, MethodDispatcher.StringType};
      writeMethods.Register (writeIndex, writeName, parameterTypes);
      
      MethodDispatcher acquireMethods = dispatcher;
      int acquireIndex = 2;
      string acquireName = "acquireLock";
      parameterTypes = new System.Type[]{MethodDispatcher.StringType, MethodDispatcher.IntType};
      acquireMethods.Register (acquireIndex, acquireName, parameterTypes);
      
      MethodDispatcher releaseMethods = dispatcher;
      int releaseIndex = 3;
      string releaseName = "releaseLock";
      parameterTypes = new System.Type[]{MethodDispatcher.StringType};
      releaseMethods.Register (releaseIndex, releaseName, parameterTypes);
    }
    
    /// <summary>
    /// Every key is accepted.
    /// </summary>
    public bool IsOAuthKey (string key) {
      return true;
    }
    
    public string ReadPersisted (string key) {
      MethodDispatcher methods = dispatcher;
      int index = 0;
      object[] arguments = new object[]{key};
      // The result is cast to string, so a non-string value returned by readToken throws
      // InvalidCastException, while null passes through.
      return (string) (methods.Invoke (index, arguments));
    }
    
    public void WritePersisted (string key, string value) {
      MethodDispatcher methods = dispatcher;
      int index = 1;
      object[] arguments = new object[]{key, value};
      methods.Invoke (index, arguments);
    }
    
    public void SetRegistryIntOption (string key, int timeout) {
      MethodDispatcher methods = dispatcher;
      int index = 2;
      // timeout is boxed into the argument array to match the int parameter registered for
      // acquireLock.
      object[] arguments = new object[]{key, timeout};
      methods.Invoke (index, arguments);
    }
    
    public void ClearRegistryOption (string key) {
      MethodDispatcher methods = dispatcher;
      int index = 3;
      object[] arguments = new object[]{key};
      methods.Invoke (index, arguments);
    }
  }
}
