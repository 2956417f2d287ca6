/*
 * Collects the rows a formatter hands over through gM, in arrival order, for later reading by
 * index with gj, counting with YA and clearing with Ys.
 */
namespace dgp230B
{
	// Simple data structure
	//
	internal sealed class vHT : vHD
    {
        // Rows received from the formatter.
        private readonly Psk<object[]> queue;

        public vHT()
        {
            this.queue = new Psk<object[]>();
        }
        #region VendorCallback Members

        public bool gM(object[] values)
        {
            queue.Add(values);

            // gM always returns false after storing the row.
            bool retVal = false;
            return retVal;
        }

        public object[] gj(int element)
        {
            object[] array = this.queue.xg(element);
            return array;
        }

        public int YA()
        {
            int count = this.queue.Ar();
            return count;
        }

        public void Ys()
        {
            this.queue.Clear();
        }

        #endregion VendorCallback Members
    }
}
