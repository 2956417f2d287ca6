/*
 * Builds the pieces of a web service request. Connection settings and a cached security token are
 * copied into a property set. A record operation wraps the record name and body in an element
 * named after the method. A criteria builder turns an SQL-style WHERE clause into the service's
 * criteria XML. DynamicsGPRequestBase.Initialize passes the connection through
 * DynamicsGPConnectionHelper, which may fetch a new token and store it back on the connection for
 * later calls. The criteria builder needs SetEntityName and SetColumns, and optionally SetKey,
 * before Build; GetCriteria then returns the text.
 */
using System;
using System.Text;
using System.Data.Common;

namespace dpp230u
{
	internal sealed class PSha1KeyDerivation
	{
		private byte[] secret;

		public PSha1KeyDerivation(byte[] secret)
		{
			this.secret = secret;
		}

		/// <summary>
		/// Each call builds a new generator from the stored secret, so calls never share stream
		/// state and offset always counts bytes from the very start of the stream.
		/// </summary>
		public byte[] DeriveKey(byte[] label, byte[] nonce, int keySizeBits, int offset)
		{
			PSha1KeyGenerator generator = new PSha1KeyGenerator(this.secret, label, nonce);
			byte[] result = generator.GetBytes(keySizeBits, offset);
			return result;
		}
	}
	
	internal class DynamicsGPRecordOperation : Bnn, ma
	{
		private string recordName;

		private string methodName;

		private static string requestTemplate = "<{0} xmlns=\"http://schemas.microsoft.com/dynamics/gp/2010/01\" xmlns:b=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.GP\" xmlns:c=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Common\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\" >\n{1}\n{2}\n{3}\n</{0}>";

        #region Methods

        public string ut()
		{
			string result = null;
			return result;
		}

		/// <summary>
		/// Reads the record and method names from the context and rejects a record name that fails
		/// the YW.AW check. It runs this.m(c), then picks one handler by query type: DELETE runs B,
		/// INSERT runs U, UPDATE_NO_PARAMETERS_LIST runs g, and PROCEDURE or SELECT runs m(); any
		/// other type runs none of them. IL runs after the chosen handler returns.
		/// </summary>
		public void La(dms c)
		{
			this.recordName = c.NG("record");
			this.methodName = c.NG("method");
			if (YW.AW(this.recordName))
			{
				throw new an("Record is null or empty.");
			}
			this.m(c);
			GTh query = (GTh)c.Nr("QUERY");
			GXz queryType = query.i();
			if (queryType == GXz.DELETE)
			{
				this.B();
			}
			else
			{
				if (queryType == GXz.INSERT)
				{
					this.U();
				}
				else
				{
					if (queryType == GXz.UPDATE_NO_PARAMETERS_LIST)
					{
						this.g();
					}
					else
					{
						if (queryType == GXz.PROCEDURE || queryType == GXz.SELECT)
						{
							this.m();
						}
					}
				}
			}
			this.IL();
		}
        /// <summary>
        /// Fills requestTemplate: the method name becomes both the opening and closing tag of the
        /// outer element, followed on separate lines by the record name, R() and s; for method "X"
        /// the text starts "&lt;X xmlns=" and ends "&lt;/X&gt;".
        /// </summary>
        protected internal override void IC()
		{
			this.dfr = YW.fJ(DynamicsGPRecordOperation.requestTemplate, new string[]
			{
				this.methodName,
				this.recordName,
				this.R(),
				this.s
			});
		}
        /// <summary>
        /// Reports a fixed outcome of one affected row and success "true", whatever the request
        /// did, then calls Sy on dfo.
        /// </summary>
        protected internal override void IL()
		{
			this.dfo.GD("@affectedrows", "1");
			this.dfo.GD("success", "true");
			this.dfo.Sy();
		}

        #endregion
    }
	
