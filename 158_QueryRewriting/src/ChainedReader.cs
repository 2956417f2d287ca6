/*
 * Presents a sequence of DataReaderWrapper instances as a single reader. The reader methods
 * forward to whichever wrapper is current, and pp moves on to the next entry in readers. When no
 * wrapper is current, most forwarding methods return a neutral value such as false, null, 0 or -1.
 * Several of them also catch any exception from the current wrapper and rethrow it wrapped by
 * ExceptionFactory.G with ErrorCode.RequestFailed. Only pp changes currentIndex, current and
 * readers, so callers step through the chain by calling pp and then reading from the new current
 * wrapper.
 */
namespace QueryRewriting
{
    /// <summary>
    /// This query implementation wraps around multiple queries for error handling and query retry support.
    /// </summary>
    internal class ChainedReader : DataReaderWrapper, MultiResultSet
    {
        /// <summary>
        /// The index of the current query.
        /// </summary>
        private int currentIndex;

        /// <summary>
        /// Current underlying query.
        /// </summary>
        private DataReaderWrapper current = null;

        /// <summary>
        /// The underlying queries.
        /// </summary>
        private ValueList<DataReaderWrapper> readers = null;

        /// <summary>
        /// Release the current query and advance to the next one.
        /// </summary>
        public bool pp()
        {
            // Nothing advances when readers is null or currentIndex is negative. In that case pp
            // returns false and leaves current untouched.
            bool init = this.readers == null || this.currentIndex < 0;
            bool result;
            if (!init)
            {
                // readers.N is called with the old index and null before the index moves on, so
                // this happens even when the move then runs past the end.
                this.readers.N(this.currentIndex, null);
                this.currentIndex++;
                // Once currentIndex reaches readers.lK(), pp returns false and current keeps the
                // wrapper it already held. For example, with lK() of 2 and currentIndex 0, the
                // first pp moves to index 1 and returns true, and the second reaches 2 and returns
                // false.
                init = this.currentIndex >= this.readers.lK();
                if (!init)
                {
                    if (this.current != null)
                    {
                        // The outgoing wrapper is given pK before current is replaced, so only the
                        // newly selected entry stays active.
                        this.current.pK();
                    }
                    this.current = this.readers.RX(this.currentIndex);
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Determine whether the current query produces output.
        /// </summary>
        public bool pn()
        {
            bool result;
            // The answer comes from a type test alone: it is true only when there is a current
            // wrapper and that wrapper also implements OutputResultSet.
            if (this.current != null && this.current is OutputResultSet)
            {
                result = true;
            }
            else
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Forwards to the current wrapper, or answers false when there is none. Any exception from
        /// the wrapper is rethrown after wrapping with RequestFailed.
        /// </summary>
        public bool pT()
        {
            bool result;
            try
            {
                if (this.current != null)
                {
                    result = this.current.pT();
                }
                else
                {
                    result = false;
                }
            }
            catch (System.Exception error)
            {
                throw ExceptionFactory.G(error, ErrorCode.RequestFailed);
            }

            return result;
        }

        /// <summary>
        /// Same pattern as pT: false without a current wrapper, and wrapped exceptions otherwise.
        /// </summary>
        public bool pV()
        {
            bool result;
            try
            {
                if (this.current != null)
                {
                    result = this.current.pV();
                }
                else
                {
                    result = false;
                }
            }
            catch (System.Exception error)
            {
                throw ExceptionFactory.G(error, ErrorCode.RequestFailed);
            }

            return result;
        }

        /// <summary>
        /// The index is passed to the current wrapper unchanged. With no current wrapper the result
        /// is false.
        /// </summary>
        public bool lp(int index)
        {
            bool result;
            try
            {
                if (this.current != null)
                {
                    result = this.current.lp(index);
                }
                else
                {
                    result = false;
                }
            }
            catch (System.Exception error)
            {
                throw ExceptionFactory.G(error, ErrorCode.RequestFailed);
            }

            return result;
        }

        /// <summary>
        /// Forwarding pK does not clear current or move currentIndex; advancing through the chain
        /// is left to pp.
        /// </summary>
        public void pK()
        {
            try
            {
                if (this.current != null)
                {
                    this.current.pK();
                }
            }
            catch (System.Exception error)
            {
                throw ExceptionFactory.G(error, ErrorCode.RequestFailed);
            }
        }

        /// <summary>
        /// Returns the current wrapper's column descriptors, or null when there is no current
        /// wrapper.
        /// </summary>
        public ColumnDescriptor[] pd()
        {
            ColumnDescriptor[] result;
            try
            {
                if (this.current != null)
                {
                    result = this.current.pd();
                }
                else
                {
                    result = null;
                }
            }
            catch (System.Exception error)
            {
                throw ExceptionFactory.G(error, ErrorCode.RequestFailed);
            }

            return result;
        }

        /// <summary>
        /// The index is forwarded unchanged, and exceptions are wrapped the same way as in the
        /// other forwarding methods.
        /// </summary>
        public object ln(int index)
        {
            object result;
            try
            {
                result = this.current.ln(index);
            }
            catch (System.Exception error)
            {
                throw ExceptionFactory.G(error, ErrorCode.RequestFailed);
            }

            return result;
        }

        public object de(int index, int length)
        {
            object result;
            try
            {
                result = this.current.de(index, length);
            }
            catch (System.Exception error)
            {
                throw ExceptionFactory.G(error, ErrorCode.RequestFailed);
            }

            return result;
        }

        /// <summary>
        /// Returns 0 without a current wrapper. Exceptions from the wrapper are not wrapped here.
        /// </summary>
        public int pO()
        {
            int result;
            if (this.current != null)
            {
                result = this.current.pO();
            }
            else
            {
                result = 0;
            }

            return result;
        }

        /// <summary>
        /// Returns -1 without a current wrapper, unlike pO, which returns 0.
        /// </summary>
        public int pU()
        {
            int result;
            if (this.current != null)
            {
                result = this.current.pU();
            }
            else
            {
                result = -1;
            }

            return result;
        }

        /// <summary>
        /// Passes the sink straight to the current wrapper.
        /// </summary>
        public void lg(IHashSink sink)
        {
            this.current.lg(sink);
        }
    }
}
