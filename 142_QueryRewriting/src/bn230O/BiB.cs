using System;

namespace bn230O {
/// <summary> User attribute packet with its certifications. </summary>

internal sealed class BiB : hZY, ICloneable {
/// <summary> Our key id because the packet does not provide explicit access to the key id. </summary>

private BiV keyId = new BiV();
/// <summary> Certifications. </summary>

private mXC certifications = new mXC();
/// <summary> Create a new user attribute packet. </summary>

public BiB() {
keyId.y();
}
/// <summary> Copy operator. </summary>

/// <param name="source"> Key id to copy. </param>

internal void O(BiV source) {
// The key id is copied by value, so the attribute never shares the source's buffer.
keyId.KP(source.b(), source.O());
}
/// <summary> Get our key id. </summary>

/// <returns> Key id. </returns>

public BiV J() {
BiV result = keyId;
return result;
}
/// <summary> Add certification. </summary>

/// <param name="certificate"> OpenPGP v4 certificate. </param>

public void y(BrS certificate) {
certifications.Add((object)certificate);
}
/// <summary> Copy certificates to destination. </summary>

/// <param name="allCertificates"> All certificates. </param>

public void R(mXC allCertificates) {
// Certifications are appended to the destination without clearing it, so entries already there are
// kept.
for (int i = 0; i < certifications.Count; i++) {
BDt certificate = (BDt)certifications[i];
allCertificates.Add((object)certificate);
}
}
/// <summary> Clone this packet. </summary>

/// <returns> Clone as object. </returns>

public override object Clone() {
BiB copy = new BiB();
// The clone gets its own key id and new copies of each certification, so changing the clone leaves
// this packet unchanged.
copy.O(keyId);
for (int i = 0; i < certifications.Count; i++) {
BrS certificateCopy = new BrS();
BrS original = (BrS)certifications[i];
certificateCopy.KP(original.b(), ((BDt)original).O());
copy.certifications.Add((object)certificateCopy);
}
object result = copy;
return result;
}
}
}
