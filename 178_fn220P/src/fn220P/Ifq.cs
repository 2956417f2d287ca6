/*
 * Builds a static catalogue that pairs each exposed table name with the operations it supports
 * (Select, Insert, Update, Delete) and, for each operation, the relative REST paths that operation
 * uses. The work happens in the static constructor, which the runtime runs once before Ifq is
 * first used. The finished structure is exposed through L, and K is the object the construction
 * locks on. Path templates carry placeholders in braces such as {id}, {tripid} or {reportid}, and
 * filling them in is left to whatever reads L. Tables that get only a Select entry have no write
 * paths in this catalogue.
 */
using EvdeFen.ODBCm;

namespace fn220P {
internal class Ifq {
  static Ifq() {
    // K is created first because it is the lock object itself, and it has to exist before
    // Monitor.Enter is called on it.
    K = new object();
    kuf<string, kuf<string, string[]>> tables;
    kuf<string, string[]> ops;
    // Monitor.Enter sets lockTaken to true only once the monitor is held, so the finally block
    // exits only a monitor that was really entered, even if Enter throws.
    bool lockTaken = false;
    object lockObject = default;
    try {
      // Assigning K into lockObject inside the call keeps the exact object that was locked, so the
      // later Exit releases that same object.
      System.Threading.Monitor.Enter(lockObject = K, ref lockTaken);
      // Everything is built in locals, and the constructor stores only the completed catalogue in
      // L, at the very end.
      tables = new kuf<string, kuf<string, string[]>>();
      ops = new kuf<string, string[]>();
      // Select lists the collection path first and the single-item path with {id} second, and many
      // tables below follow the same two-entry pattern.
      ops.a("Select",
          new string[] {
          "v3.0/expense/entries",
          "v3.0/expense/entries/{id}"
          });
      ops.a("Insert", new string[] { "v3.0/expense/entries" });
      ops.a("Update", new string[] { "v3.0/expense/entries/{id}" });
      ops.a("Delete", new string[] { "v3.0/expense/entries/{id}" });
      tables.a("entries", ops);
      // A new ops instance starts each table's entries so that every table gets its own set of
      // operations.
      ops = new kuf<string, string[]>();
      ops.a("Select",
          new string[] {
          "v3.0/common/listitems",
          "v3.0/common/listitems/{id}"
          });
      ops.a("Insert", new string[] { "v3.0/common/listitems" });
      ops.a("Update", new string[] { "v3.0/common/listitems/{id}" });
      // Deleting a list item needs two values: the item's {id} in the path and {listid} as a
      // query-string parameter. Most other Delete paths here take only {id}.
      ops.a("Delete",
          new string[] { "v3.0/common/listitems/{id}?listId={listid}" });
      tables.a("listitems", ops);
      ops = new kuf<string, string[]>();
      ops.a("Select",
          new string[] { "v3.0/common/lists", "v3.0/common/lists/{id}" });
      ops.a("Insert", new string[] { "v3.0/common/lists" });
      ops.a("Update", new string[] { "v3.0/common/lists/{id}" });
      // lists gets no Delete entry, so only Select, Insert and Update paths are catalogued for it.
      tables.a("lists", ops);
      ops = new kuf<string, string[]>();
      ops.a("Select",
          new string[] {
          "v3.0/expense/attendeetypes",
          "v3.0/expense/attendeetypes/{id}"
          });
      ops.a("Insert", new string[] { "v3.0/expense/attendeetypes" });
      ops.a("Update", new string[] { "v3.0/expense/attendeetypes/{id}" });
      ops.a("Delete", new string[] { "v3.0/expense/attendeetypes/{id}" });
      tables.a("attendeetypes", ops);
      ops = new kuf<string, string[]>();
      ops.a("Select",
          new string[] {
          "v3.0/expense/attendees", "v3.0/expense/attendees/{id}"
          });
      ops.a("Insert", new string[] { "v3.0/expense/attendees" });
      ops.a("Update", new string[] { "v3.0/expense/attendees/{id}" });
      ops.a("Delete", new string[] { "v3.0/expense/attendees/{id}" });
      tables.a("attendees", ops);
      ops = new kuf<string, string[]>();
      ops.a("Select",
          new string[] {
          "v3.0/expense/entryattendeeassociations",
          "v3.0/expense/entryattendeeassociations/{id}"
          });
      ops.a("Insert",
          new string[] { "v3.0/expense/entryattendeeassociations" });
      ops.a("Update",
          new string[] { "v3.0/expense/entryattendeeassociations/{id}" });
      ops.a("Delete",
          new string[] { "v3.0/expense/entryattendeeassociations/{id}" });
      tables.a("entryattendeeassociations", ops);
      ops = new kuf<string, string[]>();
      ops.a("Select",
          new string[] {
          "v3.0/expense/itemizations", "v3.0/expense/itemizations/{id}"
          });
      ops.a("Insert", new string[] { "v3.0/expense/itemizations" });
      ops.a("Update", new string[] { "v3.0/expense/itemizations/{id}" });
      ops.a("Delete", new string[] { "v3.0/expense/itemizations/{id}" });
      tables.a("itemizations", ops);
      ops = new kuf<string, string[]>();
      ops.a("Select",
          new string[] {
          "v3.0/invoice/purchaseorderreceipts",
          "v3.0/invoice/purchaseorderreceipts/{id}"
          });
      ops.a("Insert", new string[] { "v3.0/invoice/purchaseorderreceipts" });
      ops.a("Update",
          new string[] { "v3.0/invoice/purchaseorderreceipts/{id}" });
      ops.a("Delete",
          new string[] { "v3.0/invoice/purchaseorderreceipts/{id}" });
      tables.a("purchaseorderreceipts", ops);
      ops = new kuf<string, string[]>();
      ops.a("Select",
          new string[] {
          "v3.0/expense/quickexpenses",
          "v3.0/expense/quickexpenses/{id}"
          });
      ops.a("Insert", new string[] { "v3.0/expense/quickexpenses" });
      ops.a("Update", new string[] { "v3.0/expense/quickexpenses/{id}" });
      ops.a("Delete", new string[] { "v3.0/expense/quickexpenses/{id}" });
      tables.a("quickexpenses", ops);
      ops = new kuf<string, string[]>();
      ops.a("Select",
          new string[] {
          "v3.0/expense/receiptimages", "v3.0/expense/receiptimages/{id}"
          });
      // receiptimages gets Select and Delete paths but no Insert or Update paths.
      ops.a("Delete", new string[] { "v3.0/expense/receiptimages/{id}" });
      tables.a("receiptimages", ops);
      ops = new kuf<string, string[]>();
      ops.a("Select",
          new string[] {
          "v3.0/expense/reports", "v3.0/expense/reports/{id}"
          });
      ops.a("Insert", new string[] { "v3.0/expense/reports" });
      ops.a("Update", new string[] { "v3.0/expense/reports/{id}" });
      ops.a("Delete", new string[] { "v3.0/expense/reports/{id}" });
      tables.a("reports", ops);
      ops = new kuf<string, string[]>();
      // From allocations on, every table carries only a Select entry, except trips, which also has
      // a Delete entry.
      ops.a("Select",
          new string[] {
          "v3.0/expense/allocations", "v3.0/expense/allocations/{id}"
          });
      tables.a("allocations", ops);
      ops = new kuf<string, string[]>();
      ops.a("Select",
          new string[] {
          "v3.0/expense/expensegroupconfigurations",
          "v3.0/expense/expensegroupconfigurations/{id}"
          });
      tables.a("expensegroupconfigurations", ops);
      ops = new kuf<string, string[]>();
      ops.a("Select",
          new string[] {
          "v3.0/common/locations", "v3.0/expense/locations/{id}"
          });
      tables.a("locations", ops);
      ops = new kuf<string, string[]>();
      ops.a("Select",
          new string[] {
          "v3.0/insights/opportunities", "v3.0/insights/opportunities/{id}"
          });
      tables.a("opportunities", ops);
      ops = new kuf<string, string[]>();
      ops.a("Select",
          new string[] {
          "v3.0/common/suppliers", "v3.0/common/suppliers/{id}"
          });
      tables.a("suppliers", ops);
      ops = new kuf<string, string[]>();
      ops.a("Select",
          new string[] { "v3.0/common/users", "v3.0/common/users/{id}" });
      tables.a("users", ops);
      ops = new kuf<string, string[]>();
      // usersdetails uses a path outside the v3.0 tree and has a single Select path with no {id}
      // variant.
      ops.a("Select",
          new string[] { "user/v1.0/user/" });
      tables.a("usersdetails", ops);
      ops = new kuf<string, string[]>();
      ops.a("Select",
          new string[] {
          "v3.0/expense/expensegroupconfigurations",
          "v3.0/expense/expensegroupconfigurations/{id}"
          });
      tables.a("expensegroupconfigurations", ops);
      ops = new kuf<string, string[]>();
      ops.a("Select",
          new string[] {
          "v3.0/expense/digitaltaxinvoices",
          "v3.0/expense/digitaltaxinvoices/{id}"
          });
      tables.a("digitaltaxinvoices", ops);
      ops = new kuf<string, string[]>();
      // The four expensegroupconfiguration child tables all read through the parent configuration
      // path, keyed by {expensegroupconfigurationid}. The + only joins two literals into one path.
      ops.a("Select",
          new string[] {
          "v3.0/expense/expensegroupconfigurations/"
          + "{expensegroupconfigurationid}"
          });
      tables.a("expensegroupconfigurationpaymenttypes", ops);
      ops = new kuf<string, string[]>();
      ops.a("Select",
          new string[] {
          "v3.0/expense/expensegroupconfigurations/"
          + "{expensegroupconfigurationid}"
          });
      tables.a("expensegroupconfigurationpolicies", ops);
      ops = new kuf<string, string[]>();
      ops.a("Select",
          new string[] {
          "v3.0/expense/expensegroupconfigurations/"
          + "{expensegroupconfigurationid}"
          });
      tables.a("expensegroupconfigurationpolicyexpensetypes", ops);
      ops = new kuf<string, string[]>();
      ops.a("Select",
          new string[] {
          "v3.0/expense/expensegroupconfigurations/"
          + "{expensegroupconfigurationid}"
          });
      tables.a("expensegroupconfigurationattendeetypes", ops);
      ops = new kuf<string, string[]>();
      // notifications has one Select path with a fixed status=FAILED query string, so this
      // catalogue offers no path for notifications with other statuses.
      ops.a("Select",
          new string[] {
          "platform/notifications/v1.0/notification?status=FAILED"
          });
      tables.a("notifications", ops);
      ops = new kuf<string, string[]>();
      // Several paths from here use an area/resource/vN.N layout instead of the v3.0 prefix used
      // above.
      ops.a("Select",
          new string[] {
          "expense/expensereport/v1.1/report/Forms/"
          });
      tables.a("forms", ops);

      ops = new kuf<string, string[]>();
      // formfields needs {formid}, the key of a row from forms, inside the path.
      ops.a("Select",
          new string[] {
          "expense/expensereport/v1.1/report/Form/{formid}/Fields"
          });
      tables.a("formfields", ops);

      ops = new kuf<string, string[]>();
      // trips is listed through a path with no {id}, while its Delete cancels a trip by passing
      // {id} as the tripId query parameter.
      ops.a("Select", new string[] { "travel/trip/v1.1/" });
      ops.a("Delete",
          new string[] { "travel/trip/v1.1/cancel?tripId={id}" });
      tables.a("trips", ops);
      ops = new kuf<string, string[]>();
      // All five trip child tables below share this single trip path, keyed by {tripid}.
      ops.a("Select",
          new string[] {
          "travel/trip/v1.1/{tripid}"
          });
      tables.a("tripbookings", ops);

      ops = new kuf<string, string[]>();
      ops.a("Select",
          new string[] {
          "travel/trip/v1.1/{tripid}"
          });
      tables.a("tripbookingsegments", ops);

      ops = new kuf<string, string[]>();
      ops.a("Select",
          new string[] {
          "travel/trip/v1.1/{tripid}"
          });
      tables.a("tripbookingsegmentcharges", ops);

      ops = new kuf<string, string[]>();
      ops.a("Select",
          new string[] {
          "travel/trip/v1.1/{tripid}"
          });
      tables.a("tripbookingsegmentseats", ops);

      ops = new kuf<string, string[]>();
      ops.a("Select",
          new string[] {
          "travel/trip/v1.1/{tripid}"
          });
      tables.a("tripbookingpassengers", ops);

      ops = new kuf<string, string[]>();
      ops.a("Select",
          new string[] {
          "expense/paymentbatch/v1.1/batchlist/"
          });
      tables.a("paymentbatches", ops);
      ops = new kuf<string, string[]>();
      ops.a("Select",
          new string[] {
          "expense/expensereport/v1.1/Delegators"
          });
      tables.a("expensedelegators", ops);

      ops = new kuf<string, string[]>();
      ops.a("Select",
          new string[] {
          "expense/expensereport/v1.1/CardCharges/"
          });
      tables.a("companycardtransactions", ops);

      ops = new kuf<string, string[]>();
      // reportdetails and its six dependent tables below all select through the same v2.0 report
      // path, keyed by {reportid}.
      ops.a("Select",
          new string[] {
          "expense/expensereport/v2.0/report/{reportid}"
          });
      tables.a("reportdetails", ops);

      ops = new kuf<string, string[]>();
      ops.a("Select",
          new string[] {
          "expense/expensereport/v2.0/report/{reportid}"
          });
      tables.a("reportdetailsexpenseentry", ops);

      ops = new kuf<string, string[]>();
      ops.a("Select",
          new string[] {
          "expense/expensereport/v2.0/report/{reportid}"
          });
      tables.a("reportdetailsexpenseentryitemization", ops);

      ops = new kuf<string, string[]>();
      ops.a("Select",
          new string[] {
          "expense/expensereport/v2.0/report/{reportid}"
          });
      tables.a("reportdetailsexpenseentryitemizationallocation", ops);

      ops = new kuf<string, string[]>();
      ops.a("Select",
          new string[] {
          "expense/expensereport/v2.0/report/{reportid}"
          });
      tables.a("reportdetailsexpenseentryitemizationallocationjournalentry", ops);

      ops = new kuf<string, string[]>();
      ops.a("Select",
          new string[] {
          "expense/expensereport/v2.0/report/{reportid}"
          });
      tables.a("reportdetailsexpenseentryitemizationallocationvatdata", ops);

      ops = new kuf<string, string[]>();
      ops.a("Select",
          new string[] {
          "expense/expensereport/v2.0/report/{reportid}"
          });
      tables.a("reportdetailsexpenseentryitemizationattendee", ops);

      ops = new kuf<string, string[]>();
      ops.a("Select",
          new string[] {
          "v3.0/invoice/paymentrequestdigests",
          "v3.0/invoice/paymentrequestdigests/{id}"
          });
      tables.a("paymentrequestdigests", ops);

      ops = new kuf<string, string[]>();
      // invoice has only a single-item path with {id}, so it has no collection path here.
      ops.a("Select",
          new string[] {
          "v3.0/invoice/paymentrequest/{id}"
          });
      tables.a("invoice", ops);

      // This is the only store into L in this constructor, and it happens while the lock on K is
      // still held.
      L = tables;
    }
    finally {
        // Exit runs only when Enter succeeded, because calling Exit on a monitor that is not held
        // throws SynchronizationLockException.
        if (lockTaken) {
            System.Threading.Monitor.Exit(lockObject);
        }
    }
  }

  /// <summary>
  /// Catalogue indexed by lowercase table name and then by operation name, giving the relative
  /// endpoint paths for each operation.
  /// </summary>
  public static kuf<string, kuf<string, string[]>> L;
  /// <summary>
  /// Lock object used while L is built. It is assigned at the start of the static constructor,
  /// before it is locked.
  /// </summary>
  public static object K;

}
}
