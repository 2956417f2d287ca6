/*
 * Serves readers over one input stream through a single parser created up front. Every
 * CreateReader applies its settings and filter to that same parser and returns a
 * StreamSheetReader, so range references are not considered. ResolveName asks the parser's
 * metadata for the name.
 */
using System;
using System.Net.Sockets;
using System.IO.Compression;
using EvdeFen.ODBCm.Json;
using EvdeFen.ODBCm.Json.Extensions;
using EvdeFen.ODBCm.ADO;

namespace rxo220u {
  internal sealed class StreamWorkbookSource : WorkbookSource {
    private readonly cIZ stream;
    private readonly WYQ parser;
    public StreamWorkbookSource(cIZ input, System.Boolean compatible) {
      this.stream = input;
      this.parser = new WYQ(this.stream, compatible);
    }

    public override SheetReader CreateReader(System.String sheet, ReaderOptions options) {
      this.parser.x(options.Settings);
      this.parser.G(options.Filter);
      SheetReader created = new StreamSheetReader(sheet, options, this.parser);
      SheetReader reader = created;
      return reader;
    }

    public override System.String ResolveName(System.String name) {
      WYh metadata = this.parser.b();
      System.String value = metadata.W.E(name);
      return value;
    }
  }
}
