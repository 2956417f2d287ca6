/*
 * Builds, once, a static lookup from lower-case table names to per-operation relative path
 * templates. Each table's value pairs operation names (Select, Insert, Update, Delete) with arrays
 * of paths. Select, SelectById and Crud produce the common shapes, and some tables then get extra
 * operations beyond those shapes. Placeholders in braces such as {id}, {listid} or {tripid} stay
 * in the stored strings as written.
 */
namespace fn200a
{
	internal class ConcurEndpoints
	{
		/// <summary>
		/// Outer keys are lower-case table names and inner keys are capitalised operation names. It
		/// is assigned only once, at the end of the static constructor.
		/// </summary>
		public static WjL<string, WjL<string, string[]>> Tables;
		public static object SyncRoot;

		/// <summary>
		/// The runtime runs a static constructor once, before first use of the type. Tables is
		/// assigned only after the local map is complete, so a reader never sees a partly built
		/// value.
		/// </summary>
		static ConcurEndpoints()
		{
			SyncRoot = new object();
			lock (SyncRoot)
			{
				WjL<string, WjL<string, string[]>> tables = new WjL<string, WjL<string, string[]>>();
				tables.Hg("entries", Crud("v3.0/expense/entries"));

				// listitems extends the SelectById shape with Insert, Update, and a Delete path
				// that also carries a {listid} query placeholder.
				WjL<string, string[]> listItems = SelectById("v3.0/common/listitems");
				listItems.Hg("Insert", new string[] { "v3.0/common/listitems" });
				listItems.Hg("Update", new string[] { "v3.0/common/listitems/{id}" });
				listItems.Hg("Delete", new string[] { "v3.0/common/listitems/{id}?listId={listid}" });
				tables.Hg("listitems", listItems);

				// lists gets Insert and Update on top of the two Select paths, but no Delete.
				WjL<string, string[]> lists = SelectById("v3.0/common/lists");
				lists.Hg("Insert", new string[] { "v3.0/common/lists" });
				lists.Hg("Update", new string[] { "v3.0/common/lists/{id}" });
				tables.Hg("lists", lists);

				tables.Hg("attendeetypes", Crud("v3.0/expense/attendeetypes"));
				tables.Hg("attendees", Crud("v3.0/expense/attendees"));
				tables.Hg("entryattendeeassociations", Crud("v3.0/expense/entryattendeeassociations"));
				tables.Hg("itemizations", Crud("v3.0/expense/itemizations"));
				tables.Hg("purchaseorderreceipts", Crud("v3.0/invoice/purchaseorderreceipts"));
				tables.Hg("quickexpenses", Crud("v3.0/expense/quickexpenses"));

				// receiptimages adds only Delete to the two Select paths.
				WjL<string, string[]> receiptImages = SelectById("v3.0/expense/receiptimages");
				receiptImages.Hg("Delete", new string[] { "v3.0/expense/receiptimages/{id}" });
				tables.Hg("receiptimages", receiptImages);

				tables.Hg("reports", Crud("v3.0/expense/reports"));
				tables.Hg("allocations", SelectById("v3.0/expense/allocations"));
				tables.Hg("expensegroupconfigurations", SelectById("v3.0/expense/expensegroupconfigurations"));
				tables.Hg("locations", SelectById("v3.0/common/locations"));
				tables.Hg("opportunities", SelectById("v3.0/insights/opportunities"));
				tables.Hg("suppliers", SelectById("v3.0/common/suppliers"));
				tables.Hg("users", SelectById("v3.0/common/users"));
				tables.Hg("usersdetails", Select("user/v1.0/user/"));
				tables.Hg("expensegroupconfigurations", SelectById("v3.0/expense/expensegroupconfigurations"));
				tables.Hg("digitaltaxinvoices", SelectById("v3.0/expense/digitaltaxinvoices"));
				// These four tables share one path with an {expensegroupconfigurationid}
				// placeholder, so only the table name tells them apart.
				tables.Hg("expensegroupconfigurationpaymenttypes", Select("v3.0/expense/expensegroupconfigurations/{expensegroupconfigurationid}"));
				tables.Hg("expensegroupconfigurationpolicies", Select("v3.0/expense/expensegroupconfigurations/{expensegroupconfigurationid}"));
				tables.Hg("expensegroupconfigurationpolicyexpensetypes", Select("v3.0/expense/expensegroupconfigurations/{expensegroupconfigurationid}"));
				tables.Hg("expensegroupconfigurationattendeetypes", Select("v3.0/expense/expensegroupconfigurations/{expensegroupconfigurationid}"));
				tables.Hg("notifications", Select("platform/notifications/v1.0/notification?status=FAILED"));
				tables.Hg("forms", Select("expense/expensereport/v1.1/report/Forms/"));
				tables.Hg("formfields", Select("expense/expensereport/v1.1/report/Form/{formid}/Fields"));

				// trips has one Select path, and its Delete path passes the id as a tripId query
				// parameter instead of a path segment.
				WjL<string, string[]> trips = Select("travel/trip/v1.1/");
				trips.Hg("Delete", new string[] { "travel/trip/v1.1/cancel?tripId={id}" });
				tables.Hg("trips", trips);

				tables.Hg("tripbookings", Select("travel/trip/v1.1/{tripid}"));
				tables.Hg("tripbookingsegments", Select("travel/trip/v1.1/{tripid}"));
				tables.Hg("tripbookingsegmentcharges", Select("travel/trip/v1.1/{tripid}"));
				tables.Hg("tripbookingsegmentseats", Select("travel/trip/v1.1/{tripid}"));
				tables.Hg("tripbookingpassengers", Select("travel/trip/v1.1/{tripid}"));
				tables.Hg("paymentbatches", Select("expense/paymentbatch/v1.1/batchlist/"));
				tables.Hg("expensedelegators", Select("expense/expensereport/v1.1/Delegators"));
				tables.Hg("companycardtransactions", Select("expense/expensereport/v1.1/CardCharges/"));
				Tables = tables;
			}
		}

		/// <summary>
		/// Gives a single Select path with no /{id} variant.
		/// </summary>
		private static WjL<string, string[]> Select(string url)
		{
			WjL<string, string[]> operations = new WjL<string, string[]>();
			operations.Hg("Select", new string[] { url });
			return operations;
		}

		/// <summary>
		/// Select gets two paths in this order: the collection path, then the same path with /{id}
		/// appended. For example, v3.0/common/users gives v3.0/common/users and
		/// v3.0/common/users/{id}.
		/// </summary>
		private static WjL<string, string[]> SelectById(string path)
		{
			WjL<string, string[]> operations = new WjL<string, string[]>();
			operations.Hg("Select", new string[] { path, path + "/{id}" });
			return operations;
		}

		/// <summary>
		/// Extends SelectById with Insert on the bare path and Update and Delete on the /{id} path.
		/// For example, v3.0/expense/reports gives Insert v3.0/expense/reports and Delete
		/// v3.0/expense/reports/{id}.
		/// </summary>
		private static WjL<string, string[]> Crud(string path)
		{
			WjL<string, string[]> operations = SelectById(path);
			operations.Hg("Insert", new string[] { path });
			operations.Hg("Update", new string[] { path + "/{id}" });
			operations.Hg("Delete", new string[] { path + "/{id}" });
			return operations;
		}

		public ConcurEndpoints()
		{
		}
	}
}
