/*
 * Builds a tree of CM sections from the calls a Cj parser makes on it, then serves the finished
 * top-level sections by name. MV records a name, MY opens a section, MS stores a value under the
 * name taken back from names, and Z closes a section.
 */
namespace fi240Q
{
    internal sealed class CR : CV
    {
        private hdt<string> names;
        private hdt<CM> sections;
        private FMP<string, CM> rootSections;
        public CR()
        {
            this.names = new hdt<string>();
            this.sections = new hdt<CM>();
            this.rootSections = new FMP<string, CM>();
        }
        /// <summary>
        /// MY(null) names the new section with the value names.T() returns instead of an argument.
        /// </summary>
        public void MY(string name)
        {
            if (name == null)
            {
                string pendingName = this.names.T();
                CM section = new CM(pendingName);
                this.sections.T(section);
            }
            else
            {
                CM section = new CM(name);
                this.sections.T(section);
            }
        }
        /// <summary>
        /// When sections.g() is 1, the section taken by T() becomes a root keyed by its name;
        /// otherwise it is added as a child of the section sections.e() returns.
        /// </summary>
        public void Z()
        {
            if (this.sections.g() == 1)
            {
                CM section = this.sections.T();
                this.rootSections.T(section.u(), section);
            }
            else
            {
                CM section = this.sections.T();
                CM parent = this.sections.e();
                parent.C(section);
            }
        }
        public void MV(string name)
        {
            this.names.T(name);
        }
        public void MS(string value)
        {
            string key = this.names.T();
            CM section = this.sections.e();
            section.A(key, value);
        }
        /// <summary>
        /// A null name yields null without consulting rootSections.
        /// </summary>
        public CM o(string name)
        {
            if (name != null) return this.rootSections.u(name);
            else return null;
        }
    }
}
