/*
 * Defines a PP-derived function entry that always reports itself as supported and whose value is a
 * row attribute. The attribute is found either by the column's lowercased c name or by the name
 * jm.y derives from the column, chosen by the constructor flag.
 */
namespace dno150W
{
    internal sealed class CPO : PP
    {
        /// <summary>
        /// Set once in the constructor; it picks the lookup path in L and is also returned by uN.
        /// </summary>
        private bool useResolvedName;

        public CPO(string name, string returnType, int minArgs, int maxArgs, bool resolveName) : base(name, returnType, minArgs, maxArgs)
        {
            useResolvedName = resolveName;
        }

        public override bool uf()
        {
            bool supported = true;
            return supported;
        }

        public override bool uN()
        {
            bool resolved = useResolvedName;
            return resolved;
        }

        public override string L(CBu row, hg column, string[] names, string[] values)
        {
            string resolvedName, value;
            bool usePlainName = !useResolvedName;
            if (usePlainName)
            {
                // Lowercasing means a column whose c is "Amount" reads the attribute "amount".
                value = row.GetAttr(column.c.ToLower());
            }
            else
            {
                resolvedName = jm.y(column);
                value = row.GetAttr(resolvedName);
            }
            return value;
        }
    }
}
