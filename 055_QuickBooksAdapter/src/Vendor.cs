/*
 * Models a vendor list record as thirty-eight typed fields at fixed positions in Fields, plus a
 * PersonName block built over five of them. InitializeFields creates the fields and attaches
 * version gates, restricted marks and an alternate tag; the constructor runs it, so accessors
 * always find fields in place. Getters and setters forward to the fields, and CreditLimit is
 * parsed as a dollar amount. ProcessFieldRequest serves named requests for prefill accounts,
 * additional contacts and contacts and passes anything else to the base. The usage and eligibility
 * overrides tie VendorAddress and TaxIdentity to the 1099 flag.
 */
using System;
using System.Data;
using System.Resources;
using System.Security.Cryptography;
using System.Web;
using System.Windows.Forms;

namespace QuickBooksAdapter
{
	internal sealed class Vendor : RecordBase
	{
		internal override string GetTypeName()
		{
			string result = "Vendor";
			return result;
		}

		protected internal override void InitializeFields()
		{
			// Fields and FieldCount are both set to 38 up front, and every slot from 0 to 37 is
			// filled below. Indices 11 and 28 must stay VendorAddress and TaxIdentity, because
			// ResolveFieldUsage switches on those numbers.
			this.Fields = new FieldDescriptor[38];
			this.FieldCount = 38;
			this.ListId = new StringField(this, "", "Id", "ListID", 2, 0, 2);
			this.TimeCreated = new StringField(this, "", "TimeCreated", "TimeCreated", 2, 2, 0);
			this.TimeModified = new StringField(this, "", "TimeModified", "TimeModified", 2, 2, 0);
			// EditSequence and most text fields take an extra trailing integer (16, 41, 25 and so
			// on) that the other field kinds here do not take.
			this.EditSequence = new StringField(this, "", "EditSequence", "EditSequence", 2, 0, 2, 16);
			this.VendorName = new StringField(this, "", "VendorName", "Name", 0, 1, 2, 41);
			this.IsActive = new BoolField(this, true, "IsActive", "IsActive", 1, 1, 2);
			this.CompanyName = new StringField(this, "", "CompanyName", "CompanyName", 1, 1, 2, 41);
			this.Salutation = new StringField(this, "", "Salutation", "Salutation", 1, 1, 2, 15);
			this.FirstName = new StringField(this, "", "FirstName", "FirstName", 1, 1, 2, 25);
			this.MiddleInitial = new StringField(this, "", "MiddleInitial", "MiddleName", 1, 1, 2, 5);
			this.LastName = new StringField(this, "", "LastName", "LastName", 1, 1, 2, 25);
			// VendorAddress and TaxIdentity are the only fields here built with kind 3, and they
			// are the two indices ResolveFieldUsage handles.
			this.VendorAddress = new Address(this, "", "Address", "VendorAddress", 3, 1, 2);
			this.ShipAddress = new Address(this, "", "Address", "ShipAddress", 1, 1, 2);
			this.Phone = new StringField(this, "", "Phone", "Phone", 1, 1, 2, 21);
			this.AltPhone = new StringField(this, "", "AltPhone", "AltPhone", 1, 1, 2, 21);
			this.Fax = new StringField(this, "", "Fax", "Fax", 1, 1, 2, 21);
			this.Email = new StringField(this, "", "Email", "Email", 1, 1, 2, 99);
			this.CcEmail = new StringField(this, "", "Cc", "Cc", 1, 1, 2, 99);
			this.SeparateContact = new StringField(this, "", "SeparateContact", "Contact", 1, 1, 2, 41);
			this.AltContactName = new StringField(this, "", "AltContactName", "AltContact", 1, 1, 2, 41);
			this.AdditionalContacts = new AdditionalContactList(this, "AdditionalContactRef", "", "AdditionalContactRef", "", 1, 1, 2);
			this.Contacts = new ContactsResultList(this, "ContactsRet", "", "ContactsRet", "", 1, 1, 2);
			this.NameOnCheck = new StringField(this, "", "NameOnCheck", "NameOnCheck", 1, 1, 2, 41);
			this.AccountNumber = new StringField(this, "", "AccountNumber", "AccountNumber", 1, 1, 2, 99);
			this.VendorType = new ReferenceField(this, "", "VendorType", "VendorTypeRef", 1, 1, 2);
			this.Terms = new ReferenceField(this, "", "Terms", "TermsRef", 1, 1, 2);
			// CreditLimit, Balance and OpeningBalance are DollarAmountFields; only CreditLimit has
			// a setter in this class, and it goes through ParseDollarAmount.
			this.CreditLimit = new DollarAmountField(this, "", "CreditLimit", "CreditLimit", 1, 1, 2);
			this.TaxIdentity = new PhoneField(this, "", "TaxIdentity", "VendorTaxIdent", 3, 1, 2);
			this.EligibleFor1099 = new BoolField(this, false, "EligibleFor1099", "IsVendorEligibleFor1099", 1, 1, 2);
			this.Balance = new DollarAmountField(this, "", "Balance", "Balance", 2, 2, 2);
			this.OpeningBalance = new DollarAmountField(this, "", "OpeningBalance", "OpenBalance", 1, 2, 2);
			this.OpeningBalanceDate = new DateField(this, "", "OpeningBalanceDate", "OpenBalanceDate", 1, 2, 2);
			this.Notes = new StringField(this, "", "Notes", "Notes", 1, 1, 2);
			// PersonName takes SeparateContact, Salutation, FirstName, MiddleInitial and LastName,
			// which keep their own slots 18, 7, 8, 9 and 10. PersonName itself has no slot and is
			// addressed as index -1 in SetIndexedValue and GetFieldName.
			this.PersonName = new AddressBlock(this.SeparateContact, this.Salutation, this.FirstName, this.MiddleInitial, this.LastName);
			this.BillingRate = new ReferenceField(this, "", "BillingRate", "BillingRateRef", 1, 1, 2);
			this.ExternalGuid = new StringField(this, "", "ExternalGUID", "ExternalGUID", 1, 1, 2);
			this.SalesTaxCountry = new StringField(this, "", "SalesTaxCountry", "SalesTaxCountry", 1, 1, 2);
			this.PrefillAccount = new LineItemList2(this, "PrefillAccount", "", "", "PrefillAccountRef", "PrefillAccountRef", 1, 1, 2);
			this.Currency = new ReferenceField(this, "", "Currency", "CurrencyRef", 1, 1, 2);
			// SetMinVersion and SetModMinVersion are separate gates. AdditionalContacts and
			// Contacts get both at the same version. IsActive, VendorType, Terms, CreditLimit,
			// TaxIdentity and EligibleFor1099 get only the modification gate, at 3.0.
			this.BillingRate.SetMinVersion("6.0");
			this.SalesTaxCountry.SetMinVersion("6.0");
			this.ExternalGuid.SetMinVersion("8.0");
			this.PrefillAccount.SetMinVersion("8.0");
			this.Currency.SetMinVersion("8.0");
			this.IsActive.SetModMinVersion("3.0");
			this.VendorType.SetModMinVersion("3.0");
			this.Terms.SetModMinVersion("3.0");
			this.CreditLimit.SetModMinVersion("3.0");
			this.TaxIdentity.SetModMinVersion("3.0");
			this.EligibleFor1099.SetModMinVersion("3.0");
			// EligibleFor1099 gets a second element name, IsVendorEligibleForT4A, besides its main
			// tag.
			this.EligibleFor1099.SetAlternateTag("IsVendorEligibleForT4A");
			this.ShipAddress.SetMinVersion("11.0");
			this.CcEmail.SetMinVersion("12.0");
			this.AdditionalContacts.SetMinVersion("12.0");
			this.AdditionalContacts.SetModMinVersion("12.0");
			this.Contacts.SetMinVersion("13.0");
			this.Contacts.SetModMinVersion("13.0");
			// Eleven fields are marked restricted; since InitializeFields creates new field
			// objects, the marks are applied again each time it runs.
			this.Notes.MarkRestricted();
			this.SeparateContact.MarkRestricted();
			this.AltContactName.MarkRestricted();
			this.IsActive.MarkRestricted();
			this.VendorType.MarkRestricted();
			this.CreditLimit.MarkRestricted();
			this.BillingRate.MarkRestricted();
			this.ExternalGuid.MarkRestricted();
			this.SalesTaxCountry.MarkRestricted();
			this.PrefillAccount.MarkRestricted();
			this.Currency.MarkRestricted();
			this.Fields[0] = this.ListId;
			this.Fields[1] = this.TimeCreated;
			this.Fields[2] = this.TimeModified;
			this.Fields[3] = this.EditSequence;
			this.Fields[4] = this.VendorName;
			this.Fields[5] = this.IsActive;
			this.Fields[6] = this.CompanyName;
			this.Fields[7] = this.Salutation;
			this.Fields[8] = this.FirstName;
			this.Fields[9] = this.MiddleInitial;
			this.Fields[10] = this.LastName;
			this.Fields[11] = this.VendorAddress;
			this.Fields[12] = this.ShipAddress;
			this.Fields[13] = this.Phone;
			this.Fields[14] = this.AltPhone;
			this.Fields[15] = this.Fax;
			this.Fields[16] = this.Email;
			this.Fields[17] = this.CcEmail;
			this.Fields[18] = this.SeparateContact;
			this.Fields[19] = this.AltContactName;
			this.Fields[20] = this.AdditionalContacts;
			this.Fields[21] = this.Contacts;
			this.Fields[22] = this.NameOnCheck;
			this.Fields[23] = this.AccountNumber;
			this.Fields[24] = this.Notes;
			this.Fields[25] = this.VendorType;
			this.Fields[26] = this.Terms;
			this.Fields[27] = this.CreditLimit;
			this.Fields[28] = this.TaxIdentity;
			this.Fields[29] = this.EligibleFor1099;
			this.Fields[30] = this.Balance;
			this.Fields[31] = this.OpeningBalance;
			this.Fields[32] = this.OpeningBalanceDate;
			this.Fields[33] = this.BillingRate;
			this.Fields[34] = this.ExternalGuid;
			this.Fields[35] = this.SalesTaxCountry;
			this.Fields[36] = this.PrefillAccount;
			this.Fields[37] = this.Currency;
		}

