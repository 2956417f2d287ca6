namespace App.Keyed
{
    /// <summary>
    /// Major, minor and build numbers and a text label; the default is 0.0.0 with an empty label.
    /// </summary>
    internal sealed class VersionInfo
    {
        private int major;
        private int minor;
        private int build;

        private string label;

        public VersionInfo()
        {
            this.major = 0;
            minor = 0;
            this.build = 0;
            label = "";
        }

        public VersionInfo(int major, int minor, int build, string label)
        {
            this.major = major;
            this.minor = minor;
            this.build = build;
            this.label = label;
        }

        public int GetMajor()
        {
            int result = this.major;
            return result;
        }

        public int GetMinor()
        {
            int result = minor;
            return result;
        }

        public int GetBuild()
        {
            int result = this.build;
            return result;
        }

        public string GetLabel()
        {
            string result = label;
            return result;
        }
    }
}
