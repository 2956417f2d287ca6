/*
 * Holds a set of authentication settings: nine text values, each kept in its own TextBuffer and
 * read or written through a matching Get/Set pair, plus an integer mechanism code. Only
 * SetAuthMechanism checks its input, and it accepts 0 through 5. ClearAll calls D on every buffer
 * and puts the mechanism back to 0. Clone produces a copy that has its own buffers.
 */
namespace Archiving
{
    using System;
    /// <summary>
    /// Because the class implements ICloneable, Clone returns object, and callers must cast the
    /// result back to Credentials.
    /// </summary>
    internal sealed class Credentials : ICloneable
    {
        /// <summary>
        /// Defaults to 0, the same value ClearAll restores and a value SetAuthMechanism accepts, so
        /// a new instance starts in a valid state.
        /// </summary>
        private int authMechanism;
        /// <summary>
        /// Every buffer is created along with the instance, so no getter or setter ever
        /// dereferences a null field.
        /// </summary>
        private TextBuffer username = new TextBuffer();
        private TextBuffer password = new TextBuffer();
        private TextBuffer source = new TextBuffer();
        private TextBuffer database = new TextBuffer();
        private TextBuffer realm = new TextBuffer();
        private TextBuffer serviceName = new TextBuffer();
        private TextBuffer domain = new TextBuffer();
        private TextBuffer audience = new TextBuffer();
        private TextBuffer keyId = new TextBuffer();
        /// <summary>
        /// The mechanism is reset to 0 between the buffer calls; the order of these independent
        /// steps does not matter.
        /// </summary>
        public void ClearAll()
        {
            this.username.D();
            this.password.D();
            this.source.D();
            this.database.D();
            this.authMechanism = 0;
            this.realm.D();
            this.serviceName.D();
            this.domain.D();
            this.audience.D();
            this.keyId.D();
        }
        public string GetUsername()
        {
            string result = this.username.y();
            return result;
        }
        /// <summary>
        /// Every setter passes the string straight to dRo without checking it, so null or empty
        /// input is left to TextBuffer.
        /// </summary>
        public void SetUsername(string value)
        {
            this.username.dRo(value);
        }
        public string GetPassword()
        {
            string result = this.password.y();
            return result;
        }
        public void SetPassword(string value)
        {
            this.password.dRo(value);
        }
        public string GetSource()
        {
            string result = this.source.y();
            return result;
        }
        public void SetSource(string value)
        {
            this.source.dRo(value);
        }
        public string GetDatabase()
        {
            string result = this.database.y();
            return result;
        }
        public void SetDatabase(string value)
        {
            this.database.dRo(value);
        }
        public int GetAuthMechanism()
        {
            int result = this.authMechanism;
            return result;
        }
        public void SetAuthMechanism(int value)
        {
            // The range is inclusive at both ends: 0 and 5 pass, -1 fails the first test, and 6
            // fails the value > 5 test.
            bool valid = (value >= 0) && !(value > 5);
            if (!valid)
            {
                // Throws error code 202 before the assignment, so a rejected value leaves the
                // stored mechanism unchanged.
                throw new EdiException(202, "Invalid AuthMechanism, must be 0, 1, 2, 3, 4, or 5.");
            }
            this.authMechanism = value;
        }
        public string GetRealm()
        {
            string result = this.realm.y();
            return result;
        }
        public void SetRealm(string value)
        {
            this.realm.dRo(value);
        }
        public string GetServiceName()
        {
            string result = this.serviceName.y();
            return result;
        }
        public void SetServiceName(string value)
        {
            this.serviceName.dRo(value);
        }
        public string GetDomain()
        {
            string result = this.domain.y();
            return result;
        }
        public void SetDomain(string value)
        {
            this.domain.dRo(value);
        }
        public string GetAudience()
        {
            string result = this.audience.y();
            return result;
        }
        public void SetAudience(string value)
        {
            this.audience.dRo(value);
        }
        public string GetKeyId()
        {
            string result = this.keyId.y();
            return result;
        }
        public void SetKeyId(string value)
        {
            this.keyId.dRo(value);
        }
        /// <summary>
        /// MemberwiseClone copies the field references, and each TextBuffer is then replaced in the
        /// clone by a new buffer holding the same text. A Set or ClearAll call on either one does
        /// not change what the other returns.
        /// </summary>
        public object Clone()
        {
            // MemberwiseClone already copies authMechanism by value, so only the buffer references
            // below need replacing.
            Credentials result = (Credentials)base.MemberwiseClone();
            result.username = CopyBuffer(this.username); result.password = CopyBuffer(this.password);
            result.source = CopyBuffer(this.source); result.database = CopyBuffer(this.database);
            result.realm = CopyBuffer(this.realm); result.serviceName = CopyBuffer(this.serviceName);
            result.domain = CopyBuffer(this.domain); result.audience = CopyBuffer(this.audience);
            result.keyId = CopyBuffer(this.keyId);
            return result;
        }
        private static TextBuffer CopyBuffer(TextBuffer source)
        {
            TextBuffer copy = new TextBuffer();
            // The copy is filled from the string that y returns, so the clone never shares the
            // source buffer object.
            copy.dRo(source.y());
            return copy;
        }
    }
}
