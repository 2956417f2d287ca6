/*
 * Keeps nine string settings, each inside its own TextBuilder2, plus one integer in the range 0 to
 * 5. Each getter returns what the builder's b() yields, and each setter hands its value to V()
 * unchanged. Reset calls c() on every builder and puts the integer back to 0. Clone gives a
 * separate object whose builders start with the same text, so later changes to either object stay
 * apart.
 */
namespace QueryRewriting {
    using System;
    
    /// <summary>
    /// ICloneable.Clone returns object, so callers must cast the result back to
    /// ConnectionSettings4.
    /// </summary>
    internal sealed class ConnectionSettings4 : System.ICloneable {
        
        /// <summary>
        /// Starts at 0 as the int default, and Reset also sets 0. SetAuthMechanism is the only
        /// other writer, and it accepts only 0 through 5, so the field stays in that range.
        /// </summary>
        private int authMechanism;
        
        public void Reset() {
            // Reset works on the existing TextBuilder2 objects instead of replacing them; a clone
            // holds its own copies, so it is not affected.
            this.usernameValue.c();
            this.passwordValue.c();
            this.sourceValue.c();
            this.replicaSetValue.c();
            // 0 lies inside the accepted range, so Reset can assign it directly without going
            // through SetAuthMechanism.
            this.authMechanism = 0;
            this.applicationNameValue.c();
            this.databaseValue.c();
            this.authSourceValue.c();
            this.proxyHostValue.c();
            this.serverNameValue.c();
        }
        
        public string GetUsername() {
            // The result comes straight from b() with no null or empty handling here; every string
            // getter below follows this pattern.
            return this.usernameValue.b();
        }
        
        public void SetUsername(string value) {
            // The value goes to V() without any check here, so null or empty input is left to
            // TextBuilder2; the other string setters work the same way.
            this.usernameValue.V(value);
        }
        
        public string GetPassword() {
            return this.passwordValue.b();
        }
        
        public void SetPassword(string value) {
            this.passwordValue.V(value);
        }
        
        public string GetSource() {
            return this.sourceValue.b();
        }
        
        public void SetSource(string value) {
            this.sourceValue.V(value);
        }
        
        public string GetReplicaSet() {
            return this.replicaSetValue.b();
        }
        
        public void SetReplicaSet(string value) {
            this.replicaSetValue.V(value);
        }
        
        public int GetAuthMechanism() {
            return this.authMechanism;
        }
        
        public void SetAuthMechanism(int value) {
            // Accepts 0 to 5 inclusive. For example, 5 passes, while 6 and -1 both fail.
            bool valid = value >= 0 && !(value > 5);
            if (!valid) {
                // The throw happens before the assignment, so a rejected value leaves the earlier
                // mechanism in place.
                throw new PgpException(202, "Invalid AuthMechanism, must be 0, 1, 2, 3, 4, or 5.");
            }
            this.authMechanism = value;
        }
        
        public string GetApplicationName() {
            return this.applicationNameValue.b();
        }
        
        public void SetApplicationName(string value) {
            this.applicationNameValue.V(value);
        }
        
        public string GetDatabase() {
            return this.databaseValue.b();
        }
        
        public void SetDatabase(string value) {
            this.databaseValue.V(value);
        }
        
        public string GetAuthSource() {
            return this.authSourceValue.b();
        }
        
        public void SetAuthSource(string value) {
            this.authSourceValue.V(value);
        }
        
        public string GetProxyHost() {
            return this.proxyHostValue.b();
        }
        
        public void SetProxyHost(string value) {
            this.proxyHostValue.V(value);
        }
        
        public string GetServerName() {
            return this.serverNameValue.b();
        }
        
        public void SetServerName(string value) {
            this.serverNameValue.V(value);
        }
        
        public object Clone() {
            // MemberwiseClone makes a shallow copy, and each TextBuilder2 is then replaced in the
            // clone by a new one holding the same text, so a change made through one is not seen
            // through the other.
            ConnectionSettings4 copy = (ConnectionSettings4)this.MemberwiseClone();
            // MemberwiseClone has already copied authMechanism because it is an int, so only the
            // nine builder fields need replacing.
            copy.usernameValue = CopyText(this.usernameValue); copy.passwordValue = CopyText(this.passwordValue);
            copy.sourceValue = CopyText(this.sourceValue); copy.replicaSetValue = CopyText(this.replicaSetValue);
            copy.applicationNameValue = CopyText(this.applicationNameValue);
            copy.databaseValue = CopyText(this.databaseValue); copy.authSourceValue = CopyText(this.authSourceValue);
            copy.proxyHostValue = CopyText(this.proxyHostValue); copy.serverNameValue = CopyText(this.serverNameValue);
            return copy;
        }
        
        /// <summary>
        /// Only reads source through b(), then gives that result to V() on a fresh builder, so the
        /// returned builder shares no instance with source.
        /// </summary>
        private static TextBuilder2 CopyText(TextBuilder2 source) {
            TextBuilder2 copy = new TextBuilder2();
            copy.V(source.b());
            return copy;
        }
        
        /// <summary>
        /// Field initializers run before the constructor body, so every instance, clones aside,
        /// starts with nine separate builders.
        /// </summary>
        private TextBuilder2 usernameValue = new TextBuilder2();
        
        private TextBuilder2 passwordValue = new TextBuilder2();
        
        private TextBuilder2 sourceValue = new TextBuilder2();
        
        private TextBuilder2 replicaSetValue = new TextBuilder2();
        
        private TextBuilder2 applicationNameValue = new TextBuilder2();
        
        private TextBuilder2 databaseValue = new TextBuilder2();
        
        private TextBuilder2 authSourceValue = new TextBuilder2();
        
        private TextBuilder2 proxyHostValue = new TextBuilder2();
        
        private TextBuilder2 serverNameValue = new TextBuilder2();
        
        /// <summary>
        /// Nothing to do here, because all setup happens in the field initializers.
        /// </summary>
        public ConnectionSettings4() {
        }
    }
}
