/*
 * Keeps one workbook source per key in a static map shared by every instance. GetSource builds a
 * StreamWorkbookSource when the context's file entry is a Stream, and otherwise a
 * FileWorkbookSource from the file text. The compatibility flag comes from the connection's
 * EnableOleDbCompatibility property and defaults to false. Release removes and resets the source
 * for a key and ignores an unknown key.
 */
using System;
using System.Net.Sockets;
using System.IO;
using System.IO.Compression;
using EvdeFen.ODBCm.Json;
using EvdeFen.ODBCm.Json.Extensions;
using EvdeFen.ODBCm.ADO;

namespace rxo220u {
  internal sealed class WorkbookSourceCache {
    private static readonly clp<System.String, WorkbookSource> sources = new clp<System.String, WorkbookSource>();
    public WorkbookSource GetSource(System.String key, cef context) {
      bool check = !WorkbookSourceCache.sources.ContainsKey(key);
      WorkbookSource source;
      if (!check) {
        source = WorkbookSourceCache.sources.m(key);
      }
      else {
        System.Object file = context.kX("file");
        Xl connection = (Xl) context.kX("connection");
        System.Boolean compatible = pO.QH(connection.DJ("EnableOleDbCompatibility"), false);
        check = !(file is System.IO.Stream);
        WorkbookSource created;
        if (!check) {
          created = new StreamWorkbookSource((cIZ) ((System.IO.Stream) file), compatible);
        }
        else {
          created = new FileWorkbookSource(context.kc("file"), compatible);
        }

        WorkbookSourceCache.sources.HJ(key, created);
        source = created;
      }

      return source;
    }

    public void Release(System.String key) {
      bool check = WorkbookSourceCache.sources.ContainsKey(key);
      if (!check) {
      }
      else {
        WorkbookSource source = WorkbookSourceCache.sources.n(key);
        source.Reset();
      }
    }

    public WorkbookSourceCache() {
    }
  }
}
