/*
 * Wraps one ITypeNode as a comparable endpoint whose sort offset starts unset at int.MinValue. The
 * offset is filled once, by Resolve from bindings or by ApplyOffset from a common offset,
 * whichever runs first. Ordering goes through the EndpointOrder given at construction, which both
 * CompareEndpoints and Equals use; the nested EndpointComparer is one such order. Shift replaces
 * the held node at most once, and non-literal hash codes are cached on first use.
 */
using DataProvider;
using System;
using System.Collections.Generic;
using System.Data;

namespace DataProvider {
    internal class Endpoint : ValueHolder3<ITypeNode> {
        public sealed class EndpointComparer : EndpointOrder, IComparer<Endpoint> {
            private ICompilationContext context;

            public EndpointComparer(ICompilationContext context) {
                this.context = context;
            }

            /// <summary>
            /// Identical references tie at once, and two literals compare by their nodes' CompareTo
            /// under the context. Any other pair, including a literal against a non-literal,
            /// compares by name and then by owner alias, both ignoring case. So "a.X" against "b.x"
            /// ties on name and is ordered by "a" against "b".
            /// </summary>
            public int Compare(Endpoint one, Endpoint two) {
                if (one == two) {
                    return 0;
                }
                ITypeNode first = one.GetValue();
                ITypeNode second = two.GetValue();
                if (first.IsLiteral() && second.IsLiteral()) {
                    return first.CompareTo(second, context);
                }
                int num = StringHelper2.CompareIgnoreCase(first.GetName(), second.GetName());
                if (num != 0) {
                    return num;
                }
                return StringHelper2.CompareIgnoreCase(first.GetOwner().GetAlias(), second.GetOwner().GetAlias());
            }
        }

        private int hashCode = -1;

        /// <summary>
        /// int.MinValue marks an unset offset, and Resolve and ApplyOffset write only while it
        /// holds. Fragment.Combiner.Dispatch treats this value, read from the pivot, as having no
        /// common offset and keeps both fragments.
        /// </summary>
        private int sortOffset = int.MinValue;

        /// <summary>
        /// Guards Shift so the held node is replaced at most once; later calls are ignored even
        /// when they pass a different offset.
        /// </summary>
        private bool shifted;

        private EndpointOrder comparer;

        public Endpoint(ITypeNode column, EndpointOrder columnComparer)
            : base(column) {
            comparer = columnComparer;
        }

        /// <summary>
        /// When bindings give no settings for the node, the offset stays unset, so a later Resolve
        /// or ApplyOffset can still fill it.
        /// </summary>
        public void Resolve(MetadataCache2 bindings) {
            if (sortOffset == int.MinValue) {
                ITypeNode node = this.GetValue();
                ConnectionSettings5 settings = bindings.Resolve(node);
                if (settings != null) {
                    sortOffset = settings.GetPort();
                }
            }
        }

        public int GetSortOffset() {
            return sortOffset;
        }

        /// <summary>
        /// Records begin only if no offset is set yet and begin itself is set. When begin also
        /// differs from the node's GetDepth, the node's data is replaced with the value of the
        /// element returned by BoundFactory.d for node, begin and context. An offset that is
        /// already set blocks both steps.
        /// </summary>
        public void ApplyOffset(int begin, ICompilationContext context) {
            if (sortOffset == int.MinValue && begin != int.MinValue) {
                sortOffset = begin;
                ITypeNode node = this.GetValue();
                if (begin != node.GetDepth()) {
                    IElement element = BoundFactory.d(node, begin, context);
                    node.SetData(element.GetValue());
                }
            }
        }

        /// <summary>
        /// Passes kb() minus offset to tb on the node returned by ke, then holds that node instead.
        /// For example, with kb() at 7 and offset 3, tb receives 4.
        /// </summary>
        public void Shift(int offset) {
            if (!shifted) {
                shifted = true;
                ITypeNode node = this.GetValue();
                ITypeNode copy = node.ke();
                copy.tb(copy.kb() - offset);
                SetValue(copy);
            }
        }

        public string GetLabel() {
            return this.GetValue().GetOwner().GetAlias();
        }

        public bool IsSolid() {
            return this.GetValue().IsLiteral();
        }

        public int CompareEndpoints(Endpoint o) {
            return comparer.Compare(this, o);
        }

        /// <summary>
        /// The hash is built from the lower-cased owner alias followed by the name. All literal
        /// endpoints share -1.
        /// </summary>
        public override int GetHashCode() {
            // Lower-casing the joined alias and name matches the case-insensitive comparison in
            // EndpointComparer, so endpoints differing only in case hash alike.
            if (hashCode == -1 && !IsSolid()) {
                hashCode = (this.GetValue().GetOwner().GetAlias() + this.GetValue().GetName()).ToLower().GetHashCode();
            }
            return hashCode;
        }

        /// <summary>
        /// Equal when both endpoints are literals or both are not, and the comparer finds no
        /// difference; a null or other object is never equal.
        /// </summary>
        public override bool Equals(object obj) {
            if (this == obj) {
                return true;
            }
            Endpoint other = obj as Endpoint;
            return other != null && IsSolid() == other.IsSolid() && CompareEndpoints(other) == 0;
        }
    }
}
