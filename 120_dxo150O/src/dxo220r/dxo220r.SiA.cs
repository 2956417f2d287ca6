/*
 * Validates an optional tenant switch with SiG.F, caches it on the connection, then returns the
 * cached tenant as ActiveTenant.
 */
namespace dxo220r
{
    internal class SiA : SiJ , Jr
    {
        public string Vq()
        {
            string a = "";
            return a;
        }

        public void lj(XWG a)
        {
            J(a);
            string str = a.mA("SwitchTenantId");
            if (!nG.FR(str))
            {
                if (!SiG.F(str))
                {
                    throw new BL("Xero", "SwitchTenant input [" + str + "] is not a valid tenant ID");
                }

                m.fI("_cached_tenantid", str);
            }

            // When no switch was stored, this reports the tenant cached by an earlier call.
            a.SH("ActiveTenant", m.Pk("_cached_tenantid"));
            a.kI();
        }
    }
}
