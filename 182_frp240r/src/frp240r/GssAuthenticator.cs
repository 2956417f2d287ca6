/*
 * Base for token-exchange authenticators that carry a YON context set through SetContext. Create
 * returns an SspiAuthenticator when OKV.B(mechanism, mechanism) holds; otherwise it throws.
 */
namespace frp240r {
using System;
internal abstract class GssAuthenticator {
public abstract byte[] NextToken(byte[] input);
public static GssAuthenticator Create(string mechanism) {
GssAuthenticator authenticator;
if (OKV.B(mechanism, mechanism)) {
authenticator = new SspiAuthenticator();
} else {
throw new System.Exception("Not supported GSS authentication");
}
return authenticator;
}
public void SetContext(YON value) {
this.context = value;
}
public YON GetContext() {
YON value = this.context;
return value;
}
private YON context;
}
}
