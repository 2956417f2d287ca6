/*
 * Appends rows to one worksheet of a workbook by streaming the sheet's XML through a temporary
 * file. Open resolves the sheet and column mapping and opens the archive. Begin copies the sheet
 * bytes up to the point where rows go and patches the dimension ref on the way. WriteRow writes
 * each new row as XML, End writes the rest of the sheet and hands the temporary file to the
 * archive, and Close releases everything. The calls must come in that order, because each step
 * uses fields an earlier one set.
 */
using System;
using System.Net.Sockets;
using System.IO.Compression;
using EvdeFen.ODBCm.Json;
using EvdeFen.ODBCm.Json.Extensions;
using EvdeFen.ODBCm.ADO;

namespace rxo220u {
  internal class ExcelFastWriter {
    /// <summary>
    /// Holds the bytes of the last scanned chunk that follow the insertion point, so that WriteTail
    /// can emit them before copying the rest of the archive.
    /// </summary>
    private sealed class BufferSegment {
      public System.Byte[] Buffer;
      public System.Int32 Offset;
      public System.Int32 Count;
      public BufferSegment() {
      }
    }

    /// <summary>
    /// Result of Scan over one chunk. Found means a &lt;/sheetData&gt; or &lt;sheetData/&gt; tag
    /// was reached, and SelfClosing tells which. Position is the byte offset up to which the chunk
    /// may be written, and Dimension holds a dimension ref value when one was met. NeedsOpenTag is
    /// cleared once AppendRow writes the &lt;sheetData&gt; that a self-closing sheet lacks.
    /// </summary>
    public sealed class ScanResult {
      public System.Boolean Found;
      public System.Boolean SelfClosing;
      public System.Boolean NeedsOpenTag;
      public System.Int32 Position;
      public System.String Dimension = "";

      public ScanResult() {
        this.Found = false;
        this.SelfClosing = false;
        this.NeedsOpenTag = true;
        this.Position = 0;
      }
    }

    private WYp workbook = null;
    private SZR workbookInfo = null;
    private SZG workbookRelations = null;
    private WYA archive = null;
    private ckp tempWriter = null;
    private System.String tempFilePath = null;
    private ExcelFastWriter.BufferSegment tail = null;
    private System.Object syncRoot = new System.Object();
    private System.String sheetName = "";
    private System.String encoding = "utf-8";
    /// <summary>
    /// Set only when Scan finds the insertion point. AppendRow and WriteTail read it, so Begin must
    /// have found that tag before any row is written.
    /// </summary>
    private ExcelFastWriter.ScanResult scanState = null;
    /// <summary>
    /// Maps a sheet column number, from SkM.G on a column name, to that column's position in the
    /// value and type lists passed to WriteRow.
    /// </summary>
    private clp<System.Int32, System.Int32> columnMap = new clp<System.Int32, System.Int32>();
    private System.Int32 maxColumn = 0;
    /// <summary>
    /// Starting at Int32.MaxValue keeps the parsed first column in AdjustDimension when no column
    /// was mapped.
    /// </summary>
    private System.Int32 minColumn = System.Int32.MaxValue;
    private System.Int32 addedRows = 0;
    private System.String dimension = null;

    public ExcelFastWriter() {
      this.workbook = new WYp(this.syncRoot);
    }

    public ExcelFastWriter(System.String path) {
      this.workbook = new WYp(this.syncRoot);
      this.workbook.R(path);
    }

