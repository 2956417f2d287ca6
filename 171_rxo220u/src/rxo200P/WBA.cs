/*
 * Reads a JSON key file, checks that it holds a service account's type, private key and client
 * email, and loads the key and account into the given OAuth object. e runs the parser with this
 * object as its callback target, so the parser hands parsed records to Hy. Hy keeps only the first
 * batch, and e validates that batch after parsing ends.
 */
namespace rxo200P {
internal class WBA : WV {
    private iVj context;
    private WLq oauth;
    private string keyFile;
    private ked<iBq> keys;
    public WBA(iVj context, WLq oauth, string keyFile) {
        this.context = context;
        this.oauth = oauth;
        this.keyFile = keyFile;
    }
    public void e() {
        string content = LF.Q(keyFile);
        Wg parser = new Wg(context);
        iPF mappings = new iPF();
        // Maps the three JSON paths to the attribute names that are read back from the first
        // record below.
        mappings.t("/type", "key_type");
        mappings.t("/private_key", "pem_key");
        mappings.t("/client_email", "service_account");
        parser.Y(1);
        parser.F((WV)this);
        parser.t(mappings, "/", false);
        parser.r(content);
        parser.r();
        // Any record beyond the first is ignored, so a file that parses into several records still
        // loads only the first.
        if (keys == null || keys.EL() == 0) {
            throw WBX.g("GetOAuthAccessTokenException", "The JWT key file must have one key", new object[0]);
        }
        iBq key = keys.GD(0);
        string keyType = key.bP("key_type");
        string pemKey = key.bP("pem_key");
        string serviceAccount = key.bP("service_account");
        if (LF.Sk(keyType) || LF.Sk(pemKey) || LF.Sk(serviceAccount)) {
            throw WBX.g("GetOAuthAccessTokenException", "The JWT key file must contain a type, a private_key and a client_email.", new object[0]);
        }
        if (!LF.CY(keyType, "service_account")) {
            throw WBX.g("GetOAuthAccessTokenException", "Expected JWT key to be for a service account. Got a {0} key instead.", new object[] { key.bP("key_type") });
        }
        oauth.XA("PEMKEY_BLOB");
        oauth.XH(pemKey);
        oauth.Hp(serviceAccount);
    }
    public void Hw(iVj item) {
    }
    /// <summary>
    /// Only the first batch is kept, and later calls leave keys unchanged.
    /// </summary>
    public void Hy(ked<iBq> items) {
        if (keys == null) {
            keys = items;
        }
    }
}
}
