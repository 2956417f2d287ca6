/*
 * Copies vendor data between a RequestContext and a VendorLookupQuery in both directions.
 * ReadInputFields moves request values read with DZ into the query. VendorAddRequest calls it
 * before ps and Hz, and calls ReadCustomFields and WriteAllOutputFields afterwards.
 * ReadCustomFields adds custom field name and value pairs, and WriteOutputFields writes the
 * query's values back to the context with yw under lowercase keys, optionally limited to a set of
 * element names. InputFieldsXml and FullSpecXml are static strings of input and output elements
 * that describe those keys and their meaning.
 */
using System;

namespace QuickBooksAdapter
{
	internal class VendorRequestBase : BaseRequestBuilder
	{
		/// <summary>
		/// Most keys are forwarded whenever DZ returns non-null, so an empty string is still passed
		/// to the query. The keys isactive, eligiblefor1099, currencyname and currencyid are gated
		/// on StringHelper2.No instead. Any exception thrown here, including one from fB or
		/// BoolFormatter.f, is rethrown wrapped in a ProcessingException.
		/// </summary>
		protected internal void ReadInputFields(RequestContext context, VendorLookupQuery query)
		{
			try
			{
				bool flag = context.DZ("name") != null;
				if (flag)
				{
					query.st(context.DZ("name"));
				}
				flag = context.DZ("accountnumber") != null;
				if (flag)
				{
					query.s(context.DZ("accountnumber"));
				}
				flag = context.DZ("company") != null;
				if (flag)
				{
					query.t(context.DZ("company"));
				}
				flag = context.DZ("contact") != null;
				if (flag)
				{
					query.J(context.DZ("contact"));
				}
				flag = context.DZ("creditlimit") != null;
				if (flag)
				{
					// The creditlimit text goes through BaseRequestBuilder.fB with 2 before it
					// reaches m, so m receives fB's result and not the raw request text.
					query.m(BaseRequestBuilder.fB(context.DZ("creditlimit"), 2));
				}
				flag = context.DZ("alternatecontact") != null;
				if (flag)
				{
					query.Y(context.DZ("alternatecontact"));
				}
				flag = context.DZ("phone") != null;
				if (flag)
				{
					query.z(context.DZ("phone"));
				}
				flag = context.DZ("alternatephone") != null;
				if (flag)
				{
					query.x(context.DZ("alternatephone"));
				}
				flag = context.DZ("firstname") != null;
				if (flag)
				{
					// Keys that have no dedicated query method are passed as a single "Name=value"
					// string through sm, with the request value appended unchanged after the
					// equals sign.
					query.sm("FirstName=" + context.DZ("firstname"));
				}
				flag = context.DZ("middleinitial") != null;
				if (flag)
				{
					query.sm("MiddleInitial=" + context.DZ("middleinitial"));
				}
				flag = context.DZ("lastname") != null;
				if (flag)
				{
					query.sm("LastName=" + context.DZ("lastname"));
				}
				flag = context.DZ("salutation") != null;
				if (flag)
				{
					query.sm("Salutation=" + context.DZ("salutation"));
				}
				flag = context.DZ("fax") != null;
				if (flag)
				{
					query.d(context.DZ("fax"));
				}
				// Unlike the null tests around it, this key is gated on StringHelper2.No, and its
				// value goes through BoolFormatter.f before R receives it.
				flag = !StringHelper2.No(context.DZ("isactive"));
				if (flag)
				{
					query.R(BoolFormatter.f(context.DZ("isactive")));
				}
				flag = context.DZ("email") != null;
				if (flag)
				{
					query.q(context.DZ("email"));
				}
				// This key is matched with a capital C, as it is spelled in InputFieldsXml, while
				// every other key here is lowercase.
				flag = context.DZ("Cc") != null;
				if (flag)
				{
					query.sm("Cc=" + context.DZ("Cc"));
				}
				flag = context.DZ("notes") != null;
				if (flag)
				{
					query.O(context.DZ("notes"));
				}
				flag = !StringHelper2.No(context.DZ("eligiblefor1099"));
				if (flag)
				{
					query.A(BoolFormatter.f(context.DZ("eligiblefor1099")));
				}
				flag = context.DZ("type") != null;
				if (flag)
				{
					query.sb(context.DZ("type"));
				}
				flag = context.DZ("typeid") != null;
				if (flag)
				{
					query.sJ(context.DZ("typeid"));
				}
				flag = context.DZ("taxidentity") != null;
				if (flag)
				{
					query.sY(context.DZ("taxidentity"));
				}
				flag = context.DZ("salestaxcountry") != null;
				if (flag)
				{
					query.sm("SalesTaxCountry=" + context.DZ("salestaxcountry"));
				}
				flag = context.DZ("terms") != null;
				if (flag)
				{
					query.sx(context.DZ("terms"));
				}
				flag = context.DZ("termsid") != null;
				if (flag)
				{
					query.sI(context.DZ("termsid"));
				}
				flag = context.DZ("nameoncheck") != null;
				if (flag)
				{
					query.n(context.DZ("nameoncheck"));
				}
				flag = !StringHelper2.No(context.DZ("currencyname"));
				if (flag)
				{
					query.sm("CurrencyName=" + context.DZ("currencyname"));
				}
				flag = !StringHelper2.No(context.DZ("currencyid"));
				if (flag)
				{
					query.sm("CurrencyId=" + context.DZ("currencyid"));
				}
				// Both address steps run on every call, even when the request has no address keys.
				// The vendor address uses the "" prefix with the query's current W() value, and
				// the ship address uses the "Shipping" prefix with the current sm("ShipAddress")
				// value. In each case the result of s is stored back into the query.
				query.v(this.s(context, "", query.W()));
				query.sm("ShipAddress=" + this.s(context, "Shipping", query.sm("ShipAddress")));
			}
			catch (Exception ex)
			{
				throw new ProcessingException(ex);
			}
		}

