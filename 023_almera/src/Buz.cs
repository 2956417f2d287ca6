/*
 * Variant reporting "rsb:setc" whose value is the element's raw text E(), or the value
 * expression's ToString(), instead of executing the body or evaluating it.
 */
namespace almera
{
	internal sealed class Buz:Buj
	{
		public Buz(BCT elem):base(elem)
		{
		}
		
		protected internal override System.String Fg()
		{
			System.String tagName = "rsb:setc";
			return tagName;
		}
		
		protected internal override System.String NB(BdX cx)
		{
			System.String value = "";
			
			if (_item == null && _element != null)
			{
				value = _element.E();
			}
			else if (_item != null)
			{
				value = _item.ToString();
			}
			
			return value;
		}
	}
}
