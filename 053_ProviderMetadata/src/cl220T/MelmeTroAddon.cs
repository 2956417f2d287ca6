/*
 * Turns select and operation requests into REST calls and maps the JSON they return back into
 * table records. Vbb parses a select's filter into query parameters, date bounds and values to
 * mirror into the output, and its L() builds the URL from them. VbX sets up the request through r,
 * resolves the URL or the paging link from rows@next, and calls VbS with itself as the record
 * callback; its be method reshapes each returned record. Vbm routes operationName values to
 * handler objects, Vbl serves the follower count, and Vbr checks the connection with one GET. VbO
 * holds the provider settings, the handler type for each operation key and the wrapper chain built
 * by uk.
 */
namespace cl220T {
	using System;
	
	/// <summary>
	/// Picks a handler by the operationName value and hands it fxh through context.hO; a name
	/// matching none of the four strings leaves the call without a handler.
	/// </summary>
	internal class Vbm : Vbg, HQC {
		public void bG(iSQ context) {
		this.XX(context);
		string _tableNameValue = context.NR("operationName");
		if (HaW.Qx(_tableNameValue, "getOrganizationFollowerCount")) {
		context.hO(new Vbl(), fxh);
		}
		else {
		if (HaW.Qx(_tableNameValue, "GetOAuthAccessToken")) {
		context.hO(new VbY(), fxh);
		}
		else {
		if (HaW.Qx(_tableNameValue, "GetOAuthAuthorizationURL")) {
		context.hO(new VbQ(), fxh);
		}
		else {
		if (HaW.Qx(_tableNameValue, "RefreshOAuthAccessToken")) {
		context.hO(new Vgr(), fxh);
		}
		}
		}
		}
		}
		public string bZ() {
		string result = null;
		
		return result;
		}
	}
	
	/// <summary>
	/// Collects the state of one select: the parsed filter fills companyId, the date bounds,
	/// filterParameters, namedFilters, listFilters and outputValues, and L() turns them into a URL.
	/// The flags reported by y() and T() and the values read through B() and d() are only filled in
	/// once L() has run, so callers must call L() first.
	/// </summary>
	internal class Vbb : HOr {
		
		private JuZ selectQuery;
		
		private Jrl queryType;
		
		private HQZ schema;
		
		private Jnl connectionSettings;
		
		/// <summary>
		/// Default unit for ShiftForward, ShiftBack and the {granularity} placeholder; only a value
		/// HaW.Qx matches to Month takes the T branch of the shifts.
		/// </summary>
		private string granularity = "Month";
		
		private bool hasFlaggedColumn = false;
		
		/// <summary>
		/// Plain name and value parameters; SetFilterParameter keeps one entry per name.
		/// </summary>
		private Jmg<Hab> filterParameters = new Jmg<Hab>();
		
		/// <summary>
		/// Filters renamed through other:filtername; BuildUrl writes them only for the three
		/// statistics tables.
		/// </summary>
		private Jmg<VCV> namedFilters = new Jmg<VCV>();
		
		/// <summary>
		/// CompanyList state filters and any role filter, written as &amp;name=value pairs.
		/// </summary>
		private Jmg<VCV> listFilters = new Jmg<VCV>();
		
		private string companyId = "";
		
		private string tableName = "";
		
		/// <summary>
		/// Date bounds from date-column comparisons; when empty, ReplacePlaceholders uses a
		/// computed default instead.
		/// </summary>
		private string startDate = "";
		
		private string endDate = "";
		
		/// <summary>
		/// Sent as count by AppendPaging.
		/// </summary>
		private int pageSize = 50;
		
		private bool hasTimeGranularity = false;
		
		private bool hasTimeRange = false;
		
		/// <summary>
		/// Lowercased column name mapped to its raw filter value, for columns with
		/// other:mirrortooutput set; callers read it through B().
		/// </summary>
		private iZl outputValues = new iZl();
		
		internal iZl B() {
		iZl result = outputValues;
		return result;
		}
		
		public bool y() {
		bool result = hasTimeGranularity;
		return result;
		}
		
		public bool T() {
		bool result = hasTimeRange;
		return result;
		}
		
		public Vbb(JuZ selectQuery, HQZ schema, Jrl queryType) {
		this.selectQuery = selectQuery;
		this.schema = schema;
		this.queryType = queryType;
		}
		
		/// <summary>
		/// Must be set before L() for the date shifts and the {granularity} placeholder to use it.
		/// </summary>
		internal void B(string granularity) {
		this.granularity = granularity;
		}
		
		internal string d() {
		string result = companyId;
		return result;
		}
		
		/// <summary>
		/// Only Jrl.Select builds a query; every other type throws with code 500. The built URL
		/// then has its {startdate}, {enddate} and {granularity} placeholders filled.
		/// </summary>
		public string L() {
		string query;
		
		if ((queryType == Jrl.Select))
		{
		query = ReplacePlaceholders(BuildQuery());
		}
		else
		{
		throw VbT.w("500", "The SQL statement \'{0}\' is not supported.", new object[0]);
		}
		return query;
		}
		
