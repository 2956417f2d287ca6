/*
 * A BerNull subtype with no members of its own; all its behaviour is inherited.
 */
namespace DataProvider {
internal sealed class EmptyTaggedObject :BerNull
{


public EmptyTaggedObject()
{

}
}
}
