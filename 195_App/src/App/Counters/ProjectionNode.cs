/*
 * Describes what a filter condition tells about one level of a key path: either a bounded position
 * with a set of permitted names, or an unbounded node that keeps the condition itself as its
 * source. ProjectionResolver builds these for single comparisons and merges them, with
 * IntersectWith for Or and UnionWith for And. A merge that cannot keep a bound collapses the node
 * to the merge condition.
 */
using System;
using System.Data.Common;

namespace App.Counters {
    internal class ProjectionNode {
        public int position;

        public bool isBounded;

        public ColumnValue source;

        private KeyIndex<string, string> names;

        public static ProjectionNode FromSource(ColumnValue value) {
            ProjectionNode node = new ProjectionNode();
            node.isBounded = false;
            // int.MaxValue makes any bounded node count as lower in UnionWith.
            node.position = int.MaxValue;
            node.source = value;
            return node;
        }

        public static ProjectionNode FromIndex(int index) {
            ProjectionNode node = new ProjectionNode();
            node.isBounded = true;
            node.position = index;
            return node;
        }

        public static ProjectionNode FromExclusiveIndex(int index) {
            ProjectionNode node = new ProjectionNode();
            node.isBounded = true;
            // Stores the level above index, so index 2 gives position 1.
            node.position = index - 1;
            return node;
        }

        private static string[] EmptyNames = new string[0];

        public void AddName(string name) {
            if (names == null) {
                names = new KeyIndex<string, string>();
            }

            names.g(name, name);
        }

        public string[] GetNames() {
            String[] result;
            if (names == null) {
                result = EmptyNames;
                return result;
            }

            result = KeywordValidator.tO<string, string>(names, true);
            return result;
        }

        private void Reset(Condition condition) {
            this.isBounded = false;
            this.source = condition;
            this.names = null;
        }

        private void MergeSource(ProjectionNode other, MergeKind kind) {
            if (source == null) {
                source = other.source;
            } else if (other.source != null) {
                source = new IMergeNode(source, kind, other.source);
            }
        }

        public void IntersectWith(ProjectionNode other, IMergeNode merge) {
            // Or keeps a bound only when both sides are bounded at the same position; the name
            // sets are then combined.
            if (!isBounded || !other.isBounded || !(position == other.position)) {
                Reset(merge);
                return;
            }

            KeyEnumerator keys = KeywordValidator.dd<string, string>(other.names);
            while (keys.UM()) {
                this.AddName((string) keys.Ub());
            }
            MergeSource(other, MergeKind.Or);
        }

        public void UnionWith(ProjectionNode other, IMergeNode merge) {
            // Both sides unbounded under And: the node falls back to the whole merge.
            if (!isBounded && !other.isBounded) {
                Reset(merge);
                return;
            }

            // At equal positions, each current name that other lacks is passed to names.y.
            // Otherwise the side with the lower position supplies the bound and names.
            if (isBounded && other.isBounded && position == other.position) {
                string[] current = GetNames();
                foreach (string name in current) {
                    if (other.names == null || !other.names.ContainsKey((object) name)) {
                        names.y(name);
                    }
                }
                MergeSource(other, MergeKind.And);
            } else if (other.position < position) {
                isBounded = other.isBounded;
                position = other.position;
                names = other.names;
            }

            MergeSource(other, MergeKind.And);
        }
    }
}