		/// <summary>
		/// The number of entries comes from DV("customfield_name"), and index i of
		/// "customfield_name" is paired with index i of "customfield_value". For example, with
		/// three names where the second is empty according to No, l runs twice. In that case
		/// sA(pU()) runs once before the loop and once after it.
		/// </summary>
		protected internal void ReadCustomFields(RequestContext context, VendorLookupQuery query)
		{
			int num = context.DV("customfield_name");
			bool flag = false;
			// IncludeRetElements is set on every call, including when there are no custom fields.
			query.sm("IncludeRetElements=ListID,EditSequence,DataExtRet");
			bool flag2 = num > 0;
			// When the count is 0 the loop body never runs and sA is never called.
			if (flag2)
			{
				query.sA(query.pU());
			}
			int num2 = 0;
			while (true)
			{
				bool flag3 = num2 >= num;
				if (flag3)
				{
					break;
				}
				string text = context.yb("customfield_name", num2);
				bool flag4 = !StringHelper2.No(text);
				if (flag4)
				{
					string text2 = context.yb("customfield_value", num2);
					// A missing value becomes "", so a name without a matching value is still
					// sent, with an empty value.
					text2 = ((text2 != null) ? text2 : "");
					query.l(text, text2);
					flag = true;
				}
				num2++;
			}
			bool flag5 = flag;
			if (flag5)
			{
				query.sA(query.pU());
			}
		}

		/// <summary>
		/// An empty set makes every num != 0 test false, so each output is written unless it is
		/// also gated on StringHelper2.No, as timecreated and timemodified are.
		/// </summary>
		protected internal void WriteAllOutputFields(RequestContext context, VendorLookupQuery query)
		{
			this.WriteOutputFields(context, query, new StringSet<string>());
		}

