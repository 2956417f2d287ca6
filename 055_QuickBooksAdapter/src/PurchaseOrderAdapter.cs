/*
 * Translates request parameters into fields of a BillRequestBuilder for purchase orders, and
 * writes a returned record back to the RequestContext as output rows. GetInputSpec and the static
 * OutputSpec describe the accepted and produced parameter names, with a '#' suffix marking
 * per-line fields. SetHeaderFields, SetShipToAddress, SetLineItems and SetCustomFields each fill
 * part of the builder, and much of their behaviour switches on whether VF() returns 1 or 0. For
 * output, ExportDefault and ExportWithFilter both lead to ExportOutput, which picks transaction,
 * line-item or linked-transaction rows; a supports set limits which header fields are written.
 */
using System;
using System.Data.Common;
using System.Collections.Generic;
namespace QuickBooksAdapter
{
    /// <summary>
    /// Purchase order adapter.
    /// </summary>
	internal class PurchaseOrderAdapter : BaseRequestBuilder
	{	
		#region constructor
		public PurchaseOrderAdapter()
		{
		}
		#endregion		

        #region Protected Internal Methods

        /// <summary>
        /// Builds the input description by joining one &lt;input&gt; element per accepted parameter
        /// in the order shown. Four entries (ismanuallyclosed, itemmanuallyclosed, itemlineid and
        /// item_behavior) are added only when VF() returns 1, and an empty string takes their place
        /// otherwise. Entries whose name ends in '#' are per-line fields; SetLineItems reads the
        /// same names, without the '#', through context.yb for each line index.
        /// </summary>
        protected internal virtual string GetInputSpec()
        {
            string result = "<input name=date                 desc='Transaction date (in yyyy-MM-dd, MM-dd-yy, MM-dd-yyyy, MM/dd/yy, or MM/dd/yyyy format).'/>";
            result += "<input name=duedate                   desc='Date when payment is due (in yyyy-MM-dd, MM-dd-yy, MM-dd-yyyy, MM/dd/yy, or MM/dd/yyyy format).'/>";
            result += "<input name=expecteddate              desc='Date when the shipment is expected (in yyyy-MM-dd, MM-dd-yy, MM-dd-yyyy, MM/dd/yy, or MM/dd/yyyy format).'/>";
            result += "<input name=shipmethod                desc='Shipping method. This must exist in QuickBooks (in Ship Via List).'/>";
            result += "<input name=shipmethodid              desc='Shipping method. This must exist in QuickBooks (in Ship Via List).'/>";
            result += "<input name=shiptoentityname          desc='Reference to entity to whom shipment is to be made.'/>";
            result += "<input name=shiptoentityid            desc='Reference to entity to whom shipment is to be made.'/>";
            result += "<input name=includelinkedtxns         desc='If you set IncludeLinkedTxns to true, then the returned object will include a list of all the transactions linked to the queried object.' />";
            result += "<input name=istobeprinted             desc='Boolean indicating whether or not the transaction is to be printed.' />";
            // This entry is listed only when VF() is 1, but SetHeaderFields passes
            // ismanuallyclosed through TriStateConverter.ParseTriState on every call, whether or
            // not the name is listed.
            result += VF() == 1 ? "<input name=ismanuallyclosed            desc='Whether the purchase order is manually closed.' />" : "";
            result += "<input name=vendorname                desc='Vendor name this Purchase Order is to be issued to. Vendor must exist in QuickBooks (in Vendor list). Either vendorname or vendorid must be specified.'/>";
            result += "<input name=vendorid                  desc='Vendor id this Purchase Order is to be issued to. Vendor must exist in QuickBooks (in Vendor list). Either vendorname or vendorid must be specified.'/>";
            result += "<input name=vendormessage             desc='Message to appear to vendor.'/>";
            // The vendor and shipping entries are not written out here. They come from
            // BaseRequestBuilder.W with a prefix argument of "vendor " or "shipping ", spliced in
            // between the vendor message and the memo entries.
            result += BaseRequestBuilder.W("vendor", "PurchaseOrder", "vendor ");
            result += BaseRequestBuilder.W("shipping", "PurchaseOrder", "shipping ");
            result += "<input name=memo                      desc='Memo regarding this Purchase Order.'/>";
            result += "<input name=fob                       desc='Freight on board.'/>";
            result += "<input name=istobeemailed             desc='Indicates whether the transaction is to be emailed.'/>";
            result += "<input name=istaxincluded             desc='Indicates whether the dollar amounts in the line items include tax or not.'/>";
            result += "<input name=salestaxcodename          desc='The type of sales tax that will be charged for this Purchase Order.'/>";
            result += "<input name=salestaxcodeid            desc='The type of sales tax that will be charged for this Purchase Order.'/>";
            result += "<input name=currencyname              desc='Name of the currency code used for this purchaseorder. Requires QBXML Version 8.0 or higher.'/>";
            result += "<input name=currencyid                desc='Id of the currency code used for this purchaseorder. Requires QBXML Version 8.0 or higher.'/>";
            result += "<input name=exchangerate              desc='Indicates the exchange rate for the transaction.'/>";
            result += "<input name=other1                    desc='Pre-defined QuickBooks Custom Field. Requires QBXML Version 6.0 or higher.'/>";
            result += "<input name=other2                    desc='Pre-defined QuickBooks Custom Field. Requires QBXML Version 6.0 or higher.'/>";
            // terms is the only header entry in this list that declares a default, 'Net 30';
            // termsid has none.
            result += "<input name=terms                     desc='Terms of payment, predefined within QuickBooks (in Terms List).' default='Net 30'/>";
            result += "<input name=termsid                   desc='Terms of payment, predefined within QuickBooks (in Terms List).' />";
            result += "<input name=message                   desc='Message to the vendor to appear in the Purchase Order.'/>";
            result += "<input name=class                     desc='A reference to the class of transaction.'/>";
            result += "<input name=classid                   desc='A reference to the class of transaction.'/>";
            result += "<input name=template                  desc='Template used by this transaction.'/>";
            result += "<input name=templateid                desc='Template used by this transaction.'/>";
            // From here on the names end in '#', marking fields repeated once per line item. The
            // item group and item name pairs decide in SetLineItems whether a line is handled as a
            // group or as a single item.
            result += "<input name=itemname#                 desc='The name of the item. The item must exist in QuickBooks (in Item list).'/>";
            result += "<input name=itemid#                   desc='The id of the item. The item must exist in QuickBooks (in Item list).'/>";
            result += "<input name=itemgroup#                desc='Item group name. Reference to a group of line items this item is part of.'/>";
            result += "<input name=itemgroupid#              desc='Item group id. Reference to a group of line items this item is part of.'/>";
            result += "<input name=itemdescription#          desc='Item description.'/>";
            result += "<input name=itemrate#                 desc='Item rate. Enter in the form of dollars and cents (i.e. 1.00).'/>";
            result += "<input name=itemamount#               desc='Item amount. Enter in the form of dollars and cents (i.e. 1.00).'/>";
            result += "<input name=itemquantity#             desc='The quanity of items or item groups.'/>";
            result += "<input name=itemother1#               desc='Standard QuickBooks Custom Field available for transaction line items. Requires QBXML Version 6.0 or higher.'/>";
            result += "<input name=itemother2#               desc='Standard QuickBooks Custom Field available for transaction line items. Requires QBXML Version 6.0 or higher.'/>";
            result += VF() == 1 ? "<input name=itemmanuallyclosed#      desc='Manually Closed.' />" : "";
            result += "<input name=itemunitofmeasure#        desc='Unit of measure describing the Quantity. Requires QuickBooks 2008 or higher.'/>";
            result += "<input name=itemclass#                desc='Reference to the class of the item.'/>";
            result += "<input name=itemclassid#              desc='Reference to the class of the item.'/>";
            result += "<input name=itemoverrideaccount#      desc='An account which will override the default account for the line item.'/>";
            result += "<input name=itemoverrideaccountid#    desc='An account which will override the default account for the line item.'/>";
            result += "<input name=iteminventorysitelocationid#     desc='The inventory site location id of this item. This needs QBXML version at least 10.0.'/>";
            result += "<input name=iteminventorysitelocationname#   desc='The inventory site location name of this item. This needs QBXML version at least 10.0.'/>";
            result += "<input name=itempartnumber#          desc='The part number used by the manufacturer of the item.'/>";
            result += "<input name=itemservicedate#          desc='Item date of service (in yyyy-MM-dd, MM-dd-yy, MM-dd-yyyy, MM/dd/yy, or MM/dd/yyyy format).'/>";
            // itemlineid and item_behavior are described only when VF() is 1. This matches
            // SetLineItems, which in that mode throws unless every processed line has a non-empty
            // item_behavior and, for anything other than ADD, an itemlineid.
            result += VF() == 1 ? "<input name=itemlineid#        desc='The line id of the item. This lineId used to update this item.' />" : "";
            result += VF() == 1 ? "<input name=item_behavior#      desc='The behavior for the item. This is required for updating items. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>" : "";
            result += "<input name=itemcustomer#             desc='The name of the customer who ordered the item. This customer must exist in QuickBooks.'/>";
            result += "<input name=itemcustomerid#           desc='The id of the customer who ordered the item. This customer must exist in QuickBooks.'/>";
            // customFieldMode is the only entry after the line fields that has no '#', so it is
            // not repeated per line; it defaults to 'XML'.
            result += "<input name=customFieldMode           desc='What format custom fields should be in. Specify either XML or JSON.' default='XML'/>";
            return result;
        }


