/*
 * Builds an "md5"-prefixed password hash. It first digests password bytes followed by user bytes.
 * It then turns that digest into text and back into bytes with OzO.W, digests those bytes with at
 * most four salt bytes, and encodes the result.
 */
namespace frp240r {
internal class Md5PasswordHasher : OzO {
/// <summary>
/// Joins three arrays in order; for example, lengths 3, 0 and 2 give a 5-byte result. Any null
/// argument throws NullReferenceException when its Length is read.
/// </summary>
protected internal static byte[] Concat(byte[] first, byte[] second, byte[] third) {
byte[] result = new byte[first.Length + second.Length + third.Length];
int i = 0;
for (; i < first.Length; i++) {
result[i] = first[i];
}
for (int j = 0; i < first.Length + second.Length; i++, j++) {
result[i] = second[j];
}
for (int j = 0; i < result.Length; i++, j++) {
result[i] = third[j];
}
return result;
}
protected internal override VPu ey() {
VPu digest = new VPu();
digest.x(7);
digest.k(false);
return digest;
}
protected internal override byte[] rr(string user, string password, byte[] salt, VPu digest, string encoding) {
// Salt longer than 4 bytes is replaced by a new 4-byte array, passed to OHr.a with offsets 0 and
// count 4.
if (salt.Length > 4) {
byte[] shortSalt = new byte[4];
OHr.a(salt, 0, shortSalt, 0, 4);
salt = shortSalt;
}
byte[] empty = new byte[0];
byte[] userBytes = OzO.W(user, encoding);
byte[] passwordBytes = OzO.W(password, encoding);
digest.Y(Concat(passwordBytes, empty, userBytes));
digest.I();
byte[] inner = digest.f();
inner = OzO.W(OzO.W(inner), encoding);
digest.Y(Concat(inner, empty, salt));
digest.I();
byte[] outer = digest.f();
string hashed = "md5" + OzO.W(outer);
return OzO.W(hashed, encoding);
}
}
}
