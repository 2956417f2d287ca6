/*
 * Turns request values, looked up by lowercase key, into customer fields and aggregate entries on
 * a CustomerQueryBuilder, and turns a builder's fields and aggregates back into output values on a
 * RequestContext. On the write side, WriteCustomerFields (which calls WriteAdditionalContactRefs),
 * WriteContacts, WriteAdditionalNotes, WriteShipToAddresses and WriteCustomFields all act on the
 * same query object. The aggregate writers branch on VF() returning 0 or 1: they either build
 * entries from scratch or merge request rows into the entries the query already holds. The read
 * side starts at ReadCustomers or ReadCustomerResponse, which route on the outputitem value to one
 * row per ship-to address, note or contact, or to a single customer row with those aggregates
 * folded in. ExtractXmlValue and ContactAggregate hold the tag-level text handling that both sides
 * share.
 */
using System;

namespace QuickBooksAdapter {
	/// <summary>
	/// Every method works only through the RequestContext and CustomerQueryBuilder it is handed.
	/// WriteContacts, WriteAdditionalNotes and WriteShipToAddresses read the counts and entries
	/// already on the query before changing them, so what those methods produce depends on what
	/// earlier calls left on the query.
	/// </summary>
	internal class CustomerRequestBuilder : BaseRequestBuilder {
		/// <summary>
		/// Returns one concatenated string of input elements, each with a name and a desc
		/// attribute; the padding after each name is part of the literal. The BaseRequestBuilder
		/// fragments come after the preferred payment entries, and BaseRequestBuilder.W is called
		/// once with billing arguments and once with shipping arguments. The shiptobehavior entry,
		/// offering ADD, DELETE and UPDATE, appears only when VF() returns 1, the same case in
		/// which WriteShipToAddresses and WriteContacts look at per-row behavior values.
		/// </summary>
		protected internal virtual string BuildInputFields() {
			return "<input name=accountnumber             desc='The account number of the customer.'/>"
				+ "<input name=firstname                 desc='The first name of the customer.'/>"
				+ "<input name=lastname                  desc='The last name of the customer.'/>"
				+ "<input name=salutation                desc='A salutation, such as Mr., Mrs., etc.'/>"
				+ "<input name=middleinitial             desc='A middle initial.'/>"
				+ "<input name=company                   desc='The name of the company.'/>"
				+ "<input name=contact                   desc='The name of the main contact person for the customer.'/>"
				+ "<input name=alternatecontact          desc='The name of an alternate contact person for the customer.'/>"
				+ "<input name=printas                   desc='The name print on check. This field only works for QuickBooks Online.'/>"
				+ "<input name=phone                     desc='The main telephone number for the customer.'/>"
				+ "<input name=fax                       desc='The Fax number number for the customer.'/>"
				+ "<input name=alternatephone            desc='The alternate telephone number for the customer.'/>"
				+ "<input name=cc                        desc='The email address for communicating with the customer.'/>"
				+ "<input name=classname                 desc='A reference to the class of a customer.'/>"
				+ "<input name=classid                   desc='A reference to the class of a customer.'/>"
				+ "<input name=email                     desc='A cc email associated witht he customer.'/>"
				+ "<input name=isactive                  desc='Boolean indicating whether or not entity is active.'/>"
				+ "<input name=resalenumber              desc='The resale number of the Customer, if he/she has one.'/>"
				+ "<input name=salesrep              desc='A reference to a sales rep for the Customer.'/>"
				+ "<input name=salesrepid                desc='A reference to a sales rep for the Customer.'/>"
				+ "<input name=parentname                desc='This is a reference to a parent Customer.'/>"
				+ "<input name=parentid                  desc='This is a reference to a parent Customer.'/>"
				+ "<input name=currencyname              desc='The name of the type of currency being used.'/>"
				+ "<input name=currencyid                desc='The unique id of the type of currency being used.'/>"
				+ "<input name=terms                     desc='A reference to terms of payment for this Customer. A typical example might be \"2% 10 Net 60\", i.e.'/>"
				+ "<input name=termsid                   desc='A reference to terms of payment for this Customer.'/>"
				+ "<input name=taxcode                   desc='This is a reference to a sales tax code predefined within QuickBooks.'/>"
				+ "<input name=taxcodeid                 desc='This is a reference to a sales tax code predefined within QuickBooks.'/>"
				+ "<input name=taxitem                   desc='A sales tax item refers to a single sales tax that is collected at a specified rate and paid to a single agency.'/>"
				+ "<input name=taxitemid                 desc='A sales tax item refers to a single sales tax that is collected at a specified rate and paid to a single agency.'/>"
				+ "<input name=salestaxcountry           desc='Identifies the country collecting applicable sales taxes. Only available in international editons of QuickBooks.'/>"
				+ "<input name=pricelevel                desc='Reference to a price level for the customer.'/>"
				+ "<input name=pricelevelid              desc='Reference to a price level for the customer.'/>"
				+ "<input name=creditlimit               desc='The credit limit for this customer. If it is equal to 0, there is no credit limit.'/>"
				+ "<input name=type                      desc='CustomerType refers to a predefined customer type within QuickBooks. Typical customer types, if defined, might be \"Commercial\", \"Residential\", etc.'/>"
				+ "<input name=typeid                    desc='CustomerType refers to a predefined customer type within QuickBooks.'/>"
				+ "<input name=notes                     desc='Notes on this customer.'/>"
				+ "<input name=notesaggregate            desc='AdditionalNotesAggregate for this customer.'/>"
				+ "<input name=preferreddeliverymethod   desc='The customers preferred delivery method. Enter Email, Fax, or None.'/>"
				+ "<input name=preferredpaymentmethodname desc='This is a reference to the preferred payment method for the Customer.'/>"
				+ "<input name=preferredpaymentmethodid   desc='This is a reference to the preferred payment method for the Customer.'/>"
				+ BaseRequestBuilder.gil
				+ BaseRequestBuilder.j
				+ BaseRequestBuilder.W("billing", "Customer", "billing ")
				+ BaseRequestBuilder.W("shipping", "Customer", "shipping ")
				+ "<input name=shiptoname#               desc='Name of the shipping address in QuickBooks.'/>"
				+ "<input name=shiptoaddr1#              desc='First line of the shipping address.'/>"
				+ "<input name=shiptoaddr2#              desc='Second line of the shipping address.'/>"
				+ "<input name=shiptoaddr3#              desc='Third line of the shipping address.'/>"
				+ "<input name=shiptoaddr4#              desc='Forth line of the shipping address.'/>"
				+ "<input name=shiptoaddr5#              desc='Fifth line of the shipping address.'/>"
				+ "<input name=shiptocity#               desc='City name for the shipping address of the customer.'/>"
				+ "<input name=shiptostate#              desc='State name for the shipping address of the customer.'/>"
				+ "<input name=shiptopostalcode#         desc='Postal code for the shipping address of the customer.'/>"
				+ "<input name=shiptocountry#            desc='Country for the shipping address of the customer.'/>"
				+ "<input name=shiptonote#               desc='Note for the shipping address of the customer.'/>"
				+ "<input name=shiptodefaultshipto#      desc='Boolean indicating if this shipping address is the default shipping address for the customer.'/>"
				+ (VF() == 1 ? "<input name=shiptobehavior#  desc='The behavior for the item. This is required for updating items. There are three behaviors: Add, Delete and Update.' values='ADD,DELETE,UPDATE'/>" : "");
		}

