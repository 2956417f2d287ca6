/*
 * Works out connection settings for a web-service client, and walks schema templates to collect
 * dependency nodes. u reads the "connection" object from the context and runs ValidateConnection
 * before anything else uses it. X, n and O turn the connection's WSDL and URL settings into a
 * version string and an endpoint URL. k walks the templates recursively. L and u push and pop
 * segments on one shared position, and v and i file each recorded MrW both in a flat list and in a
 * lookup keyed by name. The static maps are filled once, in the static constructor.
 */
using System;
using System.Linq;

namespace jwo220B {
	internal class MrN {
		protected internal static JSY<string, string> cwh = null;
		protected internal static JSY<string, string> cwi = null;
		protected internal static JSY<string, string> V = null;
		protected internal static JSY<string, string> cwj = null;
		protected internal static Object I = null;

		/// <summary>
		/// The four maps must exist before InitializeMappings runs, because it adds entries to each
		/// of them.
		/// </summary>
		static MrN() {
			cwh = new JSY<string, string>();
			cwi = new JSY<string, string>();
			V = new JSY<string, string>();
			cwj = new JSY<string, string>();
			I = new Object();
			InitializeMappings();
		}

		private static void InitializeMappings() {
			cwh.A("ACA1095CFormsData", "ACA1095CFormsData");
			cwh.A("BaseLanguageChange", "BaseLanguageChange");
			cwh.A("CompensationSurveyJobDetails", "CompensationSurveyJobDetails");
			cwh.A("LearningCourseOfferingsAdditionalData", "LearningCourseOfferingsAdditionalData");
			cwh.A("LearningCoursesAdditionalData", "LearningCoursesAdditionalData");
			cwh.A("LearningProgramAdditionalData", "LearningProgramAdditionalData");
			cwh.A("PayrollCANYearEndForms", "PayrollCANYearEndForms");
			cwh.A("PayrollHistoryPayments", "PayrollHistoryPayments");
			cwh.A("PayrollOffcyclePayments", "PayrollOffcyclePayments");
			cwh.A("SubmitPayrollInputs", "SubmitPayrollInputs");
			cwh.A("WithholdingOrderLocalMinimumWageRate", "WithholdingOrderLocalMinimumWageRate");
			cwi.A("Payees", "Payee");
			V.A("Workers", "PayeeType");
			V.A("Payees", "Worker_DataType");
			cwj.A("Workers", "Personal_Data");
			cwj.A("Payees", "Payee_Personal_Data");
		}

		protected internal oC y = null;
		protected internal JID o = null;

		/// <summary>
		/// Validation runs before Mra.m, so a bad connection throws UV before this.y and this.o are
		/// passed on.
		/// </summary>
		public void u(JGI context) {
			this.y = (oC)context.aS("connection");
			this.o = context.NE();
			ValidateConnection(y);
			Mra.m(context, this.y, this.o);
			
			tx.wr(this.o, Moq.E, Moq.T);
		}

		public static string X(oC connection) {
			string version = n(connection.MN("WSDLURL"), connection.MN("WSDLVersion"));

			return version;
		}

		/// <summary>
		/// The precedence is as follows. First comes a version taken from the URL after "/v", if
		/// tx.BC accepts it. Next comes the version argument, with "v" prefixed if it lacks one, so
		/// "35.1" becomes "v35.1". Otherwise the result is "v34.2".
		/// </summary>
		public static string n(string url, string version) {
			string v = null;
			if (!tx.hB(url) && url.IndexOf("/v") > -1) {
				// The + 2 skips the two characters of "/v". For "x/v35.0/y", IndexOf gives 1, so
				// the read starts at index 3.
				v = JhZ.c(url, url.IndexOf("/v") + 2);
				if (v.IndexOf('/') > -1)
					v = JhZ.m(v, 0, v.IndexOf('/'));
				if(!tx.BC(v))
					v = null;
				else
					v = "v" + v;
			}

			if(v == null && !tx.hB(version)) {
				v = version;
				if(!v.StartsWith("v"))
					v = "v" + v;
			} else if (v == null) {
				v = "v34.2";
			}

			return v;
		}

