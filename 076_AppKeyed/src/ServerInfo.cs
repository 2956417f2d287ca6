/*
 * Server details with fixed defaults; SetServerProperty can replace ProductName, and GetServerInfo
 * returns the instance held by the server.
 */
using System;
using System.Data.SqlTypes;

namespace App.Keyed
{
  internal sealed class ServerInfo
  {

    public string EvdeFenTag = "EvdeFen";
    public short Flags = 0;
    public int Version = 1074147850;
    public string ProductName = "MelmeTro TDS Server";

    public ServerInfo()
    {
    }

  }

}
