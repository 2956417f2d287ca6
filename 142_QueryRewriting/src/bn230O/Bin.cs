using System;

namespace bn230O {
/// <summary> Key revocation packet. </summary>

internal sealed class Bin : hZY, ICloneable {
/// <summary> Verification state: 0=other key, 1=copied, 2=verified, 4=unsigned. </summary>

private int state;
/// <summary> The key packet the revocation belongs to. </summary>

private Bit keyPacket = new Bit();
/// <summary> The revocation signature. </summary>

private BrS revocation = new BrS();
/// <summary> Buffer for the fingerprint. </summary>

private mtf fingerprint = new mtf();
/// <summary> Buffer for the key id. </summary>

private mtf keyId = new mtf();
/// <summary> New revocation packet. </summary>

public Bin() {
state = 1;
((BDt)revocation).y();
keyPacket.y();
}
/// <summary> Copy operator. </summary>

internal void O(Bit key, BrS signature) {
// A null key leaves the current key packet as it is; only the signature is always replaced.
bool isNull = key == null;
if (!isNull) {
keyPacket.KP(key.b(), key.O());
}
revocation.KP(signature.b(), ((BDt)signature).O());
// Any copy resets the state to 1, so the new data must be verified again.
state = 1;
}
/// <summary> True if a primary key id is used when revoking. </summary>

/// <returns> False if the master key fingerprint is used else true. </returns>

public bool E() {
// Signature type 32 means the revocation names the key by its primary key id rather than by the
// master key fingerprint.
bool result = revocation.J() == 32;
return result;
}
/// <summary> Get the revocation signature. </summary>

public BrS C() {
BrS result = revocation;
return result;
}
/// <summary> Create a fingerprint. </summary>

/// <returns> The fingerprint. </returns>

public string D() {
this.fingerprint.U();
mtf data = new mtf();
// The fingerprint is computed over the revocation signature's data, not over the key packet.
data.T(revocation.rT());
BVm.X(data.Q(), data.J(), this.fingerprint);
string result = this.fingerprint.p();
return result;
}
/// <summary> Set state. </summary>

public void O(int newState) {
state = newState;
}
/// <summary> Copies the issuer key id to the destination. </summary>

public void y(mtf destination) {
destination.N(revocation.A(), 8);
}
/// <summary> Create a 64 bit key id. </summary>

/// <returns> The 64 bit key id. </returns>

public string N() {
keyId.U();
BVm.X(revocation.A(), 8, keyId);
string result = keyId.p();
return result;
}
/// <summary> Number of bytes in the signature data. </summary>

public int p() {
int length = revocation.rL();
return length;
}
/// <summary> Copies the signature data to the destination. </summary>

public void R(mtf destination) {
destination.k(revocation.rv());
}
/// <summary> Compute key id for this key. </summary>

public void y(string password, mtf destination) {
keyPacket.w(password, destination);
}
/// <summary> Tests if the certificate has expired. </summary>

/// <param name="currentTimeMs"> Time now. </param>

/// <returns> True if the key is valid, false otherwise. </returns>

public bool T(long currentTimeMs) {
// The result is true while the revocation time is still later than the given time.
bool result = revocation.ry() > currentTimeMs;
return result;
}
/// <summary> Verify the revocation signature. </summary>

/// <param name="masterKey"> The master public key. </param>

public void p(Bit masterKey) {
bool done = state == 2 || state == 4;
if (!done) {
bool isEmpty = Bio.R((BDt)revocation);
if (isEmpty) {
state = 4;
}
else {
mtf masterKeyId = new mtf();
masterKey.R(masterKeyId);
// A revocation issued by some other key is marked with state 0 rather than rejected, and is not
// checked against this master key.
if (masterKeyId.G(revocation.A(), 8)) {
if (!revocation.R(masterKey, keyPacket)) {
throw new BCD(119, "Revocation signature is not valid!");
}
// State 2 is set only after the signature check has passed; a failure throws and leaves the state
// unchanged.
state = 2;
}
else {
state = 0;
}
}
}
}
/// <summary> Copy this object. </summary>

/// <returns> A new copy of the object. </returns>

public override object Clone() {
Bin copy = new Bin();
copy.O(keyPacket, revocation);
// The state is copied after O(key, signature), because that call resets it to 1.
copy.O(state);
object result = copy;
return result;
}
}
}
