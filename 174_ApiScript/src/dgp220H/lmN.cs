/*
 * Builds flat rows from a document stream. Oq passes bytes to an lrv parser created with this
 * instance. Ay with a null name starts a row, and named Ay and WF calls walk a column tree in step
 * with the document, keeping container columns on ColumnStack. The scalar methods set
 * currentValue, which WF stores at the column's S index when its w flag is set. A container whose
 * column has w set is captured as JSON text in jsonBuilder and stored whole. WF with a null name
 * passes the row to C.Wi.
 */
namespace dgp220H {
    internal sealed class lmN : lmv, lrl {
        private object[] row;
        private object currentValue;
        private lqO currentColumn;
        private readonly aPi columns;
        private readonly lmN.ColumnStack columnStack;
        private readonly lrv parser;
        private readonly lqO rootColumn;
        private readonly lms valueFormatter;
        /// <summary>
        /// Reused across containers; WF clears it with B(0) after storing the captured text.
        /// </summary>
        private readonly aKj jsonBuilder = new aKj();
        private bool buildingJson = false;
        public lmN(lNO b, lmq c, lqO d, lrg f) : base(b, c) {
            columnStack = new lmN.ColumnStack();
            columns = d.U();
            parser = new lrv(this, f);
            this.rootColumn = d;
            valueFormatter = new lms(base.k.dke, base.k.X, base.k.dkz);
        }
        public override void Oq(byte[] b, int c, int d) {
            parser.L(b, c, d);
        }
        public void Ax(int b, string c) {
        }
        /// <summary>
        /// Strings of parser type 7 are converted through lms.j when settings dkp equals 1. The
        /// JSON capture still receives the raw b, not the converted value.
        /// </summary>
        public void yZ(string b) {
            currentValue = b;
            if (parser.o() == 7 && base.k.dkp == (lNK)1) {
                currentValue = lms.j(lms.q, b, true);
            }
            if (buildingJson) {
                valueFormatter.j(jsonBuilder, parser.o(), parser.w(), (object)b, true);
            }
        }
        /// <summary>
        /// Closes the JSON bracket for types 3 and 4 during capture. It then stores either the
        /// captured text, ending capture, or currentValue. A named end moves to the column's b,
        /// popping the stack first for containers, and falls back to the stack top when that is
        /// null.
        /// </summary>
        public void WF(string b) {
            if (buildingJson) {
                if (parser.o() == 3) {
                    jsonBuilder.ys("}");
                } else if (parser.o() == 4) {
                    jsonBuilder.ys("]");
                }
            }
            if (currentColumn != null && currentColumn.w) {
                if (buildingJson && (parser.o() == 3 || parser.o() == 4)) {
                    row[currentColumn.S] = jsonBuilder.ToString();
                    buildingJson = false;
                    jsonBuilder.B(0);
                } else {
                    row[currentColumn.S] = currentValue;
                }
            }
            if (b != null) {
                int type = parser.o();
                if (type == 3 || type == 4) {
                    currentColumn = columnStack.Pop();
                    if (currentColumn != null) {
                        currentColumn = currentColumn.b;
                    }
                } else {
                    if (currentColumn != null) {
                        currentColumn = currentColumn.b;
                    }
                }
                if (currentColumn == null) {
                    currentColumn = columnStack.Peek();
                }
            } else {
                if (C != null) {
                    C.Wi(row);
                }
            }
        }
        /// <summary>
        /// A null name allocates a row of columns.f() slots and pushes the root column. Otherwise
        /// the column moves to its child b through e. Types 3 and 4 push that child and, if its w
        /// flag is set, start capture with { or [ and return. During capture, a name gets a leading
        /// comma unless parser.Y() is true, and a quoted key when parser.B() is true.
        /// </summary>
        public void Ay(string b, int c) {
            if (b == null) {
                row = new object[columns.f()];
                currentColumn = this.rootColumn;
                columnStack.Push(currentColumn);
                return;
            }
            if (currentColumn != null) {
                currentColumn = currentColumn.e(b);
            }
            if (c == 3 || c == 4) {
                columnStack.Push(currentColumn);
                if (currentColumn != null && currentColumn.w) {
                    buildingJson = true;
                    if (c == 3) {
                        jsonBuilder.ys("{");
                    } else {
                        jsonBuilder.ys("[");
                    }
                    return;
                }
            }
            if (buildingJson) {
                if (!parser.Y()) {
                    jsonBuilder.ys(", ");
                }
                if (parser.B()) {
                    jsonBuilder.ys("\"").ys(b).ys("\"").ys(": ");
                }
                if (c == 3) {
                    jsonBuilder.ys("{");
                } else if (c == 4) {
                    jsonBuilder.ys("[");
                }
            }
        }
        /// <summary>
        /// Like the value methods that follow, it keeps the boxed value for WF and appends it to
        /// the JSON only during capture.
        /// </summary>
        public void Wu(long b) {
            currentValue = b;
            if (buildingJson) {
                valueFormatter.j(jsonBuilder, parser.o(), parser.w(), currentValue, true);
            }
        }
        public void Wq(int b) {
            currentValue = b;
            if (buildingJson) {
                valueFormatter.j(jsonBuilder, parser.o(), parser.w(), currentValue, true);
            }
        }
        public void Ws(System.Nullable<decimal> b) {
            currentValue = b;
            if (buildingJson) {
                valueFormatter.j(jsonBuilder, parser.o(), parser.w(), currentValue, true);
            }
        }
        public void WO(System.Nullable<double> b) {
            currentValue = b;
            if (buildingJson) {
                valueFormatter.j(jsonBuilder, parser.o(), parser.w(), currentValue, true);
            }
        }
        public void WE(bool b) {
            currentValue = b;
            if (buildingJson) {
                valueFormatter.j(jsonBuilder, parser.o(), parser.w(), currentValue, true);
            }
        }
        /// <summary>
        /// Maps Peek, Pop and Push onto aPP's j, w and D.
        /// </summary>
        private sealed class ColumnStack {
            private aPP<lqO> items;
            public ColumnStack() {
                items = new aPP<lqO>();
            }
            public lqO Peek() {
                return items.j();
            }
            public lqO Pop() {
                return items.w();
            }
            public void Push(lqO column) {
                items.D(column);
            }
        }
    }
}
