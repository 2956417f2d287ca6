namespace rho230R
{
    internal class PropertyValidator
    {
        /// <summary>
        /// Check for a non-empty value for the name param in the props argument, otherwise throw with the name param as the message.
        /// </summary>
        public static void RequireProperty(string name, WCB props)
        {
            if (!KO.jj(props.lR(name)))
                return;

            throw new pA("CoreException", "A value must be specified for [" + name + "]");
        }

        /// <summary>
        /// Check for a non-empty value for the name param in the props argument, otherwise throw with the name param as the message.
        /// </summary>
        public static void RequireInput(string name, tEV props)
        {
            if (!KO.jj(props.lE(name)))
                return;

            throw new pA("CoreException", "A value must be specified for [" + name + "]");
        }
    }
}
