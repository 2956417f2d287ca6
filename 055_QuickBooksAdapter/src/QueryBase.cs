/*
 * Shared helpers for shaping list queries and writing their results. ApplyQueryFilters maps
 * context values onto a QueryBatch in a fixed order: line items, active status, reference-number
 * matching, entity type, date, balance and account filters, name matching, and last the
 * special-query-type adjustments. Along the way it calls ParseEntityType and ApplyNameFilter.
 * BuildItemFilterXml and BuildIncludeRetElements return escaped XML fragments built from context
 * values. WriteEntry passes one entry XML string to Y and to the context under "xmlentry" and
 * related keys.
 */
using System;
using System.Security;

namespace QuickBooksAdapter
{
	internal class QueryBase : BaseRequestBuilder
	{
		/// <summary>
		/// Delegates with an empty next page and writeRows true, so the XML is always parsed into
		/// rows and rows@next receives the empty string.
		/// </summary>
		public void WriteEntry(RequestContext context, string entryXml)
		{
			WriteEntry(context, entryXml, "", true);
		}

		public void WriteEntry(RequestContext context, string entryXml, string nextPage, bool writeRows)
		{
			this.Y(context, null, entryXml);
			context.yw("xmlentry", entryXml);
			if (writeRows)
			{
				// Only when writeRows is true: the reader is loaded with entryXml, yb receives
				// "/", and q gets the reader with a path made of "/" followed by whatever
				// reader.n() returns.
				ResponseReader reader = new ResponseReader();
				reader.yQ(true);
				reader.yZ(entryXml);
				reader.yb("/");
				this.q(context, reader, ("/" + reader.n()));
			}
			// This reads the "IncludeLineItems" key, while ApplyQueryFilters reads
			// "includelineitems". The aggregate built by VE over ComponentItemLineRet is added
			// only when sT returns true and entryXml is non-empty.
			if (StringHelper2.sT(context.DZ("IncludeLineItems"), false) && entryXml.Length > 0)
			{
				context.yw("BuildAssemblyLineAggregate", this.VE(entryXml, "ComponentItemLineRet"));
			}
			// nextPage is passed under rows@next even when it is empty, and FI is called last,
			// after all entry values.
			context.yw("rows@next", nextPage);
			context.FI();
		}

		/// <summary>
		/// Leaves the query untouched when StringHelper2.No reports the name absent. nameMatch is
		/// compared with case-sensitive Equals against ENDSWITH, RANGEEND, STARTSWITH and
		/// RANGESTART, each choosing a different setter. Any other value, including a missing or
		/// lower-case one, falls through to pW; for example, namematch "startswith" goes to pW, not
		/// ps.
		/// </summary>
		public static void ApplyNameFilter(RequestContext context, QueryBatch query)
		{
			string name = context.DZ("name");
			string nameMatch = context.DZ("namematch");
			if (StringHelper2.No(name))
				return;
			if (!StringHelper2.No(nameMatch) && nameMatch.Equals("ENDSWITH"))
				query.pm(name);
			else if (!StringHelper2.No(nameMatch) && nameMatch.Equals("RANGEEND"))
				query.pq(name);
			else if (!StringHelper2.No(nameMatch) && nameMatch.Equals("STARTSWITH"))
				query.ps(name);
			else if (!StringHelper2.No(nameMatch) && nameMatch.Equals("RANGESTART"))
				query.pg(name);
			else
				query.pW(name);
		}

