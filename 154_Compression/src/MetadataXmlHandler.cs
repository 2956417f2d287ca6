/*
 * Builds an in-memory model of an OData service's $metadata XML from element callbacks. The
 * constructor hands this object to a DigestParser. Text passed to WriteText or WriteChars goes to
 * that parser, and OnStartElement and OnEndElement fire as elements open and close. Those two
 * methods keep a slash-separated element path and a set of "current" schema, entity type, complex
 * type and association fields, and add schemas, entity types, properties, navigations, entity
 * sets, operations and annotations to the feed. Exceptions are stored in lastError rather than
 * thrown, and they stop further handling. BuildModel must run after all input is written: it
 * rethrows any stored error, resolves references across schemas, and records capabilities in a
 * static cache keyed by service URL.
 */
namespace Compression 
{
	using System;
	using System.IO;
	using System.Web;
	using System.Globalization;
	using Compression;

	/// <summary>
	/// One instance handles one metadata document, because its fields hold parser position (path,
	/// current elements, pending lists). Only the static ignoredAttributes list and capabilityCache
	/// are shared between instances.
	/// </summary>
	internal class MetadataXmlHandler : ODataService, IMetadataSink, IMarkupListener {
		/// <summary>
		/// Set through SetRequested. Entity-type keys and properties, navigation properties,
		/// referential constraints, complex and enum types are parsed only while this is true, and
		/// BuildModel resolves pendingComplexTypes only in that case.
		/// </summary>
		bool loadProperties;

		#region Fields

		/// <summary>
		/// Collects PropertyPath values for the alternate-key record currently being read.
		/// OnEndElement hands the list to the entity type's Groups and then replaces it with a
		/// fresh list.
		/// </summary>
		private EntryList<string> alternateKeyProperties = new EntryList<string>();
		private bool getAnnotations = false;
		/// <summary>
		/// True between an entity-type Annotation whose Term matches "Keys.AlternateKeys" and the
		/// end of that annotation. It is also cleared when an inner Record's Type does not match
		/// "Keys.PropertyRef".
		/// </summary>
		private bool readingAlternateKeys = false;
		/// <summary>
		/// Static and shared by all instances. The constructor fills it once, under a lock.
		/// OnStartElement compares lower-cased attribute names against it, so these five attributes
		/// are left out of an entity property's extra Properties. Complex-type properties do not
		/// use this filter.
		/// </summary>
		private static EntryList<string> ignoredAttributes = new EntryList<string>();
		/// <summary>
		/// Last expression filled by ApplyAttributes. OnEndElement adds Collection/String, Int,
		/// Bool and PropertyPath text to it.
		/// </summary>
		private ExpressionBase currentExpression;
		/// <summary>
		/// True while inside the PropertyValue named "Transformations" of an aggregation
		/// annotation. String values read in that state set capability flags.
		/// </summary>
		private bool readingTransformations = false;
		private static LookupTable<string, FetchOptions> capabilityCache = new LookupTable<string, FetchOptions>();
		internal DigestParser builder = null;
		private bool getFunctions = false;
		/// <summary>
		/// Slash-joined path of the open elements, built from prefix-stripped names. For example,
		/// opening &lt;edmx:Edmx&gt; and then &lt;edmx:DataServices&gt; gives "/Edmx/DataServices".
		/// OnEndElement removes the last segment.
		/// </summary>
		private string currentPath = "";
		/// <summary>
		/// Text content last given through SetCurrentText. OnEndElement reads it as the closing
		/// element's value.
		/// </summary>
		private string currentText = "";
		/// <summary>
		/// Properties whose non-Edm type was not yet declared in the current schema when the
		/// property was read. BuildModel resolves them against every schema once all schemas are
		/// known.
		/// </summary>
		private BatchPartList pendingComplexTypes = new BatchPartList();
		/// <summary>
		/// First exception raised while handling the document. While it is set, writes and element
		/// callbacks do nothing. BuildModel rethrows it. ClearError resets it.
		/// </summary>
		private Exception lastError = null;
		private ContainerNode2 currentAssociation = null;
		private SchemaElement currentEntityType = null;
		private StructuralDefinition currentComplexType = null;
		/// <summary>
		/// Schema opened by the most recent Schema element. Later elements such as EntityType,
		/// EntitySet and Association are attached to it, so they fail if they appear before any
		/// Schema.
		/// </summary>
		private SchemaCatalog2 currentSchema = null;
		private RecordEntry feed = null;
		private string serviceUrl = null;
		/// <summary>
		/// "XML" means text is passed to the parser. Any other value makes WriteChars record an
		/// error and makes WriteText drop its input.
		/// </summary>
		private string format = "XML";
		/// <summary>
		/// Capability flags gathered from EntityContainer annotations. BuildModel stores this
		/// object in capabilityCache only if the URL has no entry yet.
		/// </summary>
		private FetchOptions capabilities = new FetchOptions();
		/// <summary>
		/// Entity types whose BaseType was not yet declared, keyed by the raw BaseType text. When
		/// the base type appears later, its derived types are taken out of this table and linked to
		/// it.
		/// </summary>
		private LookupTable<string, EntryList<SchemaElement>> pendingDerivedTypes = new LookupTable<string, EntryList<SchemaElement>>();

		#endregion Fields 

		#region Constructors

		/// <summary>
		/// Requires context to be non-null and the looked-up url to be non-null, because EndsWith
		/// is called on it.
		/// </summary>
		public MetadataXmlHandler(IRequestContext context)
        {
            base.Context = context;

			string url = context.xx("url");

			// A second context value replaces url when StringUtil.Ts is false for it.
			if (!(StringUtil.Ts(context.xx("")))) {
				url = context.xx("");
			}
			if (!(url.EndsWith("/"))) {
				url += "/";
			}
			// Double-checked fill: the outer test skips the lock once the list is populated, and
			// the inner test stops two threads that both passed the outer test from adding the
			// names twice.
			if (ignoredAttributes.l() == 0)
			{
				lock (ignoredAttributes)
				{
					if (ignoredAttributes.l() == 0)
					{
						ignoredAttributes.Add("name");
						ignoredAttributes.Add("type");
						ignoredAttributes.Add("nullable");
						ignoredAttributes.Add("unicode");
						ignoredAttributes.Add("maxlength");
					}
				}
			}
            
			this.serviceUrl = url;

			feed = new RecordEntry();
			feed.Name = url;

			// Both flags default to false when the context value is absent. They gate annotation
			// parsing and Function/FunctionImport parsing in OnStartElement.
			getAnnotations = StringUtil.HL(context.xx("getannotations"), false);
			getFunctions = StringUtil.HL(context.xx("getfunctions"), false);

			// The parser receives this handler and is configured before any text arrives, so a new
			// instance is ready for WriteText or WriteChars straight away.
			builder = new DigestParser();
			builder.a(this);
			builder.c(false);
			builder.y(false);
			builder.cP("CacheContent=false");
		}

		#endregion Constructors 

		#region Methods

		public void SetRequested(bool value) {
			loadProperties = value;
		}

		/// <summary>
		/// Forwards the charset as a "Charset=" option string to the parser.
		/// </summary>
		public void SetCharset(string charset) {
			builder.cP("Charset=" + charset);
		}
		public void SetVersionHeader(string version) {
			SetODataVersion(version);
		}
		public void SetIgnoreComments(bool value) {
		}
		public void SetReporter(ContentKind kind) {
		}
		public void SetBaseUri(string uri) {
		}
		/// <summary>
		/// The test is case-sensitive. "application/atom+xml" and "text/xml" map to "XML", while
		/// "json" is kept as-is and causes WriteChars to record an error.
		/// </summary>
		public void SetFormat2(string value) {
			if (value.Contains("xml") || value.Contains("atom")) {
				format = "XML";
			} else {
				format = value;
			}
		}

