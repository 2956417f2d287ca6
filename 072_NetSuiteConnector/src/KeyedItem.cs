/*
 * Defines a sealed item type whose constructor passes its integer key and text unchanged to
 * ItemBase.
 */
namespace NetSuiteConnector
{
   internal sealed class KeyedItem : ItemBase
   {
	  public KeyedItem(int key, string text) : base(key, text)
	  {
	  }
   }
}
