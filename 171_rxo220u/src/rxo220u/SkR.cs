/*
 * Writes cell values into a sheet of a file through a WYn writer. By default it writes one row
 * from the value, dataType and cell lists. When batchInsert is set, it writes one row per
 * RowValueAttr entry, and all rows share one dataType and cell list. RowId, or RowId# in batch
 * mode, is written to the request for each row. writer.C runs after all rows, then FL. Any
 * exception is rethrown as Af with the original attached. writer.p runs in finally, and its own
 * exceptions are swallowed so they cannot replace the first failure.
 */
using System;

namespace rxo220u {

    internal class SkR : SkS, fV {

        /// <summary>
        /// These fields persist between calls. ReadList clears each list before filling it, so
        /// every row starts from an empty list.
        /// </summary>
        private cef context;
        private int rowId;
        private cud<string> values = new cud<string>();
        private cud<string> dataTypes = new cud<string>();
        private cud<string> cells = new cud<string>();

        public string yg() {
            string result = "";
            return result;
        }

        public void HQ(cef request) {
            WYn writer = null;
            this.context = request;
            try {
                SkM.b("sheet", this.context);
                string sheet = this.context.kc("sheet");
                // Strips an address from the sheet text: cuZ.m gets 0 and the index of the first
                // "#", or of the first "!" when there is no "#".
                sheet = this.GetSheetName(sheet);
                SkM.b("file", this.context);
                writer = new WYn(this.context.kc("file"));
                bool batchInsert = pO.QH(this.context.kc("batchInsert"), false);
                if (batchInsert) {
                    int rowCount = this.context.kF("RowValueAttr");
                    this.ReadList("dataType", dataTypes);
                    this.ReadList("cell", cells);
                    writer.l(sheet, cells, rowCount);
                    writer.f();
                    for (int index = 0; index < rowCount; index++) {
                        // Each iteration reads the list whose name ay returns for that
                        // RowValueAttr index, so each row keeps its values under a separately
                        // named list.
                        this.ReadList(this.context.ay("RowValueAttr", index), this.values);
                        // As in the single-row path, an empty cell list is rejected, and values,
                        // types and cells must all have the same count.
                        if (this.values.w() == dataTypes.w() && cells.w() != 0 && this.values.w() == cells.w()) {
                            writer.G(this.values, dataTypes);
                        } else {
                            throw new Af("FastInsert", "The cells and values must match.");
                        }
                        // If O() returns 10, three batch rows report 11, 12 and 13. The single-row
                        // path uses O() + 1.
                        rowId = writer.O() + index + 1;
                        this.context.aa("RowId#", pO.Wz(rowId));
                    }
                } else {
                    this.ReadList("value", this.values);
                    this.ReadList("dataType", dataTypes);
                    this.ReadList("cell", cells);
                    writer.l(sheet, cells, 1);
                    writer.f();
                    // An empty cell list, or any count mismatch among values, types and cells,
                    // throws before the writer receives the row.
                    if (this.values.w() == dataTypes.w() && cells.w() != 0 && this.values.w() == cells.w()) {
                        writer.G(this.values, dataTypes);
                    } else {
                        throw new Af("FastInsert", "The cells and values must match.");
                    }
                    rowId = writer.O() + 1;
                    this.context.aa("RowId", pO.Wz(rowId));
                }
                // C runs only after every row succeeded, and FL then closes the single result
                // record.
                writer.C();
                this.context.FL();
            } catch (Exception ex) {
                throw new Af("FastInsert", pO.Fh(ex), ex);
            } finally {
                if (writer != null) {
                    try {
                        writer.p();
                    } catch (Exception) {
                    }
                }
            }
        }

        private void ReadList(string name, cud<string> target) {
            int count = this.context.kF(name);
            target.Clear();
            for (int index = 0; index < count; index++) {
                target.T(index, pO.Qf(this.context.ay(name, index), ""));
            }
        }

        private string GetSheetName(string sheet) {
            int position = sheet.IndexOf("#");
            if (position == -1) {
                position = sheet.IndexOf("!");
            }
            if (position != -1) {
                sheet = cuZ.m(sheet, 0, position);
            }
            return sheet;
        }

    }

}
