namespace rys250J
{
    sealed class RowUpdateContext : eej
    {

        public int Count;

        /// <summary>
        /// Each context creates its own Options, Source and Target objects, so none of them starts
        /// null.
        /// </summary>
        public rys250J.eLF Options = new rys250J.eLF();
        public rys250J.hXc Source = new rys250J.hXc();

        public rys250J.hXc Target = new rys250J.hXc();

        public RowUpdateContext()
        {
            Count = 0;
        }
    }
}
