/*
 * Holds a fixed, in-memory set of named script texts grouped by provider, and returns them by name
 * as if they were files. A static constructor fills a shared two-level map once: the outer key is
 * an upper-cased provider name, the inner map pairs an upper-cased file name with its whole script
 * text. Callers never construct instances directly; GetCatalog or GetDefault builds a fresh
 * instance and points its files field at the inner map for the requested provider. GetValue,
 * HasValue and GetValues then read only that instance's files map, upper-casing lookup names first
 * so callers can use any letter case.
 */
using System;
using System.Resources;
using System.ComponentModel;
using System.IO.Compression;
using System.Windows.Forms;
using Microsoft.Win32;

namespace DataAccess {
	/// <summary>
	/// Manages a group of virtual files.
	/// </summary>
	internal class SchemaCatalog {
		/// <summary>
		/// Outer registry shared by every instance: upper-cased provider name to that provider's
		/// map of upper-cased file names and script texts. It is static, so the static constructor
		/// sets it exactly once per application domain, before GetCatalog can read it. Within this
		/// class it gets a single entry, under "GoogleAnalytics".ToUpper(), which is
		/// "GOOGLEANALYTICS". Nothing in this class writes to it after the static constructor
		/// finishes.
		/// </summary>
		private static KeyedMap<string, KeyedMap<string, string>> catalogs;
		/// <summary>
		/// Per-instance map that every lookup method reads. The field initializer gives each new
		/// instance its own map, and nothing in this class adds entries to it. GetCatalog replaces
		/// it with the registry's inner map when the provider is known. For an unknown provider the
		/// initializer's map stays in place, so GetValue, HasValue and GetValues work on a map this
		/// class never filled.
		/// </summary>
		private KeyedMap<string, string> files = new KeyedMap<string, string>();

		/// <summary>
		/// Private so that instances come only from GetCatalog or GetDefault. Those are the only
		/// places that set files from the registry. An instance built any other way would keep the
		/// initializer's map and could not serve the scripts.
		/// </summary>
		private SchemaCatalog() {
		}

