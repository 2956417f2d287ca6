/*
 * Turns a parsed SQL query into a RestQueryBuilder and provides the helpers used while answering
 * it. Execute reads the connection settings, operation context and query out of the
 * ExecutionContext, passes them to StringHelper.rr and CoreHandler.HI, then calls
 * PrepareStatement, which builds the builder only for Select and SelectInto statements and throws
 * for any other kind. The fields it fills (Context, Query, Statement, FieldName, Columns,
 * Executor, RequestContextValue) are shared state that later members read, so Execute must run
 * before BuildAggregates. GetResourcePaths maps a table name to REST path templates, MapFacetValue
 * turns URN values into display labels, and GetLastSegment and ToOrganizationUrn move between bare
 * ids and colon-separated URNs.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
namespace ProviderMetadata
{
	/// <summary>
	/// All working state lives in instance fields. Each call to Execute overwrites the context,
	/// query and statement fields, while Rows keeps whatever BuildAggregates has already added to
	/// it.
	/// </summary>
	class SqlSelectCommand
	{
		/// <summary>
		/// Set by PrepareStatement from Statement.n() and used as the key for both ConnectorUtil.y
		/// and ConnectorUtil.V. It stays null until a Select or SelectInto statement has been
		/// prepared.
		/// </summary>
		protected internal string FieldName;
		/// <summary>
		/// Column schema returned by ConnectorUtil.y for FieldName. BuildAggregates iterates it, so
		/// PrepareStatement must have set it first; otherwise Columns.t() throws
		/// NullReferenceException.
		/// </summary>
		protected internal ColumnSchema Columns;
		
		/// <summary>
		/// Context, connectionSettings, RequestContextValue and Query are assigned before anything
		/// else because StringHelper.rr, CoreHandler.HI and PrepareStatement all read them. The
		/// casts on the "connection" and "query" entries throw InvalidCastException if those
		/// entries hold other types.
		/// </summary>
		protected internal void Execute(ExecutionContext context)
		{
			Context = context;
			connectionSettings = (ConnectionSettings)context.aT("connection");
			RequestContextValue = context.Jv();
			// A null "query" entry casts to null without error. PrepareStatement then does
			// nothing, which leaves Statement, Columns and Executor unset.
			Query = (SqlQuery) context.aT("query");
			StringHelper.rr(context.LJ(), RequestContextValue, false);
			// A new CoreHandler is created on every call, and its HI call finishes before the
			// statement is prepared.
			new CoreHandler().HI(Context, connectionSettings, RequestContextValue);
			
			// Runs last because it depends on Context and Query, which are assigned above.
			this.PrepareStatement();
		}
		
		/// <summary>
		/// Builds Executor from Query. Nothing happens when Query is null or Query.P() returns
		/// true. In that case Statement, FieldName, Columns and Executor keep their previous
		/// values, which are null on a fresh instance.
		/// </summary>
		private void PrepareStatement()
		{
			if (!((Query == null) || (Query.P())))
			{
				Statement = Query.t();
				QueryKind kind = Query.O();
				
				// Only Select and SelectInto go on. Every other QueryKind reaches the throw below
				// before Columns or Executor are assigned, but Statement has already been replaced
				// by then.
				if ((kind == QueryKind.Select) || (kind == QueryKind.SelectInto))
				{
					FieldName = Statement.n();
					Columns = ConnectorUtil.y(Context, FieldName);
					
					Executor = new RestQueryBuilder(Statement, Columns, kind);
					// The same FieldName feeds both the schema lookup and the connection
					// properties, so the builder and Columns are resolved from one key.
					Executor.SetConnectionProperties(ConnectorUtil.V(Context, FieldName, true));
				}
				else
				{
					// The kind's ToString() value is passed together with the message template
					// that holds the {0} marker.
					throw new JsonStreamException("Invalid Statement", "The SQL statement '{0}' is not supported." , kind.ToString());
				}
			}
		}

		
		/// <summary>
		/// Maps a table name to one or more REST path templates. Branches are tried in order and
		/// the first StringHelper.hJ match returns. Placeholders in braces, such as {id},
		/// {companyid} and {updateid}, are returned as they are; this method fills none of them. An
		/// unmatched name yields an empty array rather than null, so callers can iterate the result
		/// without a null check.
		/// </summary>
		public static string[] GetResourcePaths(string table)
		{
			if (StringHelper.hJ(table, "profile"))
			{
				// Two candidates in this order: a fixed path first, then one keyed by {id}.
				return new string[] {"me", "people/(id:{id})"};
			}
			else if (StringHelper.hJ(table, "positions"))
			{
				return new string[] {"me" };
			}
			else if (StringHelper.hJ(table, "companydetails") || StringHelper.hJ(table, "companylocations"))
			{
				// companydetails and companylocations share one template.
				return new string[] { "organizations/{companyid}" };
			}
			else if (StringHelper.hJ(table, "companylist"))
			{
				return new string[] { "organizationAcls?q=roleAssignee"};
			}
			else if (StringHelper.hJ(table, "comments"))
			{
				return new string[] { "socialActions/{updateid}/comments" };
			}
			else if (StringHelper.hJ(table, "connections"))
			{
				return new string[] { "connections?q=viewer" };
			}
			else if (StringHelper.hJ(table, "companyfollowercount"))
			{
				return new string[] { "networkSizes/{companyid}?edgeType=CompanyFollowedByMember" };
			}
			else if (StringHelper.hJ(table, "companyupdatestatistics"))
			{
				return new string[] { "organizationalEntityShareStatistics?q=organizationalEntity&organizationalEntity={companyid}" };
			}
			else if (StringHelper.hJ(table, "companystatusupdates"))
			{
				// Two candidates: the author-filtered path first, then the plain one.
				return new string[] { "posts?q=author&author={companyid}", "shares" };
			}
			else if (StringHelper.hJ(table, "companyjobupdates"))
			{
				return new string[] { "recommendedJobs?q=byMember" };
			}
			else if (StringHelper.hJ(table, "companyfollowerstatistics"))
			{
				return new string[] { "organizationalEntityFollowerStatistics?q=organizationalEntity&organizationalEntity={companyid}" };
			}
			else if (StringHelper.hJ(table, "companypagestatistics"))
			{
				return new string[] { "organizationPageStatistics?q=organization&organization={companyid}" };
			}
			// Fallback for any table name not listed above.
			return new string[0];
		}

		//'utils'
		protected internal string MapFacetValue(string value, string facet)
		{
			// Turns a URN value into a display label for one of three facets: Seniority,
			// JobFunction or Industry. The facet is matched first and the value second, both with
			// StringHelper.hJ. Any facet or value not listed returns the empty string rather than
			// null, so an unknown code and an unknown facet look the same to the caller. For
			// example, facet Seniority with value urn:li:seniority:5 returns Manager.
			if (StringHelper.hJ(facet, "Seniority"))
			{
				if (StringHelper.hJ(value, "urn:li:seniority:1"))
				{
					return "Unpaid";
				}
				else if (StringHelper.hJ(value, "urn:li:seniority:2"))
				{
					return "Training";
				}
				else if (StringHelper.hJ(value, "urn:li:seniority:3"))
				{
					return "Entry-level";
				}
				else if (StringHelper.hJ(value, "urn:li:seniority:4"))
				{
					return "Senior";
				}
				else if (StringHelper.hJ(value, "urn:li:seniority:5"))
				{
					return "Manager";
				}
				else if (StringHelper.hJ(value, "urn:li:seniority:6"))
				{
					return "Director";
				}
				else if (StringHelper.hJ(value, "urn:li:seniority:7"))
				{
					return "Vice President (VP)";
				}
				else if (StringHelper.hJ(value, "urn:li:seniority:8"))
				{
					return "Chief X Officer (CxO)";
				}
				else if (StringHelper.hJ(value, "urn:li:seniority:9"))
				{
					return "Partner";
				}
				else if (StringHelper.hJ(value, "urn:li:seniority:10"))
				{
					return "Owner";
				}

				// Seniority codes 1 through 10 have labels; any other value in this facet ends
				// here.
				return "";
			}
			else if (StringHelper.hJ(facet, "JobFunction"))
			{
				// Besides codes 1 through 26, JobFunction also accepts the code -1, which maps to
				// None.
				if (StringHelper.hJ(value, "urn:li:function:-1"))
				{
					return "None";
				}
				else if (StringHelper.hJ(value, "urn:li:function:1"))
				{
					return "Accounting";
				}
				else if (StringHelper.hJ(value, "urn:li:function:2"))
				{
					return "Administrative";
				}
				else if (StringHelper.hJ(value, "urn:li:function:3"))
				{
					return "Arts and Design";
				}
				else if (StringHelper.hJ(value, "urn:li:function:4"))
				{
					return "Business Development";
				}
				else if (StringHelper.hJ(value, "urn:li:function:5"))
				{
					return "Community & Social Services";
				}
				else if (StringHelper.hJ(value, "urn:li:function:6"))
				{
					return "Consulting";
				}
				else if (StringHelper.hJ(value, "urn:li:function:7"))
				{
					return "Education";
				}
				else if (StringHelper.hJ(value, "urn:li:function:8"))
				{
					return "Engineering";
				}
				else if (StringHelper.hJ(value, "urn:li:function:9"))
				{
					return "Entrepreneurship";
				}
				else if (StringHelper.hJ(value, "urn:li:function:10"))
				{
					return "Finance";
				}
				else if (StringHelper.hJ(value, "urn:li:function:11"))
				{
					return "Healthcare Services";
				}
				else if (StringHelper.hJ(value, "urn:li:function:12"))
				{
					return "Human Resources";
				}
				else if (StringHelper.hJ(value, "urn:li:function:13"))
				{
					return "Information Technology";
				}
				else if (StringHelper.hJ(value, "urn:li:function:14"))
				{
					return "Legal";
				}
				else if (StringHelper.hJ(value, "urn:li:function:15"))
				{
					return "Marketing";
				}
				else if (StringHelper.hJ(value, "urn:li:function:16"))
				{
					return "Media & Communications";
				}
				else if (StringHelper.hJ(value, "urn:li:function:17"))
				{
					return "Military & Protective Services";
				}
				else if (StringHelper.hJ(value, "urn:li:function:18"))
				{
					return "Operations";
				}
				else if (StringHelper.hJ(value, "urn:li:function:19"))
				{
					return "Product Management";
				}
				else if (StringHelper.hJ(value, "urn:li:function:20"))
				{
					return "Program & Product Management";
				}
				else if (StringHelper.hJ(value, "urn:li:function:21"))
				{
					return "Purchasing";
				}
				else if (StringHelper.hJ(value, "urn:li:function:22"))
				{
					return "Quality Assurance";
				}
				else if (StringHelper.hJ(value, "urn:li:function:23"))
				{
					return "Real Estate";
				}
				else if (StringHelper.hJ(value, "urn:li:function:24"))
				{
					return "Rersearch";
				}
				else if (StringHelper.hJ(value, "urn:li:function:25"))
				{
					return "Sales";
				}
				else if (StringHelper.hJ(value, "urn:li:function:26"))
				{
					return "Support";
				}

				// JobFunction values without a branch end here.
				return "";
			}
			else if (StringHelper.hJ(facet, "Industry"))
			{
				// Industry values are looked up the same way. Some labels occur in more than one
				// facet (Human Resources, Real Estate, Accounting), so a label alone does not
				// identify its facet or its code.
				if (StringHelper.hJ(value, "urn:li:industry:1"))
				{
					return "Defense & Space";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:3"))
				{
					return "Computer Hardware";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:4"))
				{
					return "Computer Software";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:5"))
				{
					return "Computer Networking";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:6"))
				{
					return "Internet";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:7"))
				{
					return "Semiconductors";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:8"))
				{
					return "Telecommunications";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:9"))
				{
					return "Law Practice";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:10"))
				{
					return "Legal Services";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:11"))
				{
					return "Management Consulting";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:12"))
				{
					return "Biotechnology";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:13"))
				{
					return "Medical Practice";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:14"))
				{
					return "Hospital & Health Care";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:15"))
				{
					return "Pharmaceuticals";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:16"))
				{
					return "Veterinary";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:17"))
				{
					return "Medical Devices";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:18"))
				{
					return "Cosmetics";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:19"))
				{
					return "Apparel & Fashion";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:20"))
				{
					return "Sporting Goods";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:21"))
				{
					return "Tobacco";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:22"))
				{
					return "Supermarkets";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:23"))
				{
					return "Food Production";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:24"))
				{
					return "Consumer Electronics";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:25"))
				{
					return "Consumer Goods";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:26"))
				{
					return "Furniture";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:27"))
				{
					return "Retail";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:28"))
				{
					return "Entertainment";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:29"))
				{
					return "Gambling & Casinos";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:30"))
				{
					return "Leisure, Travel & Tourism";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:31"))
				{
					return "Hospitality";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:32"))
				{
					return "Restaurants";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:33"))
				{
					return "Sports";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:34"))
				{
					return "Food & Beverages";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:35"))
				{
					return "Motion Pictures and Film";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:36"))
				{
					return "Broadcast Media";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:37"))
				{
					return "Museums and Institutions";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:38"))
				{
					return "Fine Art";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:39"))
				{
					return "Performing Arts";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:40"))
				{
					return "Recreational Facilities and Services";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:41"))
				{
					return "Banking";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:42"))
				{
					return "Insurance";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:43"))
				{
					return "Financial Services";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:44"))
				{
					return "Real Estate";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:45"))
				{
					return "Investment Banking";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:46"))
				{
					return "Investment Management";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:47"))
				{
					return "Accounting";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:48"))
				{
					return "Construction";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:49"))
				{
					return "Building Materials";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:50"))
				{
					return "Architecture & Planning";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:51"))
				{
					return "Civil Engineering";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:52"))
				{
					return "Aviation & Aerospace";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:53"))
				{
					return "Automotive";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:54"))
				{
					return "Chemicals";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:55"))
				{
					return "Machinery";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:56"))
				{
					return "Mining & Metals";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:57"))
				{
					return "Oil & Energy";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:58"))
				{
					return "Shipbuilding";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:59"))
				{
					return "Utilities";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:60"))
				{
					return "Textiles";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:61"))
				{
					return "Paper & Forest Products";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:62"))
				{
					return "Railroad Manufacture";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:63"))
				{
					return "Farming";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:64"))
				{
					return "Ranching";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:65"))
				{
					return "Dairy";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:66"))
				{
					return "Fishery";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:67"))
				{
					return "Primary/Secondary Education";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:68"))
				{
					return "Higher Education";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:69"))
				{
					return "Education Management";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:70"))
				{
					return "Research";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:71"))
				{
					return "Military";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:72"))
				{
					return "Legislative Office";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:73"))
				{
					return "Judiciary";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:74"))
				{
					return "International Affairs";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:75"))
				{
					return "Government Administration";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:76"))
				{
					return "Executive Office";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:77"))
				{
					return "Law Enforcement";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:78"))
				{
					return "Public Safety";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:79"))
				{
					return "Public Policy";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:80"))
				{
					return "Marketing and Advertising";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:81"))
				{
					return "Newspapers";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:82"))
				{
					return "Publishing";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:83"))
				{
					return "Printing";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:84"))
				{
					return "Information Services";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:85"))
				{
					return "Libraries";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:86"))
				{
					return "Environmental Services";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:87"))
				{
					return "Package/Freight Delivery";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:88"))
				{
					return "Individual & Family Services";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:89"))
				{
					return "Religious Institutions";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:90"))
				{
					return "Civic & Social Organization";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:91"))
				{
					return "Consumer Services";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:92"))
				{
					return "Transportation/Trucking/Railroad";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:93"))
				{
					return "Warehousing";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:94"))
				{
					return "Airlines/Aviation";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:95"))
				{
					return "Maritime";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:96"))
				{
					return "Information Technology and Services";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:97"))
				{
					return "Market Research";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:98"))
				{
					return "Public Relations and Communications";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:99"))
				{
					return "Design";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:100"))
				{
					return "Non-Profit Organization Management";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:101"))
				{
					return "Fund-Raising";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:102"))
				{
					return "Program Development";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:103"))
				{
					return "Writing and Editing";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:104"))
				{
					return "Staffing and Recruiting";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:105"))
				{
					return "Professional Training & Coaching";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:106"))
				{
					return "Venture Capital & Private Equity";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:107"))
				{
					return "Political Organization";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:108"))
				{
					return "Translation and Localization";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:109"))
				{
					return "Computer Games";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:110"))
				{
					return "Events Services";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:111"))
				{
					return "Arts and Crafts";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:112"))
				{
					return "Electrical/Electronic Manufacturing";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:113"))
				{
					return "Online Media";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:114"))
				{
					return "Nanotechnology";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:115"))
				{
					return "Music";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:116"))
				{
					return "Logistics and Supply Chain";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:117"))
				{
					return "Plastics";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:118"))
				{
					return "Computer & Network Security";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:119"))
				{
					return "Wireless";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:120"))
				{
					return "Alternative Dispute Resolution";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:121"))
				{
					return "Security and Investigations";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:122"))
				{
					return "Facilities Services";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:123"))
				{
					return "Outsourcing/Offshoring";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:124"))
				{
					return "Health, Wellness and Fitness";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:125"))
				{
					return "Alternative Medicine";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:126"))
				{
					return "Media Production";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:127"))
				{
					return "Animation";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:128"))
				{
					return "Commercial Real Estate";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:129"))
				{
					return "Capital Markets";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:130"))
				{
					return "Think Tanks";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:131"))
				{
					return "Philanthropy";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:132"))
				{
					return "E-Learning";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:133"))
				{
					return "Wholesale";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:134"))
				{
					return "Import and Export";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:135"))
				{
					return "Mechanical or Industrial Engineering";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:136"))
				{
					return "Photography";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:137"))
				{
					return "Human Resources";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:138"))
				{
					return "Business Supplies and Equipment";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:139"))
				{
					return "Mental Health Care";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:140"))
				{
					return "Graphic Design";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:141"))
				{
					return "International Trade and Development";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:142"))
				{
					return "Wine and Spirits";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:143"))
				{
					return "Luxury Goods & Jewelry";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:144"))
				{
					return "Renewables & Environment";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:145"))
				{
					return "Glass, Ceramics & Concrete";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:146"))
				{
					return "Packaging and Containers";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:147"))
				{
					return "Industrial Automation";
				}
				else if (StringHelper.hJ(value, "urn:li:industry:148"))
				{
					return "Government Relations";
				}

				// Industry values without a branch end here with the empty string.
				return "";
			}
				
			// Reached for any facet name other than the three above.
			return "";
		}
		
		/// <summary>
		/// Fills Rows with one ColumnMapping for each column in Columns that carries an xpath, a
		/// resource or an aggregate marker. It needs PrepareStatement to have set Columns and
		/// Execute to have set RequestContextValue. Each call only appends, so mappings from an
		/// earlier call stay in Rows.
		/// </summary>
		protected internal void BuildAggregates()
		{
			foreach (ResultColumn column in Columns.t())
			{
				// ConnectorUtil.e runs for the column before any of its attributes are read below.
				// Any change it makes to the column is therefore visible to the uL reads that
				// follow.
				ConnectorUtil.e(column, RequestContextValue, "other:aggregate", "aggregatexpaths#", "aggregatenames#");
			
				// A column counts as an aggregate whenever the other:aggregate attribute is
				// non-null, whatever its value.
				bool isAggregate = (column.uL("other:aggregate") != null);
				string name = column.R();
				string xpath = column.uL("other:xpath");
				string resource = column.uL("other:resource");
			
				// Stored in the mapping as the raw attribute string, without conversion.
				string mirrorToOutput = column.uL("other:mirrortooutput");
				// The index comes from column.m() and is copied into the mapping as is.
				int index = column.m();
				
				// A column is dropped only when both xpath and resource pass StringHelper.Tm and
				// it is not an aggregate. An aggregate column is kept even when it has neither,
				// and so is a column with just one of the two.
				if ((StringHelper.Tm(xpath) && StringHelper.Tm(resource) && !(isAggregate)))
				{
					continue;
				}
				
				// Mappings are appended in the order that Columns.t() yields the columns.
				Rows.Add(new ColumnMapping(xpath, resource, name, mirrorToOutput, isAggregate, index));
			}
		}

		//utils
		protected internal static string GetLastSegment(string value)
		{
			// Returns value unchanged unless the StringHelper.AG test on ":" passes. When it
			// passes, the value is split with StringHelper.Wh on ":" and the last element is
			// returned.
			string result = value;
			if (StringHelper.AG(value, ":", true))
			{
				string[] parts = StringHelper.Wh(value, ":");
				// parts.Length - 1 needs Wh to return at least one element; an empty array would
				// throw IndexOutOfRangeException here.
				result = parts[parts.Length - 1];
			}
			return result;
		}

		/// <summary>
		/// Uses the same StringHelper.AG test as GetLastSegment, with the same arguments. Ids that
		/// fail it get the urn:li:organization: prefix, so 1234 becomes urn:li:organization:1234.
		/// Values that pass are returned unchanged.
		/// </summary>
		protected internal static string ToOrganizationUrn(string id)
		{
			if (!StringHelper.AG(id, ":", true))
			{
				return "urn:li:organization:" + id;
			}
			else
			{
				return id;
			}
		}
		
		//properties
		protected internal string Label = "";
		protected internal bool IsEnabled = false;
		
		/// <summary>
		/// Operation context taken from context.Jv(). It is passed to StringHelper.rr and
		/// CoreHandler.HI, and to ConnectorUtil.e once per column in BuildAggregates.
		/// </summary>
		protected internal OperationContext RequestContextValue = null;
		/// <summary>
		/// Set at the start of Execute and read by PrepareStatement for the ConnectorUtil lookups.
		/// </summary>
		protected internal ExecutionContext Context = null;
		/// <summary>
		/// Cast from the "query" entry in Execute; a null value here makes PrepareStatement do
		/// nothing.
		/// </summary>
		protected internal SqlQuery Query = null;
		/// <summary>
		/// Taken from Query.t() once the query passes the check in PrepareStatement; its n()
		/// supplies FieldName.
		/// </summary>
		protected internal SqlStatement Statement = null;
		/// <summary>
		/// Created only for Select and SelectInto statements; otherwise it keeps its previous
		/// value.
		/// </summary>
		protected internal RestQueryBuilder Executor = null;
		/// <summary>
		/// Created once per instance and only appended to within this class, by BuildAggregates.
		/// </summary>
		protected internal ColumnMappingList<ColumnMapping> Rows = new ColumnMappingList<ColumnMapping>();
		
		public static readonly string ProjectionSuffix = "_projection";
		/// <summary>
		/// Cast from the "connection" entry in Execute; within this class it is passed only to
		/// CoreHandler.HI.
		/// </summary>
		private ConnectionSettings connectionSettings = null;
		/// <summary>
		/// Holds one result row from BuildAggregates. The constructor copies its six arguments into
		/// public fields without checking them, so XPath, Resource and MirrorToOutput hold exactly
		/// what uL returned, null included.
		/// </summary>
		protected internal sealed class ColumnMapping
		{
			public ColumnMapping(string xpath, string resource, string name, string mirrorToOutput, bool isAggregate, int index)
			{
				XPath = xpath;
				this.Resource = resource;
				Name = name;
				MirrorToOutput = mirrorToOutput;
				this.IsAggregate = isAggregate;
				Index = index;
			}
			
			/// <summary>
			/// True when the source column had the other:aggregate attribute; such rows are kept
			/// even when they have no xpath or resource.
			/// </summary>
			public bool IsAggregate;
			public string XPath;
			public string Resource;
			public string Name;
			public string MirrorToOutput;
			
			public int Index;
		}
	}

}