        #endregion		

        #region Protected Internal Methods

        /// <summary>
        /// Parses xml into an AddressBuilder and rearranges it when xp.A(), lowercased, is not
        /// equal to newTag. It then runs the xml through this.s with the "shipping" prefix and
        /// returns the builder's l() output. Any exception is rethrown wrapped in
        /// ProcessingException.
        /// </summary>
        protected internal string BuildShippingAddress(RequestContext context, string newTag, string xml)
		{ 
			try 
			{					
				AddressBuilder xp = new AddressBuilder();
				xp.v(xml);
				// Only xp.A() is lowercased; newTag is not. A newTag containing upper-case letters
				// therefore never matches, and it always takes the rearranging path.
				bool addlevel = !xp.A().ToLower().Equals(newTag);
				if(addlevel) 
				{
					
            		// The value handed to E is O() alone when f() is empty, and ', ' followed by
            		// O() otherwise, so no leading ', ' is passed when f() holds nothing.
            		if (xp.f().Equals(""))
            		{
            			xp.E(xp.O());
            		}
            		else
            		{
            		   	xp.E(", "+xp.O());
            		}
            		xp.s(xp.g());
            		xp.g(xp.A());
            		xp.q(newTag);
					// The rearranged form is read back with l() and replaces xml, so the shipping
					// step below sees it instead of the caller's input.
					xml = xp.l();
				}
				
				// Both paths end here. The xml, rearranged or not, goes through this.s with the
				// "shipping" prefix, is loaded back into the same AddressBuilder, and its l()
				// output becomes the return value.
				xp.v(this.s(context, "shipping", xml));
				return xp.l();
			}
			catch (Exception e) {throw new ProcessingException(e);} 
		}

        /// <summary>
        /// Chooses how the ship-to address on row is filled and stores the result through row.lH.
        /// If shiptoname is null and shiptoentityname is empty, the address for action "add" comes
        /// from a ConnectionRequest passed through BuildShippingAddress; for any other action,
        /// row.sK() is run through this.s again. A non-empty shiptoentityname gives lH an empty
        /// string. A non-empty shiptoname is looked up by name, and an empty one leaves lH
        /// untouched.
        /// </summary>
        protected internal void SetShipToAddress(RequestContext context, BillRequestBuilder row, string action)
        {
            // cmd is prepared once, with EnforceMaxLength=False and the value read from the
            // context for "". It is reused for every lookup in the shiptoname branch.
            QueryBatch cmd = new QueryBatch();
            cmd.pZ("EnforceMaxLength=False");
            string conns = context.DZ("");
            cmd.O(conns);

            try
            {
				// shiptoname is tested for null, not for emptiness. An empty shiptoname still
				// enters the lookup branch and then does nothing, while the nested checks use
				// StringHelper2.No, which also treats empty values as missing.
				bool isExpandableAddress = (context.DZ("shiptoname") != null);
				if(!isExpandableAddress) {
	                isExpandableAddress = (!StringHelper2.No(context.DZ("shiptoentityname")));
					if(!isExpandableAddress) {
	                    // action is compared case-sensitively with "add", so "Add" takes the
	                    // non-add path that runs row.sK() through this.s again.
	                    isExpandableAddress = (!action.Equals("add"));
	                    if(!isExpandableAddress) 
						{
	                        ConnectionRequest cn = new ConnectionRequest();
	                        this.Ez(context, cn);
	                        
	                        // A non-empty conn parameter is passed to cn.l before the AuthFlags=15
	                        // and EnforceMaxLength=False settings are added. Those two settings
	                        // are applied whether or not conn is present.
	                        isExpandableAddress = (!StringHelper2.No(context.DZ("conn")));
	                        if(isExpandableAddress)
	                            cn.l(context.DZ("conn"));
	                        cn.d("AuthFlags=15");                        
	                        cn.d("EnforceMaxLength=False");
	                        isExpandableAddress = (e.u());
	                        if (!isExpandableAddress) { cn.Fi(); }
	                        
	                        // The request is issued through @do before cn.J() and cn.FJ() are
	                        // read. Those two values then become BuildShippingAddress's newTag and
	                        // xml.
	                        @do(cn);
	                        
	                        row.lH(this.BuildShippingAddress(context, cn.J(), cn.FJ()));
	                    }
	                    else
	                        row.lH(this.s(context, "shipping", row.sK()));
	                } 
					else
	                    row.lH("");
				} 
				else 
				{
	                // Expand long address
	                isExpandableAddress = (!context.DZ("shiptoname").Equals(""));
	                if(isExpandableAddress) 
					{
	                    // As with the connection request, a non-empty conn is applied to cmd
	                    // through g. O(conns) is then applied again, so conns is always set after
	                    // conn.
	                    isExpandableAddress = (!StringHelper2.No(context.DZ("conn")));
	                    if(isExpandableAddress)
	                        cmd.g(context.DZ("conn"));
	                    cmd.O(conns);                    
	                    
	                    Eg(context, cmd);
	                    // pg and pq both receive the same shiptoname, so every lookup below
	                    // searches for that one name.
	                    cmd.pg(context.DZ("shiptoname"));
	                    cmd.pq(context.DZ("shiptoname"));
	                    
	                    //find the name type in quickbooks
	                    CustomerQueryBuilder cu = new CustomerQueryBuilder();
	                    cu.Ys("EnforceMaxLength=False");
	                    // The lookups run in a fixed order, with cmd.t set to 12, then 1, then 2,
	                    // then 101. Each one calls wb and m, and the next is tried only when
	                    // cmd.d() returns 0. The first match's cmd.i(0) is loaded into the object
	                    // created just before that lookup, and its address goes to row.lH. For
	                    // example, a name found by the t(1) lookup never reaches the 2 or 101
	                    // lookups.
	                    cmd.t(12);
	                    cmd.wb();
	                    m(cmd);
	                    
	                    if(cmd.d()==0) 
						{
	                        VendorLookupQuery qv = new VendorLookupQuery();
	                        qv.sm("EnforceMaxLength=False");
	                        cmd.t(1);
	                        cmd.wb();
	                        m(cmd);
	                        
	                        if(cmd.d()==0) 
							{
	                            EmployeeRecord qe = new EmployeeRecord();
	                            qe.eH("EnforceMaxLength=False");

	                            // Before the t(2) lookup, conn and conns are applied again and
	                            // IgnoreQBOEWarnings=True is added to cmd. That setting stays on
	                            // cmd for the later t(101) lookup.
	                            isExpandableAddress = (!StringHelper2.No(context.DZ("conn")));
	                            if(isExpandableAddress)
	                                cmd.g(context.DZ("conn"));
	                            cmd.O(conns);

	                            // Find "other" name type in quickbooks
	                            cmd.pZ("IgnoreQBOEWarnings=True");
	                            cmd.t(2);
	                            cmd.wb();
	                            m(cmd);
	                            
	                            
	                            if(cmd.d()==0)
								{
	                                // The last lookup also sets pD("OtherName"). If it too leaves
	                                // cmd.d() at 0, the request fails with a bad-request error
	                                // naming the four lists, instead of leaving the address unset.
	                                cmd.t(101);
	                                cmd.pD("OtherName");
	                                cmd.wb();
	                                m(cmd);
	                                
	                                if(cmd.d()==0) 
									{
	                                    throw QueryErrorFactory.CreateBadRequest("500","Ship to name must already exist in QuickBooks (under either Customer list, Vendor list, Employee list or Other list).", new object[0]);
	                                }
                                    // For this match the record is loaded into an AddressRecord,
                                    // and its "OtherNameAddress" value goes through this.s. The
                                    // t(2) match below is handled differently: it goes through
                                    // BuildShippingAddress with qe.f() as the tag.
                                    AddressRecord qo=new AddressRecord();
                                    qo.f("EnforceMaxLength=False");
                                    qo.B(cmd.i(0));
                                    row.lH(this.s(context, "shipping", qo.W("OtherNameAddress")));
	                            } 
								else 
								{
	                                // The t(2) match is the only lookup result that uses
	                                // BuildShippingAddress, so its XML may be rearranged under
	                                // qe.f() before the shipping step.
	                                qe.st(cmd.i(0));
	                                row.lH(this.BuildShippingAddress(context, qe.f(), qe.d()));
	                            }
	                        }
							else 
							{
	                            qv.se(cmd.i(0));
	                            row.lH(this.s(context, "shipping", qv.W()));
	                        }
	                    } else 
						{
	                        cu.Yu(cmd.i(0));
	                        row.lH(this.s(context, "shipping", cu.wd()));
	                    }
	                }
	            }
	        }
	        catch (Exception e) {throw new ProcessingException(e);} 
		}
		
