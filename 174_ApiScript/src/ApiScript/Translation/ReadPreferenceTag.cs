/*
 * One parsed tag: a key, or * for any key, with an integer value.
 */
namespace ApiScript.Translation
{
	internal sealed class ReadPreferenceTag
	{
		public string Key;

		public int Value;
	}
}
