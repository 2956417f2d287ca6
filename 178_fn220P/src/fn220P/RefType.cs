/*
 * Pairs each kind of internal reference with the prefix that GenericRef adds to short names and
 * uses for the simple form; four shared instances cover definitions, parameters, paths and
 * responses.
 */
namespace fn220P
{
    /// <summary>Reference base options for <code>$ref</code>.</summary>
    internal class RefType
    {
        private readonly string internalPrefix;

        public RefType(string internalPrefix)
        {
            this.internalPrefix = internalPrefix;
        }

        public string GetInternalPrefix()
        {
            return this.internalPrefix;
        }

        public static RefType Definition = new RefType("#/definitions/");

        public static RefType Parameter = new RefType("#/parameters/");

        public static RefType Path = new RefType("#/paths/");

        public static RefType Response = new RefType("#/responses/");
    }
}