		protected internal static void j(JGI c, oC connection, JID data, string schemaName) {
			Mrx p = new Mrx();
			p.F(c, connection, schemaName, data, connection.MN("WSDLURL"));
		}
    
		protected internal static string O(oC connection, string act) {
			string host = connection.MN("Host");
			string tenant = connection.MN("Tenant");
			string v = connection.MN("APIURL");
			if(tx.hB(v)) {
				if(host.ToLower().StartsWith("http://")) {
					host = "https://" + JhZ.c(host, 7);
				}
				else if(!host.ToLower().StartsWith("https://")) {
					if(host.IndexOf('.') == -1)
						host += ".workday.com";
					host = "https://" + host;
				}
				v = tx.jj("{0}/ccx/service/{1}/{2}", host, tx.hh(tenant), tx.hh(act));
			}
			else {
				// With APIURL set, act is appended only when the last '/' sits at index 52 or
				// earlier. Past that, the URL is returned unchanged.
				if(v.LastIndexOf("/") <= 52) {
					if(!v.EndsWith("/"))
						v = v + "/" + act;
					else
						v = v + act;
				}
			}

			return v;
		}

		/// <summary>
		/// Any failed rule throws UV. Service falls back to the full list below, so without APIURL
		/// only Host and Tenant can actually trigger the first error.
		/// </summary>
		private static void ValidateConnection(oC connection) {
			string host = connection.MN("Host");
			string service = connection.MN("Service");
			if(tx.hB(service)) {
				service = "Absence_Management,Academic_Advising,Academic_Foundation,Admissions,Adoption,Benefits_Administration,Campus_Engagement,Cash_Management,Compensation,Compensation_Review,Dynamic_Document_Generation,Financial_Aid,Financial_Management,Human_Resources,Identity_Management,Integrations,Inventory,Learning,Payroll,Payroll_CAN,Payroll_GBR,Payroll_Interface,Performance_Management,Recruiting,Resource_Management,Revenue_Management,Settlement_Services,Staffing,Student_Core,Student_Finance,Student_Recruiting,Talent,Time_Tracking,Workday_Connect,Workday_Extensibility,Workforce_Planning";
			}
			string tenant = connection.MN("Tenant");
			string v = connection.MN("APIURL");
			string user = connection.MN("user");
			string pwd = connection.MN("password");
			string wsdlVersion = connection.MN("WSDLVersion");
			string url = connection.MN("WSDLURL");
			
			// The "http" check is case-insensitive, and it also accepts "https".
			if(!tx.hB(v) && !v.ToLower().StartsWith("http")) {
				throw new UV("WorkdayUrl", "When specifying the URL, please make sure to begin the url with https://");
			}
			if(tx.hB(v)) {
				if(tx.hB(host) || tx.hB(tenant) || tx.hB(service)) {
					throw new UV("WorkdayUrl", "Either Host, Service, and Tenant, or URL must be specified to connect to Workday.");
				}
				if(tx.hB(user) || tx.hB(pwd)) {
					throw new UV("Credentials", "Both username and password must be specified in order to connect to workday.");
				}
			} else {
				// Credentials are always required, and WSDL details are required only when APIURL is given.
				if(tx.hB(user) || tx.hB(pwd)) {
					throw new UV("Credentials", "Both username and password must be specified in order to connect to workday.");
				}
				// Service was defaulted above, so in practice this throws only when both WSDLURL
				// and WSDLVersion are missing.
				if(tx.hB(url) && (tx.hB(wsdlVersion) || tx.hB(service))) {
					throw new UV("WsdlUrl", "Either WsdlVersion and Service must be specified, or WsdlUrl must be specified.");
				}
			}
		}