		public CustomerRequestBuilder() {
		}
		/// <summary>
		/// Copies each customer value found in the request onto the query in a fixed order: names
		/// and contacts first, then references, the additional contact references, the active flag,
		/// credit card, job, notes, delivery and payment values. Most fields are sent whenever
		/// context.DZ returns non-null for the key, so an empty string still goes through. Any
		/// exception raised inside, including the bad-request errors this method throws itself,
		/// leaves the method wrapped in a ProcessingException.
		/// </summary>
		protected internal void WriteCustomerFields(RequestContext context, CustomerQueryBuilder query) {
			try {
				// simplify defaults to true here and changes only when simplifyaggregates is
				// supplied, in which case its value goes through StringHelper2.sT with false as
				// the fallback. In this method it matters only for the notes field further down,
				// which is rejected whenever simplify ends up false.
				bool simplify = true;
				bool skip = StringHelper2.No(context.DZ("simplifyaggregates"));
				if (!skip) {
					simplify = StringHelper2.sT(context.DZ("simplifyaggregates"), false);
				}

				// Some values go to their own query member, and others go to query.Ys as
				// 'Key=value' text. For the second kind, the key before the equals sign must match
				// the bare key that ReadCustomerFields later passes to query.Ys, for example
				// FirstName, Salutation, Cc, ClassId, PriceLevelName and CurrencyId, or the value
				// will not come back out on a read.
				skip = context.DZ("accountnumber") == null;
				if (!skip) {
					query.i(context.DZ("accountnumber"));
				}

				skip = context.DZ("name") == null;
				if (!skip) {
					query.t(context.DZ("name"));
				}

				skip = context.DZ("company") == null;
				if (!skip) {
					query.v(context.DZ("company"));
				}

				skip = context.DZ("contact") == null;
				if (!skip) {
					query.E(context.DZ("contact"));
				}

				skip = context.DZ("firstname") == null;
				if (!skip) {
					query.Ys("FirstName=" + context.DZ("firstname"));
				}

				skip = context.DZ("lastname") == null;
				if (!skip) {
					query.Ys("LastName=" + context.DZ("lastname"));
				}

				skip = context.DZ("salutation") == null;
				if (!skip) {
					query.Ys("Salutation=" + context.DZ("salutation"));
				}

				skip = context.DZ("middleinitial") == null;
				if (!skip) {
					query.Ys("MiddleInitial=" + context.DZ("middleinitial"));
				}

				skip = context.DZ("alternatecontact") == null;
				if (!skip) {
					query.Y(context.DZ("alternatecontact"));
				}

				skip = context.DZ("printas") == null;
				if (!skip) {
					query.Ys("PrintAs=" + context.DZ("printas"));
				}

				skip = context.DZ("phone") == null;
				if (!skip) {
					query.Yp(context.DZ("phone"));
				}

				skip = context.DZ("alternatephone") == null;
				if (!skip) {
					query.B(context.DZ("alternatephone"));
				}

				skip = context.DZ("fax") == null;
				if (!skip) {
					query.YB(context.DZ("fax"));
				}

				skip = context.DZ("email") == null;
				if (!skip) {
					query.YY(context.DZ("email"));
				}

				skip = context.DZ("cc") == null;
				if (!skip) {
					query.Ys("Cc=" + context.DZ("cc"));
				}

				skip = context.DZ("classid") == null;
				if (!skip) {
					query.Ys("ClassId=" + context.DZ("classid"));
				}

				skip = context.DZ("classname") == null;
				if (!skip) {
					query.Ys("ClassName=" + context.DZ("classname"));
				}

				// The credit limit text goes through BaseRequestBuilder.fB, with 2 as the second
				// argument, before it reaches query.s. The desc in BuildInputFields gives 0 as
				// meaning no limit, and a 0 is passed on here like any other value.
				skip = context.DZ("creditlimit") == null;
				if (!skip) {
					query.s(BaseRequestBuilder.fB(context.DZ("creditlimit"), 2));
				}

				skip = context.DZ("type") == null;
				if (!skip) {
					query.Yi(context.DZ("type"));
				}

				skip = context.DZ("typeid") == null;
				if (!skip) {
					query.m(context.DZ("typeid"));
				}

				skip = context.DZ("resalenumber") == null;
				if (!skip) {
					query.Yx(context.DZ("resalenumber"));
				}

				skip = context.DZ("salesrep") == null;
				if (!skip) {
					query.Yf(context.DZ("salesrep"));
				}

				skip = context.DZ("salesrepid") == null;
				if (!skip) {
					query.YG(context.DZ("salesrepid"));
				}

				skip = context.DZ("parentname") == null;
				if (!skip) {
					query.Yk(context.DZ("parentname"));
				}

				skip = context.DZ("parentid") == null;
				if (!skip) {
					query.Yv(context.DZ("parentid"));
				}

				skip = context.DZ("taxcode") == null;
				if (!skip) {
					query.Yo(context.DZ("taxcode"));
				}

				skip = context.DZ("taxcodeid") == null;
				if (!skip) {
					query.YW(context.DZ("taxcodeid"));
				}

				skip = context.DZ("taxitem") == null;
				if (!skip) {
					query.YC(context.DZ("taxitem"));
				}

				skip = context.DZ("taxitemid") == null;
				if (!skip) {
					query.YR(context.DZ("taxitemid"));
				}

				skip = context.DZ("salestaxcountry") == null;
				if (!skip) {
					query.Ys("SalesTaxCountry=" + context.DZ("salestaxcountry"));
				}

				skip = context.DZ("pricelevel") == null;
				if (!skip) {
					query.Ys("PriceLevelName=" + context.DZ("pricelevel"));
				}

				skip = context.DZ("pricelevelid") == null;
				if (!skip) {
					query.Ys("PriceLevelId=" + context.DZ("pricelevelid"));
				}

				skip = context.DZ("terms") == null;
				if (!skip) {
					query.Yh(context.DZ("terms"));
				}

				skip = context.DZ("termsid") == null;
				if (!skip) {
					query.YN(context.DZ("termsid"));
				}

				skip = context.DZ("currencyname") == null;
				if (!skip) {
					query.Ys("CurrencyName=" + context.DZ("currencyname"));
				}

				skip = context.DZ("currencyid") == null;
				if (!skip) {
					query.Ys("CurrencyId=" + context.DZ("currencyid"));
				}

				// Additional contact references are written between the currency and isactive
				// values. Any error from WriteAdditionalContactRefs, including its check for more
				// than 8 entries, is caught by this method's handler and rethrown as a
				// ProcessingException.
				this.WriteAdditionalContactRefs(context, query);
				// Unlike the null checks around it, isactive, creditcardexpmonth and
				// creditcardexpyear are skipped whenever StringHelper2.No flags the value. These
				// three values are converted by BoolFormatter.f or BoolFormatter.x instead of
				// being passed on as text.
				skip = StringHelper2.No(context.DZ("isactive"));
				if (!skip) {
					query.YL(BoolFormatter.f(context.DZ("isactive")));
				}

				skip = context.DZ("creditcardaddress") == null;
				if (!skip) {
					query.u(context.DZ("creditcardaddress"));
				}

				skip = StringHelper2.No(context.DZ("creditcardexpmonth"));
				if (!skip) {
					query.x(BoolFormatter.x(context.DZ("creditcardexpmonth")));
				}

				skip = StringHelper2.No(context.DZ("creditcardexpyear"));
				if (!skip) {
					query.f(BoolFormatter.x(context.DZ("creditcardexpyear")));
				}

				skip = context.DZ("creditcardnameoncard") == null;
				if (!skip) {
					query.W(context.DZ("creditcardnameoncard"));
				}

				skip = context.DZ("creditcardnumber") == null;
				if (!skip) {
					query.R(context.DZ("creditcardnumber"));
				}

				skip = context.DZ("creditcardpostalcode") == null;
				if (!skip) {
					query.h(context.DZ("creditcardpostalcode"));
				}

				skip = context.DZ("jobstatus") == null;
				if (!skip) {
					query.Ys("JobStatus=" + context.DZ("jobstatus"));
				}

				// The three job dates go through BaseRequestBuilder.s before they are joined to
				// their key. The job status, description and type values go in exactly as given.
				skip = context.DZ("jobstartdate") == null;
				if (!skip) {
					query.Ys("JobStartDate=" + BaseRequestBuilder.s(context.DZ("jobstartdate")));
				}

				skip = context.DZ("jobprojectedenddate") == null;
				if (!skip) {
					query.Ys("JobProjectedEndDate=" + BaseRequestBuilder.s(context.DZ("jobprojectedenddate")));
				}

				skip = context.DZ("jobenddate") == null;
				if (!skip) {
					query.Ys("JobEndDate=" + BaseRequestBuilder.s(context.DZ("jobenddate")));
				}

				skip = context.DZ("jobdescription") == null;
				if (!skip) {
					query.Ys("JobDescription=" + context.DZ("jobdescription"));
				}

				skip = context.DZ("jobtype") == null;
				if (!skip) {
					query.Ys("JobTypeName=" + context.DZ("jobtype"));
				}

				skip = context.DZ("jobtypeid") == null;
				if (!skip) {
					query.Ys("JobTypeId=" + context.DZ("jobtypeid"));
				}

				skip = context.DZ("notes") == null;
				if (!skip) {
					// A notes value is accepted only when simplify is true and the number
					// StringHelper2.A returns for query.wX(), given 8d and the invariant culture,
					// is below 12. For example, with simplifyaggregates absent and a result of 11,
					// the value is kept. With simplifyaggregates set to false, or with a result of
					// 12 or more, the call throws the bad-request error that sends callers to
					// NotesAggregate.
					skip = !simplify || !(StringHelper2.A(query.wX(), 8d, System.Globalization.CultureInfo.InvariantCulture) < 12);
					if (!skip) {
						query.Yq(context.DZ("notes"));
					} else {
						throw QueryErrorFactory.CreateBadRequest("500", "This Notes field may not be updated in QBXMLVersion 12.0 or higher. Please use the NotesAggregate field instead.", new object[0]);
					}
				}

				skip = context.DZ("preferreddeliverymethod") == null;
				if (!skip) {
					// The method name is lowercased before it is compared, so Fax, FAX and fax all
					// produce PreferredDeliveryMethod=Fax. IncludePreferredDeliveryMethod=True is
					// sent first for any non-null value, so a value other than fax, email or none
					// leaves that flag set with no method entry.
					string method = context.DZ("preferreddeliverymethod").ToLower();
					query.Ys("IncludePreferredDeliveryMethod=True");
					skip = !method.Equals("fax");
					if (!skip) {
						query.Ys("PreferredDeliveryMethod=Fax");
					} else {
						skip = !method.Equals("email");
						if (!skip) {
							query.Ys("PreferredDeliveryMethod=Email");
						} else {
							skip = !method.Equals("none");
							if (!skip) {
								query.Ys("PreferredDeliveryMethod=None");
							}
						}
					}
				}

				skip = context.DZ("preferredpaymentmethodname") == null;
				if (!skip) {
					query.Ys("PreferredPaymentMethodName=" + context.DZ("preferredpaymentmethodname"));
				}

				skip = context.DZ("preferredpaymentmethodid") == null;
				if (!skip) {
					query.Ys("PreferredPaymentMethodId=" + context.DZ("preferredpaymentmethodid"));
				}
			} catch (Exception ex) {
				throw new ProcessingException(ex);
			}
		}