		/// <summary>
		/// num comes from includedFields.l(). When num is 0, each field is written. Otherwise a
		/// field is written only when its element name is in includedFields. The element names do
		/// not always match the output keys: "MiddleName" gates middleinitial, "Note" gates notes,
		/// and "AltContact" gates alternatecontact.
		/// </summary>
		protected internal void WriteOutputFields(RequestContext context, VendorLookupQuery query, StringSet<string> includedFields)
		{
			// Y with pa() comes before all the field writes, and A with pa() followed by FI comes
			// after them. New outputs belong between the two.
			this.Y(context, null, query.pa());
			int num = includedFields.l();
			bool flag = num != 0 && !includedFields.Contains("ListID");
			if (!flag)
			{
				context.yw("id", query.pU());
			}
			flag = (num != 0 && !includedFields.Contains("AccountNumber"));
			if (!flag)
			{
				context.yw("accountnumber", query.v());
			}
			flag = (num != 0 && !includedFields.Contains("CompanyName"));
			if (!flag)
			{
				context.yw("company", query.s());
			}
			flag = (num != 0 && !includedFields.Contains("Contact"));
			if (!flag)
			{
				context.yw("contact", query.E());
			}
			// Both parts of this test apply only when num is nonzero: then creditlimit is written
			// only if it is included and No is false for O(). When num is 0 it is written whatever
			// O() returns. The balance test below follows the same rule.
			flag = (num != 0 && (!includedFields.Contains("CreditLimit") || StringHelper2.No(query.O())));
			if (!flag)
			{
				context.yw("creditlimit", query.O());
			}
			flag = (num != 0 && !includedFields.Contains("AltContact"));
			if (!flag)
			{
				context.yw("alternatecontact", query.m());
			}
			flag = (num != 0 && !includedFields.Contains("Phone"));
			if (!flag)
			{
				context.yw("phone", query.pX());
			}
			flag = (num != 0 && !includedFields.Contains("Fax"));
			if (!flag)
			{
				context.yw("fax", query.n());
			}
			flag = (num != 0 && !includedFields.Contains("IsActive"));
			if (!flag)
			{
				context.yw("isactive", StringHelper2.Nu(query.R()));
			}
			flag = (num != 0 && !includedFields.Contains("AltPhone"));
			if (!flag)
			{
				context.yw("alternatephone", query.q());
			}
			flag = (num != 0 && !includedFields.Contains("FirstName"));
			if (!flag)
			{
				context.yw("firstname", query.sm("FirstName"));
			}
			flag = (num != 0 && !includedFields.Contains("MiddleName"));
			if (!flag)
			{
				context.yw("middleinitial", query.sm("MiddleInitial"));
			}
			flag = (num != 0 && !includedFields.Contains("LastName"));
			if (!flag)
			{
				context.yw("lastname", query.sm("LastName"));
			}
			flag = (num != 0 && !includedFields.Contains("Salutation"));
			if (!flag)
			{
				context.yw("salutation", query.sm("Salutation"));
			}
			flag = (num != 0 && !includedFields.Contains("Note"));
			if (!flag)
			{
				context.yw("notes", query.pp());
			}
			flag = (num != 0 && !includedFields.Contains("Email"));
			if (!flag)
			{
				context.yw("email", query.i());
			}
			flag = (num != 0 && !includedFields.Contains("Cc"));
			if (!flag)
			{
				context.yw("cc", query.sm("Cc"));
			}
			flag = (num != 0 && (!includedFields.Contains("Balance") || StringHelper2.No(query.g())));
			if (!flag)
			{
				// A null balance is written as "" and not passed on as null.
				context.yw("balance", query.g() ?? "");
			}
			flag = (num != 0 && !includedFields.Contains("NameOnCheck"));
			if (!flag)
			{
				context.yw("nameoncheck", query.pk());
			}
			flag = (num != 0 && !includedFields.Contains("VendorTaxIdent"));
			if (!flag)
			{
				context.yw("taxidentity", query.pv());
			}
			flag = (num != 0 && !includedFields.Contains("SalesTaxCountry"));
			if (!flag)
			{
				context.yw("salestaxcountry", query.sm("SalesTaxCountry"));
			}
			flag = (num != 0 && !includedFields.Contains("VendorAddress"));
			if (!flag)
			{
				// Addresses are written through d with the same "" and "Shipping" prefixes that
				// ReadInputFields uses, so the prefixes on input and output keys match.
				this.d(context, "", query.W());
			}
			flag = (num != 0 && !includedFields.Contains("ShipAddress"));
			if (!flag)
			{
				this.d(context, "Shipping", query.sm("ShipAddress"));
			}
			flag = (num != 0 && !includedFields.Contains("Name"));
			if (!flag)
			{
				context.yw("name", query.pm());
			}
			flag = (num != 0 && !includedFields.Contains("EditSequence"));
			if (!flag)
			{
				context.yw("editsequence", query.sm("EditSequence"));
			}
			// eligiblefor1099 is not filtered by includedFields: it is always written, as "True"
			// or "False" depending on t().
			flag = query.t();
			if (flag)
			{
				context.yw("eligiblefor1099", "True");
			}
			else
			{
				context.yw("eligiblefor1099", "False");
			}
			// Each reference element writes two outputs, a name and an id, so including
			// "VendorTypeRef" yields both type and typeid.
			flag = (num != 0 && !includedFields.Contains("VendorTypeRef"));
			if (!flag)
			{
				context.yw("type", query.pg());
				context.yw("typeid", query.pq());
			}
			flag = (num != 0 && !includedFields.Contains("TermsRef"));
			if (!flag)
			{
				context.yw("terms", query.pW());
				context.yw("termsid", query.py());
			}
			flag = (num != 0 && !includedFields.Contains("CurrencyRef"));
			if (!flag)
			{
				context.yw("currencyname", query.sm("CurrencyName"));
				context.yw("currencyid", query.sm("CurrencyId"));
			}
			flag = (num != 0 && !includedFields.Contains("PrefillAccountRef"));
			if (!flag)
			{
				// The query's zero-based indexes 0 to 2 map to output keys with suffixes 1 to 3,
				// so PrefillAccountId[0] becomes prefillaccountid1.
				context.yw("prefillaccountid1", query.sm("PrefillAccountId[0]"));
				context.yw("prefillaccountname1", query.sm("PrefillAccountName[0]"));
				context.yw("prefillaccountid2", query.sm("PrefillAccountId[1]"));
				context.yw("prefillaccountname2", query.sm("PrefillAccountName[1]"));
				context.yw("prefillaccountid3", query.sm("PrefillAccountId[2]"));
				context.yw("prefillaccountname3", query.sm("PrefillAccountName[2]"));
			}
			// Because && binds tighter than ||, this reads as (num != 0 && !Contains) || No(...).
			// With num 0, timecreated is written only when No is false for it. With a set, it must
			// also contain "TimeCreated". The timemodified test below has the same shape.
			flag = (num != 0 && !includedFields.Contains("TimeCreated") || StringHelper2.No(query.sm("TimeCreated")));
			if (!flag)
			{
				context.yw("timecreated", query.sm("TimeCreated"));
			}
			flag = (num != 0 && !includedFields.Contains("TimeModified") || StringHelper2.No(query.sm("TimeModified")));
			if (!flag)
			{
				context.yw("timemodified", query.sm("TimeModified"));
			}
			this.A(context, query.pa());
			context.FI();
		}

