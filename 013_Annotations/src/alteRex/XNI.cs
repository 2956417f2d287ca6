/*
 * Runs a general Facebook read operation: GH turns client inputs and connection settings into the
 * input set H, chooses a request handler u, then runs the request and lets Gm collect each
 * returned row into Y. GH calls its helpers in a fixed order that later steps rely on.
 * ProcessOperationValues writes Target before ProcessRelationType, whose branches may replace it
 * with "me". ProcessTimestamps writes Fields and the date range before ProcessAdInsights reads
 * Fields and ProcessConversions removes the range. ProcessRelationType picks the default u from
 * the operation name, and each relation branch may replace it, add inputs or throw.
 */
using System;

namespace alteRex
{
	/// <summary>
	/// The purpose of this class is to perform a FacebookOps operation. Probably the most complex operation of the
	///  Facebook provider.
	/// </summary>
	internal class XNI : XNg, IU, ay
	{
		/// <summary>
		/// Gets the structure information in XML format of the FacebookOps operation.
		/// </summary>
		/// <returns>Metadata information about the FacebookOps operation in XML format.</returns>
		public string mb()
		{
			// Builds the metadata XML: operationname is the only required input, and the '*'
			// entries allow any further inputs and outputs.
			XeM info = new XeM();
			info.dq("<rsb:info                     desc='Performs a FacebookOps operation.'>");
			info.dq("<input name='operationname'   desc='The name of the FacebookOps operation being performed.' required='true' />");
			info.dq("<input name='*'               desc='Inputs may vary for various operations.' />");
			info.dq("<output name='id'             desc='Id of the returned entity.' />");
			info.dq("<output name='*'              desc='Entities may be returned with many values.' />");
			info.dq("</rsb:info>");

            return info.ToString();
		}

		/// <summary>
		/// Perform the FacebookOps operation as specified by the /operationname input value. 
		/// </summary>
		/// <param name="query">QType input sent from the client and platform.</param>
		/// <exception cref="OperationException"/>
		/// <exception cref="CoreException"/>
		public void GH(XfQ query)
		{
			// j(query) must run first, because every later step reads the connection values (cco),
			// inputs (m, n) and target (o) that follow from the query.
			j(query);


			M(H);
			// Read once here and passed on, because only the newsfeed branch of
			// ProcessRelationType uses it.
			string authenticateAsPage = cco.dm("AuthenticateAsPage");
			VerifyConnectionProperties();
			// Order matters: Target and SearchTerms are written here, so relation branches that
			// set Target to "me" run later and see the current target in o.
			ProcessOperationValues();
			ProcessTimestamps();
			ProcessRelationType(authenticateAsPage);
			// Taken after ProcessRelationType, so T reflects the inputs that the relation branches
			// have already adjusted.
			base.T = m.YY();
			// The pseudo-column step runs only when the PseudoColumns connection value is exactly
			// "*=*"; any other non-empty value skips it.
			if (!XOa.iO(cco.dm("PseudoColumns")) && cco.dm("PseudoColumns").Equals("*=*"))
			{
				XNg.s(base.T, m);
			}
			if (XNf.A(cco))
			{
				XNf.i(m, cco, H);
			}
			// this adds the relative aggregate xpaths to the query
			ProcessAggregateXPaths();
			base.v();
			// The limit G is written to H as a string, e.g. G = 25 gives the input Limit = "25".
			int limit = G;
			H.SZ("Limit", "" + limit);
			try
			{
				// The request runs with the handler u chosen in ProcessRelationType, the inputs
				// gathered in H, and this instance as the last argument.
				base.L();
				X(u, H, this);
			}
			catch (XOQ ex)
			{
				// An access-token error is detected only by this text in the message; XNf.n(cco)
				// is then called before the wrapped XOQ is rethrown. Other exception types pass
				// through unchanged.
				if (ex.Message.Contains("Error validating access token"))
				{
					XNf.n(cco);
				}
				throw new XOQ(ex);
			}
			// Reached only when the request did not throw.
			this.W();
		}

