/*
 * Takes the pagetoken input and hands it to DX on the gDZ object stored under PAGEPROVIDER,
 * throwing EM when LA.Gh holds for the token.
 */
using System;

using MelmeTro;

namespace dwo240f
{
  class VEC : MelmeTro.RSBOperation
  {
    public string Info()
    {
      String info = "";
      return info;
    }


    public void Exec(MelmeTro.RSBContext stmt)
    {
      string pagetoken = stmt.GetInput("pagetoken");
      if (LA.Gh(pagetoken))
      {
        throw new EM("PageToken input is required when calling PushPageToken");
      }

      gDZ resource = (gDZ)stmt.GetObject("PAGEPROVIDER");
      resource.DX(pagetoken);
    }

  }
}
