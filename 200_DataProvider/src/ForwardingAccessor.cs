/*
 * Passes every result-set call through to an inner set, so subclasses override only what they
 * change. With no inner set, each call returns a neutral value (false, null, 0 or -1) or does
 * nothing. GetCount does not forward: it always returns -1 here.
 */
namespace DataProvider {
    internal abstract class ForwardingAccessor : ResultSet {
        protected ResultSet inner;
        protected ForwardingAccessor(ResultSet innerPass) {
            inner=innerPass;
        }

        /// <summary>
        /// This constructor leaves inner null, so every forwarding member falls back to its default
        /// until a subclass assigns inner.
        /// </summary>
        protected ForwardingAccessor() {
        }

        public ResultSet GetInner() {
            return (inner);
        }

        public virtual int GetCount() {
            return -1;
        }

        public virtual bool HasNextRow() {
            return inner!=null?inner.HasNextRow():false;
        }

        public virtual bool HasPreviousRow() {
            return inner!=null?inner.HasPreviousRow():false;
        }

        public virtual bool Seek(int nIN) {
            return inner!=null?inner.Seek(nIN):false;
        }

        public virtual void Rewind() {
            if (inner!=null) {
                inner.Rewind();
            }
        }

        public virtual ConnectionSettings5[] GetColumns() {
            return inner!=null?inner.GetColumns():null;
        }

        public virtual object GetRawValue(int nRes) {
            return inner!=null?inner.GetRawValue(nRes):null;
        }

        public virtual object GetNestedValue(int nRes,int nCo) {
            return inner!=null?inner.GetNestedValue(nRes,nCo):null;
        }

        public virtual int GetColumnCount() {
            return inner!=null?inner.GetColumnCount():0;
        }

        public virtual int GetCurrentIndex() {
            return inner!=null?inner.GetCurrentIndex():-1;
        }

        public virtual void Accept(IConnectionHandler abOut) {
            if (inner!=null) {
                inner.Accept(abOut);
            }
        }
    }
}