	internal class DynamicsGPConnectionHelper
	{
		/// <summary>
		/// ha.J runs first, then named connection values are copied one by one; values that fail
		/// the YW.AW test are skipped, so this code does not overwrite what properties already
		/// holds under that name. authscheme comes from YW.Qn with the empty-key value and "WSS".
		/// </summary>
		public static void ApplyConnectionProperties(Xd connection, BVp properties)
		{
			ha.J(properties, connection);
			properties.yu("authscheme", YW.Qn(connection.eL(""), "WSS"));
			if (!YW.AW(connection.eL("user")))
			{
				properties.yu("user", connection.eL("user"));
			}
			if (!YW.AW(connection.eL("password")))
			{
				properties.yu("password", connection.eL("password"));
			}
			if (!YW.AW(connection.eL("url")))
			{
				properties.yu("url", connection.eL("url"));
			}
			if (!YW.AW(connection.eL("CompanyId")))
			{
				properties.yu("companyid", connection.eL("CompanyId"));
			}
			// The metadata folder comes from _metadatafolder if set, else Location, else
			// _defaultlocation; only in that last case is _writefilestodisk set to "false".
			if (!YW.AW(connection.eL("_metadatafolder")))
			{
				properties.yu("_metadatafolder", connection.eL("_metadatafolder"));
			}
			else
			{
				if (!YW.AW(connection.eL("Location")))
				{
					properties.yu("_metadatafolder", connection.eL("Location"));
				}
				else
				{
					properties.yu("_metadatafolder", connection.eL("_defaultlocation"));
					properties.yu("_writefilestodisk", "false");
				}
			}
			// This runs after the folder choice, so an explicit _writefilestodisk on the
			// connection replaces the "false" set for the default location.
			if (!YW.AW(connection.eL("_writefilestodisk")))
			{
				properties.yu("_writefilestodisk", connection.eL("_writefilestodisk"));
			}
		}

		/// <summary>
		/// Token values are cached on the connection under underscore keys and reused until expiry;
		/// identifier, entropy, context and token id go into properties, but expires never does.
		/// </summary>
		public static void ApplySecurityToken(dms context, Xd connection, BVp properties)
		{
			string identifier = connection.eL("_identifier");
			string issuerEntropy = connection.eL("_issuerentropy");
			string securityContext = connection.eL("_securitycontext");
			string tokenId = connection.eL("_tokenId");
			string expires = connection.eL("_expires");
			string now = rW.n().Qo("");
			// A refresh happens when no expiry is stored or the current time string sorts after
			// it; CompareTo compares text, not times, so both strings need the same sortable
			// layout for this to order correctly.
			if (YW.AW(expires) || now.CompareTo(expires) > 0)
			{
				// Only the first returned property set is read. Its values are written back to the
				// connection, so later calls on that connection skip the request until the new
				// expiry passes.
				BVp[] tokens = ((dmC)context).Gr(new Bns(), properties);
				identifier = tokens[0].Nw("identifier");
				issuerEntropy = tokens[0].Nw("issuerentropy");
				securityContext = tokens[0].Nw("securitycontext");
				tokenId = tokens[0].Nw("tokenid");
				expires = tokens[0].Nw("expires");
				connection.Qa("_identifier", identifier);
				connection.Qa("_issuerentropy", issuerEntropy);
				connection.Qa("_securitycontext", securityContext);
				connection.Qa("_tokenId", tokenId);
				connection.Qa("_expires", expires);
			}
			properties.yu("identifier", identifier);
			properties.yu("issuerentropy", issuerEntropy);
			properties.yu("securitycontext", securityContext);
			properties.yu("tokenId", tokenId);
		}
	}
	
	internal class DynamicsGPRequestBase
	{
		protected internal dms context;
		
		protected internal BVp properties;
		
		protected internal Xd connection;
		
		protected internal GTh query;
		
		public static string[] PagingColumns = new string[]
		{
			"PagingColumn"
		};
        protected internal string LoginAction = "dynamicsgpLogin";

