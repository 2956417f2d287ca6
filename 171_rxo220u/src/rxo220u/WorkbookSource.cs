/*
 * Base for workbook sources. GetReader caches readers under the caller's key joined to the sheet
 * name and calls CreateReader only when no entry matches. Reset rewinds every cached reader, drops
 * the rows a StreamSheetReader holds and empties the cache. ReaderFactory picks a range reader
 * when the parser's text for the sheet parses as a range reference.
 */
using System;
using System.Net.Sockets;
using System.IO.Compression;
using EvdeFen.ODBCm.Json;
using EvdeFen.ODBCm.Json.Extensions;
using EvdeFen.ODBCm.ADO;

namespace rxo220u {
  internal abstract class WorkbookSource {
    public abstract SheetReader CreateReader(System.String sheet, ReaderOptions options);

    public abstract System.String ResolveName(System.String name);

    private readonly JQl<WorkbookSource.CacheEntry> readers = new JQl<WorkbookSource.CacheEntry>();
    protected WorkbookSource() {
    }

    public SheetReader GetReader(System.String key, System.String sheet, System.Int32 maxRows, System.Int32 offset, System.String filter, ReadSettings settings) {
      WorkbookSource.CacheEntry entry = null;
      WorkbookSource.CacheKey cacheKey = new WorkbookSource.CacheKey(key, sheet);
      // The loop does not stop at a match, so the last matching entry is used.
      for (System.Int32 index = 0; index < this.readers.oc(); index++) {
        bool different = !pO.QN(cacheKey.Value, this.readers.Nu(index).Key.Value);
        if (!different) {
          entry = this.readers.Nu(index);
        }
      }

      bool missing = !(entry != null);
      SheetReader reader;
      // A cached reader is returned as it is. This call's maxRows, offset, filter and settings
      // apply only when a new reader is created.
      if (!missing) {
        reader = entry.Reader;
      }
      else {
        ReaderOptions options = new ReaderOptions();
        options.Offset = offset;
        options.MaxRows = maxRows;
        options.Filter = filter;
        options.Settings = settings;
        entry = new WorkbookSource.CacheEntry();
        entry.Key = cacheKey;
        entry.Reader = this.CreateReader(sheet, options);
        this.readers.Add(entry);
        reader = entry.Reader;
      }

      return reader;
    }

    public void Reset() {
      for (System.Int32 index = 0; index < this.readers.oc(); index++) {
        WorkbookSource.CacheEntry entry = this.readers.Nu(index);
        entry.Reader.tZ();
        bool check = !(entry.Reader is StreamSheetReader);
        if (!check) {
          StreamSheetReader streamReader = (StreamSheetReader) entry.Reader;
          streamReader.ClearRows();
        }
      }

      this.readers.Clear();
    }

    private sealed class CacheEntry {
      public WorkbookSource.CacheKey Key;
      public SheetReader Reader;
      public CacheEntry() {
      }
    }

    private sealed class CacheKey {
      public readonly System.String Value;
      public CacheKey(System.String key, System.String sheet) {
        this.Value = key + "_" + sheet;
      }
    }

    public static class ReaderFactory {
      public static SheetReader Create(WYQ parser, System.String sheet, ReaderOptions options) {
        // Text that RangeReference.Parse accepts gives a RangeSheetReader over its range. Anything
        // it rejects gives a BufferedSheetReader for the sheet name as given.
        RangeReference reference = RangeReference.Parse(parser.R(sheet));
        SheetReader reader;
        bool check = reference != null;
        if (!check) {
          reader = new BufferedSheetReader(sheet, options, parser);
        }
        else {
          reader = new RangeSheetReader(reference, options, parser);
        }

        return reader;
      }
    }

    private clp<System.String, System.String> properties = new clp<System.String, System.String>();
    /// <summary>
    /// An existing name is removed before being added again, so the later value replaces the
    /// earlier one; GetProperty returns null for an unknown name.
    /// </summary>
    public void SetProperty(System.String name, System.String value) {
      bool check = !this.properties.ContainsKey(name);
      if (!check) {
        this.properties.n(name);
      }

      this.properties.HJ(name, value);
    }

    public System.String GetProperty(System.String name) {
      bool check = !this.properties.ContainsKey(name);
      System.String value;
      if (!check) {
        value = this.properties.m(name);
      }
      else {
        value = null;
      }

      return value;
    }
  }
}
