namespace ExcelOnline.Settings
{
    /// <summary>
    /// Runtime cancellation flag.
    /// </summary>
    internal class CancelFlag
    {
        private volatile bool cancelled = false;
        public void Cancel()
        {
            cancelled = true;
        }
    }
}