		/// <summary>
		/// Always sends SendContactsRet=true first, then handles the contact aggregates according
		/// to VF(). For 0, every request row becomes a new &lt;Contacts&gt; entry, and no row may
		/// carry an id. For 1, the entries the query already holds are rewritten as
		/// &lt;ContactsMod&gt;, optionally pruned by deleteabsentlines, and then the
		/// contactbehavior rows are applied to them in order. For any other VF() result, nothing
		/// else changes.
		/// </summary>
		protected internal void WriteContacts(RequestContext context, CustomerQueryBuilder query) {
			try {
				query.Ys("SendContactsRet=true");
				bool skip = VF() != 0;
				if (!skip) {
					// The count context.DV returns for contactfirstname sets both ContactsRetCount
					// and the loop length. Every row's contactid must be flagged by
					// StringHelper2.No; a single row with an id fails the whole call with the
					// bad-request error.
					int count = context.DV("contactfirstname");
					query.Ys("ContactsRetCount=" + count);
					for (int n = 0; n < count; n++) {
						if (!StringHelper2.No(context.yb("contactid", n))) {
							throw QueryErrorFactory.CreateBadRequest("500", "Cannot specify the ContactId when inserting a new Contact", new object[0]);
						}

						// Entry n holds the row's BuildContactXml output wrapped in <Contacts>.
						// With two rows, the query gets ContactsRetCount=2 and aggregates [0] and
						// [1].
						query.Ys("ContactsRetAggregate[" + n + "]=<Contacts>" + this.BuildContactXml(context, n) + "</Contacts>");
					}

					return;
				}

				skip = VF() != 1;
				if (!skip) {
					// existingCount is what StringHelper2.sQ makes of the current
					// ContactsRetCount, with 0 as the fallback. When the result is 0 the first
					// loop does nothing, so the first ADD lands at index 0.
					int existingCount = StringHelper2.sQ(query.Ys("ContactsRetCount"), 0);
					int behaviorCount = context.DV("contactbehavior");
					// positions is filled through positions.x with each existing ListId and its
					// index, and read back with positions.v so that behavior rows can find their
					// slot. absentIds starts out holding every existing ListId and is later
					// reduced to the ids the request does not mention.
					KeyValueMap<string, int> positions = new KeyValueMap<string, int>();
					StringSet<string> absentIds = new StringSet<string>();
					for (int n = 0; n < existingCount; n++) {
						CustomerRequestBuilder.ContactAggregate contact = new CustomerRequestBuilder.ContactAggregate();
						// Each existing entry is loaded and written back wrapped in <ContactsMod>.
						// Every later load of that slot in this method therefore sees
						// </ContactsMod>, and ContactAggregate.LoadFromXml takes the contact
						// methods up to that closing tag.
						contact.LoadFromXml(query.Ys("ContactsRetAggregate[" + n + "]"));
						query.Ys("ContactsRetAggregate[" + n + "]=<ContactsMod>" + contact.ToXml() + "</ContactsMod>");
						positions.x(contact.ListId, n);
						absentIds.Add(contact.ListId);
					}

					string deleteAbsent = context.DZ("deleteabsentlines");
					// Pruning runs only when the lowercased deleteabsentlines value contains
					// customercontacts. Every non-empty request contactid that names an existing
					// contact is removed from absentIds. Each id still left then has its aggregate
					// slot given an empty value, and its key is passed to positions.d. For
					// example, with existing ids A, B and C and request ids A and C, only B's slot
					// is emptied.
					skip = StringHelper2.No(deleteAbsent) || !deleteAbsent.ToLower().Contains("customercontacts");
					if (!skip) {
						int idCount = context.DV("contactid");
						for (int n = 0; n < idCount; n++) {
							string contactId = context.yb("contactid", n);
							skip = StringHelper2.No(contactId) || !absentIds.Contains(contactId);
							if (!skip) {
								absentIds.Remove(contactId);
							}
						}

						foreach (string key in absentIds) {
							int position = positions.v(key);
							query.Ys("ContactsRetAggregate[" + position + "]=");
							positions.d(key);
						}
					}

					// Behavior text is compared exactly and with case, so a row saying update or
					// Add matches no branch and is ignored. The same index n is used for
					// contactbehavior and for every other contact key, so each behavior applies to
					// the contact values at that position.
					int addedCount = 0;
					for (int n = 0; n < behaviorCount; n++) {
						string behavior = context.yb("contactbehavior", n);
						skip = !behavior.Equals("UPDATE");
						if (!skip) {
							string contactId = context.yb("contactid", n);
							// An UPDATE whose id is empty or not among the existing contacts is
							// dropped without an error. For a known id, the current aggregate is
							// loaded and the request row is laid over it by LoadFromRequest, so
							// only the non-null request values replace stored ones.
							skip = StringHelper2.No(contactId) || !positions.ContainsKey(contactId);
							if (!skip) {
								int position = positions.v(contactId);
								CustomerRequestBuilder.ContactAggregate contact = new CustomerRequestBuilder.ContactAggregate();
								contact.LoadFromXml(query.Ys("ContactsRetAggregate[" + position + "]"));
								contact.LoadFromRequest(context, n);
								query.Ys("ContactsRetAggregate[" + position + "]=<ContactsMod>" + contact.ToXml() + "</ContactsMod>");
							}
						} else {
							skip = !behavior.Equals("ADD");
							if (!skip) {
								// addedCount is raised before the id check, and the new entry goes
								// to index existingCount + addedCount - 1. With 2 existing
								// contacts, the first ADD writes index 2 and sets
								// ContactsRetCount=3, and the second writes index 3 and sets
								// ContactsRetCount=4. A row whose contactid survives
								// StringHelper2.No fails the call.
								addedCount++;
								CustomerRequestBuilder.ContactAggregate contact = new CustomerRequestBuilder.ContactAggregate();
								contact.LoadFromRequest(context, n);
								skip = StringHelper2.No(contact.ListId);
								if (!skip) {
									throw QueryErrorFactory.CreateBadRequest("500", "Cannot specify the ContactId when inserting a new Contact", new object[0]);
								}

								query.Ys("ContactsRetCount=" + (addedCount + existingCount));
								query.Ys("ContactsRetAggregate[" + (addedCount + existingCount - 1) + "]=<ContactsMod>" + contact.ToXml() + "</ContactsMod>");
							} else {
								skip = !behavior.Equals("DELETE");
								if (!skip) {
									// A DELETE must name a known id, or the call fails with the
									// not-found error carrying that id. A known contact is loaded
									// and passed through Clear, so the rewritten <ContactsMod>
									// entry holds only its ListID, its EditSequence and an empty
									// FirstName element.
									string contactId = context.yb("contactid", n);
									skip = StringHelper2.No(contactId) || !positions.ContainsKey(contactId);
									if (!skip) {
										int position = positions.v(contactId);
										CustomerRequestBuilder.ContactAggregate contact = new CustomerRequestBuilder.ContactAggregate();
										contact.LoadFromXml(query.Ys("ContactsRetAggregate[" + position + "]"));
										contact.Clear();
										query.Ys("ContactsRetAggregate[" + position + "]=<ContactsMod>" + contact.ToXml() + "</ContactsMod>");
									} else {
										throw QueryErrorFactory.CreateBadRequest("500", "The Contact with ID {0} could not be found.", new object[]
										{
											contactId
										});
									}
								}
							}
						}
					}
				}
			} catch (Exception ex) {
				throw new ProcessingException(ex);
			}
		}

		/// <summary>
		/// Writes one note aggregate entry per request note row; the loop count is what context.DV
		/// returns for note. When VF() returns 0, row i goes to index i as a bare &lt;Note&gt;, and
		/// AdditionalNotesCount is rewritten to i + 1 on each pass, so it ends at the row count.
		/// When VF() returns 1, each row either appends after the notes already on the query or
		/// rewrites one slot in place. Every note text goes through StringHelper2.hN.
		/// </summary>
		protected internal void WriteAdditionalNotes(RequestContext context, CustomerQueryBuilder query) {
			try {
				int noteCount = context.DV("note");
				// existingCount is read once, before the loop, with 0 as the StringHelper2.sQ
				// fallback. The value stays fixed as notes are appended, so the position of each
				// ADD depends only on addedCount.
				int existingCount = StringHelper2.sQ(query.Ys("AdditionalNotesCount"), 0);
				int addedCount = 0;
				for (int i = 0; i < noteCount; i++) {
					bool skip = VF() != 0;
					if (!skip) {
						query.Ys("AdditionalNotesCount=" + (i + 1));
						query.Ys("AdditionalNotesAggregate[" + i + "]=<Note>" + StringHelper2.hN(context.yb("note", i)) + "</Note>");
					} else {
						skip = VF() != 1;
						if (!skip) {
							string behavior = context.yb("notebehavior", i);
							string noteId = context.yb("noteid", i);
							// A row keeps its own behavior only when StringHelper2.sQ, given
							// noteid and -1 as the fallback, returns a number from 0 to
							// existingCount - 1. Any other result turns the row into an ADD. For
							// example, with 3 existing notes, a result of 1 keeps UPDATE, while a
							// result of 3 or -1 becomes ADD.
							skip = (StringHelper2.sQ(noteId, -1) >= 0 && !(StringHelper2.sQ(noteId, -1) > existingCount - 1));
							if (!skip) {
								behavior = "ADD";
							}

							skip = !behavior.Equals("ADD");
							if (!skip) {
								addedCount++;
								// The counter is incremented before this line, so the first added
								// note lands at existingCount. With 3 existing notes, the
								// first ADD writes index 3 and sets the count to 4, and the second
								// writes index 4 and sets the count to 5.
								int position = existingCount + addedCount - 1;
								query.Ys("AdditionalNotesCount=" + (position + 1));
								// An added note carries its slot index as its NoteID, so an ADD
								// that lands at index 3 writes <NoteID>3</NoteID> ahead of the
								// note text.
								query.Ys("AdditionalNotesAggregate[" + position + "]=<NoteID>" + position + "</NoteID><Note>" + StringHelper2.hN(context.yb("note", i)) + "</Note>");
							} else {
								skip = !behavior.Equals("UPDATE");
								if (!skip) {
									// An UPDATE writes to the slot named by the noteid text and
									// uses that same text as the NoteID. The count is left as it
									// is, because the check above keeps such ids below
									// existingCount. A behavior other than ADD or UPDATE is
									// ignored.
									query.Ys("AdditionalNotesAggregate[" + noteId + "]=<NoteID>" + noteId + "</NoteID><Note>" + StringHelper2.hN(context.yb("note", i)) + "</Note>");
								}
							}
						}
					}
				}
			} catch (Exception ex) {
				throw new ProcessingException(ex);
			}
		}

