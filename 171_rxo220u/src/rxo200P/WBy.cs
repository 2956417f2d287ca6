/*
 * Adds token_access_type offline to the OAuth extra parameters unconditionally.
 */
namespace rxo200P {
internal class WBy : WVO {
    public override void GP(iVj context, WLq oauth) {
        oauth.YM().t("token_access_type", "offline");
    }
}
}
