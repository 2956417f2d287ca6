namespace rys250J
{
    /// <summary>
    /// The base class of all symmetric encryptor and decryptor.
    /// </summary>
    internal class hUg : hjW
    {
        protected internal hXc S = new hXc();

        public hUg(object owner, object syncObject)
           : base(owner, syncObject)
        {
        }

        ///<returns>
        /// Whether the algorithm is an AES one.
        ///</returns>
        protected internal bool r()
        {
            bool isAes = hjW.b(S.V(), "AES128") || hjW.b(S.V(), "AES192") ||
            hjW.b(S.V(), "AES256") || (i());
            return isAes;
        }

        ///<returns>
        /// Whether the algorithm is an AES GCM one.
        ///</returns>
        protected internal bool i()
        {
            bool isGcm = hjW.b(S.V(), "AES128GCM") || hjW.b(S.V(), "AES192GCM") ||
            hjW.b(S.V(), "AES256GCM");
            return isGcm;
        }
    }
}
