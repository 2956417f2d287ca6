/*
 * Flags passed to the parser through x when a reader is created; Header starts true, and Formulas
 * and Hidden start false.
 */
using System;
using System.Net.Sockets;
using System.IO.Compression;
using EvdeFen.ODBCm.Json;
using EvdeFen.ODBCm.Json.Extensions;
using EvdeFen.ODBCm.ADO;

namespace rxo220u {
  internal sealed class ReadSettings {
    public System.Boolean Header = true;
    public System.Boolean Formulas = false;
    public System.Boolean Hidden = false;
    public ReadSettings() {
    }
  }
}
