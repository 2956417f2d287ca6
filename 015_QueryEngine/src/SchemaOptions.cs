/*
 * Holds connection settings as plain public fields, where Pooling and Enabled start as true and
 * every other field keeps its type default until a caller sets it.
 */
namespace QueryEngine
{
    internal class SchemaOptions
    {
        public string Database;
        public int Port;
        public int Flags;
        public string Username;
        public string Password;
        public string DataSource;
        public string Alias;
        public string Extra;
        public bool Pooling = true;
        public bool Enabled = true;
        public SchemaOptions() {}
    }
}
