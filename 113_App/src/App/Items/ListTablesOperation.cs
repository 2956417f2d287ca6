/*
 * Lists tables. Execute builds a ListTables uri, treats each /response/result/row element as a row
 * and passes the item with itself to context.gY. HandleRow emits one record per row, using the
 * row's _ attribute as both TableName and SchemaName.
 */
using System.Runtime.InteropServices;
using rsbip150F;

namespace App.Items
{
	/// <summary>
	/// Returns a list of tables.
	/// </summary>
	internal class ListTablesOperation : fKK, RY, Ke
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
			item.SetAttr("repeatelement", "/response/result/row");
			item.SetAttr("errormsgxpath", "/response/error/message");
			p.Clear();
			context.gY(new fsI(), item, this);
		}

		public void HandleRow(fjd row)
		{
			bool canAdd = !fHd.@if(row.GetAttr("_"));
			// A row is kept only if _ fails the fHd.@if check and fKK.I returns a negative value
			// for it against fKK.K.
			canAdd = canAdd && fKK.I(fKK.K, row.GetAttr("_")) < 0;

			if (canAdd) {
				// add the table to our resultset
				context.At("TableName", row.GetAttr("_"));
				context.At("SchemaName", row.GetAttr("_"));
				context.Pt();
			}
		}
	}
}
