namespace dwo240f
{
    /// <summary>
    /// REST Spec
    /// </summary>
    internal class gOJ
    {
        /// <summary>
        /// <para>Constructor</para>
        /// </summary>
        public gOJ()
        {
        }

        /// <summary>
        /// Lower-cased at type load, so the value is "rest".
        /// </summary>
        public static string o = "REST".ToLower();
    }
}
