/*
 * Picks and configures edition-specific handlers from the connection's Edition property. Ixo.U
 * reads that property and checks it against the two lists in IxH. Ixo.B then reduces it to "CRM"
 * for the first list or "ERP" for anything else. Each Ixx factory method switches on that result
 * to choose what to construct, and the small Wl classes hand the created object to parms.AD in RD.
 * ERP-side types pass an Iot, which adds cross-company parameters, an on-premise check and data
 * URL rules, while the CRM side uses IHl, which builds an api/data/v{version}/ URL.
 */
namespace ljo230d {
using System;

/// <summary>
/// Fetches attribute metadata, with its option set expanded, for the query's column on one table,
/// first under a name shortened by one character and then under the plural name.
/// </summary>
class IxD : IaI 
, Wl, CCr
{
	/// <summary>
	/// Statements built by Hl.s for the column name. Their "other:aggregate" values configure the
	/// response handler, and vn applies their "other:internalname" values to the result.
	/// </summary>
	protected internal WW statements;

	private CQS query;
	/// <summary>
	/// Holds the Attributes URL plus the metadata type segment chosen in K. It is overwritten on
	/// every K call, including the retry.
	/// </summary>
	private string optionsMethodType;
	/// <summary>
	/// Comes from the query's TableName value through Hl.KK and vE.pm, which is also given
	/// "accounts".
	/// </summary>
	private string tableName;

	private string columnName;

	/// <summary>
	/// Connection object taken from the "CONNECTION" entry; K passes it to ItK.P to get the URL
	/// prefix.
	/// </summary>
	private oC conx;

	/// <summary>
	/// Sets up a GET request that carries the OAuth access token and a JSON accept header. It then
	/// registers aggregates and response paths on an IxI handler and runs the handler through f.EA.
	/// Failures are rethrown as CYm, after at most one retry.
	/// </summary>
	public void RD(uWB parms)
	{
		base.nO(parms);
		this.conx = (oC) parms.Aj("CONNECTION");
		this.query = ((CxH) parms.Aj("query")).K();
		this.columnName = this.query.x();
		this.statements = Hl.s(parms, this.columnName);
		this.tableName = vE.pm(Hl.KK((CQt) this.query.Wb(), "TableName"), "accounts");
		// For a name such as "accounts" that vE.z matches with "s", the first lookup uses the name
		// shortened by one character. The catch block below restores the plural by appending "s".
		// Names that do not match are used unchanged.
		string searchTableName = vE.z(this.tableName, "s", true) ? ImN.H(this.tableName, 0, this.tableName.Length - 1) : this.tableName;
		this.dws.lq("httpmethod", "GET");
		// The first URL uses the lower-cased name, but the retry URL below is built without
		// lower-casing.
		this.dws.lq("url", this.K(searchTableName.ToLower()));
		this.dws.lq("token", this.dws.OC("oauthaccesstoken"));
		this.dws.lq("header:name", "accept");
		this.dws.lq("header:value", "application/json");

		IxI handler = new IxI();
		// Statements whose aggregate value fails the vE.qq check are registered under their c()
		// name; the others are skipped.
		foreach (uNu statement in this . statements
.P())
		{
			string aaggregate = statement.kb("other:aggregate");
			if (!vE.qq(aaggregate))
			{
				handler.kE(aaggregate, statement.c());
			}
		}
		// The value path is always registered. The option-set path is added as well when vE.xK
		// matches "Options" against the column name.
		handler.P("/json/value/");
		if (vE.xK(this.columnName, "Options", true))
		{
			handler.P("/json/value/OptionSet/Options/");
		}
		try 
		{
			f.EA(handler, this.dws, this);
		}
		catch (Fa ex)
		{
			// Retries only when the error text matches the LogicalName lookup message and the
			// table name matched "s". Otherwise, or if the retry fails too, the Fa is wrapped in
			// CYm with vE.nc applied to it.
			if (vE.xK(ex.L(), "Entity With Id = LogicalName", true) && vE.z(this.tableName, "s", true))
			{
				this.dws.lq("url", this.K(searchTableName + "s"));
				try 
				{
					f.EA(handler, this.dws, this);
				}
				catch (Fa ex1)
				{
					throw new CYm(vE.nc(ex1));
				}
			}
			else
			{
				throw new CYm(vE.nc(ex));
			}
		}
	}

	/// <summary>
	/// Builds the EntityDefinitions(LogicalName='name')/Attributes/ prefix, stores it in dwt, and
	/// appends a metadata cast segment plus an OData query that selects LogicalName and expands
	/// OptionSet. The column name is tested in order: "Multiselect", then the State pair, then the
	/// Status pair, and otherwise the picklist type. For example, "StatusAttributeOptions" gives
	/// the StatusAttributeMetadata segment.
	/// </summary>
	private string K(string tableName)
	{
		ItK ichConf = new ItK();
		this.dwt = ichConf.P(this.conx) + "/api/data/v9.0/EntityDefinitions(LogicalName='" + tableName + "')/Attributes/";
		if (vE.xK(this.columnName, "Multiselect", true))
		{
			this.optionsMethodType = this.dwt + "Microsoft.Dynamics.CRM.MultiSelectPicklistAttributeMetadata";
		}
		else if (vE.xx(new string[] { "StateAttributeMetadata", "StateAttributeOptions" }, this.columnName, true))
		{
			this.optionsMethodType = this.dwt + "Microsoft.Dynamics.CRM.StateAttributeMetadata";
		}
		else if (vE.xx(new string[] { "StatusAttributeMetadata", "StatusAttributeOptions" }, this.columnName, true))
		{
			this.optionsMethodType = this.dwt + "Microsoft.Dynamics.CRM.StatusAttributeMetadata";
		}
		else
		{
			this.optionsMethodType = this.dwt + "Microsoft.Dynamics.CRM.PicklistAttributeMetadata";
		}
		string opsmeth = this.optionsMethodType + "?$select=LogicalName&$expand=OptionSet";
		return opsmeth;
	}

	/// <summary>
	/// Assigned only on the first vn call, so the internal-name mapping through Hl.J is applied
	/// once per instance.
	/// </summary>
	protected internal IIQ resu = null;

	/// <summary>
	/// Every call, including the first, records TableName through f.qW before f.nk.
	/// </summary>
	public void vn(ICF parms)
	{
		if (this.resu == null)
		{
			this.resu = (IIQ) parms.nO();
			Hl.J(this.resu, this.statements, "other:internalname");
		}
		f.qW("TableName", this.tableName);
		f.nk();
	}

	public string vS()
	{
		string result = "";
		return result;
	}
}

/// <summary>
/// Shared setup for one handler kind. RD does nothing here, so subclasses call V with their own
/// ItK.
/// </summary>
class IxE : IDG 

, Wl
{
	public void RD(uWB parms)
	{
	}

	protected internal virtual void nO(uWB parms)
	{
		base.nO(parms);
	}

	/// <summary>
	/// Order matters: nO runs the base setup, the flags are set, ichConf.kC adjusts the dws
	/// settings, and only then does ichConf.e produce dxb before P(parms) finishes.
	/// BindOnNavigations is read from dxa with true as the second argument.
	/// </summary>
	protected internal void V(uWB parms, ItK ichConf)
	{
		this.nO(parms);
		this.dwv = false;
		this.dwx = true;
		this.dxe = this.dxa.pu("BindOnNavigations", true);
		this.X = true;
		this.T("");
		ichConf.kC(parms, this.dws);
		this.dxb = ichConf.e(parms);
		this.P(parms);
	}

	public string vS()
	{
		string result = "";
		return result;
	}
}




/// <summary>
/// Shared setup for another handler kind. RD is empty, and subclasses call e with their ItK.
/// </summary>
class IxQ : IDr 
, Wl
{
	public void RD(uWB parms)
	{
	}

	/// <summary>
	/// Follows the same order as IxE.V, but passes pad to V after the base setup and ends with
	/// T(parms).
	/// </summary>
	protected internal void e(uWB parms, ItK ichConf)
	{
		base.nO(parms);
		this.V(this.pad);
		this.dwv = false;
		ichConf.kC(parms, this.dws);
		this.dxb = ichConf.e(parms);
		this.T(parms);
	}

	public string vS()
	{
		string result = "";
		return result;
	}

	/// <summary>
	/// Read by e when it calls V; it starts as true.
	/// </summary>
	protected internal bool pad = true;
}

class Ixt 
: Wl
{
	public void RD(uWB parms)
	{
		parms.AD(Ixx.Kv(parms));
	}

	public string vS()
	{
		string result = "";
		return result;
	}
}

/// <summary>
/// Factories for each handler kind. Each method calls Ixo.B and returns a new CRM or ERP
/// implementation, so an Edition value that is empty or unlisted fails inside Ixo.U before any
/// object is built.
/// </summary>
class Ixx 
{
		public static IaP K(uWB parms)
		{
			string quEdition = Ixo.B(parms);

			if (quEdition == "CRM")
			{
				return new IHD();
			}
			else if (quEdition == "ERP")
			{
				return new IoB();
			}

			throw IxB.P("500", "Unknown edition type: '{0}'", quEdition);
		}