		/// <summary>
		/// tableName is lowercased first because ParseFilter and BuildUrl compare against it, and
		/// the filter must be parsed before BuildUrl, which reads what ParseFilter stored.
		/// </summary>
		private string BuildQuery() {
		tableName = selectQuery.K().ToLower();
		string result;
		
		if ((selectQuery.MG() != null))
		{
		ParseFilter((JWm)selectQuery.MG());
		}
		result = this.BuildUrl();
		return result;
		}
		
		/// <summary>
		/// Walks the filter tree depth first; And and Or nodes are handled alike, with both sides
		/// parsed in order, so each comparison adds to the same lists. Other node types, and
		/// comparisons HOg.U does not accept, add nothing.
		/// </summary>
		private void ParseFilter(JWm filter) {
		
		if ((filter is JWO))
		{
		JWO logicalFilter = ((JWO)(filter));
		
		if ((logicalFilter.T() == JXY.And))
		{
		ParseFilter(logicalFilter.Q());
		ParseFilter(logicalFilter.B());
		}
		else
		{
		
		if ((logicalFilter.T() == JXY.Or))
		{
		ParseFilter(logicalFilter.Q());
		ParseFilter(logicalFilter.B());
		}
		}
		}
		else
		{
		
		if ((filter is JWY))
		{
		JWY binaryFilter = ((JWY)(filter));
		JuH comparison = binaryFilter.J();
		Hng valueHolder = new Hng();
		Hng columnHolder = new Hng();
		
		// HOg.U fills the column and value holders; the rest runs only when it returns true.
		if (HOg.U(binaryFilter, columnHolder, valueHolder, schema, comparison, "other:internalcolumnname"))
		{
		string columnName = columnHolder.ku();
		string value = valueHolder.ku();
		JTg column = columnHolder.kb();
		
		// Mirroring uses the value before any companyId, profile id or date rewriting below; for
		// example a mirrored CompanyId = 42 stores companyid with 42.
		if (!(HaW.HT(column.Wq("other:mirrortooutput"))))
		{
		outputValues.J(columnName.ToLower(), value);
		}
		
		// other:extractcompanyid wins over other:extractcompanyurn, and with neither set the value
		// is kept as given. connectionSettings is read here, so A must be called before L() when
		// the filter names companyId.
		if (HaW.Qx(columnName, "companyId"))
		{
		
		if (HaW.QL(connectionSettings.Wq("other:extractcompanyid"), false))
		{
		value = Vbg.XS(value);
		}
		else
		{
		
		if (HaW.QL(connectionSettings.Wq("other:extractcompanyurn"), false))
		{
		value = Vbg.XZ(value);
		}
		}
		companyId = value;
		}
		
		// As written, a state filter counts only on companylist, while a role filter counts on
		// every table.
		if ((HaW.Qx(tableName, "companylist") && HaW.Qx(columnName, "state")) || HaW.Qx(columnName, "role"))
		{
		listFilters.Add(new VCV(columnName, value, comparison, column));
		}
		
		if (HaW.Qx(tableName, "profile") && HaW.Qx(columnName, "id"))
		{
		value = Vbg.XS(value);
		}
		
		// Once any filtered column reports gI() as true, the flag stays true.
		if ((hasFlaggedColumn != true))
		{
		hasFlaggedColumn = column.gI();
		}
		
		// Columns whose p() is 5 or 6 are handled as dates: the value is normalised through
		// HkW.r(...).IE(), and unless other:totimestamp is set three zeros are appended. For
		// equal, the appended form goes to both bounds; for other operators the bound is taken
		// before the zeros are added. Example: if IE() yields 1234 and totimestamp is unset, =
		// gives startDate, endDate and value 1234000.
		if ((column.p() == 6) || (column.p() == 5))
		{
		bool toTimestamp = HaW.QL(column.Wq("other:totimestamp"), false);
		value = Convert.ToString(HkW.r(value, false, true).IE());
		
		if ((comparison == JuH.equal))
		{
		
		if ((toTimestamp != true))
		{
		value = (value + "000");
		}
		startDate = value;
		endDate = value;
		}
		else
		{
		
		// >= moves startDate one granularity step forward through ShiftForward and <= moves
		// endDate one step back through ShiftBack, while > and < keep the point unshifted.
		if ((comparison == JuH.greater_or_equal))
		{
		startDate = Convert.ToString(ShiftForward(value, this.granularity).IE());
		
		if ((toTimestamp != true))
		{
		value = (value + "000");
		}
		}
		else
		{
		
		if ((comparison == JuH.less_or_equal))
		{
		endDate = Convert.ToString(ShiftBack(value, this.granularity).IE());
		
		if ((toTimestamp != true))
		{
		value = (value + "000");
		}
		}
		else
		{
		
		if ((comparison == JuH.greater))
		{
		startDate = Convert.ToString(HkW.r(value, false, true).IE());
		
		if ((toTimestamp != true))
		{
		value = (value + "000");
		}
		}
		else
		{
		
		if ((comparison == JuH.less))
		{
		endDate = Convert.ToString(HkW.r(value, false, true).IE());
		
		if ((toTimestamp != true))
		{
		value = (value + "000");
		}
		}
		}
		}
		}
		}
		}
		
		// Columns with other:filtername go to namedFilters under that name; all others become
		// plain parameters under their own column name.
		if ((HaW.HT(column.Wq("other:filtername")) != true))
		{
		columnName = column.Wq("other:filtername");
		
		// ugcpostid and shareid filters get indexed names: an IN list of three values gives
		// name[0], name[1] and name[2], each value passed through HaW.Hc, and any other operator
		// gives name[0].
		if (HaW.Qx(column.U(), "ugcpostid") || HaW.Qx(column.U(), "shareid"))
		{
		
		if ((comparison == JuH.in_clause))
		{
		Jmg<string> values = valueHolder.kk();
		
		for (
		int counter = 0;counter < values.fa();counter = (counter + 1))
		{
		namedFilters.Add(new VCV((columnName + ("[" + (counter + "]"))), HaW.Hc(values.vq(counter)), comparison, column));
		}
		}
		else
		{
		columnName = (columnName + "[0]");
		value = HaW.Hc(value);
		namedFilters.Add(new VCV(columnName, value, comparison, column));
		}
		}
		else
		{
		namedFilters.Add(new VCV(columnName, value, comparison, column));
		}
		}
		else
		{
		SetFilterParameter(columnName, value);
		}
		}
		}
		}
		}
		
