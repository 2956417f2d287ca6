/*
 * Writes metadata rows for six fixed views, each with a description and the shared repeat element
 * XPath "/json/Items/", but only when dl.Qs allows it. t(context) runs first so that T and css are
 * set before WriteViews uses them.
 */
namespace fn220P
{
	internal class IyR : Iyx, Mj
	{
		public sealed class KB
		{
			public string q;

			public string Y;

			public string U;

			public KB(string viewName, string xPath, string description)
			{
				// The constructor takes the XPath second but stores it in U, while Y holds the
				// description.
				q = viewName;
				Y = description;
				U = xPath;
			}
		}

		private Nou<KB> views = new Nou<KB>();

		private string itemsXPath = "/json/Items/";

		private string viewName;

		private string description;

		public void Ao(kwM context)
		{
			// When dl.Qs returns false, the method returns before t, so no rows are written.
			bool flag = dl.Qs(context);
			if (!flag)
			{
				return;
			}
			t(context);
			viewName = "Allocations";
			description = "Lists all allocations per entry or report";
			views.Add(new KB(viewName, itemsXPath, description));
			viewName = "Locations";
			description = "Lists details of locations that are used by Concur and that are valid at the user's company";
			views.Add(new KB(viewName, itemsXPath, description));
			viewName = "Opportunities";
			description = "Gets a collection of opportunities for a specified trip or for all trips that fall within a date range";
			views.Add(new KB(viewName, itemsXPath, description));
			viewName = "Suppliers";
			description = "Lists all Suppliers based on the search criteria";
			views.Add(new KB(viewName, itemsXPath, description));
			viewName = "Users";
			description = "Lists all users based on the search criteria";
			views.Add(new KB(viewName, itemsXPath, description));
			viewName = "DigitalTaxInvoices";
			description = "Gets all digital tax invoices that can be validated by the user based on the search criteria";
			views.Add(new KB(viewName, itemsXPath, description));
			WriteViews();
		}

		private void WriteViews()
		{
			string catalog = css.hB();
			string schema = css.hj();
			foreach (KB item in views)
			{
				T.Du("TableName", item.q);
				T.Du("Description", item.Y);
				T.Du("BaseCatalogName", catalog);
				T.Du("BaseSchemaName", schema);
				T.Du("other:repeatElementXPath", item.U);
				// Each row is typed VIEW, unlike the TABLE rows written by Iyh, and carries its
				// XPath as other:repeatElementXPath.
				T.Du("TableType", "VIEW");
				T.Nc();
			}
		}

		public string yS()
		{
			string result = null;
			return result;
		}
	}
}