		/// <summary>
		/// Builds or merges the ship-to address aggregates. When VF() returns 0, each shiptoname
		/// row becomes a new entry built by BuildShipToXml. When VF() returns 1, the existing
		/// entries are loaded into AddressBuilder objects in a LineItemList, the first entry may be
		/// patched from the single shipping values, and the shiptobehavior rows then delete, update
		/// or add entries by name. After that, deleteabsentlines may drop entries, and the list is
		/// written back from index 0 with a new count.
		/// </summary>
		protected internal void WriteShipToAddresses(RequestContext context, CustomerQueryBuilder query) {
			try {
				// updatedNames collects the names matched by UPDATE rows and the names from ADD
				// rows, each followed by a comma. The deleteabsentlines pass below keeps only the
				// addresses whose names appear in it. DELETE rows never add to it.
				string updatedNames = "";
				bool skip = VF() != 0;
				if (!skip) {
					int count = context.DV("shiptoname");
					query.Ys("ShipToAddressCount=" + count);
					for (int j = 0; j < count; j++) {
						string addressXml = this.BuildShipToXml(context, j);
						query.Ys("ShipToAddressAggregate[" + j + "]=" + addressXml);
					}

					return;
				}

				skip = VF() != 1;
				if (!skip) {
					// Existing entries are loaded in index order, so list position k starts out
					// matching aggregate index k.
					int existingCount = StringHelper2.NR(query.Ys("ShipToAddressCount"));
					LineItemList addresses = new LineItemList();
					AddressBuilder address;
					for (int j = 0; j < existingCount; j++) {
						address = new AddressBuilder();
						address.v(query.Ys("ShipToAddressAggregate[" + j + "]"));
						addresses.Add(address);
					}

					int behaviorCount = context.DV("shiptobehavior");
					// The single shipping values are used only when there are no shiptobehavior
					// rows and at least one address exists, and they go to the first entry only.
					// Each non-empty value is handed to that entry, and the entry's l() text is
					// then written to ShipToAddressAggregate[0]. When behavior rows are present,
					// the shipping values are not used at all.
					skip = (behaviorCount != 0 || !(existingCount > 0));
					if (!skip) {
						address = (AddressBuilder)addresses.f(0);
						skip = StringHelper2.No(context.DZ("shippingline1"));
						if (!skip) {
							address.q(context.DZ("shippingline1"));
						}

						skip = StringHelper2.No(context.DZ("shippingline2"));
						if (!skip) {
							address.g(context.DZ("shippingline2"));
						}

						skip = StringHelper2.No(context.DZ("shippingline3"));
						if (!skip) {
							address.s(context.DZ("shippingline3"));
						}

						skip = StringHelper2.No(context.DZ("shippingline4"));
						if (!skip) {
							address.E(context.DZ("shippingline4"));
						}

						skip = StringHelper2.No(context.DZ("shippingline5"));
						if (!skip) {
							address.O(context.DZ("shippingline5"));
						}

						skip = StringHelper2.No(context.DZ("shippingcity"));
						if (!skip) {
							address.W(context.DZ("shippingcity"));
						}

						skip = StringHelper2.No(context.DZ("shippingstate"));
						if (!skip) {
							address.n(context.DZ("shippingstate"));
						}

						skip = StringHelper2.No(context.DZ("shippingpostalcode"));
						if (!skip) {
							address.i(context.DZ("shippingpostalcode"));
						}

						skip = StringHelper2.No(context.DZ("shippingcountry"));
						if (!skip) {
							address.m(context.DZ("shippingcountry"));
						}

						skip = StringHelper2.No(context.DZ("shippingnote"));
						if (!skip) {
							address.t(context.DZ("shippingnote"));
						}

						query.Ys("ShipToAddressAggregate[0]=" + address.l());
					}

					int index;
					for (index = 0; index < behaviorCount; index++) {
						// A DELETE hands the first address whose Name element equals shiptoname to
						// addresses.u and stops searching. A name that matches no address changes
						// nothing, and a deleted name is never recorded in updatedNames.
						string behavior = context.yb("shiptobehavior", index);
						skip = !behavior.Equals("DELETE");
						if (!skip) {
							string name = context.yb("shiptoname", index);
							for (int k = 0; k < addresses.VX(); k++) {
								address = (AddressBuilder)addresses.O(k);
								string addressXml = address.l();
								skip = !name.Equals(CustomerRequestBuilder.ExtractXmlValue(addressXml, "Name"));
								if (!skip) {
									addresses.u(k);
									break;
								}
							}
						} else {
							// An UPDATE changes the first address whose Name element matches,
							// passing it only the row's non-empty shipto values. DefaultShipTo
							// goes through address.R as 'DefaultShipTo=value' text, not through
							// the true or false normalization that BuildShipToXml applies.
							skip = !behavior.Equals("UPDATE");
							if (!skip) {
								string name = context.yb("shiptoname", index);
								bool found = false;
								for (int k = 0; k < addresses.VX(); k++) {
									address = (AddressBuilder)addresses.O(k);
									string addressXml = address.l();
									skip = !name.Equals(CustomerRequestBuilder.ExtractXmlValue(addressXml, "Name"));
									if (!skip) {
										skip = StringHelper2.No(context.yb("shiptoaddr1", index));
										if (!skip) {
											address.q(context.yb("shiptoaddr1", index));
										}

										skip = StringHelper2.No(context.yb("shiptoaddr2", index));
										if (!skip) {
											address.g(context.yb("shiptoaddr2", index));
										}

										skip = StringHelper2.No(context.yb("shiptoaddr3", index));
										if (!skip) {
											address.s(context.yb("shiptoaddr3", index));
										}

										skip = StringHelper2.No(context.yb("shiptoaddr4", index));
										if (!skip) {
											address.E(context.yb("shiptoaddr4", index));
										}

										skip = StringHelper2.No(context.yb("shiptoaddr5", index));
										if (!skip) {
											address.O(context.yb("shiptoaddr5", index));
										}

										skip = StringHelper2.No(context.yb("shiptocity", index));
										if (!skip) {
											address.W(context.yb("shiptocity", index));
										}

										skip = StringHelper2.No(context.yb("shiptostate", index));
										if (!skip) {
											address.n(context.yb("shiptostate", index));
										}

										skip = StringHelper2.No(context.yb("shiptocountry", index));
										if (!skip) {
											address.m(context.yb("shiptocountry", index));
										}

										skip = StringHelper2.No(context.yb("shiptopostalcode", index));
										if (!skip) {
											address.i(context.yb("shiptopostalcode", index));
										}

										skip = StringHelper2.No(context.yb("shiptonote", index));
										if (!skip) {
											address.t(context.yb("shiptonote", index));
										}

										skip = StringHelper2.No(context.yb("shiptodefaultshipto", index));
										if (!skip) {
											address.R("DefaultShipTo=" + context.yb("shiptodefaultshipto", index));
										}

										found = true;
										updatedNames = updatedNames + name + ",";
										break;
									}
								}

								// An UPDATE that matches no name appends a new address built by
								// BuildShipToXml for that row. Unlike the ADD branch, it leaves
								// updatedNames unchanged.
								skip = found;
								if (!skip) {
									address = new AddressBuilder();
									address.v(this.BuildShipToXml(context, index));
									addresses.Add(address);
								}
							} else {
								skip = !behavior.Equals("ADD");
								if (!skip) {
									// ADD always appends, even when an address with that name
									// already exists, and records the name in updatedNames.
									address = new AddressBuilder();
									address.v(this.BuildShipToXml(context, index));
									updatedNames = updatedNames + context.yb("shiptoname", index) + ",";
									addresses.Add(address);
								}
							}
						}
					}

					// Pruning runs only when the lowercased deleteabsentlines value contains
					// customershippingaddresses. An address whose name is not in updatedNames has
					// its first matching aggregate slot emptied and is handed to addresses.u, and
					// position is not advanced, so the entry that follows is checked at the same
					// position. For example, with updatedNames "Main,Dock," and addresses Main,
					// Warehouse and Dock, only Warehouse fails the check.
					skip = (VF() != 1 || StringHelper2.No(context.DZ("deleteabsentlines")));
					if (!skip) {
						string deleteAbsent = context.DZ("deleteabsentlines").ToLower();
						skip = !deleteAbsent.Contains("customershippingaddresses");
						if (!skip) {
							int position = 0;
							while (position < addresses.VX()) {
								address = (AddressBuilder)addresses.O(position);
								string addressName = address.R("Name");
								// The check looks for the whole name between commas, so "Main" is
								// not kept by a listed "MainOffice,".
								skip = ("," + updatedNames).IndexOf("," + addressName + ",") != -1;
								if (!skip) {
									int row = 0;
									// ShipToAddressCount is parsed with int.Parse on every pass,
									// so text that is not a number throws here, and the exception
									// ends up wrapped in a ProcessingException.
									while (row < int.Parse(query.Ys("ShipToAddressCount"))) {
										string existing = query.Ys("ShipToAddressAggregate[" + row + "]");
										skip = !addressName.Equals(CustomerRequestBuilder.ExtractXmlValue(existing, "Name"));
										if (!skip) {
											query.Ys("ShipToAddressAggregate[" + row + "]=");
											break;
										}

										row++;
									}

									addresses.u(position);
									continue;
								}

								position++;
							}
						}
					}

					// The full address list, after deletions, updates and additions, replaces the
					// query's aggregates from index 0. A slot blanked above is overwritten or lies
					// past the new count.
					query.Ys("ShipToAddressCount=" + addresses.VX());
					for (index = 0; index < addresses.VX(); index++) {
						address = (AddressBuilder)addresses.O(index);
						query.Ys("ShipToAddressAggregate[" + index + "]=" + address.l());
					}
				}
			} catch (Exception ex) {
				throw new ProcessingException(ex);
			}
		}

		/// <summary>
		/// Builds the inner elements of one ship-to address for request row i, in the fixed order
		/// Name, Addr1 to Addr5, City, State, PostalCode, Country, Note and DefaultShipTo. Parts
		/// flagged by StringHelper2.No are left out, so a row with no values gives an empty string.
		/// Every text value goes through StringHelper2.hN first.
		/// </summary>
		protected internal string BuildShipToXml(RequestContext context, int i) {
			string str = "";
			string result;
			bool skip = StringHelper2.No(context.yb("shiptoname", i));
			if (!skip) {
				str = str + "<Name>" + StringHelper2.hN(context.yb("shiptoname", i)) + "</Name>";
			}

			skip = StringHelper2.No(context.yb("shiptoaddr1", i));
			if (!skip) {
				str = str + "<Addr1>" + StringHelper2.hN(context.yb("shiptoaddr1", i)) + "</Addr1>";
			}

			skip = StringHelper2.No(context.yb("shiptoaddr2", i));
			if (!skip) {
				str = str + "<Addr2>" + StringHelper2.hN(context.yb("shiptoaddr2", i)) + "</Addr2>";
			}

			skip = StringHelper2.No(context.yb("shiptoaddr3", i));
			if (!skip) {
				str = str + "<Addr3>" + StringHelper2.hN(context.yb("shiptoaddr3", i)) + "</Addr3>";
			}

			skip = StringHelper2.No(context.yb("shiptoaddr4", i));
			if (!skip) {
				str = str + "<Addr4>" + StringHelper2.hN(context.yb("shiptoaddr4", i)) + "</Addr4>";
			}

			skip = StringHelper2.No(context.yb("shiptoaddr5", i));
			if (!skip) {
				str = str + "<Addr5>" + StringHelper2.hN(context.yb("shiptoaddr5", i)) + "</Addr5>";
			}

			skip = StringHelper2.No(context.yb("shiptocity", i));
			if (!skip) {
				str = str + "<City>" + StringHelper2.hN(context.yb("shiptocity", i)) + "</City>";
			}

			skip = StringHelper2.No(context.yb("shiptostate", i));
			if (!skip) {
				str = str + "<State>" + StringHelper2.hN(context.yb("shiptostate", i)) + "</State>";
			}

			skip = StringHelper2.No(context.yb("shiptopostalcode", i));
			if (!skip) {
				str = str + "<PostalCode>" + StringHelper2.hN(context.yb("shiptopostalcode", i)) + "</PostalCode>";
			}

			skip = StringHelper2.No(context.yb("shiptocountry", i));
			if (!skip) {
				str = str + "<Country>" + StringHelper2.hN(context.yb("shiptocountry", i)) + "</Country>";
			}

			skip = StringHelper2.No(context.yb("shiptonote", i));
			if (!skip) {
				str = str + "<Note>" + StringHelper2.hN(context.yb("shiptonote", i)) + "</Note>";
			}

			skip = StringHelper2.No(context.yb("shiptodefaultshipto", i));
			if (!skip) {
				// DefaultShipTo is written as literal true only when StringHelper2.sT returns true
				// for the row's value, with false as the fallback. Any other value that is
				// supplied is written as false.
				bool notDefault = !StringHelper2.sT(context.yb("shiptodefaultshipto", i), false);
				if (!notDefault) {
					str += "<DefaultShipTo>true</DefaultShipTo>";
				} else {
					str += "<DefaultShipTo>false</DefaultShipTo>";
				}
			}

			result = str;
			return result;
		}

