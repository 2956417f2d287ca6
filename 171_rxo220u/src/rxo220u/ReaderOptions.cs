/*
 * Per-reader options. Rows are pulled in batches of BatchSize, a MaxRows of -1 means no limit,
 * Offset rows are skipped first, and Filter and Settings go to the parser.
 */
using System;
using System.Net.Sockets;
using System.IO.Compression;
using EvdeFen.ODBCm.Json;
using EvdeFen.ODBCm.Json.Extensions;
using EvdeFen.ODBCm.ADO;

namespace rxo220u {
  internal sealed class ReaderOptions {
    public System.String Filter;
    public System.Int32 BatchSize = 1024;
    public System.Int32 MaxRows = -1;
    public System.Int32 Offset = 0;
    public ReadSettings Settings = new ReadSettings();
    public ReaderOptions() {
    }
  }
}
