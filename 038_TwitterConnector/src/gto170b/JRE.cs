/*
 * Reads audience insights for one ads account and turns each returned result group into flat rows.
 * Ou binds the context to field a, runs Query inside a try that throws a new vy built by vR.dL
 * from any exception, and in finally calls t on the RC unless its i returns true. Query records
 * the account id and audience settings in fixedColumns, sends the request, and hands the response
 * to an Rf reader together with this instance. ll then puts those fixed pairs in front of the
 * columns of every row it writes.
 */
using System;
using System.Runtime;

namespace gto170b
{
	internal class JRE : JRt, Ry, Rd
	{
		/// <summary>
		/// Name and value pairs written at the start of each row ll emits, in the order Query added
		/// them; element 0 is the column name and element 1 its value.
		/// </summary>
		internal bfb<string[]> fixedColumns = new bfb<string[]>();

		public void Ou(JJE context)
		{
			this.a = context;
			RC request = new RC(this.a.Im());
			try
			{
				this.Query(request);
			}
			catch (Exception exception)
			{
				throw new vy(vR.dL(exception));
			}
			finally
			{
				if (!request.i())
				{
					request.t();
				}
			}
		}

		private void Query(RC request)
		{
			this.o();
			string accountId = this.L(this.a);
			string audienceType = this.a.AH("audiencetype");
			string audienceValue = this.a.AH("audiencevalue");
			string interactionType = this.a.AH("interactiontype");
			string url = string.Concat("https://ads-api.twitter.com/2/insights/accounts/", accountId);
			this.fixedColumns.Add(new string[] { "accountid", accountId });
			this.fixedColumns.Add(new string[] { "audiencetype", audienceType });
			JPR parameters = new JPR();
			parameters.y("audience_type", audienceType);
			// For ORGANIC, a "500" error is thrown before any request goes out if either
			// audiencevalue or interactiontype passes the vR.hT check. Other audience types send
			// audience_type alone and add no extra fixed columns.
			if (vR.Tj(audienceType, "ORGANIC"))
			{
				if (vR.hT(audienceValue) || vR.hT(interactionType))
				{
					throw Jfa.d("500", "AudienceValue and InteractionType fields are required for audience type of 'ORGANIC'.", new object[0]);
				}
				parameters.y("audience_value", audienceValue);
				parameters.y("interaction_type", interactionType);
				this.fixedColumns.Add(new string[] { "audiencevalue", audienceValue });
				this.fixedColumns.Add(new string[] { "interactiontype", interactionType });
			}
			base.L(request, "GET", url, parameters);
			Rf reader = new Rf(this.a);
			reader.h(this);
			reader.W(true);
			reader.J(request.r(), null, "/json/data/*", true);
		}

		public void ll(JJE context)
		{
			Jtq item = context.IH();
			vR.ok(context.IE(), item, true);
			context.Ag("*");
			string category = item.IT("repeatelementname");
			string name = item.IT("results_name");
			string percentage = item.IT("results_percentage");
			string value = item.IT("results_value");
			// The first group uses unnumbered keys such as results_name, and later groups use
			// results_1_name, results_2_name and so on. Example: groups results, results_1 and
			// results_2, with no results_3, give three rows, because the loop stops at the first
			// group whose name or percentage hits vR.hT.
			int num = 1;
			while (!vR.hT(name) && !vR.hT(percentage))
			{
				for (int i = 0; i < this.fixedColumns.V(); i++)
				{
					context.KF(this.fixedColumns.wK(i)[0], this.fixedColumns.wK(i)[1]);
				}
				context.KF("Category", category);
				context.KF("Type", name);
				context.KF("Percentage", percentage);
				context.KF("TypeValue", value);
				context.Ig();
				name = item.IT(string.Concat("results_", num, "_name"));
				percentage = item.IT(string.Concat("results_", num, "_percentage"));
				value = item.IT(string.Concat("results_", num, "_value"));
				num++;
			}
		}

		public void lv(bfb<Jtq> items)
		{
		}

		public string sc()
		{
			Jih info = new Jih();
			info.cq("<rsb:info desc='Looks up information on a specified user id or screen name.'>");
			info.cq(JRt.det);
			info.cq("<input name='user_id' desc='The ID of the user to return results for. Helpful for distinguishing when a valid user ID is also a valid screen name.' />");
			info.cq("<input name='screen_name' desc='The screen name of the user to return results for. Helpful for distinguishing when a valid screen name is also a user ID.' />");
			info.cq("<input name='include_entities' desc='When set to true, each tweet will include a node called \"entities,\". This node offers a variety of metadata about the tweet in a discreet structure, including: user_mentions, urls, and hashtags.' values='true,false' default='false' />");
			info.cq(JRt.deu);
			info.cq(JRt.f(""));
			info.cq("</rsb:info>");
			string result = info.ToString();
			return result;
		}
	}
}