		/// <summary>
		/// Maps an entity name to a numeric code by exact, case-sensitive comparison; any unlisted
		/// name gives -1. Codes run from 1 to 43 with 9 unused, plus 100 for OtherTransaction and
		/// 101 for OtherList. For example, "CCCharge" gives 11 and "Account" gives 19, but
		/// "account" gives -1. A null entityName throws NullReferenceException because Equals is
		/// called on it.
		/// </summary>
		public static int ParseEntityType(string entityName)
		{
			int entityType;
			if (entityName.Equals("Vendor"))
				entityType = 1;
			else if (entityName.Equals("Employee"))
				entityType = 2;
			else if (entityName.Equals("Bill"))
				entityType = 3;
			else if (entityName.Equals("Invoice"))
				entityType = 4;
			else if (entityName.Equals("CreditMemo"))
				entityType = 5;
			else if (entityName.Equals("VendorCredit"))
				entityType = 6;
			else if (entityName.Equals("SalesReceipt"))
				entityType = 7;
			else if (entityName.Equals("PurchaseOrder"))
				entityType = 8;
			else if (entityName.Equals("CCCredit"))
				entityType = 10;
			else if (entityName.Equals("CCCharge"))
				entityType = 11;
			else if (entityName.Equals("Customer"))
				entityType = 12;
			else if (entityName.Equals("Estimate"))
				entityType = 13;
			else if (entityName.Equals("SalesOrder"))
				entityType = 14;
			else if (entityName.Equals("TimeTracking"))
				entityType = 15;
			else if (entityName.Equals("ReceivePayment"))
				entityType = 16;
			else if (entityName.Equals("JournalEntry"))
				entityType = 17;
			else if (entityName.Equals("Item"))
				entityType = 18;
			else if (entityName.Equals("Account"))
				entityType = 19;
			else if (entityName.Equals("Deposit"))
				entityType = 20;
			else if (entityName.Equals("InventoryAdjustment"))
				entityType = 21;
			else if (entityName.Equals("PriceLevel"))
				entityType = 22;
			else if (entityName.Equals("Class"))
				entityType = 23;
			else if (entityName.Equals("CustomerType"))
				entityType = 24;
			else if (entityName.Equals("JobType"))
				entityType = 25;
			else if (entityName.Equals("PaymentMethod"))
				entityType = 26;
			else if (entityName.Equals("PayrollItemWage"))
				entityType = 27;
			else if (entityName.Equals("SalesTaxCode"))
				entityType = 28;
			else if (entityName.Equals("ShipMethod"))
				entityType = 29;
			else if (entityName.Equals("SalesRep"))
				entityType = 30;
			else if (entityName.Equals("VendorType"))
				entityType = 31;
			else if (entityName.Equals("BillToPay"))
				entityType = 32;
			else if (entityName.Equals("ItemAssembliesCanBuild"))
				entityType = 33;
			else if (entityName.Equals("ListDeleted"))
				entityType = 34;
			else if (entityName.Equals("Preferences"))
				entityType = 35;
			else if (entityName.Equals("ReceivePaymentToDeposit"))
				entityType = 36;
			else if (entityName.Equals("SalesTaxPaymentCheck"))
				entityType = 37;
			else if (entityName.Equals("TxnDeleted"))
				entityType = 38;
			else if (entityName.Equals("ItemReceipt"))
				entityType = 39;
			else if (entityName.Equals("BillPaymentCheck"))
				entityType = 40;
			else if (entityName.Equals("BillPaymentCharge"))
				entityType = 41;
			else if (entityName.Equals("StatementCharge"))
				entityType = 42;
			else if (entityName.Equals("VehicleMileage"))
				entityType = 43;
			else if (entityName.Equals("OtherTransaction"))
				entityType = 100;
			else if (entityName.Equals("OtherList"))
				entityType = 101;
			else
				entityType = -1;
			return entityType;
		}