		/// <summary>
		/// Upserts by name: the first parameter HaW.Qx matches takes the new value, so a later
		/// filter on the same column overrides an earlier one (companyId = 5 then companyId = 7
		/// leaves 7); otherwise a new entry is appended. The enumerator is disposed both on the
		/// early return and at the normal end.
		/// </summary>
		private void SetFilterParameter(string name, string value) {
		iZO<Hab> enumerator = filterParameters.L();
		
		try
		{
		while (enumerator.MoveNext())
		{
		Hab parameter = enumerator.Current;
		
		if (HaW.Qx(parameter.B, name))
		{
		parameter.f = value;
		return;
		}
		}
		}
		finally
		{
		
		if ((enumerator != null))
		{
		((System.IDisposable)(enumerator)).Dispose();
		}
		}
		filterParameters.Add(new Hab(name, value));
		}
		
		/// <summary>
		/// Parses dateString as ParseFilter does, then calls T(1) when granularity matches Month
		/// and d(1) otherwise; ShiftBack does the same with -1.
		/// </summary>
		private HkW ShiftForward(string dateString, string granularity) {
		HkW timeStamp = HkW.r(dateString, false, true);
		HkW result;
		
		if (HaW.Qx(granularity, "Month"))
		{
		timeStamp.T(1);
		}
		else
		{
		timeStamp.d(1);
		}
		result = timeStamp;
		return result;
		}
		
		private HkW ShiftBack(string dateString, string granularity) {
		HkW timeStamp = HkW.r(dateString, false, true);
		HkW result;
		
		if (HaW.Qx(granularity, "Month"))
		{
		timeStamp.T(-1);
		}
		else
		{
		timeStamp.d(-1);
		}
		result = timeStamp;
		return result;
		}
		
