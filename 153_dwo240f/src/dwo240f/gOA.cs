namespace dwo240f
{
    /// <summary>
    /// <para>Controls paging</para>
    /// </summary>
    internal sealed class gOA<T>
    {
        /// <summary>
        /// <para>Controls page lifecycle behaviour</para>
        /// </summary>
        public int y;
        /// <summary>
        /// Fill state: 1 means holding a page, 0 means free.
        /// </summary>
        public AtomicCounter bpo;
        public gEA<T> bpp;
        public gOA(int state)
        {
            y = 0;
            bpo = new AtomicCounter(state);
        }
    }
}
