/*
 * Subclasses CipherTransform and only forwards listener and owner to its base, passing 3.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
namespace DataProvider {
internal sealed class SigningSettings : CipherTransform {
public SigningSettings(Object listener, Object owner) : base (listener, owner, 3) {
}

}
}
