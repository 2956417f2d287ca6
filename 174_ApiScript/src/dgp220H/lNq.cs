/*
 * Walks a document list forward from position -1: G reports whether another item follows, and a
 * advances and returns it. A null or empty list gives false.
 */
namespace dgp220H {
    /// <summary>
    /// An iterator over a list of documents.
    /// </summary>
    internal sealed class lNq {
        private readonly Xma<lrw> items;
        private int position = -1;

        public lNq(Xma<lrw> documents) {
            items = documents;
        }

        public bool G() {
            if (items == null || items.bc() == 0) {
                return false;
            }

            return position + 1 < items.bc();
        }

        public lrw a() {
            return items.Ay(++position);
        }
    }
}
