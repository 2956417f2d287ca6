/*
 * Represents a named configuration section holding an ordered list of key–value relations and a
 * list of nested subsections. ConfigBuilder fills it through AddRelation and AddSubsection.
 * CollectValues searches it. With no section name it gathers matching values from this section's
 * own relations. With a name it walks the subsection tree depth first and gathers values from the
 * subsections that have that name.
 */
using System;

namespace ConnectionProperties
{
    internal sealed class ConfigSection
    {
        private string name;

        private ItemList<ConfigRelation> relations;

        private ItemList<ConfigSection> subsections;

        public ConfigSection(String sectionName)
        {
            name = sectionName;
            relations = new ItemList<ConfigRelation>();
            subsections = new ItemList<ConfigSection>();
        }

        public String GetName()
        {
            String result = name;
            return result;
        }

        public ItemList<ConfigSection> GetSubsections()
        {
            // Returns the field itself, so anything added to the returned list changes this
            // section.
            ItemList<ConfigSection> result = subsections;
            return result;
        }

        public ItemList<ConfigRelation> GetRelations()
        {
            ItemList<ConfigRelation> result = relations;
            return result;
        }

        public bool HasSubsections()
        {
            bool result;
            if (0 < subsections.fs())
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        public void AddRelation(String key, String value)
        {
            relations.Add(new ConfigRelation(key, value));
        }

        public void AddSubsection(ConfigSection section)
        {
            subsections.Add(section);
        }

        public void CollectValues(String sectionName, String key, ItemList<String> values)
        {
            // A null key collects nothing and leaves values unchanged.
            if (null == key)
            {
                return;
            }
            if (null == sectionName)
            {
                CollectFromRelations(relations, key, values);
            }
            else
            {
                if (HasSubsections())
                {
                    // When a name is given, this section's own relations are not searched, only
                    // its subsections.
                    CollectFromSections(subsections, sectionName, key, values);
                }
            }
        }

        private static void CollectFromSections(ItemList<ConfigSection> sections, String sectionName, String key, ItemList<String> values)
        {
            ConfigSection section = null;
            for (int i = 0; i < sections.fs(); i++)
            {
                section = sections.Kf(i);
                // A matching section gives only its own relations and is not searched further,
                // while a section that does not match is searched recursively. For example, a
                // subsection REALM holding kdc = a, with sectionName REALM and key kdc, adds "a".
                if (section.GetName().Equals(sectionName))
                {
                    CollectFromRelations(section.GetRelations(), key, values);
                }
                else
                {
                    if (section.HasSubsections())
                    {
                        CollectFromSections(section.GetSubsections(), sectionName, key, values);
                    }
                }
            }
        }

        private static void CollectFromRelations(ItemList<ConfigRelation> relations, String key, ItemList<String> values)
        {
            ConfigRelation relation = null;
            for (int i = 0; i < relations.fs(); i++)
            {
                relation = relations.Kf(i);
                // Each relation with an equal key is added in order, so a repeated key gives
                // several values.
                if (relation.GetKey().Equals(key))
                {
                    values.Add(relation.GetValue());
                }
            }
        }
    }
}