		protected internal string GetRecordListAction = "dynamicsgpGetRecordList";

		protected internal string GetRecordByKeyAction = "dynamicsgpGetRecordByKey";

		protected internal string DeleteRecordAction = "dynamicsgpDeleteRecord";

		protected internal string CreateRecordAction = "dynamicsgpCreateRecord";

		protected internal string UpdateRecordAction = "dynamicsgpUpdateRecord";

		protected internal string GetTableColumnsAction = "dynamicsgpadoGetTableColumns";

		protected internal static string GetByKeyResponseStart = "<Get{0}ByKeyResponse xmlns=\"http://schemas.microsoft.com/dynamics/gp/2010/01\"><Get{0}ByKeyResult xmlns:a=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.GP\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">";
		
		protected internal static string GetByKeyResponseEnd = "</Get{0}ByKeyResult></Get{0}ByKeyResponse>";
		
		protected internal static string RecordTemplate = "<{0} xmlns:a=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.GP\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n{1}</{0}>";

        #region Methods
        /// <summary>
        /// Order matters: properties, connection and query must be set before the helper copies
        /// connection values. The token step reads the auth scheme from the connection's empty key,
        /// not from properties, and runs for every scheme the YW.QK test does not match against
        /// "NEGOTIATE".
        /// </summary>
        protected internal void Initialize(dms context)
		{
			this.context = context;
			this.properties = context.SG();
			YW.GU(context.SC(), this.properties, false);
			this.connection = (Xd)context.Nr("connection");
			this.query = (GTh)context.Nr("query");
			DynamicsGPConnectionHelper.ApplyConnectionProperties(this.connection, this.properties);
			string authScheme = this.connection.eL("");
			if (!YW.QK(authScheme, "NEGOTIATE"))
			{
				DynamicsGPConnectionHelper.ApplySecurityToken(context, this.connection, this.properties);
			}
		}
		protected internal static string GetServiceRoot(string url)
		{
			if (url.LastIndexOf('/') > 8)
			{
				string path = Bdz.V(url, 8);
				path = Bdz.V(path, path.IndexOf('/'));
				url = Bdz.X(url, 0, url.IndexOf(path));
			}
			string result = url;
			return result;
		}
		
		/// <summary>
		/// Company and Currency always get "&lt;context/&gt;". For other entities, each non-empty
		/// culture, currency type, company, role key and on-behalf-of value adds a BnE fragment in
		/// that fixed order, and the whole is wrapped with BnE.C; with none set the result is also
		/// "&lt;context/&gt;".
		/// </summary>
		protected internal static string BuildContext(Xd connection, string entityName)
		{
			StringBuilder stringBuilder = new StringBuilder();
			string result;
			if (!entityName.Equals("Company") && !entityName.Equals("Currency"))
			{
				if (!YW.AW(connection.eL("culture")))
				{
					stringBuilder.Append(string.Format(BnE.f, connection.eL("culture")));
				}
				if (!YW.AW(connection.eL("CurrencyType")))
				{
					stringBuilder.Append(string.Format(BnE.J, connection.eL("CurrencyType")));
				}
				if (!YW.AW(connection.eL("CompanyId")))
				{
					stringBuilder.Append(string.Format(BnE.q, connection.eL("CompanyId")));
				}
				if (!YW.AW(connection.eL("RoleKey")))
				{
					stringBuilder.Append(string.Format(BnE.h, connection.eL("RoleKey")));
				}
				if (!YW.AW(connection.eL("WorkOnBehalfOf")))
				{
					stringBuilder.Append(string.Format(BnE.K, connection.eL("WorkOnBehalfOf")));
				}
			}
			if (stringBuilder.Length > 0)
			{
				result = string.Format(BnE.C, stringBuilder.ToString());
			}
			else
			{
				result = "<context/>";
			}
			return result;
		}
        #endregion
	}
	
