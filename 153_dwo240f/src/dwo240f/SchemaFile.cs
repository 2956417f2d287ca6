/*
 * One located script: name, directory, path, inline text, source flag.
 */
namespace dwo240f
{
    internal class SchemaFile
    {
        public string K = null;
        public string a = null;
        public string H = null;
        public string V = null;
        public int r = 0;
    }
}
