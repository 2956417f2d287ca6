/*
 * Wraps the object held in Source and gives its members readable names. Every accessor casts
 * Source to JJ and forwards the call, passing any index through unchanged. Source must be assigned
 * before any call. A null Source fails at the member call, and an object of another type fails at
 * the cast.
 */
namespace Labels {
    /// <summary>
    /// A base class for inheriting convenience methods for manipulating the output of metadata commands.
    /// </summary>
    
    internal class ReaderAdapter {
        
        /// <summary>
        /// Nothing here sets this field. Each call casts it to JJ again, so it can be swapped
        /// between calls, and the next call reads from the new object.
        /// </summary>
        protected internal object Source;
        
        ///<summary>
        /// Default constructor
        ///</summary>
        
        protected internal ReaderAdapter() {
        }
        
        /// <summary>
        /// The two count accessors return ints and call different JJ overloads: v() here, and f()
        /// in GetFieldCount. The indexed f(int) is what GetTypeAt uses.
        /// </summary>
        public virtual int GetRowCount() {
            int count = ((JJ)this.Source).v();
            return count;
        }
        
        public virtual string GetValueAt(int index) {
            string value = ((JJ)this.Source).l(index);
            return value;
        }
        
        public virtual string GetStringAt(int index) {
            string value = ((JJ)this.Source).y(index);
            return value;
        }
        
        public virtual string GetTypeAt(int index) {
            string value = ((JJ)this.Source).f(index);
            return value;
        }
        
        public virtual string GetNameAt(int index) {
            string value = ((JJ)this.Source).G(index);
            return value;
        }
        
        public virtual int GetFieldCount() {
            int count = ((JJ)this.Source).f();
            return count;
        }
        
        public virtual string GetDisplayAt(int index) {
            string value = ((JJ)this.Source).b(index);
            return value;
        }
        
        public virtual string GetLabelAt(int index) {
            string value = ((JJ)this.Source).N(index);
            return value;
        }
        
        public virtual string GetTitleAt(int index) {
            string value = ((JJ)this.Source).C(index);
            return value;
        }
        
        public virtual string GetDescriptionAt(int index) {
            string value = ((JJ)this.Source).X(index);
            return value;
        }
        
        public virtual string GetCurrentName() {
            string value = ((JJ)this.Source).b();
            return value;
        }
        
        public virtual string GetCurrentValue() {
            string value = ((JJ)this.Source).y();
            return value;
        }
        
        public virtual string GetCurrentType() {
            string value = ((JJ)this.Source).D();
            return value;
        }
        
        public virtual string GetCurrentLabel() {
            string value = ((JJ)this.Source).P();
            return value;
        }
        
        /// <summary>
        /// Returns nothing. The filter string goes straight to J(string), while the parameterless
        /// J() is what GetCurrentPath reads.
        /// </summary>
        public virtual void SetFilter(string filter) {
            ((JJ)this.Source).J(filter);
        }
        
        /// <summary>
        /// Sends the query as one string of the form HasXPath=&lt;xpath&gt;; for example, xpath
        /// /a/b is sent as HasXPath=/a/b. The reply then goes to knC.rO together with false to
        /// produce the bool.
        /// </summary>
        public virtual bool HasXPathMatch(string xpath) {
            bool matches = knC.rO(((JJ)this.Source).a("HasXPath=" + xpath), false);
            return matches;
        }
        
        public virtual string GetCurrentPath() {
            string value = ((JJ)this.Source).J();
            return value;
        }
        
        public virtual string GetCurrentNamespace() {
            string value = ((JJ)this.Source).e();
            return value;
        }
        
        public virtual string GetCurrentXml() {
            string value = ((JJ)this.Source).R();
            return value;
        }
        
        public virtual string GetAttributeAt(int index) {
            string value = ((JJ)this.Source).Q(index);
            return value;
        }
        
        public virtual int GetDepth() {
            int depth = ((JJ)this.Source).I();
            return depth;
        }
        
        public virtual string GetPrefixAt(int index) {
            string value = ((JJ)this.Source).M(index);
            return value;
        }
        public static string PathSeparator = "/";
    }
}