		/// <summary>
		/// Verifies the connection properties for whether this operation will succeed.
		/// </summary>
		/// <exception cref="OperationException"/>
		private void VerifyConnectionProperties()
		{
			// targetrequired must be exactly "true" (case-sensitive) to demand a target; an empty
			// or missing value leaves it "" and no target is needed.
			string targetRequired = "";
			if (!XOa.iO(m.Yx("targetrequired")))
			{
				targetRequired = m.Yx("targetrequired");
			}
			// The access-token check comes first, so with neither token nor target the token
			// message is the one reported.
			if (XOa.iO(XNf.i(cco)))
			{
				throw XWX.y("OperationException", "The OAuth Access Token must be specified to perform this operation.");
			}
			if (targetRequired.Equals("true") && XOa.iO(o))
			{
				throw XWX.y("OperationException", "A target must be specified to perform this operation.");
			}
		}

		/// <summary>
		/// Check for start/end updatedTime or createdTime.
		/// </summary>
		/// <exception cref="OperationException"/>
		private void ProcessTimestamps()
		{
			// now check to see if we need to do timestamp processing.
			try
			{
				// fromdatetime gets both
				if (!XOa.iO(n.dm("FBStartUpdatedTime")))
				{
					// Updated, created and event times all write to the same two inputs,
					// Fromdatetime and ToDateTime, in that order.
					H.SZ("Fromdatetime", n.dm("FBStartUpdatedTime"));
				}
				if (!XOa.iO(n.dm("FBEndUpdatedTime")))
				{
					H.SZ("ToDateTime", n.dm("FBEndUpdatedTime"));
				}
				if (!XOa.iO(n.dm("FBStartCreatedTime")))
				{
					H.SZ("Fromdatetime", n.dm("FBStartCreatedTime"));
				}
				if (!XOa.iO(n.dm("FBEndCreatedTime")))
				{
					H.SZ("ToDateTime", n.dm("FBEndCreatedTime"));
				}
				if (!XOa.iO(n.dm("FBStartEventTime")))
				{
					H.SZ("Fromdatetime", n.dm("FBStartEventTime"));
				}
				if (!XOa.iO(n.dm("FBEndEventTime")))
				{
					H.SZ("ToDateTime", n.dm("FBEndEventTime"));
				}
			}
			catch (Xfa)
			{
			}
			// Outside the try, so Fields is still set from FBSelect when an Xfa is swallowed
			// above; ProcessAdInsights later reads this value.
			H.SZ("Fields", n.dm("FBSelect"));
		}

		/// <summary>
		/// Process aggregate relative XPaths.
		/// </summary>
		/// <exception cref="CoreException"/>
		private void ProcessAggregateXPaths()
		{
			// A schema query for the current Table, carrying the connection value named by aW.l,
			// lists the columns of that table.
			XUa schemaQuery = m.YY();
			schemaQuery.SZ("query:table", n.dm("Table"));
			schemaQuery.SZ(aW.l, cco.dm(aW.l));
			XUa[] rows = ((Xfp)m).Sk(new IH(), schemaQuery);

			int index = 0;
			// Only columns with a non-empty aggregatexpath are added, and each adds its xpath and
			// its internal name together. XNy.P reads RelativeAggregateXPaths and
			// RelativeAggregateXPathName back by position, so index i of one must match index i of
			// the other.
			while (index < rows.Length)
			{
				if (!XOa.iO(rows[index].dm("other:aggregatexpath")))
				{
					H.SZ("RelativeAggregateXPaths#", rows[index].dm("other:aggregatexpath"));
					H.SZ("RelativeAggregateXPathName#", rows[index].dm("other:internalcolumnname"));
				}
				index++;
			}
		}

		/// <summary>
		/// Adds the search terms, target and aggregate format inputs.
		/// </summary>
		/// <exception cref="OperationException"/>
		private void ProcessOperationValues()
		{
			// Empty search terms or target add nothing, so later branches can test o and b to see
			// whether they were given.
			if (!XOa.iO(b))
			{
				H.SZ("SearchTerms", b);
			}
			if (!XOa.iO(o))
			{
				H.SZ("Target", o);
			}
			// Defaults to "xml" and is lowercased, e.g. "JSON" becomes "json", so H always carries
			// an AggregateFormat value.
			string aggregateFormat = "xml";
			if (!XOa.iO(cco.dm("AggregateFormat")))
			{
				aggregateFormat = cco.dm("AggregateFormat").ToLower();
			}
			H.SZ("AggregateFormat", aggregateFormat);
		}