		/// <summary>
		/// Callback is attached before InitializeFields, the reverse of TimeTracking. Any object
		/// that is not a VendorRecord, including null, leaves Callback unset.
		/// </summary>
		public Vendor(object record, object owner) : base(owner)
		{
			bool flag = record is VendorRecord;
			if (flag) {
				this.Callback = (VendorRecord)record;
			}
			this.InitializeFields();
		}

		public string GetListId()
		{
			string result = this.ListId.GetValue();
			return result;
		}

		public string GetVendorName()
		{
			string result = this.VendorName.GetValue();
			return result;
		}

		public bool GetIsActive()
		{
			bool result = this.IsActive.GetValue();
			return result;
		}

		public string GetCompanyName()
		{
			string result = this.CompanyName.GetValue();
			return result;
		}

		/// <summary>
		/// Returns the combined name that PersonName builds from its five parts.
		/// </summary>
		public string GetPersonName()
		{
			string result = this.PersonName.GetFullName();
			return result;
		}

		public string GetAltContactName()
		{
			string result = this.AltContactName.GetValue();
			return result;
		}

		public string GetNameOnCheck()
		{
			string result = this.NameOnCheck.GetValue();
			return result;
		}

		/// <summary>
		/// Addresses travel as one aggregate string in both directions, through GetAggregate and
		/// SetAggregate.
		/// </summary>
		public string GetVendorAddress()
		{
			string result = this.VendorAddress.GetAggregate();
			return result;
		}

