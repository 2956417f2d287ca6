/*
 * Adds token_access_type offline to the OAuth extra parameters only when AuthMode is APP.
 */
namespace rxo200P {
internal class WBs : WVH {
    public override void GR(iVj context, WLq oauth) {
        string authMode = context.Lu("AuthMode");
        if (LF.CY(authMode, "APP")) {
            oauth.YM().t("token_access_type", "offline");
        }
    }
}
}
