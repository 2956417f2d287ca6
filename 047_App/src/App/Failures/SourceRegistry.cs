/*
 * Keeps one QueryCacheBase per key in a static map shared by every SourceRegistry instance. On
 * first use of a key it builds a stream-backed or file-backed source from the command context, and
 * CloseSource removes the source and closes its readers.
 */
using System.IO;
using System.Text;

namespace App.Failures
{
    internal sealed class SourceRegistry
    {
        private static readonly KeyValueMap<string, QueryCacheBase> sources =
                new KeyValueMap<string, QueryCacheBase>();

        public QueryCacheBase GetOrCreateSource(string key, CommandContext context)
        {
            QueryCacheBase source;
            if (sources.ContainsKey(key))
            {
                source = sources.Get(key);
            }
            else
            {
                // A Stream in the "file" slot selects the stream source; any other value is read
                // again as a string path.
                object file = context.GetObject("file");
                IBaseContext connection = (IBaseContext)context.GetObject("connection");
                // The compatibility setting is read from the connection and defaults to false when
                // it cannot be parsed.
                bool oleDbCompatible = StringUtil2.ParseBool(connection.GetValueByName("EnableOleDbCompatibility"), false);

                if (file is System.IO.Stream)
                {
                    source = new StreamQuerySource((ByteStream)(System.IO.Stream)file, oleDbCompatible);
                }
                else
                {
                    source = new FileQuerySource(context.GetString("file"), oleDbCompatible);
                }

                sources.Put(key, source);
            }

            return source;
        }

        public void CloseSource(string key)
        {
            // Closing a key that was never registered does nothing.
            if (!sources.ContainsKey(key))
            {
                return;
            }

            QueryCacheBase source = sources.Remove(key);
            source.CloseAll();
        }
    }
}