		static SchemaCatalog() {
			// The registry is created here, not at its declaration, so it exists before the
			// provider map is attached on the next lines.
			catalogs = new KeyedMap<string, KeyedMap<string, string>>();
			// Inner map for the one provider. It is handed to catalogs right away and filled
			// afterwards through the same local reference.
			KeyedMap<string, string> scripts = new KeyedMap<string, string>();
			// The provider key goes through ToUpper, giving "GOOGLEANALYTICS". GetCatalog
			// upper-cases its argument the same way, so "GoogleAnalytics", "googleanalytics" and
			// "GOOGLEANALYTICS" all reach this entry.
			catalogs.I("GoogleAnalytics".ToUpper(), scripts);
			// Account listing script. Its info block declares read-only columns; Id is marked
			// key="true", and every column carries other:filterable="false". Rows@Next is declared
			// as an input for paging. The table-level set gives service the value Management. The
			// GET block sets operation to googleanalyticsAccountsList and calls
			// googleanalyticsadoGetAnalyticsData, naming gaout as output, with ignoreprefix "ga",
			// and pushes gaout. The POST, MERGE and DELETE blocks contain only a throw with code
			// 500 and "Not implemented", so this table is read-only at the script level.
			scripts.I("ACCOUNTS.RSD", "<rsb:script xmlns:rsb=\"http://www.scripting.example/ns/rsbscript/2/\">" +
				"  <rsb:info title=\"Accounts\"    desc=\"Lists all Accounts to which the user has access.\">" +
				"        <!-- Column definitions -->" +
				"    <attr  name=\"Id\"                        xs:type=\"string\"    readonly=\"true\"    key=\"true\"         other:filterable=\"false\"  desc=\"Account Id.\" />" +
				"    <attr  name=\"Kind\"                      xs:type=\"string\"    readonly=\"true\"    required=\"false\"   other:filterable=\"false\"  desc=\"Resource type for Analytics account.\" />" +
				"    <attr  name=\"SelfLink\"                  xs:type=\"string\"    readonly=\"true\"    required=\"false\"   other:filterable=\"false\"  desc=\"Link for this account.\" />" +
				"    <attr  name=\"Name\"                      xs:type=\"string\"    readonly=\"true\"    required=\"false\"   other:filterable=\"false\"  desc=\"Account name.\" />" +
				"    <attr  name=\"Permissions\"               xs:type=\"string\"    readonly=\"true\"    required=\"false\"   other:filterable=\"false\"  desc=\"All the permissions that the user has for this account. These include any implied permissions.\" />" +
				"    <attr  name=\"Created\"                   xs:type=\"datetime\"  readonly=\"true\"    required=\"false\"   other:filterable=\"false\"  desc=\"Time the account was created.\" />" +
				"    <attr  name=\"Updated\"                   xs:type=\"datetime\"  readonly=\"true\"    required=\"false\"   other:filterable=\"false\"  desc=\"Time the account was last modified.\" />" +
				"    <attr  name=\"ChildLink\"                 xs:type=\"string\"    readonly=\"true\"    required=\"false\"   other:filterable=\"false\"  desc=\"Child link for an account entry. Points to the list of Web properties for this account.\" />" +
				"        <!-- Pseudo Column definitions -->" +
				"    <input name=\"Rows@Next\"                 desc=\"Identifier for the next page of results. Do not set this value manually.\" />" +
				"  </rsb:info>" +
				"    <!-- Important table information -->" +
				"  <rsb:set attr=\"service\" value=\"Management\" />" +
				"  <!-- Operation definitions -->" +
				"  <rsb:script method=\"GET\">" +
				"    <rsb:set attr=\"operation\" value=\"googleanalyticsAccountsList\" />" +
				"    <rsb:call op=\"googleanalyticsadoGetAnalyticsData\" output=\"gaout\" ignoreprefix=\"ga\">" +
				"      <rsb:push item=\"gaout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"    <rsb:script method=\"POST\">" +
				"    <rsb:throw code=500 desc=\"Not implemented\" />" +
				"  </rsb:script>" +
				"    <rsb:script method=\"MERGE\">" +
				"    <rsb:throw code=500 desc=\"Not implemented\" />" +
				"  </rsb:script>" +
				"    <rsb:script method=\"DELETE\">" +
				"    <rsb:throw code=500 desc=\"Not implemented\" />" +
				"  </rsb:script>" +
				"  </rsb:script>");
			// Report script stored under "ADSENSE.RSD". Its columns come in four groups. Date and
			// time parts plus Campaign carry other:dimension="True". Counters and revenue figures
			// carry other:dimension="False" and other:defaultmetric="True". StartDate, EndDate,
			// Dimensions and Metrics carry other:internalcolumn="true". Campaign alone is flagged
			// other:defaultdimension. Rows@Next and Segments are inputs. The service is Reporting,
			// and GET sets operation to googleanalyticsReportingList before calling
			// googleanalyticsadoGetAnalyticsData. Unlike the listing scripts, it has no POST,
			// MERGE or DELETE block.
			scripts.I("ADSENSE.RSD", "<rsb:script xmlns:rsb=\"http://www.scripting.example/ns/rsbscript/2/\">" +
				"  <rsb:info title=\"AdSense\"    desc=\"Retrieves AdSense data.\">" +
				"        <!-- Column definitions -->" +
				"    <attr  name=\"Date\"                    xs:type=\"date\"     readonly=\"true\"    required=\"false\"  desc='The date of the session formatted as YYYYMMDD.' other:dimension=\"True\" />" +
				"    <attr  name=\"Year\"                    xs:type=\"integer\"  readonly=\"true\"    required=\"false\"  desc='The year of the session. A four-digit year from 2005 to the current year.' other:dimension=\"True\" />" +
				"    <attr  name=\"Month\"                   xs:type=\"integer\"  readonly=\"true\"    required=\"false\"  desc='The month of the session. An integer from 01 to 12.' other:dimension=\"True\" />" +
				"    <attr  name=\"Week\"                    xs:type=\"integer\"  readonly=\"true\"    required=\"false\"  desc='The week of the session. A number from 01 to 53. Each week starts on Sunday.' other:dimension=\"True\" />" +
				"    <attr  name=\"Day\"                     xs:type=\"integer\"  readonly=\"true\"    required=\"false\"  desc='The day of the month. A number from 01 to 31.' other:dimension=\"True\" />" +
				"    <attr  name=\"Hour\"                    xs:type=\"integer\"  readonly=\"true\"    required=\"false\"  desc='An hour of the day ranging from 00-23 in the timezone configured for the account. This value is also corrected for daylight savings time.' other:dimension=\"True\" />" +
				"    <attr  name=\"Campaign\"                xs:type=\"string\"   readonly=\"true\"    required=\"false\"  desc='When using manual campaign tracking, this value is the value of the utm_campaign campaign tracking parameter. When using AdWords autotagging, this value is the name(s) of the online ad campaign that you use for your property. Otherwise, this value is the following: not set.' other:dimension=\"True\" other:defaultdimension=\"True\" />" +
				"        <attr  name=\"Sessions\"                xs:type=\"integer\"  readonly=\"true\"    required=\"false\"  desc='Counts the total number of sessions.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"Users\"                   xs:type=\"integer\"  readonly=\"true\"    required=\"false\"  desc='Total number of users to your property for the requested time period.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"OrganicSearches\"         xs:type=\"integer\"  readonly=\"true\"    required=\"false\"  desc='The number of organic searches that happened within a session. This metric is search-engine agnostic.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"GoalValueAll\"            xs:type=\"double\"   readonly=\"true\"    required=\"false\"  desc='The total numeric value for all goals defined for your profile.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"TransactionRevenue\"      xs:type=\"double\"   readonly=\"true\"    required=\"false\"  desc='The total sale revenue provided in the transaction, excluding shipping and tax.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"AdsenseRevenue\"          xs:type=\"double\"   readonly=\"true\"    required=\"false\"  desc='The total revenue from AdSense ads.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"AdsenseAdsClicks\"        xs:type=\"integer\"  readonly=\"true\"    required=\"false\"  desc='The number of times AdSense ads on your site were clicked.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"AdsensePageImpressions\"  xs:type=\"integer\"  readonly=\"true\"    required=\"false\"  desc='The number of page views during which an AdSense ad was displayed. A page impression can have multiple ad units.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"        <attr  name=\"StartDate\"           xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc=\"Start date for fetching Analytics data. Either a date string or a relative date (e.g., today, yesterday, or #daysAgo).\" other:internalcolumn=\"true\" />" +
				"    <attr  name=\"EndDate\"             xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc=\"End date for fetching Analytics data. Either a date string or a relative date (e.g., today, yesterday, or #daysAgo).\" other:internalcolumn=\"true\" />" +
				"    <attr  name=\"Dimensions\"          xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc=\"A comma-separated list of dimensions to retrieve in addition to the columns defined in the schema. Set to empty string to retrieve no dimensions.\" other:internalcolumn=\"true\" />" +
				"    <attr  name=\"Metrics\"             xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc=\"A comma-separated list of metrics to retrieve in addition to the columns defined in the schema.\" other:internalcolumn=\"true\" />" +
				"                                      <!-- Pseudo Column definitions -->" +
				"      <input name=\"Rows@Next\"           desc=\"Identifier for the next page of results. Do not set this value manually.\" />" +
				"    <input name=\"Segments\"            desc=\"Segments the data returned for your request.  Either a SegmentId or a custom segment.\" />" +
				"      </rsb:info>" +
				"  <!-- Important table information -->" +
				"  <rsb:set attr=\"service\" value=\"Reporting\" />" +
				"    <rsb:script method=\"GET\">" +
				"    <rsb:set attr=\"operation\" value=\"googleanalyticsReportingList\" />" +
				"    <rsb:call op=\"googleanalyticsadoGetAnalyticsData\" output=\"gaout\" ignoreprefix=\"ga\">" +
				"      <rsb:push item=\"gaout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"  </rsb:script>");
			// Report script under "ADWORDS.RSD". It follows the same pattern as "ADSENSE.RSD" but
			// has more dimension columns (language, location, browser, device, ad group, keyword),
			// with Campaign as the only default dimension. It also has two tiers of metrics. The
			// first run, Sessions through Margin, is flagged other:defaultmetric="True". The later
			// metrics, PercentNewSessions through TransactionRevenuePerSession, omit that flag.
			// The same four internal columns, the Rows@Next and Segments inputs, service Reporting
			// and the single GET call close the script.
			scripts.I("ADWORDS.RSD", "<rsb:script xmlns:rsb=\"http://www.scripting.example/ns/rsbscript/2/\">" +
				"  <rsb:info title=\"AdWords\"    desc=\"Retrieves AdWords data.\">" +
				"        <!-- Column definitions -->" +
				"        <attr  name=\"Date\"                    xs:type=\"date\"    readonly=\"true\"    required=\"false\"  desc='The date of the session formatted as YYYYMMDD.' other:dimension=\"True\" />" +
				"    <attr  name=\"Year\"                    xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='The year of the session. A four-digit year from 2005 to the current year.' other:dimension=\"True\" />" +
				"    <attr  name=\"Month\"                   xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='The month of the session. An integer from 01 to 12.' other:dimension=\"True\" />" +
				"    <attr  name=\"Week\"                    xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='The week of the session. A number from 01 to 53. Each week starts on Sunday.' other:dimension=\"True\" />" +
				"    <attr  name=\"Day\"                     xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='The day of the month. A number from 01 to 31.' other:dimension=\"True\" />" +
				"    <attr  name=\"Hour\"                    xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='An hour of the day ranging from 00-23 in the timezone configured for the account. This value is also corrected for daylight savings time.' other:dimension=\"True\" />" +
				"    <attr  name=\"Language\"                xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc='The language provided by the HTTP Request for the browser. Values are given as an ISO-639 code.' other:dimension=\"True\" />" +
				"    <attr  name=\"Country\"                 xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc='The country of users, derived from IP addresses.' other:dimension=\"True\" />" +
				"    <attr  name=\"City\"                    xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc='The cities of property users, derived from IP addresses.' other:dimension=\"True\" />" +
				"    <attr  name=\"Browser\"                 xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc='The names of browsers used by users to your website. For example, Internet Explorer or Firefox.' other:dimension=\"True\" />" +
				"    <attr  name=\"OperatingSystem\"         xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc='The operating system used by your users. For example, Windows, Linux , Macintosh, iPhone, iPod.' other:dimension=\"True\" />" +
				"    <attr  name=\"DeviceCategory\"          xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc='The type of device: desktop, tablet, or mobile.' other:dimension=\"True\" />" +
				"    <attr  name=\"Campaign\"                xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc='When using manual campaign tracking, this value is the value of the utm_campaign campaign tracking parameter. When using AdWords autotagging, this value is the name(s) of the online ad campaign that you use for your property. Otherwise, this value is: not set.' other:dimension=\"True\" other:defaultdimension=\"True\" />" +
				"    <attr  name=\"AdGroup\"                 xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc='The name of your AdWords ad group.' other:dimension=\"True\" />" +
				"    <attr  name=\"Keyword\"                 xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc='When using manual campaign tracking, this value is the value of the utm_term campaign tracking parameter; i.e., the keywords used by users to reach your property when using AdWords autotagging or if a user used organic search to reach your property. Otherwise this value is: not set.' other:dimension=\"True\" />" +
				"        <attr  name=\"Sessions\"                xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='Counts the total number of sessions.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"Impressions\"             xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='Total number of campaign impressions.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"AdClicks\"                xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='The total number of times users have clicked on an ad to reach your property.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"AdCost\"                  xs:type=\"double\"  readonly=\"true\"    required=\"false\"  desc='Derived cost for the advertising campaign. The currency for this value is based on the currency that you set in your AdWords account.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"CTR\"                     xs:type=\"double\"  readonly=\"true\"    required=\"false\"  desc='Click-through rate for your ad. This is equal to the number of clicks divided by the number of impressions for your ad (e.g., how many times users clicked on one of your ads where that ad appeared).' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"CPC\"                     xs:type=\"double\"  readonly=\"true\"    required=\"false\"  desc='Cost to advertiser per click.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"RPC\"                     xs:type=\"double\"  readonly=\"true\"    required=\"false\"  desc='RPC, or revenue-per-click, is the average revenue from e-commerce sales and/or goal value you received for each click on one of your search ads.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"ROI\"                     xs:type=\"double\"  readonly=\"true\"    required=\"false\"  desc='Returns on Investment is overall transaction profit divided by derived advertising cost.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"Margin\"                  xs:type=\"double\"  readonly=\"true\"    required=\"false\"  desc='The overall transaction profit margin.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"        <attr  name=\"PercentNewSessions\"      xs:type=\"double\"  readonly=\"true\"    required=\"false\"  desc='The percentage of sessions by people who had never visited your property before.' other:dimension=\"False\" />" +
				"    <attr  name=\"NewUsers\"                xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='The number of users whose visit to your property was marked as a first-time session.' other:dimension=\"False\" />" +
				"    <attr  name=\"BounceRate\"              xs:type=\"double\"  readonly=\"true\"    required=\"false\"  desc='The percentage of single-page session.' other:dimension=\"False\" />" +
				"    <attr  name=\"PageviewsPerSession\"     xs:type=\"double\"  readonly=\"true\"    required=\"false\"  desc='The average number of pages viewed during a session on your property.' other:dimension=\"False\" />" +
				"    <attr  name=\"AvgSessionDuration\"      xs:type=\"double\"  readonly=\"true\"    required=\"false\"  desc='The average duration of user sessions represented in total seconds.' other:dimension=\"False\" />" +
				"    <attr  name=\"GoalConversionRateAll\"   xs:type=\"double\"  readonly=\"true\"    required=\"false\"  desc='The percentage of sessions that resulted in a conversion to at least one of your goals.' other:dimension=\"False\" />" +
				"    <attr  name=\"Transactions\"            xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='The total number of transactions.' other:dimension=\"False\" />" +
				"    <attr  name=\"RevenuePerTransaction\"   xs:type=\"double\"  readonly=\"true\"    required=\"false\"  desc='The average revenue for an e-commerce transaction.' other:dimension=\"False\" />" +
				"    <attr  name=\"TransactionRevenue\"      xs:type=\"double\"  readonly=\"true\"    required=\"false\"  desc='The total sale revenue provided in the transaction, excluding shipping and tax.' other:dimension=\"False\" />" +
				"    <attr  name=\"TransactionRevenuePerSession\"  xs:type=\"double\"   readonly=\"true\"    required=\"false\"  desc='Average transaction revenue for a session on your property.' other:dimension=\"False\" />" +
				"        <attr  name=\"StartDate\"               xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc=\"Start date for fetching Analytics data. Either a date string or a relative date (e.g., today, yesterday, or #daysAgo).\" other:internalcolumn=\"true\" />" +
				"    <attr  name=\"EndDate\"                 xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc=\"End date for fetching Analytics data. Either a date string or a relative date (e.g., today, yesterday, or #daysAgo).\" other:internalcolumn=\"true\" />" +
				"    <attr  name=\"Dimensions\"              xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc=\"A comma-separated list of dimensions to retrieve in addition to the columns defined in the schema. Set to empty string to retrieve no dimensions.\" other:internalcolumn=\"true\" />" +
				"    <attr  name=\"Metrics\"                 xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc=\"A comma-separated list of metrics to retrieve in addition to the columns defined in the schema.\" other:internalcolumn=\"true\" />" +
				"                                                                        <!-- Pseudo Column definitions -->" +
				"      <input name=\"Rows@Next\"           desc=\"Identifier for the next page of results. Do not set this value manually.\" />" +
				"    <input name=\"Segments\"            desc=\"Segments the data returned for your request.  Either a SegmentId or a custom segment.\" />" +
				"  </rsb:info>" +
				"  <!-- Important table information -->" +
				"  <rsb:set attr=\"service\" value=\"Reporting\" />" +
				"    <rsb:script method=\"GET\">" +
				"    <rsb:set attr=\"operation\" value=\"googleanalyticsReportingList\" />" +
				"    <rsb:call op=\"googleanalyticsadoGetAnalyticsData\" output=\"gaout\" ignoreprefix=\"ga\">" +
				"      <rsb:push item=\"gaout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"  </rsb:script>");
			// Report script under "ECOMMERCE.RSD". Its dimensions cover date parts, Country, City
			// and three product columns, and none of them has other:defaultdimension. Every metric
			// here, Sessions through ItemRevenue, is flagged other:defaultmetric="True". The
			// remaining structure matches the other Reporting scripts: StartDate, EndDate,
			// Dimensions and Metrics as internal columns, the Rows@Next and Segments inputs, and a
			// GET that sets googleanalyticsReportingList and calls
			// googleanalyticsadoGetAnalyticsData.
			scripts.I("ECOMMERCE.RSD", "<rsb:script xmlns:rsb=\"http://www.scripting.example/ns/rsbscript/2/\">" +
				"  <rsb:info title=\"Ecommerce\"    desc=\"Retrieves Ecommerce data.\">" +
				"       <!-- Column definitions -->" +
				"        <attr  name=\"Date\"                    xs:type=\"date\"    readonly=\"true\"    required=\"false\"  desc='The date of the session formatted as YYYYMMDD.' other:dimension=\"True\" />" +
				"    <attr  name=\"Year\"                    xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='The year of the session. A four-digit year from 2005 to the current year.' other:dimension=\"True\" />" +
				"    <attr  name=\"Month\"                   xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='The month of the session. An integer from 01 to 12.' other:dimension=\"True\" />" +
				"    <attr  name=\"Week\"                    xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='The week of the session. A number from 01 to 53. Each week starts on Sunday.' other:dimension=\"True\" />" +
				"    <attr  name=\"Day\"                     xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='The day of the month. A number from 01 to 31.' other:dimension=\"True\" />" +
				"    <attr  name=\"Hour\"                    xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='An hour of the day ranging from 00-23 in the timezone configured for the account. This value is also corrected for daylight savings time.' other:dimension=\"True\" />" +
				"    <attr  name=\"Country\"                 xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc='The country of users, derived from IP addresses.' other:dimension=\"True\" />" +
				"    <attr  name=\"City\"                    xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc='The cities of property users, derived from IP addresses.' other:dimension=\"True\" />" +
				"    <attr  name=\"ProductName\"             xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc='The product name for purchased items, as supplied by your e-commerce tracking application.' other:dimension=\"True\" />" +
				"    <attr  name=\"ProductSku\"              xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc='The product SKUs for purchased items, as you have defined them in your e-commerce tracking application.' other:dimension=\"True\" />" +
				"    <attr  name=\"ProductCategory\"         xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc='Any product variations (e.g., size or color) for purchased items, as supplied by your e-commerce application.' other:dimension=\"True\" />" +
				"        <attr  name=\"Sessions\"                xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='Counts the total number of sessions.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"Users\"                   xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='Total number of users to your property for the requested time period.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"Transactions\"            xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='The total number of transactions.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"TransactionRevenue\"      xs:type=\"double\"  readonly=\"true\"    required=\"false\"  desc='The total sale revenue provided in the transaction, excluding shipping and tax.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"TransactionShipping\"     xs:type=\"double\"  readonly=\"true\"    required=\"false\"  desc='The total cost of shipping.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"TransactionTax\"          xs:type=\"double\"  readonly=\"true\"    required=\"false\"  desc='The total amount of tax.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"RevenuePerTransaction\"   xs:type=\"double\"  readonly=\"true\"    required=\"false\"  desc='The average revenue for an e-commerce transaction.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"UniquePurchases\"         xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='The number of product sets purchased.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"ItemQuantity\"            xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='The total number of items purchased.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"ItemRevenue\"             xs:type=\"double\"  readonly=\"true\"    required=\"false\"  desc='The total revenue from purchased product items on your property.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"        <attr  name=\"StartDate\"               xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc=\"Start date for fetching Analytics data. Either a date string or a relative date (e.g., today, yesterday, or #daysAgo).\" other:internalcolumn=\"true\" />" +
				"    <attr  name=\"EndDate\"                 xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc=\"End date for fetching Analytics data. Either a date string or a relative date (e.g., today, yesterday, or #daysAgo).\" other:internalcolumn=\"true\" />" +
				"    <attr  name=\"Dimensions\"              xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc=\"A comma-separated list of dimensions to retrieve in addition to the columns defined in the schema. Set to empty string to retrieve no dimensions.\" other:internalcolumn=\"true\" />" +
				"    <attr  name=\"Metrics\"                 xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc=\"A comma-separated list of metrics to retrieve in addition to the columns defined in the schema.\" other:internalcolumn=\"true\" />" +
				"                                  <!-- Pseudo Column definitions -->" +
				"      <input name=\"Rows@Next\"           desc=\"Identifier for the next page of results. Do not set this value manually.\" />" +
				"    <input name=\"Segments\"            desc=\"Segments the data returned for your request.  Either a SegmentId or a custom segment.\" />" +
				"  </rsb:info>" +
				"  <!-- Important table information -->" +
				"  <rsb:set attr=\"service\" value=\"Reporting\" />" +
				"    <rsb:script method=\"GET\">" +
				"    <rsb:set attr=\"operation\" value=\"googleanalyticsReportingList\" />" +
				"    <rsb:call op=\"googleanalyticsadoGetAnalyticsData\" output=\"gaout\" ignoreprefix=\"ga\">" +
				"      <rsb:push item=\"gaout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"  </rsb:script>");
			// Report script under "EVENTS.RSD", with EventCategory as the default dimension and
			// every metric flagged as a default metric. It departs from the other Reporting
			// scripts in one way. Only StartDate and EndDate are internal columns. Dimensions is
			// declared as an input after Rows@Next and Segments, and there is no Metrics entry at
			// all. Code that builds or compares these scripts should not assume that every report
			// exposes Dimensions and Metrics as columns.
			scripts.I("EVENTS.RSD", "<rsb:script xmlns:rsb=\"http://www.scripting.example/ns/rsbscript/2/\">" +
				"  <rsb:info title=\"Events\"    desc=\"Retrieves Event data.\">" +
				"        <!-- Column definitions -->" +
				"        <attr  name=\"Date\"                        xs:type=\"date\"     readonly=\"true\"    required=\"false\"  desc='The date of the session formatted as YYYYMMDD.' other:dimension=\"True\" />" +
				"    <attr  name=\"Year\"                        xs:type=\"integer\"  readonly=\"true\"    required=\"false\"  desc='The year of the session. A four-digit year from 2005 to the current year.' other:dimension=\"True\" />" +
				"    <attr  name=\"Month\"                       xs:type=\"integer\"  readonly=\"true\"    required=\"false\"  desc='The month of the session. A two digit integer from 01 to 12.' other:dimension=\"True\" />" +
				"    <attr  name=\"Week\"                        xs:type=\"integer\"  readonly=\"true\"    required=\"false\"  desc='The week of the session. A two-digit number from 01 to 53. Each week starts on Sunday.' other:dimension=\"True\" />" +
				"    <attr  name=\"Day\"                         xs:type=\"integer\"  readonly=\"true\"    required=\"false\"  desc='The day of the month. A two-digit number from 01 to 31.' other:dimension=\"True\" />" +
				"    <attr  name=\"Hour\"                        xs:type=\"integer\"  readonly=\"true\"    required=\"false\"  desc='A two-digit hour of the day ranging from 00-23 in the timezone configured for the account. This value is also corrected for daylight savings time.' other:dimension=\"True\" />" +
				"    <attr  name=\"EventCategory\"               xs:type=\"string\"   readonly=\"true\"    required=\"false\"  desc='The category of the event.' other:dimension=\"True\" other:defaultdimension=\"True\" />" +
				"    <attr  name=\"EventAction\"                 xs:type=\"string\"   readonly=\"true\"    required=\"false\"  desc='The action of the event.' other:dimension=\"True\" />" +
				"    <attr  name=\"EventLabel\"                  xs:type=\"string\"   readonly=\"true\"    required=\"false\"  desc='The label of the event.' other:dimension=\"True\"  />" +
				"        <attr  name=\"TotalEvents\"                 xs:type=\"integer\"  readonly=\"true\"    required=\"false\"  desc='The total number of events for the profile, across all categories.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"UniqueEvents\"                xs:type=\"integer\"  readonly=\"true\"    required=\"false\"  desc='The total number of unique events for the profile, across all categories.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"EventValue\"                  xs:type=\"integer\"  readonly=\"true\"    required=\"false\"  desc='The total value of events for the profile.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"SessionsWithEvent\"           xs:type=\"integer\"  readonly=\"true\"    required=\"false\"  desc='The total number of sessions with events.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"AvgEventValue\"               xs:type=\"double\"   readonly=\"true\"    required=\"false\"  desc='The average value of an event.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"EventsPerSessionWithEvent\"   xs:type=\"double\"   readonly=\"true\"    required=\"false\"  desc='The average number of events per session with event.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"        <attr  name=\"StartDate\"               xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc=\"Start date for fetching Analytics data. Either a date string or a relative date (e.g., today, yesterday, or #daysAgo).\" other:internalcolumn=\"true\" />" +
				"    <attr  name=\"EndDate\"                 xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc=\"End date for fetching Analytics data. Either a date string or a relative date (e.g., today, yesterday, or #daysAgo).\" other:internalcolumn=\"true\" />" +
				"                                            <!-- Pseudo Column definitions -->" +
				"      <input name=\"Rows@Next\"           desc=\"Identifier for the next page of results. Do not set this value manually.\" />" +
				"    <input name=\"Segments\"            desc=\"Segments the data returned for your request.  Either a SegmentId or a custom segment.\" />" +
				"    <input name=\"Dimensions\"          desc=\"A comma-separated list of dimensions to retrieve. Set to empty string to retrieve no dimensions.\" />" +
				"  </rsb:info>" +
				"  <!-- Important table information -->" +
				"  <rsb:set attr=\"service\" value=\"Reporting\" />" +
				"    <rsb:script method=\"GET\">" +
				"    <rsb:set attr=\"operation\" value=\"googleanalyticsReportingList\" />" +
				"    <rsb:call op=\"googleanalyticsadoGetAnalyticsData\" output=\"gaout\" ignoreprefix=\"ga\">" +
				"      <rsb:push item=\"gaout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"  </rsb:script>");
			// Report script under "GOALCOMPLETIONS.RSD". Its dimensions are date and time parts
			// plus GoalCompletionLocation, which is the default dimension. All eight goal metrics,
			// starts through abandon rate, carry other:defaultmetric="True". The internal columns,
			// the Rows@Next and Segments inputs, service Reporting and the GET call match the
			// other report scripts.
			scripts.I("GOALCOMPLETIONS.RSD", "<rsb:script xmlns:rsb=\"http://www.scripting.example/ns/rsbscript/2/\">" +
				"  <rsb:info title=\"GoalCompletions\"    desc=\"Retrieves Goal Completion data.\">" +
				"       <!-- Column definitions -->" +
				"        <attr  name=\"Date\"                    xs:type=\"date\"    readonly=\"true\"    required=\"false\"  desc='The date of the session formatted as YYYYMMDD.' other:dimension=\"True\" />" +
				"    <attr  name=\"Year\"                    xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='The year of the session. A four-digit year from 2005 to the current year.' other:dimension=\"True\" />" +
				"    <attr  name=\"Month\"                   xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='The month of the session. An integer from 01 to 12.' other:dimension=\"True\" />" +
				"    <attr  name=\"Week\"                    xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='The week of the session. A number from 01 to 53. Each week starts on Sunday.' other:dimension=\"True\" />" +
				"    <attr  name=\"Day\"                     xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='The day of the month. A number from 01 to 31.' other:dimension=\"True\" />" +
				"    <attr  name=\"Hour\"                    xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='An hour of the day ranging from 00-23 in the timezone configured for the account. This value is also corrected for daylight savings time.' other:dimension=\"True\" />" +
				"    <attr  name=\"GoalCompletionLocation\"  xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc='The page path or screen name that matched any destination-type goal completion.' other:dimension=\"True\" other:defaultdimension=\"True\" />" +
				"        <attr  name=\"GoalStartsAll\"           xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='The total number of starts for all goals defined for your profile.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"GoalCompletionsAll\"      xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='The total number of completions for all goals defined for your profile.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"GoalValueAll\"            xs:type=\"double\"  readonly=\"true\"    required=\"false\"  desc='The total numeric value for all goals defined for your profile.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"GoalValuePerSession\"     xs:type=\"double\"  readonly=\"true\"    required=\"false\"  desc='The average goal value of a session on your property.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"GoalConversionRateAll\"   xs:type=\"double\"  readonly=\"true\"    required=\"false\"  desc='The percentage of sessions that resulted in a conversion to at least one of your goals.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"GoalAbandonsAll\"         xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='The overall number of times users started goals without actually completing them.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"GoalAbandonRateAll\"      xs:type=\"double\"  readonly=\"true\"    required=\"false\"  desc='The rate at which goals were abandoned.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"        <attr  name=\"StartDate\"               xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc=\"Start date for fetching Analytics data. Either a date string or a relative date (e.g., today, yesterday, or #daysAgo).\" other:internalcolumn=\"true\" />" +
				"    <attr  name=\"EndDate\"                 xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc=\"End date for fetching Analytics data. Either a date string or a relative date (e.g., today, yesterday, or #daysAgo).\" other:internalcolumn=\"true\" />" +
				"    <attr  name=\"Dimensions\"              xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc=\"A comma-separated list of dimensions to retrieve in addition to the columns defined in the schema. Set to empty string to retrieve no dimensions.\" other:internalcolumn=\"true\" />" +
				"    <attr  name=\"Metrics\"                 xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc=\"A comma-separated list of metrics to retrieve in addition to the columns defined in the schema.\" other:internalcolumn=\"true\" />" +
				"                  <!-- Pseudo Column definitions -->" +
				"      <input name=\"Rows@Next\"           desc=\"Identifier for the next page of results. Do not set this value manually.\" />" +
				"    <input name=\"Segments\"            desc=\"Segments the data returned for your request.  Either a SegmentId or a custom segment.\" />" +
				"  </rsb:info>" +
				"  <!-- Important table information -->" +
				"  <rsb:set attr=\"service\" value=\"Reporting\" />" +
				"    <rsb:script method=\"GET\">" +
				"    <rsb:set attr=\"operation\" value=\"googleanalyticsReportingList\" />" +
				"    <rsb:call op=\"googleanalyticsadoGetAnalyticsData\" output=\"gaout\" ignoreprefix=\"ga\">" +
				"      <rsb:push item=\"gaout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"  </rsb:script>");
			// Listing script under "PROFILES.RSD", built like "ACCOUNTS.RSD": service Management,
			// Id as key, Rows@Next as the only input, and POST, MERGE and DELETE blocks that throw
			// code 500. Here AccountId and WebPropertyId are other:filterable="true" and every
			// other column is "false". The GET block sets operation to
			// googleanalyticsProfilesList. Its call attribute is written out="gaout", while
			// "ACCOUNTS.RSD" uses output="gaout".
			scripts.I("PROFILES.RSD", "<rsb:script xmlns:rsb=\"http://www.scripting.example/ns/rsbscript/2/\">" +
				"  <rsb:info title=\"Profiles\"    desc=\"Lists all Profiles to which the user has access.\">" +
				"        <!-- Column definitions -->" +
				"    <attr  name=\"Id\"                           xs:type=\"string\"    readonly=\"true\"    key=\"true\"        other:filterable=\"false\"  desc=\"Profile Id.\" />" +
				"    <attr  name=\"Kind\"                         xs:type=\"string\"    readonly=\"true\"    required=\"false\"  other:filterable=\"false\"  desc=\"Resource type for Analytics profile.\" />" +
				"    <attr  name=\"SelfLink\"                     xs:type=\"string\"    readonly=\"true\"    required=\"false\"  other:filterable=\"false\"  desc=\"Link for this profile.\" />" +
				"    <attr  name=\"AccountId\"                    xs:type=\"string\"    readonly=\"true\"    required=\"false\"  other:filterable=\"true\"   desc=\"Account Id to which this profile belongs.\" />" +
				"    <attr  name=\"WebPropertyId\"                xs:type=\"string\"    readonly=\"true\"    required=\"false\"  other:filterable=\"true\"   desc=\"Web property Id of the form UA-XXXXX-YY to which this profile belongs.\" />" +
				"    <attr  name=\"InternalWebPropertyId\"        xs:type=\"string\"    readonly=\"true\"    required=\"false\"  other:filterable=\"false\"  desc=\"Internal Id for the Web property to which this profile belongs.\" />" +
				"    <attr  name=\"Name\"                         xs:type=\"string\"    readonly=\"true\"    required=\"false\"  other:filterable=\"false\"  desc=\"Name of this profile.\" />" +
				"    <attr  name=\"Currency\"                     xs:type=\"string\"    readonly=\"true\"    required=\"false\"  other:filterable=\"false\"  desc=\"The currency type associated with this profile.\" />" +
				"    <attr  name=\"Timezone\"                     xs:type=\"string\"    readonly=\"true\"    required=\"false\"  other:filterable=\"false\"  desc=\"Time zone for which this profile has been configured.\" />" +
				"    <attr  name=\"WebsiteURL\"                   xs:type=\"string\"    readonly=\"true\"    required=\"false\"  other:filterable=\"false\"  desc=\"Website URL for this profile.\" />" +
				"    <attr  name=\"DefaultPage\"                  xs:type=\"string\"    readonly=\"true\"    required=\"false\"  other:filterable=\"false\"  desc=\"Default page for this profile.\" />" +
				"    <attr  name=\"ExcludeQueryParameters\"       xs:type=\"string\"    readonly=\"true\"    required=\"false\"  other:filterable=\"false\"  desc=\"The query parameters that are excluded from this profile.\" />" +
				"    <attr  name=\"SiteSearchQueryParameters\"    xs:type=\"string\"    readonly=\"true\"    required=\"false\"  other:filterable=\"false\"  desc=\"The site search query parameters for this profile.\" />" +
				"    <attr  name=\"SiteSearchCategoryParameters\" xs:type=\"string\"    readonly=\"true\"    required=\"false\"  other:filterable=\"false\"  desc=\"Site search category parameters for this profile.\" />" +
				"    <attr  name=\"Type\"                         xs:type=\"string\"    readonly=\"true\"    required=\"false\"  other:filterable=\"false\"  desc=\"Profile type.\" />" +
				"    <attr  name=\"Permissions\"                  xs:type=\"string\"    readonly=\"true\"    required=\"false\"  other:filterable=\"false\"  desc=\"All the permissions that the user has for this profile. These include any implied permissions.\" />" +
				"    <attr  name=\"Created\"                      xs:type=\"datetime\"  readonly=\"true\"    required=\"false\"  other:filterable=\"false\"  desc=\"Time this profile was created.\" />" +
				"    <attr  name=\"Updated\"                      xs:type=\"datetime\"  readonly=\"true\"    required=\"false\"  other:filterable=\"false\"  desc=\"Time this profile was last modified.\" />" +
				"    <attr  name=\"eCommerceTracking\"            xs:type=\"boolean\"   readonly=\"true\"    required=\"false\"  other:filterable=\"false\"  desc=\"Indicates whether e-commerce tracking is enabled for this profile.\" />" +
				"    <attr  name=\"ParentLink\"                   xs:type=\"string\"    readonly=\"true\"    required=\"false\"  other:filterable=\"false\"  desc=\"Parent link for this profile. Points to the Web property to which this profile belongs.\" />" +
				"    <attr  name=\"ChildLink\"                    xs:type=\"string\"    readonly=\"true\"    required=\"false\"  other:filterable=\"false\"  desc=\"Child link for this profile. Points to the list of goals for this profile.\" />" +
				"    <!-- Pseudo Column definitions -->" +
				"    <input name=\"Rows@Next\"                 desc=\"Identifier for the next page of results. Do not set this value manually.\" />" +
				"  </rsb:info>" +
				"    <!-- Important table information -->" +
				"  <rsb:set attr=\"service\" value=\"Management\" />" +
				"    <!-- Operation definitions -->" +
				"  <rsb:script method=\"GET\">" +
				"    <rsb:set attr=\"operation\" value=\"googleanalyticsProfilesList\" />" +
				"    <rsb:call op=\"googleanalyticsadoGetAnalyticsData\" out=\"gaout\" ignoreprefix=\"ga\">" +
				"      <rsb:push item=\"gaout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"    <rsb:script method=\"POST\">" +
				"    <rsb:throw code=500 desc=\"Not implemented\" />" +
				"  </rsb:script>" +
				"    <rsb:script method=\"MERGE\">" +
				"    <rsb:throw code=500 desc=\"Not implemented\" />" +
				"  </rsb:script>" +
				"    <rsb:script method=\"DELETE\">" +
				"    <rsb:throw code=500 desc=\"Not implemented\" />" +
				"  </rsb:script>" +
				"  </rsb:script>");
			// Listing script under "SEGMENTS.RSD", with service Management. Its columns include
			// both Id, which is marked key, and SegmentID, and every column is
			// other:filterable="false". GET sets googleanalyticsSegmentsList and calls
			// googleanalyticsadoGetAnalyticsData with output gaout. POST, MERGE and DELETE throw
			// code 500. Its Id column pairs with the Segments input declared by the Reporting
			// scripts.
			scripts.I("SEGMENTS.RSD", "<rsb:script xmlns:rsb=\"http://www.scripting.example/ns/rsbscript/2/\">" +
				"  <rsb:info title=\"Segments\"    desc=\"Lists all Segments to which the user has access.\">" +
				"        <!-- Column definitions -->" +
				"    <attr  name=\"Id\"                        xs:type=\"string\"    readonly=\"true\"    key=\"true\"         other:filterable=\"false\"  desc=\"Segment Id.\" />" +
				"    <attr  name=\"Kind\"                      xs:type=\"string\"    readonly=\"true\"    required=\"false\"   other:filterable=\"false\"  desc=\"Resource type for Analytics segment.\" />" +
				"    <attr  name=\"SelfLink\"                  xs:type=\"string\"    readonly=\"true\"    required=\"false\"   other:filterable=\"false\"  desc=\"Link for this segment.\" />" +
				"    <attr  name=\"SegmentID\"                 xs:type=\"string\"    readonly=\"true\"    required=\"false\"   other:filterable=\"false\"  desc=\"Segment Id. Can be used with the segment parameter in Data Feed.\" />" +
				"    <attr  name=\"Name\"                      xs:type=\"string\"    readonly=\"true\"    required=\"false\"   other:filterable=\"false\"  desc=\"Segment name.\" />" +
				"    <attr  name=\"Definition\"                xs:type=\"string\"    readonly=\"true\"    required=\"false\"   other:filterable=\"false\"  desc=\"Segment definition.\" />" +
				"    <attr  name=\"Type\"                      xs:type=\"string\"    readonly=\"true\"    required=\"false\"   other:filterable=\"false\"  desc=\"Type for a segment. Possible values are BUILT_IN or CUSTOM.\" />" +
				"    <attr  name=\"Created\"                   xs:type=\"datetime\"  readonly=\"true\"    required=\"false\"   other:filterable=\"false\"  desc=\"Time the segment was created.\" />" +
				"    <attr  name=\"Updated\"                   xs:type=\"datetime\"  readonly=\"true\"    required=\"false\"   other:filterable=\"false\"  desc=\"Time the segment was last modified.\" />" +
				"    <!-- Pseudo Column definitions -->" +
				"    <input name=\"Rows@Next\"                 desc=\"Identifier for the next page of results. Do not set this value manually.\" />" +
				"  </rsb:info>" +
				"    <!-- Important table information -->" +
				"  <rsb:set attr=\"service\" value=\"Management\" />" +
				"  <!-- Operation definitions -->" +
				"  <rsb:script method=\"GET\">" +
				"    <rsb:set attr=\"operation\" value=\"googleanalyticsSegmentsList\" />" +
				"    <rsb:call op=\"googleanalyticsadoGetAnalyticsData\" output=\"gaout\" ignoreprefix=\"ga\">" +
				"      <rsb:push item=\"gaout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"    <rsb:script method=\"POST\">" +
				"    <rsb:throw code=500 desc=\"Not implemented\" />" +
				"  </rsb:script>" +
				"    <rsb:script method=\"MERGE\">" +
				"    <rsb:throw code=500 desc=\"Not implemented\" />" +
				"  </rsb:script>" +
				"    <rsb:script method=\"DELETE\">" +
				"    <rsb:throw code=500 desc=\"Not implemented\" />" +
				"  </rsb:script>" +
				"  </rsb:script>");
			// Report script under "SITECONTENT.RSD". Its dimensions are date parts, location,
			// Browser, PagePath and PageTitle, with PagePath as the only default dimension. All
			// page metrics, PageViews through ExitRate, are flagged other:defaultmetric="True". It
			// ends with the usual four internal columns, the Rows@Next and Segments inputs,
			// service Reporting and a GET that calls googleanalyticsadoGetAnalyticsData.
			scripts.I("SITECONTENT.RSD", "<rsb:script xmlns:rsb=\"http://www.scripting.example/ns/rsbscript/2/\">" +
				"  <rsb:info title=\"SiteContent\"    desc=\"Retrieves internal Site Content data.\">" +
				"        <!-- Column definitions -->" +
				"        <attr  name=\"Date\"                    xs:type=\"date\"    readonly=\"true\"    required=\"false\"  desc='The date of the session formatted as YYYYMMDD.' other:dimension=\"True\" />" +
				"    <attr  name=\"Year\"                    xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='The year of the session. A four-digit year from 2005 to the current year.' other:dimension=\"True\" />" +
				"    <attr  name=\"Month\"                   xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='The month of the session. An integer from 01 to 12.' other:dimension=\"True\" />" +
				"    <attr  name=\"Week\"                    xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='The week of the session. A number from 01 to 53. Each week starts on Sunday.' other:dimension=\"True\" />" +
				"    <attr  name=\"Day\"                     xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='The day of the month. A number from 01 to 31.' other:dimension=\"True\" />" +
				"    <attr  name=\"Hour\"                    xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='An hour of the day ranging from 00-23 in the timezone configured for the account. This value is also corrected for daylight savings time.' other:dimension=\"True\" />" +
				"    <attr  name=\"Country\"                 xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc='The country of users, derived from IP addresses.' other:dimension=\"True\" />" +
				"    <attr  name=\"City\"                    xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc='The cities of property users, derived from IP addresses.' other:dimension=\"True\" />" +
				"    <attr  name=\"Browser\"                 xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc='The names of browsers used by users to your website. For example, Internet Explorer or Firefox.' other:dimension=\"True\" />" +
				"    <attr  name=\"PagePath\"                xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc='A page on your website specified by path and/or query parameters. Use in conjunction with host name to get the full URL of the page.' other:dimension=\"True\" other:defaultdimension=\"True\" />" +
				"    <attr  name=\"PageTitle\"               xs:type=\"string\"   readonly=\"true\"    required=\"false\"  desc='The title of a page. Keep in mind that multiple pages might have the same PageTitle.' other:dimension=\"True\" />" +
				"        <attr  name=\"PageViews\"               xs:type=\"integer\"  readonly=\"true\"    required=\"false\"  desc='The total number of page views for your property.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"UniquePageviews\"         xs:type=\"integer\"  readonly=\"true\"    required=\"false\"  desc='The number of different (unique) pages within a session. This takes into both the PagePath and PageTitle to determine uniqueness.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"AvgTimeOnPage\"           xs:type=\"double\"   readonly=\"true\"    required=\"false\"  desc='The average amount of time users spent viewing this page or a set of pages.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"Entrances\"               xs:type=\"integer\"  readonly=\"true\"    required=\"false\"  desc='The number of entrances to your property, measured as the first page view in a session. Typically used with LandingPagePath.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"BounceRate\"              xs:type=\"double\"   readonly=\"true\"    required=\"false\"  desc='The percentage of single-page sessions.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"EntranceRate\"            xs:type=\"double\"   readonly=\"true\"    required=\"false\"  desc='The percentage of page views in which this page was the entrance.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"Exits\"                   xs:type=\"integer\"  readonly=\"true\"    required=\"false\"  desc='The number of exits from your property.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"PageValue\"               xs:type=\"double\"   readonly=\"true\"    required=\"false\"  desc='The average value of this page or set of pages. Page Value is the sum of TransactionRevenue and GoalValueAll, columns in the Ecommerce table, divided by UniquePageviews (for the page or set of pages).' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"TimeOnPage\"              xs:type=\"double\"   readonly=\"true\"    required=\"false\"  desc='How long a user spent on a particular page in seconds. Calculated by subtracting the initial view time for a particular page from the initial view time for a subsequent page. Thus, this metric does not apply to exit pages for your property.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"         <attr  name=\"ExitRate\"                xs:type=\"double\"   readonly=\"true\"    required=\"false\"  desc='The percentage of exits from your property that occurred out of the total page views.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"        <attr  name=\"StartDate\"               xs:type=\"string\"   readonly=\"true\"    required=\"false\"  desc=\"Start date for fetching Analytics data. Either a date string or a relative date (e.g., today, yesterday, or #daysAgo).\" other:internalcolumn=\"true\" />" +
				"    <attr  name=\"EndDate\"                 xs:type=\"string\"   readonly=\"true\"    required=\"false\"  desc=\"End date for fetching Analytics data. Either a date string or a relative date (e.g., today, yesterday, or #daysAgo).\" other:internalcolumn=\"true\" />" +
				"    <attr  name=\"Dimensions\"              xs:type=\"string\"   readonly=\"true\"    required=\"false\"  desc=\"A comma-separated list of dimensions to retrieve in addition to the columns defined in the schema. Set to empty string to retrieve no dimensions.\" other:internalcolumn=\"true\" />" +
				"    <attr  name=\"Metrics\"                 xs:type=\"string\"   readonly=\"true\"    required=\"false\"  desc=\"A comma-separated list of metrics to retrieve in addition to the columns defined in the schema.\" other:internalcolumn=\"true\" />" +
				"                              <!-- Pseudo Column definitions -->" +
				"      <input name=\"Rows@Next\"           desc=\"Identifier for the next page of results. Do not set this value manually.\" />" +
				"    <input name=\"Segments\"            desc=\"Segments the data returned for your request.  Either a SegmentId or a custom segment.\" />" +
				"  </rsb:info>" +
				"  <!-- Important table information -->" +
				"  <rsb:set attr=\"service\" value=\"Reporting\" />" +
				"    <rsb:script method=\"GET\">" +
				"    <rsb:set attr=\"operation\" value=\"googleanalyticsReportingList\" />" +
				"    <rsb:call op=\"googleanalyticsadoGetAnalyticsData\" output=\"gaout\" ignoreprefix=\"ga\">" +
				"      <rsb:push item=\"gaout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"  </rsb:script>");
			// Report script under "SITESEARCH.RSD", with SearchKeyword as the only default
			// dimension. Not every metric is a default. SearchExitRate, SearchRefinements,
			// AvgSearchDuration and SearchDepth omit other:defaultmetric, while the rest carry it.
			// The PercentSessionsWithSearch entry writes that attribute twice. The internal
			// columns, inputs, service and GET call match the other Reporting scripts.
			scripts.I("SITESEARCH.RSD", "<rsb:script xmlns:rsb=\"http://www.scripting.example/ns/rsbscript/2/\">" +
				"  <rsb:info title=\"SiteSearch\"    desc=\"Retrieves internal Site Search data.\">" +
				"        <!-- Column definitions -->" +
				"        <attr  name=\"Date\"                       xs:type=\"date\"    readonly=\"true\"    required=\"false\"  desc='The date of the session formatted as YYYYMMDD.' other:dimension=\"True\" />" +
				"    <attr  name=\"Year\"                       xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='The year of the session. A four-digit year from 2005 to the current year.' other:dimension=\"True\" />" +
				"    <attr  name=\"Month\"                      xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='The month of the session. An integer from 01 to 12.' other:dimension=\"True\" />" +
				"    <attr  name=\"Week\"                       xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='The week of the session. A number from 01 to 53. Each week starts on Sunday.' other:dimension=\"True\" />" +
				"    <attr  name=\"Day\"                        xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='The day of the month. A number from 01 to 31.' other:dimension=\"True\" />" +
				"    <attr  name=\"Hour\"                       xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='An hour of the day ranging from 00-23 in the timezone configured for the account. This value is also corrected for daylight savings time.' other:dimension=\"True\" />" +
				"    <attr  name=\"SearchKeyword\"              xs:type=\"string\"   readonly=\"true\"    required=\"false\"  desc='Search terms used by users within your property.' other:dimension=\"True\" other:defaultdimension=\"True\" />" +
				"    <attr  name=\"SearchCategory\"             xs:type=\"string\"   readonly=\"true\"    required=\"false\"  desc='The categories used for the internal search if you have this enabled for your profile. For example, product categories, such as electronics, furniture, or clothing.' other:dimension=\"True\" />" +
				"    <attr  name=\"SearchStartPage\"            xs:type=\"string\"   readonly=\"true\"    required=\"false\"  desc='A page where the user initiated an internal search on your property.' other:dimension=\"True\" />" +
				"        <attr  name=\"SearchSessions\"             xs:type=\"integer\"  readonly=\"true\"    required=\"false\"  desc='The total number of sessions that included an internal search.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"PercentSessionsWithSearch\"  xs:type=\"double\"   readonly=\"true\"    required=\"false\"  desc='The percentage of sessions with search.' other:dimension=\"False\" other:defaultmetric=\"True\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"SearchUniques\"              xs:type=\"integer\"  readonly=\"true\"    required=\"false\"  desc='The total number of unique keywords from internal searches within a session.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"SearchResultViews\"          xs:type=\"integer\"  readonly=\"true\"    required=\"false\"  desc='The number of times a search result page was viewed after performing a search.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"AvgSearchResultViews\"       xs:type=\"double\"   readonly=\"true\"    required=\"false\"  desc='The average number of times people viewed a search results page after performing a search.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"         <attr  name=\"SearchExits\"                xs:type=\"integer\"  readonly=\"true\"    required=\"false\"  desc='The number of exits on your site that occurred following a search result from your internal search feature.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"SearchExitRate\"             xs:type=\"double\"   readonly=\"true\"    required=\"false\"  desc='The percentage of searches that resulted in an immediate exit from your property.' other:dimension=\"False\" />" +
				"    <attr  name=\"SearchRefinements\"          xs:type=\"integer\"  readonly=\"true\"    required=\"false\"  desc='The total number of times a refinement (transition) occurs between internal search keywords within a session.' other:dimension=\"False\" />" +
				"    <attr  name=\"PercentSearchRefinements\"   xs:type=\"double\"   readonly=\"true\"    required=\"false\"  desc='The percentage of number of times a refinement (i.e., transition) occurs between internal search keywords within a session.' other:dimension=\"False\" other:defaultmetric=\"True\"  />" +
				"    <attr  name=\"SearchDuration\"             xs:type=\"double\"   readonly=\"true\"    required=\"false\"  desc='The session duration on your property where a use of your internal search feature occurred.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"AvgSearchDuration\"          xs:type=\"double\"   readonly=\"true\"    required=\"false\"  desc='The average amount of time people spent on your property after searching.' other:dimension=\"False\" />" +
				"    <attr  name=\"SearchDepth\"                xs:type=\"integer\"  readonly=\"true\"    required=\"false\"  desc='The average number of subsequent page views made on your property after a use of your internal search feature.' other:dimension=\"False\" />" +
				"    <attr  name=\"AvgSearchDepth\"             xs:type=\"double\"   readonly=\"true\"    required=\"false\"  desc='The average number of pages people viewed after performing a search on your property.' other:dimension=\"False\" other:defaultmetric=\"True\"/>" +
				"        <attr  name=\"StartDate\"                  xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc=\"Start date for fetching Analytics data. Either a date string or a relative date (e.g., today, yesterday, or #daysAgo).\" other:internalcolumn=\"true\" />" +
				"    <attr  name=\"EndDate\"                    xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc=\"End date for fetching Analytics data. Either a date string or a relative date (e.g., today, yesterday, or #daysAgo).\" other:internalcolumn=\"true\" />" +
				"    <attr  name=\"Dimensions\"                 xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc=\"A comma-separated list of dimensions to retrieve in addition to the columns defined in the schema. Set to empty string to retrieve no dimensions.\" other:internalcolumn=\"true\" />" +
				"    <attr  name=\"Metrics\"                    xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc=\"A comma-separated list of metrics to retrieve in addition to the columns defined in the schema.\" other:internalcolumn=\"true\" />" +
				"                                  <!-- Pseudo Column definitions -->" +
				"      <input name=\"Rows@Next\"           desc=\"Identifier for the next page of results. Do not set this value manually.\" />" +
				"    <input name=\"Segments\"            desc=\"Segments the data returned for your request.  Either a SegmentId or a custom segment.\" />" +
				"  </rsb:info>" +
				"  <!-- Important table information -->" +
				"  <rsb:set attr=\"service\" value=\"Reporting\" />" +
				"    <rsb:script method=\"GET\">" +
				"    <rsb:set attr=\"operation\" value=\"googleanalyticsReportingList\" />" +
				"    <rsb:call op=\"googleanalyticsadoGetAnalyticsData\" output=\"gaout\" ignoreprefix=\"ga\">" +
				"      <rsb:push item=\"gaout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"  </rsb:script>");
			// Report script under "SITESPEED.RSD", with Browser as the only default dimension. The
			// six average-time metrics in seconds, AvgPageLoadTime through AvgPageDownloadTime,
			// are defaults. The raw millisecond totals, sample counts and DOM timings that follow
			// carry other:dimension="False" with no default flag. One description is double-quoted
			// because it contains an apostrophe, while most descriptions here use single quotes.
			// The four internal columns, inputs, service Reporting and GET call match the other
			// reports.
			scripts.I("SITESPEED.RSD", "<rsb:script xmlns:rsb=\"http://www.scripting.example/ns/rsbscript/2/\">" +
				"  <rsb:info title=\"SiteSpeed\"    desc=\"Retrieves internal Site Speed data.\">" +
				"        <!-- Column definitions -->" +
				"        <attr  name=\"Date\"                    xs:type=\"date\"    readonly=\"true\"    required=\"false\"  desc='The date of the session formatted as YYYYMMDD.' other:dimension=\"True\" />" +
				"    <attr  name=\"Year\"                    xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='The year of the session. A four-digit year from 2005 to the current year.' other:dimension=\"True\" />" +
				"    <attr  name=\"Month\"                   xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='The month of the session. An integer from 01 to 12.' other:dimension=\"True\" />" +
				"    <attr  name=\"Week\"                    xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='The week of the session. A number from 01 to 53. Each week starts on Sunday.' other:dimension=\"True\" />" +
				"    <attr  name=\"Day\"                     xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='The day of the month. A number from 01 to 31.' other:dimension=\"True\" />" +
				"    <attr  name=\"Hour\"                    xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='An hour of the day ranging from 00-23 in the timezone configured for the account. This value is also corrected for daylight savings time.' other:dimension=\"True\" />" +
				"    <attr  name=\"Country\"                 xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc='The country of users, derived from IP addresses.' other:dimension=\"True\" />" +
				"    <attr  name=\"City\"                    xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc='The cities of property users, derived from IP addresses.' other:dimension=\"True\" />" +
				"    <attr  name=\"Browser\"                 xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc='The names of browsers used by users to your website. For example, Internet Explorer or Firefox.' other:dimension=\"True\" other:defaultdimension=\"True\" />" +
				"    <attr  name=\"DeviceCategory\"          xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc='The type of device: desktop, tablet, or mobile.' other:dimension=\"True\" />" +
				"    <attr  name=\"PagePath\"                xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc='A page on your website specified by path and/or query parameters. Use in conjunction with host name to get the full URL of the page.' other:dimension=\"True\" />" +
				"    <attr  name=\"PageTitle\"               xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc='The title of a page. Keep in mind that multiple pages might have the same PageTitle.' other:dimension=\"True\" />" +
				"        <attr  name=\"AvgPageLoadTime\"         xs:type=\"double\"   readonly=\"true\"    required=\"false\"  desc='The average amount of time in seconds it takes for pages from the sample set to load, from initiation of the page view (e.g., a click on a page link) to load completion in the browser.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"AvgRedirectionTime\"      xs:type=\"double\"   readonly=\"true\"    required=\"false\"  desc='The average amount of time in seconds spent in redirects before fetching this page. If there are no redirects, the value for this metric is expected to be 0.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"AvgDomainLookupTime\"     xs:type=\"double\"   readonly=\"true\"    required=\"false\"  desc='The average amount of time in seconds spent in DNS lookup for this page.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"AvgServerConnectionTime\" xs:type=\"double\"   readonly=\"true\"    required=\"false\"  desc='The average amount of time in seconds spent in establishing the TCP connection for this page.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"AvgServerResponseTime\"   xs:type=\"double\"   readonly=\"true\"    required=\"false\"  desc='The average amount of time in seconds your server takes to respond to a user request, including the network time from the location of the user to your server.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"AvgPageDownloadTime\"     xs:type=\"double\"   readonly=\"true\"    required=\"false\"  desc='The average amount of time in seconds to download this page.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"PageLoadTime\"            xs:type=\"integer\"  readonly=\"true\"    required=\"false\"  desc='The amount of time (in milliseconds) it takes for pages from the sample set to load from initiation of the page view (e.g., a click on a page link) to load completion in the browser.' other:dimension=\"False\" />" +
				"    <attr  name=\"PageLoadSample\"          xs:type=\"integer\"  readonly=\"true\"    required=\"false\"  desc='The sample set, or count of page views used to calculate the average page load time.' other:dimension=\"False\" />" +
				"    <attr  name=\"DomainLookupTime\"        xs:type=\"integer\"  readonly=\"true\"    required=\"false\"  desc='The total amount of time (in milliseconds) spent in DNS lookup for this page among all samples.' other:dimension=\"False\" />" +
				"    <attr  name=\"PageDownloadTime\"        xs:type=\"integer\"  readonly=\"true\"    required=\"false\"  desc='The total amount of time (in milliseconds) to download this page among all samples.' other:dimension=\"False\" />" +
				"    <attr  name=\"RedirectionTime\"         xs:type=\"integer\"  readonly=\"true\"    required=\"false\"  desc='The total amount of time (in milliseconds) spent in redirects before fetching this page among all samples. If there are no redirects, the value for this metric is expected to be 0.' other:dimension=\"False\" />" +
				"    <attr  name=\"ServerConnectionTime\"    xs:type=\"integer\"  readonly=\"true\"    required=\"false\"  desc='The total amount of time (in milliseconds) spent in establishing the TCP connection for this page among all samples.' other:dimension=\"False\" />" +
				"    <attr  name=\"ServerResponseTime\"      xs:type=\"integer\"  readonly=\"true\"    required=\"false\"  desc='The total amount of time (in milliseconds) your server takes to respond to a user request among all samples, including the network time from the location of the user to your server.' other:dimension=\"False\" />" +
				"    <attr  name=\"SpeedMetricsSample\"      xs:type=\"integer\"  readonly=\"true\"    required=\"false\"  desc='The sample set, or count, of page views used to calculate the averages for site speed metrics. This metric is used in all site speed average calculations.' other:dimension=\"False\" />" +
				"    <attr  name=\"DomInteractiveTime\"      xs:type=\"integer\"  readonly=\"true\"    required=\"false\"  desc='The time the browser takes (in milliseconds) to parse the document (DOMInteractive), including the network time from the location of the user to your server. At this time, the user can interact with the Document Object Model even though it is not fully loaded.' other:dimension=\"False\" />" +
				"    <attr  name=\"DomContentLoadedTime\"    xs:type=\"integer\"  readonly=\"true\"    required=\"false\"  desc=\"The time the browser takes (in milliseconds) to parse the document and execute deferred and parser-inserted scripts (DOMContentLoaded), including the network time from the location of the user to your server. Parsing of the document is finished and the Document Object Model is ready, but referenced style sheets, images, and subframes may not be finished loading. This event is often the starting point for JavaScript framework execution; e.g., JQuery's onready() callback.\" other:dimension=\"False\" />" +
				"    <attr  name=\"DomLatencyMetricsSample\" xs:type=\"integer\"  readonly=\"true\"    required=\"false\"  desc='The sample set, or count, of page views used to calculate the averages for site speed DOM metrics. This metric is used in the AvgDomContentLoadedTime and AvgDomInteractiveTime calculations.' other:dimension=\"False\" />" +
				"    <attr  name=\"AvgDomInteractiveTime\"   xs:type=\"double\"   readonly=\"true\"    required=\"false\"  desc='The average time in seconds, including the network time from the location of the user to your server, that it takes the browser to parse the document and execute deferred and parser-inserted scripts.' other:dimension=\"False\" />" +
				"    <attr  name=\"AvgDomContentLoadedTime\" xs:type=\"double\"   readonly=\"true\"    required=\"false\"  desc='The average time in seconds it takes the browser to parse the document.' other:dimension=\"False\" />" +
				"        <attr  name=\"StartDate\"               xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc=\"Start date for fetching Analytics data. Either a date string or a relative date (e.g., today, yesterday, or #daysAgo).\" other:internalcolumn=\"true\" />" +
				"    <attr  name=\"EndDate\"                 xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc=\"End date for fetching Analytics data. Either a date string or a relative date (e.g., today, yesterday, or #daysAgo).\" other:internalcolumn=\"true\" />" +
				"    <attr  name=\"Dimensions\"              xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc=\"A comma-separated list of dimensions to retrieve in addition to the columns defined in the schema. Set to empty string to retrieve no dimensions.\" other:internalcolumn=\"true\" />" +
				"    <attr  name=\"Metrics\"                 xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc=\"A comma-separated list of metrics to retrieve in addition to the columns defined in the schema.\" other:internalcolumn=\"true\" />" +
				"               <!-- Pseudo Column definitions -->" +
				"      <input name=\"Rows@Next\"           desc=\"Identifier for the next page of results. Do not set this value manually.\" />" +
				"    <input name=\"Segments\"            desc=\"Segments the data returned for your request.  Either a SegmentId or a custom segment.\" />" +
				"  </rsb:info>" +
				"  <!-- Important table information -->" +
				"  <rsb:set attr=\"service\" value=\"Reporting\" />" +
				"    <rsb:script method=\"GET\">" +
				"    <rsb:set attr=\"operation\" value=\"googleanalyticsReportingList\" />" +
				"    <rsb:call op=\"googleanalyticsadoGetAnalyticsData\" output=\"gaout\" ignoreprefix=\"ga\">" +
				"      <rsb:push item=\"gaout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"  </rsb:script>");
			// Connection-test script under "SYS_CONNECT.RSD". It has an empty info block and a
			// single call to googleanalyticsadoTestConnection with out="toout". No method blocks
			// and no push element appear. Its namespace string lacks the trailing slash used by
			// the table scripts above, so code that compares script texts by exact namespace would
			// not group it with them.
			scripts.I("SYS_CONNECT.RSD", "<rsb:script xmlns:rsb=\"http://www.scripting.example/ns/rsbscript/2\">" +
				"  <rsb:info title=\"sys_connect\" description=\"This is a system table that allows you to test a connection.\">" +
				"  </rsb:info>" +
				"  <rsb:call op=\"googleanalyticsadoTestConnection\" out=\"toout\" />" +
				"    \t</rsb:script>");
			// Disconnect script under "SYS_DISCONNECT.RSD". It first sets globalin.connectionid to
			// the bracketed expression [_connection._userconnection], then calls
			// googleanalyticsCloseHttpConnection with in=globalin and pushes. The set has to come
			// before the call, because the call reads globalin as its input.
			scripts.I("SYS_DISCONNECT.RSD", "<rsb:script xmlns:rsb=\"http://www.scripting.example/ns/rsbscript/2\">" +
				"  <rsb:info title=\"Sys_Disconnect\" description=\"This is a system table that allows you to disconnect a connection.\">" +
				"  </rsb:info>" +
				"    <rsb:set attr=globalin.connectionid " +
				"        value=\"[_connection._userconnection]\"/>" +
				"  <rsb:call op=\"googleanalyticsCloseHttpConnection\" in=globalin>" +
				"    <rsb:push />" +
				"  </rsb:call></rsb:script>");
			// Report script under "TRAFFIC.RSD". It has the widest set of dimensions among these
			// scripts, from date parts through SocialNetwork. It is the one script here that flags
			// two default dimensions, Source and Medium. Most metrics are defaults, but
			// RevenuePerTransaction and TransactionRevenuePerSession are not. The four internal
			// columns, the Rows@Next and Segments inputs, service Reporting and the GET call
			// follow as in the other reports.
			scripts.I("TRAFFIC.RSD", "<rsb:script xmlns:rsb=\"http://www.scripting.example/ns/rsbscript/2/\">" +
				"  <rsb:info title=\"Traffic\"    desc=\"Retrieves all Traffic data.\">" +
				"        <!-- Column definitions -->" +
				"        <attr  name=\"Date\"                    xs:type=\"date\"    readonly=\"true\"    required=\"false\"  desc='The date of the session formatted as YYYYMMDD.' other:dimension=\"True\" />" +
				"    <attr  name=\"Year\"                    xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='The year of the session. A four-digit year from 2005 to the current year.' other:dimension=\"True\" />" +
				"    <attr  name=\"Month\"                   xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='The month of the session. An integer from 01 to 12.' other:dimension=\"True\" />" +
				"    <attr  name=\"Week\"                    xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='The week of the session. A number from 01 to 53. Each week starts on Sunday.' other:dimension=\"True\" />" +
				"    <attr  name=\"Day\"                     xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='The day of the month. A number from 01 to 31.' other:dimension=\"True\" />" +
				"    <attr  name=\"Hour\"                    xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='An hour of the day ranging from 00-23 in the timezone configured for the account. This value is also corrected for daylight savings time.' other:dimension=\"True\" />" +
				"    <attr  name=\"Language\"                xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc='The language provided by the HTTP Request for the browser. Values are given as an ISO-639 code.' other:dimension=\"True\" />" +
				"    <attr  name=\"Country\"                 xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc='The country of users, derived from IP addresses.' other:dimension=\"True\" />" +
				"    <attr  name=\"City\"                    xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc='The cities of property users, derived from IP addresses.' other:dimension=\"True\" />" +
				"    <attr  name=\"Browser\"                 xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc='The names of browsers used by users to your website. For example, Internet Explorer or Firefox.' other:dimension=\"True\" />" +
				"    <attr  name=\"OperatingSystem\"         xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc='The operating system used by your users. For example, Windows, Linux , Macintosh, iPhone, iPod.' other:dimension=\"True\" />" +
				"    <attr  name=\"DeviceCategory\"          xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc='The type of device: desktop, tablet, or mobile.' other:dimension=\"True\" />" +
				"    <attr  name=\"ChannelGrouping\"         xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc='The channel grouping the data is returned for.' other:dimension=\"True\" />" +
				"    <attr  name=\"Source\"                  xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc='The source of referrals to your property' other:dimension=\"True\" other:defaultdimension=\"True\" />" +
				"    <attr  name=\"Medium\"                  xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc='The type of referrals to your property.' other:dimension=\"True\" other:defaultdimension=\"True\" />" +
				"    <attr  name=\"UserType\"                xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc='A boolean indicating if a user is new or returning.' other:dimension=\"True\" />" +
				"    <attr  name=\"LandingPagePath\"         xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc='The first page in a user session or landing page.' other:dimension=\"True\" />" +
				"    <attr  name=\"Campaign\"                xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc='When using manual campaign tracking, this value is the value of the utm_campaign campaign tracking parameter. When using AdWords autotagging, this value is the name(s) of the online ad campaign that you use for your property. Otherwise, this value is: not set.' other:dimension=\"True\" />" +
				"    <attr  name=\"SocialNetwork\"           xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc='Name of the social network. This can be related to the referring social network for traffic sources or to the social network for social data hub activities.' other:dimension=\"True\" />" +
				"                                              <attr  name=\"Sessions\"                xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='Counts the total number of sessions.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"Users\"                   xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='Total number of users to your property for the requested time period.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"PercentNewSessions\"      xs:type=\"double\"  readonly=\"true\"    required=\"false\"  desc='The percentage of sessions by people who had never visited your property before.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"NewUsers\"                xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='The number of users whose visit to your property was marked as a first-time session.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"BounceRate\"              xs:type=\"double\"  readonly=\"true\"    required=\"false\"  desc='The percentage of single-page session.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"PageviewsPerSession\"     xs:type=\"double\"  readonly=\"true\"    required=\"false\"  desc='The average number of pages viewed during a session on your property.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"AvgSessionDuration\"      xs:type=\"double\"  readonly=\"true\"    required=\"false\"  desc='The average duration of user sessions represented in total seconds.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"GoalConversionRateAll\"   xs:type=\"double\"  readonly=\"true\"    required=\"false\"  desc='The percentage of sessions that resulted in a conversion to at least one of your goals.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"Transactions\"            xs:type=\"integer\" readonly=\"true\"    required=\"false\"  desc='The total number of transactions.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"RevenuePerTransaction\"   xs:type=\"double\"  readonly=\"true\"    required=\"false\"  desc='The average revenue for an e-commerce transaction.' other:dimension=\"False\" />" +
				"    <attr  name=\"TransactionRevenue\"      xs:type=\"double\"  readonly=\"true\"    required=\"false\"  desc='The total sale revenue provided in the transaction, excluding shipping and tax.' other:dimension=\"False\" other:defaultmetric=\"True\" />" +
				"    <attr  name=\"TransactionRevenuePerSession\"  xs:type=\"double\"   readonly=\"true\"    required=\"false\"  desc='Average transaction revenue for a session on your property.' other:dimension=\"False\" />" +
				"    <attr  name=\"StartDate\"               xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc=\"Start date for fetching Analytics data. Either a date string or a relative date (e.g., today, yesterday, or #daysAgo).\" other:internalcolumn=\"true\" />" +
				"    <attr  name=\"EndDate\"                 xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc=\"End date for fetching Analytics data. Either a date string or a relative date (e.g., today, yesterday, or #daysAgo).\" other:internalcolumn=\"true\" />" +
				"    <attr  name=\"Dimensions\"              xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc=\"A comma-separated list of dimensions to retrieve in addition to the columns defined in the schema. Set to empty string to retrieve no dimensions.\" other:internalcolumn=\"true\" />" +
				"    <attr  name=\"Metrics\"                 xs:type=\"string\"  readonly=\"true\"    required=\"false\"  desc=\"A comma-separated list of metrics to retrieve in addition to the columns defined in the schema.\" other:internalcolumn=\"true\" />" +
				"        <!-- Pseudo Column definitions -->" +
				"      <input name=\"Rows@Next\"           desc=\"Identifier for the next page of results. Do not set this value manually.\" />" +
				"    <input name=\"Segments\"            desc=\"Segments the data returned for your request.  Either a SegmentId or a custom segment.\" />" +
				"  </rsb:info>" +
				"  <!-- Important table information -->" +
				"  <rsb:set attr=\"service\" value=\"Reporting\" />" +
				"    <rsb:script method=\"GET\">" +
				"    <rsb:set attr=\"operation\" value=\"googleanalyticsReportingList\" />" +
				"    <rsb:call op=\"googleanalyticsadoGetAnalyticsData\" output=\"gaout\" ignoreprefix=\"ga\">" +
				"      <rsb:push item=\"gaout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"  </rsb:script>");
			// Listing script under "WEBPROPERTIES.RSD", with service Management and Id as key.
			// AccountId is the only other:filterable="true" column. IndustryVertical has an empty
			// description. ProfileCount is the one integer column among the listing scripts. GET
			// sets googleanalyticsWebPropertiesList and uses out="gaout", as "PROFILES.RSD" does,
			// and POST, MERGE and DELETE throw code 500.
			scripts.I("WEBPROPERTIES.RSD", "<rsb:script xmlns:rsb=\"http://www.scripting.example/ns/rsbscript/2/\">" +
				"  <rsb:info title=\"WebProperties\"    desc=\"Lists Web Properties to which the user has access.\">" +
				"        <!-- Column definitions -->" +
				"    <attr  name=\"Id\"                           xs:type=\"string\"    readonly=\"true\"    key=\"true\"        other:filterable=\"false\"  desc=\"Web property Id.\" />" +
				"    <attr  name=\"Kind\"                         xs:type=\"string\"    readonly=\"true\"    required=\"false\"  other:filterable=\"false\"  desc=\"Resource type for Analytics web property.\" />" +
				"    <attr  name=\"SelfLink\"                     xs:type=\"string\"    readonly=\"true\"    required=\"false\"  other:filterable=\"false\"  desc=\"Link for this web property.\" />" +
				"    <attr  name=\"AccountId\"                    xs:type=\"string\"    readonly=\"true\"    required=\"false\"  other:filterable=\"true\"   desc=\"Account Id to which this web property belongs.\" />" +
				"    <attr  name=\"InternalWebPropertyId\"        xs:type=\"string\"    readonly=\"true\"    required=\"false\"  other:filterable=\"false\"  desc=\"Internal Id for the web property.\" />" +
				"    <attr  name=\"DefaultProfileId\"             xs:type=\"string\"    readonly=\"true\"    required=\"false\"  other:filterable=\"false\"  desc=\"Default view (profile) Id.\" />" +
				"    <attr  name=\"IndustryVertical\"             xs:type=\"string\"    readonly=\"true\"    required=\"false\"  other:filterable=\"false\"  desc=\"\" />" +
				"    <attr  name=\"Level\"                        xs:type=\"string\"    readonly=\"true\"    required=\"false\"  other:filterable=\"false\"  desc=\"Level for this web property.\" />" +
				"    <attr  name=\"Name\"                         xs:type=\"string\"    readonly=\"true\"    required=\"false\"  other:filterable=\"false\"  desc=\"Name of this web property.\" />" +
				"    <attr  name=\"ProfileCount\"                 xs:type=\"integer\"   readonly=\"true\"    required=\"false\"  other:filterable=\"false\"  desc=\"View (Profile) count for this web property.\" />" +
				"    <attr  name=\"WebsiteURL\"                   xs:type=\"string\"    readonly=\"true\"    required=\"false\"  other:filterable=\"false\"  desc=\"Website URL for this web property.\" />" +
				"    <attr  name=\"Permissions\"                  xs:type=\"string\"    readonly=\"true\"    required=\"false\"  other:filterable=\"false\"  desc=\"All the permissions that the user has for this web property. These include any implied permissions.\" />" +
				"    <attr  name=\"Created\"                      xs:type=\"datetime\"  readonly=\"true\"    required=\"false\"  other:filterable=\"false\"  desc=\"Time this web property was created.\" />" +
				"    <attr  name=\"Updated\"                      xs:type=\"datetime\"  readonly=\"true\"    required=\"false\"  other:filterable=\"false\"  desc=\"Time this web property was last modified.\" />" +
				"    <attr  name=\"ParentLink\"                   xs:type=\"string\"    readonly=\"true\"    required=\"false\"  other:filterable=\"false\"  desc=\"Parent link for this profile. Points to the Account to which this profile belongs.\" />" +
				"    <attr  name=\"ChildLink\"                    xs:type=\"string\"    readonly=\"true\"    required=\"false\"  other:filterable=\"false\"  desc=\"Child link for this web property. Points to the list of views (profiles) for this web property.\" />" +
				"    <!-- Pseudo Column definitions -->" +
				"    <input name=\"Rows@Next\"                 desc=\"Identifier for the next page of results. Do not set this value manually.\" />" +
				"  </rsb:info>" +
				"    <!-- Important table information -->" +
				"  <rsb:set attr=\"service\" value=\"Management\" />" +
				"    <!-- Operation definitions -->" +
				"  <rsb:script method=\"GET\">" +
				"    <rsb:set attr=\"operation\" value=\"googleanalyticsWebPropertiesList\" />" +
				"    <rsb:call op=\"googleanalyticsadoGetAnalyticsData\" out=\"gaout\" ignoreprefix=\"ga\">" +
				"      <rsb:push item=\"gaout\"/>" +
				"    </rsb:call>" +
				"  </rsb:script>" +
				"    <rsb:script method=\"POST\">" +
				"    <rsb:throw code=500 desc=\"Not implemented\" />" +
				"  </rsb:script>" +
				"    <rsb:script method=\"MERGE\">" +
				"    <rsb:throw code=500 desc=\"Not implemented\" />" +
				"  </rsb:script>" +
				"    <rsb:script method=\"DELETE\">" +
				"    <rsb:throw code=500 desc=\"Not implemented\" />" +
				"  </rsb:script>" +
				"  </rsb:script>");
			// Stored under an ".RSB" key rather than ".RSD", like the three OAuth scripts after
			// it, and holds an operation script instead of a table definition. It declares inputs
			// TableName and Metrics as required and Description, OutputFolder and Dimensions as
			// optional. It also declares outputs Success and SchemaFile. The body is a single call
			// to googleanalyticsadoCreateSchema that pushes with no item named.
			scripts.I("CREATECUSTOMSCHEMA.RSB", "<rsb:script xmlns:rsb=\"http://www.scripting.example/ns/rsbscript/2\">" +
				"  <rsb:info title=\"CreateCustomSchema\" description=\"Creates a custom schema file based on the specified Dimensions and Metrics.\">" +
				"    <input name=\"TableName\"     desc=\"The name for the new table.\" required='true' />" +
				"    <input name=\"Description\"   desc=\"An optional description for the table.\" />" +
				"    <input name=\"OutputFolder\"  desc=\"The path to output the new schema file to.  The value for the Location connection string property will be used by default.\" />" +
				"    <input name=\"Dimensions\"    desc=\"A comma-separated list of dimensions to include in the schema file.\" />" +
				"    <input name=\"Metrics\"       desc=\"A comma-separated list of metrics to include in the schema file.\" required='true' />" +
				"    <output name=\"Success\"      desc='Whether or not the schema was created successfully.'/>" +
				"    <output name='SchemaFile'   desc='The generated schema file.'/>" +
				"  </rsb:info>" +
				"  <rsb:call op=\"googleanalyticsadoCreateSchema\">" +
				"    <rsb:push />" +
				"  </rsb:call>" +
				"\t</rsb:script>");
			// Operation script under "GETOAUTHACCESSTOKEN.RSB". It declares inputs with defaults:
			// AuthMode WEB, the two analytics scopes, ApprovalPrompt AUTO and AccessType ONLINE.
			// Verifier, CallbackURL and State are optional. It sets grant_type to CODE and
			// operation to googleauthGetOAuthAccessToken, then calls googleanalyticsadoOAuth with
			// out toout and ignoreprefix "ggl" and pushes toout. The declared outputs are
			// OAuthAccessToken, OAuthRefreshToken and ExpiresIn.
			scripts.I("GETOAUTHACCESSTOKEN.RSB", "<rsb:script xmlns:rsb=\"http://www.scripting.example/ns/rsbscript/2\">" +
				"  <rsb:info title=\"GetOAuthAccessToken\" description=\"Obtains the OAuth access token to be used for authentication with various Google services.\">" +
				"    <input name=\"AuthMode\"       desc=\"The type of authentication mode to use.\" values=\"APP, WEB\" default=\"WEB\" required=\"true\"/>" +
				"    <input name=\"Verifier\"       desc=\"The verifier code returned by Google after permission for the app to connect has been granted.  WEB AuthMode only.\" />" +
				"    <input name=\"Scope\"          desc=\"The scope of access to Google APIs.  By default, access to all APIs used by this data provider will be specified.\" default=\"https://www.googleapis.com/auth/analytics https://www.googleapis.com/auth/analytics.readonly\" required=\"true\"/>" +
				"    <input name=\"CallbackURL\"    desc=\"This field determines where the response is sent. The value of this parameter must exactly match one of the values registered in the APIs Console, including the HTTP or HTTPS schemes, capitalization, and trailing forward slash ('/').\" />" +
				"    <input name=\"ApprovalPrompt\" desc=\"This field indicates if the user should be re-prompted for consent. The default is AUTO, so a given user should only see the consent page for a given set of scopes the first time through the sequence. If set to FORCE, then the user sees a consent page even if they have previously given consent to your application for a given set of scopes.\" values=\"AUTO,FORCE\" default=\"AUTO\" required=\"true\"/>" +
				"    <input name=\"AccessType\"     desc=\"This field indicates if your application needs to access a Google API when the user is not present at the browser. This parameter defaults to ONLINE. If your application needs to refresh access tokens when the user is not present at the browser, then use OFFLINE. This will result in your application obtaining a refresh token the first time your application exchanges an authorization code for a user.\" Values=\"ONLINE,OFFLINE\" default=\"ONLINE\" required=\"true\" />" +
				"    <input name=\"State\"          desc=\"This field indicates any state that may be useful to your application upon receipt of the response. Your application receives the same value it sent, as this parameter makes a round-trip to Google authorization server and back. Uses include redirecting the user to the correct resource in your site, using nonces, and mitigating cross-site request forgery.\" />" +
				"    <output name=\"OAuthAccessToken\"  desc='The authentication token returned from Google. This can be used in subsequent calls to other operations for this particular service.'/>" +
				"    <output name=\"OAuthRefreshToken\" desc='A token that may be used to obtain a new access token.'/>" +
				"    <output name=\"ExpiresIn\"         desc='The remaining lifetime on the access token.'/>" +
				"      </rsb:info>" +
				"  <rsb:set attr=\"grant_type\" value=\"CODE\" />" +
				"  <rsb:set attr=\"operation\" value=\"googleauthGetOAuthAccessToken\" />" +
				"  <rsb:call op=\"googleanalyticsadoOAuth\" out=\"toout\" ignoreprefix=\"ggl\">" +
				"    <rsb:push item=\"toout\" />" +
				"  </rsb:call>" +
				"\t</rsb:script>");
			// Operation script under "GETOAUTHAUTHORIZATIONURL.RSB". It declares the same
			// AuthMode, Scope, CallbackURL, ApprovalPrompt, AccessType and State inputs as the
			// access-token script, but no Verifier, and a single URL output. It sets
			// response_type, not grant_type, to CODE. It sets Operation, spelled with a capital O,
			// to googleauthGetOAuthAuthorizationURL. It then goes through the same
			// googleanalyticsadoOAuth call, so the attributes set beforehand are what distinguish
			// it from the token requests.
			scripts.I("GETOAUTHAUTHORIZATIONURL.RSB", "<rsb:script xmlns:rsb=\"http://www.scripting.example/ns/rsbscript/2\">" +
				"  <rsb:info title=\"GetOAuthAuthorizationURL\" description=\"Obtains the OAuth authorization URL used for authentication with various Google services.\">" +
				"      <input name=\"AuthMode\"       desc=\"The type of authentication mode to use.\" values=\"APP,WEB\" default=\"WEB\" required=\"true\"/>" +
				"    <input name=\"Scope\"          desc=\"The scope of access to Google APIs.  By default, access to all APIs used by this data provider will be specified.\" default=\"https://www.googleapis.com/auth/analytics https://www.googleapis.com/auth/analytics.readonly\" required=\"true\"/>" +
				"    <input name=\"CallbackURL\"    desc=\"This field determines where the response is sent. The value of this parameter must exactly match one of the values registered in the APIs Console, including the HTTP or HTTPS schemes, case, and trailing forward slash ('/').\" />" +
				"    <input name=\"ApprovalPrompt\" desc=\"This field indicates if the user should be re-prompted for consent. The default is AUTO, so a given user should only see the consent page for a given set of scopes the first time through the sequence. If the value is FORCE, then the user sees a consent page even if they have previously given consent to your application for a given set of scopes.\" values=\"AUTO,FORCE\" default=\"AUTO\" required=\"true\"/>" +
				"    <input name=\"AccessType\"     desc=\"This field indicates if your application needs to access a Google API when the user is not present at the browser. This parameter defaults to ONLINE. If your application needs to refresh access tokens when the user is not present at the browser, then use OFFLINE. This will result in your application obtaining a refresh token the first time your application exchanges an authorization code for a user.\" Values=\"ONLINE,OFFLINE\" default=\"ONLINE\" required=\"true\" />" +
				"    <input name=\"State\"          desc=\"This field indicates any state that may be useful to your application upon receipt of the response. Your application receives the same value it sent, as this parameter makes a round-trip to the Google authorization server and back. Possible uses include redirecting the user to the correct resource in your site, using nonces, and mitigating cross-site request forgery.\" />" +
				"    <output name=\"URL\"           desc='The URL to complete user authentication.'/>" +
				"      </rsb:info>" +
				"  <rsb:set attr=\"response_type\" value=\"CODE\" />" +
				"  <rsb:set attr=\"Operation\" value=\"googleauthGetOAuthAuthorizationURL\" />" +
				"  <rsb:call op=\"googleanalyticsadoOAuth\" out=\"toout\" ignoreprefix=\"ggl\">" +
				"    <rsb:push item=\"toout\" />" +
				"  </rsb:call>" +
				"\t</rsb:script>");
			// Operation script under "REFRESHOAUTHACCESSTOKEN.RSB". It requires one input,
			// OAuthRefreshToken, and sets grant_type to REFRESH. It names the same
			// googleauthGetOAuthAccessToken operation as "GETOAUTHACCESSTOKEN.RSB", so grant_type
			// is the only set value that tells the two apart. It also spells the attribute
			// Operation with a capital O, while that script writes operation. It ends with the
			// shared googleanalyticsadoOAuth call pushing toout.
			scripts.I("REFRESHOAUTHACCESSTOKEN.RSB", "<rsb:script xmlns:rsb=\"http://www.scripting.example/ns/rsbscript/2\">" +
				"  <rsb:info title=\"RefreshOAuthAccessToken\" description=\"Obtains the OAuth access token to be used for authentication with various Google services.\">" +
				"    <input name=\"OAuthRefreshToken\"  desc=\"The refresh token returned from the original authorization code exchange.\" required='true' />" +
				"    <output name=\"OAuthAccessToken\"    desc='The authentication token returned from Google. This can be used in subsequent calls to other operations for this particular service.'/>" +
				"    <output name=\"OAuthRefreshToken\"    desc='The authentication token returned from Google. This can be used in subsequent calls to other operations for this particular service.'/>" +
				"    <output name=\"ExpiresIn\"    desc='The remaining lifetime on the access token.'/>" +
				"  </rsb:info>" +
				"  <rsb:set attr=\"grant_type\" value=\"REFRESH\" />" +
				"  <rsb:set attr=\"Operation\" value=\"googleauthGetOAuthAccessToken\" />" +
				"  <rsb:call op=\"googleanalyticsadoOAuth\" out=\"toout\" ignoreprefix=\"ggl\">" +
				"    <rsb:push item=\"toout\" />" +
				"  </rsb:call>" +
				"\t</rsb:script>");
		}


		/// <summary>
		/// Returns the script text stored under name, or null. The name is matched without regard
		/// to case but must include the extension. For example, "accounts.rsd" becomes
		/// "ACCOUNTS.RSD" and matches, while "Accounts" becomes "ACCOUNTS" and finds nothing.
		/// HasValue builds its answer on this method.
		/// </summary>
		public string GetValue(string name) {
			// Null is the result for every path that does not reach the map read below: a null or
			// empty name, or a key the map does not report as present.
			string value = null;
			// Checking first keeps ToUpperInvariant from being called on null, which would throw
			// NullReferenceException. It also returns null for "" without touching the map.
			if (!(string.IsNullOrEmpty(name))) {
				// The invariant culture gives the same upper-case form whatever the thread's
				// culture, and the keys stored by the static constructor are already in that form.
				// For instance, "SiteSpeed.rsd" becomes "SITESPEED.RSD".
				string key = name.ToUpperInvariant();
				// p is reached only for keys that ContainsKey reports as present, so an absent
				// name leaves value null and never reaches p.
				if (this.files.ContainsKey(key)) {
					// On an instance whose provider was unknown, files is still the map from the
					// field initializer, which this class never fills.
					value = this.files.p(key);
				}
			}
			// Callers get either the stored text or null; this method never returns an empty
			// string as a "not found" signal.
			return value;
		}

		/// <summary>
		/// True exactly when GetValue returns something other than null, so it follows the same
		/// rules: case-insensitive names, extension required, and false for null or empty input.
		/// </summary>
		public bool HasValue(string name) {
			return (GetValue(name) != null);
		}

		/// <summary>
		/// Builds an array of the names in this instance's map. The length comes from j() and the
		/// entries come from stepping an enumerator obtained through p() with no arguments. The
		/// order is whatever that enumerator yields. Nothing here sorts the names or converts their
		/// case.
		/// </summary>
		public string[] GetValues() {
			// The parameterless p overload supplies the KeyEnumerator walked below. It is a
			// different call from the keyed p used in GetValue and GetCatalog.
			KeyEnumerator keys = this.files.p();
			// The array length is fixed here from j(). The loop below writes one slot per
			// successful vO() step and never resizes the array.
			string[] names = new string[this.files.j()];
			// Write position in names, advanced by the post-increment on each step. After the loop
			// it equals the number of steps taken.
			int index = 0;
			// The loop continues while vO() returns true, and each pass reads vn() once.
			while (keys.vO()) {
				// The cast requires every value from vn() to be a string. Any other type throws
				// InvalidCastException here, and the method returns no array.
				names[index ++] = (string)keys.vn();
			}
			// Callers get an array whose slots were written in enumeration order. For a GetDefault
			// instance the entries are keys in the upper-case form shown in the static
			// constructor, such as "TRAFFIC.RSD".
			return names;
		}


		/// <summary>
		/// Shortcut for the one provider the static constructor registers. It passes
		/// "GoogleAnalytics", which GetCatalog upper-cases to "GOOGLEANALYTICS", the same key used
		/// when the registry was filled.
		/// </summary>
		public static SchemaCatalog GetDefault() {
			// The name has to produce the same key as the static constructor's registration. If
			// either spelling changed alone, this call would return an instance left with the
			// field initializer's map.
			return GetCatalog("GoogleAnalytics");
		}

		/// <summary>
		/// Creates a new SchemaCatalog on every call and, when the upper-cased provider name is
		/// registered, sets its files field from the registry. An unknown provider does not throw;
		/// it yields an instance still holding the field initializer's map. A null provider throws
		/// NullReferenceException at the ToUpper call before any instance is created.
		/// </summary>
		public static SchemaCatalog GetCatalog(string provider) {
			// Uses ToUpper, the same call the static constructor used for its key, so mixed-case
			// provider names such as "googleAnalytics" match.
			string key = provider.ToUpper();
			// A fresh instance per call, so two calls return two distinct SchemaCatalog objects
			// even for the same provider.
			SchemaCatalog catalog = new SchemaCatalog();
			// ContainsKey guards the keyed p read below, so the registry is read only for a
			// provider it reports as present.
			if (catalogs.ContainsKey(key)) {
				// The assignment replaces the instance's own map with whatever p returns for this
				// provider. From then on the lookup methods read that result instead of the map
				// created by the field initializer.
				catalog.files = catalogs.p(key);
			}
			// Always non-null, so callers cannot use null to detect an unknown provider. For that
			// they can call HasValue with a known name such as "SYS_CONNECT.RSD", or check whether
			// GetValues returns any names.
			return catalog;
		}
	}
}