	internal partial class DynamicsGPCriteriaBuilder
	{
		internal sealed class Operand
		{
			public string Value = "";
			
			/// <summary>
			/// Stays NOTHING for literal types ToValueOperand does not map.
			/// </summary>
			public fL Kind = fL.NOTHING;
		}
		
		/// <summary>
		/// Each field holds one ready-made XML line or stays empty. FormatCriteria joins them in
		/// the order Like, EqualValue, NotEqualValue, From, GreaterThan, LessThan, To, so one field
		/// can carry several bounds, but a second comparison of the same kind on the same field
		/// replaces the first.
		/// </summary>
		internal sealed class Restriction
		{
			public string Like = "";
			
			public string EqualValue = "";
			
			public string NotEqualValue = "";
			
			public string From = "";
			
			public string GreaterThan = "";
			
			public string LessThan = "";
			
			public string To = "";
		}

		private string criteria = "";
		
		private string entityName = "";
		
		private string keyName = "";
		
		private string keyValue = "";
		
		private string keyElement = "";
		
		private mJ columnMap = null;
		
		private rW dateParser = new rW();

		public void Build(GTz statement)
		{
			this.BuildCriteria(statement);
		}
		public string GetCriteria()
		{
			string result = this.criteria;
			return result;
		}
		public void SetEntityName(string entityName)
		{
			this.entityName = entityName;
		}
		/// <summary>
		/// An empty keyValue leaves any earlier value and element in place. Otherwise the text is
		/// expected to split on "|||" into at least two parts: the value and the element name
		/// wrapped around it in the key restriction.
		/// </summary>
		public void SetKey(string keyName, string keyValue)
		{
			this.keyName = keyName;
			if (!YW.AW(keyValue))
			{
				string[] parts = YW.FN(keyValue, true, "|||");
				this.keyValue = parts[0];
				this.keyElement = parts[1];
			}
		}
		/// <summary>
		/// Follows the N chain from the given node and returns the first Bnd with children whose F
		/// is not exactly "Criteria". The test is case-sensitive, so the starting "criteria" child
		/// itself can match; the result is null when the chain runs out.
		/// </summary>
		private Bnd FindCriteriaNode(BnG node)
		{
			Bnd result = null;
			if (!node.F.Equals("Criteria") && node is Bnd && ((Bnd)node).G.V() > 0)
			{
				result = (Bnd)node;
			}
			else
			{
				if (node.N != null)
				{
					result = this.FindCriteriaNode(node.N);
				}
			}
			return result;
		}

		public void SetColumns(GzG[] columns)
		{
			this.columnMap = new mJ(columns);
		}

