/*
 * Calls Os on the kL object stored under "connection" when one is present, and does nothing
 * otherwise.
 */
using System;

using MelmeTro;

namespace dwo240f
{
  class VEf : MelmeTro.RSBOperation
  {
    public string Info()
    {
      String info = "";
      return info;
    }


    public void Exec(MelmeTro.RSBContext stmt)
    {
      kL connection = (kL)stmt.GetObject("connection");
      if (connection != null)
      {
        connection.Os();
      }

    }


  }
}