		/// <summary>
		/// The method finds the template for the first child whose R is "Response_Data", looked up
		/// by the bsvc URN plus that child's cxi. If none is found, it retries up the g chain. A
		/// null schemaTemplate, or a chain with no match, gives null.
		/// </summary>
		public static MfC s(JSY<string, MfC> templates, MfC schemaTemplate) {
			MfC t = null;
			if(schemaTemplate != null) {
				if(schemaTemplate is Mfr) {
					Mfr r = (Mfr)schemaTemplate;

					foreach (MfC i in r.d) {
						if(i.R.Equals("Response_Data")) {
							t = templates.e("urn:com.workday/bsvc:" + i.cxi);
							break;
						}
					}
				}
				if(t == null && schemaTemplate.g != null) {
					t = s(templates, schemaTemplate.g);
				}
			}
			return t;
		}

		/// <summary>
		/// The g chain is handled first, with its MrW wrapping c.g under d. After that, each child
		/// of an Mfr is pushed onto currentPosition with L and popped with u, so siblings always
		/// start from the same position. Unbounded children and xsd-typed children are recorded
		/// with v as leaves. Other children are expanded through their own template.
		/// </summary>
		protected internal static void k(JSY<string, MfC> templates, MfC c, qCC<MrW> dependsOn, JSY<string, qCC<MrW>> lookup, MrW d, JEM parentPosition, JEM currentPosition, string rootTemplateName, string resource, bool b) {
			if(c.g != null)
				k(templates, c.g, dependsOn, lookup, new MrW(c.g, d, currentPosition.ToString()), parentPosition, currentPosition, rootTemplateName, resource, b);

			if(c is Mfr) {
				Mfr s = (Mfr)c;
				foreach (MfC t in s.d) {
					L(currentPosition, t.R);
					MrW h = new MrW(t, d, currentPosition.ToString());

					if(!t.a.Equals("unbounded")) {
						if(!t.L.Equals("xsd")) {
							bool hasAtLeastOneIdChild = false;
							// Inside the root template, a child whose name ends in "_Data" and
							// that is not the resource itself is recorded as a dependency. When b
							// is true, it is then not expanded further.
							if(!tx.hB(rootTemplateName) && s.R.Equals(rootTemplateName) && !t.R.Equals(resource) && t.R.EndsWith("_Data")) {
								v(h, dependsOn, lookup, parentPosition);
								hasAtLeastOneIdChild = true;
							}
							if(!b || !hasAtLeastOneIdChild) {
								MfC p = templates.e("urn:com.workday/bsvc:" + t.cxi);
								if(p != null)
									k(templates, p, dependsOn, lookup, h, parentPosition, currentPosition, rootTemplateName, resource, b);
							}
						}
						else {
							v(h, dependsOn, lookup, parentPosition);
						}
					}
					else {
						v(h, dependsOn, lookup, parentPosition);
					}
					// This must mirror the L call above. Without it, the next sibling's position
					// would still hold this child's name.
					u(currentPosition, t.R);
				}
			}
		}

		/// <summary>
		/// The same node goes into both collections. The lookup list for a key is created the first
		/// time that key is seen, and later nodes are appended to it.
		/// </summary>
		protected internal static void v(MrW n, qCC<MrW> d, JSY<string, qCC<MrW>> l, JEM parentPosition) {
			qCC<MrW> c = null;
			string key = i(n, parentPosition);
			if(l.ContainsKey(key)) {
				c = l.e(key);
			}
			else {
				c = new qCC<MrW>();
				l.A(key, c);
			}
			c.Add(n);
			d.Add(n);
		}

		/// <summary>
		/// parentPosition is reset and reused as scratch space. Its content is overwritten, so
		/// callers must not rely on it after this call. An "ID" child that is not xsd, is unbounded
		/// and has a parent is keyed by that parent's name, for example "Worker_Reference_ID".
		/// Every other node is keyed by its own R.
		/// </summary>
		protected internal static string i(MrW node, JEM parentPosition) {
			parentPosition.s(0);
			if(node.s.R.Equals("ID") && !node.s.L.Equals("xsd") && node.s.a.Equals("unbounded") && node.l != null) {
				parentPosition.NY(node.l.s.R).NY("_").NY(node.s.R);
			} else {
				parentPosition.NY(node.s.R);
			}
			return parentPosition.ToString();
		}