		public static IaG s(uWB parms)
		{
			string quEdition = Ixo.B(parms);

			if (quEdition == "CRM")
			{
				return new IHE();
			}
			else if (quEdition == "ERP")
			{
				return new IoK();
			}

			throw IxB.P("500", "Unknown edition type: '{0}'", quEdition);
		}

		public static Iav T(uWB parms)
		{
			string quEdition = Ixo.B(parms);

			if (quEdition == "CRM")
			{
				return new IHa();
			}
			else if (quEdition == "ERP")
			{
				return new IoH();
			}

			throw IxB.P("500", "Unknown edition type: '{0}'", quEdition);
		}

		public static Ial F(uWB parms)
		{
			string quEdition = Ixo.B(parms);

			if (quEdition == "CRM")
			{
				return new IHr();
			}
			else if (quEdition == "ERP")
			{
				return new Ioo();
			}

			throw IxB.P("500", "Unknown edition type: '{0}'", quEdition);
		}

		public static IaW P(uWB parms)
		{
			string quEdition = Ixo.B(parms);

			if (quEdition == "CRM")
			{
				return new IHt();
			}
			else if (quEdition == "ERP")
			{
				return new Ioz();
			}

			throw IxB.P("500", "Unknown edition type: '{0}'", quEdition);
		}

