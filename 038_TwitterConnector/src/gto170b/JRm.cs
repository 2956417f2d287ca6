/*
 * Queries ads statistics for one or more entities and produces one row per time bucket. Query
 * resolves the account and timezone, builds requestParams, and sends the request. ll splits each
 * item's comma-joined metric values into buckets and stores the finished rows in rows instead of
 * writing them. After the response has been read, Query writes all buffered rows, so it can mark
 * the last one with the entity ids left for the next page. Because granularity, metrics and
 * requestParams are fields, they must be set before the response is read.
 */
using System;
using System.Runtime;

namespace gto170b
{
	internal class JRm : JRt, Ry, Rd
	{
		private JPR requestParams;

		private string[] metrics;

		private string granularity;

		private string accountId;

		/// <summary>
		/// The pattern writes a literal 00 for minutes and seconds, so a time of 14:37 goes out as
		/// hour 14 with :00:00 and a Z suffix.
		/// </summary>
		private string dateFormat = "yyyy-MM-dd'T'HH:00:00Z";

		/// <summary>
		/// Set by the first non-empty metric ll sees, then reused for every later item and metric.
		/// </summary>
		private int bucketCount = 0;

		private bfb<Jtq> rows = new bfb<Jtq>();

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

		private string GetTimezone()
		{
			Jtq[] accounts = this.a.KO(new JRP(), this.a.Im());
			if (accounts.Length == 0)
			{
				throw Jfa.d("500", "You must specify the AccountID connection property.", new object[0]);
			}
			if (vR.hT(this.accountId))
			{
				this.accountId = accounts[0].IT("id");
			}
			// Only non-HOUR granularity gets a timezone. A single account gives its own timezone,
			// several accounts give the one whose id matches accountId, and no match or HOUR
			// granularity gives an empty string.
			if (!vR.Tj(this.granularity, "HOUR"))
			{
				if (accounts.Length != 1)
				{
					int num = 0;
					while (num < accounts.Length)
					{
						if (!accounts[num].IT("id").Equals(this.accountId))
						{
							num++;
						}
						else
						{
							return accounts[num].IT("timezone");
						}
					}
				}
				else
				{
					return accounts[0].IT("timezone");
				}
			}
			return "";
		}

		private void Query(RC request)
		{
			this.o();
			string timezone = "";
			this.granularity = this.a.AH("granularity");
			this.accountId = this.a.AH("accountId");
			// Granularity must be read first because GetTimezone tests it. GetTimezone runs either
			// to fill in a missing account id or to find the timezone for non-HOUR granularity.
			if (vR.hT(this.accountId) || !vR.Tj(this.granularity, "HOUR"))
			{
				timezone = this.GetTimezone();
			}
			string url = string.Concat("https://ads-api.twitter.com/2/stats/accounts/", this.accountId);
			this.requestParams = new JPR();
			this.metrics = vR.TO(this.a.AH("metrics"), ",");
			string entityIds = this.a.AH("entityId");
			string entity = this.a.AH("entity");
			// If neither entity input is given, the account itself becomes the entity; giving only
			// one of the two is an error.
			if (vR.hT(entityIds) && vR.hT(entity))
			{
				entityIds = this.accountId;
				entity = "ACCOUNT";
			}
			else if (vR.hT(entityIds) || vR.hT(entity))
			{
				throw Jfa.d("500", "You must specify the Entity and EntityId fields.", new object[0]);
			}
			Jih nextIds = new Jih();
			if (!vR.hT(this.a.AH("rows@next")))
			{
				entityIds = vR.TO(this.a.AH("rows@next"), "|")[0];
			}
			// A rows@next value first replaces entityIds with its first '|'-separated piece. A
			// parenthesised list is split on commas, and each piece loses its first and last
			// character. The first 19 ids are sent now and the rest are held in nextIds; for
			// example, 25 quoted ids send 19 and hold 6.
			if (entityIds.StartsWith("("))
			{
				string[] ids = vR.TO(Jix.V(entityIds, 1, entityIds.Length - 1), ",");
				Jih currentIds = new Jih();
				for (int i = 0; i < ids.Length; i++)
				{
					string id = ids[i].Substring(1, ids[i].Length - 2);
					if (i >= 19)
					{
						nextIds.cq((nextIds.V() == 0 ? id : string.Concat(",", id)));
					}
					else
					{
						currentIds.cq((currentIds.V() == 0 ? id : string.Concat(",", id)));
					}
				}
				entityIds = currentIds.ToString();
			}
			this.requestParams.y("entity_ids", entityIds);
			this.requestParams.y("entity", entity);
			// SetTimeWindow writes start_time and end_time into requestParams, so it must run
			// after requestParams is created. The start time it returns also decides which metric
			// groups are requested.
			vE startTime = this.SetTimeWindow(timezone);
			this.requestParams.y("granularity", this.granularity);
			this.requestParams.y("metric_groups", this.GetMetricGroups(entity, startTime));
			this.requestParams.y("placement", this.a.AH("placement"));
			base.L(request, "GET", url, this.requestParams);
			JPR mappings = new JPR();
			mappings.y("/json/request/params/start_time", "start_time");
			mappings.y("/json/request/params/end_time", "end_time");
			mappings.y("/json/request/params/entity", "entitytype");
			mappings.y("/json/request/params/placement", "placement");
			base.o(request.r(), "/json/data", this, mappings);
			this.a.IE().IA(null);
			for (int j = 0; j < this.rows.V(); j++)
			{
				Jtq row = this.rows.wK(j);
				string[] names = row.cR();
				for (int k = 0; k < names.Length; k++)
				{
					if (!vR.Tj(names[k], "json:repeatelementorder"))
					{
						this.a.KF(names[k], row.IT(names[k]));
					}
				}
				if (j == this.rows.V() - 1 && nextIds.V() > 0)
				{
					this.a.KF("nextpage", nextIds.ToString());
				}
				this.a.Ig();
			}
		}