		/// <summary>
		/// For example, ("Worker_Data", "Personal") gives "Worker_Personal". Replace removes every
		/// "_Data", not only a trailing one.
		/// </summary>
		protected internal static string F(string rootTemplate, string resource) {
			if(rootTemplate.Equals(resource))
				return rootTemplate;

			return rootTemplate.Replace("_Data", "") + "_" + resource;
		}

		/// <summary>
		/// A "/" is added only once j() exceeds 1, so the first segment gets no leading separator.
		/// </summary>
		protected internal static void L(JEM position, string appendValue) {
			if(position.j() > 1) {
				position.NY("/");
			}
			position.NY(appendValue);
		}

		/// <summary>
		/// This undoes L. With j() at 3 and removeValue "B", s receives 3 - 1 - 1 = 1, which drops
		/// the segment and its "/". When j() equals the value's length, s receives 0.
		/// </summary>
		protected internal static void u(JEM position, string removeValue) {
			if(position.j() > removeValue.Length) {
				position.s(position.j() - removeValue.Length - 1);
			}
			else if(position.j() == removeValue.Length) {
				position.s(0); 
			}
		}

		public static string m(oC connection, string c) {
			string url = connection.MN("WSDLURL");
			string version = X(connection);

			// A set WSDLURL is returned as it is. Otherwise the result pairs c with the version,
			// as in "Human_Resources | v34.2".
			string result = tx.hB(url) ? c + " | " + version : url; 
		
			return result;
		}


		/// <summary>
		/// The loop runs only when childtype is set or childxpath is empty. It returns a map from
		/// each lowercased variable name to the xpath text after that variable's last '/'.
		/// </summary>
		public static JSY<string, string> d(qxN functionNode, qIC[] variables) {
			string childType = functionNode.SE("other:childtype");
			string childXPath = functionNode.SE("other:childxpath");
			string root = null;
			JSY<string, string> values = new JSY<string, string>();
			if(!tx.hB(childType) || tx.hB(childXPath)) {
				for(int i = 0; i < variables.Length;i++) {
					// If the first variable's name lacks "_Reference", the method stops at once
					// and returns an empty map.
					if(i == 0 && !variables[i].y().Contains("_Reference"))
						break;
					string xpath = variables[i].SE("other:xpath");

					if(root != null) {
						// The root comes from the first variable's xpath, cut at its last '/'. The
						// first later variable whose xpath does not start with that root ends the
						// collection.
						if(!xpath.StartsWith(root))
							break;
					}
					else
						root = JhZ.m(xpath, 0, xpath.LastIndexOf('/'));

					values.A(variables[i].y().ToLower(), JhZ.c(xpath, xpath.LastIndexOf('/') + 1));
				}
			}

			return values;
		}

		/// <summary>
		/// An empty service becomes the full comma-separated list. The connection's Service
		/// replaces it only when that setting is present and contains no comma. A non-empty service
		/// argument is returned untouched.
		/// </summary>
		public static string e(string service, oC connection) {
			if(tx.hB(service)) {
				string s = connection.MN("Service");
				if(tx.hB(service)) {
					service = "Absence_Management,Academic_Advising,Academic_Foundation,Admissions,Adoption,Benefits_Administration,Campus_Engagement,Cash_Management,Compensation,Compensation_Review,Dynamic_Document_Generation,Financial_Aid,Financial_Management,Human_Resources,Identity_Management,Integrations,Inventory,Learning,Payroll,Payroll_CAN,Payroll_GBR,Payroll_Interface,Performance_Management,Recruiting,Resource_Management,Revenue_Management,Settlement_Services,Staffing,Student_Core,Student_Finance,Student_Recruiting,Talent,Time_Tracking,Workday_Connect,Workday_Extensibility,Workforce_Planning";
				}

				if(!tx.hB(s) && s.IndexOf(',') == -1) {
					service = s;
				}
			}
			return service;
		}