		public static IDu e(uWB parms)
		{
			string quEdition = Ixo.B(parms);

			if (quEdition == "CRM")
			{
				return new IHB();
			}
			else if (quEdition == "ERP")
			{
				return new IHI();
			}

			throw IxB.P("500", "Unknown edition type: '{0}'", quEdition);
		}

		public static IDI B(uWB parms)
		{
			string quEdition = Ixo.B(parms);

			if (quEdition == "CRM")
			{
				return new IHK();
			}
			else if (quEdition == "ERP")
			{
				return new IHm();
			}

			throw IxB.P("500", "Unknown edition type: '{0}'", quEdition);
		}

		/// <summary>
		/// Change tracking has no ERP type, so the ERP branch throws a 500 error that tells the
		/// caller to turn off EnableChangeTracking.
		/// </summary>
		public static IxD c(uWB parms)
		{
			string quEdition = Ixo.B(parms);

			if (quEdition == "CRM")
			{
				return new IHW();
			}
			else if (quEdition == "ERP")
			{
				throw IxB.P("500", "The change tracking feature is only supported for the CRM editions. Set 'EnableChangeTracking' to false to continue.");
			}

			throw IxB.P("500", "Unknown edition type: '{0}'", quEdition);
		}

		public static ItW Kv(uWB parms)
		{
			string quEdition = Ixo.B(parms);
			if (quEdition == "CRM")
			{
				return new IHF();
			}
			else if (quEdition == "ERP")
			{
				return new IoD();
			}

			throw IxB.P("500", "Unknown edition type: '{0}'", quEdition);
		}

		public static IxN KK(uWB parms)
		{
			string quEdition = Ixo.B(parms);
			if (quEdition == "CRM")
			{
				return new IHG();
			}
			else if (quEdition == "ERP")
			{
				return new Iox();
			}

			throw IxB.P("500", "Unknown edition type: '{0}'", quEdition);
		}

		public static Ixl KD(uWB parms)
		{
			string quEdition = Ixo.B(parms);
			if (quEdition == "CRM")
			{
				return new IHQ();
			}
			else if (quEdition == "ERP")
			{
				return new IoW();
			}

			throw IxB.P("500", "Unknown edition type: '{0}'", quEdition);
		}

		public static IxP Ks(uWB parms)
		{
			string quEdition = Ixo.B(parms);
			if (quEdition == "CRM")
			{
				return new IHx();
			}
			else if (quEdition == "ERP")
			{
				return new IHN();
			}

			throw IxB.P("500", "Unknown edition type: '{0}'", quEdition);
		}

		public static IxJ KM(uWB parms)
		{
			string quEdition = Ixo.B(parms);
			if (quEdition == "CRM")
			{
				return new IHo();
			}
			else if (quEdition == "ERP")
			{
				return new IHC();
			}

			throw IxB.P("500", "Unknown edition type: '{0}'", quEdition);
		}

		public static IxG KI(uWB parms)
		{
			string quEdition = Ixo.B(parms);
			if (quEdition == "CRM")
			{
				return new IHH();
			}
			else if (quEdition == "ERP")
			{
				return new IHu();
			}

			throw IxB.P("500", "Unknown edition type: '{0}'", quEdition);
		}

