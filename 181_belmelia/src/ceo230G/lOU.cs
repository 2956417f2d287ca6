/*
 * Builds an in-memory schema model (lct with lOl schemas, entity types, sets, associations,
 * operations) from an OData $metadata document that arrives as character chunks. bP hands each
 * chunk to the PfJ held in F, which is given this instance in the constructor; P and S receive
 * element names, keep elementPath in step and fill the model through the current* fields. Any
 * exception in P or S is stored in error rather than thrown, and NS, called after the input is
 * done, throws it or links the parts that could only be resolved once everything was read. NS also
 * stores the detected version and capability flags in a static cache keyed by service URL, which
 * the static I, K, T and v methods read.
 */
using System;
using System.IO;
using System.Data.Odbc;

using EvdeFen.ODBCm;

namespace ceo230G
{
	/// <summary>
	/// Reads an OData $metadata document into a schema model.
	/// </summary>
	internal class lOU : lcb, lcH, Pf
	{
		#region Fields

		/// <summary>
		/// Created in the constructor and given this instance via F.y; bP forwards characters to it
		/// and P reads attribute values from it with F.yt, F.j, F.l and F.w.
		/// </summary>
		internal PfJ F = null;

		/// <summary>
		/// Slash-joined chain of open element names with prefixes removed, such as
		/// "/Edmx/DataServices/Schema"; P appends a segment and S removes the last one, so the two
		/// must be called in matched pairs.
		/// </summary>
		private string elementPath = "";
		/// <summary>
		/// Set through X; when false, P skips keys, properties, annotations, navigation properties
		/// and complex or enum types, and NS skips the pending-type pass.
		/// </summary>
		private bool readProperties;
		/// <summary>
		/// Last value passed to aL; S compares it when closing EnumMember, String and
		/// transformation elements.
		/// </summary>
		private string text = "";
		/// <summary>
		/// Properties whose non-Edm type was not yet in the current schema's l table when read; NS
		/// resolves them after the whole document is parsed.
		/// </summary>
		private llP pendingTypes = new llP();

		/// <summary>
		/// First failure: an exception caught in P or S, or the format error from bP; once set, bP
		/// and P stop doing work and NS throws it.
		/// </summary>
		private Exception error = null;
		/// <summary>
		/// The current* fields point at the most recently opened container element; child elements
		/// read later attach to whatever they hold at that time.
		/// </summary>
		private lcd currentAssociation = null;
		private lcw currentEntityType = null;
		private lcY currentComplexType = null;
		private lOl currentSchema = null;
		private lct metadata = null;
		private string serviceUrl = null;
		/// <summary>
		/// Defaults to XML so parsing works when Yt is never called.
		/// </summary>
		private string format = "XML";
		/// <summary>
		/// Aggregation flags gathered from EntityContainer annotations in P and S; NS stores this
		/// object in capabilityCache for the service URL.
		/// </summary>
		private lOq capabilities = new lOq();
		/// <summary>
		/// Derived entity types whose BaseType had not been read yet, keyed by the BaseType text as
		/// written; P drains an entry when the matching base type appears.
		/// </summary>
		private dbw<string, lla<lcw>> pendingDerivedTypes = new dbw<string, lla<lcw>>();
		/// <summary>
		/// True between a PropertyValue whose Property is "Transformations" and its closing tag; S
		/// uses it to read the listed transformation names.
		/// </summary>
		private bool inTransformations = false;
		private bool getAnnotations = false;
		private bool getFunctions = false;

		/// <summary>
		/// Static and shared by all instances; P copies any Property attribute whose lowercased
		/// name is not in this list into the property's esx table.
		/// </summary>
		private static lla<string> knownAttributes = new lla<string>();
		/// <summary>
		/// Static, keyed by the service URL with a trailing slash; NS adds an entry under a lock on
		/// this object and the static readers look it up.
		/// </summary>
		private static dbw<string, lOq> capabilityCache = new dbw<string, lOq>();

		#endregion

		#region Constructors

		/// <summary>
		/// Stores the settings in eqz, where NS later reads "sortcolumns", and prepares the parser
		/// F so bP can be called right after construction.
		/// </summary>
		public lOU(dSv settings)
		{
			eqz = settings;
			string url = settings.oJ("url");
			bool lockTaken;

			// A non-blank value under the empty key overrides the "url" setting.
			if (!qd.Ft(settings.oJ("")))
			{
				url = settings.oJ("");
			}

			if (!url.EndsWith("/"))
			{
				url += "/";
			}

			// Checked once without the lock so most constructions skip locking, then again inside
			// it so two threads racing here cannot both add the five names.
			if (0 == knownAttributes.B())
			{
				lockTaken = false;
				try
				{
					System.Threading.Monitor.Enter(knownAttributes, ref lockTaken);

					if (0 == knownAttributes.B())
					{
						knownAttributes.Add("name");
						knownAttributes.Add("type");
						knownAttributes.Add("nullable");
						knownAttributes.Add("unicode");
						knownAttributes.Add("maxlength");
					}
				}
				finally
				{
					if (lockTaken)
					{
						System.Threading.Monitor.Exit(knownAttributes);
					}
				}
			}

			serviceUrl = url;

			metadata = new lct();
			metadata.X = url;

			getAnnotations = qd.yv(settings.oJ("getannotations"), false);
			getFunctions = qd.yv(settings.oJ("getfunctions"), false);

			// The parser is configured before any bP call: this instance is registered with F.y
			// and the content-caching option is turned off through F.yS.
			F = new PfJ();
			F.y(this);
			F.u(false);
			F.R(false);
			F.yS("CacheContent=false");
		}