		public string GetShipAddress()
		{
			string result = this.ShipAddress.GetAggregate();
			return result;
		}

		public string GetPhone()
		{
			string result = this.Phone.GetValue();
			return result;
		}

		public string GetAltPhone()
		{
			string result = this.AltPhone.GetValue();
			return result;
		}

		public string GetFax()
		{
			string result = this.Fax.GetValue();
			return result;
		}

		public string GetEmail()
		{
			string result = this.Email.GetValue();
			return result;
		}

		/// <summary>
		/// Balance is read through GetText, and this class has no setter for it.
		/// </summary>
		public string GetBalance()
		{
			string result = this.Balance.GetText();
			return result;
		}

		public string GetTaxIdentity()
		{
			string result = this.TaxIdentity.GetValue();
			return result;
		}

		public bool GetEligibleFor1099()
		{
			bool result = this.EligibleFor1099.GetValue();
			return result;
		}

		public string GetAccountNumber()
		{
			string result = this.AccountNumber.GetValue();
			return result;
		}

		public string GetCreditLimit()
		{
			string result = this.CreditLimit.GetText();
			return result;
		}

		public string GetVendorTypeName()
		{
			string result = this.VendorType.GetFullName();
			return result;
		}

		public string GetVendorTypeId()
		{
			string result = this.VendorType.GetListId();
			return result;
		}