		public override RecordEntry GetFeed()
		{
			return feed;
		}

		/// <summary>
		/// Unlike WriteChars, a non-XML format is ignored here without recording an error.
		/// </summary>
		public void WriteText(string text) {
			if (lastError == null) {
				if (format.Equals("XML")) {
					builder.cF(text);
				}
			}
		}

		public void WriteChars(char[] buffer, int start, int length) {
			if (lastError == null) {
				if (format.Equals("XML")) {
					builder.a(buffer, start, length);
				}
				else {
					// After this is set, further writes and callbacks are ignored until
					// ClearError, and BuildModel throws this error.
					lastError = ErrorFactory.Q("500", "Invalid XML markup. Expected xml, but instead found [{0}].", format);
				}
			}
		}

		public void ClearError() {
			lastError = null;
		}

		/// <summary>
		/// Get the OData version of the service at the indicated URI
		/// </summary>
		/// <param name="url">
		/// The URI at which the service is located.
		/// </param>
		/// <return>
		/// the OData version supported by the service at the indicated URI.
		/// </return>
		public static string GetCachedVersion(string url) 
		{

			string version = null;

			// Three cases: a non-empty URL without a trailing slash gets one, a URL that makes
			// StringUtil.Ts true returns "-1.0" at once, and a URL already ending in "/" is looked
			// up unchanged. An uncached URL returns null.
			if (!(StringUtil.Ts(url) || url.EndsWith("/"))) 
			{
				url += "/";
			}
			else if (StringUtil.Ts(url)) 
			{
				version = "-1.0";
				return version;
			}

			if (capabilityCache.ContainsKey(url))
			{
				// Source holds feed.Weight as text, written by BuildModel when it first caches
				// this URL.
				version = capabilityCache.X(url).Source;
			}

			return version;
		}

		/// <summary>
		/// Get whether the endpoint supports Aggregate transformations.
		/// </summary>
		/// <param name="url">
		/// A URI endpoint.
		/// </param>
		/// <return>
		/// Whether the endpoint supports Aggregate transformations.
		/// </return>
		public static bool HasCachedAggregation(string url) 
		{
			bool result = false;

			if (!(StringUtil.Ts(url) || url.EndsWith("/"))) 
			{
				url += "/";
			}
			else if (StringUtil.Ts(url)) 
			{
				result = false;
				return result;
			}

			if (capabilityCache.ContainsKey(url))
			{
				// IsDebug is set when the container carries the
				// Org.OData.Aggregation.V1.ApplySupported term, or when "aggregate" appears in its
				// Transformations list.
				result = capabilityCache.X(url).IsDebug;
			}

			return result;
		}

		/// <summary>
		/// Get whether the endpoint supports the groupby transformation.
		/// </summary>
		/// <param name="url">
		/// A URI endpoint.
		/// </param>
		/// <return>
		/// Whether the endpoint supports the groupby transformation.
		/// </return>
		public static bool DeleteEntity(string url) 
		{
			bool result = false;

			if (!(StringUtil.Ts(url) || url.EndsWith("/"))) 
			{
				url += "/";
			}
			else if (StringUtil.Ts(url)) 
			{
				result = false;
				return result;
			}

			if (capabilityCache.ContainsKey(url))
			{
				// IsRequired is set only when OnEndElement reads a "groupby" string inside the
				// Transformations property value.
				result = capabilityCache.X(url).IsRequired;
			}

			return result;
		}

		public static bool HasCachedSortable(string url) 
		{
			bool result = false;

			if (!(StringUtil.Ts(url) || url.EndsWith("/"))) 
			{
				url += "/";
			}
			else if (StringUtil.Ts(url)) 
			{
				result = false;
				return result;
			}

			if (capabilityCache.ContainsKey(url))
			{
				result = capabilityCache.X(url).IsStrict;
			}

			return result;
		}

