/*
 * Holds the options that control how a query runs, such as caching, output, timeout, depth limits
 * and the order-key list, each with a default set where its field is declared. Subclasses change
 * caching, output and enabled state through the protected setters and Configure methods, while
 * callers read every value through the public getters. The timeout is the only value callers can
 * change directly, and only within a fixed range. A shared DefaultExecutionOptions instance is
 * exposed as Default.
 */
namespace Archiving {
    /// <summary>
    /// Execution option base.  Default implementation is at the end of this file.
    /// </summary>
    internal abstract class ExecutionOptions {
        
        private bool distinctEnabled;
        
        private bool streamingEnabled;
        
        private bool cacheEnabled = false;
        
        /// <summary>
        /// Upper bound for SetTimeout as well as the starting value: SetTimeout accepts only values
        /// strictly below this number.
        /// </summary>
        private int timeout = 150000;
        
        private bool outputEnabled = false;
        
        /// <summary>
        /// Kept at zero or above, because ConfigureFull turns any non-positive limit into 0.
        /// </summary>
        private int outputLimit = 0;
        
        private string outputName = null;
        
        /// <summary>
        /// Starts as Full followed by Left, added by the constructor, and is replaced only when
        /// ConfigureFull gets a non-null list.
        /// </summary>
        private ItemList2<JoinMode> orderKeys = new ItemList2<JoinMode>();
        
        private bool isFinal = false;
        
        private bool enabled = true;
        
        private bool optional = false;
        
        private int maxDepth = 10;
        
        /// <summary>
        /// -1 is the starting value and no member here changes it.
        /// </summary>
        private int minDepth = -1;
        
        private bool lazy = false;
        
        private bool strict = false;
        
        private bool verbose = false;
        
        private bool tracing = false;
        
        private bool safe = true;
        
        private bool readOnly = true;
        
        public ExecutionOptions() {
            // Order matters: GetOrderKeys hands out this list as is, so callers see Full before
            // Left unless ConfigureFull replaces the list.
            this.orderKeys.Add(JoinMode.Full);
            this.orderKeys.Add(JoinMode.Left);
        }
        
        /// <summary>
        /// Creates a copy of the options.
        /// </summary>
        /// <returns>New options object.</returns>
        public virtual ExecutionOptions Clone() {
            ExecutionOptions options = null;
            return options;
        }
        
        protected virtual void SetCacheEnabled(bool enabled) {
            this.cacheEnabled = enabled;
        }
        
        protected virtual void Configure(bool outputEnabled, int outputLimit, ItemList2<JoinMode> orderKeys) {
            // Passes a null output name, so calling this clears any name set by an earlier
            // ConfigureFull call.
            this.ConfigureFull(outputEnabled, outputLimit, orderKeys, null);
        }
        
        protected virtual void ConfigureFull(bool outputEnabled, int outputLimit, ItemList2<JoinMode> orderKeys, string outputName) {
            this.outputEnabled = outputEnabled;
            // Negative or zero limits are stored as 0; for example, -5 becomes 0 and 20 stays 20.
            this.outputLimit = ((outputLimit > 0) 
                        ? outputLimit : 0);
            // A null list keeps the current keys, so the default Full/Left list survives when
            // callers pass no keys.
            if ((orderKeys != null)) {
                this.orderKeys = orderKeys;
            }
            this.outputName = outputName;
        }
        
        protected virtual void SetEnabled(bool enabled) {
            this.enabled = enabled;
        }
        
        public bool IsCacheEnabled() {
            bool value = this.cacheEnabled;
            return value;
        }
        
        public bool IsOutputEnabled() {
            bool value = this.outputEnabled;
            return value;
        }
        
        public int GetOutputLimit() {
            int value = this.outputLimit;
            return value;
        }
        
        public string GetOutputName() {
            string value = this.outputName;
            return value;
        }
        
        public ItemList2<JoinMode> GetOrderKeys() {
            // Returns the stored list itself, so changes the caller makes to it also change these
            // options.
            ItemList2<JoinMode> value = this.orderKeys;
            return value;
        }
        
        public bool IsFinal() {
            bool value = this.isFinal;
            return value;
        }
        
        public void SetTimeout(int timeout) {
            // Values outside the open range from 0 to 150000 are ignored and the previous timeout
            // is kept; for example, 200000 and 0 are both dropped, while 30000 is stored.
            if ((((timeout <= 0) 
                        || (timeout >= 150000)) 
                        == false)) {
                this.timeout = timeout;
            }
        }
        
        public int GetTimeout() {
            int value = this.timeout;
            return value;
        }
        
        public bool IsEnabled() {
            bool value = this.enabled;
            return value;
        }
        
        public bool IsOptional() {
            bool value = this.optional;
            return value;
        }
        
        public int GetMaxDepth() {
            int value = this.maxDepth;
            return value;
        }
        
        public int GetMinDepth() {
            int value = this.minDepth;
            return value;
        }
        
        public bool IsLazy() {
            bool value = this.lazy;
            return value;
        }
        
        public bool IsStrict() {
            bool value = this.strict;
            return value;
        }
        
        public bool IsVerbose() {
            bool value = this.verbose;
            return value;
        }
        
        public bool IsTracing() {
            bool value = this.tracing;
            return value;
        }
        
        public bool IsDistinctEnabled() {
            bool value = this.distinctEnabled;
            return value;
        }
        
        public bool IsStreamingEnabled() {
            bool value = this.streamingEnabled;
            return value;
        }
        
        public bool IsSafe() {
            bool value = this.safe;
            return value;
        }
        
        public bool IsReadOnly() {
            bool value = this.readOnly;
            return value;
        }
        
        /// <summary>
        /// Default options.
        /// </summary>
        public static ExecutionOptions Default = new DefaultExecutionOptions();
        
        public static int DefaultDepth = 10;
    }
    
    /// <summary>
    /// Default implementation of execution options.
    /// </summary>
    internal sealed class DefaultExecutionOptions : ExecutionOptions {
        
        /// <summary>
        /// Creates a copy of the options.
        /// </summary>
        /// <returns>New options object.</returns>
        public override ExecutionOptions Clone() {
            // Builds a fresh default instance, so fields changed on the source object through the
            // protected setters do not carry over to the copy.
            ExecutionOptions options = new DefaultExecutionOptions();
            return options;
        }
    }
}