        /// <summary>
        /// The schema key joins the namespace with "Get", the entity name and "List", so entity
        /// "Customer" gives ".../2010/01:GetCustomerList". Without that entry or a criteria node no
        /// fields are known, no restriction survives, and the result is the bare criteria shell.
        /// SetColumns must have run first, since columnMap is read unconditionally.
        /// </summary>
        private void BuildCriteria(GTz statement)
		{
			Bnd criteriaNode = null;
			dna<string, BnG> schema = BnX.F();
			if (schema.ContainsKey("http://schemas.microsoft.com/dynamics/gp/2010/01:Get" + this.entityName + "List"))
            {
				BnG listNode = schema.l("http://schemas.microsoft.com/dynamics/gp/2010/01:Get" + this.entityName + "List");
				if (listNode is Bnd)
				{
					foreach (BnG child in ((Bnd)listNode).G)
					{
						if (child.F.Equals("criteria"))
						{
							criteriaNode = this.FindCriteriaNode(child);
							break;
                        }
					}
				}
			}
			dna<string, BnG> criteriaFields = new dna<string, BnG>();
			if (criteriaNode != null)
			{
				foreach (BnG field in criteriaNode.G)
				{
					// Fields whose type ends in "boolean" are left out, so conditions on them are
					// dropped; keys are lowercased so lookups ignore case.
					if (!field.des.EndsWith("boolean"))
                    {
						criteriaFields.H(field.F.ToLower(), field);
					}
				}
			}
			dna<string, DynamicsGPCriteriaBuilder.Restriction> restrictions = new dna<string, DynamicsGPCriteriaBuilder.Restriction>();
			if (statement.oa() != null && criteriaNode != null)
			{
				this.AddRestrictions(statement, restrictions, (GOF)statement.oa(), criteriaFields);
			}
			// When a key value is set and its column maps to a known criteria field, a GreaterThan
			// bound is added. A leading "key" is stripped from the key column name, so "KeyNumber"
			// becomes "number". The bound replaces any GreaterThan from the WHERE clause under
			// that name, and it only reaches the output if that name matches a criteria field.
			string criteriaName = this.columnMap.Ka(this.keyName, "CRITERIANAME");
			if (!YW.AW(this.keyValue) && !YW.AW(criteriaName) && criteriaFields.ContainsKey(criteriaName.ToLower()))
            {
				DynamicsGPCriteriaBuilder.Restriction restriction = null;
				string keyField = this.keyName;
				if (keyField.ToLower().StartsWith("key") && keyField.Length > 3)
				{
					keyField = Bdz.V(keyField, 3);
				}
				if (restrictions.ContainsKey(keyField.ToLower()))
				{
					restriction = restrictions.l(keyField.ToLower());
				}
				else
				{
					restriction = new DynamicsGPCriteriaBuilder.Restriction();
				}
                restriction.GreaterThan = "  <b:" + this.keyElement + ">" + this.keyValue + "</b:" + this.keyElement + ">\r\n";
				restrictions.H(keyField.ToLower(), restriction);
			}
			this.criteria = this.FormatCriteria(restrictions, criteriaNode);
		}
		/// <summary>
		/// Only AND nodes are descended; an OR or other logical node is skipped with all its
		/// children, so those conditions never narrow the request. A comparison counts only between
		/// a column and a literal. With the literal on the left, only the six equality and ordering
		/// operators are accepted, and the operator passes through ReverseOperator.
		/// </summary>
		private void AddRestrictions(GTz statement, dna<string, DynamicsGPCriteriaBuilder.Restriction> restrictions, GOF condition, dna<string, BnG> fields)
		{
			if (condition is GOz)
			{
				GOz logical = (GOz)condition;
				GTB logicalOperator = logical.A();
				if (logicalOperator == GTB.AND)
				{
					this.AddRestrictions(statement, restrictions, logical.U(), fields);
					this.AddRestrictions(statement, restrictions, logical.H(), fields);
				}
			}
			else
			{
				if (condition is GFG)
				{
					bool supported = true;
					GFG comparison = (GFG)condition;
					DynamicsGPCriteriaBuilder.Operand left = new DynamicsGPCriteriaBuilder.Operand();
					DynamicsGPCriteriaBuilder.Operand right = new DynamicsGPCriteriaBuilder.Operand();
					GEp op = comparison.Y();
					if (comparison.q() is GFF && comparison.W() is GXs)
					{
						left = this.ToColumnOperand((GFF)comparison.q());
						right = this.ToValueOperand((GXs)comparison.W());
					}
                    else if (comparison.q() is GXs && comparison.W() is GFF && (op == GEp.GREATER_THAN || op == GEp.GREATER_THAN_OR_EQUALS || op == GEp.LESS_THAN || op == GEp.LESS_THAN_OR_EQUALS || op == GEp.EQUALS || op == GEp.NOT_EQUAL))
					{
						left = this.ToColumnOperand((GFF)comparison.W());
						right = this.ToValueOperand((GXs)comparison.q());
						op = this.ReverseOperator(op);
					}
					else
					{
						supported = false;
					}
					// A paging column comes back with Kind LOGICAL, so a condition on it is never
					// sent as criteria.
					if (left.Kind == fL.LOGICAL)
					{
						supported = false;
					}
					string criteriaName = "";
					if (supported)
					{
						// The column must map to a CRITERIANAME in columnMap that exists among the
						// schema fields; otherwise the condition is left out without error.
						criteriaName = this.columnMap.Ka(left.Value, "CRITERIANAME");
						if (YW.AW(criteriaName) || !fields.ContainsKey(criteriaName.ToLower()))
						{
							supported = false;
						}
					}
					if (supported)
					{
						criteriaName = criteriaName.ToLower();
						BnG field = fields.l(criteriaName);
						DynamicsGPCriteriaBuilder.Restriction restriction = null;
						if (restrictions.ContainsKey(criteriaName))
						{
							restriction = restrictions.l(criteriaName);
						}
						else
						{
							restriction = new DynamicsGPCriteriaBuilder.Restriction();
						}
						// For dateTime fields the literal is rewritten by FormatDate before it is
						// stored.
						if (field.des.EndsWith("dateTime"))
						{
							this.SetRestriction(op, this.FormatDate(right.Value), restriction);
						}
						else
						{
							this.SetRestriction(op, right.Value, restriction);
						}
						restrictions.H(criteriaName, restriction);
					}
				}
			}
		}

