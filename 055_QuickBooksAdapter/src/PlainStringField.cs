/*
 * String field whose XML output is the stored text itself, without tags or escaping, or nothing
 * when the field is unset and empty.
 */
namespace QuickBooksAdapter
{
    internal sealed class PlainStringField : StringField
    {
        internal PlainStringField(object owner, string initialValue, string name, string tagName, int access, int kind, int flags) : base(owner, initialValue, name, tagName, access, kind, flags)
        {
        }

        internal override string ToXmlElement()
        {
            if (!base.IsSet() && (base.value.Length <= 0))
            {
                return "";
            }
            return base.value;
        }
    }
}