		#endregion
		#region Methods

		/// <summary>
		/// Must be set before the first bP call, because P checks it as each element arrives.
		/// </summary>
		public void X(bool value)
		{
			readProperties = value;
		}


		public void YN(string charset)
		{
			F.yS("Charset=" + charset);
		}

		public void Ym(string value)
		{
			p(value);
		}

		public void YJ(bool value)
		{
		}

		public void YY(lO value)
		{
		}


		public void YF(string value)
		{
		}

		/// <summary>
		/// Any content type containing "xml" or "atom" is treated as XML; another value such as
		/// "application/json" is kept as-is, and the next bP then records an error naming it.
		/// </summary>
		public void Yt(string contentType)
		{
			if (contentType.Contains("xml") || contentType.Contains("atom"))
			{
				format = "XML";
			}
			else
			{
				format = contentType;
			}
		}

		public override lct Ng()
		{
			return this.metadata;
		}


		public void Yq(string value)
		{

		}

		/// <summary>
		/// Chunks are dropped once error is set, so a failure part way through does not cascade
		/// into further parser errors.
		/// </summary>
		public void bP(Char[] buffer, int offset, int count)
		{
			if (error == null)
			{
				if (format.Equals("XML"))
				{
					F.X(buffer, offset, count);
				}
				else
				{
					error = PH.B("500", "Invalid XML markup. Expected xml, but instead found [{0}].", format);
				}
			}
		}


		/// <summary>
		/// Clears only the stored error; the partly built model and elementPath stay as they are.
		/// </summary>
		public void B()
		{
			error = null;
		}


		public static string I(string url)
		{
			if (qd.Ft(url))
			{
				return "-1.0";
			}

			if (!url.EndsWith("/"))
			{
				url += "/";
			}

			return capabilityCache.ContainsKey(url) ? capabilityCache.y(url).a : null;
		}


		/// <summary>
		/// Returns the cached y flag, which P sets on an ApplySupported annotation and S sets on an
		/// "aggregate" transformation; false when the URL is not cached.
		/// </summary>
		public static bool K(string url)
		{
			if (qd.Ft(url))
			{
				return false;
			}

			if (!url.EndsWith("/"))
			{
				url += "/";
			}

			return capabilityCache.ContainsKey(url) ? capabilityCache.y(url).y : false;
		}


		/// <summary>
		/// Returns the cached u flag, which S sets when a "groupby" transformation is listed; false
		/// when the URL is not cached.
		/// </summary>
		public static bool T(string url)
		{
			if (qd.Ft(url))
			{
				return false;
			}

			if (!url.EndsWith("/"))
			{
				url += "/";
			}

			return capabilityCache.ContainsKey(url) ? capabilityCache.y(url).u : false;
		}


		/// <summary>
		/// Returns the cached F flag for the normalized URL, or false when nothing is cached for
		/// it.
		/// </summary>
		public static bool v(string url)
		{
			if (qd.Ft(url))
			{
				return false;
			}

			if (!url.EndsWith("/"))
			{
				url += "/";
			}

			return capabilityCache.ContainsKey(url) ? capabilityCache.y(url).F : false;
		}


