/*
 * Presents fetched rows as flattened columns whose names are paths into fetched values. Jd asks
 * the schema for those columns. Wi splits a column's name with parser, finds the fetched column it
 * starts from, reads that value and, for nested values, walks the path before converting the
 * result. Row movement is handed to the base EUb.
 */
using fensato;
using System;

namespace fensato {
    internal sealed class FlattenedResultSet : EUb, SN, zA {
        private readonly PathParser parser;
        private readonly zy converter;
        private Vzb[] columns;
        private readonly EIy schema;
        public FlattenedResultSet(EUW connection, string query, EIy schema, zy converter, PathParser parser, bool option) : base(connection, query, null, true, option) {
            this.parser = parser;
            this.converter = converter;
            this.schema = schema;
        }
        public bool JE() {
            return false;
        }
        public bool JA() {
            return xu();
        }
        /// <summary>
        /// -1 is handled by X(); any other value moves to that row through V.
        /// </summary>
        public bool Ju(int row) {
            if (row == -1) {
                return X();
            }
            return V(row);
        }
        public Vzb[] Jd() {
            // Reloads when never loaded or loaded empty, passing f(), the same list FindColumn
            // searches; Jt, Wi and JH read columns directly and need Jd to have run first.
            if (columns == null || columns.Length == 0) {
                columns = schema.yF(f());
            }
            return columns;
        }
        public object Jt(int column) {
            int type = columns[column].I();
            return Wi(column, type);
        }
        public object Wi(int column, int type) {
            string name = columns[column].K();
            string alias = columns[column].Hi();
            object[] path = parser.Split(name);
            // Prefers the source name stored under EUN.D; otherwise the first path step names the
            // fetched column.
            string source = columns[column].Bv(EUN.D) != null ? columns[column].Bv(EUN.D) : path[0].ToString();
            int index = FindColumn(source);
            // The alias is tried only when the source name matches no fetched column; if both
            // fail, an error names the column.
            if (index == -1) {
                index = FindColumn(alias);
                if (index == -1) {
                    throw EUU.h("FlattenResultSet", "The column name '{0}' is unknown.", new object[] { name });
                }
            }
            object value = yx(index);
            int scale = columns[column].b();
            // Values passing EIO.r are walked with the full path and turned into text: nested
            // results through EIO.e, others through ToString, null as an empty string. converter.D
            // then parses that text to the requested type using the column's scale.
            if (EIO.r(value)) {
                string text;
                object element = EIO.r(path, value);
                if (EIO.r(element)) {
                    text = EIO.e(EIO.r(path, value), false, dgl.c().dfy);
                } else if (element != null) {
                    text = element.ToString();
                } else {
                    text = "";
                }
                return converter.D(text, type, scale);
            }
            // Other values convert from the fetched column's own type, not the flattened column's.
            return EUM.V(converter, value, f()[index].Q(), type);
        }
        public int JH() {
            return columns.Length;
        }
        public int JR() {
            return -1;
        }
        public void JW(zL listener) {
        }
        /// <summary>
        /// Returns the first fetched column whose name matches by PP.xc, or -1.
        /// </summary>
        private int FindColumn(string name) {
            for (int index = 0; index < f().Length; index++) {
                EIQ column = f()[index];
                if (PP.xc(column.e(), name)) {
                    return index;
                }
            }
            return -1;
        }
        public bool Od(int row) {
            return V(row);
        }
        public int EH() {
            return g();
        }
        public void OH(int value) {
        }
        public int ER() {
            return 0;
        }
        public bool El() {
            return false;
        }
        public bool Ei() {
            return n();
        }
        public bool Es() {
            return S;
        }
    }
}