    /// <summary>
    /// An empty sheet name throws. Workbook info, relations and the archive are created only on the
    /// first Open. The sheet name and row count are replaced on every call, while column mappings
    /// are added to the existing map.
    /// </summary>
    public void Open(System.String sheet, cud<System.String> columns, System.Int32 rowCount) {
      bool check = !pO.YF(sheet);
      if (!check) {
        throw new Af("ExcelFastWriter", "The sheetName must be specified when using the ExcelFastWriter");
      }
      this.SetSheetName(sheet);
      this.MapColumns(columns);
      this.SetAddedRows(rowCount);
      check = this.workbookInfo != null;
      if (!check) {
        this.workbookInfo = this.workbook.j();
        this.workbookInfo.tJ();
      }
      check = this.workbookRelations != null;
      if (!check) {
        this.workbookRelations = this.workbook.C();
        this.workbookRelations.tJ();
      }
      check = this.archive != null;
      if (!check) {
        this.archive = new WYA(this.workbook.T());
      }
    }

    /// <summary>
    /// Needs Open to have set the archive and sheet name. The sheet's path goes to archive.ts, and
    /// CopyHead then fills the new temporary file up to the insertion point.
    /// </summary>
    public void Begin() {
      cuB tempFile = cuB.p("evdefen", ".xml");
      this.tempFilePath = tempFile.j();
      this.tempWriter = new ckp(tempFile);
      this.archive.ts(this.GetSheetPath(this.sheetName));
      this.CopyHead(this.tempWriter);
    }

    public void WriteRow(cud<System.String> values, cud<System.String> types) {
      this.AppendRow(values, types, this.tempWriter);
    }

    /// <summary>
    /// WriteTail runs first so that every byte is in the temporary file before ReplaceSheet uses
    /// its path.
    /// </summary>
    public void End() {
      this.WriteTail(this.tempWriter);
      this.ReplaceSheet();
    }

    /// <summary>
    /// Each resource is released only if it exists, and the temporary file is deleted when the pO.h
    /// check on its path passes. This lets Close follow a step that failed partway.
    /// </summary>
    public void Close() {
      bool present = this.workbook != null;
      if (!present) {
      } else {
        this.workbook.Y();
      }
      present = this.workbookInfo != null;
      if (!present) {
      } else {
        this.workbookInfo.tF();
      }
      present = this.workbookRelations != null;
      if (!present) {
      } else {
        this.workbookRelations.tF();
      }
      present = this.tempWriter != null;
      if (!present) {
      } else {
        this.tempWriter.Jt();
      }
      present = pO.h(this.tempFilePath);
      if (!present) {
      } else {
        pO.WO(this.tempFilePath);
      }
    }

    /// <summary>
    /// Returns the end row of the dimension as found in the sheet, before added rows were counted,
    /// or 0 if none was seen. bounds[3] is the end row in the order FormatRange uses.
    /// </summary>
    public System.Int32 GetLastRow() {
      bool empty = pO.YF(this.dimension);
      System.Int32 row;
      if (empty) {
        row = 0;
      } else {
        System.Int32[] bounds = WJS.n(this.dimension);
        row = bounds[3];
      }
      return row;
    }

    /// <summary>
    /// Does nothing without an output. A self-closing rows element is left out of the tail, so the
    /// opening &lt;sheetData&gt; is written once, before the first row.
    /// </summary>
    protected void AppendRow(cud<System.String> values, cud<System.String> types, cIZ output) {
      bool check = output == null;
      if (!check) {
        check = this.GetScanState().SelfClosing == true && this.GetScanState().NeedsOpenTag == true;
        if (!check) {
        } else {
          output.kv(pO.rL("<sheetData>", this.encoding));
          this.GetScanState().NeedsOpenTag = false;
        }
        output.kv(pO.rL(this.BuildRow(values, types), this.encoding));
      }
    }

