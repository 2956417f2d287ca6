namespace QueryRewriting
{
    /// <summary>
    /// Releases the held handle at most once; later calls do nothing because the field is cleared.
    /// </summary>
    class HandleReleaser : IRefresher
    {
        public ResourceHandle Handle;

        public HandleReleaser(ResourceHandle p_pipeline)
        { Handle = p_pipeline; }

        public void Refresh()
        {
            if (Handle != null)
            {
                Handle.xg();
                Handle = null;
            }
        }
    }
}