		/// <summary>
		/// The description strings are built once, when the type is initialized. The
		/// BaseRequestBuilder.E calls for the "" and "Shipping" prefixes insert the address inputs
		/// between notes and eligiblefor1099.
		/// </summary>
		public static string InputFieldsXml = "<input name=accountnumber             desc='The account number for this vendor.'/><input name=company                 desc='The name of the company.'/><input name=contact                 desc='The name of the contact.'/><input name=creditlimit             desc='The credit limit for this vendor. If it is equal to 0, there is no credit limit.'/><input name=alternatecontact        desc='The name of the alternate contact.'/><input name=phone                   desc='The telephone number of the vendor.'/><input name=fax                     desc='The Fax number of the vendor.'/><input name=isactive                desc='This boolean property indicates whether this vendor is currently enabled for use by QuickBooks.'/><input name=alternatephone          desc='The alternate telephone number of the vendor.'/><input name=firstname               desc='A first name.'/><input name=middleinitial           desc='A middle initial.'/><input name=lastname                desc='A last name.'/><input name=salutation              desc='A saulutation such as Mr, Mrs.'/><input name=email                   desc='The Email address of the vendor.'/><input name=Cc                      desc='An additional email adress for a vendor.'/><input name=notes                   desc='Notes on this vendor.'/>" + BaseRequestBuilder.E("", "Vendor") + BaseRequestBuilder.E("Shipping", "Vendor") + "<input name=eligiblefor1099         desc='Boolean indicating whether this vendor is eligible for 1099.'/><input name=currencyname            desc='Name of the currency code used for this vendor. Requires QBXML Version 8.0 or higher.'/><input name=currencyid              desc='Id of the currency code used for this vendor. Requires QBXML Version 8.0 or higher.'/><input name=type                    desc='Type refers to a type of Vendor predefined within QuickBooks.'/><input name=typeid                  desc='Type refers to a type of Vendor predefined within QuickBooks.'/><input name=terms                   desc='A reference to terms of payment for this Customer or Vendor.'/><input name=taxidentity             desc='The Federal Employer Identification Number (EIN); a string that identifies a 1099 recipient to the IRS. This property must be specified for Add operations if EligibleFor1099 is set to true.'/><input name=salestaxcountry           desc='Identifies the country collecting applicable sales taxes. Only available in international editons of QuickBooks.'/><input name=nameoncheck             desc='The name to be printed on checks.'/>";

