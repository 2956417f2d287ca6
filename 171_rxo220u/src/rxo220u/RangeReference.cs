/*
 * Parses a sheet, a separator and a range into a sheet name and a CellRange. It returns null when
 * the text has neither '#' nor '!', or when any step throws. '#' is the separator when present,
 * otherwise '!'. The range is split on ':', and a single part serves as both start and end.
 */
using System;
using System.Net.Sockets;
using System.IO.Compression;
using EvdeFen.ODBCm.Json;
using EvdeFen.ODBCm.Json.Extensions;
using EvdeFen.ODBCm.ADO;

namespace rxo220u {
  internal sealed class RangeReference {
    private RangeReference(System.String sheet, CellRange range) {
      this.SheetName = sheet;
      this.Range = range;
      this.Valid = true;
    }

    private static System.Boolean HasSeparator(System.String text) {
      bool found = text != null && (text.IndexOf("#") != -1 || !(text.IndexOf("!") == -1));
      return found;
    }

    public readonly CellRange Range;
    public readonly System.String SheetName;
    public readonly System.Boolean Valid;
    public static RangeReference Parse(System.String text) {
      bool check = RangeReference.HasSeparator(text);
      RangeReference result;
      if (!check) {
        result = null;
      }
      else {
        try {
          System.Int32 separator = text.IndexOf("#");
          check = !(separator == -1);
          if (!check) {
            separator = text.IndexOf("!");
          }

          System.String sheet = cuZ.m(text, 0, separator);
          sheet = WJS.l(sheet);
          System.String rangeText = cuZ.l(text, separator + 1);
          System.String[] parts = pO.bE(rangeText, ":");
          System.Int32[] start = new System.Int32[2];
          System.Int32 startPart = 0;
          System.Int32 endPart = 1;
          // The pair from WJS.i is read as the row at index 0 and the column at index 1.
          System.Int32 rowIndex = 0;
          System.Int32 columnIndex = 1;
          start = WJS.i(parts[startPart]);
          check = !(parts.Length == 1);
          if (!check) {
            endPart = 0;
          }

          System.Int32[] end = new System.Int32[2];
          // The end part may be open. ** leaves both row and column at -1, *N fixes only row N,
          // and a trailing * fixes only the column named before it. Example: *10 gives end row 10
          // and end column -1.
          check = !parts[endPart].Equals("**");
          if (!check) {
            end[rowIndex] = -1;
            end[columnIndex] = -1;
          }
          else {
            check = !parts[endPart].StartsWith("*");
            if (!check) {
              end[columnIndex] = -1;
              System.String rowText = parts[endPart].Substring(1);
              end[rowIndex] = Int32.Parse(rowText);
            }
            else {
              check = !parts[endPart].EndsWith("*");
              if (!check) {
                System.String columnText = parts[endPart].Substring(0, parts[endPart].Length - 1);
                end[columnIndex] = WJS.b(columnText);
                end[rowIndex] = -1;
              }
              else {
                end = WJS.i(parts[endPart]);
              }
            }
          }

          result = new RangeReference(sheet, new CellRange(start[columnIndex], end[columnIndex], start[rowIndex], end[rowIndex]));
        }
        catch (System.Exception) {
          result = null;
        }
      }

      return result;
    }
  }
}