		/// <summary>
		/// Call once, after all metadata text has been written. It throws the stored parse error if
		/// there is one, then links cross-schema references, and finally publishes the capabilities
		/// for serviceUrl.
		/// </summary>
		public void BuildModel() {
			if (lastError != null) {
				// A CodedException is rethrown as-is. Any other exception is wrapped in a
				// CodedException with code "xml".
				if (lastError is CodedException) {
					throw ((CodedException) lastError);
				}
				throw new CodedException("xml", StringUtil.yF(lastError));
			}
			// The detected OData version becomes the feed's Weight. The cached Source string is
			// later built from it as well.
			feed.Weight = ODataVersion;

			// Sorting defaults to true. The association-based constraint linking below runs only
			// inside the sorting branch.
			bool sortColumns = StringUtil.HL(base.Context.xx("sortcolumns"), true);

			if (loadProperties) 
			{
				// Each deferred property is matched against every schema's complex and enum types
				// by its alias-resolved name. A match in more than one schema calls
				// SetComplexParent again, so the last matching schema wins.
				for (int i = 0; i < pendingComplexTypes.G(); i++) 
				{
					ReaderContext pending = (ReaderContext) pendingComplexTypes.m(i);
					SortableEntry property = pending.Target;
					foreach (SchemaCatalog2 schema in feed.Entries) 
					{
						if (schema.Annotations.ContainsKey(pending.Label)) 
						{
							SetComplexParent(schema.Annotations.X(pending.Label), property, pending.Source);
						}
					}
				}
			}

			foreach (SchemaCatalog2 schema in feed.Entries) 
			{
				// Entity sets and singletons are sorted with CaseInsensitiveNameComparer, the same
				// type that holds them.
				schema.Parameters.Sort(new CaseInsensitiveNameComparer());
				KeyEnumerator keys = schema.EntityTypes.B();
			
				while (keys.SO()) {
					string key = (string) keys.MZ();
					SchemaElement entityType = schema.EntityTypes.X(key);
					foreach (SortableEntry property in entityType.Properties) 
					{
						// Key names are stored as "Namespace.Name" (see the PropertyRef branch in
						// OnStartElement). The qualified test is therefore the one that normally
						// matches, and the bare test covers names stored without a namespace.
						if (entityType.Names.Contains(property.SortKey) || entityType.Names.Contains(schema.Namespace + "." + property.SortKey)) 
						{
							property.IsSelected = true;
						}

						// Alternate-key groups are joined with commas inside a group and
						// semicolons between groups. For example, groups [A,B] and [C] produce
						// "A,B;C".
						EntryList<EntryList<string>> groups = entityType.Groups.P(property.SortKey);
						if (groups != null) 
						{
							DecimalBuilder text = new DecimalBuilder();
							for (int i = 0; i < groups.l(); i++) 
							{
								EntryList<string> group = groups.m(i);
								for (int j = 0; j < group.l(); j++) 
								{
									text.dt(group.m(j));
									if (j < group.l() - 1) 
									{
										text.dt(",");
									}
								}
								if (i < groups.l() - 1) 
								{
									text.dt(";");
								}
							}
							property.Properties.T("AlternateKeyGroups", text.ToString());
						}
					}
					// Navigation types are resolved per entity type, after its properties are
					// processed and while every schema is available.
					ResolveNavigationTypes(entityType);
				}

				if (sortColumns) {
					keys = schema.EntityTypes.B();
					while (keys.SO()) {
						string key = (string) keys.MZ();
						SchemaElement entityType = schema.EntityTypes.X(key);
						entityType.Properties.Sort(new SortableEntry());
						entityType.Bindings.Sort(new SortableEntry2());
						foreach (SortableEntry2 navigation in entityType.Bindings) {
							// Only navigations with a relationship name (Description) and no
							// constraints yet are linked here. Navigations that already received
							// constraints from a ReferentialConstraint element are skipped.
							if (StringUtil.Ts(navigation.Description) || ((navigation.Actions != null) && (navigation.Actions.l() != 0)))
								continue;

							foreach (SchemaCatalog2 other in feed.Entries) {
								// The association is tried under the namespace-qualified
								// relationship name first, which is the form used when Association
								// elements are parsed, and then under the raw relationship name.
								if (other.Containers.ContainsKey(other.Namespace + "." + navigation.Description)) {
									if (navigation.Actions == null)
										navigation.Actions = new EntryList<RequestSettings>();

									RequestSettings qualifiedConstraint = other.Containers.X(other.Namespace + "." + navigation.Description).Mapper;
									navigation.Actions.Add(qualifiedConstraint);
									qualifiedConstraint.Provider = navigation;
									// When either property name of the constraint is missing, the
									// constraint stays attached to the navigation but is left out
									// of ActionMap.
									if (StringUtil.Ts(qualifiedConstraint.Version) || StringUtil.Ts(qualifiedConstraint.Prefix))
										break;

									// ActionMap groups constraints under "dependent property name
									// + "." + principal property name", since Version comes from
									// the Dependent PropertyRef and Prefix from the Principal one.
									// For example, dependent OrderId and principal Id give
									// "OrderId.Id".
									EntryList<RequestSettings> qualifiedConstraints = entityType.ActionMap.X(qualifiedConstraint.Version + "." + qualifiedConstraint.Prefix);
									if (qualifiedConstraints == null) {
										qualifiedConstraints = new EntryList<RequestSettings>();
										entityType.ActionMap.T(qualifiedConstraint.Version + "." + qualifiedConstraint.Prefix, qualifiedConstraints);
									}

									qualifiedConstraints.Add(qualifiedConstraint);

									// Only the first schema holding the association is used.
									break;
								}

								if (!other.Containers.ContainsKey(navigation.Description))
									continue;

								if (navigation.Actions == null)
									navigation.Actions = new EntryList<RequestSettings>();

								RequestSettings constraint = other.Containers.X(navigation.Description).Mapper;
								navigation.Actions.Add(constraint);
								constraint.Provider = navigation;
								if (StringUtil.Ts(constraint.Version) || StringUtil.Ts(constraint.Prefix))
									break;

								EntryList<RequestSettings> constraints = entityType.ActionMap.X(constraint.Version + "." + constraint.Prefix);
								if (constraints == null) {
									constraints = new EntryList<RequestSettings>();
									entityType.ActionMap.T(constraint.Version + "." + constraint.Prefix, constraints);
								}

								constraints.Add(constraint);

								break;
							}
						}
					}
				}

				foreach (CaseInsensitiveNameComparer entitySet in schema.Parameters) {
					// Entity sets already linked keep their Parent. Others try, in each schema in
					// turn, the qualified type name, the bare name, and finally a name prefixed
					// with that schema's alias rebuilt on its namespace. The first hit wins.
					if ((entitySet.Parent == null)) {
						foreach (SchemaCatalog2 other in feed.Entries) {
							SchemaElement match = null;
							if (other.EntityTypes.ContainsKey(other.Namespace + "." + entitySet.Namespace)) {
								match = other.EntityTypes.X(other.Namespace + "." + entitySet.Namespace);
							}
							else if (other.EntityTypes.ContainsKey(entitySet.Namespace)) {
								match = other.EntityTypes.X(entitySet.Namespace);
							}
							else if (entitySet.Namespace.StartsWith(other.Revision + ".")) {
								string typeName = entitySet.Namespace;
								typeName = StringHelper2.l(typeName, other.Revision.Length + 1);
								if (other.EntityTypes.ContainsKey(typeName)) {
									match = other.EntityTypes.X(typeName);
								}
								else if (other.EntityTypes.ContainsKey(other.Namespace + "." + typeName)) {
									match = other.EntityTypes.X(other.Namespace + "." + typeName);
								}
							}

							if ((match != null)) {
								entitySet.Parent = match;
								break;
							}
						}
					}
				}
			}

			// The lock guards the shared static table. Only the first instance to finish for a URL
			// stores its capabilities, and later instances for the same URL leave that entry
			// unchanged.
			lock (capabilityCache) {
				if (!(capabilityCache.ContainsKey(this.serviceUrl))) {
					capabilities.Source = feed.Weight + "";
					capabilityCache.T(this.serviceUrl, capabilities);
				}
			}
		}