		public string GetTermsName()
		{
			string result = this.Terms.GetFullName();
			return result;
		}

		public string GetTermsId()
		{
			string result = this.Terms.GetListId();
			return result;
		}

		public string GetNotes()
		{
			string result = this.Notes.GetValue();
			return result;
		}

		/// <summary>
		/// The count, names and values of the additional contacts come from the AdditionalContacts
		/// list. These methods pass indexes on without checking them, unlike ProcessFieldRequest.
		/// </summary>
		public int GetAdditionalContactCount()
		{
			int result = this.AdditionalContacts.Count();
			return result;
		}

		public string GetAdditionalContactName(int index)
		{
			string result = this.AdditionalContacts.GetNameAt(index);
			return result;
		}

		public string GetAdditionalContactValue(int index)
		{
			string result = this.AdditionalContacts.GetValueAt(index);
			return result;
		}

		/// <summary>
		/// The Contacts list's GetLines returns the entry count as an int.
		/// </summary>
		public int GetContactsCount()
		{
			int result = this.Contacts.GetLines();
			return result;
		}

		/// <summary>
		/// Each contact is read and written as one aggregate string per index.
		/// </summary>
		public string GetContactAggregate(int index)
		{
			string result = this.Contacts.GetValueAt(index);
			return result;
		}

		public void SetVendorName(string value)
		{
			this.VendorName.Assign(value);
		}

		public void SetIsActive(bool value)
		{
			this.IsActive.AssignWithFlag(value);
		}

		public void SetCompanyName(string value)
		{
			this.CompanyName.Assign(value);
		}

		/// <summary>
		/// Passes the whole name string to PersonName.ResetAndParse instead of assigning a single
		/// field.
		/// </summary>
		public void SetPersonName(string value)
		{
			this.PersonName.ResetAndParse(value);
		}

		public void SetAltContactName(string value)
		{
			this.AltContactName.Assign(value);
		}

		public void SetNameOnCheck(string value)
		{
			this.NameOnCheck.Assign(value);
		}

		public void SetVendorAddress(string value)
		{
			this.VendorAddress.SetAggregate(value);
		}

		public void SetShipAddress(string value)
		{
			this.ShipAddress.SetAggregate(value);
		}

		public void SetPhone(string value)
		{
			this.Phone.Assign(value);
		}

