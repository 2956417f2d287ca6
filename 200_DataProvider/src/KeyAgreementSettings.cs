/*
 * Subclasses CipherTransform and only forwards listener and owner to its base, passing 0.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
namespace DataProvider {
internal sealed class KeyAgreementSettings : CipherTransform {
public KeyAgreementSettings(Object listener, Object owner) : base (listener, owner, 0) {
}

}
}
