/*
 * Runs the access-token request through GoogleAuthOperation.RunWithKeyType, which rewrites the
 * key-type inputs first; Sp returns null.
 */
using System;

namespace dbo230h
{

  internal class GetOAuthAccessTokenOperation : RO
  {

    public String Sp()
    {
      String result = null;
      return result;
    }

    public void ro(hmx context)
    {
      GoogleAuthOperation.RunWithKeyType(context, new OAuthAccessTokenRequest());
    }
  }

}
