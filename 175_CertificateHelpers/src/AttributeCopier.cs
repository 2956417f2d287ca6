/*
 * Copies the named attributes from one attribute bag to another, skipping any value for which
 * ValueHelper.xD returns true. A requested "limit" is handled separately: it is read from the
 * source's "Limit" attribute and stored as "MaxOutputItems".
 */
namespace CertificateHelpers
{
    internal class AttributeCopier
    {
        public static void CopyAttributes(AttributeBag source, AttributeBag target, string[] names)
        {
            foreach (string name in names)
            {
                // When StringHelper.M matches the name with "limit", the name as given is not
                // used: the value always comes from "Limit" and goes to "MaxOutputItems".
                if (StringHelper.M(name, "limit"))
                {
                    if (!ValueHelper.xD(source.GetAttr("Limit")))
                    {
                        target.SetAttr("MaxOutputItems", ValueHelper.G(source.GetAttr("Limit"), ""));
                    }
                }
                else
                {
                    string value = source.GetAttr(name);
                    if (!ValueHelper.xD(value))
                    {
                        target.SetAttr(name, value);
                    }
                }
            }
        }
    }
}