		/// <summary>
		/// Processes the input relationtype and adjust query based on it.
		/// </summary>
		/// <param name="authenticateAsPage">Where the results from the query will be returned.</param>
		/// <exception cref="PseudoColumnsException"/>
		/// <exception cref="OperationException"/>
		/// <exception cref="CoreException"/>
		private void ProcessRelationType(string authenticateAsPage)
		{
			string relationType = "";
			// A missing RelationType stays "", which matches no branch below and keeps the default
			// handler.
			if (!XOa.iO(m.Yx("RelationType")))
			{
				relationType = m.Yx("RelationType");
			}
			// The default handler is XWe only for the operation named exactly "facebookSearch" and
			// XWg for every other operation; the branches below may replace it.
			if (!XOa.iO(m.Yx("operationname")) && m.Yx("operationname").Equals("facebookSearch"))
			{
				u = new XWe();
			}
			else
			{
				u = new XWg();
			}

			// Matching is exact and case-sensitive. An unlisted value leaves u and H as they are.
			if (relationType.Equals("adaccounts"))
			{
				ProcessAdAccounts();
			}
			else if (relationType.Equals("adreportruns"))
			{
				ProcessAdReportRuns();
			}
			else if (relationType.Equals("adreportschedules"))
			{
				ProcessAdReportSchedules();
			}
			else if (relationType.Equals("ads"))
			{
				ProcessAds();
			}
			else if (relationType.Equals("adsets"))
			{
				ProcessAdSets();
			}
			else if (relationType.Equals("campaigns"))
			{
				ProcessCampaigns();
			}
			else if (relationType.Equals("comments"))
			{
				ProcessComments();
			}
			else if (relationType.Equals("conversions"))
			{
				ProcessConversions();
			}
			else if (relationType.Equals("events"))
			{
				ProcessEvents();
			}
			else if (relationType.Equals("feed"))
			{
				ProcessFeed();
			}
			else if (relationType.Equals("groups"))
			{
				ProcessGroups();
			}
			else if (relationType.Equals("inbox"))
			{
				ProcessInbox();
			}
			else if (relationType.Equals("insights"))
			{
				// The insights relation splits on Table: only "adinsights", in any case, uses the
				// ad-report path; every other table uses ProcessInsights.
				if (n.dm("Table").ToLower().Equals("adinsights"))
				{
					ProcessAdInsights();
				}
				else
				{
					ProcessInsights();
				}
			}
			else if (relationType.Equals("likes"))
			{
				ProcessLikes();
			}
			else if (relationType.Equals("messages"))
			{
				ProcessMessages();
			}
			else if (relationType.Equals("newsfeed"))
			{
				ProcessNewsFeed(authenticateAsPage);
			}
			else if (relationType.Equals("outbox"))
			{
				ProcessOutbox();
			}
			else if (relationType.Equals("pages"))
			{
				ProcessPages();
			}
			else if (relationType.Equals("photos"))
			{
				ProcessPhotos();
			}
			else if (relationType.Equals("places"))
			{
				ProcessPlaces();
			}
			else if (relationType.Equals("posts"))
			{
				ProcessPosts();
			}
			else if (relationType.Equals("stats"))
			{
				ProcessStats();
			}
			else if (relationType.Equals("users"))
			{
				ProcessUsers();
			}
		}

		/// <summary>
		/// Processes conditions for the ad account information.
		/// </summary>
		/// <exception cref="OperationException"/>
		private void ProcessAdAccounts()
		{
			// A given ID switches to the XWe handler; without one, the default handler from
			// ProcessRelationType is kept.
			if (!XOa.iO(m.Yx("ID")))
			{
				u = new XWe();
			}
		}

