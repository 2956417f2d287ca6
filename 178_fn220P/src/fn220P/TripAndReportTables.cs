/*
 * Reads and writes trip, expense-report and related rows through HTTP requests and flattens nested
 * trip-booking data into table rows. Iyj runs a select: it fills request settings in G, builds the
 * URL, and picks a row handler by table name (Iyg for seats, Iyu for charges, Iyo for booking
 * segments, or itself), whose yN receives each parsed row and writes output. Iye keeps per-request
 * state (base URL, headers carrying an OAuth token, error paths) that Iyd, Iyw, IyM and Iyb set up
 * through hM before sending. IyS maps operation names to handler types and assembles the request
 * pipeline, while Iyv builds errors and remaps known messages.
 */
using System;
using System.Xml.Schema;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;
using System.Net.Security;
using System.Management;
namespace fn220P {
 /// <summary>
 /// Pairs each listed table name with one column name through k.a inside kf: the trip-booking
 /// tables with tripid, the report-detail tables with reportid, and the others with their own
 /// column.
 /// </summary>
 internal class Iyy: Iyf {
  public override void kf(){
   k.a("formfields",new string[] {"formid"});
   k.a("expensegroupconfigurationattendeetypes",new string[] {"expensegroupconfigurationid"});
   k.a("expensegroupconfigurationpaymenttypes",new string[] {"expensegroupconfigurationid"});
   k.a("expensegroupconfigurationpolicies",new string[] {"expensegroupconfigurationid"});
   k.a("expensegroupconfigurationpolicyexpensetypes",new string[] {"expensegroupconfigurationid"});
   k.a("tripbookingpassengers",new string[] {"tripid"});
   k.a("tripbookings",new string[] {"tripid"});
   k.a("tripbookingsegmentcharges",new string[] {"tripid"});
   k.a("tripbookingsegmentseats",new string[] {"tripid"});
   k.a("tripbookingsegments",new string[] {"tripid"});
   k.a("usersdetails",new string[] {"loginid"});
   k.a("reportdetails",new string[] {"reportid"});
   k.a("reportdetailsexpenseentry",new string[] {"reportid"});
   k.a("reportdetailsexpenseentryitemization",new string[] {"reportid"});
   k.a("reportdetailsexpenseentryitemizationallocation",new string[] {"reportid"});
   k.a("reportdetailsexpenseentryitemizationallocationjournalentry",new string[] {"reportid"});
   k.a("reportdetailsexpenseentryitemizationallocationvatdata",new string[] {"reportid"});
   k.a("reportdetailsexpenseentryitemizationattendee",new string[] {"reportid"});
   k.a("paymentrequestdigest",new string[] {"paymentrequestdigestid"});
   }
  }
 /// <summary>
 /// Turns the charge keys of one booking row into output rows, one per segment type and charge
 /// kind, over a fixed map of 20 column names at indexes 1..20.
 /// </summary>
 internal class Iyu: Iyx, tA {
  private kwM output;
  private string tripId;
  private ktS columns=new ktS();
  public Iyu(kwM context,string trip) {
   output=context;
   // TM(true) is set on the output row before the column map is attached below.
   output.NE().TM(true);
   tripId=trip;
   this.columns.Y("tripid",(object)1);
   this.columns.Y("bookingrecordlocator",(object)2);
   this.columns.Y("segmenttype",(object)3);
   this.columns.Y("chargetype",(object)4);
   this.columns.Y("amount",(object)5);
   this.columns.Y("allowanceamount",(object)6);
   this.columns.Y("currency",(object)7);
   this.columns.Y("description",(object)8);
   this.columns.Y("ispaid",(object)9);
   this.columns.Y("allowanceisunlimited",(object)10);
   this.columns.Y("isprimary",(object)11);
   this.columns.Y("numunits",(object)12);
   this.columns.Y("allowancenumunits",(object)13);
   this.columns.Y("perunit",(object)14);
   this.columns.Y("allowanceunit",(object)15);
   this.columns.Y("semanticscode",(object)16);
   this.columns.Y("semanticsvendortype",(object)17);
   this.columns.Y("startdatelocal",(object)18);
   this.columns.Y("vendor",(object)19);
   this.columns.Y("vendorchargecode",(object)20);
   output.NE().Tq(this.columns);}
  public void yN(kbh row){
   // These four patterns match any segment type; the matched keys only serve to fill segmentTypes
   // through r before the per-type loop.
   string[] rateKeys=row.Tu("segments_*_charges_rate*");
   string[] percentKeys=row.Tu("segments_*_charges_percent*");
   string[] fixedKeys=row.Tu("segments_*_charges_fixed*");
   string[] allowanceKeys=row.Tu("segments_*_charges_ratewithallowance*");
   Nou<string> segmentTypes=new Nou<string>();
   r(segmentTypes,rateKeys);
   r(segmentTypes,percentKeys);
   r(segmentTypes,fixedKeys);
   r(segmentTypes,allowanceKeys);
   // Keys are queried again with the segment type in the pattern, e.g. "air" gives
   // "segments_air_charges_rate*", so each AddCharge call sees only that segment's charges.
   foreach(string segmentType in segmentTypes) {
    rateKeys=row.Tu("segments_"+segmentType+"_charges_rate*");
    percentKeys=row.Tu("segments_"+segmentType+"_charges_percent*");
    fixedKeys=row.Tu("segments_"+segmentType+"_charges_fixed*");
    allowanceKeys=row.Tu("segments_"+segmentType+"_charges_ratewithallowance*");
    // Each charge kind is written as a separate row, in the order Rate, Percent, Fixed,
    // RateAllowance.
    AddCharge(row,rateKeys,segmentType,"Rate");
    AddCharge(row,percentKeys,segmentType,"Percent");
    AddCharge(row,fixedKeys,segmentType,"Fixed");
    AddCharge(row,allowanceKeys,segmentType,"RateAllowance");
    }
   }
  /// <summary>
  /// Writes nothing when keys is empty, and also when fc.UY holds for the values of all keys, so a
  /// segment without charge data of this kind adds no row.
  /// </summary>
  private void AddCharge(kbh row,string[] keys,string segmentType,string chargeType){
   if(keys.Length>0) {
    bool found=false;
    ktf values=new ktf();
    // The row is sized for the charge columns registered in the constructor, at indexes 1..20.
    values.Q(21);
    values.P((int)this.columns.W("tripid"),(object)tripId);
    values.P((int)this.columns.W("chargetype"),(object)chargeType);
    values.P((int)this.columns.W("segmenttype"),(object)fc.Uq(segmentType));
    values.P((int)this.columns.W("bookingrecordlocator"),(object)row.TD("recordlocator"));
    foreach(string key in keys) {
     // The column is the last element fc.gw returns for the key and "_", and its index comes from
     // the fixed map built in the constructor.
     string[] parts=fc.gw(key,"_");
     string column=parts[parts.Length-1];
     if(!fc.UY(row.TD(key))) {
      found=true;
      values.P((int)this.columns.W(column),(object)row.TD(key));
      }
     }
    // The column map is attached again before each row, then the values, and Nc is called last.
    if(found) {
     output.NE().Tq(this.columns);
     output.NE().Tf(values);
     output.Nc();
     }
    }
   }
  }
 /// <summary>
 /// Writes one row per segment type of a booking, taking column names and positions from the table
 /// schema instead of a fixed list.
 /// </summary>
 internal class Iyo: Iyx, tA {
  private kwM output;
  private string tripId;
  private string recordLocator;
  private bN schema;
  private ktS columns=new ktS();
  public Iyo(kwM context,string trip,bN tableSchema) {
   output=context;
   output.NE().TM(true);
   this.schema=tableSchema;
   // Each schema column is registered under its lowercased name at its schema position, so the row
   // built in AddSegment is as wide as columns.b() reports.
   for(int index=0;index<this.schema.U().Length;index++) {
    columns.Y(this.schema.Q(index).n().ToLower(),(object)index);
    }
   tripId=trip;
   }
  public void yN(kbh row){
   recordLocator=row.TD("recordLocator");
   string[] keys=row.Tu("segments_*");
   Nou<string> segmentTypes=new Nou<string>();
   r(segmentTypes,keys);
   foreach(string segmentType in segmentTypes) {
    // The segment-specific pattern is built by fc.xE from "segments_*" and the segment type, so
    // AddSegment gets only that segment's keys.
    keys=row.Tu(fc.xE("segments_*","*",segmentType+"*"));
    AddSegment(row,keys,segmentType);
    }
   }
  private void AddSegment(kbh row,string[] keys,string segmentType){
   if(keys.Length>0) {
    bool found=false;
    ktf values=new ktf();
    values.Q(columns.b());
    values.P((int)columns.W("tripid"),(object)tripId);
    values.P((int)columns.W("segmenttype"),(object)fc.Uq(segmentType));
    values.P((int)columns.W("bookingrecordlocator"),(object)recordLocator);
    foreach(string key in keys) {
     string[] parts=fc.gw(key,"_");
     string column=parts[parts.Length-1];
     bool hasColumn;
     // Any exception from schema.m is taken as "no such column", so a key naming a column the
     // schema lacks is skipped instead of failing the row.
     try {
      hasColumn=!fc.UY(this.schema.m(column));
      }
     catch(Exception) {
      hasColumn=false;
      }
     // A value is stored only when fc.UY is false for it and the column exists in the schema; one
     // stored value is enough to emit the row.
     if(!fc.UY(row.TD(key))&&hasColumn) {
      found=true;
      values.P((int)columns.W(column),(object)row.TD(key));
      }
     }
    if(found) {
     output.NE().Tq(columns);
     output.NE().Tf(values);
     output.Nc();
     }
    }
   }
  }
 /// <summary>
 /// Writes one row per seat for air, rail and travel segments, over a fixed map of 15 seat columns
 /// at indexes 1..15 with values looked up by schema column names.
 /// </summary>
 internal class Iyg: Iyx, tA {
  private kwM output;
  private string tripId;
  private string recordLocator;
  private bN schema;
  private ktS columns=new ktS();
  public Iyg(kwM context,string trip,bN tableSchema) {
   output=context;
   schema=tableSchema;
   output.NE().TM(true);
   tripId=trip;
   columns.Y("tripid",(object)1);
   columns.Y("bookingrecordlocator",(object)2);
   columns.Y("segmenttype",(object)3);
   columns.Y("passengerrph",(object)4);
   columns.Y("amenities",(object)5);
   columns.Y("berthposition",(object)6);
   columns.Y("deck",(object)7);
   columns.Y("facingforward",(object)8);
   columns.Y("farespacecomfort",(object)9);
   columns.Y("seatnumber",(object)10);
   columns.Y("seatposition",(object)11);
   columns.Y("spacetype",(object)12);
   columns.Y("status",(object)13);
   columns.Y("wagonnumber",(object)14);
   columns.Y("wagontype",(object)15);
   }
  /// <summary>
  /// The record locator is kept in a field because every AddSeat call for this row reads it.
  /// </summary>
  public void yN(kbh row){
   recordLocator=row.TD("recordLocator");
   ReadSeats(row,"segments_air_seats_airseat*","Air");
   ReadSeats(row,"segments_rail_seats_railseat*","Rail");
   ReadSeats(row,"segments_travel_seats_travelseat*","Travel");
   }
  /// <summary>
  /// Seat 0 uses the pattern with no number; numbered seats start at 1 and continue until a
  /// numbered pattern matches no key.
  /// </summary>
  private void ReadSeats(kbh row,string pattern,string segmentType){
   int index=0;
   bool more=true;
   string indexedPattern=fc.xE(pattern,"*","_*");
   while(more) {
    // Index 0 never clears more, so the loop always reaches index 1 and calls AddSeat for it
    // before finding out whether seat 1 exists.
    if(index==0) {
     string prefix=fc.xE(pattern,"*","_");
     AddSeat(row,prefix,segmentType);
     }
    else {
     indexedPattern=fc.xE(pattern,"*","_"+index+"*");
     AddSeat(row,fc.xE(indexedPattern,"*",""),segmentType);
     // With no keys for this index the loop stops; the AddSeat call just made found nothing, so it
     // committed no row.
     string[] keys=row.Tu(indexedPattern);
     more=keys.Length>0;
     }
    index++;
    }
   }
  /// <summary>
  /// Every schema column is tried under the prefix, so each lowercased schema column name must also
  /// be one of the 15 names registered in the constructor.
  /// </summary>
  private void AddSeat(kbh row,string prefix,string segmentType){
   bool found=false;
   ktf values=new ktf();
   // Size 16 gives room for indexes 0..15, matching the fixed map.
   values.Q(16);
   values.P((int)columns.W("tripid"),(object)tripId);
   values.P((int)columns.W("segmenttype"),(object)segmentType);
   values.P((int)columns.W("bookingrecordlocator"),(object)recordLocator);
   for(int index=0;index<schema.U().Length;index++) {
    string column=schema.Q(index).n().ToLower();
    bool empty=fc.UY(row.TD(prefix+column));
    if(!empty) {
     found=true;
     values.P((int)columns.W(column),(object)row.TD(prefix+column));
     }
    }
   // Values and column map are attached on every call, but Nc commits the row only when at least
   // one seat value was found.
   output.NE().Tf(values);
   output.NE().Tq(columns);
   if(found) {
    output.Nc();
    }
   }
  }
 /// <summary>
 /// Runs a select on one table, paging by next URL and handing rows either to a specialised handler
 /// or to its own yN.
 /// </summary>
 internal class Iyj: Iyx,Mj,tA {
  private bool firstRow=true;
  private string sliceColumn="";
  private string sliceValue="";
  private kuf<string,string> columnNames=new kuf<string,string>();
  private ktS constants=new ktS();
  private ktS columnMap;
  public void Ao(kwM context){
   F(context);
   // The slice column comes from querySlicerId, and its value is read back from p after the slice
   // is set.
   sliceColumn=context.fl("querySlicerId");
   p.n(sliceColumn);
   p.x(I,csq.e());
   string nextUrl=context.fl("rows@next");
   sliceValue=p.a();
   // Report-detail tables register every repeatElementXPath entry under an indexed key; other
   // tables use one path, falling back to the table-level setting, replaced by "/json" when p.m()
   // is true.
   bool isReportDetails=fc.wI(context.fl("isReportDetailsRelated"),false);
   if(isReportDetails) {
    for(int index=0;index<context.fi("other:repeatElementXPath");index++) {
     G.Ry("repeatElementXPath#",context.DR("other:repeatElementXPath",index));
     }
    }
   else {
    string xpath=context.fl("other:repeatElementXPath");
    if(fc.UY(xpath)) {
     xpath=csr.uT("other:repeatElementXPath");
     }
    xpath=(p.m()?"/json":xpath);
    G.Ry("repeatElementXPath",xpath);
    }
   Nbu[] tableColumns=M.U();
   // Columns with an other:aggregate setting are also registered in G under indexed aggregate
   // keys.
   for(int index=0;index<tableColumns.Length;index++) {
    Nbu column=tableColumns[index];
    dl.J(column,columnNames,"other:internalName");
    if(!fc.UY(column.uT("other:aggregate"))) {
     dl.c(column,G,"other:aggregate","other:aggregate#","aggregatenames#");
     }
    }
   G.Ry("requestType","GET");
   G.Ry("requestOperation","select");
   // The forms table is queried once per form code; every other table takes the next-page URL when
   // one is given, or a freshly built one.
   if(base.D.Equals("forms")) {
    QueryForms(nextUrl);
    }
   else {
    G.Ry("url",(!fc.UY(nextUrl)?nextUrl:this.BuildUrl(p.W())));
    RunQuery(context);
    }
   }
  /// <summary>
  /// PageSize 25 adds no limit parameter; any other value must lie in 1..100, e.g. 50 appends
  /// "limit=50", while 0 or 101 throws.
  /// </summary>
  private string BuildUrl(string path){
   int pageSize=fc.wM(css.gN("PageSize"),25);
   string url;
   if(pageSize==25) {
    url=base.m+path;
    }
   else {
    if(pageSize>100||pageSize<1) {
     throw Iyv.L("500","Invalid PageSize: value must be greater than zero and equal or less than 100.");
     }
    // The separator before limit is "&" or "?" depending on fc.Z for the path and "?".
    url=base.m+path+(fc.Z(path,"?",true)?"&":"?")+"limit="+pageSize;
    }
   return url;
   }
  /// <summary>
  /// Tests run in this order on purpose: "tripbookingsegmentseats" contains both "seat" and
  /// "tripbookingsegments" and must reach Iyg, and "tripbookingsegmentcharges" must reach Iyu
  /// before the segment test.
  /// </summary>
  private void RunQuery(kwM context){
   if(base.D.Contains("seat")) {
    T.hj((Mj)(new Iyc()),G,(tA)new Iyg(context,sliceValue,M));
    }
   else if(base.D.Contains("charge")) {
    T.hj((Mj)(new Iyc()),G,(tA)new Iyu(context,sliceValue));
    }
   else if(base.D.Contains("tripbookingsegments")) {
    T.hj((Mj)(new Iyc()),G,(tA)new Iyo(context,sliceValue,M));
    }
   else {
    T.hj((Mj)(new Iyc()),G,(tA)this);
    }
   }
  /// <summary>
  /// State is reset per code so that each code's first row rebuilds the constants and gets its own
  /// code column; the same nextUrl, when set, is used for every code.
  /// </summary>
  private void QueryForms(string nextUrl){
   Nou<string> codes=L();
   foreach(string code in codes) {
    sliceColumn="code";
    sliceValue=code;
    firstRow=true;
    constants=new ktS();
    G.Ry("url",(!fc.UY(nextUrl)?nextUrl:base.m+p.W()+sliceValue));
    T.hj((Mj)(new Iyc()),G,(tA)this);
    }
   }
  public void yN(kbh row){
   // The column map is built once from the first row, with the slice column and, for trip tables,
   // iscanceled appended before dl.V reads it.
   if(firstRow) {
    columnMap=(ktS)row.wA();
    dl.cL(columnMap,columnNames);
    if(!fc.UY(sliceValue)) {
     AddConstantColumn(sliceColumn,sliceValue);
     }
    if(base.D.StartsWith("trip")) {
     AddConstantColumn("iscanceled","false");
     }
    dl.V(columnMap,M,csq.b(),constants,"other:mirrortooutput");
    firstRow=false;
    }
   // For trip tables iscanceled is recomputed per row before dl.e writes the values together with
   // the constants.
   ktf values=(ktf)row.wy();
   if(base.D.StartsWith("trip")) {
    SetCanceled(values);
    }
   dl.e(columnMap,values,constants);
   T.Nc();
   }
  /// <summary>
  /// Depends on iscanceled having been added on the first row, which happens for every table whose
  /// name starts with "trip".
  /// </summary>
  private void SetCanceled(ktf values){
   string canceled="false";
   int canceledIndex=(int)columnMap.W("iscanceled");
   if(columnMap.ContainsKey("tripstatus")) {
    int statusIndex=(int)columnMap.W("tripstatus");
    // Only a tripstatus value of "2" marks the trip as canceled; any other value, or too short a
    // row, leaves "false".
    if(values.n()>=statusIndex) {
     string status=(string)values.P(statusIndex);
     if(status.Equals("2")) {
      canceled="true";
      }
     }
    }
   // The constant is overwritten per row, so each row carries its own canceled flag.
   constants.Y(canceledIndex,canceled);
   }
  /// <summary>
  /// The new column is registered at the index columnMap.b() returns, and its fixed value is kept
  /// in constants under the same index.
  /// </summary>
  private void AddConstantColumn(string name,string value){
   int index=columnMap.b();
   columnMap.Y(name,(object)index);
   constants.Y(index,value);
   }
  public string yS(){
   string result="";
   return result;
   }
  }
 /// <summary>
 /// Checks the connection with one GET on the user endpoint, reading items under /json/Items.
 /// </summary>
 internal class Iyl: Iyx, Mj {
  public void Ao(kwM context){
   t(context);
   G.Ry("url",m+"user/v1.0/user");
   G.Ry("requestType","GET");
   G.Ry("repeatElementXPath","/json/Items");
   T.DV((Mj)(new Iyc()),G);
   }
  public string yS(){
   string result="";
   return result;
   }
  }
 /// <summary>
 /// Updates one record by sending a PUT of the row data, and fails at once for tables whose
 /// other:supportsUpdate setting is not true.
 /// </summary>
 internal class IyA: Iyx,Mj,tA {
  public string yS(){
   string result=null;
   return result;
   }
  public void Ao(kwM context){
   F(context);
   p.x(csq.b(),csq.e());
   bool supportsUpdate=fc.wI(csr.uT("other:supportsUpdate"),false);
   if(!supportsUpdate) {
    throw Iyv.L("500","{0} is not supported for this table.",dl.Z(csq.e()));
    }
   G.Ry("postdata",U(p.Y(csq.b().po())));
   G.Ry("url",m+p.W());
   G.Ry("requesttype","PUT");
   G.Ry("repeatElementXPath","/json");
   T.hj((Mj)(new Iyc()),G,(tA)this);
   // When the response produced no rows and p.m() is true, a row holding only the id from p.Q() is
   // added so the caller still gets a result.
   if(C.pN()==0&&p.m()) {
    kbh result=context.NS();
    result.TM(true);
    result.Ry("id",p.Q());
    C.Add(result);
    }
   d();
   }
  /// <summary>
  /// Every response row is collected into C unchanged.
  /// </summary>
  public void yN(kbh row){
   C.Add(row);
   }
  }
 /// <summary>
 /// Holds the registry from operation names to handler types, the option table x, and the request
 /// pipeline factory.
 /// </summary>
 internal class IyS {
  public static kuf<string,System.Type> e=new kuf<string,System.Type>();
  public static kuf<string,System.Type> q=null;
  public static NbS x=new NbS();
  static IyS() {
   x.U((Nbe)83,(object)new string[] {"yyyy-MM-dd'T'HH:mm:sszzz"});
   x.U((Nbe)70,Njg.L(""));
   x.U((Nbe)160,"*");
   x.U((Nbe)1,(object)false);
   x.U((Nbe)5,(object)true);
   x.U((Nbe)3,(object)true);
   x.U((Nbe)94,(typeof(Iyy)));
   x.U((Nbe)64,new string[] {"OAuthClientId","LoginId"});
   x.U((Nbe)86,new string[] {"LoginId","IataCode_p","MerchantType_p","MerchantID_p","Zip_p","Relevance_p","Name_p","Address_p","McCode_p","TaxId_p","Address2_p","Country_p","PaidDateBefore_p","CreateDateBefore_p","HasImages_p","ProcessingPaymentDateBefore_p","EntryTransactionDateBefore_p","ExpenseTypeCode_p","SubmitDateAfter_p","UserDefinedDateBefore_p","BatchID_p","ProcessingPaymentDateAfter_p","ModifiedDateBefore_p","PaymentType_p","UserDefinedDateAfter_p","HasAttendees_p","PaidDateAfter_p","ExpenseGroupConfigID_p","IsTestUser_p","HasBillableExpenses_p","HasVAT_p","ReimbursementMethod_p","AttendeeTypeCode_p","ModifiedDateAfter_p","CreateDateAfter_p","SubmitDateBefore_p","CountryCode_p","EntryTransactionDateAfter_p","VendorName_p","OpportunityType_p","TripId_p","ToUtc_p","FromUtc_p","City_p","AttendeeID_p","Modifiedafter_p","ReportID_p","ItemizationID_p"});
   e.a("MELMETRO.CONCURADOOPS.SELECT",typeof(Iyj));
   e.a("MELMETRO.CONCURADOOPS.INSERT",typeof(IyI));
   e.a("MELMETRO.CONCURADOOPS.DELETE",typeof(IyN));
   e.a("MELMETRO.CONCURADOOPS.UPDATE",typeof(IyA));
   e.a("MELMETRO.CONCURADOOPS.LISTVIEWS",typeof(IyR));
   e.a("MELMETRO.CONCURADOOPS.LISTTABLES",typeof(Iyh));
   e.a("MELMETRO.CONCURADOOPS.LISTCOLUMNS",typeof(IyP));
   e.a("MELMETRO.CONCURADOOPS.EXECUTEOPERATION",typeof(Iyk));
   e.a("MELMETRO.CONCURADOOPS.TESTCONNECTION",typeof(Iyl));
   e.a("COREOPS.CREATESCHEMA",typeof(cP));
   }
  /// <summary>
  /// Both modes use the same transport; mode U wraps it in five layers, other modes in three, with
  /// td outermost in both.
  /// </summary>
  public static yu b(jg connection,Nbj mode){
   yu transport;
   if(mode==Nbj.U) {
    transport=new Nuv(connection,null);
    }
   else {
    transport=new Nuv(connection,null);
    }
   yu pipeline;
   if(mode==Nbj.U) {
    yu first=new Nue(connection,transport);
    yu second=new kgN(connection,first);
    yu third=new Nxx(connection,second);
    yu fourth=new Ift(connection,third);
    pipeline=new td(connection,fourth);
    }
   else {
    pipeline=new td(connection,new Nxx(connection,new Nue(connection,transport)));
    }
   return pipeline;
   }
  }
 /// <summary>
 /// Shared request state for single-call operations: hM must run first, because it creates ctc, k
 /// and ctd and sets the base URL s.
 /// </summary>
 internal class Iye {
  protected internal kd k=null;
  protected internal IR ctc=null;
  protected internal kwM cte=null;
  protected internal kbh b=null;
  protected internal string s="";
  protected internal bool D=false;
  protected internal Ik ctd=null;
  public void O(kwM context,bool useXml){
   this.hM(context,useXml,useXml?"application/xml":"application/json");
   }
  /// <summary>
  /// D is set before SetErrorPaths runs because the error paths it registers depend on whether the
  /// response is XML or JSON.
  /// </summary>
  public void hM(kwM context,bool useXml,string contentType){
   cte=context;
   D=useXml;
   s=cte.fl("baseurl");
   b=cte.Nl();
   ctc=new IR(cte.Nl());
   ctc.d("application/"+(useXml?"xml":"json"));
   ctc.wO(contentType);
   // The Authorization value is "OAuth " followed by the accesstoken setting.
   ctc.wM("OAuth "+context.fl("accesstoken"));
   SetErrorPaths();
   ctd=new Ik();
   k=new kd(ctc);
   k.t(ctd);
   }
  /// <summary>
  /// Fails when the response content type lacks "xml" or "json" as D requires; a null content type
  /// passes.
  /// </summary>
  protected internal void x(){
   string contentType=k.Q();
   string expected=D?"xml":"json";
   string message=D?"Invalid XML markup. Expected xml, but instead found [{0}].":"Invalid JSON markup. Expected json, but instead found [{0}].";
   if(contentType!=null&&!contentType.Contains(expected)) {
    throw Po.r("500",message,contentType);
    }
   }
  private void SetErrorPaths(){
   kuf<string,string[]> paths=new kuf<string,string[]>();
   if(D) {
    paths.a("errormessagepath",new string[] {"/Error","/Error/Server-Time","/Error/Message"});
    paths.a("errorcodepath",new string[] {"/Error/Id"});
    }
   else {
    paths.a("errormessagepath",new string[] {"/json/Message","json/Error/Message"});
    }
   ctc.wc(paths);
   }
  }
 /// <summary>
 /// Cancels one trip, adding login-based user parameters to the URL when LoginId is set.
 /// </summary>
 internal class Iyd: Iye,Mj {
  public void Ao(kwM context){
   this.hM(context,false,null);
   string tripId=context.fl("TripId");
   string loginId=context.fl("LoginId");
   string url=s+"travel/trip/v1.1/cancel?tripid="+tripId;
   if(!fc.UY(loginId)) {
    url=url+"&userid_type=login&userid_value="+loginId;
    }
   ctc.LS(url);
   // Any failure is wrapped in hb; k.c() runs in every case, and Success is set only when the call
   // completed.
   try {
    k.m();
    x();
    }
   catch(Exception ex) {
    throw new hb("",fc.PE(ex));
    }
   finally {
    k.c();
    }
   cte.Du("Success","true");
   cte.Nc();
   }
  public string yS(){
   string result=null;
   return result;
   }
  }
 /// <summary>
 /// Subscribes to or unsubscribes from company notifications, choosing the endpoint by
 /// operationname.
 /// </summary>
 internal class Iyw: Iye,Mj {
  public void Ao(kwM context){
   this.hM(context,false,null);
   string notificationType=context.fl("NotificationType");
   string url=s+(fc.wO(context.fl("operationname"),"SubscribeToCompanyNotifications")?"company/v1.0/subscribe?type=":"company/v1.0/unsubscribe?type=");
   try {
    if(!fc.UY(notificationType)) {
     url+=notificationType.ToLower();
     ctc.LS(url);
     k.m();
     x();
     }
    else {
     ctc.LS(url+"fop");
     k.m();
     x();
     ctc.LS(url+"profile");
     k.m();
     x();
     ctc.LS(url+"itinerary");
     k.m();
     x();
     }
    }
   catch(Exception ex) {
    throw new hb("",fc.PE(ex));
    }
   finally {
    k.c();
    }
   cte.Du("Success","true");
   cte.Nc();
   }
  public string yS(){
   string result=null;
   return result;
   }
  }
 /// <summary>
 /// Builds this module's errors through the shared instance x and rewrites known messages.
 /// </summary>
 internal class Iyv: N {
  public static Iyv x=new Iyv();
  private kuf<string,string> knownMessages=null;
  protected internal Iyv() : base() {
   knownMessages=new kuf<string,string>();
   knownMessages.a("Column {0} is required","");
   knownMessages.a("Operator {0} not supported","");
   }
  public static hb L(string code,string message,params object[] args){
   hb error=fk.s(x,code,message,args);
   return error;
   }
  /// <summary>
  /// For messages of kind fk.X, a mapping from knownMessages replaces the text when fc.UY is false
  /// for it; otherwise the message returns unchanged.
  /// </summary>
  public string X(string kind,string message){
   string text=message;
   if(kind.Equals(fk.X)) {
    string mapped=knownMessages.t(message);
    if(!fc.UY(mapped)) {
     text=mapped;
     }
    }
   string result=text;
   return result;
   }
  }
 /// <summary>
 /// Posts one exception to an expense report as XML, then reads any returned errors and raises the
 /// first one.
 /// </summary>
 internal class IyM: Iye,Mj,IS {
  private PS parser;
  public void Ao(kwM context){
   O(context,true);
   string index=context.fl("Index");
   string reportId=context.fl("ReportId");
   string objectId=context.fl("ObjectId");
   string objectType=context.fl("ObjectType");
   string exceptionCode=context.fl("ExceptionCode");
   string url=s+"expense/expensereport/v1.1/report/"+reportId+"/Exceptions";
   kqk body=new kqk();
   body.Tz(" <Exceptions xmlns=\"http://www.concursolutions.com/api/expense/expensereport/2011/03\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n");
   body.Tz(" <Exception>\n");
   body.Tz("   <Index> "+fc.UT(index)+"</Index>\n");
   body.Tz("   <ObjectType> "+fc.UT(objectType)+"</ObjectType>\n");
   body.Tz("   <ExceptionCode> "+fc.UT(exceptionCode)+"</ExceptionCode>\n");
   // Any object type other than report needs its own ObjectId; for report the report id is sent as
   // ObjectId.
   if(!fc.wO(objectType,"report")) {
    if(fc.UY(objectId)) {
     throw Iyv.L("500","ObjectId is required when ObjectType is {0}",objectType);
     }
    body.Tz("   <ObjectId> "+fc.UT(objectId)+"</ObjectId>\n");
    }
   else {
    body.Tz("  <ObjectId> "+fc.UT(reportId)+"</ObjectId>\n");
    }
   body.Tz(" </Exception>\n");
   body.Tz("</Exceptions>\n");
   ctc.LS(url);
   k.r(body.ToString());
   try {
    k.m();
    x();
    }
   catch(Exception ex) {
    throw new hb("",fc.PE(ex));
    }
   finally {
    k.c();
    }
   // The parser calls BX for each error item under the given path, so a non-empty message ends the
   // operation with an error.
   this.parser=new PS(context);
   this.parser.m((IS)this);
   this.parser.s(ctd.Q(),"/exception-result/errors/error/");
   cte.Du("Success","true");
   cte.Nc();
   }
  public string yS(){
   string result=null;
   return result;
   }
  public void BX(kwM item){
   string message=item.NE().TD("message");
   if(!fc.UY(message)) {
    throw Iyv.L("500","{0}",message);
    }
   }
  public void BB(Nou<kbh> rows){
   }
  }
 /// <summary>
 /// Uploads a trip document from a file path or, failing that, from the content stream, and returns
 /// the response body as Content.
 /// </summary>
 internal class Iyb: Iye,Mj {
  public void Ao(kwM context){
   this.hM(context,true,"application/xml");
   string fileLocation=context.fl("FileLocation");
   kdz content=(kdz)context.TX("stream:content");
   string loginId=context.fl("LoginId");
   string url=s+"travel/trip/v1.1";
   if(!fc.UY(loginId)) {
    url=url+"?userid_type=login&user_id="+loginId;
    }
   ctc.LS(url);
   if(!fc.UY(fileLocation)) {
    k.r(qe.J(context,fileLocation,2));
    }
   else if(content!=null) {
    k.r(fc.Pi(fc.O(content)));
    }
   else {
    throw new hb("500","FileLocation or Content must be set.");
    }
   // No catch here, so request or content-type errors reach the caller without being wrapped in
   // hb, while k.c() still always runs.
   try {
    k.m();
    x();
    }
   finally {
    k.c();
    }
   cte.Du("Content",ctd.Q());
   cte.Nc();
   }
  public string yS(){
   string result=null;
   return result;
   }
  }
 }