		/// <summary>
		/// Builds the URL in a fixed order: the base from HOg.w over filterParameters and the
		/// table's parameter columns from Vbg.Xq, then list filters, then named filters, then
		/// paging.
		/// </summary>
		private string BuildUrl() {
		string[] tableParameters = Vbg.Xq(tableName);
		Hab _companyIdParameter = new Hab("companyId", HaW.Hc(companyId));
		
		// companyId is added at most once: NeedsCompanyIdParameter returns false when it is empty
		// or when a filter parameter already carries that name.
		if (NeedsCompanyIdParameter())
		{
		filterParameters.Add(_companyIdParameter);
		}
		VeV sb = new VeV(HOg.w(filterParameters, tableParameters, false));
		
		if ((listFilters.fa() > 0))
		{
		iZO<VCV> listEnumerator = listFilters.L();
		
		try
		{
		while (listEnumerator.MoveNext())
		{
		VCV listFilter = listEnumerator.Current;
		sb.qC("&").qC(listFilter.p()).qC("=").qC(listFilter.V());
		}
		}
		finally
		{
		
		if ((listEnumerator != null))
		{
		((System.IDisposable)(listEnumerator)).Dispose();
		}
		}
		}
		
		// Named filters are written only for companyupdatestatistics, CompanyPageStatistics and
		// CompanyFollowerStatistics; for any other table they are not added to the URL.
		if ((namedFilters.fa() > 0))
		{
		
		if (HaW.Qx(tableName, "companyupdatestatistics"))
		{
		iZO<VCV> filterEnumerator = namedFilters.L();
		
		try
		{
		while (filterEnumerator.MoveNext())
		{
		VCV namedFilter = filterEnumerator.Current;
		
		// The granularity filter is uppercased and must be MONTH or DAY, otherwise the whole query
		// fails with a 500 error; a value of week, for instance, throws.
		if (HaW.Qx(namedFilter.p(), "timeIntervals.timeGranularityType"))
		{
		
		if (HaW.Qx(namedFilter.V().ToUpper(), "MONTH") || HaW.Qx(namedFilter.V().ToUpper(), "DAY"))
		{
		sb.qC("&").qC(namedFilter.p()).qC("=").qC(namedFilter.V().ToUpper());
		}
		else
		{
		throw VbT.w("500", "Supported values for TimeGranularity are: MONTH and DAY", new object[0]);
		}
		}
		else
		{
		sb.qC("&").qC(namedFilter.p()).qC("=").qC(namedFilter.V());
		}
		}
		}
		finally
		{
		
		if ((filterEnumerator != null))
		{
		((System.IDisposable)(filterEnumerator)).Dispose();
		}
		}
		}
		else
		{
		
		// These tables get a single timeIntervals block; only the timegranularityType, start and
		// end filters enter it, and other named filters are not written. The flags set here are
		// what y() and T() report afterwards.
		if (HaW.Qx(tableName, "CompanyPageStatistics") || HaW.Qx(tableName, "CompanyFollowerStatistics"))
		{
		sb.qC("&timeIntervals=(");
		string timeRangesStr = "";
		iZO<VCV> filterEnumerator = namedFilters.L();
		
		try
		{
		while (filterEnumerator.MoveNext())
		{
		VCV namedFilter = filterEnumerator.Current;
		
		if (HaW.Qx(namedFilter.p(), "timegranularityType"))
		{
		
		if (HaW.Qx(namedFilter.V().ToUpper(), "MONTH") || HaW.Qx(namedFilter.V().ToUpper(), "DAY"))
		{
		sb.qC(namedFilter.p() + ":" + namedFilter.V().ToUpper());
		hasTimeGranularity = true;
		}
		else
		{
		throw VbT.w("500", "Supported values for TimeGranularity are: MONTH and DAY", new object[0]);
		}
		}
		else
		{
		
		if (HaW.Qx(namedFilter.p(), "start") || HaW.Qx(namedFilter.p(), "end"))
		{
		// The first of start or end opens timeRange:( and the next one is joined with a comma;
		// start 1 then end 2 gives timeRange:(start:1,end:2 before the closing parenthesis below.
		timeRangesStr = timeRangesStr + (HaW.HT(timeRangesStr) ? "timeRange:(" : ",") + namedFilter.p() + ":" + namedFilter.V();
		hasTimeRange = true;
		}
		}
		}
		}
		finally
		{
		
		if ((filterEnumerator != null))
		{
		((System.IDisposable)(filterEnumerator)).Dispose();
		}
		}
		
		if ((HaW.HT(timeRangesStr) != true))
		{
		// A comma separates the range from the granularity part unless sb.n("(") equals sb.L() -
		// 1; the range's own parenthesis closes here and the timeIntervals one on the next line.
		sb.qC(((sb.n("(") == sb.L() - 1) ? "" : ",") + timeRangesStr + ")");
		}
		sb.qC(")");
		}
		}
		}
		// AppendPaging returns only the suffix, which is appended to sb, so paging always ends the
		// URL.
		string return_query = sb.qC(AppendPaging(sb.ToString())).ToString();
		return return_query;
		}
		
		private bool NeedsCompanyIdParameter() {
		bool result;
		
		if (HaW.HT(companyId))
		{
		result = false;
		}
		else
		{
		iZO<Hab> _enumerator = this.filterParameters.L();
		
		try
		{
		while (_enumerator.MoveNext())
		{
		Hab _filterParam = _enumerator.Current;
		
		if (HaW.Qx(_filterParam.B, "companyId"))
		{
		return false;
		}
		}
		}
		finally
		{
		
		if ((_enumerator != null))
		{
		((System.IDisposable)(_enumerator)).Dispose();
		}
		}
		result = true;
		}
		return result;
		}
		
		/// <summary>
		/// Limits the page size to 1..100: zero, negative or unparsable input keeps the default,
		/// and 500 gives 100.
		/// </summary>
		public void T(string pagesize) {
		
		try
		{
		int size;
		size = HaW.H(pagesize, -1);
		
		if ((size <= 0))
		{
		size = pageSize;
		}
		else
		{
		
		if ((size > 100))
		{
		size = 100;
		}
		}
		pageSize = size;
		}
		catch ( System.Exception)
		{
		// Unlike the zero or negative case, an exception during parsing sets 100 rather than
		// keeping the current value.
		pageSize = 100;
		}
		}
		
		/// <summary>
		/// Chooses the separator by whether a query string is already present: with ?a=1 in the URL
		/// and pageSize 50 it returns &amp;start=0&amp;count=50, otherwise ?start=0&amp;count=50.
		/// start is always 0 here.
		/// </summary>
		private string AppendPaging(string url) {
		string result;
		
		if (url.Contains("?"))
		{
		result = "&start=0&count=" + pageSize;
		}
		else
		{
		result = "?start=0&count=" + pageSize;
		}
		return result;
		}
		
