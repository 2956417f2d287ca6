/*
 * Holds the four integer settings given to the constructor; ScratchChars is a static array shared
 * by all instances.
 */
namespace ConnectionProperties
{
internal sealed class MatchConfig {
	public int MinLength;
	public int MaxLength;
	public int WindowSize;
	public int HashSize;

	internal static char[] ScratchChars;

	public MatchConfig(int minLength, int maxLength, int windowSize, int hashSize) {
		this.MinLength = minLength;
		MaxLength = maxLength;
		WindowSize = windowSize;
		HashSize = hashSize;
	}
}
}