		/// <summary>
		/// Call once parsing is finished: it throws any stored error, resolves pending complex
		/// types, marks key properties, resolves navigation targets, optionally sorts and links
		/// association constraints, assigns entity types to sets, then caches capabilities.
		/// </summary>
		public void NS()
		{
			if (error != null)
			{
				// A stored kU is rethrown as it is; any other exception is wrapped in a new kU
				// tagged "xml".
				if (error is kU)
				{
					throw (kU) error;
				}
				else
				{
					throw new kU("xml", qd.bC(error));
				}
			}

			// Copies the version P detected into the model; the cache entry below stores it as
			// text.
			this.metadata.g = ere;
			bool sortColumns = qd.yv(eqz.oJ("sortcolumns"), true);
			if (readProperties)
			{
				// Deferred because a complex type may be declared after a property that uses it;
				// each pending name is looked up in every schema, and ApplyComplexType runs for
				// each schema holding it.
				for (int index = 0; index < pendingTypes.s(); index++)
				{
					lOJ pending = (lOJ)pendingTypes.I(index);
					lOk property = pending.c;
					foreach (lOl schema in metadata.eqy)
					{
						if (schema.l.ContainsKey(pending.B))
						{
							ApplyComplexType(schema.l.y(pending.B), property, pending.a);
						}
					}
				}
			}


			foreach (lOl schema in metadata.eqy)
			{
				schema.x.Sort(new lcP());
				var names = schema.R.I();
				while (names.Yr())
				{
					string name = (string)names.YL();
					lcw entityType = schema.R.y(name);

					// P stores keys as "Namespace.Name", such as "NS.Id", so the qualified form is
					// what usually matches; the bare name is also accepted.
					foreach (lOk property in entityType.eqf)
					{
						if (entityType.eqe.Contains(property.a) || entityType.eqe.Contains(schema.esm + "." + property.a))
						{
							property.F = true;
						}
					}

					this.ResolveNavigationTypes(entityType);
				}

				// Linking association constraints to navigation properties happens only inside
				// this block, so with "sortcolumns" false those links are not made here.
				if (sortColumns)
				{
					var sortedNames = schema.R.I();
					while (sortedNames.Yr())
					{
						string name = (string)sortedNames.YL();
						lcw entityType = schema.R.y(name);

						entityType.eqf.Sort(new lOk());
						entityType.eqi.Sort(new lcn());

						foreach (lcn navigation in entityType.eqi)
						{
							// Handles navigation properties that have a Relationship name N but no
							// constraints yet; the association is looked up first as "Namespace.N"
							// and then as N, and the search stops at the first schema that holds
							// it.
							if (!qd.Ft(navigation.N) && (navigation.J == null || 0 == navigation.J.B()))
							{
								foreach (lOl other in metadata.eqy)
								{
									if (other.H.ContainsKey(other.esm + "." + navigation.N))
									{
										if (navigation.J == null)
										{
											navigation.J = new lla<lOd>();
										}

										// The association's ReferentialConstraint is attached to
										// the navigation property, linked back through esk, and
										// indexed in entityType.X under
										// "DependentRef.PrincipalRef", such as "CategoryID.ID".
										lOd constraint = other.H.y(other.esm + "." + navigation.N).R;

										navigation.J.Add(constraint);
										constraint.esk = navigation;

										if (!qd.Ft(constraint.r) && !qd.Ft(constraint.X))
										{
											lla<lOd> constraints = entityType.X.y(constraint.r + "." + constraint.X);

											if (constraints == null)
											{
												constraints = new lla<lOd>();
												entityType.X.y(constraint.r + "." + constraint.X, constraints);
											}

											constraints.Add(constraint);
										}

										break;
									}
									else if (other.H.ContainsKey(navigation.N))
									{
										if (navigation.J == null)
										{
											navigation.J = new lla<lOd>();
										}

										lOd constraint = other.H.y(navigation.N).R;

										navigation.J.Add(constraint);
										constraint.esk = navigation;

										if (!qd.Ft(constraint.r) && !qd.Ft(constraint.X))
										{
											lla<lOd> constraints = entityType.X.y(constraint.r + "." + constraint.X);

											if (constraints == null)
											{
												constraints = new lla<lOd>();
												entityType.X.y(constraint.r + "." + constraint.X, constraints);
											}

											constraints.Add(constraint);
										}

										break;
									}
								}
							}
						}
					}
				}


				// Entity sets not yet typed get one from the first schema that matches, tried as
				// "Namespace.Type", then as written, then with the alias removed; with alias
				// "Self" and namespace "NS", "Self.Product" is tried as "Product" and then
				// "NS.Product".
				foreach (lcP entitySet in schema.x)
				{
					if (entitySet.C == null)
					{
						foreach (lOl other in metadata.eqy)
						{
							lcw entityType = null;
							if (other.R.ContainsKey(other.esm + "." + entitySet.y))
							{
								entityType = other.R.y(other.esm + "." + entitySet.y);
							}
							else if (other.R.ContainsKey(entitySet.y))
							{
								entityType = other.R.y(entitySet.y);
							}
							else if (entitySet.y.StartsWith(other.F + "."))
							{
								string typeName = entitySet.y;
								typeName = lle.R(typeName, other.F.Length + 1, typeName.Length);
								if (other.R.ContainsKey(typeName))
								{
									entityType = other.R.y(typeName);
								}
								else if (other.R.ContainsKey(other.esm + "." + typeName))
								{
									entityType = other.R.y(other.esm + "." + typeName);
								}
							}


							if (entityType != null)
							{
								entitySet.C = entityType;
								break;
							}
						}
					}
				}
			}


			// The first completed parse for a URL fills the cache; later NS calls for the same URL
			// leave the existing entry in place.
			bool lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter(capabilityCache, ref lockTaken);

				if (!capabilityCache.ContainsKey(serviceUrl))
				{
					capabilities.a = this.metadata.g + "";
					capabilityCache.y(serviceUrl, capabilities);
				}
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(capabilityCache);
				}
			}
		}

		/// <summary>
		/// For version 4 and above, a "Collection(NS.Order)" type becomes "NS.Order" with A set to
		/// true, and other types are left alone. Below 4, the association named by N is searched
		/// for the end whose Role equals ToRole L; that end's entity type supplies F (its Q) and R
		/// (its namespace), and multiplicity "0..1" or "1" sets A false while anything else sets it
		/// true.
		/// </summary>
		private void ResolveNavigationTypes(lcw entityType)
		{
			foreach (lcn navigation in entityType.eqi)
			{
				if (ere >= 4d)
				{
					string type = navigation.F;
					if (type.StartsWith("Collection("))
					{
						navigation.F = lle.R(type, 11, type.Length - 1);
						navigation.A = true;
					}
				}
				else
				{
					foreach (lOl schema in metadata.eqy)
					{
						if (navigation.N != null && schema.H.ContainsKey(navigation.N))
						{
							lcd association = schema.H.y(navigation.N);
							foreach (lcl end in association.t)
							{
								if (end.e.Equals(navigation.L))
								{
									foreach (lOl target in metadata.eqy)
									{
										if (target.R.ContainsKey(end.x))
										{
											navigation.F = target.R.y(end.x).Q;
											navigation.R = target.esm;
											break;
										}
										else if (target.R.ContainsKey(target.esm + "." + end.x))
										{
											navigation.F = target.R.y(target.esm + "." + end.x).Q;
											navigation.R = target.esm;
											break;
										}
									}


									if (end.r.Equals("0..1") || end.r.Equals("1"))
									{
										navigation.A = false;
									}
									else
									{
										navigation.A = true;
									}

									break;
								}
							}


							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Replaces the current schema's alias prefix with its namespace: with namespace "NS" and
		/// alias "Self", "Self.Product" becomes "NS.Product"; other names are returned unchanged. A
		/// non-blank name requires currentSchema to be set.
		/// </summary>
		private string QualifyAlias(string name)
		{
			if (!qd.Ft(name) && !qd.Ft(currentSchema.esm) && !qd.Ft(currentSchema.F))
			{
				if (name.StartsWith(currentSchema.F + "."))
				{
					string original = name;
					name = currentSchema.esm + "." + lle.R(original, currentSchema.F.Length + 1, original.Length);
				}
			}

			string result = name;
			return result;
		}

		/// <summary>
		/// Stores element text for S, which reads it when the matching element closes.
		/// </summary>
		public void aL(string value)
		{
			this.text = value;
		}

		public void kk(string value)
		{

		}

		public void kL(string value)
		{

		}

		public void ai(int index, string value)
		{

		}

		public void aJ(string name, string[] values)
		{

		}

		public void ab(string value)
		{

		}

		public void kr(string value)
		{

		}

		public void kb(string value)
		{

		}

		public void aY(string name, string value)
		{

		}


		public void aq(string name, string value)
		{

		}

		/// <summary>
		/// Only the first matching branch of this chain runs for an element, so the order of the
		/// tests matters; any exception is stored in error instead of being thrown.
		/// </summary>
		public void P(string uri, string localName, string qualifiedName, bool isEmpty)
		{
			try
			{
				if (error == null)
				{
					elementPath = elementPath + "/" + this.StripPrefix(qualifiedName);
					// Only a Version of exactly "4.0" on the root element changes ere; other
					// values keep the previous version.
					if (qd.yx(elementPath, "/edmx"))
					{
						string version = F.yt("Version");
						if (!qd.Ft(version) && version.Equals("4.0"))
						{
							ere = 4.0d;
							this.v(8, "Set detected ODataVersion based on $metadata to: " + ere);
						}
					}
					else if (qd.yx(elementPath, "/edmx/dataservices"))
					{
						double version = -1;
						double maxVersion = -1;
						string versionText = F.yt("DataServiceVersion");
						string maxVersionText = F.yt("MaxDataServiceVersion");
						if (!qd.Ft(versionText))
						{
							version = qd.j(versionText, version, System.Globalization.CultureInfo.InvariantCulture);
						}

						if (!qd.Ft(maxVersionText))
						{
							maxVersion = qd.j(maxVersionText, maxVersion, System.Globalization.CultureInfo.InvariantCulture);
						}

						if (version > ere)
						{
							ere = version;
						}

						if (maxVersion > ere)
						{
							ere = maxVersion;
						}
						this.v(8, "Set detected ODataVersion based on $metadata to: " + ere);
					}
					else if (qualifiedName.Equals("Schema"))
					{
						// The new schema becomes currentSchema, and later types, sets,
						// associations and operations are added to it.
						lOl schema = new lOl();
						schema.esm = F.yt("Namespace");
						schema.F = F.yt("Alias");
						currentSchema = schema;
						this.metadata.eqy.Add(schema);
					}
					else if (qualifiedName.Equals("EntityType"))
					{
						// Registered in currentSchema.R under "Namespace.Name", with every
						// attribute also copied into eqh.
						lcw entityType = new lcw();
						entityType.k = qd.yv(F.yt("Abstract"), false);
						entityType.M = F.yt("BaseType");
						entityType.Q = F.yt("Name");
						for (int index = 0; index < F.j(); index++)
						{
							entityType.eqh.y(F.l(index), F.w(index));
						}

						entityType.s = currentSchema.esm;
						currentEntityType = entityType;
						currentSchema.R.y(currentSchema.esm + "." + entityType.Q, entityType);

						// BaseType is split at its last dot, so "NS.Base" gives namespace "NS" and
						// name "Base", and the namespace is matched against each schema's alias F
						// or namespace esm. A base type already read is linked at once; otherwise
						// this type waits in pendingDerivedTypes under the BaseType text.
						if (!qd.Ft(entityType.M))
						{
							string baseNamespace = null;
							string baseName = entityType.M;
							if (baseName.IndexOf('.') > -1)
							{
								baseNamespace = lle.R(baseName, 0, baseName.LastIndexOf('.'));
								baseName = lle.R(baseName, baseName.LastIndexOf('.') + 1, baseName.Length);
							}

							lOl baseSchema = null;
							if (baseNamespace != null)
							{
								foreach (lOl schema in metadata.eqy)
								{
									if (schema.F.Equals(baseNamespace) || schema.esm.Equals(baseNamespace))
									{
										baseSchema = schema;
										break;
									}
								}
							}
							else
							{
								baseSchema = currentSchema;
							}

							lla<lcw> derivedTypes = null;
							if (baseSchema != null && baseSchema.R.ContainsKey(baseSchema.esm + "." + baseName))
							{
								lcw baseType = baseSchema.R.y(baseSchema.esm + "." + baseName);
								if (baseType.eqc == null)
								{
									baseType.eqc = new lla<lcw>();
								}

								entityType.a = baseType;
								derivedTypes = baseType.eqc;
							}
							else if (pendingDerivedTypes.ContainsKey(entityType.M))
							{
								derivedTypes = pendingDerivedTypes.y(entityType.M);
							}
							else
							{
								derivedTypes = new lla<lcw>();
								pendingDerivedTypes.y(entityType.M, derivedTypes);
							}

							derivedTypes.Add(entityType);
						}

						// Checks whether derived types are waiting for this type under its bare,
						// namespace-qualified or alias-qualified name; a claimed entry is removed
						// so it is linked only once.
						lla<lcw> waiting = null;
						if (pendingDerivedTypes.ContainsKey(entityType.Q))
						{
							waiting = pendingDerivedTypes.y(entityType.Q);
							pendingDerivedTypes.u(entityType.Q);
						}
						else if (pendingDerivedTypes.ContainsKey(currentSchema.esm + "." + entityType.Q))
						{
							waiting = pendingDerivedTypes.y(currentSchema.esm + "." + entityType.Q);
							pendingDerivedTypes.u(currentSchema.esm + "." + entityType.Q);
						}
						else if (pendingDerivedTypes.ContainsKey(currentSchema.F + "." + entityType.Q))
						{
							waiting = pendingDerivedTypes.y(currentSchema.F + "." + entityType.Q);
							pendingDerivedTypes.u(currentSchema.F + "." + entityType.Q);
						}

						if (waiting != null)
						{
							if (entityType.eqc == null)
							{
								entityType.eqc = new lla<lcw>();
							}

							foreach (lcw derived in waiting)
							{
								entityType.eqc.Add(derived);
								derived.a = entityType;
							}
						}
					}
					else if (qualifiedName.Equals("EntitySet"))
					{
						// EntityType and Name attributes have their own fields and any other
						// attribute goes into eqk; the set is also indexed in currentSchema.r by
						// its type name.
						lcP entitySet = new lcP();
						for (int index = 0; index < F.j(); index++)
						{
							string attribute = F.l(index);
							if (attribute.Equals("EntityType"))
							{
								entitySet.y = F.w(index);
							}
							else if (attribute.Equals("Name"))
							{
								entitySet.B = F.w(index);
							}
							else
							{
								entitySet.eqk.y(attribute, F.w(index));
							}
						}

						currentSchema.x.Add(entitySet);
						currentSchema.r.y(entitySet.y, entitySet);
					}
					else if (qualifiedName.Equals("Singleton"))
					{
						// A Singleton is stored as an lcP with a set to true and read from a Type
						// attribute, and it is not indexed in currentSchema.r.
						lcP entitySet = new lcP();
						for (int index = 0; index < F.j(); index++)
						{
							string attribute = F.l(index);
							if (attribute.Equals("Type"))
							{
								entitySet.y = F.w(index);
							}
							else if (attribute.Equals("Name"))
							{
								entitySet.B = F.w(index);
							}
							else
							{
								entitySet.eqk.y(attribute, F.w(index));
							}
						}

						entitySet.a = true;
						currentSchema.x.Add(entitySet);
					}
					else if (qualifiedName.Equals("NavigationPropertyBinding"))
					{
						// Attaches to the last entry in currentSchema.x, which relies on the
						// binding appearing inside the set or singleton read just before it.
						lcP entitySet = currentSchema.x.j(currentSchema.x.B() - 1);
						entitySet.eqj.y(F.yt("Path"), F.yt("Target"));
					}
					else if (getFunctions && qualifiedName.Equals("Function") || qualifiedName.Equals("Action"))
					{
						// Action elements get eqp set to true; IsBound is parsed only when
						// present.
						lck operation = new lck();
						operation.X = F.yt("Name");
						operation.K = F.yt("EntitySetPath");
						operation.X = F.yt("Name");
						operation.eqp = qualifiedName.Equals("Action");
						string isBound = F.yt("IsBound");
						if (!qd.Ft(isBound))
						{
							operation.eqn = qd.yv(isBound, operation.eqm);
						}

						currentSchema.esl.Add(operation);
					}
					else if (elementPath.EndsWith("/EntityContainer/Annotation"))
					{
						// The ApplySupported term on the container sets the y flag that K reports.
						if ("Org.OData.Aggregation.V1.ApplySupported".Equals(F.yt("Term")))
						{
							capabilities.y = true;
						}
					}
					else if (capabilities.y && elementPath.EndsWith("/EntityContainer/Annotation/Record/PropertyValue"))
					{
						if ("Transformations".Equals(F.yt("Property")))
						{
							inTransformations = true;
						}
					}
					else if (getFunctions && (qualifiedName.Equals("FunctionImport") || qualifiedName.Equals("ActionImport")))
					{
						// A FunctionImport or ActionImport reuses an unbound operation with the
						// same name read earlier, or adds a new one; ReturnType, EntitySet and
						// EntitySetPath are filled only where still empty, optional flags keep
						// their current value when absent, and HttpMethod is always overwritten.
						lck operation = null;
						String name = F.yt("Name");
						foreach (lck candidate in currentSchema.esl)
						{
							if (candidate.X.Equals(name) && !candidate.eqn)
							{
								operation = candidate;
								break;
							}
						}

						if (operation == null)
						{
							operation = new lck();
							operation.X = F.yt("Name");
							currentSchema.esl.Add(operation);
						}

						operation.eqq = true;
						if (qd.Ft(operation.I))
						{
							operation.I = F.yt("ReturnType");
						}

						if (qd.Ft(operation.C))
						{
							operation.C = F.yt("EntitySet");
						}

						if (qd.Ft(operation.K))
						{
							operation.K = F.yt("EntitySetPath");
						}
						string isBindable = F.yt("IsBindable");
						string isComposable = F.yt("IsComposable");
						string isSideEffecting = F.yt("IsSideEffecting");
						if (!qd.Ft(isBindable))
						{
							operation.eqm = qd.yv(isBindable, operation.eqm);
						}

						if (!qd.Ft(isComposable))
						{
							operation.eqo = qd.yv(isComposable, operation.eqo);
						}

						if (!qd.Ft(isSideEffecting))
						{
							operation.eqp = qd.yv(isSideEffecting, operation.eqp);
						}

						operation.g = F.yt("HttpMethod");
					}
					else if (getFunctions && qualifiedName.Equals("ReturnType") && (elementPath.EndsWith("FunctionImport/ReturnType") || elementPath.EndsWith("ActionImport/ReturnType") || elementPath.EndsWith("Function/ReturnType") || elementPath.EndsWith("Action/ReturnType")))
					{
						// Overwrites I, C and K of the operation that currentSchema.esl.G()
						// returns, with the Type value alias-qualified first.
						lOr returnType = new lOr();
						returnType.y = F.yt("EntitySet");
						returnType.F = F.yt("EntitySetPath");
						returnType.a = QualifyAlias(F.yt("Type"));
						lck operation = currentSchema.esl.G();
						operation.I = returnType.a;
						operation.C = returnType.y;
						operation.K = returnType.F;
					}
					else if (getFunctions && ((qualifiedName.Equals("Parameter") && elementPath.EndsWith("FunctionImport/Parameter")) || elementPath.EndsWith("ActionImport/ReturnType") || elementPath.EndsWith("Function/Parameter") || elementPath.EndsWith("Action/Parameter")))
					{
						// Precision and Scale are applied only when qd.uy accepts their text; the
						// parameter is added to the operation that currentSchema.esl.G() returns.
						lcr parameter = new lcr();
						parameter.T = F.yt("Type");
						string maxLength = F.yt("MaxLength");
						string nullable = F.yt("Nullable");
						string precision = F.yt("Precision");
						string scale = F.yt("Scale");
						string srid = F.yt("SRID");
						if (!qd.Ft(maxLength))
						{
							parameter.eqs = qd.yx(maxLength);
						}

						if (!qd.Ft(nullable))
						{
							parameter.X = qd.yv(nullable, parameter.X);
						}

						if (!qd.Ft(precision) && qd.uy(precision))
						{
							parameter.g = qd.yx(precision);
						}

						if (!qd.Ft(scale) && qd.uy(scale))
						{
							parameter.I = qd.yx(scale);
						}

						if (!qd.Ft(srid))
						{
							parameter.C = qd.yx(srid);
						}

						parameter.B = F.yt("Mode");
						parameter.H = F.yt("Name");
						lck operation = currentSchema.esl.G();
						operation.eqr.Add(parameter);
					}
					else if (qualifiedName.Equals("Association"))
					{
						// Registered under "Namespace.Name", the same form NS tries first when
						// resolving a Relationship name.
						lcd association = new lcd();
						association.H = F.yt("Name");
						currentAssociation = association;
						currentSchema.H.y(currentSchema.esm + "." + association.H, association);
					}
					else if (elementPath.EndsWith("Association/End"))
					{
						// Ends are added only when currentSchema.H.j() is above zero; their Type
						// is alias-qualified so NS can match it against entity type keys.
						if (currentSchema.H.j() > 0)
						{
							lcl end = new lcl();
							end.r = F.yt("Multiplicity");
							end.e = F.yt("Role");
							end.x = QualifyAlias(F.yt("Type"));
							currentAssociation.t.Add(end);
						}
					}
					else if (elementPath.EndsWith("Association/ReferentialConstraint/Principal"))
					{
						// Principal and Dependent roles and PropertyRef names fill
						// currentAssociation.R; NS uses the two PropertyRef names (X and r) to
						// build the constraint index key.
						currentAssociation.R.l = F.yt("Role");
					}
					else if (elementPath.EndsWith("Association/ReferentialConstraint/Dependent"))
					{
						currentAssociation.R.W = F.yt("Role");
					}
					else if (elementPath.EndsWith("Association/ReferentialConstraint/Principal/PropertyRef"))
					{
						currentAssociation.R.X = F.yt("Name");
					}
					else if (elementPath.EndsWith("Association/ReferentialConstraint/Dependent/PropertyRef"))
					{
						currentAssociation.R.r = F.yt("Name");
					}
					else if (readProperties)
					{
						if (qualifiedName.Equals("PropertyRef") && qd.yx(elementPath, "/edmx/dataservices/schema/entitytype/key/propertyref"))
						{
							// Keys are stored as "Namespace.Name", the form NS compares against
							// when it sets each property's F flag.
							currentEntityType.eqe.Add(currentSchema.esm + "." + F.yt("Name"));
						}
						else if (qualifiedName.Equals("Property") && qd.yx(elementPath, "/edmx/dataservices/schema/entitytype/property"))
						{
							// b reflects only keys read before this property; NS checks the full
							// key list again and sets F once parsing is complete.
							lOk property = new lOk();
							property.a = F.yt("Name");
							property.y = lOP.j(F.yt("Type"));
							property.ess = qd.yv(F.yt("Nullable"), true);
							property.esw = F.yt("MaxLength");
							if (!qd.Ft(F.yt("Scale")) && qd.uy(F.yt("Scale")))
							{
								property.esu = qd.yE(F.yt("Scale"), property.esu);
							}

							if (!qd.Ft(F.yt("Precision")) && qd.uy(F.yt("Precision")))
							{
								property.esv = qd.yE(F.yt("Precision"), property.esv);
							}

							// Attributes outside knownAttributes, such as Precision, Scale or
							// SRID, are also kept in esx under their original names.
							for (int index = 0; index < F.j(); index++)
							{
								if (knownAttributes.IndexOf(F.l(index).ToLower()) == -1)
								{
									property.esx.y(F.l(index), F.w(index));
								}
							}

							if (currentEntityType.eqe.Contains(currentSchema.esm + "." + property.a))
							{
								property.b = true;
							}
							else
							{
								property.b = false;
							}

							currentEntityType.eqf.Add(property);
							currentEntityType.eqg.y(property.a, property);
							string type = property.y;
							// "Collection(NS.Address)" is unwrapped to "NS.Address" with est set
							// to true, before the type is resolved.
							if (property.y.IndexOf("Collection(") == 0)
							{
								type = lle.R(type, 11, type.Length - 1);
								property.y = type;
								property.est = true;
							}

							this.ResolvePropertyType(property, type);
						}
						else if (qualifiedName.Equals("Annotation"))
						{
							if (getAnnotations)
							{
								// Property annotations attach to the property that
								// currentEntityType.eqf.G() returns, entity type annotations to
								// eqd; every attribute is copied into the annotation's H table.
								bool onProperty = qd.yx(elementPath, "/edmx/dataservices/schema/entitytype/property/annotation");
								bool onEntityType = qd.yx(elementPath, "/edmx/dataservices/schema/entitytype/annotation");
								if (onProperty || onEntityType)
								{
									lcJ annotation = new lcJ();
									for (int index = 0; index < F.j(); index++)
									{
										annotation.H.y(F.l(index), F.w(index));
									}

									if (onProperty)
									{
										lOk property = currentEntityType.eqf.G();
										if (property.X == null)
										{
											property.X = new lla<lcJ>();
										}

										property.X.Add(annotation);
									}
									else if (onEntityType)
									{
										if (currentEntityType.eqd == null)
										{
											currentEntityType.eqd = new lla<lcJ>();
										}

										currentEntityType.eqd.Add(annotation);
									}
								}
							}
						}
						else if (qualifiedName.Equals("NavigationProperty"))
						{
							lcn navigation = new lcn();
							navigation.g = F.yt("Name");
							// By this point ere comes from the Edmx or DataServices element, so
							// version 4 reads Partner, Type, ContainsTarget and Nullable (default
							// true), and older versions read ToRole, FromRole and Relationship for
							// ResolveNavigationTypes to resolve later.
							if (ere >= 4.0)
							{
								if (!qd.Ft(F.yt("ContainsTarget")))
								{
									navigation.S = qd.yv(F.yt("ContainsTarget"), false);
								}

								navigation.B = F.yt("Partner");
								navigation.F = F.yt("Type");
								navigation.D = qd.yv(F.yt("Nullable"), true);
							}
							else
							{
								navigation.L = F.yt("ToRole");
								navigation.q = F.yt("FromRole");
								navigation.N = F.yt("Relationship");
							}

							currentEntityType.eqi.Add(navigation);
						}
						else if (qualifiedName.Equals("ReferentialConstraint"))
						{
							// Version 4 constraints attach to the navigation property that
							// currentEntityType.eqi.G() returns, are indexed in X by their
							// Property name, and link the property of that name back through esy
							// when it has already been read.
							if (ere >= 4.0)
							{
								if (currentEntityType.eqi.B() > 0)
								{
									lcn navigation = currentEntityType.eqi.G();
									lOd constraint = new lOd();
									constraint.M = F.yt("Property");
									constraint.o = F.yt("ReferencedProperty");
									if (navigation.J == null)
									{
										navigation.J = new lla<lOd>();
									}

									navigation.J.Add(constraint);
									constraint.esk = navigation;
									lla<lOd> constraints = currentEntityType.X.y(constraint.M);
									if (constraints == null)
									{
										constraints = new lla<lOd>();
										currentEntityType.X.y(constraint.M, constraints);
									}

									constraints.Add(constraint);
									if (currentEntityType.eqg.ContainsKey(constraint.M))
									{
										currentEntityType.eqg.y(constraint.M).esy = navigation;
									}
								}
							}
						}
						else if (qualifiedName.Equals("ComplexType"))
						{
							// Becomes currentComplexType so the properties that follow are added
							// to it, and is registered in currentSchema.l under "Namespace.Name".
							currentComplexType = new lcY();
							currentComplexType.h = F.yt("Name");
							currentComplexType.T = F.yt("BaseType");
							currentComplexType.C = qd.yv(F.yt("OpenType"), false);
							currentComplexType.P = currentSchema.esm;
							lcY complexType = currentComplexType;
							currentSchema.l.y(complexType.P + "." + complexType.h, complexType);
						}
						else if (qualifiedName.Equals("EnumType"))
						{
							// Enum types share the l table and the currentComplexType slot with
							// complex types; ResolvePropertyType tells them apart by the lca type.
							lca enumType = new lca();
							enumType.h = F.yt("Name");
							string isFlags = F.yt("IsFlags");
							string underlyingType = F.yt("UnderlyingType");
							if (!qd.Ft(isFlags))
							{
								enumType.eql = qd.yv(isFlags, false);
							}

							if (!qd.Ft(underlyingType))
							{
								enumType.a = underlyingType;
							}

							enumType.P = currentSchema.esm;
							currentComplexType = enumType;
							currentSchema.l.y(enumType.P + "." + enumType.h, enumType);
						}
						else if (qualifiedName.Equals("Property") && qd.yx(elementPath, "/edmx/dataservices/schema/complextype/property"))
						{
							lOk property = new lOk();
							property.a = F.yt("Name");
							property.y = F.yt("Type");
							property.ess = qd.yv(F.yt("Nullable"), true);
							property.esw = F.yt("MaxLength");
							property.b = false;
							if (property.y.IndexOf("Collection(") == 0)
							{
								property.est = true;
							}

							this.ResolvePropertyType(property, property.y);
							for (int index = 0; index < F.j(); index++)
							{
								property.esx.y(F.l(index), F.w(index));
							}

							currentComplexType.H.Add(property);
						}
					}
				}
			}
			catch (Exception ex)
			{
				error = ex;
			}
		}

		/// <summary>
		/// Appends EnumMember and String text to the latest annotation, pops elementPath unless an
		/// error is stored, and turns transformation names into capability flags; exceptions are
		/// stored in error.
		/// </summary>
		public void S(string uri, string localName, string qualifiedName, bool isEmpty)
		{
			try
			{
				qualifiedName = this.StripPrefix(qualifiedName);
				if (getAnnotations && qualifiedName.Equals("EnumMember") && !qd.Ft(this.text) && qd.yx(elementPath, "/edmx/dataservices/schema/entitytype/property/annotation/enummember"))
				{
					// EnumMember text accumulates in the list e of the annotation returned by the
					// latest property's X.G(); each closing tag adds one entry.
					lcJ annotation = currentEntityType.eqf.G().X.G();
					if (annotation.e == null)
					{
						annotation.e = new lla<string>();
					}

					annotation.e.Add(this.text);
				}
				else if (getAnnotations && qualifiedName.Equals("String") && !qd.Ft(this.text))
				{
					if (qd.yx(elementPath, "/edmx/dataservices/schema/entitytype/property/annotation/string"))
					{
						lOk property = currentEntityType.eqf.G();
						if (property.X == null)
						{
							property.X = new lla<lcJ>();
						}

						// The text is stored under the key "String", so a second String element in
						// the same annotation replaces the first value.
						property.X.G().H.y("String", this.text);
					}
					else if (getAnnotations && qd.yx(elementPath, "/edmx/dataservices/schema/entitytype/annotation/string"))
					{
						if (currentEntityType.eqd == null)
						{
							currentEntityType.eqd = new lla<lcJ>();
						}

						currentEntityType.eqd.G().H.y("String", this.text);
					}
				}

				// After an error elementPath is no longer shortened, which is harmless because P
				// skips all work once error is set.
				if (error == null)
				{
					elementPath = lle.R(elementPath, 0, elementPath.LastIndexOf('/'));
				}

				if (inTransformations)
				{
					if (qualifiedName.Equals("PropertyValue"))
					{
						inTransformations = false;
					}
					else if (qualifiedName.Equals("String"))
					{
						// Inside the Transformations list, "aggregate" sets y, "filter" sets b and
						// "groupby" sets u; the closing PropertyValue ends the list.
						if (this.text.Equals("aggregate"))
						{
							capabilities.y = true;
						}
						else if (this.text.Equals("filter"))
						{
							capabilities.b = true;
						}
						else if (this.text.Equals("groupby"))
						{
							capabilities.u = true;
						}
					}
				}
			}
			catch (Exception ex)
			{
				error = ex;
			}
		}

		/// <summary>
		/// Edm types need no lookup; other types found in the current schema are applied at once,
		/// and enum types get ".Edm.String" appended, so "NS.Color" becomes "NS.Color.Edm.String".
		/// Types not found yet are queued with alias-qualified names for NS.
		/// </summary>
		private void ResolvePropertyType(lOk property, string type)
		{
			if (!property.y.StartsWith("Edm."))
			{
				if (currentSchema.l.ContainsKey(property.y))
				{
					this.ApplyComplexType(currentSchema.l.y(property.y), property, this.currentEntityType);
					if (property.esr is lca)
					{
						property.y = property.y + ".Edm.String";
					}
				}
				else
				{
					lOJ pending = new lOJ();
					pending.a = this.currentEntityType;
					pending.c = property;
					pending.B = this.QualifyAlias(property.y);
					pendingTypes.Add(pending);
				}
			}
		}

		/// <summary>
		/// Sets esr, then follows BaseType through every schema's l table and recurses, so each
		/// level overwrites esr and the last base type found wins; with Address based on
		/// "NS.Location", esr ends as Location.
		/// </summary>
		private void ApplyComplexType(lcY complexType, lOk property, lcw owner)
		{
			property.esr = complexType;
			if (!qd.Ft(complexType.T))
			{
				lcY baseType = null;
				foreach (lOl schema in metadata.eqy)
				{
					if (schema.l.ContainsKey(complexType.T))
					{
						baseType = schema.l.y(complexType.T);
						break;
					}
				}

				if (baseType != null)
				{
					ApplyComplexType(baseType, property, owner);
				}
			}
		}

		/// <summary>
		/// Keeps only the text after the first colon, so "edmx:Edmx" becomes "Edmx" and names
		/// without a colon come back unchanged.
		/// </summary>
		private string StripPrefix(string name)
		{
			string result;
			if (name.IndexOf(':') != -1)
			{
				result = lle.R(name, name.IndexOf(':') + 1, name.Length);
			}
			else
			{
				result = name;
			}

			return result;
		}

		public void NP()
		{

		}

		#endregion
	}
}