		/// <summary>
		/// Builds the inner elements of one contact for row i, in the same order that
		/// ContactAggregate.ToXml uses: ListID, EditSequence, Salutation, FirstName, MiddleName,
		/// LastName, JobTitle. Text values go through StringHelper2.uV with false and true.
		/// contactmethods is appended last, exactly as given and with no uV pass, so it ends up
		/// inside the contact markup as raw text.
		/// </summary>
		protected internal string BuildContactXml(RequestContext context, int i) {
			string str = "";
			string result;
			bool skip = StringHelper2.No(context.yb("contactid", i));
			if (!skip) {
				str = str + "<ListID>" + StringHelper2.uV(context.yb("contactid", i), false, true) + "</ListID>";
			}

			skip = StringHelper2.No(context.yb("contacteditsequence", i));
			if (!skip) {
				str = str + "<EditSequence>" + StringHelper2.uV(context.yb("contacteditsequence", i), false, true) + "</EditSequence>";
			}

			skip = StringHelper2.No(context.yb("contactsalutation", i));
			if (!skip) {
				str = str + "<Salutation>" + StringHelper2.uV(context.yb("contactsalutation", i), false, true) + "</Salutation>";
			}

			skip = StringHelper2.No(context.yb("contactfirstname", i));
			if (!skip) {
				str = str + "<FirstName>" + StringHelper2.uV(context.yb("contactfirstname", i), false, true) + "</FirstName>";
			}

			skip = StringHelper2.No(context.yb("contactmiddlename", i));
			if (!skip) {
				str = str + "<MiddleName>" + StringHelper2.uV(context.yb("contactmiddlename", i), false, true) + "</MiddleName>";
			}

			skip = StringHelper2.No(context.yb("contactlastname", i));
			if (!skip) {
				str = str + "<LastName>" + StringHelper2.uV(context.yb("contactlastname", i), false, true) + "</LastName>";
			}

			skip = StringHelper2.No(context.yb("contactjobtitle", i));
			if (!skip) {
				str = str + "<JobTitle>" + StringHelper2.uV(context.yb("contactjobtitle", i), false, true) + "</JobTitle>";
			}

			skip = StringHelper2.No(context.yb("contactmethods", i));
			if (!skip) {
				str += context.yb("contactmethods", i);
			}

			result = str;
			return result;
		}

		/// <summary>
		/// Sends IncludeRetElements=ListID,EditSequence,DataExtRet, then passes each customfield
		/// row that has a name to query.x along with its value; a null value becomes an empty
		/// string. query.wr() is handed to query.Yt once before the loop when the count is
		/// positive, and again after it when at least one name went through. This method has no
		/// handler, so its exceptions are not wrapped.
		/// </summary>
		protected internal void WriteCustomFields(RequestContext context, CustomerQueryBuilder query) {
			int count = context.DV("customfield_name");
			bool written = false;
			query.Ys("IncludeRetElements=ListID,EditSequence,DataExtRet");
			if (count > 0) {
				query.Yt(query.wr());
			}

			for (int n = 0; n < count; n++) {
				string name = context.yb("customfield_name", n);
				bool hasName = !StringHelper2.No(name);
				if (hasName) {
					string value = context.yb("customfield_value", n);
					value = ((value != null) ? value : "");
					query.x(name, value);
					written = true;
				}
			}

			if (written) {
				query.Yt(query.wr());
			}
		}

		/// <summary>
		/// Writes indexed contactinfo name and value pairs. More than 8 rows fails at once with a
		/// bad-request error, before anything is written. AdditionalContactRefCount is set to the
		/// row count whenever it is positive. A row whose name StringHelper2.No flags is left
		/// unwritten but still counted, so the indexes keep their request positions, and a null
		/// value is sent as an empty string.
		/// </summary>
		protected internal void WriteAdditionalContactRefs(RequestContext context, CustomerQueryBuilder query) {
			int count = context.DV("contactinfo_name");
			bool flag = count > 8;
			if (flag) {
				throw QueryErrorFactory.CreateBadRequest("500", "Too much additional contact information specified. QuickBooks limits this information to no more than 8 entries.", new object[0]);
			}

			flag = count > 0;
			if (flag) {
				query.Ys("AdditionalContactRefCount=" + count);
			}

			for (int n = 0; n < count; n++) {
				string name = context.yb("contactinfo_name", n);
				string value = context.yb("contactinfo_value", n);
				flag = !StringHelper2.No(name);
				if (flag) {
					value = ((value != null) ? value : "");
					query.Ys("AdditionalContactRefContactName[" + n + "]=" + name);
					query.Ys("AdditionalContactRefContactValue[" + n + "]=" + value);
				}
			}
		}

		/// <summary>
		/// Reads with a new, empty StringSet as the column filter and an empty nextRows string.
		/// </summary>
		protected internal void ReadCustomers(RequestContext context, CustomerQueryBuilder query) {
			this.ReadCustomerResponse(context, query, "", new StringSet<string>());
		}

		/// <summary>
		/// First calls this.Y with query.wp(), then picks the output shape from the exact
		/// outputitem value. For shipto, note or contact, one row is produced per aggregate entry,
		/// with the customer fields repeated on each row. Any other value, or none, gives a single
		/// customer row: the customer fields, then ship-to, notes and contacts unless the filter
		/// excludes them, then additional contact info. Finally rows@next gets nextRows and
		/// context.FI() is called once.
		/// </summary>
		protected internal void ReadCustomerResponse(RequestContext context, CustomerQueryBuilder query, string nextRows, StringSet<string> includedColumns) {
			try {
				this.Y(context, null, query.wp());
				string outputItem = context.DZ("outputitem");
				bool skip = StringHelper2.No(outputItem) || !outputItem.Equals("shipto");
				if (!skip) {
					this.ReadShipToAddresses(context, query, true, nextRows, includedColumns);
				} else {
					skip = (StringHelper2.No(outputItem) || !outputItem.Equals("note"));
					if (!skip) {
						this.ReadNotes(context, query, true, nextRows, includedColumns);
					} else {
						skip = (StringHelper2.No(outputItem) || !outputItem.Equals("contact"));
						if (!skip) {
							this.ReadContacts(context, query, true, nextRows, includedColumns);
						} else {
							this.ReadCustomerFields(context, query, includedColumns);
							// When includedColumns.l() returns 0, every aggregate is read.
							// Otherwise each aggregate needs its own column name in the set:
							// ShipAddress, AdditionalNotesRet or ContactsRet. Additional contact
							// info is read whatever the filter holds.
							skip = (includedColumns.l() != 0 && !includedColumns.Contains("ShipAddress"));
							if (!skip) {
								this.ReadShipToAddresses(context, query, false, nextRows, includedColumns);
							}

							skip = (includedColumns.l() != 0 && !includedColumns.Contains("AdditionalNotesRet"));
							if (!skip) {
								this.ReadNotes(context, query, false, nextRows, includedColumns);
							}

							skip = (includedColumns.l() != 0 && !includedColumns.Contains("ContactsRet"));
							if (!skip) {
								this.ReadContacts(context, query, false, nextRows, includedColumns);
							}

							this.ReadAdditionalContactInfo(context, query, nextRows, includedColumns);
							context.yw("rows@next", nextRows);
							context.FI();
						}
					}
				}
			} catch (Exception ex) {
				throw new ProcessingException(ex);
			}
		}

		/// <summary>
		/// Copies each ship-to aggregate into the indexed shipto output values, taking Name, the
		/// address lines, City, State, PostalCode, Country, Note and DefaultShipTo from each entry.
		/// In single-item mode, every entry is written at row 0 and followed by the customer
		/// fields, rows@next and a context.FI() call. Otherwise the entries fill rows 0, 1, 2 and
		/// so on, so three addresses fill rows 0 to 2 and FI is left to the caller.
		/// </summary>
		private void ReadShipToAddresses(RequestContext context, CustomerQueryBuilder query, bool singleItem, string nextRows, StringSet<string> includedColumns) {
			int columnCount = includedColumns.l();
			int count = StringHelper2.NR(query.Ys("ShipToAddressCount"));
			int row = -1;
			for (int n = 0; n < count; n++) {
				bool skip = !singleItem;
				if (!skip) {
					row = 0;
				} else {
					row++;
				}

				// When the filter leaves out ShipAddress, single-item mode still produces a
				// customer row for each address, only without the shipto values.
				skip = (columnCount != 0 && !includedColumns.Contains("ShipAddress"));
				if (!skip) {
					string input = query.Ys("ShipToAddressAggregate[" + n + "]");
					context.Xy("shiptoname", CustomerRequestBuilder.ExtractXmlValue(input, "Name"), row);
					context.Xy("shiptoaddr1", CustomerRequestBuilder.ExtractXmlValue(input, "Addr1"), row);
					context.Xy("shiptoaddr2", CustomerRequestBuilder.ExtractXmlValue(input, "Addr2"), row);
					context.Xy("shiptoaddr3", CustomerRequestBuilder.ExtractXmlValue(input, "Addr3"), row);
					context.Xy("shiptoaddr4", CustomerRequestBuilder.ExtractXmlValue(input, "Addr4"), row);
					context.Xy("shiptoaddr5", CustomerRequestBuilder.ExtractXmlValue(input, "Addr5"), row);
					context.Xy("shiptocity", CustomerRequestBuilder.ExtractXmlValue(input, "City"), row);
					context.Xy("shiptostate", CustomerRequestBuilder.ExtractXmlValue(input, "State"), row);
					context.Xy("shiptopostalcode", CustomerRequestBuilder.ExtractXmlValue(input, "PostalCode"), row);
					context.Xy("shiptocountry", CustomerRequestBuilder.ExtractXmlValue(input, "Country"), row);
					context.Xy("shiptonote", CustomerRequestBuilder.ExtractXmlValue(input, "Note"), row);
					context.Xy("shiptodefaultshipto", CustomerRequestBuilder.ExtractXmlValue(input, "DefaultShipTo"), row);
				}

				skip = !singleItem;
				if (!skip) {
					this.ReadCustomerFields(context, query, includedColumns);
					// Each single-item row gets the caller's nextRows as rows@next before
					// context.FI() is called, the same pair that ReadCustomerResponse uses for its
					// single-row case.
					context.yw("rows@next", nextRows);
					context.FI();
				}
			}
		}