		private vE SetTimeWindow(string timezone)
		{
			vE startTime;
			vE endTime;
			string start = this.a.AH("starttime");
			string end = this.a.AH("endtime");
			// There are four cases. With neither input, both ends come from vE.C() and the start
			// is moved by C(-7). With only starttime, the end is moved from it by C(7). With both,
			// each is parsed as given. With only endtime, the start is moved from it by C(-7).
			if (vR.hT(start) && vR.hT(end))
			{
				endTime = vE.C();
				startTime = vE.C();
				startTime.C(-7);
			}
			else if (!vR.hT(start) && vR.hT(end))
			{
				startTime = vE.V(start, false, true);
				endTime = vE.V(start, false, true);
				endTime.C(7);
			}
			else if (!vR.hT(start) && !vR.hT(end))
			{
				startTime = vE.V(start, false, true);
				endTime = vE.V(end, false, true);
			}
			else
			{
				endTime = vE.V(end, false, true);
				startTime = vE.V(end, false, true);
				startTime.C(-7);
			}
			// Any span for which h reports more than 7 is rejected, and a non-empty timezone
			// rebuilds both ends through vE.k before they are formatted.
			if (endTime.h(startTime, 0) > 7L)
			{
				throw Jfa.d("500", "Time window must not exceed 7 days. Please correct the values of StartTime and EndTime fields.", new object[0]);
			}
			if (!vR.hT(timezone))
			{
				startTime = vE.k(startTime.V(), timezone);
				endTime = vE.k(endTime.V(), timezone);
			}
			this.requestParams.y("start_time", startTime.z(this.dateFormat));
			this.requestParams.y("end_time", endTime.z(this.dateFormat));
			return startTime;
		}