		public void SetAltPhone(string value)
		{
			this.AltPhone.Assign(value);
		}

		public void SetFax(string value)
		{
			this.Fax.Assign(value);
		}

		public void SetEmail(string value)
		{
			this.Email.Assign(value);
		}

		public void SetTaxIdentity(string value)
		{
			this.TaxIdentity.Assign(value);
		}

		/// <summary>
		/// Setting this flag changes what ResolveFieldUsage returns for indices 11 and 28, and can
		/// make ValidateEligibilityChange throw.
		/// </summary>
		public void SetEligibleFor1099(bool value)
		{
			this.EligibleFor1099.AssignWithFlag(value);
		}

		public void SetAccountNumber(string value)
		{
			this.AccountNumber.Assign(value);
		}

		/// <summary>
		/// Unlike the other setters, the amount is validated and normalised by ParseDollarAmount:
		/// "1500" is stored as "1500.00", "-20.5" as "-20.50", and "12a" throws RequestException
		/// 106.
		/// </summary>
		public void SetCreditLimit(string value)
		{
			this.CreditLimit.ParseDollarAmount(value);
		}

		public void SetVendorTypeName(string value)
		{
			this.VendorType.SetFullName(value);
		}

		public void SetVendorTypeId(string value)
		{
			this.VendorType.SetListId(value);
		}

		public void SetTermsName(string value)
		{
			this.Terms.SetFullName(value);
		}

		public void SetTermsId(string value)
		{
			this.Terms.SetListId(value);
		}

		public void SetNotes(string value)
		{
			this.Notes.Assign(value);
		}

		/// <summary>
		/// Resizes the additional contact list to value entries; ProcessFieldRequest uses this for
		/// AdditionalContactRefCount sets.
		/// </summary>
		public void SetAdditionalContactCount(int value)
		{
			this.AdditionalContacts.Resize(value);
		}

		public void SetAdditionalContactName(int index, string value)
		{
			this.AdditionalContacts.SetNameAt(index, value);
		}

		public void SetAdditionalContactValue(int index, string value)
		{
			this.AdditionalContacts.SetValueAt(index, value);
		}

		/// <summary>
		/// Resizes Contacts; the range guards in ProcessFieldRequest read the new size back through
		/// GetContactsCount.
		/// </summary>
		public void SetContactsCount(int value)
		{
			this.Contacts.Resize(value);
		}

		public void SetContactAggregate(int index, string value)
		{
			this.Contacts.SetValueAt(index, value);
		}

		/// <summary>
		/// Throws RequestException 109 only when all three conditions hold: EligibleFor1099 is
		/// true, VendorAddress fails IsValidForShipping, and IsVersionSupported("7.9") is true.
		/// </summary>
		protected internal override void ValidateEligibilityChange(int fieldIndex)
		{
			bool flag = this.EligibleFor1099.GetValue() && !this.VendorAddress.IsValidForShipping() && this.IsVersionSupported("7.9");
			if (flag) {
				throw new RequestException(109);
			}
		}

		/// <summary>
		/// Index 11 (VendorAddress) returns 0 when EligibleFor1099 is true, else 1. Index 28
		/// (TaxIdentity) returns 0 only when EligibleFor1099 and IsExtendedLocale are both true.
		/// For example, an eligible vendor outside the extended locale gets 0 for 11 and 1 for 28.
		/// Any other index throws RequestException 904.
		/// </summary>
		protected internal override int ResolveFieldUsage(int fieldIndex, int usage)
		{
			checked
			{
				int result;
				int num = fieldIndex;
				int num2 = num;
				if (num2 != 11) {
					if (num2 != 28) {
						throw new RequestException(904, "Internal error: Unknown usage for field " + fieldIndex);
					}
					result = ((this.EligibleFor1099.GetValue() == true && this.IsExtendedLocale() == true) ? 0 : 1);
				}
				else {
					result = ((this.EligibleFor1099.GetValue() == true) ? 0 : 1);
				}
				return result;
			}
		}