		/// <summary>
		/// Output follows the schema's field order, not the query's, and restrictions whose name
		/// matches no schema field are dropped. Each emitted field wraps its joined parts in an
		/// element named after the field; with no restrictions, only the three nil elements remain
		/// inside criteria.
		/// </summary>
		private string FormatCriteria(dna<string, DynamicsGPCriteriaBuilder.Restriction> restrictions, Bnd criteriaNode)
		{
			StringBuilder stringBuilder = new StringBuilder();
			if (criteriaNode != null)
			{
				foreach (BnG field in criteriaNode.G)
				{
					if (restrictions.ContainsKey(field.F.ToLower()))
                    {
						DynamicsGPCriteriaBuilder.Restriction restriction = restrictions.l(field.F.ToLower());
						string value = "    <a:" + field.F + " xmlns:b=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Common\">\r\n" + restriction.Like + restriction.EqualValue + restriction.NotEqualValue + restriction.From + restriction.GreaterThan + restriction.LessThan + restriction.To + "    </a:" + field.F + ">\r\n";
                        stringBuilder.Append(value);
					}
				}
			}
			string result = string.Format("<criteria xmlns:a=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.GP\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n  <columns i:nil=\"true\" xmlns=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Common\" xmlns:b=\"http://schemas.microsoft.com/2003/10/Serialization/Arrays\"/>\n  <convertToUpperCaseRestriction i:nil=\"true\" xmlns=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Common\"/>\n  <restrictions i:nil=\"true\" xmlns=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Common\"/>\n{0}</criteria>", stringBuilder.ToString());
			return result;
		}

