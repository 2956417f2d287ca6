/*
 * Empty or null input returns B() of the context cast to YOP. Any other input is passed to the
 * context's Ay, and an empty array is returned.
 */
namespace frp240r {
internal sealed class SspiAuthenticator : GssAuthenticator {
public override byte[] NextToken(byte[] input) {
byte[] output;
if (input == null || input.Length == 0) {
output = ((YOP)GetContext()).B();
} else {
GetContext().Ay(input);
output = new byte[0];
}
return output;
}
}
}