    /// <summary>
    /// Writes the chunk bytes before Scan's Position. When a dimension ref is met, its old value is
    /// remembered, the adjusted range is written in its place, and ProcessRemainder handles the
    /// bytes after it. Once the insertion tag is found, the rest of the chunk becomes the tail.
    /// Otherwise the unwritten bytes move to the front for the next read.
    /// </summary>
    protected ExcelFastWriter.ScanResult ProcessChunk(System.Byte[] buffer, System.Int32 offset, System.Int32 length, cIZ output) {
      System.Int32 usable = length;
      System.Int32 consumed = 0;
      // When the pO.QN test against utf-8 fails and the byte count is odd, the last byte is not
      // decoded. Position is then counted from the shorter length, so that byte is carried into
      // the next read.
      bool check = pO.QN(this.encoding, "utf-8") || (length & 1) == 0;
      if (!check) {
        usable = length - 1;
      }
      System.Char[] chars = pO.Y(buffer, offset, usable, this.encoding).ToCharArray();
      ExcelFastWriter.ScanResult result = this.Scan(chars, usable);
      output.x(buffer, offset, result.Position);
      check = pO.YF(result.Dimension);
      if (!check) {
        System.Int32 size = pO.rL(result.Dimension, this.encoding).Length;
        this.dimension = result.Dimension;
        // Example: a ref value starting at byte 200 and 5 bytes long gives consumed 205, so the
        // remainder is scanned from byte 205, the closing quote.
        consumed = result.Position + size;
        System.String range = this.AdjustDimension(result.Dimension, this.minColumn, this.maxColumn, this.addedRows);
        output.kv(pO.rL(range, this.encoding));
        result = this.ProcessRemainder(buffer, result.Position + size, length - result.Position - size, consumed, output);
      }
      check = !result.Found;
      if (!check) {
        this.tail = new ExcelFastWriter.BufferSegment();
        this.tail.Buffer = buffer;
        System.Int32 tagSize = 0;
        check = !result.SelfClosing;
        if (!check) {
          tagSize = pO.rL("<sheetData/>", this.encoding).Length;
        }
        // A self-closing <sheetData/> is skipped so the tail starts after it; AppendRow and
        // WriteTail write the open and close tags instead.
        this.tail.Offset = result.Position + tagSize;
        this.tail.Count = length - result.Position - tagSize;
        this.SetScanState(result);
      } else {
        // Without an insertion point, the bytes from Position to length, which are an unfinished
        // tag, move to the front, and CopyHead reads new bytes after them.
        this.ShiftLeft(buffer, result.Position, length);
      }
      ExcelFastWriter.ScanResult returned = result;
      return returned;
    }

    private void SetSheetName(System.String name) {
      this.sheetName = name;
    }

    /// <summary>
    /// Scans and writes the bytes after the old dimension value up to Scan's Position, then adds
    /// consumed so that the returned Position counts from the chunk start.
    /// </summary>
    private ExcelFastWriter.ScanResult ProcessRemainder(System.Byte[] buffer, System.Int32 offset, System.Int32 length, System.Int32 consumed, cIZ output) {
      System.Int32 usable = length;
      bool check = pO.QN(this.encoding, "utf-8") || (length & 1) == 0;
      if (!check) {
        usable = length - 1;
      }
      System.Char[] chars = pO.Y(buffer, offset, usable, this.encoding).ToCharArray();
      ExcelFastWriter.ScanResult result = this.Scan(chars, usable);
      output.x(buffer, offset, result.Position);
      result.Position = result.Position + consumed;
      ExcelFastWriter.ScanResult returned = result;
      return returned;
    }

    /// <summary>
    /// Closes a self-closing sheet's rows element, writes the saved tail, then copies the remaining
    /// archive bytes in 4096-byte reads until archive.d returns 0. tail is null unless Scan found
    /// the insertion point.
    /// </summary>
    private void WriteTail(cIZ output) {
      bool check = this.GetScanState().SelfClosing == true;
      if (!check) {
      } else {
        output.kv(pO.rL("</sheetData>", this.encoding));
      }
      output.x(this.tail.Buffer, this.tail.Offset, this.tail.Count);
      check = this.archive == null;
      if (!check) {
        System.Byte[] chunk = new System.Byte[4096];
        for (System.Int32 read = 0; check = (read = this.archive.d(chunk, 0, 4096)) > 0; ) {
          output.x(chunk, 0, read);
        }
      }
      check = output == null;
      if (!check) {
        output.Jt();
      }
    }

