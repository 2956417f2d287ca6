/*
 * Visitor that scans a statement tree and records three yes/no findings: whether an Lyq node
 * occurs (g), whether an Lyn node occurs (J), and whether any LzU with T() true is visited (o).
 * Table sources are walked through nested statements, nested tables and join chains, and
 * references are resolved to their table and walked too. The flags are only ever set, never
 * cleared, so one instance serves a single scan; LmU, Lms and Lmy each create a fresh one in jr.
 */
using System;
namespace dds240O
{
    internal sealed class LmA : LRB
    {
        private bool hasFirstKind = false;

        private bool hasSecondKind = false;

        private bool hasFlaggedQuery = false;

        /// <summary>
        /// A null table ends recursion. When Z() holds, the table's w() statement is visited with
        /// this inspector; then g() is followed when YP() holds. The loop follows each join's m()
        /// table and moves table forward, so a chain of joins is walked.
        /// </summary>
        public void jM(gtt table) {
            LPR join;
            bool skip = table == null;
            if (skip) {
            }
            else {
                skip = !table.Z();
                if (skip) {
                }
                else {
                    try {
                        table.w().jf(this);
                    }
                    catch (System.Exception ex) {
                        // A failure inside the nested visit is wrapped in kR, which propagates out
                        // of jf, where the calling steps catch and record it.
                        throw new kR((string)null, (string)null, ex);
                    }
                }

                skip = !table.YP();
                if (skip) {
                }
                else {
                    this.jM(table.g());
                }

                while (table.Ym()) {
                    join = table.Q();
                    this.jM(join.m());
                    table = join.m();
                }
            }
        }

        public void jM(LAn statement) {
            bool skip = !((object)statement is LzU) || !((LzU)(object)statement).T();
            if (skip) {
            }
            else {
                this.hasFlaggedQuery = true;
            }
        }

        /// <summary>
        /// Columns contribute nothing to any flag.
        /// </summary>
        public void jM(LAP column) {
        }

        public void jM(Lym node) {
            bool skip = !((object)node is Lyq);
            if (skip) {
            }
            else {
                this.hasFirstKind = true;
            }

            skip = !((object)node is Lyn);
            if (skip) {
            }
            else {
                this.hasSecondKind = true;
            }
        }

        /// <summary>
        /// Resolves the reference through gtt.h and R to a table and walks that table like any
        /// other.
        /// </summary>
        public void jM(LyR reference) {
            this.jM(gtt.h(reference.s()).R(reference.o()).k());
        }

        public bool g() {
            bool found = this.hasFirstKind;
            return found;
        }

        public bool J() {
            bool found = this.hasSecondKind;
            return found;
        }

        public bool o() {
            bool found = this.hasFlaggedQuery;
            return found;
        }
    }
}