		/// <summary>
		/// Later steps can replace what earlier ones set on the same setter. pp is first chosen
		/// from activestatus, then replaced by a recognised isactive value, and forced to 0 for the
		/// template, preferences and host special types. In the same way, v may be set from
		/// includelineitems and then forced false for buildassembly and transfer.
		/// </summary>
		public static void ApplyQueryFilters(RequestContext context, QueryBatch query)
		{
			if (!StringHelper2.No(context.DZ("includelineitems")))
			{
				// Any value other than "false" in any case turns v on, so "no" gives v(true).
				if (context.DZ("includelineitems").ToLower().Equals("false"))
					query.v(false);
				else
					query.v(true);
			}

			string activeStatus = context.DZ("activestatus");
			// activestatus is matched case-sensitively. When StringHelper2.No reports it absent,
			// pp gets 0; ALL gives 3, ACTIVE 1 and INACTIVE 2. Any other value, such as "all",
			// leaves pp uncalled.
			if (StringHelper2.No(activeStatus))
				query.pp(0);
			else if (activeStatus.Equals("ALL"))
				query.pp(3);
			else if (activeStatus.Equals("ACTIVE"))
				query.pp(1);
			else if (activeStatus.Equals("INACTIVE"))
				query.pp(2);

			// Accepts true, t or 1 and false, f or 0 in any case, replacing the activestatus
			// choice; other values leave pp as it was.
			if (!StringHelper2.No(context.DZ("isactive")))
			{
				string isActive = context.DZ("isactive").ToLower();
				if (isActive.Equals("true") || isActive.Equals("t") || isActive.Equals("1"))
					query.pp(1);
				else if (isActive.Equals("false") || isActive.Equals("f") || isActive.Equals("0"))
					query.pp(2);
			}

			string referenceNumber = context.DZ("referencenumber");
			// Without referencenumbermatchtype the reference number has no effect on the query.
			// The match type is upper-cased first, so "exact" is handled like "EXACT".
			if (!StringHelper2.No(referenceNumber))
			{
				string matchType = context.DZ("referencenumbermatchtype");
				if (!StringHelper2.No(matchType))
				{
					matchType = matchType.ToUpper();
					if (matchType.Equals("EXACT"))
					{
						query.pE(referenceNumber);
					}
					else if (matchType.Equals("STARTSWITH"))
					{
						query.pH(referenceNumber);
					}
					else if (matchType.Equals("ENDSWITH"))
					{
						query.pF(referenceNumber);
					}
					else if (matchType.Equals("CONTAINS"))
					{
						query.pO(referenceNumber);
					}
					else if (matchType.Equals("RANGE"))
					{
						// Splits on ':' and applies both ends only when there are exactly two
						// parts: "100:200" gives pt("100") and pj("200"), while "100" or "1:2:3"
						// leave the query unchanged. The catch turns any exception from the split
						// or the two setters into the bad-request error.
						try
						{
							char[] separators = new char[1];
							separators[0] = ':';
							string[] range = referenceNumber.Split(separators);
							if (range.Length == 2)
							{
								query.pt(range[0]);
								query.pj(range[1]);
							}
						}
						catch (Exception)
						{
							string code = "500";
							string message = "A matchtype of RANGE was specified, but an invalid range was specified in referencenumber: {0}";
							object[] args = new object[1];
							args[0] = referenceNumber;
							throw QueryErrorFactory.CreateBadRequest(code, message, args);
						}
					}
					else
					{
						// Rejects any other match type, quoting the upper-cased value in the
						// message.
						string code = "500";
						string message = "An unknown matchtype was specified: {0}.";
						object[] args = new object[1];
						args[0] = matchType;
						throw QueryErrorFactory.CreateBadRequest(code, message, args);
					}
				}
			}

			string queryType = context.DZ("querytype");
			if (!StringHelper2.No(queryType))
			{
				// The code is passed to t even when it is -1 for an unrecognised querytype.
				int entityType = QueryBase.ParseEntityType(queryType);
				query.t(entityType);
				// For code 100 (OtherTransaction), unless objectname is BuildAssembly or Transfer,
				// three settings are added that point the modified-date, transaction-date and
				// account filters at transaction-level filter names.
				if (entityType == 100 && !context.DZ("objectname").Equals("BuildAssembly") && !context.DZ("objectname").Equals("Transfer"))
				{
					query.pZ("ModifiedDateRangeFilterName=TransactionModifiedDateRangeFilter");
					query.pZ("TxnDateRangeFilterName=TransactionDateRangeFilter");
					query.pZ("AccountFilter=TransactionAccountFilter");
				}
			}

			// Each date value goes through BaseRequestBuilder.s before use; dateFrom and dateTo
			// are both derived from context.DZ("").
			string endModifiedDate = BaseRequestBuilder.s(context.DZ("endmodifieddate"));
			string startModifiedDate = BaseRequestBuilder.s(context.DZ("startmodifieddate"));
			string dateFrom = BaseRequestBuilder.s(context.DZ(""));
			string dateTo = BaseRequestBuilder.s(context.DZ(""));
			string maxTotalBalance = context.DZ("maxtotalbalance");
			string minTotalBalance = context.DZ("mintotalbalance");
			string specialQueryType = context.DZ("specialquerytype");
			string date = BaseRequestBuilder.s(context.DZ("date"));
			string accountId = context.DZ("accountid");
			string accountName = context.DZ("accountname");
			// All date, balance and account filters are skipped when StringHelper2.sC returns true
			// for specialquerytype and "ItemSites"; the name filter and pD below still run.
			if (!StringHelper2.sC(specialQueryType, "ItemSites"))
			{
				// date feeds both pR and pn only when neither dateFrom nor dateTo is present, so
				// date alone gives pR(date) and pn(date).
				if (!StringHelper2.No(date) && StringHelper2.No(dateFrom) && StringHelper2.No(dateTo))
				{
					query.pR(date);
					query.pn(date);
				}
				if (!StringHelper2.No(startModifiedDate))
					query.py(startModifiedDate);
				if (!StringHelper2.No(endModifiedDate))
					query.pv(endModifiedDate);
				if (!StringHelper2.No(dateFrom))
					query.pR(dateFrom);
				if (!StringHelper2.No(dateTo))
					query.pn(dateTo);
				if (!StringHelper2.No(maxTotalBalance))
					query.pi(maxTotalBalance);
				if (!StringHelper2.No(minTotalBalance))
					query.pC(minTotalBalance);
				if (!StringHelper2.No(accountId))
					query.n(accountId);
				if (!StringHelper2.No(accountName))
					query.R(accountName);
			}
			QueryBase.ApplyNameFilter(context, query);
			// pD receives specialquerytype in its original casing; the block below reads it again
			// and lower-cases it, so the checks there are case-insensitive.
			if (!StringHelper2.No(specialQueryType))
				query.pD(specialQueryType);

			string specialType = context.DZ("specialquerytype");
			if (!StringHelper2.No(specialType))
			{
				specialType = specialType.ToLower();
				// For each of these list-style special types, m(false) and q(0) are applied;
				// ListQuery can later replace q(0) with q(1).
				if (specialType.Equals("account") || specialType.Equals("accounttaxlineinfo") || specialType.Equals("arrefundcreditcard") || specialType.Equals("billtopay") || specialType.Equals("billingrate") || specialType.Equals("class") || specialType.Equals("companyactivity") || specialType.Equals("company") || specialType.Equals("currency") || specialType.Equals("customermsg") || specialType.Equals("customertype") || specialType.Equals("dataeventrecoveryinfo") || specialType.Equals("dataextdef") || specialType.Equals("datedriventerms") || specialType.Equals("employee") || specialType.Equals("form1099categoryaccountmapping") || specialType.Equals("host") || specialType.Equals("inventorysite") || specialType.Equals("itemassembliescanbuild") || specialType.Equals("listdeleted") || specialType.Equals("jobtype") || specialType.Equals("othername") || specialType.Equals("paymentmethod") || specialType.Equals("payrollitemnonwage") || specialType.Equals("payrollitemwage") || specialType.Equals("preferences") || specialType.Equals("pricelevel") || specialType.Equals("receivepaymenttodeposit") || specialType.Equals("salesrep") || specialType.Equals("salestaxcode") || specialType.Equals("salestaxpayable") || specialType.Equals("shipmethod") || specialType.Equals("standardterms") || specialType.Equals("template") || specialType.Equals("terms") || specialType.Equals("todo") || specialType.Equals("txndeleted") || specialType.Equals("unitofmeasureset") || specialType.Equals("vehicle") || specialType.Equals("vendortype") || specialType.Equals("workerscompcode"))
				{
					query.m(false);
					query.q(0);
				}
				string includeRetElements = context.DZ("includeretelements");
				if (!StringHelper2.No(includeRetElements))
				{
					// Passed through as one raw IncludeRetElements setting, and only when a
					// special type is present; BuildIncludeRetElements builds the XML form
					// separately.
					query.pZ("IncludeRetElements=" + includeRetElements);
				}
				if (specialType.Equals("buildassembly"))
				{
					// buildassembly turns v off and translates includelineitems into
					// IncludeComponentLineItems instead; values other than true or false in any
					// case add nothing.
					query.v(false);
					if (!StringHelper2.No(context.DZ("includelineitems")))
					{
						if (context.DZ("includelineitems").ToLower().Equals("false"))
							query.pZ("IncludeComponentLineItems=False");
						else if (context.DZ("includelineitems").ToLower().Equals("true"))
							query.pZ("IncludeComponentLineItems=True");
					}
				}
				if (specialType.Equals("transfer"))
				{
					query.v(false);
				}
				if (specialType.Equals("template") || specialType.Equals("preferences") || specialType.Equals("host"))
				{
					// Replaces any activestatus or isactive choice made above for these three
					// types.
					query.pp(0);
				}
				if (specialType.Equals("listdeleted"))
				{
					// The deletion type is appended without first checking whether ListDelType has
					// a value; the txndeleted branch below does the same with TxnDelType.
					query.pZ("DeletionType=" + context.DZ("ListDelType"));
				}
				if (specialType.Equals("txndeleted"))
				{
					query.pZ("DeletionType=" + context.DZ("TxnDelType"));
				}
				if (specialType.Equals("transaction") && !StringHelper2.No(context.DZ("DetailLevel")))
				{
					query.pZ("TransactionDetailLevelFilter=" + context.DZ("DetailLevel"));
				}
			}
		}