		/// <summary>
		/// Follows the pattern of ReadShipToAddresses for ContactsRetAggregate entries, writing
		/// contactid, the edit sequence, the name parts and the job title from the matching
		/// elements. It uses the same row numbering and the same single-item handling.
		/// </summary>
		private void ReadContacts(RequestContext context, CustomerQueryBuilder query, bool singleItem, string nextRows, StringSet<string> includedColumns) {
			int columnCount = includedColumns.l();
			int count = StringHelper2.NR(query.Ys("ContactsRetCount"));
			int row = -1;
			for (int n = 0; n < count; n++) {
				bool skip = !singleItem;
				if (!skip) {
					row = 0;
				} else {
					row++;
				}

				skip = (columnCount != 0 && !includedColumns.Contains("ContactsRet"));
				if (!skip) {
					string input = query.Ys("ContactsRetAggregate[" + n + "]");
					context.Xy("contactid", CustomerRequestBuilder.ExtractXmlValue(input, "ListID"), row);
					context.Xy("contacteditsequence", CustomerRequestBuilder.ExtractXmlValue(input, "EditSequence"), row);
					context.Xy("contactsalutation", CustomerRequestBuilder.ExtractXmlValue(input, "Salutation"), row);
					context.Xy("contactfirstname", CustomerRequestBuilder.ExtractXmlValue(input, "FirstName"), row);
					context.Xy("contactmiddlename", CustomerRequestBuilder.ExtractXmlValue(input, "MiddleName"), row);
					context.Xy("contactlastname", CustomerRequestBuilder.ExtractXmlValue(input, "LastName"), row);
					context.Xy("contactjobtitle", CustomerRequestBuilder.ExtractXmlValue(input, "JobTitle"), row);
					// contactmethods is filled only when <AdditionalContactRef> appears after the
					// first character of the entry. Its text is what StringHelper.g returns
					// between that tag's index and the index of </ContactsRet>, the same span that
					// ContactAggregate.LoadFromXml takes.
					skip = (input.IndexOf("<AdditionalContactRef>") <= 0);
					if (!skip) {
						context.Xy("contactmethods", StringHelper.g(input, input.IndexOf("<AdditionalContactRef>"), input.IndexOf("</ContactsRet>")), row);
					}
				}

				skip = !singleItem;
				if (!skip) {
					this.ReadCustomerFields(context, query, includedColumns);
					context.yw("rows@next", nextRows);
					context.FI();
				}
			}
		}

		/// <summary>
		/// Writes noteid, date and note for each AdditionalNotesAggregate entry, with the same row
		/// numbering and single-item handling as ReadShipToAddresses. When simplify is on and the
		/// call is not single-item, it also joins the entries into one text, each as 'date: note'
		/// separated by a blank line. For example, two entries dated D1 and D2 give 'D1:
		/// first\r\n\r\nD2: second'.
		/// </summary>
		private void ReadNotes(RequestContext context, CustomerQueryBuilder query, bool singleItem, string nextRows, StringSet<string> includedColumns) {
			// simplify defaults to true, as it does in WriteCustomerFields, and only a supplied
			// simplifyaggregates value, passed through StringHelper2.sT, changes it.
			bool simplify = true;
			bool skip = StringHelper2.No(context.DZ("simplifyaggregates"));
			if (!skip) {
				simplify = StringHelper2.sT(context.DZ("simplifyaggregates"), false);
			}

			// version is what StringHelper2.A makes of query.wX(), given 8d and the invariant
			// culture. The joined text is written to notes only when version is 12 or more, the
			// same boundary at which WriteCustomerFields stops accepting a notes value.
			double version = StringHelper2.A(query.wX(), 8d, System.Globalization.CultureInfo.InvariantCulture);
			QbXmlBuffer notesText;
			notesText = new QbXmlBuffer();
			int count = StringHelper2.NR(query.Ys("AdditionalNotesCount"));
			int row = -1;
			for (int n = 0; n < count; n++) {
				skip = !singleItem;
				if (!skip) {
					row = 0;
				} else {
					row++;
				}

				string input = query.Ys("AdditionalNotesAggregate[" + n + "]");
				string date = CustomerRequestBuilder.ExtractXmlValue(input, "Date");
				string note = CustomerRequestBuilder.ExtractXmlValue(input, "Note");
				// The joined text is built only outside single-item mode. In single-item mode each
				// note already sits on its own row, and notes is not written at the end.
				skip = (!simplify || singleItem);
				if (!skip) {
					skip = (notesText.B() <= 0);
					if (!skip) {
						notesText.wX("\r\n\r\n");
					}

					notesText.wX(date + ": " + note);
				}

				context.Xy("noteid", CustomerRequestBuilder.ExtractXmlValue(input, "NoteID"), row);
				context.Xy("date", date, row);
				context.Xy("note", note, row);
				skip = !singleItem;
				if (!skip) {
					this.ReadCustomerFields(context, query, includedColumns);
					context.yw("rows@next", nextRows);
					context.FI();
				}
			}

			skip = (!simplify || singleItem || version < 12);
			if (!skip) {
				context.yw("notes", notesText.ToString());
			}
		}

		/// <summary>
		/// Always writes AdditionalContactInfo from the entries the query holds. Here simplify
		/// defaults to false, unlike the notes paths. Unsimplified entries become
		/// &lt;ContactInfo&gt; elements with Name and Value; the value goes through
		/// StringHelper2.hN unless it is flagged empty, while the name goes in as given. Simplified
		/// entries become 'name: value' lines joined by a single line break, so entries Phone and
		/// Fax give 'Phone: v1\r\nFax: v2'.
		/// </summary>
		private void ReadAdditionalContactInfo(RequestContext context, CustomerQueryBuilder query, string nextRows, StringSet<string> includedColumns) {
			bool simplify = false;
			bool skip = StringHelper2.No(context.DZ("simplifyaggregates"));
			if (!skip) {
				simplify = StringHelper2.sT(context.DZ("simplifyaggregates"), false);
			}

			QbXmlBuffer infoText;
			infoText = new QbXmlBuffer();
			int count = StringHelper2.NR(query.Ys("AdditionalContactRefCount"));
			for (int n = 0; n < count; n++) {
				string name = query.Ys("AdditionalContactRefContactName[" + n + "]");
				string value = query.Ys("AdditionalContactRefContactValue[" + n + "]");
				skip = !simplify;
				if (!skip) {
					skip = (infoText.B() <= 0);
					if (!skip) {
						infoText.wX("\r\n");
					}

					infoText.wX(name + ": " + value);
				} else {
					infoText.wX(string.Format("<ContactInfo><Name>{0}</Name><Value>{1}</Value></ContactInfo>", name, StringHelper2.No(value) ? "" : StringHelper2.hN(value)));
				}
			}

			context.yw("AdditionalContactInfo", infoText.ToString());
		}

		/// <summary>
		/// Returns the text between the first opening tag and the first closing tag with the given
		/// name, passed through StringHelper2.hh; attributes on the opening tag make it unfindable.
		/// For '&lt;Name&gt;Main&lt;/Name&gt;', start is 6 and end is 10, and StringHelper.g gets
		/// those two values. When both tags are missing, start is the tag length minus 1 and end is
		/// -1, so hh receives the empty string. '&lt;Note&gt;&lt;/Note&gt;' also yields the empty
		/// string, because end equals start.
		/// </summary>
		public static string ExtractXmlValue(string xml, string tag) {
			string text = "";
			int start = xml.IndexOf("<" + tag + ">") + ("<" + tag + ">").Length;
			int end = xml.IndexOf("</" + tag + ">");
			bool found = end > start;
			if (found) {
				text = StringHelper.g(xml, start, end);
			}

			text = StringHelper2.hh(text);
			return text;
		}