		/// <summary>
        /// Map input to unique parameters for the request
        /// </summary>
        protected internal void SetHeaderFields(RequestContext context, BillRequestBuilder row)
        {
            // Most parameters are copied only when context.DZ returns non-null, so a parameter
            // given as an empty string is still written. istobeprinted, currencyname and
            // currencyid use StringHelper2.No instead, so empty values are skipped for those
            // three.
            try
            {	
                bool isExists = (context.DZ("referencenumber") != null);
                if (isExists)
                    row.lj(context.DZ("referencenumber"));
                    
                isExists = (context.DZ("vendorname")!=null);
                if(isExists)
                    row.lX(context.DZ("vendorname"));
                isExists = (context.DZ("vendorid")!=null);
                if(isExists)
                    row.lt(context.DZ("vendorid"));             
                isExists = (context.DZ("vendormessage") != null);
                if (isExists)
                    row.lp(context.DZ("vendormessage"));              
                // date, duedate and expecteddate are converted with s before being stored; the
                // other header values are stored as given.
                isExists = (context.DZ("date") != null);
                if (isExists)
                    row.lf(s(context.DZ("date")));               
                isExists = (context.DZ("duedate") != null);
                if (isExists)
                    row.l(s(context.DZ("duedate")));               
                isExists = (context.DZ("expecteddate") != null);
                if (isExists)
                    row.A(s(context.DZ("expecteddate")));
                    
                isExists = (context.DZ("shipmethod")!=null);
                if(isExists)
                    row.lA(context.DZ("shipmethod"));
                isExists = (context.DZ("shipmethodid")!=null);
                if(isExists)
                    row.le(context.DZ("shipmethodid"));                    
                    
                isExists = (context.DZ("terms")!=null);
                if(isExists)
                    row.lO(context.DZ("terms"));
                isExists = (context.DZ("termsid") != null);
                if (isExists)
                    row.lC(context.DZ("termsid"));                    

                isExists = (context.DZ("memo")!=null);
                if(isExists)
                    row.wZ(context.DZ("memo"));                
                    
                isExists = (context.DZ("fob")!=null);
                // From fob on, many values are written through row.lr as a single "Name=value"
                // string. WriteTransactionFields reads the same names back with row.lr("Name"):
                // for example, fob "Origin" is written as "FOB=Origin" and read back through
                // row.lr("FOB").
                if(isExists)
                    row.lr("FOB="+context.DZ("fob"));                  
                isExists = (context.DZ("istobeemailed") != null);
                if (isExists)
                    row.lr("IsToBeEmailed=" + context.DZ("istobeemailed"));                
                isExists = (context.DZ("istaxincluded") != null);
                if (isExists)
                    row.lr("IsTaxIncluded=" + context.DZ("istaxincluded"));

                isExists = (context.DZ("salestaxcodename") != null);
                if (isExists)
                    row.lr("SalesTaxCodeName=" + context.DZ("salestaxcodename"));
                isExists = (context.DZ("salestaxcodeid") != null);
                if (isExists)
                    row.lr("SalesTaxCodeId=" + context.DZ("salestaxcodeid"));                
                isExists = (context.DZ("exchangerate") != null);
                if (isExists)
                    row.lr("ExchangeRate=" + context.DZ("exchangerate"));               
                // message is passed to row.lp, the same call used for vendormessage. When both
                // parameters are present, message is passed second.
                isExists = (context.DZ("message") != null);
                if (isExists)
                    row.lp(context.DZ("message"));               
                isExists = (context.DZ("template") != null);
                if (isExists)
                    row.lr("TemplateName=" + context.DZ("template"));
                isExists = (context.DZ("templateid") != null);
                if (isExists)
                    row.lr("TemplateId=" + context.DZ("templateid"));                
                isExists = (context.DZ("class") != null);
                if (isExists)
                    row.lr("ClassName=" + context.DZ("class"));
                isExists = (context.DZ("classid") != null);
                if (isExists)
                    row.lr("ClassId=" + context.DZ("classid"));

                // shiptoentityname and shiptoentityid are stored here as given. SetShipToAddress
                // checks shiptoentityname separately to decide how the ship-to address is filled.
                isExists = (context.DZ("shiptoentityname") != null);
                if (isExists)
                    row.lM(context.DZ("shiptoentityname"));
                isExists = (context.DZ("shiptoentityid") != null);
                if (isExists)
                    row.lg(context.DZ("shiptoentityid"));				 

                isExists = (context.DZ("other1") != null);
                if (isExists)
                    row.lS(context.DZ("other1"));
                isExists = (context.DZ("other2") != null);
                if (isExists)
                    row.lw(context.DZ("other2"));
                // istobeprinted is converted with BoolFormatter.f and skipped when it is empty.
                isExists = (!StringHelper2.No(context.DZ("istobeprinted")));
                if (isExists)
                    row.O(BoolFormatter.f(context.DZ("istobeprinted")));
                isExists = (!StringHelper2.No(context.DZ("")));
                if (isExists)
                    row.g(BoolFormatter.f(context.DZ("")));
                // ismanuallyclosed is set on every call, even when the parameter is absent.
                // ParseTriState receives whatever DZ returns, including null.
                row.wk(TriStateConverter.ParseTriState(context.DZ("ismanuallyclosed")));
                
                isExists = (!StringHelper2.No(context.DZ("currencyname")));
                if (isExists)
                    row.lr("CurrencyName=" + context.DZ("currencyname"));
                isExists = (!StringHelper2.No(context.DZ("currencyid")));
                if (isExists)
                    row.lr("CurrencyId=" + context.DZ("currencyid"));
            }
            catch (Exception e) { throw new ProcessingException(e); }
        }