		public static IxE Ku(uWB parms)
		{
			string quEdition = Ixo.B(parms);
			if (quEdition == "CRM")
			{
				return new IHz();
			}
			else if (quEdition == "ERP")
			{
				return new IHS();
			}

			throw IxB.P("500", "Unknown edition type: '{0}'", quEdition);
		}

		public static IxQ KW(uWB parms)
		{
			string quEdition = Ixo.B(parms);
			if (quEdition == "CRM")
			{
				return new IBN();
			}
			else if (quEdition == "ERP")
			{
				return new IHY();
			}

			throw IxB.P("500", "Unknown edition type: '{0}'", quEdition);
		}
}










/// <summary>
/// Static helpers only; the private constructor blocks instances.
/// </summary>
class Ixo 
{
	private Ixo() 
		{
		}

		/// <summary>
		/// Returns "CRM" when the lower-cased edition matches IxH.G and "ERP" for any other value
		/// that U accepted. For example, "Sales" gives "CRM" and "commerce" gives "ERP".
		/// </summary>
		public static string B(uWB parms) 
		{
			Dv properties = (Dv) parms.Aj("connection");
			string edition = U(properties);
			if (vE.qq(edition)) 
			{
				throw new Fa("", "Edition Property cannot be empty");
			}
			if (vE.pN(IxH.G, edition.ToLower()))
			{
				return "CRM";
			}
			else
			{
				return "ERP";
			}
		}

		/// <summary>
		/// Rejects a value that fails vE.qq or that matches neither IxH list after lower-casing,
		/// using a 500 error that lists all nine allowed names. It returns the value as stored, not
		/// lower-cased.
		/// </summary>
		public static string U(Dv connection) 
		{
			string edition = connection.ER("Edition");
			if (vE.qq(edition) || !(vE.pN(IxH.G, edition.ToLower()) || vE.pN(IxH.V, edition.ToLower())))
			{
				throw IxB.P("500", "The value '{0}' is not allowed for the connection property '{1}'. The allowed values are '{2}'", edition, "Edition", "customerservice,fieldservice,marketing,projectoperations,sales,finopsonline,finopsonpremise,humanresources,commerce");
			}
			
			return edition;
		}

		/// <summary>
		/// Unlike B, this gives the validated edition name itself rather than its "CRM" or "ERP"
		/// group. Iot uses it to detect finopsonpremise.
		/// </summary>
		public static string P(uWB parms) 
		{
			Dv properties = (Dv) parms.Aj("connection");
			string edition = U(properties);
			return edition;
		}
}

class IxH : Itz
{
	public static string[] G;
	public static string[] V;
	static IxH()
	{
		// The five editions that Ixo.B groups as "CRM". These and V must stay in step with the
		// allowed-values text in Ixo.U.
		G = new string[] { "customerservice", "fieldservice", "marketing", "projectoperations", "sales" };
		// The four editions that count as "ERP". Iot.g treats only the first two of them as
		// finops.
		V = new string[] { "finopsonline", "finopsonpremise", "humanresources", "commerce" };
	}
}

class IxB : m 
{
		/// <summary>
		/// Shared instance that P passes to lB.P.
		/// </summary>
		public static IxB s = new IxB() ;

		/// <summary>
		/// Returns mess unchanged unless lang equals lB.e and the translations lookup gives a value
		/// that passes the vE.qq test.
		/// </summary>
		public string y(string lang, string mess)
		{
			string result = mess;
			if (lang.Equals(lB.e))
			{
				string lm = this.translations == null ? null : this.translations.o(mess);
				if (!vE.qq(lm))
				{
					result = lm;
				}
			}
			return result;
		}

		/// <summary>
		/// Builds the Fa through lB.P from a code such as "500", a message with {0}-style
		/// placeholders, and the values for those placeholders.
		/// </summary>
		public static Fa P(string bp_err, string bp_mess, params object[] parms)
		{
			Fa result = lB.P(s, bp_err, bp_mess, parms);
			return result;
		}

		private uav<string, string> translations = null;
}

class IxK : Wl
{
	public void RD(uWB parms)
	{
		parms.AD(Ixx.KK(parms));
	}

	public string vS()
	{
		string result = "";
		return result;
	}
}

class IxW 
: Wl
{
	public void RD(uWB parms)
	{
		parms.AD(Ixx.F(parms));
	}

	public string vS()
	{
		string result = "";
		return result;
	}
}

class Ixz : Wl
{
	public void RD(uWB parms)
	{
		parms.AD(Ixx.T(parms));
	}

