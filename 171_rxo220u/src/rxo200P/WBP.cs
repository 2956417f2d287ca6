/*
 * Runs WBq on a copy of the input. A GOOGLEJSON store type is first rewritten to PEMKEY_FILE with
 * use_google_json_key set, which makes WBq read the store as a JSON key.
 */
namespace rxo200P {
internal class WBP : qL {
    public string Dx() {
        return null;
    }
    public void DD(iVj context) {
        iBq input = context.KR();
        LF.XC(context.Ky(), input, false);
        if (LF.CY(input.bP("jwt_cert_store_type"), "GOOGLEJSON")) {
            input.PN("jwt_cert_store_type", "PEMKEY_FILE");
            input.PN("use_google_json_key", "true");
        }
        context.RT(new WBq(), input);
    }
}
}