        /// <summary>
        /// Rebuilds row's line items from the per-line request parameters. When VF() is 1, the
        /// existing lines are kept and each request line must give an item_behavior: ADD adds a
        /// line, DELETE removes one, and any other value updates the line named by itemlineid.
        /// Group lines are set aside and written back afterwards, and deleteabsentlines can remove
        /// original lines that the request does not mention. When VF() is 0, the existing lines are
        /// cleared and one line is added per request index.
        /// </summary>
        protected internal void SetLineItems(RequestContext context, BillRequestBuilder row)
        {
            string[] orig_tags = null;
            // A list of LineItems Records
            LineItemList al = new LineItemList();

            int counter = 0;

            int rec_cnt = 0;
            // orig_recs records the line count before any change. The final check uses it, so a
            // transaction that started with no lines may end with none.
            int orig_recs = row.d();

            // original transaction lineitems
            if (VF() == 1)
            {
                // orig_tags is a snapshot of every original line's wA value, taken before any ADD,
                // DELETE or write-back changes the line list. The deleteabsentlines step compares
                // against it later.
                orig_tags = new string[row.d()];

                for (int i = 0; i < row.d(); i++)
                {
                    orig_tags[i] = row.wA(i);

                    // Original lines with a non-empty wQ value are copied into al as
                    // LineItemRecord objects built from row.ss() and row.t(i). wQ is the accessor
                    // the UPDATE path reads as itemgroupid. The loop after the request lines
                    // writes these records back by id.
                    if (!StringHelper2.No(row.wQ(i)))
                    {
                        LineItemRecord lR = new LineItemRecord();
                        lR.B(4);
                        lR.Ju(row.ss());
                        lR.Ja(row.t(i));
                        al.Add(lR);
                    }
                }
                // In this mode, the number of request lines is the count DV gives for
                // item_behavior.
                counter = context.DV("item_behavior");
            } 
            else if(VF()==0)
            {
                IStringStore params_per_row = context.Fa();
                // In the VF() == 0 mode, the line count is the largest bN value among all
                // parameters matching item*. For example, if bN gives 3 for itemname and 2 for
                // itemrate, three lines are processed.
                string[] tags = params_per_row.bU("item*");

                counter = 0;

                for (int i = 0; i < tags.Length; i++)
                {
                    if (params_per_row.bN(tags[i]) > counter)
                    {
                        counter = params_per_row.bN(tags[i]);
                    }
                }
                //	Remove all existing items from the supplied transaction so that we can 
                //	add.
                row.P();
            }

            // Running list of added linkids
            StringSet<string> ids = new StringSet<string>();
            // ids_s collects each updated or written-back line id followed by a comma, for example
            // "12-1,12-3,". The deleteabsentlines check reads it.
            string ids_s = "";

            // rec_cnt fixes the line count so that counter can be reused as the loop index.
            rec_cnt = counter;
            // Add all items in request
            for (counter = 0; counter < rec_cnt; counter++)
            {
                // General Fields
                string itemname = context.yb("itemname", counter);
                string itemid = context.yb("itemid", counter);
                string itemlineid = context.yb("itemlineid", counter);

                //Item Group specific Fields
                string itemgroup = context.yb("itemgroup", counter);
                string itemgroupid = context.yb("itemgroupid", counter);

                // All line item's Fields
                string itemdescription = context.yb("itemdescription", counter);

                // General Fields
                string itemquantity = context.yb("itemquantity", counter);

                // Item Fields
                string itemunitofmeasure = context.yb("itemunitofmeasure", counter);
                string itemclass = context.yb("itemclass", counter);
                string itemclassid = context.yb("itemclassid", counter);
                string itemoverrideaccount = context.yb("itemoverrideaccount", counter);
                string itemoverrideaccountid = context.yb("itemoverrideaccountid", counter);
                string iteminventorysitelocationid = context.yb("iteminventorysitelocationid", counter);
                string iteminventorysitelocationname = context.yb("iteminventorysitelocationname", counter);
                string itempartnumber = context.yb("itempartnumber", counter);

                //Item Fields
                string itemrate = context.yb("itemrate", counter);
                // A trailing percent sign is dropped before the rate is stored, so "10%" becomes
                // "10" and is then passed to fB with 5.
                if (!StringHelper2.No(itemrate) && itemrate.EndsWith("%"))
                    itemrate = itemrate.Substring(0, itemrate.Length - 1);

                //Item Fields
                string itemamount = context.yb("itemamount", counter);
                string itemservicedate = context.yb("itemservicedate", counter);
                string itemother1 = context.yb("itemother1", counter);
                string itemother2 = context.yb("itemother2", counter);
                string itemmanuallyclosed = context.yb("itemmanuallyclosed", counter);
                string itemcustomer = context.yb("itemcustomer", counter);
                string itemcustomerid = context.yb("itemcustomerid", counter);
                string item_behavior = context.yb("item_behavior", counter);
                
                if (!ids.Contains(itemlineid))
                {
                    ids.Add(itemlineid);
                }
                // orig_item_count is the index into row's lines that the fields below write to. It
                // starts as the request index, and when VF() is 1 the ADD or line-id logic
                // replaces it.
                int orig_item_count = counter;
                
                if(VF()==1)
                {
                    // Every request line must carry item_behavior in this mode. The check runs
                    // before anything is done to the line for this index.
                    if(StringHelper2.No(item_behavior))
                    {
                        throw QueryErrorFactory.CreateBadRequest("500","The {0} must be specified for Update items.",new object[] {"item_behavior"});
                    }
                    // The check is made only when the line names a group, group id or line id.
                    // When this.f, given al, 4, the context and the index, returns true, the rest
                    // of this line's processing is skipped.
                    if(!StringHelper2.No(itemgroup)||!StringHelper2.No(itemgroupid)||!StringHelper2.No(itemlineid))
                    if(this.f(al,4,context, counter))
                    {
                        continue;
                    }

                    // ADD is matched case-insensitively through ToUpper, as are DELETE and UPDATE
                    // below. orig_item_count is taken from row.d() before row.u() is called, so
                    // with three existing lines the added line is addressed as index 3. itemlineid
                    // is replaced by "-1" whatever the caller sent.
                    if(item_behavior.ToUpper().Equals("ADD")) {
                    	//use -1 for itemlineid and positiion is at the end
                    	itemlineid = "-1";
                        orig_item_count = row.d();
                        row.u();
                    }
                    else if(!StringHelper2.No(itemlineid))
                    {
                        // The line id is added to ids_s before the search. A line deleted below
                        // therefore still counts as mentioned for deleteabsentlines.
                        ids_s = ids_s+itemlineid+",";

                        string itemlineid_ = itemlineid;

                        //set orig_item_count
                        int j;
                        // A linear search of the current lines for a matching wA value. If the
                        // loop reaches row.d() without a match, the request fails with an error
                        // naming the missing line id.
                        for (j = 0; j < row.d(); j++)
                        {
                            if(itemlineid_.Equals(row.wA(j)))
                            {
                                orig_item_count = j;
                                break;
                            }
                        }
                        if(j==row.d())
                        {
                            throw QueryErrorFactory.CreateBadRequest("500","The line item of lineid {0} can not be found.",new object[] {itemlineid_});
                        }
                    } 
                    else 
                    {
                        // Any behavior other than ADD needs an itemlineid, so UPDATE, DELETE and
                        // any other value fail here without one.
                        throw QueryErrorFactory.CreateBadRequest("500","The {0} must be specified for update or delete line items.",new object[] {"itemlineid"});
                    }
                    
                    //continue for a delete
                    if(item_behavior.ToUpper().Equals("DELETE")) 
                    {
                        // DELETE removes the line at the located index and skips all field
                        // population for this request line.
                        row.f(orig_item_count);
                        continue;
                    } 
                    else if(item_behavior.ToUpper().Equals("UPDATE"))
                    {
                        //get the original values if not defined
                        if(itemgroup==null)
                        {
                            itemgroup = row.wI(orig_item_count);
                        }
                        if(itemgroupid==null)
                        {
                            itemgroupid = row.wQ(orig_item_count);
                        }
                        if(itemname==null)
                        {
                            itemname = row.we(orig_item_count);
                        }
                        if(itemid==null)
                        {
                            itemid = row.wj(orig_item_count);
                        }
                    }
                    // The line id is written to the addressed line for every behavior that is not
                    // a delete, including "-1" for ADD.
                    row.wb(orig_item_count, itemlineid);
                } 
                else if(VF()==0)
                {
                    // In the VF() == 0 mode, a new line is added for each request index, and
                    // orig_item_count stays equal to counter.
                    row.u();
                }
                
                // Check to see if we're dealing with item groups instead of items
                Boolean isitemgroup = false;
                // A line is a group when either itemgroup or itemgroupid is non-empty. Group lines
                // receive only the quantity, the unit of measure and the group name and id; every
                // item-only field below is ignored for them.
                if (!StringHelper2.No(itemgroup) || !StringHelper2.No(itemgroupid))
                    isitemgroup = true;

                // populate the lineitem fields
                
                // Item Fields
                if (!StringHelper2.No(itemquantity))
                    row.wg(orig_item_count, fB(itemquantity, 5));

                if (d(itemunitofmeasure))
                    row.wO(orig_item_count, itemunitofmeasure);

                // populate the lineitem fields - GROUP
                if (isitemgroup)
                {
                    if (!StringHelper2.No(itemgroup))
                        row.wS(orig_item_count, itemgroup);
                    if (!StringHelper2.No(itemgroupid))
                        row.d(orig_item_count, itemgroupid);
                }
                else
                {
                    // populate the lineitem fields - ITEM
                    if (!StringHelper2.No(itemname))
                        row.wl(orig_item_count, itemname);
                    if (!StringHelper2.No(itemid))
                        row.ww(orig_item_count, itemid);
                    

                    // Item Fields
                    if (d(itemdescription))
                        row.u(orig_item_count, itemdescription);
                    if (d(itemclass))
                        row.O(orig_item_count, itemclass);
                        
                    if (d(itemclassid))
                        row.g(orig_item_count, itemclassid);
                        
                    if (d(itemoverrideaccount))
                        row.wA(orig_item_count, itemoverrideaccount);
                    if (d(itemoverrideaccountid))
                        row.we(orig_item_count, itemoverrideaccountid);
                    // Inventory site & location support
                    if(d(iteminventorysitelocationname))
                    	row.lr("LineItems["+orig_item_count+"].InventorySiteLocationName="+iteminventorysitelocationname);
                    if(d(iteminventorysitelocationid))
                        row.lr("LineItems["+orig_item_count+"].InventorySiteLocationId="+iteminventorysitelocationid);
                    if (d(itempartnumber))
                        row.wH(orig_item_count, itempartnumber);
                        
                    if (!StringHelper2.No(itemrate))
                        row.wM(orig_item_count, fB(itemrate, 5));
                    
                    if (!StringHelper2.No(itemamount))
                        row.A(orig_item_count, fB(itemamount,2));
                        
                    if (d(itemservicedate))
                        row.wC(orig_item_count, s(itemservicedate));

                    if (d(itemother1))
                        row.wI(orig_item_count, itemother1);
                    if (d(itemother2))
                        row.wj(orig_item_count, itemother2);

                    // The manually-closed value is set on every item line, even when
                    // itemmanuallyclosed is absent.
                    row.wQ(orig_item_count, TriStateConverter.ParseTriState(itemmanuallyclosed));
                    
                    if (d(itemcustomer))
                        row.t(orig_item_count, itemcustomer);
                    if (d(itemcustomerid))
                        row.f(orig_item_count, itemcustomerid);
                }
                    
                // auto recalc for line amount for update
                if(VF()==1 && item_behavior.ToUpper().Equals("UPDATE") && StringHelper2.No(itemamount))
                {
                    double itemrateForCal = 0;
                    double itemquantityForCal = 0;
                    
                    itemrateForCal = g(row.wf(orig_item_count));
                    itemquantityForCal = g(row.wO(orig_item_count));
                    if(itemrateForCal>=0&&itemquantityForCal>=0) 
	                {
                    	//automaticly calculate amount
                    	row.A(orig_item_count, fA(itemrateForCal*itemquantityForCal,2));
                   	}          
          		}          
                // ADD ITEM CUSTOM FIELDS
                if(VF()==0)
                {
                    // handle additional items
                    string customfields = K(context,"ItemCustomFields",counter);
                    if (!StringHelper2.No(customfields))
                    {
                        String start = isitemgroup ? "<PurchaseOrderLineGroupAdd>" : "<PurchaseOrderLineAdd>";
                        String end = isitemgroup ? "</PurchaseOrderLineGroupAdd>" : "</PurchaseOrderLineAdd>";
                        String lineitem = row.t(counter);
                        row.l(counter, start+StringHelper.g(lineitem, lineitem.IndexOf(">")+1,lineitem.LastIndexOf("<"))+customfields+end);
                    }
                }
            }

            if (VF() == 1)
            {

                // After the request lines are processed, each record saved in al is written back.
                // A record whose g() value is "-1" is added as a new line at index cnt_. Any other
                // record is written over the current line with the same wA value, and its id is
                // added to ids_s; if no line matches, nothing is written for it.
                counter = 0;
                for (; counter < al.VX(); counter++)
                {

                    int cnt_ = row.d();

                    LineItemRecord row_first = (LineItemRecord)al.f(counter);

                    String id_ = row_first.g();

                    if (id_.Equals("-1"))
                    {
                        row.u();
                        row.l(cnt_, row_first.d());

                    }
                    else
                    {
                        ids_s = ids_s+id_+",";
                        for (int i = 0; i < cnt_; i++)
                        {
                            if (id_.Equals(row.wA(i)))
                            {
                                row.l(i, row_first.d());
                                break;
                            }
                        }
                    }
                }
                
                // deleteabsentlines takes effect only when its lowercased value contains
                // "purchaseorderlineitems". In that case, each original line whose id is not in
                // ids_s is searched for among the current lines and removed.
                if(VF()==1&&!StringHelper2.No(context.DZ("deleteabsentlines")))
                {
                	String tmp = context.DZ("deleteabsentlines").ToLower();
                	if(tmp.Contains("purchaseorderlineitems"))
                	{
                		for(int i = 0;i<orig_tags.Length;i++)
                		{
                			string orig_tag = orig_tags[i];

                			// The leading comma makes every id in the list comma-bounded, so the
                			// test matches whole ids only. With ids_s "12-1,12-3,", tag "12-3"
                			// finds ",12-3," and the line is kept, while tag "2-3" finds nothing
                			// and its line is removed.
                			if(("," + ids_s).IndexOf("," + orig_tag + ",")==-1)
                			{
                				for(int j = 0;j<row.d();j++)
                				{
                					if(orig_tag.Equals(row.wA(j)))
                					{
                						row.f(j);
                						break;
                					}
                				}                			
                			}
                		}
                	}
                }
                
                // This check runs after all deletes, including those from deleteabsentlines. It
                // rejects the request when lines existed at the start but none remain.
                if(VF()==1&&row.d()==0&&orig_recs>0)
                {
                    // QuickBooks specifically DOES NOT allow requesters to delete all line items
                    throw QueryErrorFactory.CreateBadRequest("500","You may not delete the last Line Item in a Transaction. If you need to delete the transaction, perform a delete using the Transaction Id.", new object[0]);
                }
			}
			
        }
        
