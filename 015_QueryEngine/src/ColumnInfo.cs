/*
 * Holds five pieces of per-column information behind getter methods; only the code and the message
 * have setters here, and each getter returns the stored field as it is, null included.
 */
using System.Windows.Forms;

namespace QueryEngine
{
    internal class ColumnInfo
    {
        private string key;
        private string path;
        private string code;
        private string message;
        /// <summary>
        /// Connection parameters kept with the column; GetExtras returns this same object, so
        /// changes made through it show up here.
        /// </summary>
        private ConnectionParams extras;

        public string GetKey()
        {
            string functionReturnValue = key;
            return functionReturnValue;
        }

        public string GetPath()
        {
            string functionReturnValue = path;
            return functionReturnValue;
        }

        public string GetCode()
        {
            string functionReturnValue = this.code;
            return functionReturnValue;
        }

        public void SetCode(string code)
        {
            this.code = code;
        }

        public string GetMessage()
        {
            string functionReturnValue = message;
            return functionReturnValue;
        }

        public void SetMessage(string message)
        {
            this.message = message;
        }

        public ConnectionParams GetExtras()
        {
            ConnectionParams functionReturnValue = extras;
            return functionReturnValue;
        }
    }
}