	public string vS()
	{
		string result = "";
		return result;
	}
}

class IoN : Wl
{
	public void RD(uWB parms)
	{
		parms.AD(Ixx.K(parms));
	}

	public string vS()
	{
		string result = "";
		return result;
	}
}

class IoC 
: Wl
{
	public string vS()
	{
		string result = null;
		return result;
	}

	public void RD(uWB parms)
	{
		parms.AD(Ixx.s(parms));
	}
}

class Iou : Ito, Wl
{
		public void RD(uWB parms)
		{
			this.s(parms, new IBC("AdminAuthURL"));
		}
}

class IoI : Iaa 
, Wl
{
	public void RD(uWB parms)
	{
		this.P(parms, new IBC("AccessToken"));
	}

	public string vS()
	{
		string result = "";
		return result;
	}
}

class Iom : IaE 
, Wl
{
	public void RD(uWB parms)
	{
		this.s(parms, new IBC("AuthURL"));
	}

	public string vS()
	{
		string result = "";
		return result;
	}
}

class IoS : Wl
{
	public void RD(uWB parms)
	{
		parms.AD(Ixx.KD(parms));
	}

	public string vS()
	{
		string result = "";
		return result;
	}
}

class IoY : Wl
{
	public void RD(uWB parms)
	{
		parms.AD(Ixx.P(parms));
	}

	public string vS()
	{
		string result = "";
		return result;
	}
}

class IoF : Wl
{
	public void RD(uWB parms)
	{
		parms.AD(Ixx.Ks(parms));
	}

	public string vS()
	{
		string result = "";
		return result;
	}
}

class Iol : Wl
{
	public void RD(uWB parms)
	{
		parms.AD(Ixx.KM(parms));
	}

	public string vS()
	{
		string result = "";
		return result;
	}
}

class Iov : Wl
{
	public void RD(uWB parms)
	{
		parms.AD(Ixx.KI(parms));
	}

	public string vS()
	{
		string result = "";
		return result;
	}
}

class IoP : Wl
{
	public void RD(uWB parms)
	{
		parms.AD(Ixx.e(parms));
	}

	public string vS()
	{
		string result = "";
		return result;
	}
}

class IoJ : Wl
{
	public void RD(uWB parms)
	{
		// Registers nothing when Hl.Kq returns false for parms.
		if (!Hl.Kq(parms)) 
		{
			return;
		}

		parms.AD(Ixx.B(parms));
	}

	public string vS()
	{
		string result = "";
		return result;
	}
}

/// <summary>
/// Inherits IxD but only registers the result of Ixx.c, so an ERP edition fails here with the
/// change-tracking error.
/// </summary>
class IoG : IxD 
, Wl
{
	public void RD(uWB parms)
	{
		parms.AD(Ixx.c(parms));
	}

	public string vS()
	{
		string result = null;
		return result;
	}
}

class Ior : Wl
{
	public void RD(uWB parms)
	{
		parms.AD(Ixx.Ku(parms));
	}

	public string vS()
	{
		string result = "";
		return result;
	}
}

class Ioa : Wl
{
	public void RD(uWB parms)
	{
		parms.AD(Ixx.KW(parms));
	}