                /// <summary>
        /// Map input to unique parameters for the request
        /// </summary>
        protected internal void SetCustomFields(RequestContext context, BillRequestBuilder row)
        {
            // cnt is the count DV gives for customfield_name. Names and values are read per index
            // with yb; an index with an empty name is skipped, and a missing value is stored as an
            // empty string.
            int cnt = context.DV("customfield_name");
            bool isSetCustomFields = false;
            // IncludeRetElements is always set to TxnID, EditSequence and DataExtRet, even when no
            // custom fields follow.
            row.lr("IncludeRetElements=TxnID,EditSequence,DataExtRet");

            if (cnt > 0)
            {
                // row.ly(row.sC()) runs once here when any custom-field names are expected. It
                // runs again below if at least one pair was actually set.
                row.ly(row.sC());
            }

			/* Handle Arbitrary fields in the form of
			 * CustomField,CustomValue, CustomField,CustomValue... */
                for (int i = 0; i < cnt; i++)
                {
                    string field_name = context.yb("customfield_name", i);
                    if (!StringHelper2.No(field_name))
                    {
                        string field_value = context.yb("customfield_value", i);
                        field_value = field_value != null ? field_value : "";
                        row.wf(field_name, field_value);
                        isSetCustomFields = true;
                    }
                }

            if (isSetCustomFields)
            {
            	// fetch back editsequence and such so can update record
                row.ly(row.sC());
            }
            
            // Only in the VF() == 1 mode is z called, with the same context and row, after the
            // pairs have been set.
            if(VF()==1)
            {
            	z(context,row);
            }
        }

