/*
 * A mutable class holding two public integer fields, each defaulting to zero.
 */
namespace App.ConnectionMetadata
{
internal sealed class Pair
{
	public int First;
	public int Second;
}
}
