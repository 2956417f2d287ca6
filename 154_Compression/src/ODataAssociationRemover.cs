/*
 * Removes an association between two OData entities. It first checks two connection capabilities.
 * It then scans the source table's columns for the source key's data type and for the navigation
 * column named by "tonavigationproperty", and reads the target table's key type. From these it
 * builds source and destination identifiers, which depend on the service version. It sends them,
 * together with the version and content format, through a ConnectionMoveProcedure. ExecuteRequest
 * must call ConfigureRequest before RemoveAssociation, because RemoveAssociation reads the
 * Connection, Context and Parameters that the request setup provides.
 */
using System;

namespace Compression
{
	internal class ODataAssociationRemover : ODataRequestWriter, IRequestPart, IResponseSink
	{
		public string GetEmptyString()
		{
			return "";
		}

		public void ExecuteRequest(IRequestContext p)
		{
			this.ConfigureRequest(p);
			this.RemoveAssociation(p);
		}

		public void RemoveAssociation(IRequestContext p)
		{
			// Either failed capability check rejects the operation before any metadata lookup is
			// made.
			if (!this.Connection.Vz(this.Rk.y) || !this.Connection.Vz(this.Rk.p))
			{
				throw ResourceFormatter.w("RemoveAssociation", "The provider does not allow the \"{0}\" operation.", new object[]
				{
					"RemoveAssociation"
				});
			}
			string text = this.Context.xx("fromtable");
			ColumnInfo[] array = UriFormatter.P((ServiceContext)this.Connection, text);
			string text2 = "";
			string text3 = "";
			string text4 = "";
			string text5 = p.xx("tonavigationproperty");
			bool flag = false;
			// If more than one column passes a branch, the last one wins; text2 becomes the type
			// used to format the "fromid" key, while text4 and flag give the target set and
			// whether the navigation is a collection.
			for (int i = 0; i < array.Length; i++)
			{
				if (array[i].tm())
				{
					text2 = array[i].WY("other:internaldatatype");
				}
				else if (StringUtil.HL(array[i].WY("other:isnavigation"), false) && StringUtil.HV(array[i].WY("other:internalcolumnname"), text5))
				{
					text4 = array[i].WY("other:navgationreftable");
					flag = StringUtil.HL(array[i].WY("other:naviscollection"), false);
				}
			}
			// An empty text4 means no navigation column matched the requested property, so no
			// destination can be formed.
			if (StringUtil.Ts(text4))
			{
				throw new CodedException("500", "Unable to remove an association on [" + text5 + "]. Could not identify a matching EntitySet to reference the existing entity from.");
			}
			// ServiceUrl is filled lazily from the "url" parameter and is then kept for later
			// calls.
			if (StringUtil.Ts(this.ServiceUrl))
			{
				this.ServiceUrl = this.Parameters.dI("url");
			}
			string text6 = ODataRequestWriter.BuildTableHref(this.ServiceUrl, text4, p, this.IsPrepared);
			string text7 = ODataRequestWriter.BuildTableHref(this.ServiceUrl, text, p, this.IsPrepared);
			if (!StringUtil.Ts(text4))
			{
				// Only the first column passing tm() in the target table supplies text3, the type
				// used to format the "toid" key.
				array = UriFormatter.P((ServiceContext)this.Connection, text4);
				for (int j = 0; j < array.Length; j++)
				{
					if (array[j].tm())
					{
						text3 = array[j].WY("other:internaldatatype");
						break;
					}
				}
			}
			// "convertdatetimetogmt" takes priority; "ConvertToGMT" is consulted only when the
			// first setting is false.
			bool flag5 = this.Connection.VO("convertdatetimetogmt", false) ? this.Connection.VO("convertdatetimetogmt", false) : this.Connection.VO("ConvertToGMT", false);
			double num = this.GetNumericVersion();
			// The version is normalised to a '.' decimal separator, so 3.5 written as "3,5" under
			// a comma culture is sent as "3.5".
			this.Parameters.pL("odataversion", string.Concat(this.GetNumericVersion()).Replace(',', '.'));
			this.ApplyContentFormat(this.Parameters, UriFormatter.h(p, text, false));
			// An explicit UrlId replaces the computed form, which is the source href followed by
			// "(key)/".
			if (!StringUtil.Ts(p.xx("UrlId")))
			{
				this.Parameters.pL("sourceid", p.xx("UrlId"));
			}
			else
			{
				this.Parameters.pL("sourceid", text7 + "(" + this.BuildEntityKey(text2, p.xx("fromid"), num, "", flag5, this.GetDateFormat(), this.GetDateTimeFormat(), this.GetDateTimeOffsetFormat(), "", true) + ")/");
			}
			this.Parameters.pL("destinationentityset", text5);
			// ToUrlId wins. For a collection below version 4 the id is relative, "prop(key)". For
			// a collection at 4 or above it is absolute, "targethref(key)/". For a single
			// navigation at 3 or below it is just the property name. A single navigation above 3
			// sets no destinationid.
			if (!StringUtil.Ts(p.xx("ToUrlId")))
			{
				this.Parameters.pL("destinationid", p.xx("ToUrlId"));
			}
			else if (flag && num < 4.0)
			{
				this.Parameters.pL("destinationid", text5 + "(" + this.BuildEntityKey(text3, p.xx("toid"), num, "", flag5, this.GetDateFormat(), this.GetDateTimeFormat(), this.GetDateTimeOffsetFormat(), "", true) + ")");
			}
			else if (flag && num >= 4.0)
			{
				this.Parameters.pL("destinationid", text6 + "(" + this.BuildEntityKey(text3, p.xx("toid"), num, "", flag5, this.GetDateFormat(), this.GetDateTimeFormat(), this.GetDateTimeOffsetFormat(), "", true) + ")/");
			}
			else if (!flag && num <= 3.0)
			{
				this.Parameters.pL("destinationid", text5);
			}
			QueryOperation query = (QueryOperation)p.xL("query");
			bool flag6 = query != null && query.i();
			// When flag6 holds, null is passed instead of this as the sink, and "Success" is set
			// on the context right away; otherwise FinalizeResponse handles completion.
			p.IA(new ConnectionMoveProcedure(), this.Parameters, flag6 ? null : this);
			if (flag6)
			{
				p.pO("Success", "true");
				p.MC();
			}
		}

		/// <summary>
		/// Passes every argument unchanged to ODataFormatter.FormatLiteralWithOptions.
		/// </summary>
		public string BuildEntityKey(string p, string aa, double ad, string ae, bool ag, string ah, string ai, string ao, string ap, bool aq)
		{
			string result = ODataFormatter.FormatLiteralWithOptions(p, aa, ad, ae, ag, ah, ai, ao, ap, aq);
			return result;
		}

		/// <summary>
		/// Ignores the batch contents and only calls MC on the stored context.
		/// </summary>
		public void FinalizeResponse(BatchResponse p)
		{
			this.Context.MC();
		}

		/// <summary>
		/// Forwarded to BuildTableHref for both the source href and the target href.
		/// </summary>
		protected internal bool IsPrepared = false;
	}
}
