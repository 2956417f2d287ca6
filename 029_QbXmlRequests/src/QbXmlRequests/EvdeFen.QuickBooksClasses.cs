/*
 * Models credit-memo transactions for qbXML requests in three layers: TransactionBase creates the
 * shared header fields, ArTransactionBase adds customer and receivable fields, and CreditMemo adds
 * totals and line lists, then places every field into a 43-slot FieldTable. The CreditMemo
 * constructor stores a QbSession if one is passed and then calls InitializeFields. Its override
 * and ArTransactionBase's call their base first, so later steps can use fields that already exist.
 * Named get and set requests go through ResolveQueryValue, where each level handles its own names
 * and passes the rest up. Two list containers build repeated ShipToAddress and AdditionalNotes
 * elements and skip entries that are empty or unset.
 */
using System;

namespace QbXmlRequests
{
internal abstract class TransactionBase:ExpenseLineTransaction
{
internal StringField TxnId;
internal IntField TransactionNumber;
internal StringField TimeCreated;
internal StringField TimeModified;
internal StringField EditSequence;
internal ReferenceField CustomerRef;
internal StringField RefNumber;
internal DateField TransactionDate;
internal DateField ShipDate;
internal DateField DueDate;
internal Address ShippingAddress;
internal Address BillingAddress;
internal ReferenceField ShipMethod;
internal AmountField Subtotal;
internal ReferenceField TaxItem;
internal AmountField SalesTaxTotal;
internal StringField Memo;
internal ReferenceField CustomerMessage;
internal BooleanField IsToBePrinted;
internal ReferenceField SalesRep;
internal ReferenceField CustomerSalesTax;
internal RateField SalesTaxPercentage;
internal StringField Fob;
internal ReferenceField Class;
internal Address BillingAddressBlock;
internal Address ShippingAddressBlock;
internal BooleanField IsToBeEmailed;
internal BooleanField IsTaxIncluded;
internal StringField Other;
internal ReferenceField Currency;
public TransactionBase(object aa)
:base(aa)
{
}
/// <summary>
/// CustomerRef is not created here; ArTransactionBase assigns it right after calling this method.
/// Every SetMinVersion, MarkValidated and SetFilterMode call below needs its field to exist
/// already, so those calls must stay after the constructors.
/// </summary>
protected internal override void InitializeFields()
{
TxnId=new StringField(this,"","Id","TxnID",2,0,2);
TimeCreated=new StringField(this,"","TimeCreated","TimeCreated",2,2,0);
TimeModified=new StringField(this,"","TimeModified","TimeModified",2,2,0);
EditSequence=new StringField(this,"","EditSequence","EditSequence",2,0,2,16);
TransactionNumber=new IntField(this,0,"TransactionNumber","TxnNumber",2,2,0);
RefNumber=new StringField(this,"","RefNumber","RefNumber",1,1,2,20);
TransactionDate=new DateField(this,"","TransactionDate","TxnDate",1,1,2);
ShipDate=new DateField(this,"","ShipDate","ShipDate",1,1,2);
DueDate=new DateField(this,"","DueDate","DueDate",1,1,2);
ShippingAddress=new Address(this,"","ShippingAddress","ShipAddress",1,1,2);
BillingAddress=new Address(this,"","BillingAddress","BillAddress",1,1,2);
ShipMethod=new ReferenceField(this,"","ShipMethod","ShipMethodRef",1,1,2);
Subtotal=new AmountField(this,"","Subtotal","Subtotal",2,2,0);
SalesTaxTotal=new AmountField(this,"","SalesTaxTotal","SalesTaxTotal",2,2,0);
TaxItem=new ReferenceField(this,"","TaxItem","ItemSalesTaxRef",1,1,2);
Memo=new StringField(this,"","Memo","Memo",1,1,2,4095);
CustomerMessage=new ReferenceField(this,"","CustomerMessage","CustomerMsgRef",1,1,2);
IsToBePrinted=new BooleanField(this,false,"IsToBePrinted","IsToBePrinted",1,1,2);
IsToBeEmailed=new BooleanField(this,false,"IsToBeEmailed","IsToBeEmailed",1,1,2);
IsTaxIncluded=new BooleanField(this,false,"IsTaxIncluded","IsTaxIncluded",1,1,2);
SalesRep=new ReferenceField(this,"","SalesRep","SalesRepRef",1,1,2);
CustomerSalesTax=new ReferenceField(this,"","CustomerSalesTax","CustomerSalesTaxCodeRef",1,1,2);
SalesTaxPercentage=new RateField(this,"","SalesTaxPercentage","SalesTaxPercentage",2,2,2);
Fob=new StringField(this,"","FOB","FOB",1,1,2,13);
Class=new ReferenceField(this,"","Class","ClassRef",1,1,2);
// Tax1Total, Tax2Total and the two exchange-rate fields are declared on the base type, but their
// objects are created here.
Tax1Total=new AmountField(this,"","Tax1Total","Tax1Total",1,1,2);
Tax2Total=new AmountField(this,"","Tax2Total","Tax2Total",1,1,2);
// ExchangeRateText and ExchangeRateDecimal map to the same ExchangeRate element and differ only in
// the version settings applied below: the text form gets CA2.0 and CA3.0, and the decimal form
// gets 8.0.
ExchangeRateText=new StringField(this,"","ExchangeRate","ExchangeRate",1,1,2);
ExchangeRateDecimal=new RateField(this,"","ExchangeRate","ExchangeRate",1,1,2);
Currency=new ReferenceField(this,"","Currency","CurrencyRef",2,2,0);
ShippingAddressBlock=new Address(this,"","ShippingAddressBlock","ShipAddressBlock",2,2,2);
BillingAddressBlock=new Address(this,"","BillingAddressBlock","BillAddressBlock",2,2,2);
Other=new StringField(this,"","Other","Other",2,2,0);
ExchangeRateDecimal.SetMinVersion("8.0");
((RequestField)ShippingAddressBlock).SetMinVersion("6.0");
((RequestField)BillingAddressBlock).SetMinVersion("6.0");
IsToBeEmailed.SetMinVersion("6.0");
IsTaxIncluded.SetMinVersion("6.0");
Other.SetMinVersion("6.0");
Tax1Total.SetMinVersion("CA2.0");
Tax2Total.SetMinVersion("CA2.0");
ExchangeRateText.SetMinVersion("CA2.0");
Currency.SetMinVersion("8.0");
// These three fields get both a minimum version and a supported version, so they carry two version
// bounds instead of one.
Tax1Total.SetSupportedVersion("CA3.0");
Tax2Total.SetSupportedVersion("CA3.0");
ExchangeRateText.SetSupportedVersion("CA3.0");
IsToBeEmailed.MarkValidated();
IsTaxIncluded.MarkValidated();
Currency.MarkValidated();
CustomerSalesTax.SetFilterMode("CustomerTaxCodeRef");
TaxItem.SetFilterMode("EXCLUDE");
SalesTaxTotal.SetFilterMode("EXCLUDE");
SalesTaxPercentage.SetFilterMode("EXCLUDE");
}
public string GetTxnId()
{
string aa=TxnId.GetText();
return aa;
}
public string GetCustomerListId()
{
string aa=CustomerRef.GetListId();
return aa;
}
public string GetCustomerFullName()
{
string aa=CustomerRef.GetFullName();
return aa;
}
public string GetRefNumber()
{
string aa=RefNumber.GetText();
return aa;
}
public string GetTransactionDate()
{
string aa=TransactionDate.GetText();
return aa;
}
public string GetShipDate()
{
string aa=ShipDate.GetText();
return aa;
}
public string GetShipMethodListId()
{
string aa=ShipMethod.GetListId();
return aa;
}
public string GetShipMethodFullName()
{
string aa=ShipMethod.GetFullName();
return aa;
}
public string GetDueDate()
{
string aa=DueDate.GetText();
return aa;
}
public string GetShippingAddress()
{
string aa=ShippingAddress.BuildBody();
return aa;
}
public string GetBillingAddress()
{
string aa=BillingAddress.BuildBody();
return aa;
}
public string GetSubtotal()
{
string aa=Subtotal.GetAmountText();
return aa;
}
public string GetTaxItemListId()
{
string aa=TaxItem.GetListId();
return aa;
}
public string GetTaxItemFullName()
{
string aa=TaxItem.GetFullName();
return aa;
}
public string GetSalesTaxTotal()
{
string aa=SalesTaxTotal.GetAmountText();
return aa;
}
public string GetMemo()
{
string aa=Memo.GetText();
return aa;
}
public string GetCustomerMessageListId()
{
string aa=CustomerMessage.GetListId();
return aa;
}
public string GetCustomerMessageFullName()
{
string aa=CustomerMessage.GetFullName();
return aa;
}
public bool GetIsToBePrinted()
{
bool aa=IsToBePrinted.GetBool();
return aa;
}
public bool GetIsToBeEmailed()
{
bool aa=IsToBeEmailed.GetBool();
return aa;
}
public string GetSalesRepListId()
{
string aa=SalesRep.GetListId();
return aa;
}
public string GetSalesRepFullName()
{
string aa=SalesRep.GetFullName();
return aa;
}
public void SetCustomerFullName(string aa)
{
CustomerRef.SetFullName(aa);
}
public void SetCustomerListId(string aa)
{
CustomerRef.SetListId(aa);
}
public void SetRefNumber(string aa)
{
RefNumber.SetText(aa);
}
public void SetTransactionDate(string aa)
{
TransactionDate.SetText(aa);
}
public void SetShipDate(string aa)
{
ShipDate.SetText(aa);
}
public void SetShipMethodFullName(string aa)
{
ShipMethod.SetFullName(aa);
}
public void SetShipMethodListId(string aa)
{
ShipMethod.SetListId(aa);
}
public void SetDueDate(string aa)
{
DueDate.SetText(aa);
}
public void SetShippingAddress(string aa)
{
ShippingAddress.SetAddressText(aa);
}
public void SetBillingAddress(string aa)
{
BillingAddress.SetAddressText(aa);
}
public void SetTaxItemListId(string aa)
{
TaxItem.SetFullName(aa);
}
public void SetTaxItemFullName(string aa)
{
TaxItem.SetListId(aa);
}
public void SetMemo(string aa)
{
Memo.SetText(aa);
}
public void SetCustomerMessageListId(string aa)
{
CustomerMessage.SetFullName(aa);
}
public void SetIsToBePrinted(bool aa)
{
IsToBePrinted.SetBool(aa);
}
public void SetIsToBeEmailed(bool aa)
{
IsToBeEmailed.SetBool(aa);
}
public void SetCustomerMessageFullName(string aa)
{
CustomerMessage.SetListId(aa);
}
public void SetSalesRepListId(string aa)
{
SalesRep.SetFullName(aa);
}
public void SetSalesRepFullName(string aa)
{
SalesRep.SetListId(aa);
}
/// <summary>
/// A request is handled by the branch whose name matches. A get returns "True" or "False", and a
/// set stores the request's bool and returns an empty string. Any other name goes to the base
/// implementation, whose result is returned unchanged.
/// </summary>
protected internal override string ResolveQueryValue(ConfigReader aa)
{
if(aa.IsName("IsToBeEmailed"))
{
if(aa.IsGetRequest())
{
return GetIsToBeEmailed()?"True":"False";
}
SetIsToBeEmailed(aa.GetBoolValue());
}
else if(aa.IsName("TaxItem.AlteredByUser"))
{
if(aa.IsGetRequest())
{
// Unlike the IsToBeEmailed branch, this one does not read a stored bool; its answer comes from
// TaxItem.IsEmpty.
return TaxItem.IsEmpty()?"True":"False";
}
// The bool from the request goes to SetDefaultSet on the tax item reference, not to a separate
// flag.
TaxItem.SetDefaultSet(aa.GetBoolValue());
}
else
{
return base.ResolveQueryValue(aa);
}
return "";
}
}

internal abstract class ArTransactionBase:TransactionBase
{
internal ReferenceField ArAccount;
internal StringField PoNumber;
internal ReferenceField Terms;
internal BooleanField IsPending;
public ArTransactionBase(object aa)
:base(aa)
{
}
/// <summary>
/// base.InitializeFields must run first. The CreditMemo override replaces FieldTable after this and
/// slots in the fields created at both levels.
/// </summary>
protected internal override void InitializeFields()
{
base.InitializeFields();
// This is the only place CustomerRef is created, so the customer getters and setters in
// TransactionBase work only on objects that went through this override.
CustomerRef=new ReferenceField(this,"","Customer","CustomerRef",0,1,2);
ArAccount=new ReferenceField(this,"","ARAccount","ARAccountRef",1,1,2);
PoNumber=new StringField(this,"","PONumber","PONumber",1,1,2,25);
Terms=new ReferenceField(this,"","Terms","TermsRef",1,1,2);
IsPending=new BooleanField(this,false,"IsPending","IsPending",1,1,2);
}
public string GetArAccountListId()
{
string aa=ArAccount.GetListId();
return aa;
}
public string GetArAccountFullName()
{
string aa=ArAccount.GetFullName();
return aa;
}
public string GetPoNumber()
{
string aa=PoNumber.GetText();
return aa;
}
public string GetTermsFullName()
{
string aa=Terms.GetFullName();
return aa;
}
public string GetTermsListId()
{
string aa=Terms.GetListId();
return aa;
}
public bool GetIsPending()
{
bool aa=IsPending.GetBool();
return aa;
}
public void SetTaxItemFullName(string aa)
{
ArAccount.SetFullName(aa);
}
public void SetArAccountListId(string aa)
{
ArAccount.SetListId(aa);
}
public void SetCustomerListId(string aa)
{
PoNumber.SetText(aa);
}
public void SetTaxItemListId(string aa)
{
Terms.SetListId(aa);
}
public void SetCustomerFullName(string aa)
{
Terms.SetFullName(aa);
}
public void SetIncludeLineItems(bool aa)
{
IsPending.SetBool(aa);
}
}

internal sealed class CreditMemo:ArTransactionBase
{
internal AmountField TotalAmount;
internal AmountField CreditRemaining;
internal TransactionLineList CreditMemoLines;
internal override string GetEntityName()
{
string aa="CreditMemo";
return aa;
}
internal override int LineGroupIndex()
{
int aa=34;
return aa;
}
internal override int PrimaryChildIndex()
{
int aa=-1;
return aa;
}
protected internal override void InitializeFields()
{
base.InitializeFields();
// The table is rebuilt at exactly 43 slots, and the assignments below fill each index from 0 to 42
// exactly once. A new field needs both a larger size here and its own unused index.
FieldTable=new RequestField[43];
FieldTableSize=43;
TotalAmount=new AmountField(this,"","TotalAmount","TotalAmount",2,2,0);
CreditRemaining=new AmountField(this,"","CreditRemaining","CreditRemaining",2,2,0);
AccountRef=new ReferenceField(this,"","Template","TemplateRef",1,1,2);
// ChildLines holds the LinkedTxn entries that GetLinkedTxns returns and fills table slot 35.
ChildLines=new TextItemList(this,"LinkedTxn","","LinkedTxn","",2,2,0);
CreditMemoLines=new TransactionLineList(this,"CreditMemoLine","CreditMemoLineGroup","CreditMemoLineRet","CreditMemoLineGroupRet",1,1,2);
AccountRef.SetMinVersion("3.0");
FieldTable[0]=TxnId;
FieldTable[1]=TimeCreated;
FieldTable[2]=TimeModified;
FieldTable[3]=EditSequence;
FieldTable[4]=TransactionNumber;
FieldTable[5]=CustomerRef;
FieldTable[7]=ArAccount;
FieldTable[10]=RefNumber;
FieldTable[9]=TransactionDate;
FieldTable[19]=ShipDate;
FieldTable[16]=DueDate;
// Slot 34 matches the value returned by LineGroupIndex, so the credit-memo line list is the field
// at the line-group position.
FieldTable[34]=CreditMemoLines;
FieldTable[12]=ShippingAddress;
FieldTable[11]=BillingAddress;
FieldTable[20]=ShipMethod;
FieldTable[21]=Subtotal;
FieldTable[22]=TaxItem;
FieldTable[24]=SalesTaxTotal;
FieldTable[25]=TotalAmount;
FieldTable[26]=Memo;
FieldTable[27]=CustomerMessage;
FieldTable[28]=IsToBePrinted;
FieldTable[29]=IsToBeEmailed;
FieldTable[30]=IsTaxIncluded;
FieldTable[17]=SalesRep;
FieldTable[13]=IsPending;
FieldTable[14]=PoNumber;
FieldTable[15]=Terms;
FieldTable[31]=CustomerSalesTax;
FieldTable[32]=Other;
FieldTable[23]=SalesTaxPercentage;
FieldTable[18]=Fob;
FieldTable[6]=Class;
FieldTable[35]=ChildLines;
FieldTable[36]=Tax1Total;
FieldTable[37]=Tax2Total;
FieldTable[38]=ExchangeRateText;
FieldTable[8]=AccountRef;
FieldTable[39]=CreditRemaining;
FieldTable[40]=Currency;
FieldTable[41]=BillingAddressBlock;
FieldTable[42]=ShippingAddressBlock;
FieldTable[33]=ExchangeRateDecimal;
}
/// <summary>
/// The transaction is built with the second argument. The first is kept as Session only when it is
/// a QbSession; any other value, including null, leaves Session untouched. InitializeFields runs
/// last, so the session is set before any field is created.
/// </summary>
public CreditMemo(object aa,object ab)
:base(ab)
{
if(aa is QbSession){
Session=(QbSession)aa;
}
InitializeFields();
}
public string GetTotalAmount()
{
string aa=TotalAmount.GetAmountText();
return aa;
}
public override ObjectList GetLineItems()
{
ObjectList aa=CreditMemoLines.GetAdditionalNoteCount();
return aa;
}
public ObjectList GetLinkedTxns()
{
ObjectList aa=ChildLines.GetAdditionalNoteCount();
return aa;
}
protected internal override void ValidateModify()
{
// Modify requests are refused with error 752 when the negotiated version is below 3.0, for example
// 2.1.
bool aa=IsVersionAtLeast("3.0");
if(!aa){
throw new QbRequestException(752,"QBXMLVersion must be 3.0 or higher to modify Credit Memos.");
}
}
/// <summary>
/// Each LineItems name reads the line index from the request and casts the item at that index to
/// CreditMemoLine, which throws InvalidCastException if the item has another type. As in the base,
/// a set returns an empty string and unknown names go up to TransactionBase.
/// </summary>
protected internal override string ResolveQueryValue(ConfigReader aa)
{
int ab;
if(aa.IsName("LineItems.InventorySiteId"))
{
ab=aa.GetIndex();
if(aa.IsGetRequest())
{
return ((CreditMemoLine)CreditMemoLines.GetAdditionalNoteCount().GetItem(ab)).GetInventorySiteListId();
}
((CreditMemoLine)CreditMemoLines.GetAdditionalNoteCount().GetItem(ab)).SetInventorySiteListId(aa.GetStringValue());
}
else if(aa.IsName("LineItems.InventorySiteName"))
{
ab=aa.GetIndex();
if(aa.IsGetRequest())
{
return ((CreditMemoLine)CreditMemoLines.GetAdditionalNoteCount().GetItem(ab)).MarkDirty();
}
((CreditMemoLine)CreditMemoLines.GetAdditionalNoteCount().GetItem(ab)).SetInventorySiteFullName(aa.GetStringValue());
}
else if(aa.IsName("LineItems.SerialNumber"))
{
ab=aa.GetIndex();
if(aa.IsGetRequest())
{
return ((CreditMemoLine)CreditMemoLines.GetAdditionalNoteCount().GetItem(ab)).SerialNumberText();
}
((CreditMemoLine)CreditMemoLines.GetAdditionalNoteCount().GetItem(ab)).SetSerialNumber(aa.GetStringValue());
}
else if(aa.IsName("LineItems.LotNumber"))
{
ab=aa.GetIndex();
if(aa.IsGetRequest())
{
return ((CreditMemoLine)CreditMemoLines.GetAdditionalNoteCount().GetItem(ab)).LotNumberText();
}
((CreditMemoLine)CreditMemoLines.GetAdditionalNoteCount().GetItem(ab)).SetLotNumber(aa.GetStringValue());
}
else if(aa.IsName("LineItems.OverrideUOMSetName"))
{
ab=aa.GetIndex();
if(aa.IsGetRequest())
{
return ((CreditMemoLine)CreditMemoLines.GetAdditionalNoteCount().GetItem(ab)).IsOwnerFlagged();
}
((CreditMemoLine)CreditMemoLines.GetAdditionalNoteCount().GetItem(ab)).SetTxnType(aa.GetStringValue());
}
else if(aa.IsName("LineItems.OverrideUOMSetId"))
{
ab=aa.GetIndex();
if(aa.IsGetRequest())
{
return ((CreditMemoLine)CreditMemoLines.GetAdditionalNoteCount().GetItem(ab)).GetCategory();
}
((CreditMemoLine)CreditMemoLines.GetAdditionalNoteCount().GetItem(ab)).SetParentPrefix(aa.GetStringValue());
}
else
{
return base.ResolveQueryValue(aa);
}
return "";
}
}

internal sealed class CreditMemoLine:ServiceLineItem
{
public CreditMemoLine()
{
// The three numbers passed here are the same ones used for the CreditMemoLines list in CreditMemo.
Configure("CreditMemoLine",1,1,2);
}
public CreditMemoLine(string g)
:this()
{
// The given text is applied as the line's value and also kept in fallbackText.
SetValue(g);
fallbackText=g;
}
protected internal override void OnInitialize()
{
// The base setup runs before the prefix and element names below are assigned.
base.OnInitialize();
SetPrefix("CreditMemoLine");
((AddModField)this).SetExtraVersion("CreditMemoLineGroup");
SetValueText("CreditMemoLineRet");
((AddModField)this).SetParentPrefix("CreditMemoLineGroupRet");
}
}

internal sealed class ShipToAddressList:LineContainer
{
internal ShipToAddressList(object j,string y,string z,string aa,string ab,int ac,int ad,int ae)
:base(j,y,z,aa,ab,ac,ad,ae)
{
}
/// <summary>
/// The list is created lazily on the first added line. Each new address is tagged with version 12.0
/// as both its minimum and its extra version, then parsed from the given text with the false flag.
/// </summary>
public override void AddLine(string j)
{
Address y;
if(Lines==null){
Lines=new ObjectList();
}
y=new Address(GetOwner(),"","ShipToAddress","ShipToAddress",1,1,2);
((RequestField)y).SetMinVersion("12.0");
((RequestField)y).SetExtraVersion("12.0");
y.LoadFromText(j,false);
Lines.Add(y);
}
/// <summary>
/// Null Lines yields an empty string. Addresses for which HasAnyValue is false are left out, so
/// blank entries from SetShipToAddressCount produce no XML.
/// </summary>
internal override string BuildXml()
{
if(Lines==null){
return "";
}
string j="";
for(int y=0;y<Lines.GetCount();y++)
{
Address z=(Address)Lines.ItemAt(y);
if(z.HasAnyValue()){
j+=z.BuildXml();
}
}
return j;
}
/// <summary>
/// This returns the current number of address lines. It dereferences Lines, so it throws
/// NullReferenceException before the first AddLine.
/// </summary>
public int MarkValidated()
{
int j=Lines.GetCount();
return j;
}
/// <summary>
/// The target count is compared with the current count. With 5 lines, a target of 3 gives -2 and
/// trims to 3, while a target of 7 gives 2 and appends two blank 12.0 addresses. Lines must already
/// exist.
/// </summary>
public void SetShipToAddressCount(int j)
{
int y=j-this.MarkValidated();
Address z;
if(y<0){
Lines.TrimTo(j);
}else
{
for(;y>0;y--)
{
z=new Address(GetOwner(),"","ShipToAddress","ShipToAddress",1,1,2);
((RequestField)z).SetMinVersion("12.0");
((RequestField)z).SetExtraVersion("12.0");
Lines.Add(z);
}
}
}
}

internal sealed class AdditionalNote:AddModField,System.ICloneable
{
private IntField noteId;
private DateField noteDate;
private StringField noteText;
public AdditionalNote()
:this(null,"AdditionalNotes","AdditionalNotes",1,1,2)
{
}
public AdditionalNote(object z,string aa,string ab,int ac,int ad,int ae)
:base(z,aa,ab,ac,ad,ae)
{
Configure("AdditionalNotes",1,1,2);
SetPrefix("AdditionalNotes");
}
public object Clone()
{
// MemberwiseClone is shallow, so the copy shares the noteId, noteDate and noteText objects with
// the original.
object z=MemberwiseClone();
return z;
}
protected internal override void OnInitialize()
{
// The note id starts at -1, which the XML builders below treat as having no id. All three fields
// are created with a null owner.
noteId=new IntField(null,-1,"NoteID","NoteID",2,0,2);
noteDate=new DateField(null,"","Date","Date",2,2,0);
noteText=new StringField(null,"","Note","Note",0,0,2);
FieldCount=0;
Fields=new RequestField[3];
Fields[FieldCount++]=noteId;
Fields[FieldCount++]=noteDate;
Fields[FieldCount++]=noteText;
}
public override string OpenTag()
{
string z="<AdditionalNotes>";
return z;
}
public override string CloseTag()
{
string z="</AdditionalNotes>";
return z;
}
/// <summary>
/// Each part is included only when it holds data: the id when it is not -1, and the date and text
/// when their safe XML is non-empty. A fresh note therefore yields an empty string.
/// </summary>
public string GetNoteXml()
{
string z="";
if(noteId.GetIntValue()!=-1){
z+=noteId.BuildXml();
}
if(noteDate.GetSafeXml().Length!=0){
z+=noteDate.BuildXml();
}
if(noteText.GetSafeXml().Length!=0){
z+=noteText.BuildXml();
}
return z;
}
/// <summary>
/// This returns only the NoteID element, or an empty string when the id is still -1.
/// </summary>
public string MarkDirty()
{
string z;
if(noteId.GetIntValue()!=-1){
z=noteId.BuildXml();
}else
{
z="";
}
return z;
}
}

internal sealed class AdditionalNoteList:LineContainer
{
public AdditionalNoteList(object j,string y,string z,string aa,string ab,int ac,int ad,int ae)
:base(j,y,z,aa,ab,ac,ad,ae)
{
}
public override void AddLine(string j)
{
AdditionalNote y;
if(Lines==null){
Lines=new ObjectList();
}
y=new AdditionalNote();
y.SetMinVersion("12.0");
((RequestField)y).SetExtraVersion("12.0");
y.SetValue(j);
Lines.Add(y);
}
/// <summary>
/// Only notes with isDefaultSet are written. In context 1, a note without a NoteID element gets
/// MarkDirty's output prepended, which is an empty string when its id is -1. Output not already
/// starting with an open tag is wrapped in the add tags for context 0 or the mod tags otherwise.
/// For example, a note with text only, in context 0, becomes the AdditionalNotes open tag, the note
/// and the close tag.
/// </summary>
internal override string BuildXml()
{
if(Lines==null){
return "";
}
string j="";
for(int y=0;y<Lines.GetCount();y++)
{
AdditionalNote z=(AdditionalNote)Lines.ItemAt(y);
if(z.isDefaultSet)
{
string aa=z.BuildXml();
if(currentContext==1&&aa.IndexOf("<NoteID>")<0){
aa=z.MarkDirty()+aa;
}
if(!aa.StartsWith(z.OpenTag())&&!aa.StartsWith(z.OpenModTag())){
aa=(currentContext==0?z.OpenTag():z.OpenModTag())+aa+
(currentContext==0?z.CloseTag():z.CloseModTag());
}
j+=aa;
}
}
return j;
}
/// <summary>
/// This returns the current note count. Lines must exist, or NullReferenceException is thrown.
/// </summary>
public int GetAdditionalNoteCount()
{
int j=Lines.GetCount();
return j;
}
/// <summary>
/// This works like SetShipToAddressCount. The difference from the current count decides whether to
/// trim or to append blank notes tagged 12.0. Appended notes are written by BuildXml only once
/// isDefaultSet is true for them.
/// </summary>
public void SetAdditionalNoteCount(int j)
{
int y=j-this.GetAdditionalNoteCount();
AdditionalNote z;
if(y<0){
Lines.TrimTo(j);
}else
{
for(;y>0;y--)
{
z=new AdditionalNote();
z.SetMinVersion("12.0");
((RequestField)z).SetExtraVersion("12.0");
Lines.Add(z);
}
}
}
}
}