    /// <summary>
    /// Keeps the pending unwritten bytes at the front of the buffer and reads after them until the
    /// insertion point is found. Example: 4096 bytes read with a partial tag at byte 4090 gives
    /// pending 6, so the next read fills bytes 6 to 4095.
    /// </summary>
    private void CopyHead(cIZ output) {
      System.Byte[] chunk = new System.Byte[4096];
      System.Int32 read;
      System.Int32 pending = 0;
      bool check = false;
      while ((read = this.archive.d(chunk, pending, 4096 - pending)) > 0) {
        read += pending;
        ExcelFastWriter.ScanResult result = this.ProcessChunk(chunk, 0, read, output);
        pending = read - result.Position;
        check = !result.Found;
        if (!check) {
          break;
        }
      }
    }

    /// <summary>
    /// Passes the sheet path, the index one below archive.dpy.BQ() and the temporary file path to
    /// archive.dpy in that order.
    /// </summary>
    private void ReplaceSheet() {
      System.String path = this.GetSheetPath(this.sheetName);
      this.archive.dpy.d(path);
      this.archive.dpy.l();
      System.Int32 index = this.archive.dpy.BQ() - 1;
      this.archive.dpy.q(index, path);
      this.archive.dpy.h(index, this.tempFilePath);
      this.archive.dpy.T();
    }

    /// <summary>
    /// Returns an empty string for an empty name or before Open has loaded workbook info and
    /// relations. Otherwise the name is looked up in workbook info and resolved through the
    /// relations.
    /// </summary>
    private System.String GetSheetPath(System.String name) {
      System.String path = "";
      System.String result;
      bool check = pO.YF(name) || this.workbookRelations == null || this.workbookInfo == null;
      if (!check) {
        path = this.workbookRelations.d(this.workbookInfo.q(name, true));
      }
      result = path;
      return result;
    }

    /// <summary>
    /// Copies buffer[start..end) to the front and zeroes every later byte. Example: a 10-byte
    /// buffer with start 7 and end 10 ends as bytes 7, 8 and 9 followed by seven zeros.
    /// </summary>
    private System.Byte[] ShiftLeft(System.Byte[] buffer, System.Int32 start, System.Int32 end) {
      System.Int32 index = 0;
      while (index < buffer.Length) {
        if (start < buffer.Length && start < end) {
          buffer[index] = buffer[start++];
        }
        else {
          buffer[index] = 0;
        }

        index++;
      }

      System.Byte[] result = buffer;
      return result;
    }

