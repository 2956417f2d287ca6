/*
 * Wraps a NativeReaderHandle, passing itself to the handle and forwarding each call to it. Most
 * methods turn a CodedException from the handle into a WrappedErrorException, but the four plain
 * getters call the handle with no catch. WriteValue forwards an index and value to the optional
 * field writer and drops them when there is none.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using System.IO;

namespace App.Failures
{
    /*
	 * Wrapper class around NativeReaderHandle
	 */
    internal class WorkbookReader : IValueWriter, System.IDisposable
    {
        #region "Constructor"
        public WorkbookReader() : this(null)
        {

        }

        private NativeReaderHandle handle = null;
        private IFieldWriter writer = null;

        public WorkbookReader(IFieldWriter fieldWriter) : this(fieldWriter, null)
        {

        }

        public WorkbookReader(IFieldWriter fieldWriter, object owner)
        {
            this.writer = fieldWriter;

            try {
                // A null owner means this instance is also passed as owner. A CodedException here
                // is swallowed and leaves handle null, so every later forwarding call throws
                // NullReferenceException instead of WrappedErrorException.
                this.handle = new NativeReaderHandle(this, (owner == null) ? this : owner);

            }
            catch (CodedException) {
            }
        }
        #endregion

        #region "Dispose"
        public void Dispose()
        {
            if (this.handle != null) {
                // Only drops the reference; nothing on the handle is called, and any forwarding
                // method used after Dispose throws NullReferenceException.
                this.handle = null;
            }
        }
        #endregion

        #region "IXlFunctions_Routines"
        public string ReadValue()
        {
			string u;
            // There is no try here, so a CodedException from the handle reaches the caller
            // unwrapped, as in the other three getters.
            u = this.handle.L();

            return u;
        }
        public string ReadFormula()
        {
			string u;
            u = this.handle.O();

            return u;
        }
        public int GetColumnCount()
        {
	    	int J;

            J = this.handle.x();

            return J;
        }
        public int GetSheetIndex()
        {
	    	int J;

            J = this.handle.e();

            return J;
        }

        public void Advance()
        {
            try {
                this.handle.h();
            }
            catch (CodedException c) {
                // The original becomes the inner exception; WrappedErrorException takes its L()
                // result as the message and its w() result as the code.
                throw new WrappedErrorException(c);
            }
        }
        public string LookupSheet(string name)
        {
            try {
                return this.handle.O(name);
            }
            catch (CodedException b) {
                throw new WrappedErrorException(b);
            }
        }
        public string ReadNext()
        {
            try {
                return this.handle.p();
            }
            catch (CodedException c) {
                throw new WrappedErrorException(c);
            }
        }
        public string ReadAt(int index)
        {
            try {
                return this.handle.b(index);
            }
            catch (CodedException b) {
                throw new WrappedErrorException(b);
            }
        }
        public void OpenPath(string path)
        {
            try {
                this.handle.c(path);
            }
            catch (CodedException b) {
                throw new WrappedErrorException(b);
            }
        }
        public bool HasMore()
        {
            try {
                return this.handle.s();
            }
            catch (CodedException c) {
                throw new WrappedErrorException(c);
            }
        }
        public void SetSource(string source)
        {
            try {
                this.handle.d(source);
            }
            catch (CodedException b) {
                throw new WrappedErrorException(b);
            }
        }
        public void OpenStream(Stream stream)
        {
            try {
                // The cast throws InvalidCastException for any Stream that is not a ByteStream,
                // and that exception is not wrapped.
                this.handle.I((ByteStream) stream);
            }
            catch (CodedException b) {
                throw new WrappedErrorException(b);
            }
        }
        /* IXlFunctions_Functions */
        #endregion

        #region "IXlServerCallback"
        public virtual void WriteValue(int index, string value)
        {
            // With no writer, from the parameterless constructor or a null argument, values are
            // dropped.
            if (this.writer != null) {
                this.writer.WriteField(index, value);
            }
        }

        /* IXlServerCallback Methods */
        #endregion
    }
}
