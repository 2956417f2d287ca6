/*
 * Calls a refreshToken method that takes an IDictionary on an arbitrary target object, bound
 * through MethodDispatcher slot 0. It wraps the returned IDictionary in
 * OAuthTokenManager.DictionaryValueSource.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Transactions;

namespace DataProvider
{
  internal class RefreshTokenStore : IConfigReader
  {
    private MethodDispatcher dispatcher;
    
    public RefreshTokenStore (object target) {
      dispatcher = new MethodDispatcher (target, 1);
      MethodDispatcher methods = dispatcher;
      int index = 0;
      string name = "refreshToken";
      System.Type[] parameterTypes = new System.Type[]{DictionaryType};
      methods.Register (index, name, parameterTypes);
    }
    
    public OAuthTokenManager.IValueSource RefreshToken (IDictionary values) {
      MethodDispatcher methods = dispatcher;
      int index = 0;
      object[] arguments = new object[]{values};
      // A non-null result that is not an IDictionary fails the cast with InvalidCastException.
      return new OAuthTokenManager.DictionaryValueSource ((IDictionary) (methods.Invoke (index, arguments)));
    }
    
    private static System.Type DictionaryType = typeof (IDictionary);
  }
  
}