		/// <summary>
		/// Copies the customer-level values from the query into named outputs. When
		/// includedColumns.l() returns 0, every block runs. Otherwise a block runs only when its
		/// column name is in the set, and one column can drive several outputs, as ClassRef does
		/// for classid and classname and MiddleName does for middleinitial. Job values are written
		/// only when includejobs is present and BoolFormatter.f returns true for it. DataExtRet
		/// comes last and hands query.wp() to this.A.
		/// </summary>
		protected internal void ReadCustomerFields(RequestContext context, CustomerQueryBuilder query, StringSet<string> includedColumns) {
			int columnCount = includedColumns.l();
			bool skip = columnCount != 0 && !includedColumns.Contains("AccountNumber");
			if (!skip) {
				context.yw("accountnumber", query.l());
			}

			skip = (columnCount != 0 && !includedColumns.Contains("ListID"));
			if (!skip) {
				context.yw("id", query.wr());
			}

			skip = (columnCount != 0 && !includedColumns.Contains("Name"));
			if (!skip) {
				context.yw("name", query.wj());
			}

			skip = (columnCount != 0 && !includedColumns.Contains("FullName"));
			if (!skip) {
				context.yw("fullname", query.Ys("FullName"));
			}

			skip = (columnCount != 0 && !includedColumns.Contains("FirstName"));
			if (!skip) {
				context.yw("firstname", query.Ys("FirstName"));
			}

			skip = (columnCount != 0 && !includedColumns.Contains("MiddleName"));
			if (!skip) {
				context.yw("middleinitial", query.Ys("MiddleInitial"));
			}

			skip = (columnCount != 0 && !includedColumns.Contains("LastName"));
			if (!skip) {
				context.yw("lastname", query.Ys("LastName"));
			}

			skip = (columnCount != 0 && !includedColumns.Contains("Salutation"));
			if (!skip) {
				context.yw("salutation", query.Ys("Salutation"));
			}

			skip = (columnCount != 0 && !includedColumns.Contains("CompanyName"));
			if (!skip) {
				context.yw("company", query.t());
			}

			skip = (columnCount != 0 && !includedColumns.Contains("Contact"));
			if (!skip) {
				context.yw("contact", query.u());
			}

			skip = (columnCount != 0 && !includedColumns.Contains("AltContact"));
			if (!skip) {
				context.yw("alternatecontact", query.A());
			}

			skip = (columnCount != 0 && !includedColumns.Contains("Phone"));
			if (!skip) {
				context.yw("phone", query.wV());
			}

			skip = (columnCount != 0 && !includedColumns.Contains("Fax"));
			if (!skip) {
				context.yw("fax", query.wg());
			}

			skip = (columnCount != 0 && !includedColumns.Contains("AltPhone"));
			if (!skip) {
				context.yw("alternatephone", query.g());
			}

			skip = (columnCount != 0 && !includedColumns.Contains("Email"));
			if (!skip) {
				context.yw("email", query.wH());
			}

			skip = (columnCount != 0 && !includedColumns.Contains("Cc"));
			if (!skip) {
				context.yw("cc", query.Ys("Cc"));
			}

			skip = (columnCount != 0 && !includedColumns.Contains("ClassRef"));
			if (!skip) {
				context.yw("classid", query.Ys("ClassId"));
			}

			skip = (columnCount != 0 && !includedColumns.Contains("ClassRef"));
			if (!skip) {
				context.yw("classname", query.Ys("ClassName"));
			}

			skip = (columnCount != 0 && !includedColumns.Contains("Notes"));
			if (!skip) {
				context.yw("notes", query.wC());
			}

			skip = (columnCount != 0 && !includedColumns.Contains("PreferredDeliveryMethod"));
			if (!skip) {
				context.yw("preferreddeliverymethod", query.Ys("PreferredDeliveryMethod"));
			}

			// Here the emptiness check sits inside the parentheses. With no filter, balance is
			// always written, and a null becomes an empty string; with a filter, the value must
			// also be non-empty. customerbalance and creditlimit follow the same grouping.
			skip = (columnCount != 0 && (!includedColumns.Contains("TotalBalance") || StringHelper2.No(query.O())));
			if (!skip) {
				context.yw("balance", query.O() ?? "");
			}

			skip = (columnCount != 0 && (!includedColumns.Contains("Balance") || StringHelper2.No(query.Ys("NonInclusiveBalance"))));
			if (!skip) {
				context.yw("customerbalance", query.Ys("NonInclusiveBalance") ?? "");
			}

			skip = (columnCount != 0 && !includedColumns.Contains("PreferredPaymentMethodRef"));
			if (!skip) {
				context.yw("preferredpaymentmethodname", query.Ys("PreferredPaymentMethodName"));
			}

			skip = (columnCount != 0 && !includedColumns.Contains("PreferredPaymentMethodRef"));
			if (!skip) {
				context.yw("preferredpaymentmethodid", query.Ys("PreferredPaymentMethodId"));
			}

			skip = (columnCount != 0 && !includedColumns.Contains("BillAddress"));
			if (!skip) {
				this.d(context, "billing", query.f());
			}

			skip = (columnCount != 0 && !includedColumns.Contains("ShipAddress"));
			if (!skip) {
				this.d(context, "shipping", query.wd());
			}

			skip = (columnCount != 0 && !includedColumns.Contains("Sublevel"));
			if (!skip) {
				context.yw("sublevel", query.Ys("Sublevel"));
			}

			skip = (columnCount != 0 && !includedColumns.Contains("EditSequence"));
			if (!skip) {
				context.yw("editsequence", query.Ys("EditSequence"));
			}

			// && binds tighter than ||, so an empty TimeCreated is skipped even when there is no
			// filter. For example, when includedColumns.l() returns 0 and StringHelper2.No flags
			// TimeCreated, skip is true. TimeModified and the three job dates are grouped the same
			// way.
			skip = (columnCount != 0 && !includedColumns.Contains("TimeCreated") || StringHelper2.No(query.Ys("TimeCreated")));
			if (!skip) {
				context.yw("timecreated", query.Ys("TimeCreated"));
			}

			skip = (columnCount != 0 && !includedColumns.Contains("TimeModified") || StringHelper2.No(query.Ys("TimeModified")));
			if (!skip) {
				context.yw("timemodified", query.Ys("TimeModified"));
			}

			skip = (columnCount != 0 && (!includedColumns.Contains("CreditLimit") || StringHelper2.No(query.wI())));
			if (!skip) {
				context.yw("creditlimit", query.wI());
			}

			skip = (columnCount != 0 && !includedColumns.Contains("CustomerTypeRef"));
			if (!skip) {
				context.yw("type", query.wA());
				context.yw("typeid", query.we());
			}

			skip = (columnCount != 0 && !includedColumns.Contains("ResaleNumber"));
			if (!skip) {
				context.yw("resalenumber", query.wy());
			}

			skip = (columnCount != 0 && !includedColumns.Contains("SalesRepRef"));
			if (!skip) {
				context.yw("salesrep", query.wN());
				context.yw("salesrepid", query.wu());
			}

			skip = (columnCount != 0 && !includedColumns.Contains("ParentRef"));
			if (!skip) {
				context.yw("parentname", query.wf());
				context.yw("parentid", query.wO());
			}

			skip = (columnCount != 0 && !includedColumns.Contains("SalesTaxCodeRef"));
			if (!skip) {
				context.yw("taxcode", query.wZ());
				context.yw("taxcodeid", query.wk());
			}

			skip = (columnCount != 0 && !includedColumns.Contains("ItemSalesTaxRef"));
			if (!skip) {
				context.yw("taxitem", query.lw());
				context.yw("taxitemid", query.lS());
			}

			skip = (columnCount != 0 && !includedColumns.Contains("SalesTaxCountry"));
			if (!skip) {
				context.yw("salestaxcountry", query.Ys("SalesTaxCountry"));
			}

			skip = (columnCount != 0 && !includedColumns.Contains("PriceLevelRef"));
			if (!skip) {
				context.yw("pricelevel", query.Ys("PriceLevelName"));
				context.yw("pricelevelid", query.Ys("PriceLevelId"));
			}

			skip = (columnCount != 0 && !includedColumns.Contains("TermsRef"));
			if (!skip) {
				context.yw("terms", query.lb());
				context.yw("termsid", query.ll());
			}

			skip = (columnCount != 0 && !includedColumns.Contains("CurrencyRef"));
			if (!skip) {
				context.yw("currencyname", query.Ys("CurrencyName"));
				context.yw("currencyid", query.Ys("CurrencyId"));
			}

			skip = (columnCount != 0 && !includedColumns.Contains("IsActive"));
			if (!skip) {
				// isactive goes through StringHelper2.Nu. The credit card month and year are
				// joined to an empty string so that they are written as text.
				context.yw("isactive", StringHelper2.Nu(query.wM()));
			}

			skip = (columnCount != 0 && !includedColumns.Contains("CreditCardInfo"));
			if (!skip) {
				context.yw("creditcardaddress", query.d());
				context.yw("creditcardexpmonth", query.wS() + "");
				context.yw("creditcardexpyear", query.ww() + "");
				context.yw("creditcardnameoncard", query.wl());
				context.yw("creditcardnumber", query.wb());
				context.yw("creditcardpostalcode", query.wQ());
			}

			string includeJobs = context.DZ("includejobs");
			skip = (StringHelper2.No(includeJobs) || !BoolFormatter.f(includeJobs));
			if (!skip) {
				skip = (columnCount != 0 && !includedColumns.Contains("JobStatus"));
				if (!skip) {
					context.yw("jobstatus", query.Ys("JobStatus"));
				}

				skip = (columnCount != 0 && !includedColumns.Contains("JobStartDate") || StringHelper2.No(query.Ys("JobStartDate")));
				if (!skip) {
					context.yw("jobstartdate", query.Ys("JobStartDate"));
				}

				skip = (columnCount != 0 && !includedColumns.Contains("JobProjectedEndDate") || StringHelper2.No(query.Ys("JobProjectedEndDate")));
				if (!skip) {
					context.yw("jobprojectedenddate", query.Ys("JobProjectedEndDate"));
				}

				skip = (columnCount != 0 && !includedColumns.Contains("JobEndDate") || StringHelper2.No(query.Ys("JobEndDate")));
				if (!skip) {
					context.yw("jobenddate", query.Ys("JobEndDate"));
				}

				// The job description is written when either JobDescription or JobDesc is in the
				// filter.
				skip = (columnCount != 0 && !includedColumns.Contains("JobDescription") && !includedColumns.Contains("JobDesc"));
				if (!skip) {
					context.yw("jobdescription", query.Ys("JobDescription"));
				}

				skip = (columnCount != 0 && !includedColumns.Contains("JobTypeRef"));
				if (!skip) {
					context.yw("jobtype", query.Ys("JobTypeName"));
				}

				skip = (columnCount != 0 && !includedColumns.Contains("JobTypeRef"));
				if (!skip) {
					context.yw("jobtypeid", query.Ys("JobTypeId"));
				}
			}

			skip = (columnCount != 0 && !includedColumns.Contains("DataExtRet"));
			if (!skip) {
				this.A(context, query.wp());
			}
		}

		/// <summary>
		/// Holds one contact's fields as text while WriteContacts merges request rows into existing
		/// entries. ToXml leaves out a null field but writes an empty string as an empty element.
		/// LoadFromXml and LoadFromRequest overwrite only the fields they find, so the other fields
		/// keep their earlier values.
		/// </summary>
		internal sealed class ContactAggregate {
			/// <summary>
			/// Fields change only for tags that appear in xml, and text flagged by StringHelper2.No
			/// changes nothing. The contact methods run from &lt;AdditionalContactRef&gt; to
			/// &lt;/ContactsRet&gt; when the text holds &lt;ContactsRet&gt;, and to
			/// &lt;/ContactsMod&gt; otherwise, which is the form WriteContacts gives to the entries
			/// it rewrites.
			/// </summary>
			public void LoadFromXml(string xml) {
				bool skip = StringHelper2.No(xml);
				if (!skip) {
					skip = (xml.IndexOf("<ListID>") <= -1);
					if (!skip) {
						this.ListId = CustomerRequestBuilder.ExtractXmlValue(xml, "ListID");
					}

					skip = (xml.IndexOf("<EditSequence>") <= -1);
					if (!skip) {
						this.EditSequence = CustomerRequestBuilder.ExtractXmlValue(xml, "EditSequence");
					}

					skip = (xml.IndexOf("<Salutation>") <= -1);
					if (!skip) {
						this.Salutation = CustomerRequestBuilder.ExtractXmlValue(xml, "Salutation");
					}

					skip = (xml.IndexOf("<FirstName>") <= -1);
					if (!skip) {
						this.FirstName = CustomerRequestBuilder.ExtractXmlValue(xml, "FirstName");
					}

					skip = (xml.IndexOf("<MiddleName>") <= -1);
					if (!skip) {
						this.MiddleName = CustomerRequestBuilder.ExtractXmlValue(xml, "MiddleName");
					}

					skip = (xml.IndexOf("<LastName>") <= -1);
					if (!skip) {
						this.LastName = CustomerRequestBuilder.ExtractXmlValue(xml, "LastName");
					}

					skip = (xml.IndexOf("<JobTitle>") <= -1);
					if (!skip) {
						this.JobTitle = CustomerRequestBuilder.ExtractXmlValue(xml, "JobTitle");
					}

					skip = (xml.IndexOf("<AdditionalContactRef>") <= -1);
					if (!skip) {
						skip = (xml.IndexOf("<ContactsRet>") <= -1);
						if (!skip) {
							this.ContactMethods = StringHelper.g(xml, xml.IndexOf("<AdditionalContactRef>"), xml.IndexOf("</ContactsRet>"));
						} else {
							this.ContactMethods = StringHelper.g(xml, xml.IndexOf("<AdditionalContactRef>"), xml.IndexOf("</ContactsMod>"));
						}
					}
				}
			}

