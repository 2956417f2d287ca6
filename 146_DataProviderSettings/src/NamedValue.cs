/*
 * Holds a name and a string value. AppendValue joins with one space when a value exists, so "a"
 * then "b" gives "a b". MatchesName defers to StringHelper.Ik.
 */
namespace DataProviderSettings
{
    sealed class NamedValue : ValueBase
    {
        public NamedValue() : this("", "") { }

        string name = "";
        string value = "";

        public NamedValue(string sf, string ls) { name = sf; value = ls; }

        public string GetName() { return name; }
        public void SetValue(string ls) { value = ls; }
        public string GetValue() { return value; }

        public void AppendValue(string sf) { if (value.Length > 0) value += " "; value += sf; }

        public bool MatchesName(string otherName)
        {
            return StringHelper.Ik(otherName, name);
        }
    }
}
