/*
 * Carries one operation's URL, numeric status, byte body and the TableStorageClient it is attached
 * to. The copy constructor passes the other instance's URL, status and body into this instance's
 * own buffers and takes over the same client reference. Clone instead is shallow and shares the
 * buffers themselves. GetSessionName gives null when no client is attached, otherwise the client's
 * l() result.
 */
using System;
using System.Data.Common;

namespace App.DateFormatting
{
    internal sealed class OperationState : ICloneable
    {
        private int status;
        /// <summary>
        /// Reachable directly as well as through GetSession and SetSession. The default constructor
        /// starts it at null, and GetSessionName reports that case as a null name.
        /// </summary>
        internal TableStorageClient Session;
        private TextBuffer url = new TextBuffer();
        private TextBuffer body = new TextBuffer();

        public OperationState()
        {
            Session = null;
        }

        public OperationState(OperationState other)
        {
            this.url.D(other.GetUrl());
            status = other.GetStatus();
            this.body.x(other.GetBody());
            Session = other.GetSession();
        }

        public string GetUrl()
        {
            string value = this.url.c();
            return value;
        }

        public int GetStatus()
        {
            int value = status;
            return value;
        }

        public byte[] GetBody()
        {
            byte[] value = this.body.o();
            return value;
        }

        public void SetSession(TableStorageClient session)
        {
            Session = session;
        }

        public TableStorageClient GetSession()
        {
            TableStorageClient value = Session;
            return value;
        }

        public void SetUrl(string value)
        {
            this.url.D(value);
        }

        public void SetStatus(int value)
        {
            status = value;
        }

        public void AppendText(string text, int count)
        {
            this.body.k(text, count);
        }

        public void SetBody(byte[] value)
        {
            this.body.x(value);
        }

        public string GetSessionName()
        {
            string name;
            if (Session != null)
            {
                name = Session.l();
            }
            else
            {
                name = null;
            }
            return name;
        }

        public object Clone()
        {
            object copy = MemberwiseClone();
            return copy;
        }
    }
}