		/// <summary>
		/// Placeholders are filled only when the query has both a { and a }. An empty startDate
		/// becomes HkW.g() moved by HJ(-1) with three zeros appended, and an empty endDate becomes
		/// HkW.g() with three zeros; bounds that are set are used as they are.
		/// </summary>
		private string ReplacePlaceholders(string query) {
		
		int startPlaceHolderIndex = query.IndexOf('{');
		int endPlaceHolderIndex = query.IndexOf('}');
		
		if (((startPlaceHolderIndex != -1) && (endPlaceHolderIndex != -1)))
		{
		
		if ((query.Contains("startdate") == true))
		{
		
		if (HaW.HT(startDate))
		{
		HkW defaultStart = HkW.g();
		defaultStart.HJ(-1);
		query = (query.Replace("{startdate}", (defaultStart.IE() + "000")));
		}
		else
		{
		query = (query.Replace("{startdate}", startDate));
		}
		}
		
		if ((query.Contains("enddate") == true))
		{
		
		if (HaW.HT(this.endDate))
		{
		query = (query.Replace("{enddate}", (HkW.g().IE() + "000")));
		}
		else
		{
		query = (query.Replace("{enddate}", this.endDate));
		}
		}
		
		if ((query.Contains("granularity") == true))
		{
		query = (query.Replace("{granularity}", this.granularity));
		}
		string[] parameters = new string[] {
		query};
		HOg.Xe(parameters);
		}
		string result = query;
		return result;
		}
		
		/// <summary>
		/// Must be called before L() whenever the filter may name companyId, since ParseFilter
		/// reads these settings at that point.
		/// </summary>
		public void A(Jnl connectionSettings) {
		this.connectionSettings = connectionSettings;
		}
	}
	/// <summary>
	/// Registers through G.g the parameter columns for each table name; VbO installs this type as
	/// the tableParametersProvider.
	/// </summary>
	internal class VbW : VCk {
		public override void Sq() {
		G.g("comments", new string[] {
		"UpdateId"});
		G.g("companystatusupdates", new string[] {
		"CompanyId",
		"UGCPostId"});
		G.g("companylocations", new string[] {
		"CompanyId"});
		G.g("companydetails", new string[] {
		"CompanyId"});
		G.g("companyupdatestatistics", new string[] {
		"CompanyId"});
		G.g("companyfollowerstatistics", new string[] {
		"CompanyId"});
		G.g("companyfollowercount", new string[] {
		"CompanyId"});
		G.g("companypagestatistics", new string[] {
		"CompanyId"});
		}
	}
	
	/// <summary>
	/// Runs a select: sets up the request through r, resolves the URL, picks the JSON paths for the
	/// statistics tables, calls VbS with itself as the record callback, and then writes out the
	/// records be held back.
	/// </summary>
	internal class VbX : Vbg, HQC, HZW {
		
		private bool isPageStatistics = false;
		
		private bool isFollowerStatistics = false;
		
		private bool hasGranularity = false;
		
		/// <summary>
		/// Column to other:xpath mapping, filled from the table's columns on each bG call.
		/// </summary>
		private iga<string, string> xpathMap = new iga<string, string>();
		
		private iZl outputValues = new iZl();
		
		private string xpathPrefix = "";
		
		/// <summary>
		/// Records be holds back while r.T() is true; they are written only after the request has
		/// completed.
		/// </summary>
		private Jmg<iTk> pendingRecords = new Jmg<iTk>();
		
		private bool useQueryTunneling = false;
		
