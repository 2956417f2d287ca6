/*
 * LIX chains readers over several tables: provider.g creates a reader for the current table, and
 * rH moves to the next table when that reader is exhausted, closing the old one first. rt skips
 * empty pages across table boundaries. When ThrowsKeyNotFound is set, an LOU error moves on to the
 * next table instead of failing. Other calls forward to whichever reader is current.
 */
using System;

namespace dds240O {
    internal sealed class LIX : Lgq, Lgy, FF {
        private int tableIndex;
        private me metadata;
        private gOR[] tables;
        private Lgq current;
        private PU provider;
        private gOC options;
        private int firstSetting;
        private int secondSetting;
        private Oky inputs;
        private string label;

        public LIX(PU provider, me metadata, gOR[] tables, gOC options, int firstSetting, int secondSetting, string label, Oky inputs) {
            tableIndex = 0;
            this.label = label;
            this.metadata = metadata;
            this.tables = tables;
            this.provider = provider;
            this.firstSetting = firstSetting;
            this.secondSetting = secondSetting;
            this.inputs = inputs;
            this.options = options;
            // The first reader is created at once, so tables must contain at least one element; an
            // empty array throws IndexOutOfRangeException here.
            this.current = this.provider.g(metadata, this.tables[tableIndex], this.options, this.firstSetting, this.secondSetting, this.label, this.inputs);
        }

        public LCd<OWV> rt() {
            LCd<OWV> rows;
            try {
                rows = current.rt();
            } catch (kR e) {
                // When ThrowsKeyNotFound is set, an LOU error advances through rH and reads again
                // by recursion; with no further reader, it returns an empty list.
                if (jd.Ub(e, typeof(LOU)) && provider.bnq.Xt("ThrowsKeyNotFound", false)) {
                    if (rH()) {
                        rows = rt();
                    } else {
                        rows = new LCd<OWV>();
                    }
                } else {
                    throw;
                }
            }

            // Null or empty pages are skipped by advancing until a page has rows or rH returns
            // false.
            while ((rows == null || rows.jD() == 0) && rH()) {
                rows = this.current.rt();
            }

            return rows;
        }

        public string rp() {
            string token = current.rp();
            return token;
        }

        public LCd<OWV> rX() {
            LCd<OWV> rows = current.rX();
            return rows;
        }

        public yk rO() {
            yk result = current.rO();
            return result;
        }

        /// <summary>
        /// With 3 tables, once the reader for tables[2] is exhausted, tableIndex+1 equals 3 and
        /// false is returned. Before that, the old reader is closed and replaced, and true is
        /// returned without checking whether the new reader has rows.
        /// </summary>
        public bool rH() {
            if (current.rH()) {
                return true;
            }

            if ((tableIndex + 1) >= tables.Length) {
                return false;
            }

            ++tableIndex;
            gOR table = tables[tableIndex];
            current.Kz();
            current = provider.g(metadata, table, options, firstSetting, this.secondSetting, label, inputs);
            return true;
        }

        public void Kz() {
            this.current.Kz();
        }

        public void tW(string token) {
            // The token is forwarded only when the current reader is LIk or LOA; other readers
            // ignore it.
            if (current is LIk) {
                ((LIk) this.current).tW(token);
            } else if (current is LOA) {
                ((LOA) this.current).tW(token);
            }
        }

        public System.Exception rL() {
            System.Exception error = current.rL();
            return error;
        }
    }
}
