/*
 * Base for the sheet readers. It holds the sheet name, options, parser, sheet dimension and the
 * columns gathered while a sheet is parsed. WF records the dimension, and ty chooses between a
 * fixed array sized from it and a growing list. oa records a column's data type in whichever store
 * was chosen, and tt returns the columns as an array. current counts the rows returned so far and
 * starts at -1.
 */
using System;
using System.Net.Sockets;
using System.IO.Compression;
using EvdeFen.ODBCm.Json;
using EvdeFen.ODBCm.Json.Extensions;
using EvdeFen.ODBCm.ADO;

namespace rxo220u {
  internal abstract class SheetReader : WYe {
    protected readonly ReaderOptions Options;
    protected readonly WYQ Parser;
    protected readonly System.String SheetName;
    protected WYd dimension;
    protected ColumnInfo[] columnArray;
    protected JQl<ColumnInfo> columnList;
    private System.Boolean fixedColumns = true;
    protected System.Int32 current = -1;
    protected SheetReader(System.String sheet, ReaderOptions options, WYQ parser) {
      this.SheetName = sheet;
      this.Options = options;
      this.Parser = parser;
    }

    public void WF(System.Int32 firstColumn, System.Int32 lastColumn, System.Int32 firstRow, System.Int32 lastRow) {
      this.dimension = new WYd(firstColumn, lastColumn, firstRow, lastRow);
    }

    /// <summary>
    /// In fixed mode a column beyond the array is ignored. In list mode default entries fill any
    /// gap first. Example: with one entry, column 3 adds entries 1 and 2 and then the new one.
    /// </summary>
    public void oa(System.Int32 column, System.Int32 type) {
      bool check = !this.fixedColumns;
      if (!check) {
        check = column < this.columnArray.Length;
        if (check) {
          this.columnArray[column].SetDataType(type);
        }
      }
      else {
        ColumnInfo info = new ColumnInfo(column);
        info.SetDataType(type);
        check = !(column == this.columnList.oc());
        if (!check) {
          this.columnList.Add(info);
        }
        else {
          check = column >= this.columnList.oc();
          if (!check) {
            this.columnList.l(column, info);
          }
          else {
            System.Int32 index;
            for (index = this.columnList.oc(); index < column; index++) {
              ColumnInfo filler = new ColumnInfo(index);
              this.columnList.Add(filler);
            }

            this.columnList.Add(info);
          }
        }
      }
    }

    /// <summary>
    /// ty(true) needs WF to have run first, since the array holds one entry for each index from 0
    /// to dimension.R. In list mode the list starts with the column 0 entry.
    /// </summary>
    public void ty(System.Boolean fixedLayout) {
      this.fixedColumns = fixedLayout;
      bool check = !this.fixedColumns;
      if (!check) {
        this.columnArray = new ColumnInfo[this.dimension.R + 1];
        for (System.Int32 index = 0; index <= this.dimension.R; index++) {
          this.columnArray[index] = new ColumnInfo(index);
        }
      }
      else {
        this.columnList = new JQl<ColumnInfo>();
        this.columnList.Add(new ColumnInfo(0));
      }
    }

    public virtual ColumnInfo[] tt() {
      // In list mode the array is rebuilt from the list on every call.
      bool check = this.fixedColumns || !(this.columnList.oc() > 0);
      ColumnInfo[] columns;
      if (!check) {
        this.columnArray = new ColumnInfo[this.columnList.oc()];
        this.columnArray = this.columnList.f();
      }

      columns = this.columnArray;
      return columns;
    }

    public virtual WYd tP() {
      WYd range = this.dimension;
      return range;
    }

    public abstract void tH(System.Object[] row);

    public abstract System.Object[] tQ();

    public abstract void tg();

    public abstract System.Boolean tX();

    public abstract void tZ();
  }
}