		/// <summary>
		/// Index -1 is PersonName, from which the entry at position is removed; every other index
		/// throws RequestException 902.
		/// </summary>
		protected internal override void SetIndexedValue(int fieldIndex, int position)
		{
			checked
			{
				bool flag = fieldIndex == -1;
				if (flag) {
					this.PersonName.RemoveAt(position);
				}
				else {
					throw new RequestException(902, string.Concat("Invalid field index ", fieldIndex));
				}
			}
		}

		/// <summary>
		/// Only index -1, the PersonName block, has a name here; any other index returns "Unknown"
		/// rather than throwing.
		/// </summary>
		protected internal override string GetFieldName(int fieldIndex)
		{
			checked
			{
				string result;
				int num = fieldIndex;
				int num2 = num;
				if (num2 != -1) {
					result = "Unknown";
				}
				else {
					result = "ContactName";
				}
				return result;
			}
		}

		/// <summary>
		/// PrefillAccount is reset to a count of 0 before it loads from the parser. The two contact
		/// lists load next, and base.OnAfterParse runs last, after all three lists.
		/// </summary>
		protected internal override void ApplyRequestData(QbXmlParser parser)
		{
			this.PrefillAccount.EnsureCount(0);
			this.PrefillAccount.LoadFrom(parser);
			this.AdditionalContacts.LoadFrom(parser);
			this.Contacts.LoadFrom(parser);
			base.OnAfterParse(parser);
		}

