/*
 * Builds an in-memory model of XSD schemas and runs searches against NetSuite's SOAP web services.
 * SchemaImporter gives schema text to an XPathBuilder and receives ProcessSchemaElement and
 * EndSchemaElement calls as the parse moves through elements. Those callbacks track the current
 * element path and which top-level block is open, and they register simple types, complex types,
 * their members and base types under "prefix:name" keys. Namespace prefixes, prefix-to-file
 * mappings, type definitions and imported file names live in static maps partitioned by API
 * version and sandbox flag, so importers with the same partition share and extend one model under
 * locks. Each xsd:import element starts a recursive import, either from a local metadata folder or
 * by download followed by a save to that folder. SearchConnector assembles a search request with
 * paging preferences, sends it and hands the response to a SearchResultMapper.
 */
using System;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;

namespace NetSuiteConnector{
	/// <summary>
	/// Receives parse events for one schema document; a referenced schema gets its own importer,
	/// which shares this one's partition.
	/// </summary>
	class SchemaImporter : NetSuiteConnectorBase, ISchemaHandler{
		/// <summary>
		/// Each pair maps an xmlns prefix at index 0 to the shorter prefix at index 1, under which
		/// ReadSchemaNamespaces registers it; other prefixes are kept as declared.
		/// </summary>
		private static string[] CustomerTypeAlias = new string[]{"tranCustomersTyp","tranCustTyp"};
		private static string[] EmployeeTypeAlias = new string[]{"tranEmployeesTyp","tranEmpTyp"};
		private static string[] FinancialTypeAlias = new string[]{"tranFinancialTyp","tranFinTyp"};
		/// <summary>
		/// These instance maps and importedFiles are replaced by the partition's shared structures
		/// in InitializeSharedState, which both constructors call last, so the empty initial values
		/// are not used after construction.
		/// </summary>
		private ColumnMap namespaces = new ColumnMap();
		private ColumnMap schemaFiles = new ColumnMap();
		
		private ColumnMap typeDefinitions = new ColumnMap();
		
		/// <summary>
		/// Process-wide list, neither partitioned nor locked; RegisterImportedSchema adds a schema
		/// only when the list does not already contain it.
		/// </summary>
		private static TypedList<string> importedSchemas = new TypedList<string>();
		public static void RegisterImportedSchema(string schema){
			bool exists = importedSchemas.Contains(schema);
			if(exists == false){
				importedSchemas.Add(schema);
			}
		}
		/// <summary>
		/// Returns the static list instance itself rather than a copy, so the caller sees later
		/// registrations, and any change it makes is seen by every importer.
		/// </summary>
		public static TypedList<string> GetImportedSchemas(){
			TypedList<string> result = importedSchemas;
			return result;
		}
		/// <summary>
		/// Each Shared* map holds one inner structure per partitionKey; the paired lock string is
		/// held both when the outer map is read or filled and when the aliased inner structure is
		/// changed.
		/// </summary>
		private static ColumnMap SharedNamespaces = new ColumnMap();
		private static string NamespaceLock = "";
		private static ColumnMap SharedSchemaFiles = new ColumnMap();
		private static string SchemaFileLock = "";
		private static ColumnMap SharedTypeDefinitions = new ColumnMap();
		public static string TypeDefinitionLock = "";
		
		private ColumnList importedFiles = new ColumnList();
		
		/// <summary>
		/// In every callback this reader's attribute accessors are queried by index for the element
		/// currently being reported.
		/// </summary>
		internal XPathBuilder AttributeReader = new XPathBuilder();
		
		private static ColumnMap SharedImportedFiles = new ColumnMap();
		
		/// <summary>
		/// Holds the slash-separated chain of open element names; every callback compares it
		/// against fixed paths.
		/// </summary>
		private XmlStringBuilder currentPath = new XmlStringBuilder();
		/// <summary>
		/// Set by ImportReferencedSchema when a nested import fails; while it is non-null both
		/// element callbacks do nothing, and ImportSchemaContent rethrows it after the parse.
		/// </summary>
		private System.Exception error = null;
		/// <summary>
		/// Location of the schema being parsed; the callbacks derive the file name and prefix of
		/// each registered type from it.
		/// </summary>
		private string schemaLocation = "";
		/// <summary>
		/// Name of the top-level type whose children are being read; empty when no block is open or
		/// when the open block's type was already registered, so the children of an already known
		/// type are skipped.
		/// </summary>
		private string currentTypeName = "";
		/// <summary>
		/// Kept when ValueHelper.sR returns true for the constructor's apiVersion.
		/// </summary>
		private string version = "2013_1";
		private string partitionKey = ""; //due to static instances being thread-shared, they need to be partitioned by version
		private bool useSandbox = false; //partition static data by whether or not this is a sandbox
		/// <summary>
		/// Taken from the context's exceptiononfilewrite setting; when false, failures while
		/// creating, listing or writing the metadata folder are only logged. Read failures are
		/// rethrown regardless of this flag.
		/// </summary>
		private bool throwOnFileError = true;
		/// <summary>
		/// -1 outside any top-level block, 0 inside xsd:import, 1 inside complexType, 2 inside
		/// simpleType; set in ProcessSchemaElement and reset to -1 in EndSchemaElement.
		/// </summary>
		private int section = -1;
		private static string ImportedFilesLock = "";
		/// <summary>
		/// This constructor does not set i, and ImportSchemaContent returns without parsing while i
		/// is null.
		/// </summary>
		public SchemaImporter(string apiVersion, bool sandbox){
			bool flag = ValueHelper.sR(apiVersion);
			if(flag == false){
				this.version = apiVersion;
			}
			this.useSandbox = sandbox;
			
			// The partition key keeps sandbox and production data apart: an apiVersion of 2013_1
			// gives "2013_1" in production and "sandbox2013_1" in sandbox.
			flag = !sandbox;
			if(flag == false){
				partitionKey = "sandbox" + apiVersion;
			}
			else{
				partitionKey = version;
			}
			// Must follow the partitionKey assignment, because the shared maps are selected by
			// that key.
			InitializeSharedState();
		}
		/// <summary>
		/// Partitions the same way as the other constructor, but it also stores the context, from
		/// which the import and folder logic read their settings, and it applies
		/// exceptiononfilewrite when that setting is given.
		/// </summary>
		public SchemaImporter(RequestContext context, string apiVersion, bool sandbox){
			this.i = context;
			bool flag = ValueHelper.sR(context.oS("exceptiononfilewrite"));
			if(flag == false){
				this.throwOnFileError = ValueHelper.I(context.oS("exceptiononfilewrite"), true);
			}
			flag = ValueHelper.sR(apiVersion);
			if(flag == false){
				this.version = apiVersion;
			}
			this.useSandbox = sandbox;
			
			flag = !sandbox;
			if(flag == false){
				partitionKey = "sandbox" + apiVersion;
			}
			else{
				partitionKey = version;
			}
			
			InitializeSharedState();
		}
		