		/// <summary>
		/// The address outputs come from BaseRequestBuilder.f with the same two prefixes, and
		/// BaseRequestBuilder.H is appended after editsequence.
		/// </summary>
		public static string FullSpecXml = "<output name=accountnumber            desc='The account number for this vendor.'/><output name=id                       desc='The vendor ID.'/><output name=name                     desc='The name of the vendor.'/><output name=company                  desc='The company name of the vendor.'/><output name=contact                  desc='The name of the contact.'/><output name=creditlimit              desc='The credit limit for this vendor. If it is equal to 0, there is no credit limit.'/><output name=alternatecontact               desc='The name of the alternate contact.'/><output name=phone                    desc='The telephone number of the vendor.'/><output name=fax                      desc='The Fax number of the vendor.'/><output name=isactive                 desc='This property indicates whether this vendor is currently enabled for use by QuickBooks.'/><output name=alternatephone                 desc='The alternate telephone number of the vendor.'/><output name=firstname                desc='A first name.'/><output name=middleinitial            desc='A middle initial.'/><output name=lastname                 desc='A last name.'/><output name=salutation               desc='A saulutation such as Mr, Mrs.'/><output name=email                    desc='The Email address of the vendor.'/><output name=Cc                       desc='An additional email adress for a vendor.'/><output name=notes                    desc='Notes on this vendor.'/>" + BaseRequestBuilder.f("", "Vendor") + BaseRequestBuilder.f("Shipping", "Vendor") + "<output name=balance                  desc='Open balance for this vendor.'/><output name=eligiblefor1099          desc='Whether this vendor is eligible for 1099.'/><output name=currencyname             desc='Name of the currency code used for this vendor. Requires QBXML Version 8.0 or higher.'/><output name=currencyid               desc='Id of the currency code used for this vendor. Requires QBXML Version 8.0 or higher.'/><output name=vendortype               desc='VendorType refers to a type of Vendor predefined within QuickBooks.'/><output name=terms                    desc='A reference to terms of payment for this Customer or Vendor.'/><output name=taxidentity              desc='The Federal Employer Identification Number (EIN); a string that identifies a 1099 recipient to the IRS. This property must be specified for Add operations if EligibleFor1099 is set to true.'/><output name=salestaxcountry             desc='Identifies the country collecting applicable sales taxes. Only available in international editons of QuickBooks.'/><output name=nameoncheck              desc='The name to be printed on checks.'/><output name=timecreated              desc='The time the vendor was created.'/><output name=timemodified             desc='The time the vendor was modified.'/><output name=editsequence             desc='An identifier for this copy of the object, used for versioning.'/>" + BaseRequestBuilder.H;
	}
}
