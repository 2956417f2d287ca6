/*
 * Carries provider connection options such as host, port, database, login and tables; Enabled and
 * Pooling start true, every other field unset.
 */
using System.Resources;

namespace GoogleDrive.Metadata
{
    internal class ProviderOptions {
        public string Name;
        public int Port;
        public int Timeout;
        public string Host;
        public string Schema;
        public string Database;
        public string Login;
        public string Instance;
        public string[] Tables;
        public bool Enabled = true;
        public bool Pooling = true;
        public ProviderOptions() {
        }
    }
}