    /// <summary>
    /// A character state machine. State 0 waits for '&lt;'. State 1 matches &lt;/sheetData&gt;,
    /// state 2 matches &lt;sheetData/&gt;, and state 3 matches &lt;dimension ref=" and collects the
    /// value up to the closing quote. In states 1 and 2 a space keeps the match, and any other
    /// mismatch resets to state 0. An opening &lt;sheetData&gt; that contains rows never matches,
    /// so for such a sheet its closing tag is the insertion point.
    /// </summary>
    private ExcelFastWriter.ScanResult Scan(System.Char[] chars, System.Int32 length) {
      ExcelFastWriter.ScanResult result = new ExcelFastWriter.ScanResult();
      System.Int32 matched = 0;
      System.Int32 pos = 0;
      System.Int32 count = chars.Length;
      System.Int32 state = 0;
      System.Int32 tagStart = 0;
      while (pos < count && !result.Found && pO.YF(result.Dimension)) {
        System.Int32 currentState = state;
        switch (currentState) {
          case 0: {
            bool notOpen = !(chars[pos] == '<');
            if (!notOpen) {
              state = 1;
              tagStart = pos;
              matched++;
            }

            pos++;
            break;
          }

          case 1: {
            bool isS = matched == 1 && chars[pos] == 's';
            bool noMatch;
            if (!isS) {
              bool isD = matched == 1 && chars[pos] == 'd';
              if (!isD) {
                bool isSlash = matched == 1 && chars[pos] == '/';
                // After '</', matched counts the letters of sheetData and reaches 11 on the final
                // a, so the next '>' completes the closing tag.
                bool inClose = (matched == 2 && chars[pos] == 's') || (matched == 3 && chars[pos] == 'h') || (matched == 4 && chars[pos] == 'e') || (matched == 5 && chars[pos] == 'e') || (matched == 6 && chars[pos] == 't') || (matched == 7 && chars[pos] == 'D') || (matched == 8 && chars[pos] == 'a') || (matched == 9 && chars[pos] == 't') || (matched == 10 && chars[pos] == 'a');
                noMatch = (isSlash || inClose) == false;
              }
              else {
                state = 3;
                matched++;
                pos++;
                break;
              }
            }
            else {
              state = 2;
              matched++;
              pos++;
              break;
            }

            if (!noMatch) {
              matched++;
            }
            else {
              bool isEnd = matched == 11 && chars[pos] == '>';
              if (!isEnd) {
                bool isSpace = chars[pos] == ' ';
                if (!isSpace) {
                  state = 0;
                  matched = 0;
                }
              }
              else {
                result.Found = true;
                matched = 0;
              }
            }

            pos++;
            break;
          }

          case 2: {
            bool isH = matched == 2 && chars[pos] == 'h';
            if (!isH) {
              bool isE1 = matched == 3 && chars[pos] == 'e';
              if (!isE1) {
                bool isE2 = matched == 4 && chars[pos] == 'e';
                if (!isE2) {
                  bool isT1 = matched == 5 && chars[pos] == 't';
                  if (!isT1) {
                    bool isD = matched == 6 && chars[pos] == 'D';
                    if (!isD) {
                      bool isA1 = matched == 7 && chars[pos] == 'a';
                      if (!isA1) {
                        bool isT2 = matched == 8 && chars[pos] == 't';
                        if (!isT2) {
                          bool isA2 = matched == 9 && chars[pos] == 'a';
                          // After the nine letters of sheetData, matched is 10, and only '/'
                          // advances it. An opening <sheetData> therefore resets here, while
                          // <sheetData/> completes on '>'.
                          bool isSlash = matched == 10 && chars[pos] == '/';
                          if (isA2 || isSlash) {
                            matched++;
                          }
                          else {
                            bool isEnd = matched == 11 && chars[pos] == '>';
                            if (!isEnd) {
                              bool isSpace = chars[pos] == ' ';
                              if (!isSpace) {
                                state = 0;
                                matched = 0;
                              }
                            }
                            else {
                              result.Found = true;
                              result.SelfClosing = true;
                              matched = 0;
                            }
                          }
                        }
                        else {
                          matched++;
                        }
                      }
                      else {
                        matched++;
                      }
                    }
                    else {
                      matched++;
                    }
                  }
                  else {
                    matched++;
                  }
                }
                else {
                  matched++;
                }
              }
              else {
                matched++;
              }
            }
            else {
              matched++;
            }

            pos++;
            break;
          }

          case 3: {
            bool isI1 = matched == 2 && chars[pos] == 'i';
            if (!isI1) {
              bool isM = matched == 3 && chars[pos] == 'm';
              if (!isM) {
                bool isE1 = matched == 4 && chars[pos] == 'e';
                if (!isE1) {
                  bool isN1 = matched == 5 && chars[pos] == 'n';
                  if (!isN1) {
                    bool isS = matched == 6 && chars[pos] == 's';
                    if (!isS) {
                      bool isI2 = matched == 7 && chars[pos] == 'i';
                      if (!isI2) {
                        bool isO = matched == 8 && chars[pos] == 'o';
                        if (!isO) {
                          bool isN2 = matched == 9 && chars[pos] == 'n';
                          if (!isN2) {
                            bool isBlank = matched == 10 && chars[pos] == ' ';
                            if (!isBlank) {
                              bool isR = matched == 11 && chars[pos] == 'r';
                              if (!isR) {
                                bool isE2 = matched == 12 && chars[pos] == 'e';
                                if (!isE2) {
                                  bool isF = matched == 13 && chars[pos] == 'f';
                                  bool isEquals = matched == 14 && chars[pos] == '=';
                                  bool isQuote = matched == 15 && chars[pos] == '"';
                                  if (isF || isEquals || isQuote) {
                                    matched++;
                                  }
                                  else {
                                    // The 16 characters of the <dimension ref=" prefix have
                                    // matched, so every character up to the closing quote belongs
                                    // to the value.
                                    bool tooShort = matched < 16;
                                    if (!tooShort) {
                                      bool isClosingQuote = chars[pos] == '"';
                                      if (!isClosingQuote) {
                                        matched++;
                                      }
                                      else {
                                        // Example: for <dimension ref="A1:C5" matched is 21 at the
                                        // closing quote, so the value is the 5 characters after
                                        // the 16-character prefix.
                                        tagStart += 16;
                                        result.Dimension = new System.String(chars, tagStart, matched - 16);
                                        matched = 0;
                                      }
                                    }
                                    else {
                                      state = 0;
                                      matched = 0;
                                    }
                                  }
                                }
                                else {
                                  matched++;
                                }
                              }
                              else {
                                matched++;
                              }
                            }
                            else {
                              matched++;
                            }
                          }
                          else {
                            matched++;
                          }
                        }
                        else {
                          matched++;
                        }
                      }
                      else {
                        matched++;
                      }
                    }
                    else {
                      matched++;
                    }
                  }
                  else {
                    matched++;
                  }
                }
                else {
                  matched++;
                }
              }
              else {
                matched++;
              }
            }
            else {
              matched++;
            }

            pos++;
            break;
          }
        }
      }

      // A matched tag leaves state nonzero. Position is then the byte offset of the tag start, or
      // of the ref value, found by subtracting the bytes from there to the end of the text. With
      // no tag in progress, the whole usable length may be written.
      bool tagOpen = !(state == 0);
      if (!tagOpen) {
        result.Position = length;
      }
      else {
        result.Position = length - GetByteCount(chars, tagStart, count, this.encoding);
      }

      ExcelFastWriter.ScanResult returned = result;
      return returned;
    }