			/// <summary>
			/// Only non-null request values are copied, so an empty string does replace a stored
			/// value. The contactid value becomes ListId, and the ADD branch of WriteContacts
			/// rejects the row when StringHelper2.No does not flag that ListId.
			/// </summary>
			public void LoadFromRequest(RequestContext context, int index) {
				bool skip = context.yb("contactid", index) == null;
				if (!skip) {
					this.ListId = context.yb("contactid", index);
				}

				skip = context.yb("contacteditsequence", index) == null;
				if (!skip) {
					this.EditSequence = context.yb("contacteditsequence", index);
				}

				skip = context.yb("contactsalutation", index) == null;
				if (!skip) {
					this.Salutation = context.yb("contactsalutation", index);
				}

				skip = context.yb("contactfirstname", index) == null;
				if (!skip) {
					this.FirstName = context.yb("contactfirstname", index);
				}

				skip = context.yb("contactmiddlename", index) == null;
				if (!skip) {
					this.MiddleName = context.yb("contactmiddlename", index);
				}

				skip = context.yb("contactlastname", index) == null;
				if (!skip) {
					this.LastName = context.yb("contactlastname", index);
				}

				skip = context.yb("contactjobtitle", index) == null;
				if (!skip) {
					this.JobTitle = context.yb("contactjobtitle", index);
				}

				skip = context.yb("contactmethods", index) == null;
				if (!skip) {
					this.ContactMethods = context.yb("contactmethods", index);
				}
			}

			/// <summary>
			/// Emits elements in the same order as BuildContactXml and skips only null fields. Text
			/// fields go through StringHelper2.uV with false and true, and ContactMethods is
			/// appended exactly as stored.
			/// </summary>
			public string ToXml() {
				string str = "";
				bool skip = this.ListId == null;
				if (!skip) {
					str = str + "<ListID>" + StringHelper2.uV(this.ListId, false, true) + "</ListID>";
				}

				skip = this.EditSequence == null;
				if (!skip) {
					str = str + "<EditSequence>" + StringHelper2.uV(this.EditSequence, false, true) + "</EditSequence>";
				}

				skip = this.Salutation == null;
				if (!skip) {
					str = str + "<Salutation>" + StringHelper2.uV(this.Salutation, false, true) + "</Salutation>";
				}

				skip = this.FirstName == null;
				if (!skip) {
					str = str + "<FirstName>" + StringHelper2.uV(this.FirstName, false, true) + "</FirstName>";
				}

				skip = this.MiddleName == null;
				if (!skip) {
					str = str + "<MiddleName>" + StringHelper2.uV(this.MiddleName, false, true) + "</MiddleName>";
				}

				skip = this.LastName == null;
				if (!skip) {
					str = str + "<LastName>" + StringHelper2.uV(this.LastName, false, true) + "</LastName>";
				}

				skip = this.JobTitle == null;
				if (!skip) {
					str = str + "<JobTitle>" + StringHelper2.uV(this.JobTitle, false, true) + "</JobTitle>";
				}

				skip = this.ContactMethods == null;
				if (!skip) {
					str += this.ContactMethods;
				}

				string result = str;
				return result;
			}

			/// <summary>
			/// ListId and EditSequence are left untouched, and FirstName becomes an empty string
			/// rather than null. ToXml after Clear therefore gives ListID and EditSequence when
			/// they are set, plus an empty FirstName element, and nothing else.
			/// </summary>
			public void Clear() {
				this.FirstName = "";
				this.Salutation = null;
				this.MiddleName = null;
				this.LastName = null;
				this.JobTitle = null;
				this.ContactMethods = null;
			}

			/// <summary>
			/// Every field starts as null, which ToXml treats as absent.
			/// </summary>
			public string ListId = null;

			public string EditSequence = null;

			public string Salutation = null;

			public string FirstName = null;

			public string MiddleName = null;

			public string LastName = null;

			public string JobTitle = null;

			public string ContactMethods = null;
		}

		/// <summary>
		/// A single static string listing output names with descriptions. It ends with the
		/// BaseRequestBuilder fragments and with the billing and shipping fragments from
		/// BaseRequestBuilder.t. ReadCustomerFields and the aggregate readers write under many of
		/// these names, such as accountnumber, id and fullname.
		/// </summary>
		public static string OutputFieldSpec = "<output name=accountnumber                 desc='The account number of the customer.'/>"
			+ "<output name=id                          desc='The unique identifier for this customer.'/>"
			+ "<output name=name                        desc='The name of the customer.'/>"
			+ "<output name=fullname                    desc='The full name of the customer, including parents in the form Parent:Customer.'/>"
			+ "<output name=firstname                   desc='The first name of the customer.'/>"
			+ "<output name=middleinitial               desc='The middle initial of the customer.'/>"
			+ "<output name=salutation                  desc='A salutation, such as Mr., Mrs., etc.'/>"
			+ "<output name=lastname                    desc='The last name of the customer.'/>"
			+ "<output name=company                     desc='The name of the company for the customer.'/>"
			+ "<output name=contact                     desc='The name of the main contact person for the customer.'/>"
			+ "<output name=alternatecontact            desc='The name of an alternate contact person for the customer.'/>"
			+ "<output name=printas                     desc='The name print on check. This field only works for QuickBooks Online.'/>"
			+ "<output name=phone                       desc='The main telephone number for the customer.'/>"
			+ "<output name=fax                         desc='The Fax number for the customer.'/>"
			+ "<output name=alternatephone              desc='The alternate telephone number for the customer.'/>"
			+ "<output name=email                       desc='The email address for communicating with the customer.'/>"
			+ "<output name=cc                          desc='A cc email associated with the customer.'/>"
			+ "<output name=classid                     desc='A reference to the class of a customer.'/>"
			+ "<output name=classref                    desc='A reference to the class of a customer.'/>"
			+ "<output name=notes                       desc='Notes on this customer.'/>"
			+ "<output name=notesaggregate              desc='AdditionalNotesAggregate for this customer.'/>"
			+ "<output name=additionalcontactinfo       desc='AdditionalContactInfo for this customer.'/>"
			+ "<output name=preferreddeliverymethod     desc='The preferred delivery method of the customer.'/>"
			+ "<output name=sublevel                    desc='The number of ancestors this Customer has.'/>"
			+ "<output name=editsequence                desc='An identifier for this copy of the object, used for versioning.'/>"
			+ "<output name=balance                     desc='The balance owned by this customer including sub-customers.'/>"
			+ "<output name=customerbalance             desc='The balance of the Customer, not including sub-customers.'/>"
			+ "<output name=parentname                  desc='This is a reference to a parent Customer.'/>"
			+ "<output name=parentid                    desc='This is a reference to a parent Customer.'/>"
			+ "<output name=preferredpaymentmethodname  desc='This is a reference to the preferred payment method for the Customer.'/>"
			+ "<output name=preferredpaymentmethodid    desc='This is a reference to the preferred payment method for the Customer.'/>"
			+ "<output name=resalenumber                desc='The resale number of the Customer, if he/she has one.'/>"
			+ "<output name=salesrep                    desc='A reference to a sales rep for the Customer.'/>"
			+ "<output name=salesrepid                  desc='A reference to a sales rep for the Customer.'/>"
			+ "<output name=isactive                    desc='Whether or not entity is active.'/>"
			+ "<output name=currencyname                desc='The name of the type of currency being used.'/>"
			+ "<output name=currencyid                  desc='The unique id of the type of currency being used.'/>"
			+ "<output name=terms                       desc='A reference to terms of payment for this Customer. A typical example might be \"2% 10 Net 60\", i.e.'/>"
			+ "<output name=termsid                     desc='A reference to terms of payment for this Customer.'/>"
			+ "<output name=taxcode                     desc='This is a reference to a sales tax code predefined within QuickBooks.'/>"
			+ "<output name=taxcodeid                   desc='This is a reference to a sales tax code predefined within QuickBooks.'/>"
			+ "<output name=taxitem                     desc='A sales tax item refers to a single sales tax that is collected at a specified rate and paid to a single agency.'/>"
			+ "<output name=taxitemid                   desc='A sales tax item refers to a single sales tax that is collected at a specified rate and paid to a single agency.'/>"
			+ "<output name=salestaxcountry             desc='Identifies the country collecting applicable sales taxes. Only available in international editons of QuickBooks.'/>"
			+ "<output name=pricelevel                  desc='Reference to a price level for the customer.'/>"
			+ "<output name=pricelevelid                desc='Reference to a price level for the customer.'/>"
			+ "<output name=creditlimit                 desc='The credit limit for this customer.'/>"
			+ "<output name=type                        desc='CustomerType refers to a predefined customer type within QuickBooks.'/>"
			+ "<output name=typeid                      desc='CustomerType refers to a predefined customer type within QuickBooks.'/>"
			+ "<output name=timecreated                 desc='The time the customer was created.'/>"
			+ "<output name=timemodified                desc='The time the customer was modified.'/>"
			+ BaseRequestBuilder.C
			+ BaseRequestBuilder.gio
			+ BaseRequestBuilder.t("billing", "Customer", "billing ")
			+ BaseRequestBuilder.t("shipping", "Customer", "shipping ")
			+ BaseRequestBuilder.H;
	}
}
