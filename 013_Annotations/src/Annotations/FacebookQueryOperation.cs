/*
 * Runs a FacebookOps query. Execute turns context inputs and connection settings into Entity
 * values, chooses the reader for the request, then calls PrepareResults and collects records
 * through AddRecord into Results. The order matters: ApplySearchOptions and ApplyDateFilters write
 * Target, SearchTerms and Fields into Entity before ConfigureRelation, whose branches read Target
 * and Fields and may override them. ConfigureRelation picks a default reader from operationname. A
 * RelationType-specific method may then replace Request, set Type, Target, ID or RelationType, or
 * throw an OperationException when a required input is missing.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Web;

namespace Annotations
{
    internal class FacebookQueryOperation : ConnectorBase, DataQuery, ExecutionOptions    //FacebookOps
    {

        public string GetDescription()
        {
            DescriptionBuilder builder = new DescriptionBuilder();

            builder.Jm("<rsb:info                     desc='Performs a FacebookOps operation.'>");
            builder.Jm("<input name='operationname'   desc='The name of the FacebookOps operation being performed.' required='true' />");
            builder.Jm("<input name='*'               desc='Inputs may vary for various operations.' />");
            builder.Jm("<output name='id'             desc='Id of the returned entity.' />");
            builder.Jm("<output name='*'              desc='Entities may be returned with many values.' />");
            builder.Jm("</rsb:info>");

            string description = builder.ToString();
            return description;
        }

        public void Execute(ExecutionContext context)
        {
            Initialize(context);
            SetNextPageUrl(base.Entity);
            // AuthenticateAsPage is read from the connection here and only passed into
            // ConfigureRelation, where just the newsfeed branch uses it.
            string authenticateAsPage = Connection.JF("AuthenticateAsPage");
            // Validation runs before the relation-specific setup, so a missing token or a required
            // target fails before any reader is chosen.
            ValidateInputs();
            ApplySearchOptions();
            // ApplyDateFilters also copies FBSelect into Fields, which ConfigureAdInsights reads,
            // so it must run before ConfigureRelation.
            ApplyDateFilters();
            ConfigureRelation(authenticateAsPage);
            OverrideValues = Context.QQ();
            // The condition reduces to: Um is false for PseudoColumns and the value equals *=*.
            // Only then are standard fields copied into OverrideValues.
            if (!(StringHelper.Um(Connection.JF("PseudoColumns")) || !Connection.JF("PseudoColumns").Equals("*=*")))
            {
                ConnectorBase.CopyStandardFields(OverrideValues, Context);
            }
            // ConnectionHelper.y adjusts Entity only when ConnectionHelper.r accepts the
            // connection, and this happens after all relation setup.
            if (ConnectionHelper.r(Connection))
            {
                ConnectionHelper.y(Context, Connection, base.Entity);
            }

            LoadAggregatePaths();
            // ReadLimit has to run first so that Limit holds the value written into Entity as
            // text.
            ReadLimit();
            base.Entity.Yz("Limit", "" + Limit);

            try
            {
                // LoadColumns sits inside the try so that its ConnectorRuntimeException gets the
                // same token handling as the request.
                LoadColumns();
                PrepareResults(Request, base.Entity, this);
            }
            catch (ConnectorRuntimeException ex)
            {
                // On an access-token error the connection is passed to ConnectionHelper.B before
                // the exception is rewrapped. ProcessRecords does not run after any caught
                // failure.
                if (ex.Message.Contains("Error validating access token"))
                {
                    ConnectionHelper.B(Connection);
                }

                throw new ConnectorRuntimeException(ex);
            }

            ProcessRecords();
        }

        /// <summary>
        /// Enforces two preconditions. The connection needs an access token from
        /// ConnectionHelper.a, and a Target is needed when the targetrequired input is exactly the
        /// lowercase string true.
        /// </summary>
        private void ValidateInputs()
        {
            // targetRequired stays an empty string when the input is absent, so the Equals check
            // below is never made on null.
            string targetRequired = "";
            if (!StringHelper.Um(Context.Qh("targetrequired")))
            {
                targetRequired = Context.Qh("targetrequired");
            }

            if (StringHelper.Um(ConnectionHelper.a(Connection)))
            {
                throw ErrorFactory.r("OperationException", "The OAuth Access Token must be specified to perform this operation.");
            }

            // The comparison is case-sensitive, so True or TRUE does not make Target required.
            if (targetRequired.Equals("true") && StringHelper.Um(Target))
            {
                throw ErrorFactory.r("OperationException", "A target must be specified to perform this operation.");
            }
        }

        /// <summary>
        /// Maps the FB*Time query values onto Fromdatetime and ToDateTime, in the order updated,
        /// created, event, under the same two Entity names each time.
        /// </summary>
        private void ApplyDateFilters()
        {
            try
            {
                // A ConnectorException from any of these lookups ends the date mapping silently,
                // leaving whatever was already written.
                if (!StringHelper.Um(base.Query.JF("FBStartUpdatedTime")))
                {
                    base.Entity.Yz("Fromdatetime", base.Query.JF("FBStartUpdatedTime"));
                }

                if (!StringHelper.Um(base.Query.JF("FBEndUpdatedTime")))
                {
                    base.Entity.Yz("ToDateTime", base.Query.JF("FBEndUpdatedTime"));
                }

                if (!StringHelper.Um(base.Query.JF("FBStartCreatedTime")))
                {
                    base.Entity.Yz("Fromdatetime", base.Query.JF("FBStartCreatedTime"));
                }

                if (!StringHelper.Um(base.Query.JF("FBEndCreatedTime")))
                {
                    base.Entity.Yz("ToDateTime", base.Query.JF("FBEndCreatedTime"));
                }

                if (!StringHelper.Um(base.Query.JF("FBStartEventTime")))
                {
                    base.Entity.Yz("Fromdatetime", base.Query.JF("FBStartEventTime"));
                }

                if (!StringHelper.Um(base.Query.JF("FBEndEventTime")))
                {
                    base.Entity.Yz("ToDateTime", base.Query.JF("FBEndEventTime"));
                }
            }
            catch (ConnectorException)
            {
            }

            // Fields is set outside the try, so it is copied from FBSelect even when a date lookup
            // threw.
            base.Entity.Yz("Fields", base.Query.JF("FBSelect"));
        }

        /// <summary>
        /// Asks the host for the column definitions of the query's Table and records each column's
        /// aggregate XPath and internal name as a pair in Entity.
        /// </summary>
        private void LoadAggregatePaths()
        {
            Record2 tableQuery = Context.QQ();
            tableQuery.Yz("query:table", base.Query.JF("Table"));
            // The connection's FieldNames.C value is passed with the table name into the column
            // lookup.
            tableQuery.Yz(FieldNames.C, Connection.JF(FieldNames.C));
            Record2[] columns = ((IConnectorHost)Context).Yg(new AggregateQuery(), tableQuery);
            for (int i = 0; i < columns.Length; i++)
            {
                // Columns for which Um is true on aggregatexpath add nothing.
                if (!StringHelper.Um(columns[i].JF("other:aggregatexpath")))
                {
                    // Both names are written in the same iteration, which pairs path i with name i
                    // for FacebookRequestBase.ExecuteRequest. That method reads them back by index
                    // under the names without #.
                    base.Entity.Yz("RelativeAggregateXPaths#", columns[i].JF("other:aggregatexpath"));
                    base.Entity.Yz("RelativeAggregateXPathName#", columns[i].JF("other:internalcolumnname"));
                }
            }
        }

        /// <summary>
        /// Copies SearchTerms and Target into Entity when Um is false for them, and always writes
        /// AggregateFormat.
        /// </summary>
        private void ApplySearchOptions()
        {
            if (!StringHelper.Um(SearchTerms))
            {
                base.Entity.Yz("SearchTerms", SearchTerms);
            }

            if (!StringHelper.Um(Target))
            {
                base.Entity.Yz("Target", Target);
            }

            // AggregateFormat defaults to xml, and a connection value is lowercased, so JSON
            // becomes json.
            string aggregateFormat = "xml";
            if (!StringHelper.Um(Connection.JF("AggregateFormat")))
            {
                aggregateFormat = Connection.JF("AggregateFormat").ToLower();
            }

            base.Entity.Yz("AggregateFormat", aggregateFormat);
        }

        /// <summary>
        /// Chooses Request and applies per-relation setup. Each branch below may replace the
        /// default reader, write Entity values or throw.
        /// </summary>
        private void ConfigureRelation(string authenticateAsPage)
        {
            string relationType = "";
            if (!StringHelper.Um(Context.Qh("RelationType")))
            {
                relationType = Context.Qh("RelationType");
            }

            // GraphEdgeReader is the default unless operationname is exactly facebookSearch, which
            // selects GraphObjectReader; a missing operationname also gets GraphEdgeReader.
            if (StringHelper.Um(Context.Qh("operationname")) || !Context.Qh("operationname").Equals("facebookSearch"))
            {
                Request = new GraphEdgeReader();
            }
            else
            {
                Request = new GraphObjectReader();
            }

            // RelationType is matched case-sensitively against fixed lowercase names. An unmatched
            // or empty value keeps the default reader and adds nothing to Entity.
            if (relationType.Equals("adaccounts"))
            {
                ConfigureAdAccounts();
            }
            else if (relationType.Equals("adreportruns"))
            {
                ConfigureAdReportRuns();
            }
            else if (relationType.Equals("adreportschedules"))
            {
                ConfigureAdReportSchedules();
            }
            else if (relationType.Equals("ads"))
            {
                ConfigureAds();
            }
            else if (relationType.Equals("adsets"))
            {
                ConfigureAdSets();
            }
            else if (relationType.Equals("campaigns"))
            {
                ConfigureCampaigns();
            }
            else if (relationType.Equals("comments"))
            {
                ConfigureComments();
            }
            else if (relationType.Equals("conversions"))
            {
                ConfigureConversions();
            }
            else if (relationType.Equals("events"))
            {
                ConfigureEvents();
            }
            else if (relationType.Equals("feed"))
            {
                ConfigureFeed();
            }
            else if (relationType.Equals("groups"))
            {
                ConfigureGroups();
            }
            else if (relationType.Equals("inbox"))
            {
                ConfigureInbox();
            }
            else if (relationType.Equals("insights"))
            {
                // insights is split on the query Table: adinsights, in any case, goes to
                // ConfigureAdInsights and any other table to ConfigureInsights.
                if (base.Query.JF("Table").ToLower().Equals("adinsights"))
                {
                    ConfigureAdInsights();
                }
                else
                {
                    ConfigureInsights();
                }
            }
            else if (relationType.Equals("likes"))
            {
                ConfigureLikes();
            }
            else if (relationType.Equals("messages"))
            {
                ConfigureMessages();
            }
            else if (relationType.Equals("newsfeed"))
            {
                ConfigureNewsFeed(authenticateAsPage);
            }
            else if (relationType.Equals("outbox"))
            {
                ConfigureOutbox();
            }
            else if (relationType.Equals("pages"))
            {
                ConfigurePages();
            }
            else if (relationType.Equals("photos"))
            {
                ConfigurePhotos();
            }
            else if (relationType.Equals("places"))
            {
                ConfigurePlaces();
            }
            else if (relationType.Equals("posts"))
            {
                ConfigurePosts();
            }
            else if (relationType.Equals("stats"))
            {
                ConfigureStats();
            }
            else if (relationType.Equals("users"))
            {
                ConfigureUsers();
            }
        }

        /// <summary>
        /// An ID switches to GraphObjectReader. Without one the default reader stays, and no target
        /// check is made.
        /// </summary>
        private void ConfigureAdAccounts()
        {
            if (!StringHelper.Um(Context.Qh("ID")))
            {
                Request = new GraphObjectReader();
            }
        }

        /// <summary>
        /// An ID selects GraphObjectReader; otherwise a Target is required, and without one the
        /// error names adsets. Ads, campaigns, comments and messages follow this same pattern.
        /// </summary>
        private void ConfigureAdSets()
        {
            if (!StringHelper.Um(Context.Qh("ID")))
            {
                Request = new GraphObjectReader();
            }
            else if (StringHelper.Um(Target))
            {
                throw ErrorFactory.r("OperationException", "Either an Id or a target must be specified to retrieve {0}.", "adsets");
            }
        }

        /// <summary>
        /// Precedence is an ID (object reader), then scheduledreportid, then an existing Target;
        /// with none of these it throws. scheduledreportid replaces the Target field and is written
        /// to Entity under the key target.
        /// </summary>
        private void ConfigureAdReportRuns()
        {
            if (!StringHelper.Um(Context.Qh("ID")))
            {
                Request = new GraphObjectReader();
            }
            else if (!StringHelper.Um(Context.Qh("scheduledreportid")))
            {
                Target = Context.Qh("scheduledreportid");
                base.Entity.Yz("target", Target);
            }
            else if (!StringHelper.Um(Target))
            {
                base.Entity.Yz("target", Target);
            }
            else
            {
                throw ErrorFactory.r("OperationException", "You must specify a ScheduledReportId to retrieve scheduled report runs.");
            }
        }

        /// <summary>
        /// Same precedence as ConfigureAdReportRuns, with adaccountid as the input that replaces
        /// Target.
        /// </summary>
        private void ConfigureAdReportSchedules()
        {
            if (!StringHelper.Um(Context.Qh("ID")))
            {
                Request = new GraphObjectReader();
            }
            else if (!StringHelper.Um(Context.Qh("adaccountid")))
            {
                Target = Context.Qh("adaccountid");
                base.Entity.Yz("target", Target);
            }
            else if (!StringHelper.Um(Target))
            {
                base.Entity.Yz("target", Target);
            }
            else
            {
                throw ErrorFactory.r("OperationException", "You must specify an AdAccountId to retrieve scheduled reports.");
            }
        }

        private void ConfigureAds()
        {
            if (!StringHelper.Um(Context.Qh("ID")))
            {
                Request = new GraphObjectReader();
            }
            else if (StringHelper.Um(Target))
            {
                throw ErrorFactory.r("OperationException", "Either an Id or a target must be specified to retrieve {0}.", "ads");
            }
        }

        /// <summary>
        /// Needs a Target, otherwise it throws at the end. With one it uses InsightsReader, scans
        /// the lowercased, comma-split Fields for breakdown names, rejects disallowed combinations,
        /// then writes the date range, breakdowns and report parameters to Entity.
        /// </summary>
        private void ConfigureAdInsights()
        {
            if (!StringHelper.Um(Target))
            {
                Request = new InsightsReader();
                // Fields comes from FBSelect, written by ApplyDateFilters earlier in Execute.
                string[] fields = StringHelper.lO(base.Entity.JF("Fields").ToLower(), ",");
                bool hasAge = false;
                bool hasCountry = false;
                bool hasGender = false;
                bool hasPlacement = false;
                bool hasImpressionDevice = false;
                bool hasRegion = false;
                bool hasProductId = false;
                bool hasAdvertiserHourly = false;
                bool hasAudienceHourly = false;
                string breakdowns = "";
                // Each field that matches sets its flag and appends its name to breakdowns, in the
                // order the fields appear.
                for (int i = 0; i < fields.Length; i++)
                {
                    if (fields[i].Equals("age"))
                    {
                        hasAge = true;
                        breakdowns += "age";
                    }

                    if (fields[i].Equals("gender"))
                    {
                        hasGender = true;
                        breakdowns += "gender";
                    }

                    if (fields[i].Equals("country"))
                    {
                        hasCountry = true;
                        breakdowns += "country";
                    }

                    if (fields[i].Equals("placement"))
                    {
                        hasPlacement = true;
                        breakdowns += "placement";
                    }

                    if (fields[i].Equals("impression_device"))
                    {
                        hasImpressionDevice = true;
                        breakdowns += "impression_device";
                    }

                    if (fields[i].Equals("region"))
                    {
                        hasRegion = true;
                        breakdowns += "region";
                    }

                    if (fields[i].Equals("product_id"))
                    {
                        hasProductId = true;
                        breakdowns += "product_id";
                    }

                    if (fields[i].Equals("hourly_stats_aggregated_by_advertizer_time_zone"))
                    {
                        hasAdvertiserHourly = true;
                        breakdowns += "hourly_stats_aggregated_by_advertizer_time_zone";
                    }

                    if (fields[i].Equals("hourly_stats_aggregated_by_audience_time_zone"))
                    {
                        hasAudienceHourly = true;
                        breakdowns += "hourly_stats_aggregated_by_audience_time_zone";
                    }
                }

                // Only one breakdown is allowed, except age with gender and placement with
                // impression_device. For example, age,gender passes, age,country throws here, and
                // placement,impression_device,region throws at the placement check.
                if (hasAge && (hasCountry || hasPlacement || hasImpressionDevice || hasRegion || hasProductId || hasAdvertiserHourly || hasAudienceHourly))
                {
                    throw ErrorFactory.r("OperationException", "In most cases you may only select one breakdown column at a time. Select either Age, Country, Gender, Placement, ImpressionDevice, Region, ProductId, HStatsByAdvertiserTZ, or HStatsByAudienceTZ. You may select both Age and Gender together. If you select ImpressionDevice, you must also select Placement.");
                }

                if (hasGender && (hasCountry || hasPlacement || hasImpressionDevice || hasRegion || hasProductId || hasAdvertiserHourly || hasAudienceHourly))
                {
                    throw ErrorFactory.r("OperationException", "In most cases you may only select one breakdown column at a time. Select either Age, Country, Gender, Placement, ImpressionDevice, Region, ProductId, HStatsByAdvertiserTZ, or HStatsByAudienceTZ. You may select both Age and Gender together. If you select ImpressionDevice, you must also select Placement.");
                }

                if (hasCountry && (hasPlacement || hasImpressionDevice || hasRegion || hasProductId || hasAdvertiserHourly || hasAudienceHourly))
                {
                    throw ErrorFactory.r("OperationException", "In most cases you may only select one breakdown column at a time. Select either Age, Country, Gender, Placement, ImpressionDevice, Region, ProductId, HStatsByAdvertiserTZ, or HStatsByAudienceTZ. You may select both Age and Gender together. If you select ImpressionDevice, you must also select Placement.");
                }

                if (hasPlacement && (hasRegion || hasProductId || hasAdvertiserHourly || hasAudienceHourly))
                {
                    throw ErrorFactory.r("OperationException", "In most cases you may only select one breakdown column at a time. Select either Age, Country, Gender, Placement, ImpressionDevice, Region, ProductId, HStatsByAdvertiserTZ, or HStatsByAudienceTZ. You may select both Age and Gender together. If you select ImpressionDevice, you must also select Placement.");
                }

                if (hasRegion && (hasProductId || hasAdvertiserHourly || hasAudienceHourly))
                {
                    throw ErrorFactory.r("OperationException", "In most cases you may only select one breakdown column at a time. Select either Age, Country, Gender, Placement, ImpressionDevice, Region, ProductId, HStatsByAdvertiserTZ, or HStatsByAudienceTZ. You may select both Age and Gender together. If you select ImpressionDevice, you must also select Placement.");
                }

                if (hasProductId && (hasAdvertiserHourly || hasAudienceHourly))
                {
                    throw ErrorFactory.r("OperationException", "In most cases you may only select one breakdown column at a time. Select either Age, Country, Gender, Placement, ImpressionDevice, Region, ProductId, HStatsByAdvertiserTZ, or HStatsByAudienceTZ. You may select both Age and Gender together. If you select ImpressionDevice, you must also select Placement.");
                }

                if (hasAdvertiserHourly && hasAudienceHourly)
                {
                    throw ErrorFactory.r("OperationException", "In most cases you may only select one breakdown column at a time. Select either Age, Country, Gender, Placement, ImpressionDevice, Region, ProductId, HStatsByAdvertiserTZ, or HStatsByAudienceTZ. You may select both Age and Gender together. If you select ImpressionDevice, you must also select Placement.");
                }

                // impression_device passes the placement check because it is absent from it, so
                // this check is what requires placement. impression_device alone reaches this
                // check and throws.
                if (hasImpressionDevice && !hasPlacement)
                {
                    throw ErrorFactory.r("OperationException", "You must select both Placement and ImpressionDevice when selecting the ImpressionDevice column.");
                }

                // TimeInterval is used only when Um is false for both datestart and dateend.
                // Otherwise datepreset is tried, so a datestart without a dateend is ignored.
                if (!StringHelper.Um(Context.Qh("datestart")) && !StringHelper.Um(Context.Qh("dateend")))
                {
                    try
                    {
                        DateParser parser = new DateParser();
                        DateParser startDate = parser.M(Context.Qh("datestart"));
                        DateParser endDate = parser.M(Context.Qh("dateend"));
                        // Both dates are formatted as yyyy-MM-dd into the literal {'since':'S',
                        // 'until':'E'}, with S and E the formatted start and end.
                        string timeInterval = "{'since':'" + startDate.H("yyyy-MM-dd") + "', 'until':'" + endDate.H("yyyy-MM-dd") + "'}";
                        base.Entity.Yz("TimeInterval", timeInterval);
                    }
                    catch (Exception ex)
                    {
                        // Any parse failure becomes a ConnectorRuntimeException carrying the text
                        // from StringHelper.nn.
                        throw new ConnectorRuntimeException(StringHelper.nn(ex));
                    }
                }
                else if (!StringHelper.Um(Context.Qh("datepreset")))
                {
                    base.Entity.Yz("DatePreset", Context.Qh("datepreset"));
                }

                // FBReportOrderBy and FBReportFilter are concatenated in that order with nothing
                // between them, so any separators come from the values themselves.
                string extraParameters = "";
                extraParameters += base.Query.JF("FBReportOrderBy");
                extraParameters += base.Query.JF("FBReportFilter");
                base.Entity.Yz("Breakdowns", breakdowns);
                base.Entity.Yz("ExtraUrlParameters", extraParameters);
                // timeincrement and level are copied straight from the inputs, with no Um check.
                base.Entity.Yz("TimeIncrement", Context.Qh("timeincrement"));
                base.Entity.Yz("Level", Context.Qh("level"));
            }
            else
            {
                throw ErrorFactory.r("OperationException", "A target must be specified to perform this operation.", "reportstats");
            }
        }

        private void ConfigureCampaigns()
        {
            if (!StringHelper.Um(Context.Qh("ID")))
            {
                Request = new GraphObjectReader();
            }
            else if (StringHelper.Um(Target))
            {
                throw ErrorFactory.r("OperationException", "Either an Id or a target must be specified to retrieve {0}.", "campaigns");
            }
        }

        private void ConfigureComments()
        {
            if (!StringHelper.Um(Context.Qh("ID")))
            {
                Request = new GraphObjectReader();
            }
            else if (StringHelper.Um(Target))
            {
                throw ErrorFactory.r("OperationException", "Either an Id or a target must be specified to retrieve {0}.", "comments");
            }
        }

        /// <summary>
        /// Builds query-string pairs, each starting with &amp;; AggregateDays 7 alone gives
        /// &amp;aggregate_days=7. StartTime and EndTime go through StringHelper.lw(...).JT() first.
        /// </summary>
        private void ConfigureConversions()
        {
            string parameters = "";
            if (!StringHelper.Um(Context.Qh("StartTime")))
            {
                parameters = parameters + "&start_time=" + StringHelper.lw(Context.Qh("StartTime"), null).JT();
            }

            if (!StringHelper.Um(Context.Qh("EndTime")))
            {
                parameters = parameters + "&end_time=" + StringHelper.lw(Context.Qh("EndTime"), null).JT();
            }

            if (!StringHelper.Um(Context.Qh("AggregateDays")))
            {
                parameters = parameters + "&aggregate_days=" + Context.Qh("AggregateDays");
            }

            // The Target check comes after the string is built but before anything is written to
            // Entity, so a failure leaves Entity as it was.
            if (StringHelper.Um(Target))
            {
                throw ErrorFactory.r("OperationException", "A target must be specified to perform this operation.", "conversionstatistics");
            }

            base.Entity.Yz("ExtraUrlParameters", parameters);
            // After ExtraUrlParameters is set, the date names written by ApplyDateFilters are
            // passed to Entity.JJ.
            base.Entity.JJ("Fromdatetime");
            base.Entity.JJ("ToDateTime");
        }

        /// <summary>
        /// Precedence: an ID or SearchTerms sets Type events with GraphObjectReader; otherwise an
        /// existing Target is kept; otherwise a connection access token makes Target me; with none
        /// of these it throws.
        /// </summary>
        private void ConfigureEvents()
        {
            if (!StringHelper.Um(Context.Qh("ID")) || !StringHelper.Um(SearchTerms))
            {
                base.Entity.Yz("Type", "events");
                Request = new GraphObjectReader();
                return;
            }

            if (!StringHelper.Um(Target))
            {
                return;
            }

            if (!StringHelper.Um(ConnectionHelper.a(Connection)))
            {
                base.Entity.Yz("Target", "me");
                return;
            }

            throw ErrorFactory.r("OperationException", "Either an Id, Target, or SearchTerms must be specified or an access token must be set in the connection string to retrieve {0}.", "events");
        }

        /// <summary>
        /// Same fallback as ConfigureEvents without the ID or SearchTerms step: an existing Target
        /// is kept, else me is used when ConnectionHelper.a yields a token, else it throws.
        /// </summary>
        private void ConfigureFeed()
        {
            if (!StringHelper.Um(Target))
            {
                return;
            }

            if (!StringHelper.Um(ConnectionHelper.a(Connection)))
            {
                base.Entity.Yz("Target", "me");
                return;
            }

            throw ErrorFactory.r("OperationException", "Either a target must be specified or an access token must be set in the connection string to retrieve {0}.");
        }

        /// <summary>
        /// Mirrors ConfigureEvents, with Type set to groups.
        /// </summary>
        private void ConfigureGroups()
        {
            if (!StringHelper.Um(Context.Qh("ID")) || !StringHelper.Um(SearchTerms))
            {
                base.Entity.Yz("Type", "groups");
                Request = new GraphObjectReader();
                return;
            }

            if (!StringHelper.Um(Target))
            {
                return;
            }

            if (!StringHelper.Um(ConnectionHelper.a(Connection)))
            {
                base.Entity.Yz("Target", "me");
                return;
            }

            throw ErrorFactory.r("OperationException", "Either an Id, Target, or SearchTerms must be specified or an access token must be set in the connection string to retrieve {0}.", "groups");
        }

        /// <summary>
        /// Only an ID changes anything here, switching to GraphObjectReader. No Target check is
        /// made, and ConfigureOutbox does the same.
        /// </summary>
        private void ConfigureInbox()
        {
            if (!StringHelper.Um(Context.Qh("ID")))
            {
                Request = new GraphObjectReader();
            }
        }

        /// <summary>
        /// An ID switches to InsightsEdgeReader rather than GraphObjectReader. Without one a Target
        /// is required.
        /// </summary>
        private void ConfigureInsights()
        {
            if (!StringHelper.Um(Context.Qh("ID")))
            {
                Request = new InsightsEdgeReader();
            }
            else if (StringHelper.Um(Target))
            {
                throw ErrorFactory.r("OperationException", "Either an Id or a target must be specified to retrieve {0}.", "insights");
            }
        }

        /// <summary>
        /// Same Target, then token-as-me, then throw fallback as ConfigureFeed.
        /// </summary>
        private void ConfigureLikes()
        {
            if (!StringHelper.Um(Target))
            {
                return;
            }

            if (!StringHelper.Um(ConnectionHelper.a(Connection)))
            {
                base.Entity.Yz("Target", "me");
                return;
            }

            throw ErrorFactory.r("OperationException", "Either a target must be specified or an access token must be set in the connection string to retrieve {0}.");
        }

        private void ConfigureMessages()
        {
            if (!StringHelper.Um(Context.Qh("ID")))
            {
                Request = new GraphObjectReader();
            }
            else if (StringHelper.Um(Target))
            {
                throw ErrorFactory.r("OperationException", "Either an Id or a target must be specified to retrieve {0}.", "messages");
            }
        }

        /// <summary>
        /// When Um is false for AuthenticateAsPage, the Entity RelationType is rewritten to feed;
        /// otherwise nothing is changed.
        /// </summary>
        private void ConfigureNewsFeed(string authenticateAsPage)
        {
            if (!StringHelper.Um(authenticateAsPage))
            {
                base.Entity.Yz("RelationType", "feed");
            }
        }

        private void ConfigureOutbox()
        {
            if (!StringHelper.Um(Context.Qh("ID")))
            {
                Request = new GraphObjectReader();
            }
        }

        /// <summary>
        /// Always sets Type pages, even when a later branch also sets the relation.
        /// </summary>
        private void ConfigurePages()
        {
            base.Entity.Yz("Type", "pages");
            // A parentid without an ID reads that parent's global_brand_children edge with
            // GraphEdgeReader and skips the ID default below.
            if (!StringHelper.Um(Context.Qh("parentid")) && StringHelper.Um(Context.Qh("ID")))
            {
                base.Entity.Yz("Target", Context.Qh("parentid"));
                base.Entity.Yz("RelationType", "global_brand_children");
                Request = new GraphEdgeReader();
                return;
            }

            // With neither an ID nor SearchTerms, the ID defaults to facebook.
            if (StringHelper.Um(Context.Qh("ID")) && StringHelper.Um(SearchTerms))
            {
                base.Entity.Yz("ID", "facebook");
            }
        }

        /// <summary>
        /// Always uses GraphEdgeReader, overriding a facebookSearch choice. With a Target the edge
        /// is photos, otherwise photos/uploaded.
        /// </summary>
        private void ConfigurePhotos()
        {
            Request = new GraphEdgeReader();
            if (!StringHelper.Um(Target))
            {
                base.Entity.Yz("Target", Target);
                base.Entity.Yz("RelationType", "photos");
                return;
            }

            base.Entity.Yz("RelationType", "photos/uploaded");
        }

        /// <summary>
        /// Sets Type pages as ConfigurePages does; with neither an ID nor SearchTerms the ID falls
        /// back to a fixed numeric ID.
        /// </summary>
        private void ConfigurePlaces()
        {
            base.Entity.Yz("Type", "pages");
            if (StringHelper.Um(Context.Qh("ID")) && StringHelper.Um(SearchTerms))
            {
                base.Entity.Yz("ID", "166793820034304");
            }
        }

        /// <summary>
        /// An ID selects GraphObjectReader, a Target keeps the default reader, and with neither it
        /// throws.
        /// </summary>
        private void ConfigureStats()
        {
            if (!StringHelper.Um(Context.Qh("ID")))
            {
                Request = new GraphObjectReader();
                return;
            }

            if (!StringHelper.Um(Target))
            {
                return;
            }

            throw ErrorFactory.r("OperationException", "Either an Id or a target must be specified to retrieve {0}.", "stats");
        }

        /// <summary>
        /// An ID sets Type users with GraphObjectReader. Otherwise it falls back as ConfigureEvents
        /// does: Target, then token-as-me, then throw.
        /// </summary>
        private void ConfigurePosts()
        {
            if (!StringHelper.Um(Context.Qh("ID")))
            {
                base.Entity.Yz("Type", "users");
                Request = new GraphObjectReader();
                return;
            }

            if (!StringHelper.Um(Target))
            {
                return;
            }

            if (!StringHelper.Um(ConnectionHelper.a(Connection)))
            {
                base.Entity.Yz("Target", "me");
                return;
            }

            throw ErrorFactory.r("OperationException", "Either an Id, Target, or SearchTerms must be specified or an access token must be set in the connection string to retrieve {0}.", "users");
        }

        /// <summary>
        /// An ID or SearchTerms sets Type users but keeps the default reader; this branch never
        /// changes Request.
        /// </summary>
        private void ConfigureUsers()
        {
            if (!StringHelper.Um(Context.Qh("ID")) || !StringHelper.Um(SearchTerms))
            {
                base.Entity.Yz("Type", "users");
                return;
            }

            // Without an ID or SearchTerms a connection token is required, and the ID then becomes
            // me.
            if (StringHelper.Um(ConnectionHelper.a(Connection)))
            {
                throw ErrorFactory.r("OperationException", "Either an Id or SearchTerms must be specified or an access token must be set in the connection string to retrieve {0}.", "users");
            }

            base.Entity.Yz("ID", "me");
        }

        /// <summary>
        /// Unwraps each Record2 through IRecordWrapper.y and adds it to Results, as
        /// FacebookGenericOperation.AddRecord does.
        /// </summary>
        public void AddRecord(Record2 record)
        {
            Record result = ((IRecordWrapper)record).y();
            Results.Add(result);
        }

        
    }
}