		/// <summary>
		/// Parses one schema's text unless its file name was already imported in this partition.
		/// schemaLocation is set before the parse because the callbacks derive each type's prefix
		/// and file name from it. After the parse a stored error is rethrown: a SoapFaultException
		/// as it is, and anything else wrapped in a new SoapFaultException with code "500".
		/// </summary>
		public void ImportSchemaContent(string content, string location){
			bool flag = this.i != null;
			if(flag == true){
				flag = !IsAlreadyImported(location);
				if(flag == true){
					schemaLocation = location;
					// The reader is given this importer, an ISchemaHandler, before Hi receives the
					// content.
					AttributeReader.j(this);
					AttributeReader.D(false);
					AttributeReader.O(false);
					AttributeReader.Hi(content);
					flag = error != null;
					if(flag == true){
						flag = !(error is SoapFaultException);
						if(flag == false)	{
							throw (SoapFaultException)error;
						}
						throw new SoapFaultException("500", ValueHelper.FU(error));
					}
				}
			}
		}
		
		/// <summary>
		/// The check and the add happen under one lock, so two threads importing the same file
		/// cannot both go ahead. The name is recorded before parsing starts, so a later call with
		/// the same file name returns true even if that parse failed. Locations are compared
		/// through GetSchemaFileName, so two locations that map to the same name count as one file.
		/// </summary>
		private bool IsAlreadyImported(string location){
			string fileName;
			System.Threading.Monitor.Enter(ImportedFilesLock);
			try{
				fileName = this.GetSchemaFileName(location);
				bool flag = !importedFiles.Contains(fileName);
				if(flag == false){
					return true;
				}
				importedFiles.Add(fileName);
			}finally{
				System.Threading.Monitor.Exit(ImportedFilesLock);
			}
			return false;
		}
		
		/// <summary>
		/// For each of the four shared structures, under its own lock, adds the partition's entry
		/// when missing and then points the instance field at it. From then on all importers with
		/// the same partitionKey read and write the same maps and list.
		/// </summary>
		private void InitializeSharedState(){
			System.Threading.Monitor.Enter(NamespaceLock);
			try{
				bool exists = SharedNamespaces.ContainsKey(partitionKey);
				if(exists == false){
					SharedNamespaces.Y(partitionKey, new ColumnMap());
				}
				namespaces = (ColumnMap)SharedNamespaces.e(partitionKey);
			}finally{
				System.Threading.Monitor.Exit(NamespaceLock);
			}
			System.Threading.Monitor.Enter(SchemaFileLock);
			try{
				bool exists = SharedSchemaFiles.ContainsKey(partitionKey);
				if(exists == false){
					SharedSchemaFiles.Y(partitionKey, new ColumnMap());
				}
				schemaFiles = (ColumnMap)SharedSchemaFiles.e(partitionKey);
			}finally{
				System.Threading.Monitor.Exit(SchemaFileLock);
			}
			System.Threading.Monitor.Enter(TypeDefinitionLock);
			try{
				bool exists = SharedTypeDefinitions.ContainsKey(partitionKey);
				if(exists == false){
					SharedTypeDefinitions.Y(partitionKey, new ColumnMap());
				}
				typeDefinitions = (ColumnMap)SharedTypeDefinitions.e(partitionKey);
			}finally{
				System.Threading.Monitor.Exit(TypeDefinitionLock);
			}
			System.Threading.Monitor.Enter(ImportedFilesLock);
			try{
				bool exists = SharedImportedFiles.ContainsKey(partitionKey);
				if(exists == false){
					SharedImportedFiles.Y(partitionKey, new ColumnList());
				}
				importedFiles = (ColumnList)SharedImportedFiles.e(partitionKey);
			}finally{
				System.Threading.Monitor.Exit(ImportedFilesLock);
			}
		}
		