		/// <summary>
		/// Needs either an ID, which switches to XWe, or a target; with neither it throws.
		/// </summary>
		private void ProcessAdSets()
		{
			if (!XOa.iO(m.Yx("ID")))
			{
				u = new XWe();
			}
			else if (XOa.iO(o))
			{
				throw XWX.y("OperationException", "Either an Id or a target must be specified to retrieve {0}.", "adsets");
			}
		}

		/// <summary>
		/// Processes conditions for the ad report run information.
		/// </summary>
		/// <exception cref="OperationException"/>
		private void ProcessAdReportRuns()
		{
			// Priority is ID, then ScheduledReportId, then an existing target. ScheduledReportId
			// replaces o and is written under the lowercase key "target".
			if (!XOa.iO(m.Yx("ID")))
			{
				u = new XWe();
			}
			else if (!XOa.iO(m.Yx("scheduledreportid")))
			{
				o = m.Yx("scheduledreportid");
				H.SZ("target", o);
			}
			else if (!XOa.iO(o))
			{
				H.SZ("target", o);
			}
			else
			{
				throw XWX.y("OperationException", "You must specify a ScheduledReportId to retrieve scheduled report runs.");
			}
		}

		/// <summary>
		/// Processes conditions for the ad report schedule information.
		/// </summary>
		/// <exception cref="OperationException"/>
		private void ProcessAdReportSchedules()
		{
			// Same precedence as ad report runs, with AdAccountId in place of ScheduledReportId;
			// it replaces o when given.
			if (!XOa.iO(m.Yx("ID")))
			{
				u = new XWe();
			}
			else if (!XOa.iO(m.Yx("adaccountid")))
			{
				o = m.Yx("adaccountid");
				H.SZ("target", o);
			}
			else if (!XOa.iO(o))
			{
				H.SZ("target", o);
			}
			else
			{
				throw XWX.y("OperationException", "You must specify an AdAccountId to retrieve scheduled reports.");
			}
		}

		/// <summary>
		/// Needs either an ID, which switches to XWe, or a target; with neither it throws.
		/// </summary>
		private void ProcessAds()
		{
			if (!XOa.iO(m.Yx("ID")))
			{
				u = new XWe();
			}
			else if (XOa.iO(o))
			{
				throw XWX.y("OperationException", "Either an Id or a target must be specified to retrieve {0}.", "ads");
			}
		}

