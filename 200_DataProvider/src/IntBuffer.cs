namespace DataProvider
{
    /// <summary>Bounded first-in first-out buffer of integer values.</summary>
    internal sealed class IntBuffer
    {
        /// <summary>
        /// The array is allocated in the constructor; SetCapacity grows buf_ when a larger
        /// capacity is set.
        /// </summary>
        private int MAX_BUFFERSIZE = 128;
        private int[] buf_ = null;
        private int datasize_ = 0;
        private int write_point_ = 0;
        public EntryHeader Sink;
        internal IntBuffer()
        {
            buf_ = new int[MAX_BUFFERSIZE];
        }
        
        /// <summary>
        /// Appends at the back and returns 0, or returns 1 without storing when datasize_ has
        /// reached MAX_BUFFERSIZE.
        /// </summary>
        public int Add(int i)
        {
            if(datasize_ >= MAX_BUFFERSIZE)
            {	//Returns an error code when the buffer is full.
                return 1;
            }
            buf_[datasize_++] = i;
            return 0;
        }
        
        /// <summary>
        /// Only the front value can be removed, and only when it equals i, which keeps removal in
        /// the same order as Add.
        /// </summary>
        public int Remove(int i)
        {
            if((datasize_ > 0) && (buf_[0] == i))
            {	//Removes the value at the front of the buffer.
                // Shifts every remaining value one slot forward, so removal costs O(n); with 3
                // values, slots 1 and 2 move to 0 and 1.
                for(int j=1; j < datasize_; ++j)
                {
                    buf_[j-1] = buf_[j];
                }
                datasize_--;
                return 0;
            }
            else
            {	//Returns an error code if there is no data in the buffer, or if the front value doesn't match i.
                return 1;
            }
        }
        
        internal int Peek()
        {	//Gets the value at the front of the buffer in the First In First Out (FIFO) format. 
            // -1 means empty, so a stored -1 cannot be told apart from an empty buffer.
            return (datasize_ > 0) ? buf_[0] : -1;
        }
        
        internal bool IsFull()
        {
            return datasize_ == MAX_BUFFERSIZE;
        }
        
        internal int GetCount()
        {
            return datasize_;
        }
        
        /// <summary>
        /// The marker is stored separately and is never changed by Add or Remove.
        /// </summary>
        internal int GetMarker()
        {
            return write_point_;
        }
        
        internal int SetMarker(int i)
        {
            write_point_ = i;
            return 0;
        }
        
        internal int SetCapacity(int i)
        {
            if(i > buf_.Length)
            {
                System.Array.Resize(ref buf_, i);
            }
            MAX_BUFFERSIZE = i;
            return 0;
        }
    }
}