        /// <summary>
        /// Perform query
        /// </summary>
        protected internal void ExportDefault(RequestContext context, BillRequestBuilder row)
        {
            // An empty supports set means every filtered field is written, because
            // WriteTransactionFields treats a count of 0 as no filter.
            this.ExportWithFilter(context, row, new StringSet<string>());
        }

        /// <summary>
        /// Passes an empty prefix for the row separator that is written after each output row.
        /// </summary>
        protected internal void ExportWithFilter(RequestContext context, BillRequestBuilder row, StringSet<string> supports)
        {
            this.ExportOutput(context, row, "", supports);
        }

        protected internal void ExportOutput(RequestContext context, BillRequestBuilder row, string prefix,StringSet<String> supports)
        {
            try
            {
                // this.Y runs on row.si() before any field is written, whatever the output mode.
                this.Y(context, null, row.si());
                String outputitem = context.DZ("outputitem");

                // outputitem selects the row shape, and the comparisons are case-sensitive.
                // "lineitem" gives one output row per line and "linkedtxn" one per linked
                // transaction, each repeating the header fields. Any other value, including none,
                // writes a single row holding the header, all lines and all links.
                if (!StringHelper2.No(outputitem) && outputitem.Equals("lineitem"))
                    this.WriteLineItems(context, row, true, prefix, supports);
                else
                    if (!StringHelper2.No(outputitem) && outputitem.Equals("linkedtxn"))
                        this.WriteLinkedTransactions(context, row, true, prefix, supports);
                    else
                    {
                        this.WriteTransactionFields(context, row, supports);
                        this.WriteLineItems(context, row, false, prefix, supports);
                        this.WriteLinkedTransactions(context, row, false, prefix, supports);
                        // In the single-row mode, the separator and FI are written once here. In
                        // the other modes, WriteLineItems and WriteLinkedTransactions write them
                        // after each row.
                        context.yw("rows@next", prefix);
                        context.FI();
                    }
            }
            catch (Exception e) { throw new ProcessingException(e); }
        }

        /// <summary>
        /// Output result
        /// </summary>
        private void WriteTransactionFields(RequestContext context, BillRequestBuilder row, StringSet<String> supports) 
        {
        	// A supports count of 0 means no filter, so every gated field is written; otherwise a
        	// field is written only if its element name is in supports. A few fields, such as
        	// message, includelinkedtxns and ismanuallyclosed, are written whatever supports
        	// holds.
        	int sup_cnt = supports.l();
        	// if support all
        	if (sup_cnt == 0 || supports.Contains("TxnID"))
                context.yw("id", row.sC());
            if (sup_cnt == 0 || supports.Contains("RefNumber"))
        	    context.yw("referencenumber", row.sw());        	
            if (sup_cnt == 0 || supports.Contains("VendorRef"))
            {
        	    context.yw("vendorid", row.sM());
        	    context.yw("vendorname", row.sv());
        	}
            if (sup_cnt == 0 || supports.Contains("VendorMsg"))
        	    context.yw("vendormessage", row.sh());

            // Dates are written only when non-empty, so a missing date produces no output value at
            // all, rather than an empty one.
            if ((sup_cnt == 0 || supports.Contains("TxnDate")) && !StringHelper2.No(row.sa()))
        	    context.yw("date", row.sa());
            if ((sup_cnt == 0 || supports.Contains("DueDate")) && !StringHelper2.No(row.i()))
        	    context.yw("duedate", row.i());
            if ((sup_cnt == 0 || supports.Contains("ExpectedDate")) && !StringHelper2.No(row.s()))
        	    context.yw("expecteddate", row.s());

            if (sup_cnt == 0 || supports.Contains("ShipMethodRef"))
            {
        	    context.yw("shipmethodid", row.sN());
        	    context.yw("shipmethod", row.sE());
        	}

            if (sup_cnt == 0 || supports.Contains("ShipToEntityRef"))
            {
        	    context.yw("shiptoentityid", row.sB());
        	    context.yw("shiptoentityname", row.sP());
			}

            if (sup_cnt == 0 || supports.Contains("TermsRef"))
            {
        	    context.yw("termsid", row.su());
        	    context.yw("terms", row.sy());
        	}
            if (sup_cnt == 0 || supports.Contains("Memo"))
        	    context.yw("memo", row.v());
            if (sup_cnt == 0 || supports.Contains("ShipMethodRef"))
            {
        	    context.yw("shipmethodid", row.sN());
        	    context.yw("shipmethod", row.sE());
        	}

            context.yw("message", row.sh());

            if (sup_cnt == 0 || supports.Contains("ClassRef"))
            {
        	    context.yw("classid", row.lr("ClassId"));
        	    context.yw("class", row.lr("ClassName"));
        	}

            if (sup_cnt == 0 || supports.Contains("PurchaseOrderLineRet"))
        	    context.yw("itemcount", String.Concat(row.d()));

            // Here the emptiness check applies only when a filter is given. With no filter,
            // totalamount is written even when it is empty.
            if (sup_cnt == 0 || (supports.Contains("TotalAmount") && !StringHelper2.No(row.sd())))
        	context.yw("totalamount", row.sd());

            if (sup_cnt == 0 || supports.Contains("TemplateRef"))
            {
        	    context.yw("templateid", row.lr("TemplateId"));
        	    context.yw("template", row.lr("TemplateName"));
        	}

            if (sup_cnt == 0 || supports.Contains("IsToBePrinted"))
        	    context.yw("istobeprinted", String.Concat(row.B()));

        	context.yw("includelinkedtxns", String.Concat(row.E()));

            if (sup_cnt == 0 || supports.Contains("IsFullyReceived"))
                context.yw("isfullyreceived", String.Concat(row.K()));
            if (sup_cnt == 0 || supports.Contains("FOB"))
                context.yw("fob", row.lr("FOB"));
            if (sup_cnt == 0 || supports.Contains("IsToBeEmailed"))
                context.yw("istobeemailed", row.lr("IsToBeEmailed"));
            if (sup_cnt == 0 || supports.Contains("IsTaxIncluded"))
                context.yw("istaxincluded", row.lr("IsTaxIncluded"));

            if (sup_cnt == 0 || supports.Contains("SalesTaxCodeRef"))
            {
                context.yw("salestaxcodeid", row.lr("SalesTaxCodeId"));
                context.yw("salestaxcodename", row.lr("SalesTaxCodeName"));
            }
            
            if (sup_cnt == 0 || supports.Contains("CurrencyRef"))
            {
                context.yw("currencyid", row.lr("CurrencyId"));
                context.yw("currencyname", row.lr("CurrencyName"));
            }
            if (sup_cnt == 0 || (supports.Contains("ExchangeRate") && !StringHelper2.No(row.lr("ExchangeRate"))))
                context.yw("exchangerate", row.lr("ExchangeRate"));

            if (sup_cnt == 0 || supports.Contains("Other1"))
                context.yw("other1", row.g());
            if (sup_cnt == 0 || supports.Contains("Other2"))
                context.yw("other2", row.x());

            context.yw("ismanuallyclosed", TriStateConverter.FormatTriState(row.h()));

            // The raw record from row.si() is loaded into an AddressRecord set to
            // EnforceMaxLength=False. Its W("IsToBeEmailed") result is written as istobeemailed.
            AddressRecord bridge = new AddressRecord();
            bridge.f("EnforceMaxLength=False");
            bridge.B(row.si());

            if (sup_cnt == 0 || supports.Contains("Memo"))
                context.yw("istobeemailed", bridge.W("IsToBeEmailed"));

            // Vendor and shipping output is produced by this.d from row.sl() and row.sK(), with
            // the "vendor" and "shipping" prefixes that the input and output descriptions also
            // use.
            this.d(context, "vendor", row.sl());
            this.d(context, "shipping", row.sK());

            if (sup_cnt == 0 || supports.Contains("Memo"))			
	            context.yw("editsequence", row.lr("EditSequence"));
            if (sup_cnt == 0 || supports.Contains("Memo"))						
	            context.yw("txnnumber", row.lr("TransactionNumber"));

            if ((sup_cnt == 0 || supports.Contains("TxnDate")) && !StringHelper2.No(row.lr("TimeCreated")))
	            context.yw("timecreated", row.lr("TimeCreated"));
            if ((sup_cnt == 0 || supports.Contains("TxnDate")) && !StringHelper2.No(row.lr("TimeModified")))
	            context.yw("timemodified", row.lr("TimeModified"));

            int item_count = row.d();
            if (sup_cnt == 0 || supports.Contains("Memo"))
	            context.yw("itemcount", string.Concat(item_count));

            
            // transactioncount is the number of linked transactions, the same row.l() count that
            // WriteLinkedTransactions loops over.
            int transaction_count = row.l();
            if (sup_cnt == 0 || supports.Contains("Memo"))
	            context.yw("transactioncount", string.Concat(transaction_count));

            // ItemAggregate joins row.t(i) for every line into one value. It is written only when
            // IncludeLineItems passes StringHelper2.sT with a default of false and there is at
            // least one line.
            if ((sup_cnt == 0 || supports.Contains("PurchaseOrderLineRet")) && StringHelper2.sT(context.DZ("IncludeLineItems"), false))
            {
                if (item_count > 0)
                {
                    String aggregate = "";
                    for (int i = 0; i < item_count; i++)
                    {
                    	aggregate+=row.t(i);
                    }
                    context.yw("ItemAggregate", aggregate);
                }
            }
            
            // this.A runs last on row.si(), after every field above has been written.
            this.A(context, row.si());
        }


