/*
 * Creates SharePoint list items through ListItemService, in one of two modes. In batch mode,
 * driven by itemcount, each item has its own field values. In single mode, one item is built from
 * parallel name, value and format inputs. Execute configures the list and the optional
 * continueonerror and subfolder settings, and requires the name and value counts to match. It then
 * fills the entries, requests ReturnItems, registers itself as result handler and calls
 * CreateItem. ProcessResult writes per-item success or error rows in batch mode, or affected rows
 * plus id, title and result in single mode. The itemCount field selects between the two.
 */
using System;
using System.Data.Common;

namespace SharePointConnector {
internal class ListItemOperation : ICommand, IResultHandler {
public void Execute(IRequestContext request) {
ListItemService service = new ListItemService((object)this);
OperationHelper.H(request, service);
int nameCount, valueCount;
string fieldName, fieldValue;
string value;
bool flag = !ODataHelper.E();
if (!flag) {
ODataHelper.gW(request, null);
service.GetSetting("UsePlatformHTTPClient=true");
}
OperationHelper.t("list", request);
try {
service.SetListName(request.YY("list"));
flag = ODataHelper.hY(request.YY("continueonerror"));
if (!flag) {
service.GetSetting("continueonerror=" + request.YY("continueonerror"));
}
} catch (System.Exception ex) {
OperationHelper.f(request, (ServiceBase)service, ex);
throw new ClientException(ex);
}
nameCount = request.Yi("name");
valueCount = request.Yi("value");
// This check runs in both modes; in batch mode both counts may be zero, which still matches.
flag = nameCount == valueCount;
if (!flag) {
throw ErrorFactory.x("SharePoint Exception", "Your parameter names and values must contain the same number of entries.", new object[0]);
}
try {
flag = ODataHelper.hY(request.YY("subfolder"));
if (!flag) {
service.GetSetting("Subfolder=" + request.YY("subfolder"));
}
flag = ODataHelper.hY(request.YY("itemcount"));
if (!flag) {
itemCount = ODataHelper.KY(request.YY("itemcount"), -1);
for (int itemIndex = 0; itemIndex < itemCount; itemIndex++) {
service.AddAttachmentEntry();
// Each batch item's field count is tied to the number of fieldname values, and that count bounds
// the inner loop.
service.RemoveFieldAt(itemIndex, request.Yi("fieldname"));
for (int fieldIndex = 0; fieldIndex < service.GetFieldCount(itemIndex); fieldIndex++) {
service.SelectField(itemIndex, fieldIndex);
fieldName = request.Fz("fieldname", fieldIndex);
service.SetFieldName(itemIndex, fieldName);
// When vP on the request's hO() bag returns any entries for "attr_" plus the field name, the value
// is read from that prefixed input instead; for example, Title is read from attr_Title.
flag = request.hO().vP("attr_" + fieldName).Length <= 0;
if (!flag) {
fieldName = "attr_" + fieldName;
}
// The value is taken at the item index but its format at the field index, with "String" as the
// fallback format argument.
fieldValue = OperationHelper.L(request.Fz(fieldName, itemIndex), ODataHelper.KI(request.Fz("format", fieldIndex), "String"));
service.SetFieldValue(itemIndex, fieldValue);
}
}
} else {
service.AddAttachmentEntry();
// The entry just added is the last one, so its index is the batch count minus one.
int itemIndex = service.GetBatchCount() - 1;
service.RemoveFieldAt(itemIndex, valueCount);
for (int valueIndex = 0; valueIndex < valueCount; valueIndex++) {
value = OperationHelper.L(request.Fz("value", valueIndex), request.Fz("format", valueIndex));
service.SelectField(itemIndex, valueIndex);
service.SetFieldName(itemIndex, request.Fz("name", valueIndex));
service.SetFieldValue(itemIndex, value);
}
}
service.GetSetting("ReturnItems=True");
service.Ci(this);
service.CreateItem();
} catch (ServiceException ex) {
OperationHelper.f(request, (ServiceBase)service, (System.Exception)ex);
// Error code 909 from ex.y(), combined with the itemcount check, is the only case where the logged
// error is not also reported.
flag = !ODataHelper.hY(request.YY("itemcount")) && ex.y() == 909;
if (!flag) {
OperationHelper.p(request, ex);
}
} catch (FeedState ex) {
OperationHelper.f(request, (ServiceBase)service, (System.Exception)ex);
throw;
}
OperationHelper.C(request, service);
}
public string GetDefaultOutput() {
string output = "";
return output;
}
public void ProcessResult(IRequestContext request) {
PropertyBag row = request.hR();
string id = row.vR("ows_id");
string errorCode = row.vR("errorcode");
string errorText = row.vR("errortext");
// itemCount stays -1 unless a batch was built, and -1 selects the single-item output.
bool flag = itemCount <= -1;
if (!flag) {
this.WriteBatchResult(request, id, errorCode, errorText);
} else {
WriteSingleResult(request, id, row);
}
}
private void WriteBatchResult(IRequestContext request, string id, string errorCode, string errorText) {
// A returned row without error text counts as success; otherwise id is null and the error code and
// text are passed through.
bool flag = !ODataHelper.hY(errorText);
if (!flag) {
request.bA("Success", "true");
request.bA("id", id);
} else {
request.bA("id", null);
request.bA("Success", "false");
request.bA("ErrorStatusCode", errorCode);
request.bA("ErrorMessage", errorText);
}
request.hs();
}
private void WriteSingleResult(IRequestContext request, string id, PropertyBag row) {
request.bA("@affectedrows", "1");
request.hs();
request.bA("id", id);
request.bA("title", row.vR("ows_title"));
request.bA("result", "true");
request.hs();
}
/// <summary>
/// Batch size, read from itemcount in Execute and used by ProcessResult to choose the output shape.
/// </summary>
private int itemCount = -1;
}
}
