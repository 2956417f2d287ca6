/*
 * ih sets token_access_type to offline on the object returned by consentProvider.DJ.
 */
using MelmeTro;

namespace dwo230R
{
    internal class jsZ : jeT
    {
        public override void ih(RSBContext context, jcd consentProvider)
        {
            consentProvider.DJ().W("token_access_type", "offline");
        }
    }
}
