/*
 * Maps named inputs onto an estimate request and maps an estimate response back to named outputs.
 * GetInputSchema and OutputSchema list the names accepted and produced. ApplyRequestFields copies
 * header inputs onto a RequestEnvelopeItem, ApplyLineItems writes its line items, and
 * ApplyCustomFields adds custom field pairs. VF() picks one of two line-item paths: at 0 the line
 * count comes from the item* inputs, and at 1 existing lines are edited by item_behavior and
 * itemlineid. ReadEstimateResponse funnels into ReadEstimateWithPrefix, which writes one row per
 * line, one row per linked transaction, or one row with indexed columns, chosen by the outputitem
 * input.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
namespace QuickBooksAdapter
{
internal class EstimateAdapter : BaseRequestBuilder
{
/// <summary>
/// Assigned once by the static constructor below, so it is identical for every instance, unlike
/// GetInputSchema, which is rebuilt on each call and depends on VF().
/// </summary>
public static string OutputSchema;
/// <summary>
/// Concatenates one input descriptor per name, with the billing and shipping groups supplied by
/// BaseRequestBuilder.W; names ending in '#' are per-line inputs. itemlineid and item_behavior are
/// listed only when VF() returns 1, because only that path of ApplyLineItems reads them.
/// </summary>
protected internal virtual string GetInputSchema()
{
return "<input name=ponumber             desc='The Purchase Order number.'/>" +
"<input name=terms                     desc='Terms of payment, predefined within QuickBooks (in Terms List).'/>" +
"<input name=termsid                   desc='Terms of payment, predefined within QuickBooks (in Terms List).'/>" +
"<input name=duedate                   desc='Date when credit is due (in yyyy-MM-dd, MM-dd-yy, MM-dd-yyyy, MM/dd/yy, or MM/dd/yyyy format).'/>" +
"<input name=date                      desc='Transaction date (in yyyy-MM-dd, MM-dd-yy, MM-dd-yyyy, MM/dd/yy, or MM/dd/yyyy format).'/>" +
BaseRequestBuilder.W("billing", "Estimate", "billing ") +
BaseRequestBuilder.W("shipping", "Estimate", "shipping ") +
"<input name=memo                      desc='Memo regarding this transaction.'/>" +
"<input name=fob                       desc='Freight on board.'/>" +
"<input name=other                     desc='Other field for any extra data on the estimate.'/>" +
"<input name=isactive                  desc='Boolean indicating whether this object is currently enabled for use by QuickBooks.' />" +
"<input name=istobeemailed             desc='Whether or not this email is to be emailed.'/>" +
"<input name=istaxincluded             desc='Determines if tax is included in the transaction amount. Only available in international editions of QuickBooks.'/>" +
"<input name=taxitem                   desc='The agency or group sales tax is paid to.'/>" +
"<input name=taxitemid                 desc='The agency or group sales tax is paid to.'/>" +
"<input name=message                   desc='Message to vendor/customer to appear in the invoice/salesreceipt/creditmemo. This must exist in QuickBooks (in Customer Message list).'/>" +
"<input name=messageid                 desc='Message to vendor/customer to appear in the invoice/salesreceipt/creditmemo. This must exist in QuickBooks (in Customer Message list).'/>" +
"<input name=salesrep                  desc='Reference to (initials of) sales rep. This must exist in QuickBooks (in Sales Rep List).'/>" +
"<input name=salesrepid                desc='Reference to (initials of) sales rep. This must exist in QuickBooks (in Sales Rep List).'/>" +
"<input name=class                     desc='A reference to the class of transaction.'/>" +
"<input name=classid                   desc='A reference to the class of transaction.'/>" +
"<input name=template                  desc='Template used by this transaction.'/>" +
"<input name=templateid                desc='Template used by this transaction.'/>" +
"<input name=includelinkedtxns         desc='Indicates whether to include linked transactions in the response.' />" +
"<input name=itemname#                 desc='Item name. Item must exist in QuickBooks (in Item list).'/>" +
"<input name=itemid#                   desc='Item name. Item must exist in QuickBooks (in Item list).'/>" +
"<input name=itemunitofmeasure#        desc='Unit of measure describing the Quantity. Requires QuickBooks 2008 or higher.'/>" +
"<input name=itemratepercent#          desc='A markup or discount percentage. If RatePercent is specified instead of Rate, then this line item represents a percentage markup or discount, to be applied to the previous Item or Item group.'/>" +
"<input name=itemclass#                desc='Reference to the class of the item.'/>" +
"<input name=itemclassid#              desc='Reference to the class of the item.'/>" +
"<input name=itemservicedate#          desc='For Items that represent a service, ServiceDate refers to the date of service.'/>" +
"<input name=itemoverrideaccount#      desc='An account which will override the default account for the line item.'/>" +
"<input name=itemoverrideaccountid#    desc='An account which will override the default account for the line item.'/>" +
"<input name=itemgroup#                desc='Item group name. Reference to a group of line items this item is part of. This must exist in QuickBooks.'/>" +
"<input name=itemgroupid#              desc='Item group name. Reference to a group of line items this item is part of. This must exist in QuickBooks.'/>" +
"<input name=itemdescription#          desc='A description of the item.'/>" +
"<input name=itemrate#                 desc='The unit rate charged for this item. Enter in the form of dollars and cents (i.e. 1.00).'/>" +
"<input name=itemother1#               desc='Standard QuickBooks Custom Field available for transaction line items. Requires QBXML Version 6.0 or higher.'/>" +
"<input name=itemother2#               desc='Standard QuickBooks Custom Field available for transaction line items. Requires QBXML Version 6.0 or higher.'/>" +
"<input name=iteminventorysiteid#      desc='The inventory site id of this item. This needs QBXML version at least 10.0.'/>" +
"<input name=iteminventorysitename#    desc='The inventory site name of this item. This needs QBXML version at least 10.0.'/>" +
"<input name=itemamount#               desc='Item amount. Enter in the form of dollars and cents (i.e. 1.00).'/>" +
"<input name=itemtaxcode#              desc='Item tax code name (TAX or NON or any other custom tax code the user has defined in QuickBooks).'/>" +
"<input name=itemtaxcodeid#            desc='Item tax code name (TAX or NON or any other custom tax code the user has defined in QuickBooks).'/>" +
"<input name=itemquantity#             desc='The quantity of the Item or ItemGroup specified in this line.'/>" +
(base.VF() == 1 ? "<input name=itemlineid#                       desc='The line id of the item. This lineId used to update this item.' />" : "") +
(base.VF() == 1 ? "<input name=item_behavior#  desc='The behavior for the item. This is required for updating items. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>" : "") +
"<input name=itemmarkuprate#           desc='Item markup rate, to be applied over the base purchase cost.'/>" +
"<input name=itemmarkupratepercent#    desc='Item markup rate, to be applied over the base purchase cost.'/>";
}
/// <summary>
/// Copies each header input onto the envelope item. Inputs that have a dedicated setter go to it.
/// The rest are passed to QI as "Name=value" strings, for example fob "Net 30" becomes "FOB=Net
/// 30".
/// </summary>
protected internal void ApplyRequestFields(RequestContext a, RequestEnvelopeItem c)
{
// Every failure in this block, including one from the helpers it calls, is rethrown wrapped in
// ProcessingException. Callers therefore see a single exception type.
try
{
// Most inputs are tested against null, not emptiness, so an input that is given but empty is still
// passed on. The isactive check below uses StringHelper2.No instead.
if (a.DZ("referencenumber") != null)
{
c.QG(a.DZ("referencenumber"));
}
if (!StringHelper2.No(a.DZ("")))
{
c.QI("IncludeLinkedTxns=" + a.DZ(""));
}
if (a.DZ("date") != null)
{
// Both dates pass through BaseRequestBuilder.s before being set. The accepted formats are the ones
// listed in the input schema.
c.Qp(BaseRequestBuilder.s(a.DZ("date")));
}
if (a.DZ("duedate") != null)
{
c.aT(BaseRequestBuilder.s(a.DZ("duedate")));
}
if (a.DZ("terms") != null)
{
c.QQ(a.DZ("terms"));
}
if (a.DZ("termsid") != null)
{
c.Qy(a.DZ("termsid"));
}
if (a.DZ("memo") != null)
{
c.yF(a.DZ("memo"));
}
if (a.DZ("taxitem") != null)
{
c.Qa(a.DZ("taxitem"));
}
if (a.DZ("taxitemid") != null)
{
c.QH(a.DZ("taxitemid"));
}
if (!StringHelper2.No(a.DZ("isactive")))
{
// isactive goes through BoolFormatter.f before reaching the setter, and is skipped when No reports
// it empty.
c.aD(BoolFormatter.f(a.DZ("isactive")));
}
if (a.DZ("ponumber") != null)
{
c.yV(a.DZ("ponumber"));
}
if (a.DZ("fob") != null)
{
c.QI("FOB=" + a.DZ("fob"));
}
if (a.DZ("other") != null)
{
c.QI("Other=" + a.DZ("other"));
}
if (a.DZ("message") != null)
{
c.aL(a.DZ("message"));
}
if (a.DZ("messageid") != null)
{
c.aC(a.DZ("messageid"));
}
if (a.DZ("salesrep") != null)
{
c.Qj(a.DZ("salesrep"));
}
if (a.DZ("salesrepid") != null)
{
c.QX(a.DZ("salesrepid"));
}
if (a.DZ("class") != null)
{
c.QI("ClassName=" + a.DZ("class"));
}
if (a.DZ("classid") != null)
{
c.QI("ClassId=" + a.DZ("classid"));
}
if (a.DZ("template") != null)
{
c.QI("TemplateName=" + a.DZ("template"));
}
if (a.DZ("templateid") != null)
{
c.QI("TemplateId=" + a.DZ("templateid"));
}
if (a.DZ("exchangerate") != null)
{
c.QI("ExchangeRate=" + a.DZ("exchangerate"));
}
// The two boolean inputs are converted by StringHelper2.sT with false as the second argument. The
// converted result is written as IsTaxIncluded= and IsToBeEmailed= strings.
if (a.DZ("istaxincluded") != null)
{
c.QI("IsTaxIncluded=" + StringHelper2.sT(a.DZ("istaxincluded"), false));
}
if (a.DZ("istobeemailed") != null)
{
c.QI("IsToBeEmailed=" + StringHelper2.sT(a.DZ("istobeemailed"), false));
}
}
catch (Exception ex)
{
throw new ProcessingException(ex);
}
}
/// <summary>
/// Writes the item# inputs onto the envelope's line items. For each index it gathers the per-line
/// values, finds or creates the target position, and applies the values with either group setters
/// or item setters. When VF() is 1, a final pass also writes the collected group records, can
/// remove lines that were not named in the request, and refuses to leave an estimate with no lines.
/// </summary>
protected internal void ApplyLineItems(RequestContext a, RequestEnvelopeItem c)
{
// Stays null unless VF() is 1. The deleteabsentlines block reads it only on that same path.
string[] existingLineIds = null;
LineItemList groupLines = new LineItemList();
int itemCount = 0;
// The line count before any change. The check at the end uses it to tell an estimate that had
// lines, and now has none, from one that never had any.
int originalLineCount = c.wl();
// At VF() == 1 the envelope already holds the existing lines. Their ids are copied before anything
// is added or removed, so deleteabsentlines can compare against the original set.
if (base.VF() == 1)
{
existingLineIds = new string[c.wl()];
for (int i = 0 ; i < c.wl() ; i++)
{
existingLineIds[i] = c.yj(i);
// A line that has a group id (the value written out as itemgroupid) is loaded into a
// LineItemRecord and kept in groupLines. The pass after the main loop writes these records back. A
// plain line that has a rate percent gets a ResetRatePercent entry instead.
if (!StringHelper2.No(c.yk(i)))
{
LineItemRecord groupLine = new LineItemRecord();
groupLine.B(2);
groupLine.Ju(c.wH());
groupLine.Ja(c.aw(i));
groupLines.Add(groupLine);
}
else if (!StringHelper2.No(c.yr(i)))
{
c.QI("LineItems[" + i + "].ResetRatePercent");
}
}
// On this path the number of lines processed comes from DV("item_behavior"), so the item_behavior
// inputs set how many indexes are visited.
itemCount = a.DV("item_behavior");
}
else if (base.VF() == 0)
{
// On this path the count is the largest bN value found across every key matching item*. For
// example, if one key yields 3 and another yields 5, indexes 0 to 4 are processed.
IStringStore inputs = a.Fa();
string[] itemKeys = inputs.bU("item*");
itemCount = 0;
for (int k = 0 ; k < itemKeys.Length ; k++)
{
if (inputs.bN(itemKeys[k]) > itemCount)
{
itemCount = inputs.bN(itemKeys[k]);
}
}
c.wS();
}
// Collects every line id the request touched, each followed by a comma, for example "12-A,7-B,".
// The deleteabsentlines check relies on that trailing comma.
string updatedLineIds = "";
for (int index = 0 ; index < itemCount ; index++)
{
string lineId = a.yb("itemlineid", index);
string unitOfMeasure = a.yb("itemunitofmeasure", index);
string itemClass = a.yb("itemclass", index);
string itemClassId = a.yb("itemclassid", index);
string serviceDate = a.yb("itemservicedate", index);
string overrideAccount = a.yb("itemoverrideaccount", index);
string overrideAccountId = a.yb("itemoverrideaccountid", index);
string ratePercent = a.yb("itemratepercent", index);
string itemName = a.yb("itemname", index);
string itemId = a.yb("itemid", index);
string itemGroup = a.yb("itemgroup", index);
string itemGroupId = a.yb("itemgroupid", index);
string description = a.yb("itemdescription", index);
string quantity = a.yb("itemquantity", index);
string rate = a.yb("itemrate", index);
// When a rate ends in '%', it is passed to StringHelper.g with bounds 0 and Length - 1, which stop
// before the '%'. For "12.5%" (length 5) the bounds are 0 and 4.
if (!StringHelper2.No(rate) && rate.EndsWith("%"))
{
rate = StringHelper.g(rate, 0, rate.Length - 1);
}
string taxCode = a.yb("itemtaxcode", index);
string taxCodeId = a.yb("itemtaxcodeid", index);
string amount = a.yb("itemamount", index);
string markupRate = a.yb("itemmarkuprate", index);
string markupRatePercent = a.yb("itemmarkupratepercent", index);
string other1 = a.yb("itemother1", index);
string other2 = a.yb("itemother2", index);
string inventorySiteId = a.yb("iteminventorysiteid", index);
string inventorySiteName = a.yb("iteminventorysitename", index);
string behavior = a.yb("item_behavior", index);
// Defaults to the input index. The VF() == 1 path may move it to the index of an existing line, or
// to the count of lines for an added one.
int position = index;
if (base.VF() == 1)
{
// This check guarantees that behavior is not null or empty for the rest of the iteration. The
// ToUpper calls below depend on that.
if(StringHelper2.No(behavior))
throw QueryErrorFactory.CreateBadRequest("500", "The {0} must be specified for Update items.", "item_behavior");
// Inputs that name a group or carry a line id are first offered to f together with groupLines.
// When f returns true, this index needs no further handling here.
if (!StringHelper2.No(itemGroup) || !StringHelper2.No(itemGroupId) || !StringHelper2.No(lineId))
{
if(this.f(groupLines, 2, a, index))
continue;
}
// For ADD, lineId becomes "-1", the same marker the group pass below checks for. position becomes
// the line count taken before ww() is called.
if (behavior.ToUpper().Equals("ADD"))
{
lineId = "-1";
position = c.wl();
c.ww();
}
else if (!StringHelper2.No(lineId))
{
// For any behavior other than ADD, a line id is required. The id is recorded in updatedLineIds and
// matched by exact string against the existing ids. If no line matches, the loop runs to c.wl()
// and the request is rejected.
updatedLineIds = updatedLineIds + lineId + ",";
int lookup;
for (lookup = 0 ; lookup < c.wl() ; lookup++)
{
if (lineId.Equals(c.yj(lookup)))
{
position = lookup;
break;
}
}
if (lookup == c.wl())
throw QueryErrorFactory.CreateBadRequest("500", "The line item of lineid {0} can not be found.", lineId);
}
else
{
throw QueryErrorFactory.CreateBadRequest("500", "The {0} must be specified for update or delete line items.", "itemlineid");
}
// DELETE passes the found position to ab and skips every setter below, including the amount
// recalculation.
if (behavior.ToUpper().Equals("DELETE"))
{
c.ab(position);
continue;
}
else if (behavior.ToUpper().Equals("UPDATE"))
{
// For UPDATE, group and item references missing from the input are filled from the existing line
// at position. The test is for null, so an input given as empty is left as it is. This keeps an
// existing group line routed to the group setters below.
if(itemGroup == null)
itemGroup = c.yM(position);
if(itemGroupId == null)
itemGroupId = c.yk(position);
if(itemName == null)
itemName = c.yX(position);
if(itemId == null)
itemId = c.yG(position);
}
c.Y(position, lineId);
}
else if (base.VF() == 0)
{
c.ww();
}
bool isGroup = false;
// The group setters and the item setters are exclusive. A group line gets only quantity, unit of
// measure and its group name or id. Description, class, amounts, rates and the other item fields
// are applied only to non-group lines.
if (!StringHelper2.No(itemGroup) || !StringHelper2.No(itemGroupId))
{
isGroup = true;
}
if (!StringHelper2.No(quantity))
{
// Quantity is passed through fB with 5, and amount below with 2, before being set.
c.mm(position, BaseRequestBuilder.fB(quantity, 5));
}
if (d(unitOfMeasure))
{
c.mF(position, unitOfMeasure);
}
if (isGroup)
{
if (!StringHelper2.No(itemGroup))
{
c.x(position, itemGroup);
}
if (!StringHelper2.No(itemGroupId))
{
c.c(position, itemGroupId);
}
}
else
{
if (!StringHelper2.No(itemName))
{
c.t(position, itemName);
}
if (!StringHelper2.No(itemId))
{
c.B(position, itemId);
}
if (d(description))
{
c.g(position, description);
}
if (d(itemClass))
{
c.n(position, itemClass);
}
if (d(itemClassId))
{
c.l(position, itemClassId);
}
if (d(serviceDate))
{
c.mn(position, BaseRequestBuilder.s(serviceDate));
}
if (d(overrideAccount))
{
c.ms(position, overrideAccount);
}
if (d(overrideAccountId))
{
c.z(position, overrideAccountId);
}
// An amount is written only when no rate percent is given. A percentage line therefore carries no
// explicit amount from the input.
if (!StringHelper2.No(amount) && StringHelper2.No(ratePercent))
{
c.m(position, BaseRequestBuilder.fB(amount, 2));
}
if (d(taxCode))
{
c.mg(position, taxCode);
}
if (d(taxCodeId))
{
c.mH(position, taxCodeId);
}
if (d(other1))
{
c.d(position, other1);
}
if (d(other2))
{
c.O(position, other2);
}
if (d(inventorySiteId))
{
c.QI("LineItems[" + position + "].InventorySiteId=" + inventorySiteId);
}
if (d(inventorySiteName))
{
c.QI("LineItems[" + position + "].InventorySiteName=" + inventorySiteName);
}
// When both rate and rate percent are given, only rate is applied. In the same way, markup rate
// takes precedence over markup rate percent.
if (!StringHelper2.No(rate))
{
c.mU(position, BaseRequestBuilder.fB(rate, 5));
}
else if (!StringHelper2.No(ratePercent))
{
c.ml(position, BaseRequestBuilder.fB(ratePercent, 5));
}
if (!StringHelper2.No(markupRate))
{
c.q(position, BaseRequestBuilder.fB(markupRate, 5));
}
else if (!StringHelper2.No(markupRatePercent))
{
c.v(position, BaseRequestBuilder.fB(markupRatePercent, 5));
}
}
// For an UPDATE that supplies neither amount nor rate percent, the amount is recomputed from the
// line's current rate and quantity. This also applies to group lines, since the check sits outside
// the group/item split.
if(base.VF() == 1 && behavior.ToUpper().Equals("UPDATE") && StringHelper2.No(amount) && StringHelper2.No(ratePercent))
{
double unitRate = 0, itemQuantity = 0;
unitRate = base.g(c.yI(position));
itemQuantity = base.g(c.yp(position));
// The product is written only when both values are zero or more. For example, 12.5 and 4 give
// fA(50, 2).
if(unitRate >= 0 && itemQuantity >= 0)
{
c.m(position, BaseRequestBuilder.fA(unitRate*itemQuantity, 2));
}
}
// Custom fields are attached only on the VF() == 0 path, where position equals index. The line's
// XML is rebuilt with an outer tag that depends on whether it is a group line.
if (base.VF() == 0)
{
string customFields = base.K(a, "ItemCustomFields", index);
if (!StringHelper2.No(customFields))
{
string openTag = isGroup ? "<EstimateLineGroupAdd>" : "<EstimateLineAdd>";
string closeTag = isGroup ? "</EstimateLineGroupAdd>" : "</EstimateLineAdd>";
string lineXml = c.aw(index);
// The bounds IndexOf(">") + 1 and LastIndexOf("<") take the text between the line's outer opening
// and closing tags. That text is re-wrapped with customFields inserted just before the closing
// tag.
c.s(index, openTag + StringHelper.g(lineXml, lineXml.IndexOf(">") + 1, lineXml.LastIndexOf("<")) + customFields + closeTag);
}
}
}
if (base.VF() == 1)
{
// Writes back the group records gathered above. A record whose id is "-1" is written at the line
// count taken before ww(). Any other record replaces the line with the same id and is added to
// updatedLineIds, so deleteabsentlines treats it as kept.
for (int i = 0 ; i < groupLines.VX() ; i++)
{
int lineCount = c.wl();
LineItemRecord groupLine = (LineItemRecord)groupLines.f(i);
string groupLineId = groupLine.g();
if (groupLineId.Equals("-1"))
{
c.ww();
c.s(lineCount, groupLine.d());
}
else
{
updatedLineIds = updatedLineIds + groupLineId + ",";
for (int lookup = 0 ; lookup < lineCount ; lookup++)
{
if (groupLineId.Equals(c.yj(lookup)))
{
c.s(lookup, groupLine.d());
break;
}
}
}
}
// Only when deleteabsentlines contains "estimatelineitems", compared in lower case, are
// pre-existing lines that the request did not name removed.
if (base.VF() == 1 && !StringHelper2.No(a.DZ("deleteabsentlines")))
{
string deleteAbsent = a.DZ("deleteabsentlines").ToLower();
if (deleteAbsent.Contains("estimatelineitems"))
{
for (int i = 0 ; i < existingLineIds.Length ; i++)
{
string existingId = existingLineIds[i];
// A leading comma is added so that only whole ids match. With "12-A,7-B," the search text is
// ",12-A,7-B,", and the id "2-A" searches for ",2-A,", which is absent. Without the leading comma,
// "2-A," would match inside "12-A,".
if (("," + updatedLineIds).IndexOf("," + existingId + ",") == -1)
{
// Lines are looked up by id again on each removal, because a removal can shift the positions of
// the remaining lines. The original index i is therefore not reused.
for (int k = 0 ; k < c.wl() ; k++)
{
if (existingId.Equals(c.yj(k)))
{
c.ab(k);
break;
}
}
}
}
}
}
// Rejects a request that would leave an estimate with no lines when it started with some. An
// estimate that already had no lines is allowed through.
if (base.VF() == 1 && c.wl() == 0 && originalLineCount != 0)
{
throw QueryErrorFactory.CreateBadRequest("500", "You may not delete the last Line Item in a Transaction. If you need to delete the transaction, perform a delete using the Transaction Id.");
}
}
}
/// <summary>
/// Sets IncludeRetElements, then adds one custom field pair for each customfield_name that is not
/// empty. A missing value is sent as an empty string. Qr(c.wg()) is called before the loop when any
/// names are counted, and again after it when at least one pair was added. When VF() is 1, P is
/// called as well.
/// </summary>
protected internal void ApplyCustomFields(RequestContext a, RequestEnvelopeItem c)
{
int fieldCount = a.DV("customfield_name");
bool hasFields = false;
c.QI("IncludeRetElements=TxnID,EditSequence,DataExtRet");
if (fieldCount > 0)
{
c.Qr(c.wg());
}
for (int i = 0 ; i < fieldCount ; i++)
{
string name = a.yb("customfield_name", i);
if (!StringHelper2.No(name))
{
string value = a.yb("customfield_value", i);
value = value != null ? value : "";
c.mc(name, value);
hasFields = true;
}
}
if (hasFields)
{
c.Qr(c.wg());
}
if (base.VF() == 1)
{
P(a, c);
}
}
/// <summary>
/// An empty field set means no filter, so WriteTransactionFields writes every field.
/// </summary>
protected internal void ReadEstimateResponse(RequestContext a, RequestEnvelopeItem c)
{
ReadEstimateWithFields(a, c, new StringSet<string>());
}
protected internal void ReadEstimateWithFields(RequestContext a, RequestEnvelopeItem c, StringSet<string> fields)
{
ReadEstimateWithPrefix(a, c, "", fields);
}
/// <summary>
/// Y runs first on the response content. The outputitem comparison is case sensitive: "lineitem"
/// and "linkedtxn" produce one row per entry, with the header fields repeated on each row. Any
/// other value, including none, produces a single row that holds the header plus every line and
/// linked transaction as indexed columns. That row is finished by the rows@next value and FI.
/// </summary>
protected internal void ReadEstimateWithPrefix(RequestContext a, RequestEnvelopeItem c, string nextRows, StringSet<string> fields)
{
Y(a, null, c.wA());
string outputItem = a.DZ("outputitem");
if(!StringHelper2.No(outputItem) && outputItem.Equals("lineitem"))
{
WriteLineItems(a, c, true, nextRows, fields);
}
else if(!StringHelper2.No(outputItem) && outputItem.Equals("linkedtxn"))
{
WriteLinkedTransactions(a, c, true, nextRows, fields);
}
else
{
WriteTransactionFields(a, c, fields);
WriteLineItems(a, c, false, nextRows, fields);
WriteLinkedTransactions(a, c, false, nextRows, fields);
a.yw("rows@next", nextRows);
a.FI();
}
}
/// <summary>
/// Each block runs when the field set is empty or contains the listed element name. Date, due date,
/// time created and time modified are also skipped when empty.
/// </summary>
private void WriteTransactionFields(RequestContext a, RequestEnvelopeItem c, StringSet<string> fields)
{
int fieldCount = fields.l();
if (fieldCount == 0 || fields.Contains("TxnID"))
{
a.yw("id", c.wg());
}
if (fieldCount == 0 || fields.Contains("RefNumber"))
{
a.yw("referencenumber", c.wM());
}
if (fieldCount == 0 || fields.Contains("CustomerRef"))
{
a.yw("customerid", c.g());
a.yw("customername", c.t());
}
if ((fieldCount == 0 || fields.Contains("TxnDate")) && !StringHelper2.No(c.wy()))
{
a.yw("date", c.wy());
}
if ((fieldCount == 0 || fields.Contains("DueDate")) && !StringHelper2.No(c.u()))
{
a.yw("duedate", c.u());
}
if (fieldCount == 0 || fields.Contains("PONumber"))
{
a.yw("ponumber", c.wI());
}
if (fieldCount == 0 || fields.Contains("TermsRef"))
{
a.yw("termsid", c.wX());
a.yw("terms", c.wr());
}
if (fieldCount == 0 || fields.Contains("Memo"))
{
a.yw("memo", c.wQ());
}
if (fieldCount == 0 || fields.Contains("IsActive"))
{
a.yw("isactive", "" + c.d());
}
if (fieldCount == 0 || fields.Contains("IsTaxIncluded"))
{
a.yw("istaxincluded", c.QI("IsTaxIncluded"));
}
if (fieldCount == 0 || fields.Contains("CustomerMsgRef"))
{
a.yw("messageid", c.O());
a.yw("message", c.f());
}
if (fieldCount == 0 || fields.Contains("SalesRepRef"))
{
a.yw("salesrepid", c.wC());
a.yw("salesrep", c.wO());
}
if (fieldCount == 0 || fields.Contains("ClassRef"))
{
a.yw("classid", c.QI("ClassId"));
a.yw("class", c.QI("ClassName"));
}
if (fieldCount == 0 || fields.Contains("TemplateRef"))
{
a.yw("templateid", c.QI("TemplateId"));
a.yw("template", c.QI("TemplateName"));
}
// The parentheses make the emptiness test apply only when a filter is given. With no filter,
// totalamount is written even when it is empty. The same holds for subtotal and tax below.
if (fieldCount == 0 || (fields.Contains("TotalAmount") && !StringHelper2.No(c.l())))
{
a.yw("totalamount", c.l());
}
if (fieldCount == 0 || fields.Contains("BillAddress"))
{
d(a, "billing", c.A());
}
if (fieldCount == 0 || fields.Contains("ShipAddress"))
{
d(a, "shipping", c.QI("ShippingAddress"));
}
if (fieldCount == 0 || (fields.Contains("Subtotal") && !StringHelper2.No(c.wV())))
{
a.yw("subtotal", c.wV());
}
if (fieldCount == 0 || fields.Contains("FOB"))
{
a.yw("fob", c.QI("FOB"));
}
if (fieldCount == 0 || fields.Contains("Other"))
{
a.yw("other", c.QI("Other"));
}
if (fieldCount == 0 || (fields.Contains("SalesTaxTotal") && !StringHelper2.No(c.wf())))
{
a.yw("tax", c.wf());
}
if (fieldCount == 0 || fields.Contains("ItemSalesTaxRef"))
{
a.yw("taxitemid", c.wt());
a.yw("taxitem", c.wp());
}
if (fieldCount == 0 || fields.Contains("SalesTaxPercentage"))
{
a.yw("taxpercent", c.QI("SalesTaxPercentage"));
}
if (fieldCount == 0 || fields.Contains("EditSequence"))
{
a.yw("exchangerate", c.QI("ExchangeRate"));
}
if ((fieldCount == 0 || fields.Contains("TimeCreated")) && !StringHelper2.No(c.QI("TimeCreated")))
{
a.yw("timecreated", c.QI("TimeCreated"));
}
if ((fieldCount == 0 || fields.Contains("TimeModified")) && !StringHelper2.No(c.QI("TimeModified")))
{
a.yw("timemodified", c.QI("TimeModified"));
}
if (fieldCount == 0 || fields.Contains("TxnNumber"))
{
a.yw("txnnumber", c.QI("TransactionNumber"));
}
if (fieldCount == 0 || fields.Contains("CustomerSalesTaxCodeRef"))
{
a.yw("customersalestaxid", c.QI("CustomerSalesTaxId"));
a.yw("customersalestaxname", c.QI("CustomerSalesTaxName"));
}
if (fieldCount == 0 || fields.Contains("Notes"))
{
// istobeemailed is read through an AddressRecord loaded from the full response content, with
// EnforceMaxLength=False set before loading.
AddressRecord record = new AddressRecord();
record.f("EnforceMaxLength=False");
record.B(c.wA());
a.yw("istobeemailed", record.W("IsToBeEmailed"));
}
if (fieldCount == 0 || fields.Contains("EditSequence"))
{
a.yw("editsequence", c.QI("EditSequence"));
}
if (fieldCount == 0 || fields.Contains ("Notes"))
{
int transactionCount = c.wb();
a.yw("transactioncount", "" + transactionCount);
}
if (fieldCount == 0 || fields.Contains("Notes"))
{
int lineCount = c.wl();
a.yw("itemcount", "" + lineCount);
}
// The raw XML of every line is concatenated into ItemAggregate only when the IncludeLineItems
// input converts to true and there is at least one line. TransactionAggregate below follows the
// same rule for linked transactions.
if ((fieldCount == 0 || fields.Contains("EstimateLineRet")) && StringHelper2.sT(a.DZ("IncludeLineItems"), false) && c.wl() > 0)
{
string aggregate = "";
int line = 0;
while(line < c.wl())
{
aggregate += c.aw(line);
line++;
}
a.yw("ItemAggregate", aggregate);
}
if ((fieldCount == 0 || fields.Contains("LinkedTxn")) && StringHelper2.sT(a.DZ("IncludeLinkedTxns"), false) && c.wb() > 0)
{
a.yw("TransactionAggregate", VE(c.wA(), "LinkedTxn"));
}
A(a, c.wA());
}
/// <summary>
/// itemsPosition starts at -1 so that the first increment gives index 0. In multi-row mode, three
/// linked transactions fill indexes 0, 1 and 2. In single-row mode every transaction uses index 0
/// and is finished as its own row, together with the header fields.
/// </summary>
private void WriteLinkedTransactions(RequestContext a, RequestEnvelopeItem c, bool singleRow, string nextRows, StringSet<string> fields)
{
int itemsPosition = -1;
for (int transactionPosition = 0 ; transactionPosition < c.wb() ; transactionPosition++)
{
if (singleRow)
{
itemsPosition = 0;
}
else
{
itemsPosition++;
}
a.Xy("transactionid", c.yb(transactionPosition), itemsPosition);
if(!StringHelper2.No(c.ye(transactionPosition)))
a.Xy("transactiondate", c.ye(transactionPosition), itemsPosition);
a.Xy("transactionlinktype", c.yT(transactionPosition), itemsPosition);
// A missing reference number or type is written as an empty string. Date and amount are written
// only when they are present.
a.Xy("transactionreferencenumber", c.yD(transactionPosition) ?? "", itemsPosition);
a.Xy("transactiontype", c.yw(transactionPosition) ?? "", itemsPosition);
if (!StringHelper2.No(c.yL(transactionPosition)))
{
a.Xy("transactionamount", c.yL(transactionPosition) ?? "", itemsPosition);
}
if (singleRow)
{
WriteTransactionFields(a, c, fields);
a.yw("rows@next", nextRows);
a.FI();
}
}
}
/// <summary>
/// itemlinenumber is a 1-based counter that advances for every written line, group children
/// included. For a plain line followed by a group with two children, the numbers are 1, 2, 3 and 4,
/// and in multi-row mode itemsPosition runs from 0 to 3.
/// </summary>
private void WriteLineItems(RequestContext a, RequestEnvelopeItem c, bool singleRow, string nextRows, StringSet<string> fields)
{
int itemsPosition = -1;
int itemlinenumber = 1;
for ( int transactionItemPosition = 0 ; transactionItemPosition < c.wl() ; transactionItemPosition++ )
{
if ( singleRow )
{
itemsPosition = 0;
}
else
{
itemsPosition++;
}
a.Xy( "itemid" , c.yG( transactionItemPosition ) , itemsPosition );
a.Xy( "itemlineid" , c.yj( transactionItemPosition ) , itemsPosition );
a.Xy( "itemname" , c.yX( transactionItemPosition ) , itemsPosition );
a.Xy( "itemgroup" , c.yM( transactionItemPosition ) , itemsPosition );
a.Xy( "itemgroupid" , c.yk( transactionItemPosition ) , itemsPosition );
a.Xy( "itemunitofmeasure" , c.yC( transactionItemPosition ) , itemsPosition );
if ( ! StringHelper2.No( c.yr( transactionItemPosition ) ) )
{
a.Xy( "itemratepercent" , c.yr( transactionItemPosition ) , itemsPosition );
}
a.Xy( "itemclass" , c.aZ( transactionItemPosition ) , itemsPosition );
a.Xy( "itemclassid" , c.aV( transactionItemPosition ) , itemsPosition );
a.Xy( "itemservicedate" , c.yN( transactionItemPosition ) , itemsPosition );
a.Xy( "itemdescription" , c.yo( transactionItemPosition ) , itemsPosition );
if ( ! StringHelper2.No( c.yp( transactionItemPosition ) ) )
{
a.Xy( "itemquantity" , c.yp( transactionItemPosition ) , itemsPosition );
}
// Strips a trailing '%' as in ApplyLineItems. Unlike a group child, a top-level line writes
// itemrate only when the result is not empty.
string rate = c.yI( transactionItemPosition );
if ( !StringHelper2.No( rate ) && rate.EndsWith( "%" ))
{
rate = StringHelper.g( rate , 0 , rate.Length - 1 );
}
if ( !StringHelper2.No( rate ) )
{
a.Xy( "itemrate" , rate , itemsPosition );
}
a.Xy( "itemtaxcode" , c.yS( transactionItemPosition ) , itemsPosition );
a.Xy( "itemtaxcodeid" , c.yU( transactionItemPosition ) , itemsPosition );
a.Xy( "itemother1" , c.yy( transactionItemPosition ) , itemsPosition );
a.Xy( "itemother2" , c.yQ( transactionItemPosition ) , itemsPosition );
if ( ! StringHelper2.No( c.yH( transactionItemPosition ) ) )
{
a.Xy( "itemmarkuprate" , c.yH( transactionItemPosition ) , itemsPosition );
}
if ( ! StringHelper2.No( c.ya( transactionItemPosition ) ) )
{
a.Xy( "itemmarkupratepercent" , c.ya( transactionItemPosition ) , itemsPosition );
}
a.Xy( "iteminventorysiteid" , c.QI( "LineItems[" + transactionItemPosition + "].InventorySiteId" ) , itemsPosition );
a.Xy( "iteminventorysitename" , c.QI( "LineItems[" + transactionItemPosition + "].InventorySiteName" ) , itemsPosition );
a.Xy( "ItemUOMSetListID" , c.QI( "LineItems.OverrideUOMSetId[" + transactionItemPosition + "]" ) , itemsPosition );
a.Xy( "ItemUOMSetFullName" , c.QI( "LineItems.OverrideUOMSetName[" + transactionItemPosition + "]" ) , itemsPosition );
a.Xy("itemlinenumber", "" + (itemlinenumber++), itemsPosition);
// A line with a group name is loaded into a LineItemRecord. The group header is written first, as
// its own row in single-row mode. Each child line in the record follows at the next position.
string groupName = c.yM( transactionItemPosition );
if ( !StringHelper2.No( groupName ) )
{
LineItemRecord group = new LineItemRecord();
group.B( 2 );
group.Ju( c.wH() );
group.Ja( c.aw( transactionItemPosition ) );
if ( ! StringHelper2.No( group.u() ) )
{
a.Xy( "itemamount" , group.u() , itemsPosition );
}
a.Xy( "itemcustomfields" , g( a , c.aw( transactionItemPosition ) , true , a.DZ( "customFieldMode" ) ) , itemsPosition );
if ( singleRow )
{
WriteTransactionFields(a, c, fields);
a.yw("rows@next", nextRows);
a.FI();
}
for ( int itemGroupItemPosition = 0 ; itemGroupItemPosition < group.f() ; itemGroupItemPosition++ )
{
if ( singleRow )
{
itemsPosition = 0;
}
else
{
itemsPosition++;
}
if ( ! StringHelper2.No( group.q( itemGroupItemPosition ) ) )
{
a.Xy( "itemamount" , group.q( itemGroupItemPosition ) , itemsPosition );
}
a.Xy( "itemid" , group.JY( itemGroupItemPosition ) , itemsPosition );
a.Xy( "itemlineid" , group.JG( itemGroupItemPosition ) , itemsPosition );
a.Xy( "itemname" , group.JB( itemGroupItemPosition ) , itemsPosition );
a.Xy( "itemgroup" , group.A( ) , itemsPosition );
a.Xy( "itemgroupid" , group.l() , itemsPosition );
a.Xy( "itemunitofmeasure" , group.Ji( itemGroupItemPosition ) , itemsPosition );
if ( ! StringHelper2.No( group.JP( itemGroupItemPosition ) ) )
{
a.Xy( "itemratepercent" , group.JP( itemGroupItemPosition ) , itemsPosition );
}
a.Xy( "itemclass" , group.u( itemGroupItemPosition ) , itemsPosition );
a.Xy( "itemclassid" , group.i( itemGroupItemPosition ) , itemsPosition );
a.Xy( "itemservicedate" , group.Jw( itemGroupItemPosition ) , itemsPosition );
a.Xy( "itemdescription" , group.JJ( itemGroupItemPosition ) , itemsPosition );
if ( ! StringHelper2.No( group.Jr( itemGroupItemPosition ) ) )
{
a.Xy( "itemquantity" , group.Jr( itemGroupItemPosition ) , itemsPosition );
}
rate = group.Jq( itemGroupItemPosition );
if ( !StringHelper2.No( rate ) && rate.EndsWith( "%" ))
{
rate = StringHelper.g( rate , 0 , rate.Length - 1 );
}
a.Xy( "itemrate" , rate , itemsPosition );
a.Xy( "itemtaxcode" , group.JF( itemGroupItemPosition ) , itemsPosition );
a.Xy( "itemtaxcodeid" , group.JH( itemGroupItemPosition ) , itemsPosition );
a.Xy( "itemother1" , group.Jk( itemGroupItemPosition ) , itemsPosition );
a.Xy( "itemother2" , group.Jv( itemGroupItemPosition ) , itemsPosition );
// Group children always get empty markup rate outputs, and their itemrate is written even when
// empty.
a.Xy( "itemmarkuprate" , "" , itemsPosition );
a.Xy( "itemmarkupratepercent" , "" , itemsPosition );
a.Xy( "itemcustomfields" , this.l( a , group.x( itemGroupItemPosition ) ) , itemsPosition );
a.Xy( "ItemIsGetPrintItemsInGroup" , "" + group.t() , itemsPosition );
a.Xy("itemlinenumber", "" + (itemlinenumber++), itemsPosition);
if ( singleRow )
{
WriteTransactionFields(a, c, fields);
a.yw("rows@next", nextRows);
a.FI();
}
}
}
else
{
// A plain line gets custom fields from this.l and writes itemamount only when aF returns a value.
a.Xy( "itemcustomfields" , this.l( a , c.aw( transactionItemPosition ) ) , itemsPosition );
if ( !StringHelper2.No( c.aF( transactionItemPosition ) ) )
{
a.Xy( "itemamount" , c.aF( transactionItemPosition ) , itemsPosition );
}
if ( singleRow )
{
WriteTransactionFields(a, c, fields);
a.yw("rows@next", nextRows);
a.FI();
}
}
}
}
public EstimateAdapter()
{
}
/// <summary>
/// Builds OutputSchema once per type. The billing and shipping groups come from
/// BaseRequestBuilder.t, and further shared descriptors come from gin and H. The entries listed
/// here include the customFieldMode input, which WriteLineItems reads for group lines.
/// </summary>
static EstimateAdapter()
{
OutputSchema =
"<output name=referencenumber                desc='Transaction reference number.'/>" +
"<output name=id                       desc='Transaction ID.'/>" +
"<output name=customername             desc='Customer name this transaction is recorded under.'/>" +
"<output name=customerid               desc='Customer name this transaction is recorded under.'/>" +
"<output name=date                     desc='Transaction date.'/>" +
"<output name=memo                     desc='Memo regarding this transaction.'/>" +
"<output name=totalamount              desc='Total amount for this transaction.'/>" +
"<output name=message                  desc='Message to customer.'/>" +
"<output name=messageid                desc='Message to customer.'/>" +
"<output name=salesrep             desc='Reference to (initials of) sales rep.'/>" +
"<output name=salesrepid               desc='Reference to (initials of) sales rep.'/>" +
"<output name=class                    desc='A reference to the class of transaction.'/>" +
"<output name=classid                  desc='A reference to the class of transaction.'/>" +
"<output name=fob                      desc='Freight on board.'/>" +
"<output name=other                    desc='Other field for any extra data on the estimate.'/>" +
BaseRequestBuilder.t("billing", "Estimate", "billing ") +
BaseRequestBuilder.t("shipping", "Estimate", "shipping ") +
"<output name=subtotal                 desc='Gross subtotal. This does not include tax/amount already paid.'/>" +
"<output name=tax                      desc='Total sales tax applied to this transaction.'/>" +
"<output name=taxitem                 desc='The agency or group sales tax is paid to.'/>" +
"<output name=taxitemid               desc='The agency or group sales tax is paid to.'/>" +
"<output name=exchangerate             desc='Indicates the exchange rate for the transaction.'/>" +
"<output name=taxpercent               desc='Percentage charged for sales tax.'/>" +
"<output name=itemcount               desc='The count of line items.'/>" +
"<output name=itemid#                 desc='The item identifier.'/>" +
"<output name=itemlineid#             desc='The line id of the item. This lineId can be used to update this item.'/>" +
"<output name=itemunitofmeasure#      desc='Unit of measure describing the Quantity.'/>" +
"<output name=itemclass#              desc='Reference to the class of the item.'/>" +
"<output name=itemclassid#            desc='Reference to the class of the item.'/>" +
"<output name=itemservicedate#        desc='For Items that represent a service, ServiceDate refers to the date of service.'/>" +
"<output name=itemoverrideaccount#    desc='An account which will override the default account for the line item.'/>" +
"<output name=itemoverrideaccountid#  desc='An account which will override the default account for the line item.'/>" +
"<output name=itemratepercent#        desc='A markup or discount percentage. If RatePercent is specified instead of Rate, then this line item represents a percentage markup or discount, to be applied to the previous Item or Item group.'/>" +
"<output name=itemname#               desc='The item name.'/>" +
"<output name=itemid#                 desc='The item name.'/>" +
"<output name=itemgroup#              desc='Item group name. Reference to a group of line items this item is part of.'/>" +
"<output name=itemgroupid#            desc='Item group name. Reference to a group of line items this item is part of.'/>" +
"<output name=itemdescription#        desc='A description of the item.'/>" +
"<output name=itemquantity#           desc='The quantity of the Item or ItemGroup specified in this line.'/>" +
"<output name=itemrate#               desc='The unit rate charged for this item.'/>" +
"<output name=itemtaxcode#            desc='Sales tax information for this item (taxable or non-taxable).'/>" +
"<output name=itemtaxcodeid#          desc='Sales tax information for this item (taxable or non-taxable).'/>" +
"<output name=itemamount#             desc='Total amount for this item.'/>" +
"<output name=itemmarkuprate#         desc='Item markup rate, to be applied over the base purchase cost.'/>" +
"<output name=itemmarkupratepercent#  desc='Item markup rate, to be applied over the base purchase cost.'/>" +
"<output name=itemother1#             desc='Standard QuickBooks Custom Field available for transaction line items.'/>" +
"<output name=itemother2#             desc='Standard QuickBooks Custom Field available for transaction line items.'/>" +
"<output name=iteminventorysiteid#    desc='The inventory site id of this item. This needs QBXML version at least 10.0.'/>" +
"<output name=iteminventorysitename#  desc='The inventory site name of this item. This needs QBXML version at least 10.0.'/>" +
BaseRequestBuilder.gin +
"<output name=transactionid#                   desc='ID of a linked transaction.'/>" +
"<output name=transactiontype#                 desc='Type of a linked transaction.'/>" +
"<output name=transactionreferencenumber#            desc='Reference number of a linked transaction.'/>" +
"<output name=transactionlinktype#             desc='Indicates the nature of a link between the transactions (based on amount value or quantity).'/>" +
"<output name=transactionamount#               desc='Amount of a linked transaction.'/>" +
"<output name=transactiondate#                 desc='Date of a linked transaction.'/>" +
"<output name=template                 desc='Template used by this transaction.'/>" +
"<output name=templateid               desc='Template used by this transaction.'/>" +
"<output name=isactive                 desc='Whether or not the estimate is active.'/>" +
"<output name=istobeemailed            desc='Whether or not this email is to be emailed.'/>" +
"<output name=istaxincluded            desc='Determines if tax is included in the transaction amount. Only available in international editions of QuickBooks.'/>" +
"<output name=ponumber                 desc='The purchase order number.'/>" +
"<output name=terms                    desc='A reference to terms of payment, predefined within QuickBooks.'/>" +
"<output name=termsid                  desc='A reference to terms of payment, predefined within QuickBooks.'/>" +
"<output name=duedate                  desc='Date when credit is due.'/>" +
"<output name=customersalestaxname     desc='Name of the sales tax associated with the customer.'/>" +
"<output name=customersalestaxid       desc='Id of the sales tax associated with the customer.'/>" +
"<output name=timecreated              desc='The time the estimate was created.'/>" +
"<output name=timemodified             desc='The time the estimate was modified.'/>" +
"<output name=txnnumber                desc='The transaction number.'/>" +
"<output name=editsequence             desc='An identifier for this copy of the object, used for versioning.'/>" +
"<input name=customFieldMode           desc='What format custom fields should be in. Specify either XML or JSON.' default='XML'/>" +
BaseRequestBuilder.H;
}}
}
