/*
 * Builds a tree of ConfigSection objects from parser callbacks, using one stack of open sections
 * and one stack of pending tag names. The parser calls PushName for each tag, then either
 * SetValue, which adds the tag and value as a relation to the innermost open section, or
 * BeginSection(null), which opens a nested section named after that tag. EndSection either stores
 * an outermost section in sectionMap under its name or adds the closed section to its parent, and
 * GetSection later looks outermost sections up by name.
 */
using System;

namespace ConnectionProperties
{
    internal sealed class ConfigBuilder : IConfigHandler
    {
        /// <summary>
        /// Tag names from PushName, read back by SetValue or by a nameless BeginSection.
        /// </summary>
        private ItemStack<String> names;

        private ItemStack<ConfigSection> sections;

        private ConfigMap<String, ConfigSection> sectionMap;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ConfigBuilder()
        {
            this.names = new ItemStack<String>();
            sections = new ItemStack<ConfigSection>();
            this.sectionMap = new ConfigMap<String, ConfigSection>();
        }

        public void BeginSection(String name)
        {
            // A null name comes from a '{' value, so the new section is named with the value
            // names.p() returns for the pending tag.
            if (null == name)
            {
                String pending = names.p();
                ConfigSection section = new ConfigSection(pending);
                sections.N(section);
            }
            else
            {
                ConfigSection section = new ConfigSection(name);
                sections.N(section);
            }
        }

        public void EndSection()
        {
            int count = sections.t();
            // Only an outermost section is stored in sectionMap; nested sections can be reached
            // only through their parent's subsections.
            if (1 == count)
            {
                ConfigSection section = sections.p();
                this.sectionMap.w(section.GetName(), section);
            }
            else
            {
                ConfigSection child = sections.p();
                ConfigSection parent = sections.V();
                parent.AddSubsection(child);
            }
        }

        public void PushName(String name)
        {
            this.names.N(name);
        }

        public void SetValue(String value)
        {
            String name = names.p();
            ConfigSection section = sections.V();
            section.AddRelation(name, value);
        }

        public ConfigSection GetSection(String name)
        {
            ConfigSection section;
            // A null name returns null without looking in the map.
            if (null != name)
            {
                section = this.sectionMap.t(name);
            }
            else
            {
                section = null;
            }
            return section;
        }
    }
}
