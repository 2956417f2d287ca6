/*
 * Settings for the S3 jobs. r starts as true, which JTZ.R turns into a bucket subdomain host.
 */
namespace lko230y
{
    internal class JZY
    {
        public string R;
        public string F;
        public string B;
        public string J;
        public string x;
        public string n;
        public string s;
        public JBm i;
        public bool Y;
        public bool r = true;
    }
}
