/*
 * Tests the connection by sending the same ListTables request that table listing uses, but sets no
 * repeat or error paths; HandleRow ignores every row, so no result records are produced.
 */
using rsbip150F;

namespace App.Items
{
	/// <summary>
	/// Used to test the connection.
	/// </summary>
	internal class TestConnectionOperation : fKK, RY, Ke
	{
		///////////////////////////////////////////////////////////////////////
		// RY Implementation
		///////////////////////////////////////////////////////////////////////
		public string GetDescription() 
		{ 
			string description = "";
			return description;
		}
 
		private fvx context; 
			
		public void Execute(fvx input)
		{
			context = input;

			fjd item = context.Pd();

			fHd.ff(context.Pg(), item, false);
			fKY.m(context, item);

			// parse our query results
			string uri = q(context, null, "ListTables");
			item.SetAttr("uri", uri);
			p.Clear();
			context.gY(new fsI(), item, this);
		}

		public void HandleRow(fjd row)
		{
		}
	}
}