		/// <summary>
		/// ItemType takes priority: when it is present, only an ItemTypeFilter is produced and all
		/// item and site references are ignored. Otherwise ListID beats FullName for both the item
		/// and the site, and ItemSiteFilter wraps whichever of ItemFilter and SiteFilter exist. For
		/// example, ItemInventoryRef_ListID "80-1" with InventorySiteRef_FullName "Main" gives
		/// &lt;ItemSiteFilter&gt;&lt;ItemFilter&gt;&lt;ListID&gt;80-1&lt;/ListID&gt;&lt;/ItemFilter&gt;&lt;SiteFilter&gt;&lt;FullName&gt;Main&lt;/FullName&gt;&lt;/SiteFilter&gt;&lt;/ItemSiteFilter&gt;.
		/// Every value is XML-escaped with SecurityElement.Escape, and the result is the empty
		/// string when every key is reported absent.
		/// </summary>
		public static string BuildItemFilterXml(RequestContext context)
		{
			string filterXml = "";
			string siteFilterXml = "";
			if (!StringHelper2.No(context.DZ("ItemType")))
			{
				filterXml = filterXml + "<ItemTypeFilter>" + SecurityElement.Escape(context.DZ("ItemType")) + "</ItemTypeFilter>";
			}
			else
			{
				if (!StringHelper2.No(context.DZ("ItemInventoryRef_ListID")))
				{
					siteFilterXml = siteFilterXml + "<ItemFilter><ListID>" + SecurityElement.Escape(context.DZ("ItemInventoryRef_ListID")) + "</ListID></ItemFilter>";
				}
				else if (!StringHelper2.No(context.DZ("ItemInventoryRef_FullName")))
				{
					siteFilterXml = siteFilterXml + "<ItemFilter><FullName>" + SecurityElement.Escape(context.DZ("ItemInventoryRef_FullName")) + "</FullName></ItemFilter>";
				}
				if (!StringHelper2.No(context.DZ("InventorySiteRef_ListID")))
				{
					siteFilterXml = siteFilterXml + "<SiteFilter><ListID>" + SecurityElement.Escape(context.DZ("InventorySiteRef_ListID")) + "</ListID></SiteFilter>";
				}
				else if (!StringHelper2.No(context.DZ("InventorySiteRef_FullName")))
				{
					siteFilterXml = siteFilterXml + "<SiteFilter><FullName>" + SecurityElement.Escape(context.DZ("InventorySiteRef_FullName")) + "</FullName></SiteFilter>";
				}
				if (!StringHelper2.No(siteFilterXml))
				{
					filterXml = filterXml + "<ItemSiteFilter>" + siteFilterXml + "</ItemSiteFilter>";
				}
			}
			string result = filterXml;
			return result;
		}

		/// <summary>
		/// Splits includeretelements with StringHelper2.uY on "," and wraps each part in an escaped
		/// IncludeRetElement. If no part equals "ListID" exactly, one ListID element is appended,
		/// so "Name,Balance" gives Name, Balance, then ListID, and "listid" still gets ListID
		/// added. A null or empty array from uY yields the empty string.
		/// </summary>
		public static string BuildIncludeRetElements(RequestContext context)
		{
			string[] elements = StringHelper2.uY(context.DZ("includeretelements"), true, ",");
			string elementsXml = "";
			if (elements != null && elements.Length > 0)
			{
				bool hasListId = false;
				for (int i = 0; i < elements.Length; i++)
				{
					if (!hasListId && elements[i].Equals("ListID"))
						hasListId = true;
					elementsXml = elementsXml + "<IncludeRetElement>" + SecurityElement.Escape(elements[i]) + "</IncludeRetElement>";
				}
				if (!hasListId)
					elementsXml = elementsXml + "<IncludeRetElement>ListID</IncludeRetElement>";
			}
			string result = elementsXml;
			return result;
		}
	}
}
