/*
 * Builds and sends three kinds of add requests: a sales receipt, a statement charge and a time
 * tracking entry. Each handler copies named inputs from a RequestContext onto a fresh request
 * builder, submits it, and writes the returned fields back to the context. Execute creates the
 * builder, hands it to a base-class call and then to a private add method. That method maps the
 * inputs and calls v before submitting. It submits inside a try/finally so that v always receives
 * the builder's request text, then adds custom fields and writes outputs. When the writetofile
 * input is present, the request is tagged FullRequest=True and passed to fd instead of being
 * submitted.
 */
using System;
#pragma warning disable 0168, 0219, 1058
namespace QuickBooksAdapter {
using EvdeFen.Raldebex.Framework;
using System;
/// <summary>
/// Handles sales receipt adds on top of SalesReceiptHandler, whose ApplyRequestFields,
/// ProcessLineItems, ApplyCustomFields and ProcessAllFields do the field work around the customer
/// lookup and submission.
/// </summary>
internal class SalesReceiptAddHandler : SalesReceiptHandler, IRequestHandler {
/// <summary>
/// Runs a customer query first, so the receipt's billing and shipping data come from the query
/// result rather than from the inputs. Only after that does it map the receipt's own fields and
/// line items and submit the receipt.
/// </summary>
private void AddSalesReceipt(RequestContext context, SalesReceiptRequestBuilder receipt) {
CustomerQueryBuilder customerQuery = new CustomerQueryBuilder();
// The query builder goes through En with the context before any criterion is set, so whatever En
// configures is in place for the query.
En(context, customerQuery);
string customerName = context.DZ("customername");
string customerId = context.DZ("customerid");
// The v call here is paired with the finally below, which passes the query's wt() text to v even
// when the query throws.
v(context, "CustomerQuery", null);
try {
// The customer name wins over the id: the id is used only when the name fails the check. If both
// fail, the query runs with no criterion set and the receipt gets no customer.
bool hasName = !StringHelper2.No(customerName);
if (hasName) {
// The same value goes to both the query and the receipt, so the lookup and the receipt always name
// the same customer.
customerQuery.Ym(customerName);
receipt.n(customerName);
} else {
bool hasId = !StringHelper2.No(customerId);
if (hasId) {
customerQuery.Yt(customerId);
receipt.J(customerId);
}
}
f(customerQuery);
} catch (System.Exception ex) {
// Any failure of the query is rewrapped. The finally still runs first, so the query text is passed
// to v before the exception leaves.
throw new ProcessingException(ex);
} finally {
v(context, null, customerQuery.wt());
}
// Y is reached only when the query succeeded, because a failure has already thrown out of the
// method.
Y(context, "CustomerQuery", customerQuery.wp());
// The billing and shipping data are taken from the query's f() and wd() results and passed through
// s with the labels billing and shipping before they reach the receipt.
receipt.f(s(context, "billing", customerQuery.f()));
receipt.bJ(s(context, "shipping", customerQuery.wd()));
// Request fields are mapped before line items, and both happen before v marks the start of the
// SalesReceiptAdd call.
ApplyRequestFields(context, receipt);
ProcessLineItems(context, receipt);
v(context, "SalesReceiptAdd", null);
// Any value that passes the StringHelper2.No check selects the write-to-file branch, so the
// receipt is then not submitted and no output fields are written.
bool writeToFile = !StringHelper2.No(context.DZ("writetofile"));
if (!writeToFile) {
try {
// Kv runs before dd inside the same try, so a failure in either one skips Y and every step after
// it.
receipt.Kv();
dd(receipt);
} catch (System.Exception ex) {
throw new ProcessingException(ex);
} finally {
// The receipt's KS() text reaches v whether the submission succeeded or failed.
v(context, null, receipt.KS());
}
Y(context, "SalesReceiptAdd", null);
// Custom fields are applied only after a successful submission, and before the fields are written
// out.
ApplyCustomFields(context, receipt);
ProcessAllFields(context, receipt);
} else {
// The receipt is tagged FullRequest=True before its KS() text is taken, so the text handed to fd
// includes that tag.
receipt.by("FullRequest=True");
fd(context, receipt.KS());
}
}

/// <summary>
/// A new builder is made on each call, so no receipt state carries over between requests.
/// Exceptions already wrapped inside AddSalesReceipt are wrapped again here.
/// </summary>
public void Execute(RequestContext context) {
SalesReceiptRequestBuilder receipt = new SalesReceiptRequestBuilder();
try {
EM(context, receipt);
AddSalesReceipt(context, receipt);
} catch (System.Exception ex) {
throw new ProcessingException(ex);
}
}

/// <summary>
/// The handler uses an empty prefix.
/// </summary>
public string GetRequestPrefix() {
string prefix = "";
return prefix;
}

/// <summary>
/// Returns 0 as this handler's retry limit.
/// </summary>
protected internal override int GetRetryLimit() {
int limit = 0;
return limit;
}
} // class SalesReceiptAddHandler
} // package QuickBooksAdapter
#pragma warning disable 0168, 0219, 1058
namespace QuickBooksAdapter {
using EvdeFen.Raldebex.Framework;
using System;
/// <summary>
/// Holds the statement charge schema strings and the shared input and output field mapping that
/// ChargeAddHandler uses.
/// </summary>
internal class StatementChargeMapper : BaseRequestBuilder {
/// <summary>
/// Returns a fixed markup string that lists the 17 accepted input names with their descriptions.
/// The method is virtual, so a subclass can replace it.
/// </summary>
protected internal virtual string InputSchema() {
string schema = "<input name=referencenumber             desc='The transaction reference number.'/><input name=customername                desc='The name of the customer on the statement charge.'/><input name=customerid                  desc='The id of the customer on the statement charge.'/><input name=date                        desc='The date of the transaction.'/><input name=itemname                    desc='The item name.'/><input name=itemid                      desc='The item identifier.'/><input name=quantity                    desc='Quantity in stock for this inventory item.'/><input name=unitofmeasure               desc='Unit of measure describing the Quantity.'/><input name=rate                        desc='The unit rate charged for this item.'/><input name=amount                      desc='Total amount for this item.'/><input name=description                 desc='A textual description for the statement charge.'/><input name=accountsreceivable          desc='A reference to the Accounts Receivable account where the money received from this transaction will go.'/><input name=accountsreceivableid        desc='A reference to the Accounts Receivable account where the money received from this transaction will go.'/><input name=class                       desc='A reference to the class of transaction.'/><input name=classid                     desc='A reference to the class of transaction.'/><input name=billeddate                  desc='Date when the customer was billed.'/><input name=duedate                     desc='Date when the payment is due.'/>";
return schema;
}

/// <summary>
/// Lists the output names, including the server-side id, txnnumber, balance, ispaid, timecreated
/// and timemodified, with BaseRequestBuilder.H appended at class load.
/// </summary>
public static string OutputSchema = "<output name=id                          desc='The unique identifier for this statement charge.'/><output name=txnnumber                   desc='The transaction number.'/><output name=referencenumber             desc='The transaction reference number.'/><output name=customername                desc='The name of the customer on the statement charge.'/><output name=customerid                  desc='The id of the customer on the statement charge.'/><output name=date                        desc='The date of the transaction.'/><output name=itemname                    desc='The item name.'/><output name=itemid                      desc='The item identifier.'/><output name=quantity                    desc='Quantity in stock for this inventory item.'/><output name=unitofmeasure               desc='Unit of measure describing the Quantity.'/><output name=rate                        desc='The unit rate charged for this item.'/><output name=amount                      desc='Total amount for this item.'/><output name=balance                     desc='The unpaid amount for this statement charge.'/><output name=description                 desc='A textual description for the statement charge.'/><output name=accountsreceivable          desc='A reference to the Accounts Receivable account where the money received from this transaction will go.'/><output name=accountsreceivableid        desc='A reference to the Accounts Receivable account where the money received from this transaction will go.'/><output name=class                       desc='A reference to the class of transaction.'/><output name=classid                     desc='A reference to the class of transaction.'/><output name=billeddate                  desc='Date when the customer was billed.'/><output name=duedate                     desc='Date when the payment is due.'/><output name=ispaid                      desc='Indicates whether this statement charge has been paid.'/><output name=timecreated                 desc='The time the statement charge was created.'/><output name=timemodified                desc='The time the statement charge was modified.'/>" + BaseRequestBuilder.H;
/// <summary>
/// Each input is copied only when its value is non-null. An empty string is therefore still sent,
/// while an absent key leaves the builder's field untouched.
/// </summary>
protected internal void MapRequestFields(RequestContext context, ChargeRequestBuilder request) {
try {
bool missing = context.DZ("referencenumber") == null;
if (!missing) {
request.Oi(context.DZ("referencenumber"));
}
missing = context.DZ("customername") == null;
if (!missing) {
request.q(context.DZ("customername"));
}
missing = context.DZ("customerid") == null;
if (!missing) {
request.h(context.DZ("customerid"));
}
missing = context.DZ("date") == null;
if (!missing) {
// The date text is passed through BaseRequestBuilder.s before it reaches the builder.
request.OL(BaseRequestBuilder.s(context.DZ("date")));
}
missing = context.DZ("itemname") == null;
if (!missing) {
request.g(context.DZ("itemname"));
}
missing = context.DZ("itemid") == null;
if (!missing) {
request.W(context.DZ("itemid"));
}
missing = context.DZ("quantity") == null;
if (!missing) {
// Quantity and rate go through fB with 5, while amount goes through fB with 2.
request.OD(BaseRequestBuilder.fB(context.DZ("quantity"), 5));
}
missing = context.DZ("customerid") == null;
if (!missing) {
request.h(context.DZ("customerid"));
}
missing = context.DZ("unitofmeasure") == null;
if (!missing) {
// There is no dedicated setter call for the unit of measure. It is set through OB as a
// UnitOfMeasure= string, and WriteResponseFields reads it back with OB("UnitOfMeasure").
request.OB("UnitOfMeasure=" + context.DZ("unitofmeasure"));
}
missing = context.DZ("rate") == null;
if (!missing) {
request.OK(BaseRequestBuilder.fB(context.DZ("rate"), 5));
}
missing = context.DZ("amount") == null;
if (!missing) {
request.O(BaseRequestBuilder.fB(context.DZ("amount"), 2));
}
missing = context.DZ("description") == null;
if (!missing) {
request.f(context.DZ("description"));
}
missing = context.DZ("accountsreceivable") == null;
if (!missing) {
request.K(context.DZ("accountsreceivable"));
}
missing = context.DZ("accountsreceivableid") == null;
if (!missing) {
request.u(context.DZ("accountsreceivableid"));
}
missing = context.DZ("class") == null;
if (!missing) {
request.x(context.DZ("class"));
}
missing = context.DZ("classid") == null;
if (!missing) {
request.B(context.DZ("classid"));
}
missing = context.DZ("billeddate") == null;
if (!missing) {
request.i(context.DZ("billeddate"));
}
missing = context.DZ("duedate") == null;
if (!missing) {
request.n(context.DZ("duedate"));
}
} catch (System.Exception ex) {
// Any failure from a setter or converter aborts the mapping and is rewrapped. Fields set before
// the failure remain on the builder.
throw new ProcessingException(ex);
}
}

/// <summary>
/// Names and values are paired by index: the i-th customfield_name goes with the i-th
/// customfield_value. For names "A", "", "B" with values "1", "2", null, W receives ("A","1") and
/// ("B",""), and the empty name and its value are dropped.
/// </summary>
protected internal void AddCustomFields(RequestContext context, ChargeRequestBuilder request) {
int count = context.DV("customfield_name");
bool added = false;
// The IncludeRetElements setting is applied on every call, even when there are no custom fields.
request.OB("IncludeRetElements=TxnID,EditSequence,DataExtRet");
if (count > 0) {
// Op(qt()) runs once before the loop when any names exist and again after it only if at least one
// name was added. With no inputs it never runs.
request.Op(request.qt());
}
for (int i = 0; i < count; i++) {
string name = context.yb("customfield_name", i);
if (!StringHelper2.No(name)) {
string value = context.yb("customfield_value", i);
// A missing value becomes an empty string, so a named field is still written, only with no
// content.
value = value != null ? value : "";
request.W(name, value);
added = true;
}
}
if (added) {
request.Op(request.qt());
}
}

/// <summary>
/// An empty filter set makes every field in WriteResponseFields pass, so all outputs are written.
/// </summary>
protected internal void WriteResponse(RequestContext context, ChargeRequestBuilder request) {
WriteResponseWithFields(context, request, new StringSet<string>());
}

protected internal void WriteResponseWithFields(RequestContext context, ChargeRequestBuilder request, StringSet<string> fields) {
WriteResponseRows(context, request, "", fields);
}

/// <summary>
/// Writes the fields, then sets rows@next to next, which is empty through WriteResponse, and only
/// then calls FI. FI therefore sees the complete row.
/// </summary>
protected internal void WriteResponseRows(RequestContext context, ChargeRequestBuilder request, string next, StringSet<string> fields) {
try {
string outputItem = context.DZ("outputitem");
WriteResponseFields(context, request, fields);
context.yw("rows@next", next);
context.FI();
} catch (System.Exception ex) {
throw new ProcessingException(ex);
}
}
/// <summary>
/// A field is skipped only when the filter is non-empty and lacks its element name. For a filter of
/// {"RefNumber"}, only referencenumber is written. All writes sit between the Y and A calls that
/// both receive qq().
/// </summary>
protected internal void WriteResponseFields(RequestContext context, ChargeRequestBuilder request, StringSet<string> fields) {
int count = fields.l();
Y(context, null, request.qq());
bool skip = count != 0 && !fields.Contains("TxnID");
if (!skip) {
context.yw("id", request.qt());
}
skip = count != 0 && !fields.Contains("TxnNumber");
if (!skip) {
context.yw("txnnumber", request.OB("TransactionNumber"));
}
skip = count != 0 && !fields.Contains("RefNumber");
if (!skip) {
context.yw("referencenumber", request.qs());
}
skip = count != 0 && !fields.Contains("CustomerRef");
if (!skip) {
// One element name controls two outputs: CustomerRef writes both the id and the name.
context.yw("customerid", request.R());
context.yw("customername", request.Y());
}
skip = count != 0 && !fields.Contains("TxnDate");
if (!skip) {
context.yw("date", request.qG());
}
skip = count != 0 && !fields.Contains("ItemRef");
if (!skip) {
context.yw("itemid", request.A());
context.yw("itemname", request.O());
}
// For quantity, rate, amount and balance, an active filter also skips the field when its value
// fails the StringHelper2.No check. With an empty filter, the value is written regardless.
skip = count != 0 && (!fields.Contains("Quantity") || StringHelper2.No(request.qm()));
if (!skip) {
context.yw("quantity", request.qm());
}
skip = count != 0 && !fields.Contains("UnitOfMeasure");
if (!skip) {
context.yw("unitofmeasure", request.OB("UnitOfMeasure"));
}
skip = count != 0 && (!fields.Contains("Rate") || StringHelper2.No(request.qP()));
if (!skip) {
context.yw("rate", request.qP());
}
skip = count != 0 && (!fields.Contains("Amount") || StringHelper2.No(request.i()));
if (!skip) {
context.yw("amount", request.i());
}
skip = count != 0 && (!fields.Contains("BalanceRemaining") || StringHelper2.No(request.P()));
if (!skip) {
context.yw("balance", request.P());
}
skip = count != 0 && !fields.Contains("Desc");
if (!skip) {
context.yw("description", request.x());
}
skip = count != 0 && !fields.Contains("ARAccountRef");
if (!skip) {
context.yw("accountsreceivableid", request.q());
context.yw("accountsreceivable", request.m());
}
skip = count != 0 && !fields.Contains("ClassRef");
if (!skip) {
context.yw("classid", request.s());
context.yw("class", request.n());
}
skip = count != 0 && !fields.Contains("BilledDate");
if (!skip) {
context.yw("billeddate", request.t());
}
skip = count != 0 && !fields.Contains("DueDate");
if (!skip) {
context.yw("duedate", request.E());
}
skip = count != 0 && !fields.Contains("IsPaid");
if (!skip) {
// The result of l() is turned into a string by concatenation with an empty string.
context.yw("ispaid", "" + request.l());
}
skip = count != 0 && !fields.Contains("EditSequence");
if (!skip) {
// editsequence is written even though OutputSchema does not list it.
context.yw("editsequence", request.OB("EditSequence"));
}
skip = count != 0 && !fields.Contains("TimeCreated");
if (!skip) {
context.yw("timecreated", request.OB("TimeCreated"));
}
skip = count != 0 && !fields.Contains("TimeModified");
if (!skip) {
context.yw("timemodified", request.OB("TimeModified"));
}
A(context, request.qq());
}
} // class StatementChargeMapper
} // package QuickBooksAdapter
#pragma warning disable 0168, 0219, 1058
namespace QuickBooksAdapter {
using EvdeFen.Raldebex.Framework;
using System;
/// <summary>
/// Adds statement charges, and checks before mapping that a customer and an item are given.
/// </summary>
internal class ChargeAddHandler : StatementChargeMapper, IRequestHandler {
private void AddCharge(RequestContext context, ChargeRequestBuilder request) {
string customerName = context.DZ("customername");
string customerId = context.DZ("customerid");
string itemName = context.DZ("itemname");
string itemId = context.DZ("itemid");
// Either a customer name or a customer id is enough. The check happens before any field is mapped,
// so a rejected request leaves the builder untouched.
bool hasCustomer = d(customerName) || d(customerId);
if (!hasCustomer) {
throw QueryErrorFactory.CreateBadRequest("500", "Customer name or id is missing.");
}
// The item is checked the same way and only after the customer, so a request missing both reports
// only the customer.
bool hasItem = d(itemName) || d(itemId);
if (!hasItem) {
throw QueryErrorFactory.CreateBadRequest("500", "Item name or id is missing.");
}
MapRequestFields(context, request);
v(context, "ChargeAdd", null);
// As with receipts, any writetofile value that passes the check skips submission, custom fields
// and output.
bool writeToFile = !StringHelper2.No(context.DZ("writetofile"));
if (!writeToFile) {
try {
request.qF();
ds(request);
} catch (System.Exception ex) {
throw new ProcessingException(ex);
} finally {
// The charge's qi() text reaches v on both success and failure of qF and ds.
v(context, null, request.qi());
}
Y(context, "ChargeAdd", null);
AddCustomFields(context, request);
// WriteResponse uses an empty filter, so every output field is written for the new charge.
WriteResponse(context, request);
} else {
// FullRequest=True goes through OB, the same call that carries UnitOfMeasure, before qi() is
// handed to fd.
request.OB("FullRequest=True");
fd(context, request.qi());
}
}

/// <summary>
/// Ek prepares the new builder before AddCharge validates and maps it. Errors from either call are
/// rewrapped as ProcessingException.
/// </summary>
public void Execute(RequestContext context) {
ChargeRequestBuilder request = new ChargeRequestBuilder();
try {
Ek(context, request);
AddCharge(context, request);
} catch (System.Exception ex) {
throw new ProcessingException(ex);
}
}

/// <summary>
/// Returns an empty prefix for charge requests.
/// </summary>
public string GetRequestPrefix() {
string prefix = "";
return prefix;
}
/// <summary>
/// Returns 0 as this handler's retry limit.
/// </summary>
protected internal override int GetRetryLimit() {
int limit = 0;
return limit;
}
} // class ChargeAddHandler
} // package QuickBooksAdapter
#pragma warning disable 0168, 0219, 1058
namespace QuickBooksAdapter {
using EvdeFen.Raldebex.Framework;
using System;
/// <summary>
/// Holds the time tracking schema strings and the shared mapping that TimeTrackingAddHandler uses
/// between context inputs and the builder.
/// </summary>
internal class TimeTrackingMapper : BaseRequestBuilder {
protected internal void MapRequestFields(RequestContext context, TimeTrackingRequestBuilder request) {
// When billablestatus fails the check, no status is set and the chain is skipped.
bool skip = StringHelper2.No(context.DZ("billablestatus"));
string status;
if (!skip) {
// The value is lowercased first, so matching ignores case. For example, "BSBillable" becomes
// "bsbillable" and sets 1.
status = context.DZ("billablestatus").ToLower();
skip = !status.Equals("empty");
if (!skip) {
// Each plain name and its bs-prefixed form set the same number: empty is 0, billable is 1,
// notbillable is 2 and hasbeenbilled is 3.
request.v(0);
} else {
skip = !status.Equals("billable");
if (!skip) {
request.v(1);
} else {
skip = !status.Equals("notbillable");
if (!skip) {
request.v(2);
} else {
skip = !status.Equals("hasbeenbilled");
if (!skip) {
request.v(3);
} else {
skip = !status.Equals("bsempty");
if (!skip) {
request.v(0);
} else {
skip = !status.Equals("bsbillable");
if (!skip) {
request.v(1);
} else {
skip = !status.Equals("bsnotbillable");
if (!skip) {
request.v(2);
} else {
skip = !status.Equals("bshasbeenbilled");
if (!skip) {
request.v(3);
} else {
// Any other text throws a bad request with code 500 that lists the four plain names.
throw QueryErrorFactory.CreateBadRequest("500", "Unknown {0}. Please set one of the following: {1}.", "BillableStatus", "Empty, Billable, NotBillable, HasBeenBilled");
}
}
}
}
}
}
}
}
}
// From here on, each input is applied only when d accepts its value, unlike the null-only test
// used for charges.
skip = !d(context.DZ("customername"));
if (!skip) {
request.m(context.DZ("customername"));
}
// The lookup key here is customerId, in the same mixed case as the schema entry, while the other
// keys are all lowercase.
skip = !d(context.DZ("customerId"));
if (!skip) {
request.W(context.DZ("customerId"));
}
skip = !d(context.DZ("duration"));
if (!skip) {
request.q(context.DZ("duration"));
}
skip = !d(context.DZ("employeeid"));
if (!skip) {
request.g(context.DZ("employeeid"));
}
skip = !d(context.DZ("employeename"));
if (!skip) {
request.s(context.DZ("employeename"));
}
skip = !d(context.DZ("notes"));
if (!skip) {
request.E(context.DZ("notes"));
}
skip = !d(context.DZ("class"));
if (!skip) {
// Class name and class id are not set through dedicated setter calls. They go through pa as
// ClassName= and ClassId= strings, and WriteFields reads them back with pa("ClassName") and
// pa("ClassId").
request.pa("ClassName=" + context.DZ("class"));
}
skip = !d(context.DZ("classid"));
if (!skip) {
request.pa("ClassId=" + context.DZ("classid"));
}
skip = !d(context.DZ("payrollwageitemid"));
if (!skip) {
request.O(context.DZ("payrollwageitemid"));
}
skip = !d(context.DZ("payrollwageitemname"));
if (!skip) {
request.t(context.DZ("payrollwageitemname"));
}
skip = !d(context.DZ("serviceitemid"));
if (!skip) {
request.pp(context.DZ("serviceitemid"));
}
skip = !d(context.DZ("serviceitemname"));
if (!skip) {
request.pX(context.DZ("serviceitemname"));
}
skip = !d(context.DZ("date"));
if (!skip) {
// The date is passed through BaseRequestBuilder.s, the same step the charge mapper uses.
request.pL(BaseRequestBuilder.s(context.DZ("date")));
}
}

/// <summary>
/// In this class InputSchema is a static field, not a virtual method. The value attribute on
/// billablestatus lists only the four plain status names.
/// </summary>
public static string InputSchema = "<input name='billablestatus'           desc='The billing status of this line item. If the billing status is empty (that is, if no billing status appears in QuickBooks), then no BillableStatus value will be returned.' value='Empty,Billable,NotBillable,HasBeenBilled' /><input name='customername'             desc='The Customer property indicates the Customer who has purchased goods or services from the company. Either CustomerId or CustomerName is required if BillableStatus is not bsNotBillable.' /><input name='customerId'               desc='The Customer property indicates the Customer who has purchased goods or services from the company. Either CustomerId or CustomerName is required if BillableStatus is not bsNotBillable.' /><input name='employeeid'               desc='A reference to the employee or subcontractor whose time is being tracked. The person is typically an Employee but may be a Vendor or an \"Other Name\" as well. Name/Id Reference Properties. Either EmployeeId or EmployeeName is required.' /><input name='employeename'             desc='A reference to the employee or subcontractor whose time is being tracked. The person is typically an Employee but may be a Vendor or an \"Other Name\" as well. Name/Id Reference Properties. Either EmployeeId or EmployeeName is required.' /><input name='notes'                    desc='Notes about this transaction.' /><input name='class'                    desc='A reference to the class of transaction.'/><input name='classid'                  desc='A reference to the class of transaction.'/><input name='payrollwageitemid'        desc='A payment scheme, such as \"Regular Pay\", \"Overtime Pay\", etc. This property may only be specified if (1) Employee in fact refers to an employee, and not a vendor or subcontractor, and (2) the \"Use time data to create paychecks\" option is selected for this employee (from within the QuickBooks UI.)' /><input name='payrollwageitemname'      desc='A payment scheme, such as \"Regular Pay\", \"Overtime Pay\", etc. This property may only be specified if (1) Employee in fact refers to an employee, and not a vendor or subcontractor, and (2) the \"Use time data to create paychecks\" option is selected for this employee (from within the QuickBooks UI.)' /><input name='serviceitemid'            desc='The type of work being performed. If a Customer is not specified, ServiceItem is not needed. If BillableStatus is set to bsBillable, then both ServiceItem and Customer are required.' /><input name='serviceitemname'          desc='The type of work being performed. If a Customer is not specified, ServiceItem is not needed. If BillableStatus is set to bsBillable, then both ServiceItem and Customer are required.' />";
/// <summary>
/// Lists the output fields, with BaseRequestBuilder.H appended, in the same way as the statement
/// charge schema.
/// </summary>
public static string OutputSchema = "<output name='billablestatus'          desc='The billing status of this line item. If the billing status is empty (that is, if no billing status appears in QuickBooks), then no BillableStatus value will be returned.' /><output name='customername'            desc='The name of the customer who has purchased goods or services from the company.' /><output name='customerId'              desc='The ID of the customer who has purchased goods or services from the company.' /><output name='duration'                desc='The duration of time being tracked.Time is represented in hours followed by minutes, with the character \":\" (colon) separating them. For instance, two hours and thirty minutes is represented as \"2:30\".' /><output name='employeeid'              desc='A reference to the employee or subcontractor whose time is being tracked. The person is typically an Employee but may be a Vendor or an \"Other Name\" as well. Name/Id Reference Properties.' /><output name='employeename'            desc='A reference to the employee or subcontractor whose time is being tracked. The person is typically an Employee but may be a Vendor or an \"Other Name\" as well. Name/Id Reference Properties.' /><output name='notes'                   desc='Notes about this transaction.' /><output name='class'                   desc='A reference to the class of transaction.'/><output name='classid'                 desc='A reference to the class of transaction.'/><output name='payrollwageitemid'       desc='A payment scheme, such as \"Regular Pay\", \"Overtime Pay\", etc. This property may only be specified if (1) Employee in fact refers to an employee, and not a vendor or subcontractor, and (2) the \"Use time data to create paychecks\" option is selected for this employee (from within the QuickBooks UI.)' /><output name='payrollwageitemname'     desc='A payment scheme, such as \"Regular Pay\", \"Overtime Pay\", etc. This property may only be specified if (1) Employee in fact refers to an employee, and not a vendor or subcontractor, and (2) the \"Use time data to create paychecks\" option is selected for this employee (from within the QuickBooks UI.)' /><output name='id'                      desc='An Id is an alphanumerical identifier assigned by the server whenever an object is added to QuickBooks. It is guaranteed to be unique across all objects of the same type.' /><output name='serviceitemid'           desc='The type of work being performed. If a Customer is not specified, ServiceItem is not needed. If BillableStatus is set to bsBillable, then both ServiceItem and Customer are required.' /><output name='serviceitemname'         desc='The type of work being performed. If a Customer is not specified, ServiceItem is not needed. If BillableStatus is set to bsBillable, then both ServiceItem and Customer are required.' /><output name='timecreated'             desc='The time the entry was created.' /><output name='timemodified'            desc='The time the entry was modified.' /><output name='date'                    desc='The date of the transaction. The standard formatting for dates is YYYY-MM-DD; i.e., September 2, 2002 is formatted as 2002-09-02. When getting the value of a date property, the date will always be in this format.' />" + BaseRequestBuilder.H;
/// <summary>
/// Follows the same pattern as the statement charge version: IncludeRetElements is always set,
/// names and values are paired by index, a null value becomes empty, and pU(wb()) runs before and
/// after the loop when there are names.
/// </summary>
protected internal void AddCustomFields(RequestContext context, TimeTrackingRequestBuilder request) {
int count = context.DV("customfield_name");
bool added = false;
request.pa("IncludeRetElements=TxnID,EditSequence,DataExtRet");
if (count > 0) {
request.pU(request.wb());
}
for (int i = 0; i < count; i++) {
string name = context.yb("customfield_name", i);
if (!StringHelper2.No(name)) {
string value = context.yb("customfield_value", i);
value = value != null ? value : "";
request.q(name, value);
added = true;
}
}
if (added) {
request.pU(request.wb());
}
}

protected internal void WriteResponse(RequestContext context, TimeTrackingRequestBuilder request) {
WriteFields(context, request, new StringSet<string>());
}

/// <summary>
/// The filter rule matches the charge mapper: a non-empty set writes only the listed element names.
/// Unlike the charge path, this method calls FI itself at the end.
/// </summary>
protected internal void WriteFields(RequestContext context, TimeTrackingRequestBuilder request, StringSet<string> fields) {
int count = fields.l();
Y(context, null, request.wl());
bool skip = count != 0 && !fields.Contains("BillableStatus");
if (!skip) {
// Only the numbers 0 to 3 produce output, always with the plain name. An input of "bsnotbillable"
// is stored as 2 and comes back as NotBillable. Any other number writes nothing.
switch (request.l()) {
case 0:
context.yw("billablestatus", "Empty");
break;
case 1:
context.yw("billablestatus", "Billable");
break;
case 2:
context.yw("billablestatus", "NotBillable");
break;
case 3:
context.yw("billablestatus", "HasBeenBilled");
break;
}
}
skip = count != 0 && !fields.Contains("CustomerRef");
if (!skip) {
context.yw("customerId", request.A());
context.yw("customername", request.g());
}
// EntityRef controls both employee outputs.
skip = count != 0 && !fields.Contains("EntityRef");
if (!skip) {
context.yw("employeename", request.t());
context.yw("employeeid", request.f());
}
skip = count != 0 && !fields.Contains("ClassRef");
if (!skip) {
context.yw("classid", request.pa("ClassId"));
context.yw("class", request.pa("ClassName"));
}
skip = count != 0 && !fields.Contains("PayrollItemWageRef");
if (!skip) {
context.yw("payrollwageitemname", request.wS());
context.yw("payrollwageitemid", request.d());
}
skip = count != 0 && !fields.Contains("ItemServiceRef");
if (!skip) {
context.yw("serviceitemname", request.wI());
context.yw("serviceitemid", request.wQ());
}
skip = count != 0 && !fields.Contains("Duration");
if (!skip) {
context.yw("duration", request.O());
}
skip = count != 0 && !fields.Contains("Notes");
if (!skip) {
context.yw("notes", request.u());
}
skip = count != 0 && !fields.Contains("TxnID");
if (!skip) {
context.yw("id", request.wb());
}
// Because && binds tighter than ||, the date is skipped whenever wj() fails the check, even with
// an empty filter. The same applies to timecreated and timemodified below.
skip = count != 0 && !fields.Contains("TxnDate") || StringHelper2.No(request.wj());
if (!skip) {
context.yw("date", request.wj());
}
skip = count != 0 && !fields.Contains("TimeCreated") || StringHelper2.No(request.pa("TimeCreated"));
if (!skip) {
context.yw("timecreated", request.pa("TimeCreated"));
}
skip = count != 0 && !fields.Contains("TimeModified") || StringHelper2.No(request.pa("TimeModified"));
if (!skip) {
context.yw("timemodified", request.pa("TimeModified"));
}
skip = count != 0 && !fields.Contains("EditSequence");
if (!skip) {
context.yw("editsequence", request.pa("editsequence"));
}
// A receives the same wl() value as the opening Y call, and FI runs last, after all fields are in
// place.
A(context, request.wl());
context.FI();
}
} // class TimeTrackingMapper
} // package QuickBooksAdapter
#pragma warning disable 0168, 0219, 1058
namespace QuickBooksAdapter {
using EvdeFen.Raldebex.Framework;
using System;
/// <summary>
/// Adds time tracking entries. No field is required before mapping; the only input this code
/// rejects is an unknown billablestatus.
/// </summary>
internal class TimeTrackingAddHandler : TimeTrackingMapper, IRequestHandler {
private void AddTimeTracking(RequestContext context, TimeTrackingRequestBuilder request) {
// Mapping can throw on an unknown billable status before v is ever called for TimeTrackingAdd.
MapRequestFields(context, request);
v(context, "TimeTrackingAdd", null);
bool writeToFile = !StringHelper2.No(context.DZ("writetofile"));
if (!writeToFile) {
try {
request.we();
dC(request);
} catch (System.Exception ex) {
throw new ProcessingException(ex);
} finally {
// The entry's ww() text reaches v whether we() and dC() succeed or fail.
v(context, null, request.ww());
}
Y(context, "TimeTrackingAdd", null);
// Custom fields and output are written only after a successful submission, in that order.
AddCustomFields(context, request);
WriteResponse(context, request);
} else {
// The entry is tagged FullRequest=True through pa before ww() is passed to fd, and nothing is
// submitted.
request.pa("FullRequest=True");
fd(context, request.ww());
}
}

/// <summary>
/// A fresh builder is made per call and prepared by EX before it is mapped. All errors are
/// rewrapped.
/// </summary>
public void Execute(RequestContext context) {
TimeTrackingRequestBuilder request = new TimeTrackingRequestBuilder();
try {
EX(context, request);
AddTimeTracking(context, request);
} catch (System.Exception ex) {
throw new ProcessingException(ex);
}
}

/// <summary>
/// Returns an empty prefix for time tracking requests.
/// </summary>
public string GetRequestPrefix() {
string prefix = "";
return prefix;
}

/// <summary>
/// Returns 0 as this handler's retry limit.
/// </summary>
protected internal override int GetRetryLimit() {
int limit = 0;
return limit;
}
} // class TimeTrackingAddHandler
} // package QuickBooksAdapter
