using System;

namespace bn230O {
/// <summary> Key packet together with its signature packets. </summary>

internal sealed class Bim : hZY, ICloneable {
/// <summary> Primary key packet. </summary>

private Bit keyPacket;
/// <summary> Verification state: 1=copied, 2=verified, 4=unsigned. </summary>

private int state;
/// <summary> The binding signature of this key. </summary>

private BrS bindingSignature = new BrS();
/// <summary> Further signature packets. </summary>

private mXC signatures = new mXC();
/// <summary> Buffer for the fingerprint. </summary>

private mtf fingerprint = new mtf();
/// <summary> Buffer for the key id. </summary>

private mtf keyId = new mtf();
/// <summary> Create an empty public key packet. </summary>

public Bim() {
state = 1;
((BDt)bindingSignature).y();
keyPacket = null;
}
/// <summary> Set master key. </summary>

public void O(Bit key) {
// Version 7 marks a secret key packet, so secret keys are held as BrG and all others as BiQ; the
// incoming key is copied rather than kept by reference.
bool isNotSecret = !(key.v() == 7);
if (!isNotSecret) {
keyPacket = new BrG();
}
else {
keyPacket = new BiQ();
}
keyPacket.IW(key);
}
/// <summary> Get the master key of this key packet. </summary>

/// <returns> Master public key packet. </returns>

public Bit X() {
Bit key = keyPacket;
return key;
}
/// <summary> Set the binding signature. </summary>

public void y(BrS signature) {
bindingSignature.KP(signature.b(), ((BDt)signature).O());
}
/// <summary> Return if this it is a master key. </summary>

public bool C() {
bool isMaster = bindingSignature.ri();
return isMaster;
}
/// <summary> Get the masters key fingerprint. </summary>

public int O() {
int result = bindingSignature.rC();
return result;
}
/// <summary> Add a signature packet. </summary>

public void R(BrS signature) {
signatures.Add((object)signature);
}
/// <summary> Copy certifications of all ids to the first certificate. </summary>

/// <param name="certifications"> Certification list. </param>

public void T(mXC certifications) {
// An empty binding signature is left out, so only real certifications reach the list.
bool isEmpty = Bio.R((BDt)bindingSignature);
if (!isEmpty) {
certifications.Add((object)bindingSignature);
}
for (int i = 0; i < signatures.Count; i++) {
BDt signature = (BDt)signatures[i];
certifications.Add((object)signature);
}
}
/// <summary> Get fingerprint of this key. </summary>

/// <returns> The fingerprint. </returns>

public string E() {
fingerprint.U();
mtf data = new mtf();
keyPacket.R(data);
BVm.X(data.Q(), data.J(), fingerprint);
string result = fingerprint.p();
return result;
}
/// <summary> Compute fingerprint. </summary>

public void O(string password, mtf destination) {
keyPacket.w(password, destination);
}
/// <summary> Get 64 bit keyid. </summary>

public string k() {
keyId.U();
mtf data = new mtf();
keyPacket.p(data);
BVm.X(data.Q(), data.J(), keyId);
string result = keyId.p();
return result;
}
/// <summary> Get bit stength of master key. </summary>

public int D() {
int bits = keyPacket.R();
return bits;
}
/// <summary> Get the creation time of this key. </summary>

public long H() {
long created = keyPacket.T();
return created;
}
/// <summary> Get number of seconds this key is valid in addition to H(). </summary>

public uint N() {
uint validSeconds = bindingSignature.rJ();
return validSeconds;
}
/// <summary> Verify signatures of subkeys. </summary>

/// <param name="masterKey"> PGP public key. </param>

public void p(Bit masterKey) {
// Verification runs once: states 2 (verified) and 4 (unsigned) are final, and only state 1
// (copied) is checked again.
bool done = state == 2 || state == 4;
if (!done) {
bool isEmpty = Bio.R((BDt)bindingSignature);
// A key with no binding signature counts as unsigned instead of failing.
if (isEmpty) {
state = 4;
}
else {
mtf masterKeyId = new mtf();
masterKey.R(masterKeyId);
// Only signatures whose 8-byte issuer key id equals the master key id are checked; signatures from
// other issuers are skipped without error.
bool matched = masterKeyId.G(bindingSignature.A(), 8);
if (matched) {
if (!bindingSignature.R(masterKey, keyPacket)) {
throw new BCD(119, "Subkey signature is not valid!");
}
}
for (int i = 0; i < signatures.Count; i++) {
BrS signature = (BrS)signatures[i];
if (masterKeyId.G(signature.A(), 8)) {
matched = true;
if (!signature.R(masterKey, keyPacket)) {
throw new BCD(119, "Subkey signature is not valid!");
}
}
}
// With no matching issuer the binding signature itself must verify with the master key.
if (!matched && !bindingSignature.R(masterKey, keyPacket)) {
throw new BCD(119, "Subkey signature is not valid!");
}
// State becomes 2 only after every matching signature has passed; a failure throws and leaves the
// state unchanged, so the next call checks again.
state = 2;
}
}
}
/// <summary> Test if encryption key in this key. </summary>

/// <returns> True if contains encryption key, false otherwise. </returns>

public bool lX() {
for (int i = 0; i < signatures.Count; i++) {
BrS signature = (BrS)signatures[i];
// Signature type 40 marks the key as an encryption key; only the further signatures are checked,
// not the binding signature.
if (signature.J() == 40) {
return true;
}
}
return false;
}
/// <summary> Return true if expired. </summary>

/// <returns> True if expired, false otherwise. </returns>

public bool lC() {
long created = this.H();
long validSeconds = N();
// Zero valid seconds means the key never expires. Creation time is in milliseconds, so seconds are
// scaled: created 1000 with 60 valid seconds expires after 61000.
bool expired = validSeconds > 0L && BVm.X() > created + validSeconds * 1000L;
return expired;
}
/// <summary> This copies the source key, converting the key packet to a secret key packet. </summary>

/// <param name="source"> Key to copy. </param>

/// <param name="password"> Password for the secret key. </param>

public void y(Bim source, string password) {
// The verification state is carried over, so a copy of a verified key is not verified again.
state = source.state;
if (source.keyPacket != null) {
keyPacket = new BrG();
BrG secretKey = (BrG)keyPacket;
secretKey.k(source.keyPacket);
// The secret packet built from the source is protected with the given password.
secretKey.N(password);
}
y(source.bindingSignature);
for (int i = 0; i < source.signatures.Count; i++) {
BrS copy = new BrS();
BrS original = (BrS)source.signatures[i];
// Each signature is copied into a new BrS, so changes to the copy never reach the source list.
copy.KP(original.b(), ((BDt)original).O());
signatures.Add((object)copy);
}
}
/// <summary> Clone this packet. </summary>

/// <returns> Clone as object. </returns>

public override object Clone() {
Bim copy = new Bim();
R(copy, false);
object result = copy;
return result;
}
/// <summary> This copies this key to the destination. </summary>

/// <param name="target"> Destination. </param>

/// <param name="toPublic"> True to copy a secret key packet as a public key packet. </param>

public void R(Bim target, bool toPublic) {
target.state = state;
if (keyPacket != null) {
int version = keyPacket.v();
// Only a secret (version 7) packet is converted when toPublic is set; public packets are always
// copied as BiQ.
if (version == 7) {
if (toPublic) {
target.keyPacket = new BiQ();
target.keyPacket.k(keyPacket);
}
else {
target.keyPacket = new BrG();
target.keyPacket.IW((BrG)keyPacket);
}
}
else {
target.keyPacket = new BiQ();
target.keyPacket.IW(keyPacket);
}
}
// If the source has no key packet, the target keeps its own key packet while still taking the
// signatures.
target.y(bindingSignature);
for (int i = 0; i < signatures.Count; i++) {
BrS copy = new BrS();
BrS original = (BrS)signatures[i];
copy.KP(original.b(), ((BDt)original).O());
target.signatures.Add((object)copy);
}
}
}
}