		/// <summary>
		/// Processes conditions for the ad account reports.
		/// </summary>
		/// <exception cref="OperationException"/>
		private void ProcessAdInsights()
		{
			// A target is required. The handler becomes XWU, and the selected Fields decide the
			// breakdown columns.
			if (!XOa.iO(o))
			{
				u = new XWU();
				// Fields comes from FBSelect through ProcessTimestamps and is lowercased before
				// being split on commas, so matching ignores case.
				string[] fields = XOa.JJ(H.dm("Fields").ToLower(), ",");

				bool age = false;
				bool country = false;
				bool gender = false;
				bool placement = false;
				bool impressionDevice = false;
				bool region = false;
				bool productId = false;
				bool advertiserTimeZone = false;
				bool audienceTimeZone = false;
				string breakdowns = "";
				int index = 0;
				// Each recognised field sets its flag and appends its name to breakdowns in field
				// order; other fields are ignored here.
				while (index < fields.Length)
				{
					if (fields[index].Equals("age"))
					{
						age = true;
						breakdowns += "age";
					}
					if (fields[index].Equals("gender"))
					{
						gender = true;
						breakdowns += "gender";
					}
					if (fields[index].Equals("country"))
					{
						country = true;
						breakdowns += "country";
					}
					if (fields[index].Equals("placement"))
					{
						placement = true;
						breakdowns += "placement";
					}
					if (fields[index].Equals("impression_device"))
					{
						impressionDevice = true;
						breakdowns += "impression_device";
					}
					if (fields[index].Equals("region"))
					{
						region = true;
						breakdowns += "region";
					}
					if (fields[index].Equals("product_id"))
					{
						productId = true;
						breakdowns += "product_id";
					}
					if (fields[index].Equals("hourly_stats_aggregated_by_advertizer_time_zone"))
					{
						advertiserTimeZone = true;
						breakdowns += "hourly_stats_aggregated_by_advertizer_time_zone";
					}
					if (fields[index].Equals("hourly_stats_aggregated_by_audience_time_zone"))
					{
						audienceTimeZone = true;
						breakdowns += "hourly_stats_aggregated_by_audience_time_zone";
					}
					index++;
				}
				// Taken together, these checks accept any single breakdown plus exactly two pairs:
				// age with gender, and placement with impression_device. For example, "age,gender"
				// passes, "age,country" throws here, and "impression_device" alone throws below.
				if (age && (country || placement || impressionDevice || region || productId || advertiserTimeZone || audienceTimeZone))
				{
					throw XWX.y("OperationException", "In most cases you may only select one breakdown column at a time. Select either Age, Country, Gender, Placement, " +
					    "ImpressionDevice, Region, ProductId, HStatsByAdvertiserTZ, or HStatsByAudienceTZ. You may select both Age and Gender together. If you select " +
					    "ImpressionDevice, you must also select Placement.");
				}
				if (gender && (country || placement || impressionDevice || region || productId || advertiserTimeZone || audienceTimeZone))
				{
					throw XWX.y("OperationException", "In most cases you may only select one breakdown column at a time. Select either Age, Country, Gender, Placement, " +
					    "ImpressionDevice, Region, ProductId, HStatsByAdvertiserTZ, or HStatsByAudienceTZ. You may select both Age and Gender together. If you select " +
					    "ImpressionDevice, you must also select Placement.");
				}
				if (country && (placement || impressionDevice || region || productId || advertiserTimeZone || audienceTimeZone))
				{
					throw XWX.y("OperationException", "In most cases you may only select one breakdown column at a time. Select either Age, Country, Gender, Placement, " +
					    "ImpressionDevice, Region, ProductId, HStatsByAdvertiserTZ, or HStatsByAudienceTZ. You may select both Age and Gender together. If you select " +
					    "ImpressionDevice, you must also select Placement.");
				}
				if (placement && (region || productId || advertiserTimeZone || audienceTimeZone))
				{
					throw XWX.y("OperationException", "In most cases you may only select one breakdown column at a time. Select either Age, Country, Gender, Placement, " +
					    "ImpressionDevice, Region, ProductId, HStatsByAdvertiserTZ, or HStatsByAudienceTZ. You may select both Age and Gender together. If you select " +
					    "ImpressionDevice, you must also select Placement.");
				}
				if (region && (productId || advertiserTimeZone || audienceTimeZone))
				{
					throw XWX.y("OperationException", "In most cases you may only select one breakdown column at a time. Select either Age, Country, Gender, Placement, " +
					    "ImpressionDevice, Region, ProductId, HStatsByAdvertiserTZ, or HStatsByAudienceTZ. You may select both Age and Gender together. If you select " +
					    "ImpressionDevice, you must also select Placement.");
				}
				if (productId && (advertiserTimeZone || audienceTimeZone))
				{
					throw XWX.y("OperationException", "In most cases you may only select one breakdown column at a time. Select either Age, Country, Gender, Placement, " +
					    "ImpressionDevice, Region, ProductId, HStatsByAdvertiserTZ, or HStatsByAudienceTZ. You may select both Age and Gender together. If you select " +
					    "ImpressionDevice, you must also select Placement.");
				}
				if (advertiserTimeZone && audienceTimeZone)
				{
					throw XWX.y("OperationException", "In most cases you may only select one breakdown column at a time. Select either Age, Country, Gender, Placement, " +
					    "ImpressionDevice, Region, ProductId, HStatsByAdvertiserTZ, or HStatsByAudienceTZ. You may select both Age and Gender together. If you select " +
					    "ImpressionDevice, you must also select Placement.");
				}
				// ImpressionDevice is accepted only together with Placement.
				if (impressionDevice && !placement)
				{
					throw XWX.y("OperationException", "You must select both Placement and ImpressionDevice when selecting the ImpressionDevice column.");
				}

				// An explicit range needs both DateStart and DateEnd; with only one of them the
				// code falls back to DatePreset.
				if (!XOa.iO(m.Yx("datestart")) && !XOa.iO(m.Yx("dateend")))
				{
					try
					{
						XOD parser = new XOD();
						XOD startDate = parser.L(m.Yx("datestart"));
						XOD endDate = parser.L(m.Yx("dateend"));
						// Both dates are formatted as yyyy-MM-dd into {'since':'<start>',
						// 'until':'<end>'}.
						string timeInterval = "{'since':'" + startDate.K("yyyy-MM-dd") + "', 'until':'" + endDate.K("yyyy-MM-dd") + "'}";
						H.SZ("TimeInterval", timeInterval);
					}
					catch (Exception ex)
					{
						// Any parse or format failure is rethrown as XOQ built from XOa.nu(ex).
						throw new XOQ(XOa.nu(ex));
					}
				}
				else if (!XOa.iO(m.Yx("datepreset")))
				{
					H.SZ("DatePreset", m.Yx("datepreset"));
				}

				// The order-by text is followed directly by the filter text; either may be empty.
				string extraParameters = "";
				extraParameters += n.dm("FBReportOrderBy");
				extraParameters += n.dm("FBReportFilter");

				H.SZ("Breakdowns", breakdowns);
				H.SZ("ExtraUrlParameters", extraParameters);
				// TimeIncrement and Level are copied as given, even when empty.
				H.SZ("TimeIncrement", m.Yx("timeincrement"));
				H.SZ("Level", m.Yx("level"));
			}
			else
			{
				throw XWX.y("OperationException", "A target must be specified to perform this operation.", "reportstats");
			}
		}

