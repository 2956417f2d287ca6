/*
 * Wraps one CQw reference that Release passes to its lb method, then drops.
 */
namespace fx220U
{
    internal class SourceWrapper : afM
    {
        public void Release()
        {
            bool isEmpty = Inner == null;
            if (!isEmpty)
            {
                Inner.lb();
                // Clearing the field makes a second Release call skip lb entirely.
                Inner = null;
            }
        }

        public CQw Inner = null;
    }
}