		/// <summary>
		/// This and the other empty callbacks fulfil ISchemaHandler and are ignored; only element
		/// start and end events build the model.
		/// </summary>
		public void OnNotice(string text){
		}
		
		public void OnWarning(string text){
		}
		
		public void OnProgress(int code, string text){
		}
		
		public void OnFieldValues(string name, string[] values){
		}
		
		public void OnComment(string text){
		}
		
		public void OnDebug(string text){
		}
		
		public void OnInfo(string text){
		}
		
		public void OnPropertyChanged(string name, string value){
		}
		
		public void OnTraceMessage(string name, string value){
		}
		
		/// <summary>
		/// Runs for each opening element. Element names are added to the path without their prefix,
		/// so prefixes such as xsd: never appear in the compared paths. The top-level names that
		/// choose a section are matched without regard to case, but the paths inside a section are
		/// matched with exact case.
		/// </summary>
		public void ProcessSchemaElement(string namespaceUri, string localName, string elementName, bool isEmpty){
		
			bool flag = error == null;
			if(flag == true){
				currentPath.Gu("/" + StripPrefix(elementName));
				flag = !(currentPath.ToString().Equals("/schema"));
				if(flag == false){
					// Runs only for the root element. It registers namespace prefixes before any
					// type is read, so that GetPrefixForLocation can resolve the current file.
					ReadSchemaNamespaces();
				}
				// A section can be chosen only while none is open or an import is open; inside a
				// complexType or simpleType the section stays fixed until EndSchemaElement resets
				// it.
				flag = section <= 0;
				if(flag == true){
					flag = !(currentPath.ToString().ToLower().Equals("/schema/import"));
					if(flag == false){
						section = 0;
					}
					else{
						flag = !(currentPath.ToString().ToLower().Equals("/schema/complextype"));
						if(flag == false){
							section = 1;
						}else{
							flag = !(currentPath.ToString().ToLower().Equals("/schema/simpletype"));
							if(flag == false){
								section = 2;
							}
						}
					}
				}
				flag = section >= 0;
				if(flag == true){
					// Only the import element itself starts a nested import; elements inside an
					// import are ignored.
					flag = !(section == 0) || !(StripPrefix(elementName).Equals("import"));
					if(flag == false){
						ImportReferencedSchema();
					}else{
						flag = !(section == 2);
						if(flag == false){
							flag = !(currentPath.ToString().Equals("/schema/simpleType"));
							if(flag == false){
								// Types are keyed as "prefix:name", with the prefix found by a
								// reverse lookup of this schema's file; prefix p and name T give
								// p:T. A type already present, possibly registered by another
								// importer in the partition, is not replaced, and its children are
								// then skipped.
								flag = typeDefinitions.ContainsKey(GetPrefixForLocation(schemaLocation) + ":" + GetAttribute("name"));
								if(flag == false){
									currentTypeName = GetAttribute("name");
									PayloadHolder simpleType = new PayloadHolder();
									simpleType.Qualifier = currentTypeName;
									simpleType.Width = GetPrefixForLocation(schemaLocation);
									// Header receives the namespace URI bound to the prefix, and
									// Footer receives the schema's file name.
									simpleType.Header = (string)this.namespaces.e(simpleType.Width);
									simpleType.Footer = this.GetSchemaFileName(schemaLocation);
									RegisterTypeDefinition(currentTypeName, simpleType);
								}
							}else{
								flag = ValueHelper.sR(currentTypeName);
								if(flag == false){
									// Fetches the type registered when the block opened;
									// restriction and enumeration children update that object in
									// place.
									PayloadHolder simpleType = (PayloadHolder)typeDefinitions.e(GetPrefixForLocation(schemaLocation) + ":" + currentTypeName);
									flag = !(currentPath.ToString().Equals("/schema/simpleType/restriction"));
									if(flag == false){
										string baseType = GetAttribute("base");
										string basePrefix = "";
										// With no colon, or a colon at position 0, the whole value
										// stays as the base name and the prefix stays empty.
										flag = baseType.IndexOf(':') > 0;
										if(flag == true){
											basePrefix = StringHelper.s(baseType, 0, baseType.IndexOf(':'));
											baseType = StringHelper.L(baseType, baseType.IndexOf(':') + 1);
										}
										simpleType.RawText = basePrefix;
										simpleType.Unit = baseType;
									}else{
										flag = !(currentPath.ToString().Equals("/schema/simpleType/restriction/enumeration"));
										if(flag == false){
											// An enumeration value is added once even if it is
											// repeated.
											AddEnumerationValue(simpleType, GetAttribute("value"));
										}
									}
								}
							}
						}else{
							flag = !(section == 1);
							if(flag == false){
								// Same registration rule as for simple types, but the definition
								// is a ListConfigNode, so it can hold element and attribute member
								// lists.
								flag = !(currentPath.ToString().Equals("/schema/complexType"));
								if(flag == false){
									flag = typeDefinitions.ContainsKey(GetPrefixForLocation(schemaLocation) + ":" + GetAttribute("name"));
									if(flag == false){
										currentTypeName = GetAttribute("name");
										ListConfigNode complexType = new ListConfigNode();
										complexType.Qualifier = currentTypeName;
										complexType.Width = GetPrefixForLocation(schemaLocation);
										complexType.Header = (string)this.namespaces.e(complexType.Width);
										complexType.Footer = this.GetSchemaFileName(schemaLocation);
										RegisterTypeDefinition(currentTypeName, complexType);
									}
								}else{
									flag = ValueHelper.sR(currentTypeName);
									if(flag == false){
										ListConfigNode complexType = (ListConfigNode)typeDefinitions.e(GetPrefixForLocation(schemaLocation) + ":" + currentTypeName);
										// Direct sequence elements and attributes become members,
										// as do those inside a complexContent extension. Deeper
										// elements, such as one inside an anonymous type nested in
										// a sequence element, match none of these four paths and
										// are ignored.
										flag = !(currentPath.ToString().Equals("/schema/complexType/sequence/element") || currentPath.ToString().Equals("/schema/complexType/complexContent/extension/sequence/element") || currentPath.ToString().Equals("/schema/complexType/attribute") || currentPath.ToString().Equals("/schema/complexType/complexContent/extension/attribute"));
										if(flag == false){
											string typePrefix = "";
											string typeName = "";
											string memberName = "";
											string minOccurs = "";
											string maxOccurs = "";
											// The attributes are read in one pass; any that are
											// absent stay empty strings, and a type without a
											// colon keeps an empty prefix.
											for(int index = 0; index < AttributeReader.s(); index++){
												flag = AttributeReader.m(index).Equals("name");
												if(flag == true){
													memberName = AttributeReader.r(index);
												}else{
													flag = AttributeReader.m(index).Equals("type");
													if(flag == true){
														typeName = AttributeReader.r(index);
														flag = typeName.IndexOf(':') > 0;
														if(flag == true){
															typePrefix = StringHelper.s(typeName, 0, typeName.IndexOf(':'));
															typeName = StringHelper.L(typeName, typeName.IndexOf(':') + 1);
														}
													}else{
														flag = AttributeReader.m(index).Equals("minOccurs");
														if(flag == true){
															minOccurs = AttributeReader.r(index);
														}else{
															flag = AttributeReader.m(index).Equals("maxOccurs");
															if(flag == true){
																maxOccurs = AttributeReader.r(index);
															}
														}
													}
												}
											}
											ConfigNode member = new ConfigNode();
											member.Qualifier = memberName;
											member.Unit = typeName;
											member.Suffix = minOccurs;
											member.CustomFieldName = maxOccurs;
											member.RawText = typePrefix;
											member.Width = GetPrefixForLocation(schemaLocation);
											member.Header = (string)this.namespaces.e(complexType.Width);
											member.Footer = this.GetSchemaFileName(schemaLocation);
											// A member whose type has the xsd prefix gets no Key,
											// Prefix or Child. Other types are linked to their
											// definition only if it is already registered, so a
											// reference to a type defined later, or in a schema
											// not yet imported, keeps only Key and Prefix.
											flag = !typePrefix.Equals("xsd");
											if(flag == true){
												member.Key = typeName;
												member.Prefix = typePrefix;
												flag = typeDefinitions.ContainsKey(typePrefix + ":" + typeName);
												if(flag == true){
													member.Child = (ConfigNode)typeDefinitions.e(typePrefix + ":" + typeName);
												}
											}
											// The unprefixed element name chooses the target list:
											// element members go to QueryMap and attribute members
											// to HeaderMap.
											AddMember(complexType, StripPrefix(elementName), member);
										}else{
											flag = !(currentPath.ToString().Equals("/schema/complexType/complexContent/extension"));
											if(flag == false){
												string baseType = GetAttribute("base");
												string basePrefix = "";
												flag = baseType.IndexOf(':') > 0;
												if(flag == true){
													basePrefix = StringHelper.s(baseType, 0, baseType.IndexOf(':'));
													baseType = StringHelper.L(baseType, baseType.IndexOf(':') + 1);
												}else{
													// Without a colon the base is keyed under this
													// schema's file name rather than a namespace prefix,
													// and Child is set only if a type exists under that
													// key.
													basePrefix = this.GetSchemaFileName(schemaLocation);
												}
												complexType.Prefix = basePrefix;
												complexType.Key = baseType;
												flag = typeDefinitions.ContainsKey(basePrefix + ":" + baseType);
												if(flag == true){
													complexType.Child = (ConfigNode)typeDefinitions.e(basePrefix + ":" + baseType);
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Takes TypeDefinitionLock because the type object lives in the partition's shared map,
		/// where other importers can reach it.
		/// </summary>
		private void AddEnumerationValue(PayloadHolder type, string value){
			System.Threading.Monitor.Enter(TypeDefinitionLock);
			try{
				bool exists = type.Items.Contains(value);
				if(exists == false){
					type.Items.Add(value);
				}
			}finally{
				System.Threading.Monitor.Exit(TypeDefinitionLock);
			}
		}
		
		/// <summary>
		/// Any other element name leaves members null, and the member is dropped. Members are
		/// deduplicated by Qualifier within the chosen list, so a repeated member name keeps its
		/// first definition.
		/// </summary>
		private void AddMember(ListConfigNode type, string elementName, ConfigNode member){
			ColumnList members = null;
			bool flag = elementName.Equals("element");
			if(flag == true){
				members = type.QueryMap;
			}else{
				flag = elementName.Equals("attribute");
				if(flag == true){
					members = type.HeaderMap;
				}
			}
			flag = members != null;
			if(flag == true){
				bool isNew = true;
				System.Threading.Monitor.Enter(TypeDefinitionLock);
				try{
					for(int index = 0; index < members.I(); index++){
						ConfigNode existing = (ConfigNode)members.P(index);
						flag = existing.Qualifier.Equals(member.Qualifier);
						if(flag == true){
							isNew = false;
							break;
						}
					}
					flag = isNew;
					if(flag == true){
						members.Add(member);
					}
				}finally{
					System.Threading.Monitor.Exit(TypeDefinitionLock);
				}
			}
		}
		
		/// <summary>
		/// Runs for each closing element and mirrors ProcessSchemaElement, so the path stays in
		/// step only when every start has a matching end.
		/// </summary>
		public void EndSchemaElement(string namespaceUri, string localName, string elementName, bool isEmpty){
		
			bool flag = error == null;
			if(flag == true){
				// Pops the last path segment. Section and type name are reset when the path leaves
				// "/schema/", which is when a top-level block or the schema element closes.
				currentPath.f(currentPath.ToString().LastIndexOf('/'));
				flag = section < 0 || currentPath.ToString().ToLower().StartsWith("/schema/".ToLower());
				if(flag == false){
					section = -1;
					currentTypeName = "";
				}
			}
		}
		
		public void OnBinaryData(byte[] data){
		
		}
		
		/// <summary>
		/// A name without a colon is returned unchanged; otherwise the result comes from
		/// StringHelper.L, starting just past the first colon.
		/// </summary>
		private string StripPrefix(string name){
			string result;
			bool flag = name.IndexOf(':') != -1;
			if(flag == true){
				result = StringHelper.L(name, name.IndexOf(':') + 1);
			}else{
				result = name;
			}
			return result;
		}
		
		/// <summary>
		/// Remembers targetNamespace from the root element, and registers as a prefix, after the
		/// alias remap, every attribute for which AttributeReader.Y gives "xmlns". Then each prefix
		/// bound to the target namespace that has no file mapping yet is mapped to this schema's
		/// file name, which lets GetPrefixForLocation find the prefix for the types in this file.
		/// </summary>
		private void ReadSchemaNamespaces(){
			string prefix;
			string targetNamespace = "";
			for(int index = 0; index < AttributeReader.s(); index++){
				bool flag = AttributeReader.m(index).Equals("targetNamespace");
				if(flag == true){
					targetNamespace = AttributeReader.r(index);
				}else{
					flag = AttributeReader.Y(index).Equals("xmlns");
					if(flag == true){
						prefix = AttributeReader.m(index);
						flag = CustomerTypeAlias[0].Equals(prefix);
						if(flag == true){
							prefix = CustomerTypeAlias[1];
						}else{
							flag = EmployeeTypeAlias[0].Equals(prefix);
							if(flag == true){
								prefix = EmployeeTypeAlias[1];
							}else{
								flag = FinancialTypeAlias[0].Equals(prefix);
								if(flag == true){
									prefix = FinancialTypeAlias[1];
								}
							}
						}
						AddNamespacePrefix(prefix, AttributeReader.r(index));
					}
				}
			}
			bool matches = this.namespaces.ContainsValue(targetNamespace) && this.schemaFiles.ContainsKey(targetNamespace) == false;
			if(matches == true){
				System.Threading.Monitor.Enter(NamespaceLock);
				// The enumerator is obtained and iterated while the lock is held.
				IEnumerator2 keys;
				try{
					keys = this.namespaces.I();
				while(keys.nl()){
					string key = (string)keys.nc();
					matches = ((string)this.namespaces.e(key)).Equals(targetNamespace);
					if(matches == true){
						matches = this.schemaFiles.ContainsKey(key) == false;
						if(matches == true){
							string fileName = this.GetSchemaFileName(schemaLocation);
							AddSchemaFile(key, fileName);
						}
					}
				}
				}finally{
					System.Threading.Monitor.Exit(NamespaceLock);
				}
			}
		}
		
		/// <summary>
		/// Keeps the first URI registered for a prefix; a later declaration of the same prefix with
		/// another URI is ignored.
		/// </summary>
		private void AddNamespacePrefix(string prefix, string namespaceUri){
			System.Threading.Monitor.Enter(NamespaceLock);
			try{
				bool exists = this.namespaces.ContainsKey(prefix);
				if(exists == false){
					this.namespaces.Y(prefix, namespaceUri);
				}
			}finally{
				System.Threading.Monitor.Exit(NamespaceLock);
			}
		}
		
		/// <summary>
		/// The first mapping wins: a prefix already tied to a file is never remapped.
		/// </summary>
		private void AddSchemaFile(string prefix, string fileName){
			System.Threading.Monitor.Enter(SchemaFileLock);
			try{
				bool exists = this.schemaFiles.ContainsKey(prefix);
				if(exists == false){
					this.schemaFiles.Y(prefix, fileName);
				}
			}finally{
				System.Threading.Monitor.Exit(SchemaFileLock);
			}
		}
		
		/// <summary>
		/// Handles one xsd:import element, doing nothing when the imported file name is already
		/// mapped to a prefix. A self-reference only maps prefixes to the file. Otherwise the
		/// prefixes of the imported namespace are mapped to its file name, and a fresh importer
		/// parses the schema, taken from the metadata folder when a matching file is listed there,
		/// else downloaded and then written to the folder. Any exception is stored in error instead
		/// of leaving the parse callback.
		/// </summary>
		private void ImportReferencedSchema(){
			string location = "";
			string targetNamespace = "";
			for(int index = 0; index < AttributeReader.s(); index++){
				string attribute = AttributeReader.m(index);
				bool flag = attribute.Equals("schemaLocation");
				if(flag == true){
					location = AttributeReader.r(index);
				}else{
					flag = attribute.Equals("namespace");
					if(flag == true){
						targetNamespace = AttributeReader.r(index);
					}
				}
			}
			try{
				string fileName = this.GetSchemaFileName(location);
				bool flag = this.schemaFiles.ContainsValue(fileName);
				if(flag == false){
					flag = schemaLocation.Equals(location);
					if(flag == true){
						flag = this.namespaces.ContainsValue(targetNamespace);
						if(flag == true){
							System.Threading.Monitor.Enter(NamespaceLock);
							IEnumerator2 keys;
							try{
								keys = this.namespaces.I();
							while(keys.nl()){
								string key = (string)keys.nc();
								flag = ((string)this.namespaces.e(key)).Equals(targetNamespace);
								if(flag == true){
									AddSchemaFile(key, fileName);
								}
							}
							}finally{
								System.Threading.Monitor.Exit(NamespaceLock);
							}
						}
					}else{
						flag = this.namespaces.ContainsValue(targetNamespace);
						if(flag == true){
							System.Threading.Monitor.Enter(NamespaceLock);
							IEnumerator2 keys;
							try{
								keys = this.namespaces.I();
							while(keys.nl()){
								string key = (string)keys.nc();
								flag = ((string)this.namespaces.e(key)).Equals(targetNamespace);
								if(flag == true){
									flag = this.schemaFiles.ContainsKey(key) == false;
									if(flag == true){
										AddSchemaFile(key, fileName);
									}
								}
							}
							}finally{
								System.Threading.Monitor.Exit(NamespaceLock);
							}
						}
						// files stays empty when no metadata folder is configured, which forces
						// the download branch.
						string[] files = new string[]{};
						string folder = this.i.oS("netsuitemetadatafolder");
						flag = ValueHelper.sR(folder);
						if(flag == false){
							// The folder gets a trailing PathHelper.r() and then a sandbox_ or
							// production_ subfolder named with the context's version setting, so
							// each environment and version has its own cache.
							flag = folder.EndsWith(PathHelper.r());
							if(flag == false){
								folder += PathHelper.r();
							}
							flag = this.useSandbox == true;
							if(flag == true){
								folder += "sandbox_" + this.i.oS("version") + PathHelper.r();
							}else{
								folder += "production_" + this.i.oS("version") + PathHelper.r();
							}
							try{
								// The folder is created when ValueHelper.se returns false for it;
								// a failure is logged, and it is rethrown as ConnectorException
								// only when throwOnFileError is set.
								flag = ValueHelper.se(folder);
								if(flag == false){
									ValueHelper.Y(ValueHelper.sH(folder));
								}
							}catch(System.Exception ex){
								System.Exception cause = ex;
								NetSuiteConnectorBase.WriteLog(this.i, "Encountered an error when attempting to create a directory at " + folder + ".", 2);
								flag = this.throwOnFileError == true;
								if(flag == true){
									throw new ConnectorException(ValueHelper.FU(cause));
								}
							}
							flag = ValueHelper.sR(folder);
							if(flag == false){
								try{
									files = ValueHelper.j(folder, fileName);
								}catch(System.Exception ex){
									System.Exception cause = ex;
									NetSuiteConnectorBase.WriteLog(this.i, "Encountered an error when attempting to list files in " + folder + ".", 2);
									flag = this.throwOnFileError == true;
									if(flag == true){
										throw new ConnectorException(ValueHelper.FU(cause));
									}
								}
							}
						}
						// An empty listing means there is no cached copy, so the schema is fetched
						// from its location.
						flag = files.Length == 0;
						if(flag == true){
							SoapServiceClient client = CreateServiceClient();
							string content;
							try{
								content = client.h(location);
							}finally{
								flag = client.v();
								if(flag == false){
									client.m();
								}
							}
							// The nested importer shares this partition, so its types are visible
							// here once its parse returns. The content is written to the cache
							// only after that import succeeds; if it throws, no file is written.
							SchemaImporter importer = new SchemaImporter(this.i, this.version, this.useSandbox);
							importer.ImportSchemaContent(content, location);
							flag = ValueHelper.sR(folder);
							if(flag == false){
								// The cache path is the folder plus the name from
								// GetSchemaFileName, which is the same name passed to
								// ValueHelper.j when a later import looks for a cached copy.
								fileName = folder + fileName;
								try{
									ValueHelper.r(content, fileName);
								}catch(System.Exception ex){
									System.Exception cause = ex;
									NetSuiteConnectorBase.WriteLog(this.i, "Encountered an error when attempting to write to file " + fileName + ".", 2);
									flag = this.throwOnFileError == true;
									if(flag == true){
										throw new ConnectorException(ValueHelper.FU(cause));
									}
								}
							}
						}else{
							// A cached copy takes priority, and files[0] is used if several match.
							// A read failure is logged and always rethrown, whatever
							// throwOnFileError says, and the outer catch then stores it.
							string content = null;
							try{
								content = ValueHelper.U(files[0]);
							}catch(System.Exception ex){
								System.Exception cause = ex;
								NetSuiteConnectorBase.WriteLog(this.i, "Encountered an error when attempting to read from file " + files[0] + ".", 2);
								throw cause;
							}
							SchemaImporter importer = new SchemaImporter(this.i, this.version, this.useSandbox);
							// The cached copy is imported with its file name as the location.
							importer.ImportSchemaContent(content, fileName);
						}
					}
				}
			}catch(System.Exception ex){
				System.Exception cause = ex;
				this.error = cause;
			}
		}
		
		/// <summary>
		/// Reverse lookup in the partition's prefix-to-file map: returns the first key met whose
		/// file equals this location's file name, or an empty string when none matches, which leads
		/// to keys such as ":T".
		/// </summary>
		private string GetPrefixForLocation(string location){
			string prefix = "";
			string fileName = this.GetSchemaFileName(location);
			bool flag = this.schemaFiles.ContainsValue(fileName);
			if(flag == true){
				IEnumerator2 keys;
				System.Threading.Monitor.Enter(SchemaFileLock);
				try{
					keys = this.schemaFiles.I();
				while(keys.nl()){
					string key = (string)keys.nc();
					string value = (string)this.schemaFiles.e(key);
					flag = value.Equals(fileName);
					if(flag == true){
						prefix = key;
						break;
					}
				}
				}finally{
					System.Threading.Monitor.Exit(SchemaFileLock);
				}
			}
			string result = prefix;
			return result;
		}
		
		private string GetSchemaFileName(string location){
			string fileName = location;
			bool flag = fileName.IndexOf("https://" + NetSuiteConnectorBase.GetWebServicesHost("webservices", this.useSandbox) + "/xsd/") == 0;
			if(flag == true){
				fileName = StringHelper.L(fileName, ("http://" + NetSuiteConnectorBase.GetWebServicesHost("webservices", this.useSandbox)).Length + 6);
				fileName = fileName.Replace("/", "_");
			}else{
				flag = fileName.LastIndexOf(PathHelper.r()) > 0;
				if(flag == true){
					fileName = StringHelper.L(fileName, fileName.LastIndexOf(PathHelper.r()) + 1);
				}
			}
			string result = fileName;
			return result;
		}
		
		/// <summary>
		/// Returns the value of the current element's first attribute with exactly this name, or an
		/// empty string when there is none.
		/// </summary>
		private string GetAttribute(string name){
			string value = "";
			for(int index = 0; index < AttributeReader.s(); index++){
				bool flag = AttributeReader.m(index).Equals(name);
				if(flag == true){
					value = AttributeReader.r(index);
					break;
				}
			}
			string result = value;
			return result;
		}
		
		/// <summary>
		/// Stores the definition under Width + ":" + name, where Width holds the prefix; an
		/// existing key is kept, so the first definition registered in the partition wins.
		/// </summary>
		public void RegisterTypeDefinition(string name, ConfigNode definition){
			System.Threading.Monitor.Enter(TypeDefinitionLock);
			try{
				bool exists = typeDefinitions.ContainsKey(definition.Width + ":" + name);
				if(exists == false){
					typeDefinitions.Y(definition.Width + ":" + name, definition);
				}
			}finally{
				System.Threading.Monitor.Exit(TypeDefinitionLock);
			}
		}
		
		/// <summary>
		/// Returns the partition's live type map, keyed "prefix:name", rather than a copy.
		/// </summary>
		public ColumnMap GetPortUrl(){
			ColumnMap result = typeDefinitions;
			return result;
		}
	}
	/// <summary>
	/// Sends a search request built from the caller's query and settings, and passes the response
	/// to a SearchResultMapper.
	/// </summary>
	class SearchConnector : NetSuiteConnectorBase, IConnectorCommand{
		/// <summary>
		/// Describes the accepted inputs and outputs as an rsb:info XML string, with
		/// NetSuiteConnectorBase.OutputSpec appended before the closing tag.
		/// </summary>
		public string GetConnectorInfo(){
			string info = "<rsb:info desc='Performs a search on NetSuite.'>" + "<ns prefix='netsuite' name='http://www.connector-vendor.example/ns?NetsuiteOps/v1/'/>" + "<input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' />" + "<input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' />" + "<input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' />" + "<input name='roleid'    desc='The id of the role for the user.' />" + "<input name='accountid' desc='The account associated with the user.' />" + "<input name='user'      desc='Your netsuite user name.' />" + "<input name='password'  desc='Your netsuite password.' />" + "<input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' />" + "<input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/>" + "<input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/>" + "<input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/>" + "<input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/>" + "<input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/>" + "<input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/>" + "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" + "<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>" + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" + "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" + "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" + "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" + "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" + "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" + "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" + "<input name='proxy_authtoken'   desc='The proxy authentication token.' />" + "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>" + "<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" + "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" + "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" + "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" + "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>" + "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" + "<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>" + "<input name=internalconfig#     desc='Sets a configuration setting on component.'/>" + "<input name='query' desc='The complete search query to submit to NetSuite. Do not include the soap Body tags.' required='true'/>" + "<input name='limit' desc='The maximum number of results to retrieve from NetSuite.'/>" + "<input name='pagesize' desc='The pagesize for each result set.' default='1000'/>" + "<input name='bodyfieldsonly' desc='A boolean determining if only body fields should be returned. Set this to false to return elements on line items.' default='true'/>" + "<input name='listnames' desc='A comma separated list of listnames to append to the output.'/>" + "<input name='tablename' desc='The name of the table being queried. This will be reflected in part of the aggregate output.'/>" + "<input name='isjoin'    desc='A boolean indicating if this is a join query. This will have an effect on the xpath and the names of the values that come back.' default='false'/>" + "<input name='pushonlist' desc='A list to push results on.'/>" + "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" + "<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>" + "<output name='*' desc='Outputs will vary depending on the query.'/>" + NetSuiteConnectorBase.OutputSpec + "</rsb:info>";
			return info;
		}
		/// <summary>
		/// Stores the context, requires webservicesurl, connects, builds the search preferences,
		/// sends the query and maps the response, in that order.
		/// </summary>
		public void ExecuteSearch(RequestContext context){
			i = context;
			RequireSetting("webservicesurl");
			Connect();
			string request = Soap.K();
			int limit = 0;
			// limit stays 0 unless the setting is present and ValueHelper.sn accepts it; 0 is the
			// value passed to the mapper when no limit is given.
			bool flag = ValueHelper.sR(context.oS("limit")) == false && ValueHelper.sn(context.oS("limit")) == true;
			if(flag == true){
				limit = ValueHelper.sK(context.oS("limit"));
			}
			int pageSize = 1000;
			// The 10 to 1000 range check and the limit adjustment apply only when pagesize is
			// supplied. With pagesize 500, a limit of 50 gives a page size of 50, a limit of 5
			// gives 10, and a limit of 0 or 2000 leaves 500. Without pagesize the page size stays
			// 1000 whatever the limit.
			flag = ValueHelper.sR(context.oS("pagesize")) == false && ValueHelper.sn(context.oS("pagesize")) == true;
			if(flag == true){
				pageSize = ValueHelper.sK(context.oS("pagesize"));
				flag = pageSize < 10 || pageSize > 1000;
				if(flag == true){
					throw ErrorFactory.I("Search", "The page size for searches must be at least 10 and can be no greater than 1000.");
				}
				flag = limit < pageSize && limit > 10;
				if(flag == true){
					pageSize = limit;
				}else{
					flag = limit < pageSize && limit <= 10 && limit > 0;
					if(flag == true){
						pageSize = 10;
					}
				}
			}
			string bodyFields = "";
			// bodyFieldsOnly is sent only when the setting is false; otherwise the element is left
			// out.
			flag = ValueHelper.I(context.oS("bodyfieldsonly"), true) == false;
			if(flag == true){
				bodyFields = "      <platformMsgs:bodyFieldsOnly>false</platformMsgs:bodyFieldsOnly>\r\n";
			}
			// The page size is concatenated into the format string and bodyFields fills {0};
			// disableSystemNotesForCustomFields is always sent as true.
			string preferences = string.Format("    <platformMsgs:searchPreferences>\r\n      <platformMsgs:pageSize>" + pageSize + "</platformMsgs:pageSize>\r\n      <platformMsgs:disableSystemNotesForCustomFields>true</platformMsgs:disableSystemNotesForCustomFields>\r\n{0}    </platformMsgs:searchPreferences>\r\n", bodyFields);
			request += preferences;
			request += BuildPreferencesXml(context);
			Soap.Y(request);
			Soap.j("search");
			// The messages namespace embeds the context's version setting; version 2013_1 gives
			// urn:messages_2013_1.platform.webservices.netsuite.com.
			Soap.P(string.Format("urn:messages_{0}.platform.webservices.netsuite.com", context.oS("version")));
			Soap.f(context.oS("query"));
			Soap.C(GetPortUrl());
			string response = Soap.r();
			TypedList<string> recordPaths = new TypedList<string>();
			// Non-join queries, where isjoin is unset or false, read rows from searchrow/basic,
			// and join queries read from searchrow itself. The recordlist path is added in both
			// cases, so row-based and record-based results are both mapped.
			flag = ValueHelper.sR(context.oS("isjoin")) || ValueHelper.I(context.oS("isjoin"), false) == false;
			if(flag == false){
				recordPaths.Add("/envelope/body/searchresponse/searchresult/searchrowlist/searchrow");
			}else{
				recordPaths.Add("/envelope/body/searchresponse/searchresult/searchrowlist/searchrow/basic");
			}
			recordPaths.Add("/envelope/body/searchresponse/searchresult/recordlist/record");
			TypedList<string> statusPaths = new TypedList<string>();
			statusPaths.Add("/envelope/body/searchresponse/searchresult/status/statusdetail");
			TypedList<string> listNames = new TypedList<string>();
			flag = ValueHelper.sR(context.oS("listnames")) == false;
			if(flag == true){
				string names = context.oS("listnames");
				string[] parts = StringHelper.r(names, ",");
				for(int index = 0; index < parts.Length; index++){
					listNames.Add(parts[index]);
				}
			}
			// pushexactnetsuiteaggregates and pushonlist are passed on only when set. The status
			// path, limit, base path, table name and list names are all given to the mapper before
			// L receives the response.
			SearchResultMapper mapper = new SearchResultMapper(context);
			flag = ValueHelper.sR(context.oS("pushexactnetsuiteaggregates")) == false;
			if(flag == true){
				mapper.m(ValueHelper.I(context.oS("pushexactnetsuiteaggregates"), false));
			}
			flag = ValueHelper.sR(context.oS("pushonlist")) == false;
			if(flag == true){
				mapper.I(context.oS("pushonlist"));
			}
			mapper.B(statusPaths);
			mapper.g(limit);
			mapper.f("/envelope/body/searchresponse/searchresult/");
			mapper.j(context.oS("tablename"));
			mapper.N(listNames);
			mapper.L(response, recordPaths, null, true);
		}
	}
}