		/// <summary>
		/// Needs either an ID, which switches to XWe, or a target; with neither it throws.
		/// </summary>
		private void ProcessCampaigns()
		{
			if (!XOa.iO(m.Yx("ID")))
			{
				u = new XWe();
			}
			else if (XOa.iO(o))
			{
				throw XWX.y("OperationException", "Either an Id or a target must be specified to retrieve {0}.", "campaigns");
			}
		}

		/// <summary>
		/// Processes conditions for the comments information.
		/// </summary>
		/// <exception cref="OperationException"/>
		private void ProcessComments()
		{
			// Needs either an ID, which switches to XWe, or a target; with neither it throws.
			if (!XOa.iO(m.Yx("ID")))
			{
				u = new XWe();
			}
			else if (XOa.iO(o))
			{
				throw XWX.y("OperationException", "Either an Id or a target must be specified to retrieve {0}.", "comments");
			}
		}

		/// <summary>
		/// Processes conditions for the conversions information.
		/// </summary>
		/// <exception cref="OperationException"/>
		private void ProcessConversions()
		{
			// Builds URL fragments that each start with "&"; e.g. only AggregateDays = 7 gives
			// "&aggregate_days=7". Start and end times are converted through XOa.C(...).dw().
			string parameters = "";
			if (!XOa.iO(m.Yx("StartTime")))
			{
				parameters += "&start_time=" + XOa.C(m.Yx("StartTime"), null).dw();
			}
			if (!XOa.iO(m.Yx("EndTime")))
			{
				parameters += "&end_time=" + XOa.C(m.Yx("EndTime"), null).dw();
			}
			if (!XOa.iO(m.Yx("AggregateDays")))
			{
				parameters += "&aggregate_days=" + m.Yx("AggregateDays");
			}
			// The target check comes after the fragments are built, but it throws before any of
			// them reach H.
			if (XOa.iO(o))
			{
				throw XWX.y("OperationException", "A target must be specified to perform this operation.", "conversionstatistics");
			}

			H.SZ("ExtraUrlParameters", parameters);
			// Removes the date range that ProcessTimestamps may have added, so only the fragments
			// above carry time limits for conversions.
			H.dd("Fromdatetime");
			H.dd("ToDateTime");
		}

