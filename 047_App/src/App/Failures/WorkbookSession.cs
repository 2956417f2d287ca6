/*
 * Wraps a NativeSpreadsheetHandle in the same way. The handle is created with this instance, the
 * constructor makes the same M(0) call as SetMode(0) and passes "" to T, and from then on every
 * call is forwarded. Setters and the query-style methods turn a CodedException into a
 * WrappedErrorException, while the seven plain getters call the handle directly. The two callback
 * methods forward messages and sheet data to a listener that SetListener can replace at any time.
 * Dispose calls b on the handle before dropping it.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using System.IO;

namespace App.Failures
{
	/*
	** Wrapper class around NativeSpreadsheetHandle
	*/
    internal class WorkbookSession : WriterBase, System.IDisposable
    {
        #region "Constructor"
        public WorkbookSession() : this(null)
        {

        }

        private NativeSpreadsheetHandle handle = null;
        private IPairWriter2 listener = null;

        public WorkbookSession(IPairWriter2 writer) : this(writer, null)
        {

        }

        public WorkbookSession(IPairWriter2 writer, object owner)
        {
            this.listener = writer;

            try {
                // All three calls share one catch. If construction fails, handle stays null and
                // later calls throw NullReferenceException; if M or T fails, handle is already set
                // and stays set without the initial setup having finished.
                this.handle = new NativeSpreadsheetHandle(this, (owner == null) ? this : owner);
                this.handle.M(0);
                this.handle.T("");
            }
            catch (CodedException) {
            }
        }
        #endregion
        #region "Dispose"
        public void Dispose()
        {
            if (this.handle != null) {
                // b is called only while handle is non-null, and handle is then cleared, so a
                // second Dispose does nothing; forwarding methods called afterwards throw
                // NullReferenceException.
                this.handle.b();
                this.handle = null;
            }
        }
        #endregion
        /* Function wrappers */

        #region "IXlFunctions_Routines"
        public void SetListener(IPairWriter2 writer)
        {
            // Takes effect for the next callback; null silences both callbacks.
            this.listener = writer;
        }
        public string ReadContent()
        {
			string u;
            // Getters such as this one have no try, so a CodedException from the handle passes
            // through unwrapped.
            u = this.handle.O();

            return u;
        }
        public void LoadFromPath(string path)
        {
            try {
                this.handle.d(path);
            }
            catch (CodedException i) {
                throw new WrappedErrorException(i);
            }
        }
        public int GetCurrentIndex()
        {
	    	int J;

            J = this.handle.F();

            return J;
        }
        public void SetMode(int mode)
        {
            try {
                this.handle.M(mode);
            }
            catch (CodedException i) {
                throw new WrappedErrorException(i);
            }
        }
        public string GetName()
        {
			string u;
            u = this.handle.R();

            return u;
        }
        public void SetName(string name)
        {
            // GetName reads through R(), and this writes through the overload R(name).
            try {
                this.handle.R(name);
            }
            catch (CodedException i) {
                throw new WrappedErrorException(i);
            }
        }
        public void SetEnabled(bool enabled)
        {
            try {
                this.handle.j(enabled);
            }
            catch (CodedException i) {
                throw new WrappedErrorException(i);
            }
        }
        public int GetLevel()
        {
	    	int J;

            J = this.handle.x();

            return J;
        }
        public int GetLength()
        {
	    	int J;

            J = this.handle.L();

            return J;
        }
        public void SetLength(int length)
        {
            try {
                // Writes through e(length), while GetLength reads L() and Reset calls the
                // parameterless e().
                this.handle.e(length);
            }
            catch (CodedException i) {
                throw new WrappedErrorException(i);
            }
        }
        public string ReadTitle()
        {
			string u;
            u = this.handle.g();

            return u;
        }
        public void SetTitle(string title)
        {
            try {
                this.handle.w(title);
            }
            catch (CodedException i) {
                throw new WrappedErrorException(i);
            }
        }
        public bool IsEnabled()
        {
	    	bool enabled;

            enabled = this.handle.q();

            return enabled;
        }
        /* IXlFunctions_Routines */
        #endregion
        #region "IXlFunctions_Functions"
        public string Query(string query)
        {
            try {
                return this.handle.p(query);
            }
            catch (CodedException i) {
                throw new WrappedErrorException(i);
            }
        }
        public void SetPosition(int f, int i)
        {
            try {
                this.handle.O(f, i);
            }
            catch (CodedException j) {
                throw new WrappedErrorException(j);
            }
        }
        public void ShiftBy(int f, int i)
        {
            try {
                this.handle.b(f, i);
            }
            catch (CodedException j) {
                throw new WrappedErrorException(j);
            }
        }

        public void Commit()
        {
            try {
                // Commit calls the parameterless V(), and Register calls the overload V(name).
                this.handle.V();
            }
            catch (CodedException f) {
                throw new WrappedErrorException(f);
            }
        }
        public string TakeOutput()
        {
            try {
                return this.handle.M();
            }
            catch (CodedException f) {
                throw new WrappedErrorException(f);
            }
        }
        public int GetOffset(int index)
        {
            try {
                return this.handle.q(index);
            }
            catch (CodedException i) {
                throw new WrappedErrorException(i);
            }
        }
        public void SetSpan(int f, int i)
        {
            try {
                this.handle.h(f, i);
            }
            catch (CodedException j) {
                throw new WrappedErrorException(j);
            }
        }
        public void SetAnchor(int f, int i)
        {
            try {
                this.handle.g(f, i);
            }
            catch (CodedException j) {
                throw new WrappedErrorException(j);
            }
        }
        public void RemoveAt(int index)
        {
            try {
                this.handle.a(index);
            }
            catch (CodedException i) {
                throw new WrappedErrorException(i);
            }
        }
        public void Register(string name)
        {
            try {
                this.handle.V(name);
            }
            catch (CodedException i) {
                throw new WrappedErrorException(i);
            }
        }
        public void Reset()
        {
            try {
                this.handle.e();
            }
            catch (CodedException f) {
                throw new WrappedErrorException(f);
            }
        }
        public void Attach(string name)
        {
            try {
                this.handle.U(name);
            }
            catch (CodedException i) {
                throw new WrappedErrorException(i);
            }
        }
        public void SetBounds(int f, int i, int j, int k)
        {
            try {
                this.handle.L(f, i, j, k);
            }
            catch (CodedException m) {
                throw new WrappedErrorException(m);
            }
        }
        public void SetValueAt(int index, string value)
        {
            try {
                this.handle.M(index, value);
            }
            catch (CodedException j) {
                throw new WrappedErrorException(j);
            }
        }
        public void LoadFromStream(Stream stream)
        {
            try {
                // A Stream that is not a ByteStream throws InvalidCastException, which this catch
                // does not wrap.
                this.handle.g((ByteStream)stream);
            }
            catch (CodedException i) {
                throw new WrappedErrorException(i);
            }
        }
        /* IXlFunctions_Functions */
        #endregion

        #region "IXlServerCallback"
        public virtual void OnWriteMessage(int code, string message)
        {
            // Messages arriving with no listener are dropped.
            if (this.listener != null) {
                this.listener.WritePairValue(code, message);
            }
        }
        public virtual void OnSheetWritten(string f, string i, string[] j)
        {
            // The three arguments, the array included, are passed through as given; the only check
            // is for a null listener.
            if (this.listener != null) {
                this.listener.WritePairList(f, i, j);
            }
        }
        #endregion

        /* IXlServerCallback Methods */
    }
}