    /// <summary>
    /// Emits every column from 0 to maxColumn. Unmapped columns get an empty inline string. Mapped
    /// columns take their type code from the types list, with -99 as pO.Qw's fallback, and their
    /// text from the values list at the mapped position.
    /// </summary>
    protected System.String BuildRow(cud<System.String> values, cud<System.String> types) {
      ckS builder = new ckS();
      builder.Mg("<row>");
      for (System.Int32 column = 0; column <= this.maxColumn; column++) {
        System.String cellType = "inlineStr";
        System.String value = "";
        bool unmapped = column < this.minColumn || !this.columnMap.ContainsKey(column);
        if (!unmapped) {
          cellType = GetCellType(pO.Qw(types.A(this.columnMap.m(column)), -99));
          value = pO.Ya(values.A(this.columnMap.m(column)));
        }

        builder.Mg("").Mg(cellType).Mg("\">");
        // Inline strings put a value in <is><t> and an empty value in an empty <is>; other types
        // put a non-empty value in <v>.
        bool check = !pO.QN(cellType, "inlineStr");
        if (!check) {
          check = !IsEmpty(value);
          if (!check) {
            builder.Mg("<is></is></c>");
          }
          else {
            builder.Mg("<is><t>").Mg(value).Mg("</t></is></c>");
          }
        }
        else {
          check = !IsEmpty(value);
          if (!check) {
            builder.Mg("");
          }
          else {
            builder.Mg("<v>").Mg(value).Mg("");
          }
        }
      }

      builder.Mg("</row>");
      System.String row = builder.ToString();
      return row;
    }

