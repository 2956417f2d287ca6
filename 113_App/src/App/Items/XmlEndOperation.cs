/*
 * Passes the required handle input to fsT.m; GetDescription returns the markup that declares this
 * as the operation's only input.
 */
using rsbip150F;

namespace App.Items
{
	/// <summary>
	/// Close an instance/handle
	/// </summary>
	internal class XmlEndOperation : RY
	{
		public string GetDescription() 
		{ 
			string description = "<rsb:info desc='End read or write an XML document. '> " + 
				"<input name='handle' desc='The handle of the specified XML reader.' required='true' /></rsb:info>";
			return description;
		}

		public void Execute(fvx context)
		{
			fsT.m(context.PK("handle"));
		}
	}
}
