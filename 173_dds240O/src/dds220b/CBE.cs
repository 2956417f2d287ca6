/*
 * Keeps one CBE per key string, created on first request. Each CBE holds a name-to-string map: Ar
 * stores a value, and bd reads it back or returns null for an absent name.
 */
using iv;

namespace dds220b
{
    internal sealed class CBE : dv
    {
        private static object SyncRoot = new object();
        private static ORv<string, CBE> instances = new ORv<string, CBE>();

        public static CBE o(string key)
        {
            if (instances.ContainsKey(key))
            {
                return instances.j(key);
            }
            lock (SyncRoot)
            {
                // Checked again under SyncRoot so that two callers racing past the first check
                // still get the same instance.
                if (instances.ContainsKey(key))
                {
                    return instances.j(key);
                }
                CBE created = new CBE();
                instances.qH(key, created);
                return created;
            }
        }

        public bool bI(string name)
        {
            return true;
        }

        public string bd(string name)
        {
            if (values.ContainsKey(name))
            {
                return values.j(name);
            }
            return null;
        }

        public void Ak(string name, int value)
        {
        }

        public void Ar(string name, string value)
        {
            values.qH(name, value);
        }

        public void bX(string name)
        {
        }

        private ORv<string, string> values = new ORv<string, string>();
    }
}