        /// <summary>
        /// Output linked transaction result using the LinkedTxn action type
        /// </summary>
        private void WriteLinkedTransactions(RequestContext context, BillRequestBuilder row, bool isWithPrefix, string prefix, StringSet<String> supports) 
        {
            // index starts at -1. Outside prefix mode it rises once per link, giving 0, 1, 2 for
            // three links, so each link gets its own suffix. In prefix mode it is 0 for every
            // link, because each link is written as a separate row together with the header
            // fields, the prefix separator and FI.
            int index = -1;
        	for (int counter = 0; counter < row.l(); counter++) {
        			if (isWithPrefix)
        				index = 0;
        		else
        			index++;
        		context.Xy("transactionid", row.wN(counter), index);
                // The date and amount are written only when non-empty. The id, link type,
                // reference number and type are always written.
                if (!StringHelper2.No(row.wr(counter)))
                    context.Xy("transactiondate", row.wr(counter), index);
	        	context.Xy("transactionlinktype", row.wy(counter), index);
	        	context.Xy("transactionreferencenumber", row.wu(counter), index);
	        	context.Xy("transactiontype", row.wd(counter), index);
                if (!StringHelper2.No(row.wX(counter)))
				    context.Xy("transactionamount", row.wX(counter), index);
        				
        		if (isWithPrefix) {
        			WriteTransactionFields(context, row, supports);
        			context.yw("rows@next", prefix);
        			context.FI();
        		}
        	}	
        }
        
        /// <summary>
        /// Writes every line, and every child line of a group, as indexed output values. counter is
        /// the line number shown in output: it starts at 1 and continues through group children, so
        /// a plain line followed by a group with two children gives 1, 2, 3 and 4. index follows
        /// the same rule as in WriteLinkedTransactions: 0 for every row in prefix mode, and
        /// otherwise 0, 1, 2 and so on across lines and children.
        /// </summary>
        private void WriteLineItems(RequestContext context, BillRequestBuilder row, bool isWithPrefix, string prefix, StringSet<String> supports)
    	{
    		int item_count = row.d();
    		int index = -1;
    		int counter = 1; //linenumber
    		for (int i = 0; i < item_count; i++){
			
				if (isWithPrefix)
    					index = 0;
    				else
    					index++;
			
			    context.Xy("itemid", row.wj(i), index);
	            context.Xy("itemlineid", row.wA(i), index);
			    context.Xy("itemlinenumber", String.Concat(counter++), index);
				context.Xy("itemname", row.we(i), index);
	            context.Xy("itemgroup", row.wI(i), index);
				context.Xy("itemgroupid", row.wQ(i), index);
				
				if (!StringHelper2.No(row.wO(i)))
				    context.Xy("itemquantity", row.wO(i), index);
				
				// A trailing '%' on the stored rate is removed before output, as on the input
				// side, so "10%" is written as "10".
				string itemrate_r = row.wf(i);
                if (!StringHelper2.No(itemrate_r) && itemrate_r.EndsWith("%"))
                    itemrate_r = itemrate_r.Substring(0, itemrate_r.Length - 1);
				context.Xy("itemrate", itemrate_r, index);
				    
				context.Xy("itemunitofmeasure", row.wp(i), index);
				    
				context.Xy("itemclass", row.wS(i), index);
				context.Xy("itemclassid", row.d(i), index);
                context.Xy("iteminventorysitelocationid", row.lr("LineItems["+i+"].InventorySiteLocationId"), index);
                context.Xy("iteminventorysitelocationname", row.lr("LineItems["+i+"].InventorySiteLocationName"), index);
				context.Xy("itempartnumber", row.wC(i), index);
				if (!StringHelper2.No(row.wV(i)))
				    context.Xy("itemreceivedquantity", row.wV(i), index);
				
				context.Xy("itemdescription", row.wb(i), index);
				context.Xy("itemservicedate", row.wt(i), index);
				context.Xy("itemcustomer", row.wl(i), index);
				context.Xy("itemcustomerid", row.ww(i), index);				
				context.Xy("itemother1", row.wg(i), index);
				context.Xy("itemother2", row.wM(i), index);
				context.Xy("itemismanuallyclosed", TriStateConverter.FormatTriState( row.wH(i)), index);
				// Custom fields come from this.l applied to the line's full row.t(i) text.
				context.Xy("itemcustomfields", this.l(context,row.t(i)),index);
				
				string itemgroup_r = row.wI(i);
				if (!StringHelper2.No(itemgroup_r))
				{
					// item group: output the group itself, then each of its lines
					LineItemRecord group = new LineItemRecord();
					group.B(4);
					group.Ju(row.ss());
					group.Ja(row.t(i));

					// The group's own amount comes from the indexed LineItems[i].TotalAmount value
					// and is written only when non-empty.
					string groupamount = row.lr("LineItems["+i+"].TotalAmount");
					if (!StringHelper2.No(groupamount))
					    context.Xy("itemamount", groupamount, index);

					// In prefix mode the group row is emitted before its children, so a group with
					// two children yields three output rows.
					if (isWithPrefix){
		    			WriteTransactionFields(context, row, supports);
		    			context.yw("rows@next", prefix);
		    			context.FI();
		    		}

					for (int j = 0; j < group.f(); j++)
					{
						if (isWithPrefix)
							index = 0;
						else
							index++;

						context.Xy("itemid", group.JY(j), index);
						context.Xy("itemlineid", group.JG(j), index);
						context.Xy("itemlinenumber", String.Concat(counter++), index);
						context.Xy("itemname", group.JB(j), index);
						context.Xy("itemgroup", group.A(), index);
						context.Xy("itemgroupid", group.l(), index);

						if (!StringHelper2.No(group.Jr(j)))
						    context.Xy("itemquantity", group.Jr(j), index);

						string grouprate_r = group.Jq(j);
						if (!StringHelper2.No(grouprate_r) && grouprate_r.EndsWith("%"))
						    grouprate_r = grouprate_r.Substring(0, grouprate_r.Length - 1);
						context.Xy("itemrate", grouprate_r, index);

						context.Xy("itemunitofmeasure", group.Ji(j), index);
						context.Xy("itemdescription", group.JJ(j), index);
						context.Xy("itemclass", group.u(j), index);
						context.Xy("itemclassid", group.i(j), index);
						// Child values that have no accessor of their own are read by indexed key
						// through JD, with j as the child index; for example,
						// "LineItems[0].PartNumber" is read for the first child.
						context.Xy("iteminventorysitelocationid", group.JD("LineItems["+j+"].InventorySiteLocationId"), index);
						context.Xy("iteminventorysitelocationname", group.JD("LineItems["+j+"].InventorySiteLocationName"), index);
						context.Xy("itemother1", group.Jk(j), index);
						context.Xy("itemother2", group.Jv(j), index);
						context.Xy("iteminvoicedamount", group.JD("LineItems["+j+"].InvoicedAmount"), index);
						context.Xy("itemreceivedquantity", group.JD("LineItems["+j+"].ReceivedQuantity"), index);
						context.Xy("itempartnumber", group.JD("LineItems["+j+"].PartNumber"), index);
						context.Xy("itemismanuallyclosed", TriStateConverter.FormatTriState(group.Jl(j)), index);
						context.Xy("itemcustomfields", this.l(context, group.x(j)), index);

						if (!StringHelper2.No(group.q(j)))
						    context.Xy("itemamount", group.q(j), index);

						if (isWithPrefix){
			    			WriteTransactionFields(context, row, supports);
			    			context.yw("rows@next", prefix);
			    			context.FI();
			    		}
					}
				}
				else
				{
					// Plain lines take their amount from row.u(i), which is written only when
					// non-empty.
					if (!StringHelper2.No(row.u(i)))
					    context.Xy("itemamount", row.u(i), index);

					if (isWithPrefix){
		    			WriteTransactionFields(context, row, supports);
		    			context.yw("rows@next", prefix);
		    			context.FI();
		    		}
				}
		}
    	}

