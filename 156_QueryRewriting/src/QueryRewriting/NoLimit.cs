/*
 * Does nothing on either event, so connections built with it run without a query cap.
 */
namespace QueryRewriting
{
    sealed class NoLimit : global::QueryRewriting.ConnectionEvents
    {
        public void Check()
        {
        }

        public void Record()
        {
        }
    }
}