		/// <summary>
		/// Compares the request name with each special entry in turn. A get returns the value as
		/// text; a set stores request.GetValue() and returns "". Names not matched here fall
		/// through to base.ReadSpecialField.
		/// </summary>
		protected internal override string ProcessFieldRequest(ConnectionOptions request)
		{
			checked
			{
				string result;
				bool flag = request.Matches("ShipAddress");
				if (flag) {
					flag = request.IsGet();
					if (flag) {
						result = this.GetShipAddress();
					}
					else {
						this.SetShipAddress(request.GetValue());
						result = "";
					}
				}
				else {
					// Count sets go through PrefillAccount.EnsureCount with the request's integer
					// value, the same call ApplyRequestData makes with 0.
					flag = request.Matches("PrefillAccountCount");
					if (flag) {
						flag = request.IsGet();
						if (flag) {
							result = this.PrefillAccount.Count().ToString();
						}
						else {
							this.PrefillAccount.EnsureCount(request.GetIntValue());
							result = "";
						}
					}
					else {
						// Prefill entries are indexed without a range check at this level, unlike
						// the contact entries further down.
						flag = request.Matches("PrefillAccountId");
						if (flag) {
							int index = request.GetIndex();
							flag = request.IsGet();
							if (flag) {
								result = this.PrefillAccount.GetValueAt(index);
							}
							else {
								this.PrefillAccount.SetValueAt(index, request.GetValue());
								result = "";
							}
						}
						else {
							flag = request.Matches("PrefillAccountName");
							if (flag) {
								int index2 = request.GetIndex();
								flag = request.IsGet();
								if (flag) {
									result = this.PrefillAccount.GetDescriptionAt(index2);
								}
								else {
									this.PrefillAccount.SetDescriptionAt(index2, request.GetValue());
									result = "";
								}
							}
							else {
								// This request reads and writes the list size through the class's
								// own count methods, so it takes the same Resize path as direct
								// callers.
								flag = request.Matches("AdditionalContactRefCount");
								if (flag) {
									flag = request.IsGet();
									if (flag) {
										result = this.GetAdditionalContactCount().ToString();
									}
									else {
										this.SetAdditionalContactCount(request.GetIntValue());
										result = "";
									}
								}
								else {
									// An index below 0, or at or beyond the current contact count,
									// returns "" for a get and drops a set without error; with 2
									// contacts, for example, index 2 does nothing.
									flag = request.Matches("AdditionalContactRefContactName");
									if (flag) {
										int index3 = request.GetIndex();
										bool flag2 = index3 < 0 || index3 >= this.GetAdditionalContactCount();
										if (flag2) {
											result = "";
										}
										else {
											flag2 = request.IsGet();
											if (flag2) {
												result = this.GetAdditionalContactName(index3);
											}
											else {
												this.SetAdditionalContactName(index3, request.GetValue());
												result = "";
											}
										}
									}
									else {
										flag = request.Matches("AdditionalContactRefContactValue");
										if (flag) {
											int index4 = request.GetIndex();
											bool flag3 = index4 < 0 || index4 >= this.GetAdditionalContactCount();
											if (flag3) {
												result = "";
											}
											else {
												flag3 = request.IsGet();
												if (flag3) {
													result = this.GetAdditionalContactValue(index4);
												}
												else {
													this.SetAdditionalContactValue(index4, request.GetValue());
													result = "";
												}
											}
										}
										else {
											flag = request.Matches("ContactsRetCount");
											if (flag) {
												flag = request.IsGet();
												if (flag) {
													result = this.GetContactsCount().ToString();
												}
												else {
													this.SetContactsCount(request.GetIntValue());
													result = "";
												}
											}
											else {
												// Uses the same range guard as the additional
												// contacts, checked against GetContactsCount.
												flag = request.Matches("ContactsRetAggregate");
												if (flag) {
													int index5 = request.GetIndex();
													bool flag4 = index5 < 0 || index5 >= this.GetContactsCount();
													if (flag4) {
														result = "";
													}
													else {
														flag4 = request.IsGet();
														if (flag4) {
															result = this.GetContactAggregate(index5);
														}
														else {
															this.SetContactAggregate(index5, request.GetValue());
															result = "";
														}
													}
												}
												else {
													// A get returns bool.ToString(), so the text is
													// "True" or "False"; a set takes
													// request.GetBoolValue().
													flag = request.Matches("SendContactsRet");
													if (flag) {
														flag = request.IsGet();
														if (flag) {
															result = this.Contacts.IsSendEnabled().ToString();
														}
														else {
															this.Contacts.SetSendEnabled(request.GetBoolValue());
															result = "";
														}
													}
													else {
														result = base.ReadSpecialField(request);
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
				return result;
			}
		}

		internal AddressBlock PersonName;

		internal StringField ListId;

		internal StringField TimeCreated;

		internal StringField TimeModified;

		internal StringField EditSequence;

		internal StringField VendorName;

		internal BoolField IsActive;

		internal StringField CompanyName;

		internal StringField Salutation;

		internal StringField FirstName;

		internal StringField MiddleInitial;

		internal StringField LastName;

		internal Address VendorAddress;

		internal Address ShipAddress;

		internal StringField Phone;

		internal StringField AltPhone;

		internal StringField Fax;

		internal StringField Email;

		internal StringField CcEmail;

		internal StringField SeparateContact;

		internal StringField AltContactName;

		internal AdditionalContactList AdditionalContacts;

		internal ContactsResultList Contacts;

		internal StringField NameOnCheck;

		internal StringField AccountNumber;

		internal StringField Notes;

		internal ReferenceField VendorType;

		internal ReferenceField Terms;

		internal DollarAmountField CreditLimit;

		internal PhoneField TaxIdentity;

		internal BoolField EligibleFor1099;

		internal DollarAmountField Balance;

		internal DollarAmountField OpeningBalance;

		internal DateField OpeningBalanceDate;

		internal ReferenceField BillingRate;

		internal StringField ExternalGuid;

		internal StringField SalesTaxCountry;

		/// <summary>
		/// Each entry has a value and a description, exposed as the PrefillAccountId and
		/// PrefillAccountName requests.
		/// </summary>
		internal LineItemList2 PrefillAccount;

		internal ReferenceField Currency;
	}
}