		/// <summary>
		/// Parses the literal with dateParser and writes it as year-month-day, a literal 'T', then
		/// 24-hour time to the second, with no fraction or offset.
		/// </summary>
		private string FormatDate(string value)
		{
			string text = this.dateParser.d(value, false, true).Qo("yyyy-MM-dd'T'HH:mm:ss");
			return text;
		}
		/// <summary>
		/// The value is XML-escaped first, so "A&amp;B" becomes "A&amp;amp;B". IS is treated like
		/// EQUALS and IS_NOT like NOT_EQUAL; operators not listed leave the restriction unchanged,
		/// though AddRestrictions still stores it.
		/// </summary>
		private void SetRestriction(GEp op, string value, DynamicsGPCriteriaBuilder.Restriction restriction)
		{
			value = System.Security.SecurityElement.Escape(value);
			if (op == GEp.EQUALS || op == GEp.IS)
			{
				restriction.EqualValue = "    <b:EqualValue>" + value + "</b:EqualValue>\r\n";
			}
			else
			{
				if (op == GEp.NOT_EQUAL || op == GEp.IS_NOT)
				{
					restriction.NotEqualValue = "    <b:NotEqualValue>" + value + "</b:NotEqualValue>\r\n";
				}
				else
				{
					if (op == GEp.GREATER_THAN)
					{
						restriction.GreaterThan = "    <b:GreaterThan>" + value + "</b:GreaterThan>\r\n";
					}
					else
					{
						if (op == GEp.LESS_THAN)
						{
							restriction.LessThan = "    <b:LessThan>" + value + "</b:LessThan>\r\n";
						}
						else
						{
							if (op == GEp.GREATER_THAN_OR_EQUALS)
							{
								restriction.From = "    <b:From>" + value + "</b:From>\r\n";
							}
							else
							{
								if (op == GEp.LESS_THAN_OR_EQUALS)
								{
									restriction.To = "    <b:To>" + value + "</b:To>\r\n";
								}
								else
								{
									if (op == GEp.LIKE)
									{
										restriction.Like = "    <b:Like>" + value + "</b:Like>\r\n";
									}
								}
							}
						}
					}
				}
			}
		}
        /// <summary>
        /// EQUALS, NOT_EQUAL and any operator not listed come back unchanged.
        /// </summary>
        private GEp ReverseOperator(GEp op)
		{
			GEp result;
			if (op == GEp.GREATER_THAN)
			{
				op = GEp.LESS_THAN_OR_EQUALS;
			}
			else
			{
				if (op == GEp.GREATER_THAN_OR_EQUALS)
				{
					op = GEp.LESS_THAN;
				}
				else
				{
					if (op == GEp.LESS_THAN)
					{
						op = GEp.GREATER_THAN_OR_EQUALS;
					}
					else
					{
						if (op == GEp.LESS_THAN_OR_EQUALS)
						{
							op = GEp.GREATER_THAN;
						}
					}
				}
			}
			result = op;
			return result;
		}

		private DynamicsGPCriteriaBuilder.Operand ToColumnOperand(GFF column)
		{
			DynamicsGPCriteriaBuilder.Operand operand = new DynamicsGPCriteriaBuilder.Operand();
			operand.Kind = fL.COLUMN;
			operand.Value = column.i();
			if (this.IsPagingColumn(column.i()))
			{
				operand.Kind = fL.LOGICAL;
			}
			return operand;
		}

		private DynamicsGPCriteriaBuilder.Operand ToValueOperand(GXs literal)
		{
			DynamicsGPCriteriaBuilder.Operand operand = new DynamicsGPCriteriaBuilder.Operand();
			GXh value = literal.oz();
			if (value.F() == GXC.STRING_VALUE)
			{
				operand.Kind = fL.STRING;
			}
			else
			{
				if (value.F() == GXC.DECIMAL_VALUE)
				{
					operand.Kind = fL.DECIMAL;
				}
				else
				{
					if (value.F() == GXC.INTEGER_VALUE)
					{
						operand.Kind = fL.INTEGER;
					}
				}
			}
			// A NULL literal then gets Kind NULL and an empty Value, whatever H(null) returned.
			operand.Value = value.H(null);
			if (value.F() == GXC.NULL_VALUE)
			{
				operand.Kind = fL.NULL;
				operand.Value = "";
			}
			return operand;
		}

		/// <summary>
		/// Matches against DynamicsGPRequestBase.PagingColumns with the YW.QK test; a null list
		/// means no column counts as paging.
		/// </summary>
		private bool IsPagingColumn(string columnName)
		{
			bool result = false;
			for (int i = 0; DynamicsGPRequestBase.PagingColumns != null && i < DynamicsGPRequestBase.PagingColumns.Length; i++)
			{
				if (YW.QK(columnName, DynamicsGPRequestBase.PagingColumns[i]))
				{
					result = true;
					break;
				}
			}
			return result;
		}
    }
}