        #endregion

        #region XML File Fields
        /// <summary>
        /// OutputSpec is assigned once in the static constructor, before the class is first used.
        /// It lists every output name, with '#' marking per-line values.
        /// </summary>
        public static string OutputSpec;
        
        /// <summary>
        /// Builds OutputSpec by concatenation. The vendor and shipping entries come from
        /// BaseRequestBuilder.t with the same prefixes used in WriteTransactionFields, and
        /// BaseRequestBuilder.gin, gip and H are spliced in near the end.
        /// </summary>
        static PurchaseOrderAdapter() {
        	OutputSpec ="<output name=referencenumber            desc='Purchase Order number.'/>"+
				"<output name=id                       desc='Transaction ID.'/>"+
				"<output name=date                     desc='Transaction date.'/>"+
				"<output name=duedate                  desc='Date when payment is due.'/>"+
				"<output name=shipmethod                  desc='Shipping method.'/>"+
				"<output name=shipmethodid                desc='Shipping method.'/>"+
				"<output name=shiptoentityname         desc='Reference to entity to whom shipment is to be made.'/>"+
				"<output name=shiptoentityid           desc='Reference to entity to whom shipment is to be made.'/>"+
                "<output name=includelinkedtxns        desc='If you set IncludeLinkedTxns to true, then the returned object will include a list of all the transactions linked to the queried object.' />"+
				"<output name=expecteddate             desc='Date when the shipment is expected.'/>"+
				"<output name=memo                     desc='Memo regarding this transaction.'/>"+
				"<output name=fob                      desc='Freight on board.'/>"+
				"<output name=istobeemailed            desc='Indicates whether the transaction is to be emailed.'/>"+
				"<output name=istaxincluded            desc='Indicates whether the dollar amounts in the line items include tax or not.'/>"+
				"<output name=salestaxcodename         desc='The type of sales tax that will be charged for this Purchase Order.'/>"+
				"<output name=salestaxcodeid           desc='The type of sales tax that will be charged for this Purchase Order.'/>"+
				"<output name=currencyname             desc='Name of the currency code used for this vendor. Requires QBXML Version 8.0 or higher.'/>"+
				"<output name=currencyid               desc='Id of the currency code used for this vendor. Requires QBXML Version 8.0 or higher.'/>"+
				"<output name=exchangerate             desc='Indicates the exchange rate for the transaction.'/>"+
                "<output name=other1                   desc='Pre-defined QuickBooks Custom Field.'/>"+
				"<output name=other2                   desc='Pre-defined QuickBooks Custom Field.'/>"+
                "<output name=terms                    desc='Payment terms.'/>"+
                "<output name=termsid                  desc='Payment terms.'/>"+
                "<output name=totalamount              desc='Total amount for this Purchase Order.'/>"+
                "<output name=message                  desc='Message to the vendor.'/>"+
                "<output name=class                    desc='A reference to the class of transaction.'/>"+
                "<output name=classid                  desc='A reference to the class of transaction.'/>"+
				"<output name=istobeprinted            desc='Indicates whether or not the transaction is to be printed.'/>"+
                "<output name=isfullyreceived          desc='Indicates whether all of the items in the purchase order have been received.'/>"+
				"<output name=ismanuallyclosed         desc='Whether the purchase order is manually closed.' />"+
                "<output name=vendorname               desc='Vendor name this Purchase Order is issued to.'/>"+
                "<output name=vendorid                 desc='Id of the vendor this Purchase Order is issued to.'/>"+
                "<output name=vendormessage            desc='Message to appear to vendor.'/>"+
				BaseRequestBuilder.t("vendor","PurchaseOrder","vendor ")+
				BaseRequestBuilder.t("shipping","PurchaseOrder","shipping ")+
                "<output name=itemcount               desc='The count of line items.'/>"+
				"<output name=itemid#                 desc='Item ID.'/>"+
                "<output name=itemname#               desc='Item name.'/>"+
                "<output name=itemlineid#             desc='The line id of the item. This lineId can be used to update this item.'/>"+
				"<output name=itemgroup#              desc='Item group name.'/>"+
				"<output name=itemgroupid#            desc='Item group id.'/>"+
				"<output name=itemdescription#        desc='Item description.'/>"+
				"<output name=itemquantity#           desc='Item quantity.'/>"+
				"<output name=itemunitofmeasure#      desc='Unit of measure describing the Quantity.'/>"+
				"<output name=itemclass#              desc='Reference to the class of the item.'/>"+
				"<output name=itemclassid#            desc='Reference to the class of the item.'/>"+
				"<output name=itemoverrideaccount#    desc='An account which will override the default account for the line item.'/>"+
				"<output name=itemoverrideaccountid#  desc='An account which will override the default account for the line item.'/>"+
                "<input name=iteminventorysitelocationid#     desc='The inventory site location id of this item. This needs QBXML version at least 10.0.'/>"+
                "<input name=iteminventorysitelocationname#   desc='The inventory site location name of this item. This needs QBXML version at least 10.0.'/>"+
				"<output name=itempartnumber#         desc='The part number used by the manufacturer of the item.'/>"+
				"<output name=itemreceivedquantity#   desc='The quantity that has been received against this purchase order.'/>"+
				"<output name=itemrate#               desc='Item rate.'/>"+
				"<output name=itemamount#             desc='Total amount for this item.'/>"+
				"<output name=itemservicedate#        desc='Item date of service.'/>"+
				"<output name=itemother1#             desc='Standard QuickBooks Custom Field available for transaction line items.'/>"+
				"<output name=itemother2#             desc='Standard QuickBooks Custom Field available for transaction line items.'/>"+
			   	"<output name=itemmanuallyclosed#     desc='Manually Closed.'/>"+
				"<output name=itemcustomer#           desc='The name of the customer who ordered the item.'/>"+
				"<output name=itemcustomerid#         desc='The id of the customer who ordered the item.'/>"+
				BaseRequestBuilder.gin+
				"<output name=txnnumber               desc='The transaction number.'/>"+
				"<output name=template                desc='Template used by this transaction.'/>"+
				"<output name=templateid              desc='Template used by this transaction.'/>"+
                "<output name=editsequence            desc='An identifier for this copy of the object, used for versioning.'/>"+
                "<output name=timecreated             desc='The time the Purchase Order was created.'/>"+
                "<output name=timemodified            desc='The time the Purchase Order was modified.'/>"+
				BaseRequestBuilder.gip+
				BaseRequestBuilder.H;
        }
		#endregion
    }
}