	   /// <summary>
	   /// The branches are tried in the order listed, and the first one for which tx.YN holds sets
	   /// the name. If no branch matches, the input is returned unchanged.
	   /// </summary>
	   public static string B(string service)
		{
			if (tx.YN(service, "Absence_Management"))
			{
				service = "Absence_Management";
			}
			
				 else if (tx.YN(service, "Academic_Advising"))
			{
				service = "Academic_Advising";
			}
			
				 else if (tx.YN(service, "Academic_Foundation"))
			{
				service = "Academic_Foundation";
			}
			
				 else if (tx.YN(service, "Admissions"))
			{
				service = "Admissions";
			}
			
				 else if (tx.YN(service, "Adoption"))
			{
				service = "Adoption";
			}
			
				 else if (tx.YN(service, "Benefits_Administration"))
			{
				service = "Benefits_Administration";
			}
			
				 else if (tx.YN(service, "Campus_Engagement"))
			{
				service = "Campus_Engagement";
			}
			
				 else if (tx.YN(service, "Cash_Management"))
			{
				service = "Cash_Management";
			}
			
				 else if (tx.YN(service, "Compensation"))
			{
				service = "Compensation";
			}
			
				 else if (tx.YN(service, "Compensation_Review"))
			{
				service = "Compensation_Review";
			}
			
				 else if (tx.YN(service, "Dynamic_Document_Generation"))
			{
				service = "Dynamic_Document_Generation";
			}
			
				 else if (tx.YN(service, "Financial_Aid"))
			{
				service = "Financial_Aid";
			}
			
				 else if (tx.YN(service, "Financial_Management"))
			{
				service = "Financial_Management";
			}
			
				 else if (tx.YN(service, "Human_Resources"))
			{
				service = "Human_Resources";
			}
			
				 else if (tx.YN(service, "Identity_Management"))
			{
				service = "Identity_Management";
			}
			
				 else if (tx.YN(service, "Integrations"))
			{
				service = "Integrations";
			}
			
				 else if (tx.YN(service, "Inventory"))
			{
				service = "Inventory";
			}
			
				 else if (tx.YN(service, "Learning"))
			{
				service = "Learning";
			}
			
				 else if (tx.YN(service, "Payroll"))
			{
				service = "Payroll";
			}
			
				 else if (tx.YN(service, "Payroll_CAN"))
			{
				service = "Payroll_CAN";
			}
			
				 else if (tx.YN(service, "Payroll_GBR"))
			{
				service = "Payroll_GBR";
			}
			
				 else if (tx.YN(service, "Payroll_Interface"))
			{
				service = "Payroll_Interface";
			}
			
				 else if (tx.YN(service, "Performance_Management"))
			{
				service = "Performance_Management";
			}
			
				 else if (tx.YN(service, "Professional_Services_Automation"))
			{
				service = "Professional_Services_Automation";
			}
			
				 else if (tx.YN(service, "Recruiting"))
			{
				service = "Recruiting";
			}
			
				 else if (tx.YN(service, "Resource_Management"))
			{
				service = "Resource_Management";
			}
			
				 else if (tx.YN(service, "Revenue_Management"))
			{
				service = "Revenue_Management";
			}
			
				 else if (tx.YN(service, "Settlement_Services"))
			{
				service = "Settlement_Services";
			}
			
				 else if (tx.YN(service, "Staffing"))
			{
				service = "Staffing";
			}
			
				 else if (tx.YN(service, "Student_Core"))
			{
				service = "Student_Core";
			}
			
				 else if (tx.YN(service, "Student_Finance"))
			{
				service = "Student_Finance";
			}
			
				 else if (tx.YN(service, "Student_Recruiting"))
			{
				service = "Student_Recruiting";
			}
			
				 else if (tx.YN(service, "Talent"))
			{
				service = "Talent";
			}
			
				 else if (tx.YN(service, "Tenant_Data_Translation"))
			{
				service = "Tenant_Data_Translation";
			}
			
				 else if (tx.YN(service, "Time_Tracking"))
			{
				service = "Time_Tracking";
			}
			
				 else if (tx.YN(service, "Workday_Connect"))
			{
				service = "Workday_Connect";
			}
			
				 else if (tx.YN(service, "Workday_Extensibility"))
			{
				service = "Workday_Extensibility";
			}
			
				 else if (tx.YN(service, "Workforce_Planning"))
			{
				service = "Workforce_Planning";
			}
			return service;
		}
	}
}