		public void bG(iSQ context) {
		this.XX(context);
		string resultsSoFar;
		string url;
		
		// The follower count table is served by Vbl, with organizationid taken from the
		// connection's companyid.
		if (HaW.Qx(this.u, "OrganizationFollowerCount"))
		{
		fxh.uG("operationName", "getOrganizationFollowerCount");
		fxh.uG("organizationid", ((HrP)(context.ND("connection"))).ht("companyid"));
		context.hO(new Vbl(), fxh);
		}
		else
		{
		// Page size and granularity go to r before r.L() builds the URL; an empty granularity
		// falls back to Month.
		r.T(fxh.Nv("Pagesize"));
		r.B((HaW.HT(fxh.Nv("granularity")) ? "Month" : fxh.Nv("granularity")));
		resultsSoFar = "0";
		
		// A non-empty rows@next link is followed, except for companydetails, companylocations and
		// CompanyUpdateStatistics, which always rebuild the URL. For CompanyStatusUpdates,
		// Comments and CompanyList the link is the URL itself; for other tables it is url|count,
		// so a link of x|100 resumes at x with resultsSoFar 100.
		if (!(HaW.HT(a.NR("rows@next")) || (HaW.Qx(this.u, "companydetails") || (HaW.Qx(this.u, "companylocations") || HaW.Qx(this.u, "CompanyUpdateStatistics")))))
		{
		
		if ((HaW.Qx(this.u, "CompanyStatusUpdates") || (HaW.Qx(this.u, "Comments") || (HaW.Qx(this.u, "CompanyUpdateStatistics") || HaW.Qx(this.u, "CompanyList")))))
		{
		r.L();
		url = a.NR("rows@next");
		}
		else
		{
		r.L();
		string[] strArray = HaW.LI(a.NR("rows@next"), "|");
		resultsSoFar = strArray[1];
		url = strArray[0];
		}
		}
		else
		{
		// Without a usable next link, the URL is the service base plus /rest/ and the path r.L()
		// returns.
		url = "https://api.solrolin.com";
		url = url + "/rest/" + r.L();
		}
		N = r.d();
		
		if ((HaW.HT(N) != true))
		{
		R = true;
		}
		outputValues = r.B();
		V();
		JTg[] columns = base.H.n();
		
		for (
		int x = 0;x < columns.Length;x = (x + 1))
		{
		JTg column = columns[x];
		HOg.V(column, xpathMap, "other:xpath");
		}
		fxh.uG("resultsSoFar", resultsSoFar);
		fxh.uG("requesttype", "GET");
		fxh.uG("query:table", this.u);
		// Page statistics with a granularity read the elements directly and add category
		// totalpagestatistics; without one they read one level deeper and prefix xpaths with
		// pagestatistics_. Follower statistics choose between the same two depths by r.T().
		isPageStatistics = HaW.Qx(this.u, "CompanyPageStatistics");
		
		if ((isPageStatistics == true))
		{
		hasGranularity = r.y();
		
		if ((hasGranularity == true))
		{
		fxh.uG("relativexPath", "/json/elements/");
		xpathPrefix = "totalpagestatistics_";
		outputValues.J("category", "totalpagestatistics");
		}
		else
		{
		fxh.uG("relativexPath", "/json/elements/*/");
		xpathPrefix = "pagestatistics_";
		}
		}
		else
		{
		isFollowerStatistics = HaW.Qx(this.u, "CompanyFollowerStatistics");
		
		if ((isFollowerStatistics == true))
		{
		
		if ((r.T() == true))
		{
		fxh.uG("relativexpath", "/json/elements/");
		}
		else
		{
		fxh.uG("relativexPath", "/json/elements/*/");
		}
		}
		else
		{
		// Other tables reuse the current relativexPath as their repeat element path.
		fxh.uG("repeatElementXpath", fxh.Nv("relativexPath"));
		}
		}
		fxh.uG("companyId", N);
		// postdata starts after the first ?; IndexOf gives -1 when there is none, so the offset
		// becomes 0. Past 7500 characters of URL or 3500 of postdata, the URL is replaced by
		// Vee.T(url, 0, ...) and postdata is sent with queryTunneling set.
		string postdata = Vee.Q(url, (url.IndexOf("?") + 1));
		useQueryTunneling = (url.Length > 7500) || (postdata.Length > 3500);
		
		if ((useQueryTunneling == true))
		{
		url = Vee.T(url, 0, (url.IndexOf("?") + 1));
		
		fxh.uG("queryTunneling", "true");

		fxh.uG("postdata", postdata);
		}
		fxh.uG("url", url);
		a.OC(new VbS(), fxh, this);
		
		// Held-back records receive outputValues as they stand after the whole response, including
		// usage times stored by SetUsageTimes, before each one is written out.
		iZO<iTk> records_enumerator_ = pendingRecords.L();
		
		try
		{
		while (records_enumerator_.MoveNext())
		{
		iTk record = records_enumerator_.Current;
		CopyOutputValues(record);
		context.qS().Ne(record.XP());
		context.qS().NN(record.Xh());
		context.XR();
		}
		}
		finally
		{
		
		if ((records_enumerator_ != null))
		{
		((System.IDisposable)(records_enumerator_)).Dispose();
		}
		}
		}
		}
		