	public string vS()
	{
		string result = "";
		return result;
	}
}

class IoD 
: ItW 
, Wl
{
	public void RD(uWB parms)
	{
		U(parms, new Iot());
	}

	public string vS()
	{
		string result = "";
		return result;
	}
}

class IoE 
: IDv 
{
		/// <summary>
		/// Clears the base result once a second partition satisfies hA, stopping the count there.
		/// For example, with three such partitions the loop breaks at the second and an empty
		/// string is returned.
		/// </summary>
		public override string tE(string uri, string table, string node)
		{
			var result = base.tE(uri, table, node);

			if (!vE.qq(result))
			{
				int stringFilterOpCount = 0;
				foreach (uNu partition in this.eak.P())
				{
					if (partition.hA())
					{
						++stringFilterOpCount;
						if (stringFilterOpCount > 1)
						{
							result = "";
							break;
						}	
					}
				}
			}

			return result;
		}

		/// <summary>
		/// For GT, LT, LE and GE comparisons, defers to the base only when one operand is a CQx
		/// whose eak column has an r() value other than 16. The left operand is checked first. A
		/// CtE on either side, a column not found, or code 16 sends the filter to P with uNo_ERRORS
		/// and returns GOTO_NEXT.
		/// </summary>
		protected internal override Pd M(Imm sessid, Imm usr, CQt filt, bool need2, uav<string,string> col2objpath, string odversion)
		{
			if (filt is Ctu)
			{
				Ctu bc = (Ctu) filt;
				if (bc.g() == CEF.CEF_GT || bc.g() == CEF.CEF_LT || bc.g() == CEF.CEF_LE || bc.g() == CEF.CEF_GE)
				{
					uNu prop = null;
					if (bc.P() is CtE || bc.K() is CtE)
					{
						this.P(uNo.uNo_ERRORS, filt);
						return Pd.GOTO_NEXT;
					}
					else if (bc.P() is CQx)
					{
						prop = this.eak.U(((CQx) bc.P()).L());
					}
					else if (bc.K() is CQx)
					{
						prop = this.eak.U(((CQx) bc.K()).L());
					}

					if (prop != null && prop.r() != 16)
					{
						return base.M(sessid, usr, filt, need2, col2objpath, odversion);
					}

					this.P(uNo.uNo_ERRORS, filt);

					return Pd.GOTO_NEXT;
				}
			}

			return base.M(sessid, usr, filt, need2, col2objpath, odversion);
		}

		/// <summary>
		/// Accepts a URL that fails the vE.qq check or has at most 1000 characters. A URL of
		/// exactly 1000 characters passes, and one of 1001 is refused.
		/// </summary>
		protected internal override bool lI(string reqUrl, Ctu filt)
		{
			if (vE.qq(reqUrl) || reqUrl.Length <= 1000)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Appends an eq comparison with the key in single quotes, after vE.xu has been applied to
		/// the key with "%" and "*".
		/// </summary>
		protected internal override string lZ(string f_url, string key)
		{
			string app_url = f_url + " eq '" + vE.xu(key, "%", "*") + "'";
			return app_url;
		}
}

class IoQ : IDP
{
	/// <summary>
	/// Installs IoE as ebi for the two finops editions before base.bq runs, so the base setup works
	/// with the restricted filter handling.
	/// </summary>
	protected internal override void bq()
	{
		if (Iot.g(this.bzc))
		{
			this.ebi = new IoE();
		}
		base.bq();
	}
}

class Iot 
: ItK 
{
		/// <summary>
		/// After the base setup, rejects EnableChangeTracking and requires Itt.T for
		/// finopsonpremise. It also appends cross-company=true to CustomURLParams: an existing
		/// "a=1" becomes "a=1&amp;cross-company=true", and a missing value becomes
		/// "cross-company=true".
		/// </summary>
		public override void kC(uWB parms, ICF con)
		{
			base.kC(parms, con);
			Dv properties = (Dv) parms.Aj("connection");
			if (vE.pl(properties.ER("EnableChangeTracking"), false))
            {
				throw IxB.P("500", "The change tracking feature is only supported for the CRM editions. Set 'EnableChangeTracking' to false to continue.");
            }
			if (vE.pl(properties.ER("CrossCompany"), false))
			{
				CxH query = (CxH) parms.Aj("query");
				bool isCommand = true;
				if (query != null)
				{
					// An update, delete, requery or insert whose checked sub-part is non-null is
					// not treated as a command, so no cross-company parameter is added. A null
					// query counts as a command.
					if ((query.r() == CHN.CHN_UPDATE && query.a().g() != null) ||
						(query.r() == CHN.CHN_DELETE && query.z().g() != null) ||
						(query.r() == CHN.CHN_REQUERY && query.KP().K() != null) ||
						(query.r() == CHN.CHN_INSERT && query.o().x() != null)
						)
					{
						isCommand = false;
					}
				}

				if (isCommand)
				{
					string customUrlParamStr = properties.ER("CustomURLParams");
					con.lq("CustomURLParams", customUrlParamStr == null ? "cross-company=true" : customUrlParamStr + "&cross-company=true");
				}
			}

			if (vE.pb("finopsonpremise", Ixo.P(parms)) && vE.qq(Itt.T))
			{	
				throw new Fa("500", "The ADFS Server must also be specified when connecting to FinOpsOnPremise edition!");
			}

			con.OR("");
			con.OR("user");
			con.OR("Password");
		}

		public override string bM() 
		{
			return "YOUR_CLIENT_ID";
		}

		public override string bh() 
		{
			return "YOUR_CLIENT_SECRET";
		}

		public override string tv(string hpt, string hpv, Dv properties)
		{
			string result;
			if (vE.pb("HumanResources", Ixo.U(properties)))
			{
				if (!(hpt.ToLower().Contains("namespaces") && hpt.Length >= hpt.ToLower().IndexOf("namespaces") + 15))
				{
					throw new Fa("500", "For Edition HumanResources, OrganizationUrl should be like: https://{cluster}.hr.talent.dynamics.com/namespaces/{namespace_guid}/");
				}
			}
			else if (vE.pb("commerce", Ixo.U(properties)))
			{
				hpt = vE.pD(hpt, true);
				result = hpt + (hpt.EndsWith("/")? "":"/") + "Commerce";
				return result;
			}
			else
			{
				hpt = vE.pD(hpt, true);
			}
		
			if (vE.pb("finopsonpremise", Ixo.U(properties)))
            {
				result = hpt + (hpt.EndsWith("/") ? "" : "/") + "namespaces/AXSF/data/";
			}
			else
            {
				result = hpt + (hpt.EndsWith("/") ? "" : "/") + "data/";
			}      
			return result;
		}

	    /// <summary>
	    /// Gives the query suffix that the by() overrides in Ioo, IoH and IoK return, or "" when
	    /// CrossCompany is not set.
	    /// </summary>
	    public static string s(Dv properties)
	    {
		    string crossCompanyStr = vE.pl(properties.ER("CrossCompany"), false) ? "?cross-company=true" : "";
		    return crossCompanyStr;
	    }

	    /// <summary>
	    /// True only for finopsonpremise or finopsonline, compared against the raw Edition value.
	    /// Any exception while reading the property yields false.
	    /// </summary>
	    public static bool g(Dv cp)
	    {
		    bool result = false;
		    try
		    {
			    result = vE.pN(new string[] { "finopsonpremise", "finopsonline" }, cp.ER("Edition"));
		    }
		    catch (System.Exception ex)
		    {
		    }

		    return result;
	    }
}

class Iox 
: IxN 
, Wl
{
	public void RD(uWB parms)
	{
		this.c(parms, new Iot());
	}

	public string vS()
	{
		string result = "";
		return result;
	}
}

class Ioo : IxC 
, Wl
{
	public void RD(uWB parms)
	{
		this.K(parms, new Iot());
	}

	protected internal override string by()
	{
		string csurlstuff = Iot.s(this.dxa);
		return csurlstuff;
	}
}

class IoH : Ixu
, Wl
{
	public void RD(uWB parms)
	{
		this.x(parms, new Iot());
	}

	protected internal override string by()
	{
		string csurlstuff = Iot.s(this.dxa);
		return csurlstuff;
	}
}

class IoB : IaP
, Wl
{
	public void RD(uWB parms)
	{
		base.nO(parms);
		this.dwv = true;
		this.dwx = true;
		this.dym = true;
		// Picks IoE for the finops editions and IDv for the rest, and passes the same flag to Br.
		// Then two separate Iot instances run kC on dws and produce dxb before P(parms).
		this.D = Iot.g(this.dxa) ? new IoE() : new IDv();
		this.D.Br(Iot.g(this.dxa));
		new Iot().kC(parms, this.dws);
		this.dxb = new Iot().e(parms);
		this.P(parms);
	}

	/// <summary>
	/// Does nothing without a connection. For each statement flagged UpdateDateTime whose value in
	/// con passes the vE.qq test, it stores back the part before the last 'T'. For example,
	/// "abcTdef" becomes "abc".
	/// </summary>
	protected internal override void lu(WW statements, ICF con)
	{
		if (con == null)
		{
			return;
		}

		for (int i = 0; i < ((Kr<uNu>) statements).P(); i++)
		{
			uNu statement = statements.B(i);
			if (vE.pl(statement.kb("UpdateDateTime"), false))
			{
				string name = statement.c();
				string value = con.OC(name);
				if (!vE.qq(value))
				{
					value = ImN.H(value, 0, value.LastIndexOf('T'));
					con.lq(name, value);
				}
			}
		}
	}

	public string vS()
	{
		string result = "";
		return result;
	}
}

class IoK : IxS
, Wl
{
	public void RD(uWB parms)
	{
		this.o(parms, new Iot());
	}

	protected internal override string by()
	{
		string csurlstuff = Iot.s(this.dxa);
		return csurlstuff;
	}
}

class IoW : Ixl
, Wl
{
	public void RD(uWB parms)
	{
		this.P(parms, new Iot());
	}

	public string vS()
	{
		string result = "";
		return result;
	}
}

class Ioz 
	: Ixv 
	, Wl
	{
		public void RD(uWB parms)
		{
            // Reads useetags from the connection before P runs the setup with Iot.
            this.t = ((oC) parms.Aj("connection")).pu("useetags", true);
			this.P(parms, new Iot());
		}
	}

class IHN 
: IxP 
, Wl
{
	public void RD(uWB parms)
	{
		this.P(parms, new Iot());
	}

	public string vS()
	{
		string result = "";
		return result;
	}
}

class IHC : IxJ 
			, Wl
		{
			public void RD(uWB parms)
			{
				this.P(parms, new Iot());
			}

			public string vS()
			{
				string result = "";
				return result;
			}
		}

class IHu : IxG 
		, Wl
	{
		public void RD(uWB parms)
		{
			this.U(parms, new Iot());
		}

		public string vS()
		{
			string result = "";
			return result;
		}
	}

class IHI : Ixr
, Wl
{
	public void RD(uWB parms)
	{
		this.s(parms, new Iot());
	}
}

class IHm : Ixa 
, Wl
{
	public void RD(uWB parms)
	{
		this.V(parms, new Iot());
	}
}

class IHS : IxE
, Wl
{
	public void RD(uWB parms)
	{
		this.V(parms, new Iot());
	}

	public string vS()
	{
		string result = "";
		return result;
	}
}

class IHY 
: IxQ 
, Wl
{
	public void RD(uWB parms)
	{
		this.e(parms, new Iot());
	}

	public string vS()
	{
		string result = "";
		return result;
	}
}

class IHF : ItW 
, Wl
{
	public void RD(uWB parms)
	{
		this.U(parms, new IHl());
	}

	public string vS()
	{
		string result = "";
		return result;
	}
}

class IHl : ItK
{
		public override string bM()
		{
			return "YOUR_CLIENT_ID";
		}

		public override string bh()
		{
			return "YOUR_CLIENT_SECRET";
		}

		/// <summary>
		/// After the base setup, adds a MSCRM.SuppressDuplicateDetection header with the value
		/// "false" only when AllowDuplicateRecords is explicitly false. AllowDuplicateRecords is
		/// read with true as the second argument.
		/// </summary>
		public override void kC(uWB parms, ICF con)
		{
			base.kC(parms, con);
			con.OR("");
			con.OR("user");
			con.OR("Password");
			oC conx = (oC) parms.Aj("connection");
			bool allowDuplicateRecords = vE.pl(conx.ER("AllowDuplicateRecords"), true);
			if (!allowDuplicateRecords)
			{
				con.lq("header:name", "MSCRM.SuppressDuplicateDetection");
				con.lq("header:value", "false");
			}
		}

		public override string tv(string url, string version, Dv properties)
		{
			string result;
			if (vE.qq(version))
			{
				version = "9.0";
			}

			url = vE.pD(url, true);

			result = url + (!url.EndsWith("/")? "/":"") + "api/data/v" + version + "/";
			return result;
		}

		public static bool P(uWB parms) 
		{
			bool chg = ((oC) parms.Aj("connection")).pu("EnableChangeTracking", false);
			return chg;
		}

		/// <summary>
		/// Requires both the EnableChangeTracking property and a positive answer from K for the
		/// object type.
		/// </summary>
		public static bool P(oC oConn, string objectType)
		{
			bool result = oConn.pu("EnableChangeTracking", false) && K(oConn, objectType);
			return result;
		}

		/// <summary>
		/// Returns false when Hl.P gives null or throws any exception. Otherwise the result depends
		/// on the response value read with an empty key.
		/// </summary>
		public static bool K(oC oConn, string objectType)
		{
			try
			{
				uCl response = Hl.P(oConn, oConn.Eh(), oConn.ES(), objectType, true, false);
				return response != null && vE.pl(response.kb(""), false);
			}
			catch (System.Exception ex)
			{
				return false;
			}
		}

		/// <summary>
		/// True only for an equality filter whose left side is a Ctt naming a column that is called
		/// "deltatoken" and flagged IsPseudoColumn. An Fa raised during the lookup gives false,
		/// while other exception types propagate.
		/// </summary>
		public static bool P(oC oConn, CQz whereClause, string objectType)
		{
			try
			{
				if (whereClause is Ctu && ((Ctu) whereClause).g() == CEF.CEF_EQ && ((Ctu) whereClause).P() is Ctt)
				{
					Ctt colRef = (Ctt) ((Ctu) whereClause).P();
					uNu col = Hl.T(oConn, objectType).U(colRef.L());
					return vE.pb(col.c(), "deltatoken") && vE.pl(col.kb("IsPseudoColumn"), false);
				}
			}
			catch (Fa ex)
			{
			}

			return false;
		}
}
}