    /// <summary>
    /// Groups the numeric type codes into n, b and d. Every other code, including BuildRow's -99
    /// fallback, becomes inlineStr.
    /// </summary>
    private static System.String GetCellType(System.Int32 dataType) {
      System.String cellType;
      switch (dataType) {
        case 2:
        case 7:
        case 8:
        case 10:
        case 11:
        case 12:
        case 15:
        case 21: {
          cellType = "n";
          break;
        }

        case 3: {
          cellType = "b";
          break;
        }

        case 5:
        case 6:
        case 17: {
          cellType = "d";
          break;
        }

        default: {
          cellType = "inlineStr";
          break;
        }
      }

      return cellType;
    }

    /// <summary>
    /// Scan uses this to turn a character position into a byte offset, which differs from the
    /// character offset when characters take more than one byte.
    /// </summary>
    private static System.Int32 GetByteCount(System.Char[] chars, System.Int32 start, System.Int32 end, System.String encodingName) {
      System.Int32 size = pO.rL(new System.String(chars, start, end - start), encodingName).Length;
      return size;
    }

    /// <summary>
    /// Treats null, the empty string and a string holding only one '\0' as empty.
    /// </summary>
    private static System.Boolean IsEmpty(System.String text) {
      bool hasText = text != null && text.Length != 0 && (text.Length != 1 || text[0] != '\0');
      System.Boolean empty;
      if (!hasText) {
        empty = true;
      }
      else {
        empty = false;
      }

      return empty;
    }

    private void SetScanState(ExcelFastWriter.ScanResult state) {
      this.scanState = state;
    }

    private ExcelFastWriter.ScanResult GetScanState() {
      ExcelFastWriter.ScanResult state = this.scanState;
      return state;
    }

    /// <summary>
    /// Empty names are skipped. Example: names that SkM.G turns into 2 and 4, at list positions 0
    /// and 1, give the map 2→0 and 4→1, with minColumn 2 and maxColumn 4, so BuildRow emits columns
    /// 0 to 4.
    /// </summary>
    protected void MapColumns(cud<System.String> columns) {
      for (System.Int32 index = 0; index < columns.w(); index++) {
        bool check = pO.YF(columns.A(index));
        if (!check) {
          System.Int32 column = SkM.G(columns.A(index));
          this.maxColumn = System.Math.Max(this.maxColumn, column);
          this.minColumn = System.Math.Min(this.minColumn, column);
          this.columnMap.HJ(column, index);
        }
      }
    }

    /// <summary>
    /// The parsed column bounds are lowered by one before being compared with the mapped columns.
    /// Example: bounds [1, 3, 1, 5] with columns 0 to 4 and 2 added rows become [0, 4, 1, 7].
    /// </summary>
    private System.String AdjustDimension(System.String range, System.Int32 firstColumn, System.Int32 lastColumn, System.Int32 rowsAdded) {
      System.Int32[] bounds = WJS.n(range);
      bounds[0] = System.Math.Min(bounds[0] - 1, firstColumn);
      bounds[1] = System.Math.Max(bounds[1] - 1, lastColumn);
      bounds[3] = bounds[3] + rowsAdded;
      System.String adjusted = this.FormatRange(bounds);
      return adjusted;
    }

    /// <summary>
    /// Orders the bounds as first column, last column, first row, last row. Any array other than
    /// four elements gives an empty string.
    /// </summary>
    private System.String FormatRange(System.Int32[] bounds) {
      ckS builder = new ckS();
      bool check = bounds == null || bounds.Length != 4;
      if (!check) {
        builder.Mg(SkM.A(bounds[0])).Mg(pO.Wz(bounds[2])).Mg(":").Mg(SkM.A(bounds[1])).Mg(pO.Wz(bounds[3]));
      }

      System.String range = builder.ToString();
      return range;
    }

    protected void SetAddedRows(System.Int32 rowCount) {
      this.addedRows = rowCount;
    }
  }
}