		/// <summary>
		/// Reshapes one returned record. On page statistics without granularity, organization
		/// elements are skipped, timeRange elements only record usage times, and
		/// totalPageStatistics elements read their xpaths without the prefix.
		/// </summary>
		public void be(iTk record) {
		bool isTotalPageStatistics = false;
		string _repeatElementName = record.Nv("repeatelementname");
		bool checkForTimeRange = HaW.Qx(_repeatElementName, "timeRange") && r.T();
		
		if (isPageStatistics && !hasGranularity)
		{
		
		if (HaW.Qx(_repeatElementName, "organization"))
		{
		return;
		}
		
		if ((checkForTimeRange == true))
		{
		SetUsageTimes(record);
		return;
		}
		isTotalPageStatistics = HaW.Qx(_repeatElementName, "totalPageStatistics");
		SetCategoryAndType(record);
		}
		// IsCurrent reflects whether endmonthyear_year is empty.
		a.hj("IsCurrent", HaW.HO(HaW.HT(record.Nv("endmonthyear_year"))));
		
		if ((isFollowerStatistics == true))
		{
		
		// Without a time range, follower counts come from the followercounts_ fields; with one,
		// they come from the followergains_ fields under category followerGains, with usage times
		// read from a.qS().
		if ((r.T() != true))
		{
		this.SetFollowerCounts(record);
		}
		else
		{
		record.uG("organicfollowercount", record.Nv("followergains_organicfollowergain"));
		record.uG("paidfollowercount", record.Nv("followergains_paidfollowergain"));
		record.uG("category", "followerGains");
		a.hj("UsageStartTime", a.qS().Nv("timerange_start"));
		a.hj("UsageEndTime", a.qS().Nv("timerange_end"));
		a.XR();
		}
		}
		else
		{
		
		// Each fxi entry copies one source key into its column: the entry's own repeat element
		// name; else, unless keepAll is set, the prefixed xpath passed through HaW.gk with / and
		// _; else the column name itself.
		foreach (Vbg.rw j in fxi) {
		string repeatElementName = j.Y;
		string columnName = j.B;
		string xpath = (isTotalPageStatistics ? "" : xpathPrefix) + j.A;
		bool keepAll = j.F;
		string _companyId = record.Nv("company_id");
		
		if ((HaW.HT(_companyId) != true))
		{
		record.uG("CommentCompanyId", _companyId);
		}
		
		if (HaW.HT(repeatElementName) && !keepAll)
		{
		repeatElementName = HaW.gk(xpath, "/", "_");
		}
		
		if (HaW.HT(repeatElementName))
		{
		repeatElementName = columnName;
		}
		
		string value = record.Nv(repeatElementName);
		record.uG(columnName, value);
		}
		
		// hasGranularity becomes true when outputValues holds at least one entry and a granularity
		// key. Being a field, it stays true for later records, and while it is false each record
		// gets granularity Month.
		for (
		int i = 0;i < outputValues.T();i = (i + 1))
		{
		
		if ((outputValues.ContainsKey("granularity") == true))
		{
		hasGranularity = true;
		}
		}
		
		if ((hasGranularity != true))
		{
		a.hj("granularity", "Month");
		}
		
		// With a time range, the record waits in pendingRecords and is completed in bG after the
		// response; otherwise it receives outputValues and is written at once.
		if ((r.T() == true))
		{
		pendingRecords.Add(record);
		}
		else
		{
		CopyOutputValues(record);
		a.XR();
		}
		}
		// Output values are also copied here so the record keeps them for any later use.
		CopyOutputValues(record);
		}
		
		/// <summary>
		/// Stores the range bounds in outputValues so that CopyOutputValues puts them on records
		/// copied afterwards.
		/// </summary>
		private void SetUsageTimes(iTk record) {
		outputValues.J("UsageStartTime", record.Nv("start"));
		outputValues.J("UsageEndTime", record.Nv("end"));
		}
		
		/// <summary>
		/// Copies each outputValues key and its value onto the record with uG.
		/// </summary>
		private void CopyOutputValues(iTk record) {
		iZb ienumerator = outputValues.L();
		
		while (ienumerator.XN()) {
		string key = ((string)(ienumerator.Xe()));
		string value = ((string)(outputValues.B(key)));
		record.uG(key, value);
		}
		}
		
		/// <summary>
		/// A record is written only when followercounts_organicfollowercount is present, so
		/// elements without it produce no row.
		/// </summary>
		private void SetFollowerCounts(iTk record) {
		record.uG("organicfollowercount", record.Nv("followercounts_organicfollowercount"));
		record.uG("paidfollowercount", record.Nv("followercounts_paidfollowercount"));
		this.SetCategoryAndType(record);
		
		if ((record.Nv("followercounts_organicfollowercount") != null))
		{
		CopyOutputValues(record);
		a.XR();
		}
		}
		
		/// <summary>
		/// category is the repeat element name; type comes from the first present field among
		/// associationType, country, function, industry, region, seniority and staffCountRange,
		/// with function, industry and seniority passed through this.B and stored under the key
		/// Type. A followerCountsByAssociationType element with no associationType gets TOTAL
		/// first, which a later country or other field then sets again.
		/// </summary>
		private void SetCategoryAndType(iTk record) {
		record.uG("category", record.Nv("repeatelementname"));
		
		if (HaW.Qx(record.Nv("repeatelementname"), "followerCountsByAssociationType") && record.Nv("associationType") == null)
		{
		record.uG("type", "TOTAL");
		}
		
		if ((record.Nv("associationType") != null))
		{
		record.uG("type", record.Nv("associationType"));
		}
		else
		{
		
		if ((record.Nv("country") != null))
		{
		record.uG("type", record.Nv("country"));
		}
		else
		{
		
		if ((record.Nv("function") != null))
		{
		record.uG("Type", this.B(record.Nv("function"), "jobFunction"));
		}
		else
		{
		
		if ((record.Nv("industry") != null))
		{
		record.uG("Type", this.B(record.Nv("industry"), "industry"));
		}
		else
		{
		
		if ((record.Nv("region") != null))
		{
		record.uG("type", record.Nv("region"));
		}
		else
		{
		
		if ((record.Nv("seniority") != null))
		{
		record.uG("Type", this.B(record.Nv("seniority"), "seniority"));
		}
		else
		{
		
		if ((record.Nv("staffCountRange") != null))
		{
		record.uG("type", record.Nv("staffCountRange"));
		}
		}
		}
		}
		}
		}
		}
		}
		