		private string GetMetricGroups(string entity, vE startTime)
		{
			vE lifetimeValueStart = vE.a(1436832000L, false);
			bool includeLifetimeValue = false;
			if (startTime.L(lifetimeValueStart) > 0)
			{
				includeLifetimeValue = true;
			}
			// ACCOUNT gets ENGAGEMENT and FUNDING_INSTRUMENT adds BILLING. CAMPAIGN, LINE_ITEM and
			// PROMOTED_TWEET get six groups, plus LIFE_TIME_VALUE_MOBILE_CONVERSION when startTime
			// compares above the fixed instant. ORGANIC_TWEET gets ENGAGEMENT,VIDEO, and any other
			// entity throws.
			return (vR.Tj(entity, "ACCOUNT") ? "ENGAGEMENT" : (vR.Tj(entity, "FUNDING_INSTRUMENT") ? "ENGAGEMENT,BILLING" : (vR.Tj(entity, "CAMPAIGN") ? string.Concat("ENGAGEMENT,BILLING,VIDEO,MEDIA,WEB_CONVERSION,MOBILE_CONVERSION", (includeLifetimeValue ? ",LIFE_TIME_VALUE_MOBILE_CONVERSION" : "")) : (vR.Tj(entity, "LINE_ITEM") ? string.Concat("ENGAGEMENT,BILLING,VIDEO,MEDIA,WEB_CONVERSION,MOBILE_CONVERSION", (includeLifetimeValue ? ",LIFE_TIME_VALUE_MOBILE_CONVERSION" : "")) : (vR.Tj(entity, "PROMOTED_TWEET") ? string.Concat("ENGAGEMENT,BILLING,VIDEO,MEDIA,WEB_CONVERSION,MOBILE_CONVERSION", (includeLifetimeValue ? ",LIFE_TIME_VALUE_MOBILE_CONVERSION" : "")) : (vR.Tj(entity, "ORGANIC_TWEET") ? "ENGAGEMENT,VIDEO" : throw Jfa.d("500", "You have specified an invalid entity. Please refer to documentation for available entities.", new object[0])))))));
		}

		public void ll(JJE context)
		{
			string start = context.IE().IT("start_time");
			string end = context.IE().IT("end_time");
			if (!vR.Tj(this.granularity, "TOTAL"))
			{
				Jtq item = context.IE();
				JPR values = new JPR();
				string[] metricNames = this.metrics;
				for (int i = 0; i < metricNames.Length; i++)
				{
					string metric = metricNames[i];
					string metricValue = item.IT(metric);
					if (!vR.hT(metricValue))
					{
						string[] parts = vR.TO(item.IT(metric), ",");
						values.y(metric, parts);
						item.IA(metric);
						if (this.bucketCount == 0)
						{
							this.bucketCount = parts.Length;
						}
					}
				}
				string id = item.IT("id");
				int num = 0;
				// Each bucket num becomes one row holding every metric's num-th value. Example:
				// impressions 5,7,9 with clicks 1,0,2 give three rows. The second has 7 and 0, and
				// it spans start shifted by 1 to start shifted by 2, using C for DAY and W for
				// other granularities.
				while (num < this.bucketCount)
				{
					string[] columnNames = this.metrics;
					for (int i = 0; i < columnNames.Length; i++)
					{
						string column = columnNames[i];
						string[] columnValues = (string[])values.t(column);
						if (columnValues != null)
						{
							context.KF(column, columnValues[num]);
						}
					}
					context.KF("id", id);
					vE bucketStart = vE.e(start);
					vE bucketEnd = vE.e(start);
					if (!vR.Tj(this.granularity, "DAY"))
					{
						bucketStart.W(num);
						bucketEnd.W(num + 1);
					}
					else
					{
						bucketStart.C(num);
						bucketEnd.C(num + 1);
					}
					context.KF("StartTime", bucketStart.ToString());
					context.KF("EndTime", bucketEnd.ToString());
					this.AddRequestColumns(context);
					this.BufferRow();
					num++;
				}
			}
			else
			{
				context.KF("StartTime", start);
				context.KF("EndTime", end);
				this.AddRequestColumns(context);
				this.BufferRow();
			}
		}

		private void AddRequestColumns(JJE context)
		{
			// Reads back what Query put in requestParams, so every row shows the requested entity,
			// placement and granularity.
			context.KF("AccountId", this.accountId);
			context.KF("Entity", (string)this.requestParams.t("entity"));
			context.KF("Placement", (string)this.requestParams.t("placement"));
			context.KF("Granularity", (string)this.requestParams.t("granularity"));
		}

		private void BufferRow()
		{
			// Fills a fresh Jtq from IH with the current item through vR.ok and keeps it in rows
			// until Query writes it out.
			Jtq row = this.a.IH();
			vR.ok(this.a.IE(), row, false);
			this.rows.Add(row);
		}

		public void lv(bfb<Jtq> items)
		{
		}

		public string sc()
		{
			return "";
		}
	}
}