		/// <summary>
		/// Processes conditions for the events information.
		/// </summary>
		/// <exception cref="OperationException"/>
		private void ProcessEvents()
		{
			// Either an ID or search terms switches to XWe with Type "events"; otherwise a target,
			// or an access token that falls back to "me", is needed.
			if (!XOa.iO(m.Yx("ID")) || !XOa.iO(b))
			{
				H.SZ("Type", "events");
				u = new XWe();
			}
			else if (XOa.iO(o))
			{
				if (!XOa.iO(XNf.i(cco)))
				{
					H.SZ("Target", "me");
				}
				else
				{
					throw XWX.y("OperationException", "Either an Id, Target, or SearchTerms must be specified or an access token must be set in the connection string to retrieve {0}.", "events");
				}
			}
		}

		/// <summary>
		/// Processes conditions for the feed information.
		/// </summary>
		/// <exception cref="OperationException"/>
		private void ProcessFeed()
		{
			// With a target given nothing changes; without one, an access token is required and
			// the feed of "me" is read.
			if (!XOa.iO(o))
			{
				return;
			}
			if (XOa.iO(XNf.i(cco)))
			{
				throw XWX.y("OperationException", "Either a target must be specified or an access token must be set in the connection string to retrieve {0}.");
			}

			H.SZ("Target", "me");
		}

		/// <summary>
		/// Processes conditions for the groups information.
		/// </summary>
		/// <exception cref="OperationException"/>
		private void ProcessGroups()
		{
			// Either an ID or search terms switches to XWe with Type "groups"; otherwise a target,
			// or an access token that falls back to "me", is needed.
			if (!XOa.iO(m.Yx("ID")) || !XOa.iO(b))
			{
				H.SZ("Type", "groups");
				u = new XWe();
			}
			else if (XOa.iO(o))
			{
				if (!XOa.iO(XNf.i(cco)))
				{
					H.SZ("Target", "me");
				}
				else
				{
					throw XWX.y("OperationException", "Either an Id, Target, or SearchTerms must be specified or an access token must be set in the connection string to retrieve {0}.", "groups");
				}
			}
		}

		/// <summary>
		/// Processes conditions for the inbox information.
		/// </summary>
		/// <exception cref="OperationException"/>
		private void ProcessInbox()
		{
			// An ID switches to XWe; unlike most branches, a missing ID and target never throws
			// here.
			if (!XOa.iO(m.Yx("ID")))
			{
				u = new XWe();
			}
		}

		/// <summary>
		/// An ID switches to the XWf handler; with neither ID nor target it throws.
		/// </summary>
		private void ProcessInsights()
		{
			if (!XOa.iO(m.Yx("ID")))
			{
				u = new XWf();
			}
			else if (XOa.iO(o))
			{
				throw XWX.y("OperationException", "Either an Id or a target must be specified to retrieve {0}.", "insights");
			}
		}

		/// <summary>
		/// Processes conditions for the likes information.
		/// </summary>
		/// <exception cref="OperationException"/>
		private void ProcessLikes()
		{
			// A given target is kept; otherwise an access token is required and Target falls back
			// to "me".
			if (!XOa.iO(o))
			{
				return;
			}
			if (!XOa.iO(XNf.i(cco)))
			{
				H.SZ("Target", "me");
			}
			else
			{
				throw XWX.y("OperationException", "Either a target must be specified or an access token must be set in the connection string to retrieve {0}.");
			}
		}

		/// <summary>
		/// Processes conditions for the messages information.
		/// </summary>
		/// <exception cref="OperationException"/>
		private void ProcessMessages()
		{
			// Needs either an ID, which switches to XWe, or a target; with neither it throws.
			if (!XOa.iO(m.Yx("ID")))
			{
				u = new XWe();
			}
			else if (XOa.iO(o))
			{
				throw XWX.y("OperationException", "Either an Id or a target must be specified to retrieve {0}.", "messages");
			}
		}

		/// <summary>
		/// Processes conditions for the news feed information.
		/// </summary>
		/// <exception cref="OperationException"/>
		private void ProcessNewsFeed(string authenticateAsPage)
		{
			// When the AuthenticateAsPage connection value is set, RelationType in H becomes
			// "feed"; otherwise H keeps the newsfeed inputs.
			if (!XOa.iO(authenticateAsPage))
			{
				H.SZ("RelationType", "feed");
			}
		}

