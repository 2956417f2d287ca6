/*
 * Serves sheet readers for a workbook file by path. Each CreateReader opens a new parser on the
 * file, reusing metadata cached from an earlier parser when there is any. It then applies the
 * options' settings and filter and lets ReaderFactory pick a plain or range reader. ResolveName
 * looks names up in the same metadata, loading it through a short-lived parser when none is
 * cached.
 */
using System;
using System.Net.Sockets;
using System.IO;
using System.IO.Compression;
using EvdeFen.ODBCm.Json;
using EvdeFen.ODBCm.Json.Extensions;
using EvdeFen.ODBCm.ADO;

namespace rxo220u {
  internal sealed class FileWorkbookSource : WorkbookSource {
    private readonly System.String path;
    private WYh metadata;
    private System.Boolean oleDbCompatible;
    public FileWorkbookSource(System.String filePath, System.Boolean compatible) {
      this.path = filePath;
      this.metadata = null;
      this.oleDbCompatible = compatible;
    }

    public override SheetReader CreateReader(System.String sheet, ReaderOptions options) {
      bool check = this.metadata == null;
      WYQ parser;
      if (!check) {
        parser = new WYQ(this.path, this.metadata, this.oleDbCompatible);
      }
      else {
        parser = new WYQ(this.path, this.oleDbCompatible);
      }

      // Metadata is taken from every new parser, so the next parser and ResolveName use the latest
      // copy.
      this.metadata = parser.b();
      parser.x(options.Settings);
      parser.G(options.Filter);
      SheetReader reader = WorkbookSource.ReaderFactory.Create(parser, sheet, options);
      return reader;
    }

    public override System.String ResolveName(System.String name) {
      bool check = this.metadata == null;
      SZR workbookInfo;
      WYJ[] sheets;
      if (!check) {
        workbookInfo = this.metadata.W;
        sheets = this.metadata.R;
      }
      else {
        WYQ parser = null;
        try {
          parser = new WYQ(this.path, this.oleDbCompatible);
          this.metadata = parser.b();
          workbookInfo = this.metadata.W;
          sheets = this.metadata.R;
        }
        finally {
          check = !(parser != null);
          if (!check) {
            parser.Y();
          }
        }
      }

      // A name unknown to workbook info is searched in each sheet's name map in order. The first
      // match wins, and null is returned when nothing matches.
      System.String value = workbookInfo.E(name);
      check = value != null;
      if (!check) {
        check = !(sheets != null);
        if (!check) {
          for (System.Int32 index = 0; index < sheets.Length; index++) {
            clp<System.String, System.String> names = sheets[index].C();
            check = !names.ContainsKey(name);
            if (!check) {
              value = names.m(name);
              break;
            }
          }
        }
      }

      System.String result = value;
      return result;
    }
  }
}
