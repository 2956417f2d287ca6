/*
 * ConfigureJwt copies the OR() values into a new attribute collection. It rewrites the two Google
 * JSON certificate store types to PEMKEY_FILE or PEMKEY_BLOB and sets use_google_json_key to true
 * for both, then passes the collection with the given operation to ctx.Xu. Any other store type
 * passes through unchanged.
 */
namespace DataProvider {
    class GoogleJwtAuthentication : CertificateValidator
    {
        public static void ConfigureJwt(RequestContext ctx, IIdentified operation)
        {
            AttributeCollection2 input = ctx.OQ();
            StringUtil.Uk(ctx.OR(), input, false);
            string storeType = input.Lf("jwt_cert_store_type");
            if (StringUtil.tA(storeType, "GOOGLEJSON"))
            {
                input.XP("jwt_cert_store_type", "PEMKEY_FILE");
                input.XP("use_google_json_key", "true");
            }
            else if (StringUtil.tA(storeType, "GOOGLEJSONBLOB"))
            {
                input.XP("jwt_cert_store_type", "PEMKEY_BLOB");
                input.XP("use_google_json_key", "true");
            }
            ctx.Xu(operation, input);
        }

        public static string googleNamespaceXml = "<ns prefix='ggl' name='http://www.vendor.example/ns?GoogleauthOps/v1/' />";
    }
}