		/// <summary>
		/// Processes conditions for the outbox information.
		/// </summary>
		/// <exception cref="OperationException"/>
		private void ProcessOutbox()
		{
			// An ID switches to XWe; without one nothing changes and nothing throws.
			if (!XOa.iO(m.Yx("ID")))
			{
				u = new XWe();
			}
		}

		/// <summary>
		/// Processes conditions for the pages information.
		/// </summary>
		private void ProcessPages()
		{
			// Type is always "pages". A ParentId with no ID reads the children of that parent
			// through XWg.
			H.SZ("Type", "pages");
			if (!XOa.iO(m.Yx("parentid")) && XOa.iO(m.Yx("ID")))
			{
				H.SZ("Target", m.Yx("parentid"));
				H.SZ("RelationType", "global_brand_children");
				u = new XWg();
			}
			else if (XOa.iO(m.Yx("ID")) && XOa.iO(b))
			{
				H.SZ("ID", "facebook");
			}
		}

		/// <summary>
		/// Processes conditions for the photos information.
		/// </summary>
		private void ProcessPhotos()
		{
			// Always uses XWg, even for the facebookSearch operation. A target reads its photos;
			// without one, photos/uploaded is used.
			u = new XWg();
			if (!XOa.iO(o))
			{
				H.SZ("Target", o);
				H.SZ("RelationType", "photos");
			}
			else
			{
				H.SZ("RelationType", "photos/uploaded");
			}
		}

		/// <summary>
		/// Processes conditions for the places information.
		/// </summary>
		private void ProcessPlaces()
		{
			H.SZ("Type", "pages");
			// Type is always "pages"; with neither ID nor search terms a fixed ID is used.
			if (XOa.iO(m.Yx("ID")) && XOa.iO(b))
			{
				H.SZ("ID", "166793820034304");
			}
		}

		/// <summary>
		/// Processes conditions for the stats information.
		/// </summary>
		/// <exception cref="OperationException"/>
		private void ProcessStats()
		{
			// Needs either an ID, which switches to XWe, or a target; with neither it throws.
			if (!XOa.iO(m.Yx("ID")))
			{
				u = new XWe();
			}
			else if (XOa.iO(o))
			{
				throw XWX.y("OperationException", "Either an Id or a target must be specified to retrieve {0}.", "stats");
			}
		}

		/// <summary>
		/// Processes conditions for the posts information.
		/// </summary>
		/// <exception cref="OperationException"/>
		private void ProcessPosts()
		{
			// An ID switches to XWe with Type "users". Without ID or target, an access token is
			// required and Target falls back to "me".
			if (!XOa.iO(m.Yx("ID")))
			{
				H.SZ("Type", "users");
				u = new XWe();
			}
			else if (XOa.iO(o))
			{
				if (XOa.iO(XNf.i(cco)))
				{
					throw XWX.y("OperationException", "Either an Id, Target, or SearchTerms must be specified or an access token must be set in the connection string to retrieve {0}.", "users");
				}
				else
				{
					H.SZ("Target", "me");
				}
			}
		}

		/// <summary>
		/// Processes conditions for the users information.
		/// </summary>
		/// <exception cref="OperationException"/>
		private void ProcessUsers()
		{
			// An ID or search terms only set Type "users" and keep the default handler. Otherwise
			// an access token is required and the ID defaults to "me".
			if (!XOa.iO(m.Yx("ID")) || !XOa.iO(b))
			{
				H.SZ("Type", "users");
			}
			else if (XOa.iO(XNf.i(cco)))
			{
				throw XWX.y("OperationException", "Either an Id or SearchTerms must be specified or an access token must be set in the connection string to retrieve {0}.", "users");
			}
			else
			{
				H.SZ("ID", "me");
			}
		}

		/// <summary>
		/// Adds a row returned by the operation to the results.
		///</summary>
		public void Gm(XUa row)
		{
			// Each row must be an XUN; the value from its y() is added to the result list Y, and
			// any other row type makes the cast throw InvalidCastException.
			Xgc result = ((XUN)row).y();
			Y.Add(result);
		}
	}
}
