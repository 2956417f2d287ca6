/*
 * ValuePacket with tag 13 and value type 1; both methods delegate to the base string accessors.
 */
namespace Archiving
{
	internal sealed class UserIdPacket : ValuePacket
	{
		public UserIdPacket()
		{
			Initialize(13, 1);
		}
		public string GetTimeValue()
		{
			string value = GetStringValue();
			return value;
		}
		public void SetUserId(string value)
		{
			SetStringValue(value);
		}
	}
}