		/// <summary>
		/// For OData 4 and later, the Type attribute already names the target. A "Collection(...)"
		/// wrapper is removed and marks the navigation as many-valued. Older versions derive the
		/// target from the association end whose Role equals ToRole.
		/// </summary>
		private void ResolveNavigationTypes(SchemaElement entityType) {
			foreach (SortableEntry2 navigation in entityType.Bindings) {
				if (ODataVersion >= 4) {
					string typeName = navigation.Value;
					if (typeName.StartsWith("Collection(")) {
						// "Collection(" is 11 characters, so this removes the wrapper and the
						// closing parenthesis. For example, "Collection(NS.Order)" (20 characters)
						// gives Substring(11, 8) = "NS.Order".
						navigation.Value = typeName.Substring(11, (typeName.Length - 1) - 11);
						navigation.IsReadOnly = true;
					}
				}
				else {
					foreach (SchemaCatalog2 schema in feed.Entries) {
						if ((navigation.Description != null) && (schema.Containers.ContainsKey(navigation.Description))) {
							ContainerNode2 association = schema.Containers.X(navigation.Description);
							foreach (NamedItem end in association.Items) {
								if (end.Label.Equals(navigation.Tag)) {
									foreach (SchemaCatalog2 target in feed.Entries) {
										// The end's Type is tried as stored and then qualified
										// with the target schema's namespace. The first schema
										// holding it supplies the target type's Name and that
										// schema's namespace.
										if (target.EntityTypes.ContainsKey(end.Key)) {
											navigation.Value = target.EntityTypes.X(end.Key).Alias;
											navigation.Kind = target.Namespace;
											break;
										}

										if (target.EntityTypes.ContainsKey(target.Namespace + "." + end.Key)) {
											navigation.Value = target.EntityTypes.X(target.Namespace + "." + end.Key).Alias;
											navigation.Kind = target.Namespace;
											break;
										}
									}

									// Multiplicity "0..1" or "1" means a single related entity
									// (IsReadOnly false). Anything else, such as "*", is treated
									// as a collection.
									if (end.Value.Equals("0..1") || end.Value.Equals("1")) {
										navigation.IsReadOnly = false;
									}
									else {
										navigation.IsReadOnly = true;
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
		/// Rewrites a type name that starts with the current schema's alias plus "." onto the
		/// schema's real namespace. For example, with Alias "Self" and Namespace "My.Ns",
		/// "Self.Order" becomes "My.Ns.Order". Names without that prefix, empty names, and schemas
		/// without an alias or namespace are returned unchanged. It needs currentSchema to be set.
		/// </summary>
		private string ResolveAlias(string typeName) 
		{
			string original;

			if (StringUtil.Ts(typeName) || (StringUtil.Ts(currentSchema.Namespace)) || (!currentSchema.IsLoaded) || (!typeName.StartsWith(currentSchema.Revision + ".")))
				return typeName;

			original = typeName;
			typeName = currentSchema.Namespace + "." + StringHelper2.l(original, currentSchema.Revision.Length + 1);
			return typeName;
		}

		public void SetCurrentText(string text) {
			currentText = text;
		}

		public void OnStartDocument(string value) {
		}

		public void OnEndDocument(string value) {
		}

		public void OnLineInfo(int line, string value) {
		}

		public void OnPrefixes(string value, string[] prefixes) {
		}

		public void OnComment(string comment) {
		}

		public void OnProcessingInstruction(string value) {
		}

		public void OnDocumentType(string value) {
		}

		public void OnEntityReference(string name, string value) {
		}

		public void OnAttributeText(string name, string value) {
		}

		/// <summary>
		/// Dispatches on the element's path and name in one if/else chain, so only the first
		/// matching branch runs for each element. The path is extended before any branch runs, so
		/// each branch sees its own element as the last segment.
		/// </summary>
		public void OnStartElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
			try {
				if (lastError == null) {
					currentPath = currentPath + "/" + StripPrefix(qualifiedName);
					// The Version of the outer Edmx element equal to "4.0" switches the model to
					// OData 4.
					if (StringUtil.HV(currentPath, "/edmx")) {
						string version = builder.cd("Version");
						if (!StringUtil.Ts(version) && version.Equals("4.0")) {
							ODataVersion = 4.0;
							LogMessage(5, "Set detected ODataVersion based on $metadata to: " + ODataVersion);
						}
					}
					else if (StringUtil.HV(currentPath, "/edmx/dataservices")) {
						double dataServiceVersion = -1;
						double maxDataServiceVersion = -1;
						string dataServiceText = builder.cd("DataServiceVersion");
						string maxDataServiceText = builder.cd("MaxDataServiceVersion");
						if (!StringUtil.Ts(dataServiceText)) {
							dataServiceVersion = StringUtil.o(dataServiceText, dataServiceVersion, CultureInfo.InvariantCulture);
						}
						if (!StringUtil.Ts(maxDataServiceText)) {
							maxDataServiceVersion = StringUtil.o(maxDataServiceText, maxDataServiceVersion, CultureInfo.InvariantCulture);
						}
						// DataServiceVersion and MaxDataServiceVersion can only raise the version,
						// never lower it. Unparsed values stay at -1.
						if (dataServiceVersion > ODataVersion) {
							ODataVersion = dataServiceVersion;
						}
						if (maxDataServiceVersion > ODataVersion) {
							ODataVersion = maxDataServiceVersion;
						}

						LogMessage(5, "Set detected ODataVersion based on $metadata to: " + ODataVersion);
					}
					else if (qualifiedName.Equals("Schema")) {
						SchemaCatalog2 schema = new SchemaCatalog2();
						schema.Namespace = builder.cd("Namespace");
						schema.Revision = builder.cd("Alias");
						// IsLoaded records whether the schema declares an alias. ResolveAlias
						// rewrites names only when it does.
						schema.IsLoaded = !(StringUtil.Ts(schema.Revision));
						currentSchema = schema;
						feed.Entries.Add(schema);
					}
					else if (qualifiedName.Equals("EntityContainer")) {
						if (currentSchema != null)
							currentSchema.Name = builder.cd("Name");
					}
					else if (getAnnotations && currentPath.EndsWith("/Schema/Annotations")) {
						if (currentSchema.EntitySets == null)
							currentSchema.EntitySets = new EntryList<AnnotationTarget>();
						AnnotationTarget target = new AnnotationTarget();
						this.ApplyAttributes(target, currentPath);
						currentSchema.EntitySets.Add(target);
					}
					else if (getAnnotations && (currentPath.EndsWith("/Schema/Annotations/Annotation"))) {
						// Annotation elements inside Schema/Annotations become terms of the entry
						// returned by EntitySets.e(). Nothing is added when no Annotations target
						// was opened first.
						if (currentSchema.EntitySets == null)
							return;
						AnnotationTarget target = currentSchema.EntitySets.e();
						if (target.Targets == null)
							target.Targets = new EntryList<ValueTermBuilder>();

						ValueTermBuilder term = new ValueTermBuilder();
						target.Targets.Add(term);
						this.ApplyAttributes(term, currentPath);
					}
					else if (getAnnotations && (currentPath.Contains("/Schema/Annotations/Annotation") && (currentPath.EndsWith("/Record")))) {
						if (currentSchema.EntitySets == null)
							return;
						if (currentSchema.EntitySets.e().Targets == null)
							return;

						ValueTermBuilder term = currentSchema.EntitySets.e().Targets.e();
						AnnotationCollection record = new AnnotationCollection();
						if (!(currentPath.Contains("PropertyValue"))) {
							if (term.Annotations == null)
								term.Annotations = new EntryList<AnnotationCollection>();
							term.Annotations.Add(record);
						} else if (currentPath.IndexOf("PropertyValue") == currentPath.LastIndexOf("PropertyValue")) {
							if (term.Annotations == null)
								return;
							if (term.Annotations.e().Annotations == null)
								return;

							AnnotationExpression expression = term.Annotations.e().Annotations.e();
							if (expression.Items == null)
								expression.Items = new EntryList<AnnotationCollection>();
							expression.Items.Add(record);
						}
					}
					else if (getAnnotations && (currentPath.Contains("/Schema/Annotations/Annotation") && (currentPath.EndsWith("/PropertyValue")))) {
						if (currentSchema.EntitySets == null)
							return;
						if (currentSchema.EntitySets.e().Targets == null)
							return;

						ValueTermBuilder term = currentSchema.EntitySets.e().Targets.e();

						AnnotationExpression expression = new AnnotationExpression();
						if (term == null)
							return;
						if (term.Annotations == null)
							return;

						// "PropertyValue" is 13 characters long, so this holds only when its first
						// occurrence ends the path: a PropertyValue directly under the
						// annotation's record, such as ".../Annotation/Record/PropertyValue".
						if (currentPath.IndexOf("PropertyValue") == currentPath.Length - 13)
						{	
							AnnotationCollection record = term.Annotations.e();
							if (record.Annotations == null)
								record.Annotations = new EntryList<AnnotationExpression>();
							record.Annotations.Add(expression);
						}
						else if (StringUtil.VS(currentPath, true, "PropertyValue").Length == 2)
						{
							if (term.Annotations.e().Annotations == null)
								return;
							if (term.Annotations.e().Annotations.e().Items == null)
								return;
							AnnotationCollection record = term.Annotations.e().Annotations.e().Items.e();
							if (record.Annotations == null)
								record.Annotations = new EntryList<AnnotationExpression>();
							record.Annotations.Add(expression);
						}
						else {
							return;
						}
						
						ApplyAttributes(expression, currentPath);
					}
					else if (qualifiedName.Equals("EntityType")) {
						SchemaElement entityType = new SchemaElement();
						// An abstract type is flagged through IsCollection. Every attribute of the
						// element is also copied into Attributes.
						entityType.IsCollection = StringUtil.HL(builder.cd("Abstract"), false);
						entityType.Target = builder.cd("BaseType");
						entityType.Alias = builder.cd("Name");
						for (int i = 0; i < builder.h(); i++) {
							entityType.Attributes.T(builder.h(i), builder.s(i));
						}
						entityType.BaseType = currentSchema.Namespace;
						currentEntityType = entityType;
						// EntityTypes.ContainsKey lookups elsewhere use this same Namespace + "."
						// + Name string.
						currentSchema.EntityTypes.T(currentSchema.Namespace + "." + entityType.Alias, entityType);
						if (!(StringUtil.Ts(entityType.Target))) {
							string baseNamespace = null;
							string baseName = entityType.Target;
							// A BaseType without a dot leaves baseNamespace null and is resolved
							// in the current schema. A dotted one is matched against each schema's
							// alias (Revision) or Namespace.
							if (baseName.IndexOf('.') > -1) {
								baseNamespace = StringHelper2.G(baseName, 0, baseName.LastIndexOf('.'));
								baseName = StringHelper2.l(baseName, baseName.LastIndexOf('.') + 1);
							}

							SchemaCatalog2 baseSchema = null;
							if (baseNamespace != null) {
								foreach (SchemaCatalog2 schema in feed.Entries) {
									if (schema.Revision.Equals(baseNamespace) || schema.Namespace.Equals(baseNamespace)) {
										baseSchema = schema;
										break;
									}
								}
							} else {
								baseSchema = currentSchema;
							}

							EntryList<SchemaElement> siblings = null;
							// If the base type is already known, the derived type is linked
							// immediately. Otherwise it waits in pendingDerivedTypes under the raw
							// BaseType text, sharing a list with other types that name the same
							// base.
							if ((baseSchema != null) && baseSchema.EntityTypes.ContainsKey(baseSchema.Namespace + "." + baseName)) {
								SchemaElement baseType = baseSchema.EntityTypes.X(baseSchema.Namespace + "." + baseName);
								if (baseType.Children == null) {
									baseType.Children = new EntryList<SchemaElement>();
								}
								entityType.Parent = baseType;
								siblings = baseType.Children;
							} else if (pendingDerivedTypes.ContainsKey(entityType.Target)) {
								siblings = pendingDerivedTypes.X(entityType.Target);
							} else {
								siblings = new EntryList<SchemaElement>();
								pendingDerivedTypes.T(entityType.Target, siblings);
							}
							siblings.Add(entityType);
						}

						EntryList<SchemaElement> derivedTypes = null;
						// Types that were declared earlier and named this type as their base are
						// found under the bare name, the namespace-qualified name, or the
						// alias-qualified name. They are then removed from the pending table and
						// linked as children. For example, a derived type that named "NS.Base"
						// before Base appeared in namespace NS is matched by the second test.
						if (pendingDerivedTypes.ContainsKey(entityType.Alias)) {
							derivedTypes = pendingDerivedTypes.X(entityType.Alias);
							pendingDerivedTypes.P(entityType.Alias);
						} else if (pendingDerivedTypes.ContainsKey(currentSchema.Namespace + "." + entityType.Alias)) {
							derivedTypes = pendingDerivedTypes.X(currentSchema.Namespace + "." + entityType.Alias);
							pendingDerivedTypes.P(currentSchema.Namespace + "." + entityType.Alias);
						} else if (pendingDerivedTypes.ContainsKey(currentSchema.Revision + "." + entityType.Alias)) {
							derivedTypes = pendingDerivedTypes.X(currentSchema.Revision + "." + entityType.Alias);
							pendingDerivedTypes.P(currentSchema.Revision + "." + entityType.Alias);
						}

						if (derivedTypes != null) {
							if (entityType.Children == null) {
								entityType.Children = new EntryList<SchemaElement>();
							}
							foreach (SchemaElement derivedType in derivedTypes) {
								entityType.Children.Add(derivedType);
								derivedType.Parent = entityType;
							}
						}
					}
					else if (qualifiedName.Equals("EntitySet")) {
						CaseInsensitiveNameComparer entitySet = new CaseInsensitiveNameComparer();
						for (int i = 0; i < builder.h(); i++) {
							string attribute = builder.h(i);
							// EntityType names the set's entity type and is resolved to a Parent
							// in BuildModel. All other attributes are kept as extra attributes of
							// the set.
							if (attribute.Equals("EntityType")) {
								entitySet.Namespace = builder.s(i);
							}
							else if (attribute.Equals("Name")) {
								entitySet.Name = builder.s(i);
							}
							else {
								entitySet.Annotations.T(attribute, builder.s(i));
							}
						}
						currentSchema.Parameters.Add(entitySet);
						currentSchema.Associations.T(entitySet.Namespace, entitySet);
					}
					else if (qualifiedName.Equals("Singleton")) {
						CaseInsensitiveNameComparer entitySet = new CaseInsensitiveNameComparer();
						for (int i = 0; i < builder.h(); i++) {
							string attribute = builder.h(i);
							if (attribute.Equals("Type")) {
								entitySet.Namespace = builder.s(i);
							}
							else if (attribute.Equals("Name")) {
								entitySet.Name = builder.s(i);
							}
							else {
								entitySet.Annotations.T(attribute, builder.s(i));
							}
						}
						// Singletons use the same holder type as entity sets, with IsOpen set to
						// distinguish them. Unlike entity sets, they are not added to
						// Associations.
						entitySet.IsOpen = true;
						currentSchema.Parameters.Add(entitySet);
					}
					else if (qualifiedName.Equals("NavigationPropertyBinding")) {
						// A binding belongs to the entity set or singleton most recently added to
						// Parameters.
						CaseInsensitiveNameComparer entitySet = currentSchema.Parameters.B(currentSchema.Parameters.l() - 1);
						entitySet.Properties.T(builder.cd("Path"), builder.cd("Target"));
					}
					else if ((getFunctions && qualifiedName.Equals("Function")) || qualifiedName.Equals("Action")) {
						TypeNameComparer operation = new TypeNameComparer();
						operation.TypeName = builder.cd("Name");
						operation.Alias = builder.cd("EntitySetPath");
						operation.TypeName = builder.cd("Name");
						operation.IsUnicode = qualifiedName.Equals("Action");
						string isBound = builder.cd("IsBound");
						if (!(StringUtil.Ts(isBound))) {
							// An IsBound value is parsed with IsKey as the fallback default.
							operation.IsNullable = StringUtil.HL(isBound, operation.IsKey);
						}
						currentSchema.Actions.Add(operation);
					}
					else if (currentPath.EndsWith("/EntityContainer/Annotation")) {
						if ("Org.OData.Aggregation.V1.ApplySupported".Equals(builder.cd("Term"))) {
							capabilities.IsDebug = true;
						}
					}
					else if ((capabilities.IsDebug && (currentPath.EndsWith("/EntityContainer/Annotation/Record/PropertyValue")))) {
						if ("Transformations".Equals(builder.cd("Property"))) {
							readingTransformations = true;
						}
					}
					else if ((getFunctions && ((qualifiedName.Equals("FunctionImport") || qualifiedName.Equals("ActionImport"))))) {
						TypeNameComparer operation = null;
						string name = builder.cd("Name");
						foreach (TypeNameComparer existing in currentSchema.Actions) {
							// An import reuses an earlier Function or Action of the same name
							// whose IsNullable (IsBound) is false. Otherwise it creates a new
							// operation. Values already filled from the operation keep priority
							// over the import's ReturnType, EntitySet and EntitySetPath.
							if (existing.TypeName.Equals(name) && (existing.IsNullable == false)) {
								operation = existing;
								break;
							}
						}
						if (operation == null) {
							operation = new TypeNameComparer();
							operation.TypeName = builder.cd("Name");
							currentSchema.Actions.Add(operation);
						}
						operation.IsComputed = true;
						if (StringUtil.Ts(operation.Namespace)) {
							operation.Namespace = builder.cd("ReturnType");
						}
						if (StringUtil.Ts(operation.Documentation)) {
							operation.Documentation = builder.cd("EntitySet");
						}
						if (StringUtil.Ts(operation.Alias)) {
							operation.Alias = builder.cd("EntitySetPath");
						}
						string isBindable = builder.cd("IsBindable");
						string isComposable = builder.cd("IsComposable");
						string isSideEffecting = builder.cd("IsSideEffecting");
						if (!(StringUtil.Ts(isBindable))) {
							operation.IsKey = StringUtil.HL(isBindable, operation.IsKey);
						}
						if (!(StringUtil.Ts(isComposable))) {
							operation.IsFixed = StringUtil.HL(isComposable, operation.IsFixed);
						}
						if (!(StringUtil.Ts(isSideEffecting))) {
							operation.IsUnicode = StringUtil.HL(isSideEffecting, operation.IsUnicode);
						}
						operation.Name = builder.cd("HttpMethod");
					}
					else if (getFunctions && ((qualifiedName.Equals("ReturnType") && (currentPath.EndsWith("FunctionImport/ReturnType") || currentPath.EndsWith("ActionImport/ReturnType") || currentPath.EndsWith("Function/ReturnType") || currentPath.EndsWith("Action/ReturnType"))))) {
						ElementInfo returnType = new ElementInfo();
						returnType.Value = builder.cd("EntitySet");
						returnType.Text = builder.cd("EntitySetPath");
						// The return type is alias-resolved and overwrites the namespace, entity
						// set and path of the operation most recently added to Actions, so a
						// ReturnType must follow its operation.
						returnType.Key = ResolveAlias(builder.cd("Type"));
						TypeNameComparer operation = currentSchema.Actions.e();
						operation.Namespace = returnType.Key;
						operation.Documentation = returnType.Value;
						operation.Alias = returnType.Text;
					}
					else if (getFunctions && ((qualifiedName.Equals("Parameter") && currentPath.EndsWith("FunctionImport/Parameter")) || currentPath.EndsWith("ActionImport/ReturnType") || currentPath.EndsWith("Function/Parameter") || currentPath.EndsWith("Action/Parameter"))) {
						FacetInfo parameter = new FacetInfo();
						parameter.Type = builder.cd("Type");
						string maxLength = builder.cd("MaxLength");
						string nullable = builder.cd("Nullable");
						string precision = builder.cd("Precision");
						string scale = builder.cd("Scale");
						string srid = builder.cd("SRID");
						if (!(StringUtil.Ts(maxLength))) {
							parameter.MaxLength = StringUtil.PW(maxLength);
						}
						if (!(StringUtil.Ts(nullable))) {
							parameter.IsDefault = StringUtil.HL(nullable, parameter.IsDefault);
						}
						// Precision and Scale are applied only when StringUtil.yi accepts the
						// value, and the SRID is stored in Order.
						if (!(StringUtil.Ts(precision) || (!(StringUtil.yi(precision))))) {
							parameter.Precision = StringUtil.PW(precision);
						}
						if (!(StringUtil.Ts(scale) || (!(StringUtil.yi(scale))))) {
							parameter.Scale = StringUtil.PW(scale);
						}
						if (!(StringUtil.Ts(srid))) {
							parameter.Order = StringUtil.PW(srid);
						}
						parameter.Value = builder.cd("Mode");
						parameter.Name = builder.cd("Name");
						TypeNameComparer operation = currentSchema.Actions.e();
						operation.Facets.Add(parameter);
					}
					else if (qualifiedName.Equals("Association")) {
						ContainerNode2 association = new ContainerNode2();
						association.Name = builder.cd("Name");
						currentAssociation = association;
						// Associations are registered under the namespace-qualified name, which is
						// the first form BuildModel tries when linking navigations.
						currentSchema.Containers.T(currentSchema.Namespace + "." + association.Name, association);
					}
					else if (currentPath.EndsWith("Association/End")) {
						// Ends are added to the association opened most recently. The guard skips
						// them when Containers holds no entries.
						if (currentSchema.Containers.w() > 0) {
							NamedItem end = new NamedItem();
							end.Value = builder.cd("Multiplicity");
							end.Label = builder.cd("Role");
							end.Key = ResolveAlias(builder.cd("Type"));
							currentAssociation.Items.Add(end);
						}
					}
					else if (currentPath.EndsWith("Association/ReferentialConstraint/Principal")) {
						// Principal and Dependent roles and their PropertyRef names fill the
						// current association's Mapper. BuildModel uses Version (dependent) and
						// Prefix (principal) as the ActionMap key.
						currentAssociation.Mapper.Namespace = builder.cd("Role");
					}
					else if (currentPath.EndsWith("Association/ReferentialConstraint/Dependent")) {
						currentAssociation.Mapper.Location = builder.cd("Role");
					}
					else if (currentPath.EndsWith("Association/ReferentialConstraint/Principal/PropertyRef")) {
						currentAssociation.Mapper.Prefix = builder.cd("Name");
					}
					else if (currentPath.EndsWith("Association/ReferentialConstraint/Dependent/PropertyRef")) {
						currentAssociation.Mapper.Version = builder.cd("Name");
					}
					else if (getAnnotations && ((StringUtil.z(currentPath, "EntitySet/Annotation", true)))) {
						CaseInsensitiveNameComparer entitySet = currentSchema.Parameters.e();
						if (entitySet.Terms == null) {
							entitySet.Terms = new EntryList<ValueTermBuilder>();
						}
						AddAnnotation(entitySet.Terms, currentPath);
					}
					else if (getAnnotations && (StringUtil.HV(currentPath, "/edmx/dataservices/schema/entitytype/annotation"))) {
						if (currentEntityType.Handlers == null) {
							currentEntityType.Handlers = new EntryList<ValueTermBuilder>();
						}
						string term = builder.cd("Term");
						// The AlternateKeys term switches on alternate-key collection for the
						// nested records that follow. The annotation is still recorded as an
						// ordinary handler term.
						if (StringUtil.HV(term, "Keys.AlternateKeys")) {
							readingAlternateKeys = true;
						}
						AddAnnotation(currentEntityType.Handlers, currentPath);
					}
					else if (readingAlternateKeys && (StringUtil.HV(currentPath, "/edmx/dataservices/schema/entitytype/annotation/collection/record/propertyvalue/collection/record"))) {
						string recordType = builder.cd("Type");
						// A record whose Type does not match "Keys.PropertyRef" ends alternate-key
						// reading for the rest of this annotation.
						readingAlternateKeys = StringUtil.HV(recordType, "Keys.PropertyRef");
					}
					else if (readingAlternateKeys && (StringUtil.HV(currentPath, "/edmx/dataservices/schema/entitytype/annotation/collection/record/propertyvalue/collection/record/propertyvalue"))) {
						string propertyName = builder.cd("Property");
						if (StringUtil.HV(propertyName, "Name")) {
							string propertyPath = builder.cd("PropertyPath");
							alternateKeyProperties.Add(propertyPath);
						}
					}
					else if (loadProperties) {
						if (qualifiedName.Equals("PropertyRef") && (StringUtil.HV(currentPath, "/edmx/dataservices/schema/entitytype/key/propertyref"))) {
							// Key names are stored namespace-qualified. The Key element must come
							// before the Property elements for the IsReadOnly test below to see
							// them.
							currentEntityType.Names.Add(currentSchema.Namespace + "." + builder.cd("Name"));
						}
						else if (qualifiedName.Equals("Property") && (StringUtil.HV(currentPath, "/edmx/dataservices/schema/entitytype/property"))) {
							SortableEntry property = new SortableEntry();
							property.SortKey = builder.cd("Name");
							property.Label = ODataFormatter.NormalizeEdmType(builder.cd("Type"));
							property.IsVisible = StringUtil.HL(builder.cd("Nullable"), true);
							property.Description = builder.cd("MaxLength");
							// Scale and Precision are applied only when StringUtil.yi accepts the
							// text. Otherwise the defaults already on the property stay.
							if (!(StringUtil.Ts(builder.cd("Scale")) || (!(StringUtil.yi(builder.cd("Scale")))))) {
								property.SortIndex = StringUtil.Hi(builder.cd("Scale"), property.SortIndex);
							}
							if (!(StringUtil.Ts(builder.cd("Precision")) || (!(StringUtil.yi(builder.cd("Precision")))))) {
								property.Depth = StringUtil.Hi(builder.cd("Precision"), property.Depth);
							}
							for (int i = 0; i < builder.h(); i++) {
								if ((ignoredAttributes.IndexOf(builder.h(i).ToLower()) == (-1))) {
									property.Properties.T(builder.h(i), builder.s(i));
								}
							}
							if (currentEntityType.Names.Contains(currentSchema.Namespace + "." + property.SortKey)) {
								property.IsReadOnly = true;
							}
							else {
								property.IsReadOnly = false;
							}
							currentEntityType.Properties.Add(property);
							currentEntityType.PropertyMap.T(property.SortKey, property);
							string typeName = property.Label;
							// A "Collection(" type keeps only its element type in Label and is
							// flagged IsExpanded. For example, "Collection(Edm.String)" leaves
							// "Edm.String".
							if (property.Label.IndexOf("Collection(") == 0) {
								typeName = StringHelper2.G(typeName, 11, (typeName.Length - 1));
								property.Label = typeName;
								property.IsExpanded = true;
							}
							this.ResolvePropertyType(property, typeName);
						}
						else if (getAnnotations && qualifiedName.Equals("Annotation")) {
							if (StringUtil.HV(currentPath, "/edmx/dataservices/schema/entitytype/property/annotation")) {
								SortableEntry property = currentEntityType.Properties.e();
								if (property.Children == null) {
									property.Children = new EntryList<ValueTermBuilder>();
								}
								AddAnnotation(property.Children, currentPath);
							}
						}
						else if (qualifiedName.Equals("NavigationProperty")) {
							SortableEntry2 navigation = new SortableEntry2();
							navigation.Key = builder.cd("Name");
							if (ODataVersion >= 4) {
								if (!(StringUtil.Ts(builder.cd("ContainsTarget")))) {
									navigation.IsHidden = StringUtil.HL(builder.cd("ContainsTarget"), false);
								}
								navigation.Category = builder.cd("Partner");
								navigation.Value = builder.cd("Type");
								navigation.IsEnabled = StringUtil.HL(builder.cd("Nullable"), true);
							}
							else {
								navigation.Tag = builder.cd("ToRole");
								navigation.Label = builder.cd("FromRole");
								navigation.Description = builder.cd("Relationship");
							}
							currentEntityType.Bindings.Add(navigation);
						}
						else if (((qualifiedName.Equals("ReferentialConstraint")) && (ODataVersion >= 4)) && (currentEntityType.Bindings.l() > 0)) {
							SortableEntry2 navigation = currentEntityType.Bindings.e();

							RequestSettings constraint = new RequestSettings();
							constraint.Culture = builder.cd("Property");
							constraint.Flags = builder.cd("ReferencedProperty");
							if (navigation.Actions == null) {
								navigation.Actions = new EntryList<RequestSettings>();
							}
							navigation.Actions.Add(constraint);
							constraint.Provider = navigation;
							EntryList<RequestSettings> constraints = currentEntityType.ActionMap.X(constraint.Culture);
							if (constraints == null) {
								constraints = new EntryList<RequestSettings>();
								currentEntityType.ActionMap.T(constraint.Culture, constraints);
							}
							constraints.Add(constraint);
							if (currentEntityType.PropertyMap.ContainsKey(constraint.Culture)) {
								currentEntityType.PropertyMap.X(constraint.Culture).Metadata = navigation;
							}
						}
						else if (qualifiedName.Equals("ComplexType")) {
							StructuralDefinition complexType = new StructuralDefinition();
							complexType.Namespace = builder.cd("Name");
							complexType.DefaultValue = builder.cd("BaseType");
							complexType.IsNullable = StringUtil.HL(builder.cd("OpenType"), false);
							complexType.TypeName = currentSchema.Namespace;
							currentComplexType = complexType;
							// Complex and enum types are keyed as Namespace + "." + Name, the same
							// form ResolvePropertyType and BuildModel test with ContainsKey.
							currentSchema.Annotations.T(complexType.TypeName + "." + complexType.Namespace, currentComplexType);
						}
						else if (qualifiedName.Equals("EnumType")) {
							Int32PropertyInfo enumType = new Int32PropertyInfo();
							enumType.Namespace = builder.cd("Name");
							string isFlags = builder.cd("IsFlags");
							string underlyingType = builder.cd("UnderlyingType");
							if (!(StringUtil.Ts(isFlags))) {
								enumType.IsNullable2 = StringUtil.HL(isFlags, false);
							}
							if (!(StringUtil.Ts(underlyingType))) {
								enumType.TypeName2 = underlyingType;
							}
							enumType.TypeName = currentSchema.Namespace;
							currentComplexType = enumType;
							currentSchema.Annotations.T(enumType.TypeName + "." + enumType.Namespace, currentComplexType);
						}
						else if (qualifiedName.Equals("Property") && (StringUtil.HV(currentPath, "/edmx/dataservices/schema/complextype/property"))) {
							SortableEntry property = new SortableEntry();
							property.SortKey = builder.cd("Name");
							property.Label = builder.cd("Type");
							property.IsVisible = StringUtil.HL(builder.cd("Nullable"), true);
							property.Description = builder.cd("MaxLength");
							property.IsReadOnly = false;
							string typeName = property.Label;
							if (property.Label.IndexOf("Collection(") == 0) {
								property.IsExpanded = true;
								typeName = StringHelper2.G(typeName, 11, (typeName.Length - 1));
							}
							this.ResolvePropertyType(property, typeName);
							for (int i = 0; i < builder.h(); i++) {
								property.Properties.T(builder.h(i), builder.s(i));
							}
							currentComplexType.Members.Add(property);
						}
					}
				}
			}
			catch (Exception e) {
				// No exception escapes a callback. The first one is kept for BuildModel, and later
				// callbacks become no-ops.
				lastError = e;
			}
		}

		/// <summary>
		/// Every attribute of the current element is passed to the expression with the element
		/// path. The expression is then remembered so that text content closing later can be added
		/// to it.
		/// </summary>
		private void ApplyAttributes(ExpressionBase expression, string path) {
			for (int i = 0; i < builder.h(); i++) {
				string value = builder.s(i);
				string name = builder.h(i);
				expression.Fn(name, value, path);
			}
			currentExpression = expression;
		}

		/// <summary>
		/// An element ending in "/Annotation" starts a new term: its Term attribute becomes Term
		/// and every other attribute goes into Text. A PropertyValue inside an annotation's Record
		/// adds its attributes to the entry terms.e() returns. Other paths are ignored.
		/// </summary>
		private void AddAnnotation(EntryList<ValueTermBuilder> terms, string path) {
			if (path.EndsWith("/Annotation")) {
				ValueTermBuilder term = new ValueTermBuilder();
				for (int i = 0; i < builder.h(); i++) {
					if (builder.h(i).Equals("Term")) {
						term.Term = builder.s(i);
					}
					else {
						term.Text.T(builder.h(i), builder.s(i));
					}
				}
				terms.Add(term);
			}
			else if (StringUtil.z(path, "/Annotation/Record/", true)) {
				if (path.EndsWith("PropertyValue")) {
					for (int i = 0; i < builder.h(); i++) {
						ValueTermBuilder term = terms.e();
						term.Text.T(builder.h(i), builder.s(i));
					}
				}
			}
		}

		/// <summary>
		/// Tests that depend on the path run before the path is shortened, so currentPath still
		/// ends with the closing element. The Transformations handling runs after shortening and
		/// uses qualifiedName only.
		/// </summary>
		public void OnEndElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
			try {
				qualifiedName = StripPrefix(qualifiedName);
				if (readingAlternateKeys) {
					if (StringUtil.HV(currentPath, "/edmx/dataservices/schema/entitytype/annotation/collection/record/propertyvalue/collection")) {
						// The end of the inner collection closes one alternate-key group. A new
						// list is started so the next group does not share entries with this one.
						currentEntityType.Groups.X(alternateKeyProperties);
						alternateKeyProperties = new EntryList<string>();
					}
					else if (StringUtil.HV(currentPath, "/edmx/dataservices/schema/entitytype/annotation")) {
						string termName = builder.cd("Term");
						if (StringUtil.HV(termName, "Keys.AlternateKey")) {
							readingAlternateKeys = false;
						}
					}
				}
				// Enum-member text under an entity property's annotation goes to the term taken
				// from that property's Children. It requires both getAnnotations and
				// loadProperties and non-empty text.
				if (((getAnnotations) && (qualifiedName.Equals("EnumMember"))) && ((loadProperties) && ((!(StringUtil.Ts(currentText)) && (StringUtil.HV(currentPath, "/edmx/dataservices/schema/entitytype/property/annotation/enummember")))))) {
					ValueTermBuilder term = currentEntityType.Properties.e().Children.e();
					if (term.EnumMembers == null) {
						term.EnumMembers = new EntryList<string>();
					}
					term.EnumMembers.Add(currentText);
				}
				else if (((((getAnnotations) && (currentExpression != null)) && (currentPath.Contains("/Schema/Annotations/Annotation"))) && (((currentPath.EndsWith("Collection/String")) || (currentPath.EndsWith("Collection/Int")) || (currentPath.EndsWith("Collection/Bool")) || (currentPath.EndsWith("Collection/PropertyPath")))))) 
				{
					currentExpression.Fn(localName, currentText, currentPath);
				}
				else if (((getAnnotations && qualifiedName.Equals("String")) && (loadProperties)) && (!(StringUtil.Ts(currentText))))
				{
					if (StringUtil.HV(currentPath, "/edmx/dataservices/schema/entitytype/property/annotation/string")) {
						SortableEntry property = currentEntityType.Properties.e();
						if (property.Children == null) {
							property.Children = new EntryList<ValueTermBuilder>();
						}
						property.Children.e().Text.T("String", currentText);
					}
					else if (((getAnnotations) && (StringUtil.HV(currentPath, "/edmx/dataservices/schema/entitytype/annotation/string")))) {
						if (currentEntityType.Handlers == null) {
							currentEntityType.Handlers = new EntryList<ValueTermBuilder>();
						}
						currentEntityType.Handlers.e().Text.T("String", currentText);
					}
				}

				// After an error, the path is no longer shortened, and element callbacks stop
				// extending it while lastError is set.
				if (this.lastError == null) {
					currentPath = currentPath.Substring(0, currentPath.LastIndexOf('/'));
				}

				// Inside the Transformations value, "aggregate", "filter" and "groupby" strings
				// set IsDebug, UseCache and IsRequired respectively. Closing the PropertyValue
				// ends the list.
				if (readingTransformations) {
					if (qualifiedName.Equals("PropertyValue")) {
						readingTransformations = false;
					}
					else if (qualifiedName.Equals("String")) {
						if (currentText.Equals("aggregate")) {
							capabilities.IsDebug = true;
						}
						else if (currentText.Equals("filter")) {
							capabilities.UseCache = true;
						}
						else if (currentText.Equals("groupby")) {
							capabilities.IsRequired = true;
						}
					}
				}
			}
			catch (Exception e) {
				lastError = e;
			}
		}

		/// <summary>
		/// Edm primitive types need no resolution. A type already declared in the current schema is
		/// linked at once, and an enum target also gets ".Edm.String" appended to Label. Any other
		/// type is deferred with its alias-resolved name for BuildModel to match across all
		/// schemas.
		/// </summary>
		private void ResolvePropertyType(SortableEntry property, string typeName) {
			if (!(typeName.StartsWith("Edm."))) {
				{
					if ((currentSchema.Annotations.ContainsKey(typeName))) {
						SetComplexParent(currentSchema.Annotations.X(typeName), property, currentEntityType);
						if (((property.ParentNode) is Int32PropertyInfo)) {
							property.Label = property.Label + ".Edm.String";
						}
					}
					else {
						ReaderContext pending = new ReaderContext();
						pending.Source = currentEntityType;
						pending.Target = property;
						pending.Label = (ResolveAlias(typeName));
						pendingComplexTypes.Add(pending);
					}
				}
			}
		}

		/// <summary>
		/// Sets ParentNode and then follows the DefaultValue (BaseType) chain through every schema,
		/// recursing. ParentNode is overwritten at each step, so it ends at the last base type
		/// found. For example, Address with base NS.Base ends with ParentNode = Base.
		/// </summary>
		private void SetComplexParent(StructuralDefinition complexType, SortableEntry property, SchemaElement entityType) {
			property.ParentNode = complexType;
			if ((StringUtil.Ts(complexType.DefaultValue))) {
				return;
			}
			StructuralDefinition baseType = null;
			foreach (SchemaCatalog2 schema in feed.Entries) {
				if ((schema.Annotations.ContainsKey(complexType.DefaultValue))) {
					baseType = schema.Annotations.X(complexType.DefaultValue);
					break;
				}
			}
			if ((baseType != null)) {
				SetComplexParent(baseType, property, entityType);
			}
		}

		/// <summary>
		/// A name with a colon is reduced using the position just past the first colon, and a name
		/// without a colon is returned unchanged. This lets prefixed names like "edmx:Edmx" match
		/// the unprefixed path segments.
		/// </summary>
		private string StripPrefix(string name) 
		{
			string result;

			if ((name.IndexOf(':') != (-1))) 
			{
				result = StringHelper2.l(name, name.IndexOf(':') + 1);
			}
			else 
			{
				result = name;
			}
			return result;
		}

		#endregion Methods 

		public void Finish() { }
	}
}
