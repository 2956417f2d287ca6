/*
 * Default handler for the decryption steps. Every setter does nothing and every getter returns a
 * fixed value, so a subclass can override only what it needs.
 */
namespace rys250J
{
    internal class hUj : hjn, hUt
    {

        public hUj(object owner, object syncObject) : base(owner, syncObject) { }

        public virtual void tv(string id, int type, string mimeType) { }

        public virtual void nvx(string algorithm) { }

        public virtual string nwH()
        {
            // Returns 3DES when edS.Qb() is true and AES256 otherwise.
            string algorithm = edS.Qb() ? "3DES" : "AES256";
            return algorithm;
        }

        public virtual void nvQ(bool value) { }

        /// <summary>
        /// Returns false unless a subclass overrides it.
        /// </summary>
        public virtual bool nwg()
        {
            bool result = false;
            return result;
        }

        public virtual void nvt(string keyName) { }

        public virtual string nwL()
        {
            string keyName = "";
            return keyName;
        }

        public virtual void nvv(string value) { }

        public virtual string nwI()
        {
            string result = "";
            return result;
        }
    }
}
