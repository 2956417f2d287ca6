using System;

namespace CertificateSelector
{
    internal abstract class PowerShellConnection : IDisposable
    {
        public abstract void Open();
        public abstract nEB<object> Execute(string command, nkE parameters);
        public abstract void Close();
        public abstract void Dispose();
        public abstract int GetTimeout();
        public abstract void SetTimeout(int timeout);
        public abstract bool IsOpen();
    }
}