		public string bZ() {
		string result = null;
		
		return result;
		}
	}
	
	/// <summary>
	/// Serves getOrganizationFollowerCount with one GET to the networkSizes path for the encoded
	/// organization id, failing when no id is given; for any other operationName only the base
	/// address is requested. Each returned record is written as it is.
	/// </summary>
	internal class Vbl : Vbg, HQC, HZW {
		public void bG(iSQ context) {
		this.XX(context);
		string _baseUrl = "https://api.solrolin.com";
		string _tableNameValue = context.NR("operationName");
		
		if (HaW.Qx(_tableNameValue, "getOrganizationFollowerCount"))
		{
		
		if (HaW.HT(context.NR("organizationid")))
		{
		throw VbT.w("", "Company Id is required for table [{0}]. Make sure you specified the Company Id in the query or in the connection string. You can query the CompanyList table for a valid Company Id.", new object[] { _tableNameValue });
		}
		_baseUrl = _baseUrl + "/rest/networkSizes/" + HaW.Hc(context.NR("organizationid")) + "?edgeType=CompanyFollowedByMember";
		fxh.uG("requesttype", "GET");
		fxh.uG("relativexPath", "/json");
		}
		fxh.uG("setPushRepeatElementName", System.Convert.ToString(false));
		fxh.uG("setPushRepeatElementOrder", System.Convert.ToString(false));
		fxh.uG("url", _baseUrl);
		context.OC(new VbS(), fxh, this);
		}
		
		public void be(iTk record) {
		a.XR();
		}
		
		public string bZ() {
		string result = null;
		
		return result;
		}
	}
	/// <summary>
	/// Checks the connection with a single GET on the me endpoint, mapping items under /json/.
	/// </summary>
	internal class Vbr : Vbg, HQC {
		public void bG(iSQ context) {
		this.XX(context);
		string _baseUrl = "https://api.solrolin.com/rest/me";
		fxh.uG("elementMap", "/json/");
		fxh.uG("relativexPath", "items");
		fxh.uG("requesttype", "GET");
		fxh.uG("url", _baseUrl);
		context.hD(new VbS(), fxh);
		}
		
		public string bZ() {
		string result = null;
		
		return result;
		}
	}
	/// <summary>
	/// Static provider configuration: fxv holds the setting values, and B maps the SELECT,
	/// EXECUTEOPERATION and TESTCONNECTION keys to VbX, Vbm and Vbr. f stays null in this code.
	/// </summary>
	internal class VbO {
		public static iga<string, System.Type> B = new iga<string, System.Type>();
		
		public static iga<string, System.Type> f = null;
		
		public static JTl fxv = new JTl();
		
		static VbO() {
		VbO.fxv.r(JTr.ConnectionStringSampleSetting, new String[] {
		"UNIX",
		"UNIXMILIS"});
		VbO.fxv.r(JTr.convertPropertiesToParameters, Jum.K("-TableExprWithQuery"));
		VbO.fxv.r(JTr.customWhereIdentifier, "*");
		VbO.fxv.r(JTr.dataRowPassedBackInRecordFormat, false);
		VbO.fxv.r(JTr.datetimeToStringFormat, true);
		VbO.fxv.r(JTr.dynamicServiceEncoding, true);
		VbO.fxv.r(JTr.errorPageDefaultEncoding, new String[] {
		"Comment",
		"UpdateId"});
		VbO.fxv.r(JTr.errorPageEncodingAllowChange, true);
		VbO.fxv.r(JTr.tableParametersProvider, typeof(VbW));
		VbO.fxv.r(JTr.sourceCapabilities, JJY.g);
		VbO.fxv.r(JTr.getDataFromExec, new String[] {
		"CompanyId"});
		B.g("MELMETRO.SOLROLINADOOPS.SELECT", typeof(VbX));
		B.g("MELMETRO.SOLROLINADOOPS.EXECUTEOPERATION", typeof(Vbm));
		B.g("MELMETRO.SOLROLINADOOPS.TESTCONNECTION", typeof(Vbr));
		}
		
		/// <summary>
		/// Builds the processing chain from the inside out, each wrapper taking the previous one:
		/// JgY, then Jgr, then ibi only in mode JTu.H, then JJJ and Vbu, with HZr outermost.
		/// </summary>
		public static HCJ uk(HuP context, JTu mode) {
		HCJ result;
		
		if ((mode == JTu.H))
		{
		HCJ baseTable = new JgY(context, null);
		HCJ filterTable = new Jgr(context, baseTable);
		HCJ exprTable = new ibi(context, filterTable);
		HCJ joinTable = new JJJ(context, exprTable);
		HCJ shapeModifier = new Vbu(context, joinTable);
		result = new HZr(context, shapeModifier);
		}
		else
		{
		HCJ baseTable = new JgY(context, null);
		HCJ filterTable = new Jgr(context, baseTable);
		HCJ joinTable = new JJJ(context, filterTable);
		HCJ shapeModifier = new Vbu(context, joinTable);
		result = new HZr(context, shapeModifier);
		}
		return result;
		}
	}
}
