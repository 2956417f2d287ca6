/*
 * Typed-value packet with tag 13 holding a string; the user-ID accessors just forward to GetString
 * and SetString.
 */
namespace QueryRewriting
{
	internal sealed class UserIdPacket : TypedValuePacket {
		//Construct
		public UserIdPacket() {
			//string packet
			Initialize(13, VALUE_STRING);
		}

		//Properties
		public string GetUserId() {
			string sAns = GetString();
			return sAns;
		}
		public void SetUserId(string pbstrValue) {
			SetString(pbstrValue);
		}
	}
}
