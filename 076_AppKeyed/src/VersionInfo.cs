/*
 * Holds a version as major, minor and build numbers plus a text label, set only at construction
 * and read through getters.
 */
namespace App.Keyed
{
    internal sealed class VersionInfo
    {
        private int major;
        private int minor;
        private int build;

        private string label;

        /// <summary>
        /// Defaults to 0.0.0 with an empty label, so the label is not null after default
        /// construction.
        /// </summary>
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
            return this.major;
        }

        public int GetMinor()
        {
            return minor;
        }

        public int GetBuild()
        {
            return this.build;
        }

        public string GetLabel()
        {
            return label;
        }
    }
}
