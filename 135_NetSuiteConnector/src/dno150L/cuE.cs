/*
 * Parses NetSuite XSD schema text into shared type maps and adds a SearchMoreWithId operation that
 * pages through search results. cuE gets its results through its r and M methods: r tracks the
 * element path, records namespace prefixes, simple types with their enumeration values, and
 * complex types with their elements, attributes and base types. On each import, r fetches or loads
 * the referenced file and parses it with a fresh cuE that shares the same caches. All maps are
 * static and keyed by version and sandbox, so every parser for one key fills and reads the same
 * data. cNY builds the searchMoreWithId SOAP body, sends it and hands the response to a cuf reader
 * with the row and status paths.
 */
using System;
namespace dno150L { 
   internal class cuE : cTu, Xd { 
      /// <summary>
      /// The first alias of each pair is rewritten to the second when read as an xmlns prefix, so
      /// both spellings end up under one prefix; for example "tranCustomersTyp" is stored as
      /// "tranCustTyp".
      /// </summary>
      private static string[] customerTypeAliases=new[] { "tranCustomersTyp","tranCustTyp", }; 
      private static string[] employeeTypeAliases=new[] { "tranEmployeesTyp","tranEmpTyp", }; 
      private static string[] financialTypeAliases=new[] { "tranFinancialTyp","tranFinTyp", }; 
      /// <summary>
      /// Static list of names filled by i and returned by c; it does not depend on cacheKey.
      /// </summary>
      private static ckv<string> registeredNames=new ckv<string>(  ); 
      /// <summary>
      /// Static maps from cacheKey to that key's own map; InitCaches points the instance fields
      /// below at the entry for this parser's key, so parsers with the same key share one map.
      /// </summary>
      private static ckG namespaceCaches=new ckG(  ); 
      private static string namespaceLock=""; 
      private static ckG locationCaches=new ckG(  ); 
      private static string locationLock=""; 
      private static ckG typeCaches=new ckG(  ); 
      public static string E=""; 
      private static ckG loadedFileCaches=new ckG(  ); 
      private static string loadedFileLock=""; 
      /// <summary>
      /// These four start as private empty maps but are replaced in InitCaches by the shared
      /// per-key maps, so writes here are seen by every parser with the same cacheKey.
      /// </summary>
      private ckG namespaces=new ckG(  ); 
      private ckG schemaLocations=new ckG(  ); 
      private ckG types=new ckG(  ); 
      private ckQ loadedFiles=new ckQ(  ); 
      internal XT Y=new XT(  ); 
      private cOi path=new cOi(  ); 
      /// <summary>
      /// Set by Import when fetching or parsing an imported file fails; once set, r ignores further
      /// elements, M stops tracking the path, and Q rethrows it after parsing ends.
      /// </summary>
      private Exception error=null; 
      private string currentLocation=""; 
      private string currentTypeName=""; 
      /// <summary>
      /// Default used when the version argument is rejected by cwv.cb.
      /// </summary>
      private string version="2013_1"; 
      /// <summary>
      /// "sandbox"+version in sandbox mode, otherwise the version alone, so sandbox and production
      /// schemas never share cached maps.
      /// </summary>
      private string cacheKey=""; 
      private bool useSandbox=false; 
      private bool throwOnFileError=true; 
      /// <summary>
      /// -1 outside any tracked block, 0 inside an import, 1 inside a complexType, 2 inside a
      /// simpleType.
      /// </summary>
      private int section=-1; 
      /// <summary>
      /// A parser made here has no connection, so Q returns at once without parsing; it still
      /// attaches to the shared caches, so m() returns types that other parsers with the same key
      /// have filled.
      /// </summary>
      public cuE(string version,bool useSandbox) { 
         if ( !cwv.cb( version ) ) { 
            this.version=version; 
         }
         this.useSandbox=useSandbox; 
         if ( useSandbox ) { 
            this.cacheKey="sandbox"+version; 
         } else { 
            this.cacheKey=this.version; 
         }
         this.InitCaches(  ); 
      }
      /// <summary>
      /// The "exceptiononfilewrite" setting decides whether errors while creating folders, listing
      /// or writing cached files are thrown or only logged; it stays true when the setting is
      /// rejected by cwv.cb.
      /// </summary>
      public cuE(cQc connection,string version,bool useSandbox) { 
         this.clj=connection; 
         if ( !cwv.cb( connection.qy( "exceptiononfilewrite" ) ) ) { 
            this.throwOnFileError=cwv.T( connection.qy( "exceptiononfilewrite" ),true ); 
         }
         if ( !cwv.cb( version ) ) { 
            this.version=version; 
         }
         this.useSandbox=useSandbox; 
         if ( useSandbox ) { 
            this.cacheKey="sandbox"+version; 
         } else { 
            this.cacheKey=this.version; 
         }
         this.InitCaches(  ); 
      }
      /// <summary>
      /// Parses content as the schema found at location. IsLoaded is checked after the connection
      /// test, so a parser without a connection never marks a file as loaded. Errors set during
      /// parsing are rethrown after Y.II returns; a cQv is rethrown as is, and anything else is
      /// wrapped in a cQv with code "500".
      /// </summary>
      public void Q(string content,string location) { 
         if ( this.clj == null || this.IsLoaded( location ) ) { 
            return; 
         }
         this.currentLocation=location; 
         this.Y.Q( this ); 
         this.Y.c( false ); 
         this.Y.E( false ); 
         this.Y.II( content ); 
         if ( this.error != null ) { 
            if ( this.error is cQv ) { 
               throw (cQv)this.error; 
            }
            throw new cQv( "500",cwv.fx( this.error ) ); 
         }
      }
      /// <summary>
      /// Tests and marks in one locked step, so the first call for a file name returns false and
      /// every later call for the same name, from any parser with this cacheKey, returns true. The
      /// file is marked before its parse starts, so an import cycle that leads back to a file still
      /// being parsed stops here.
      /// </summary>
      private bool IsLoaded(string location) { 
         lock ( loadedFileLock ) { 
            string fileName=this.GetFileName( location ); 
            if ( this.loadedFiles.Contains( fileName ) ) { 
               return true; 
            }
            this.loadedFiles.Add( fileName ); 
            return false; 
         }
      }
      /// <summary>
      /// Each block creates the per-key map if it is missing and then adopts it. The
      /// create-then-fetch pair runs under one lock, so two parsers starting at once end up with
      /// the same map.
      /// </summary>
      private void InitCaches() { 
         lock ( namespaceLock ) { 
            if ( !namespaceCaches.ContainsKey( this.cacheKey ) ) { 
               namespaceCaches.N( this.cacheKey,new ckG(  ) ); 
            }
            this.namespaces=(ckG)namespaceCaches.o( this.cacheKey ); 
         }
         lock ( locationLock ) { 
            if ( !locationCaches.ContainsKey( this.cacheKey ) ) { 
               locationCaches.N( this.cacheKey,new ckG(  ) ); 
            }
            this.schemaLocations=(ckG)locationCaches.o( this.cacheKey ); 
         }
         lock ( E ) { 
            if ( !typeCaches.ContainsKey( this.cacheKey ) ) { 
               typeCaches.N( this.cacheKey,new ckG(  ) ); 
            }
            this.types=(ckG)typeCaches.o( this.cacheKey ); 
         }
         lock ( loadedFileLock ) { 
            if ( !loadedFileCaches.ContainsKey( this.cacheKey ) ) { 
               loadedFileCaches.N( this.cacheKey,new ckQ(  ) ); 
            }
            this.loadedFiles=(ckQ)loadedFileCaches.o( this.cacheKey ); 
         }
      }
      /// <summary>
      /// These callbacks are left empty; parsing state changes only in r and M.
      /// </summary>
      public void Lj(string e) { 
      }
      public void Lv(string e) { 
      }
      public void un(int e,string k) { 
      }
      public void uy(string e,string[] k) { 
      }
      public void LC(string e) { 
      }
      public void LX(string e) { 
      }
      public void Lh(string e) { 
      }
      public void uf(string e,string k) { 
      }
      public void uk(string e,string k) { 
      }
      /// <summary>
      /// Handles each opening element. The path holds local names only, so "xsd:complexType" inside
      /// "xsd:schema" compares as "/schema/complexType". section is only reassigned while it is -1
      /// or 0, so an import block can give way to a type block but a type block keeps its section
      /// until M clears it. Type keys are "prefix:name", with the prefix found from the current
      /// file; for example a complexType "Item" in a file mapped to "ns1" is stored as "ns1:Item".
      /// </summary>
      public void r(string uri,string localName,string name,bool isEmpty) { 
         if ( this.error != null ) { 
            return; 
         }
         this.path.eG( "/"+this.StripPrefix( name ) ); 
         // The root element's namespace declarations must be read before any type is keyed,
         // because GetNamespacePrefix depends on the file locations they register.
         if ( this.path.ToString(  ).Equals( "/schema" ) ) { 
            this.ReadSchemaNamespaces(  ); 
         }
         if ( this.section <= 0 ) { 
            if ( this.path.ToString(  ).ToLower(  ).Equals( "/schema/import" ) ) { 
               this.section=0; 
            } else if ( this.path.ToString(  ).ToLower(  ).Equals( "/schema/complextype" ) ) { 
               this.section=1; 
            } else if ( this.path.ToString(  ).ToLower(  ).Equals( "/schema/simpletype" ) ) { 
               this.section=2; 
            }
         }
         if ( this.section < 0 ) { 
            return; 
         }
         if ( this.section == 0 && this.StripPrefix( name ).Equals( "import" ) ) { 
            this.Import(  ); 
         } else if ( this.section == 2 ) { 
            if ( this.path.ToString(  ).Equals( "/schema/simpleType" ) ) { 
               // The first definition of a key wins; when the key already exists, currentTypeName
               // is left as it was, so the child elements that follow are applied to whatever type
               // it names.
               if ( !this.types.ContainsKey( this.GetNamespacePrefix( this.currentLocation )+":"+this.GetAttribute( "name" ) ) ) { 
                  this.currentTypeName=this.GetAttribute( "name" ); 
                  cNc simpleType=new cNc(  ); 
                  simpleType.U=this.currentTypeName; 
                  simpleType.y=this.GetNamespacePrefix( this.currentLocation ); 
                  simpleType.Q=(string)this.namespaces.o( simpleType.y ); 
                  simpleType.d=this.GetFileName( this.currentLocation ); 
                  this.J( this.currentTypeName,simpleType ); 
               }
            } else if ( !cwv.cb( this.currentTypeName ) ) { 
               cNc simpleType=(cNc)this.types.o( this.GetNamespacePrefix( this.currentLocation )+":"+this.currentTypeName ); 
               if ( this.path.ToString(  ).Equals( "/schema/simpleType/restriction" ) ) { 
                  string baseType=this.GetAttribute( "base" ); 
                  string basePrefix=""; 
                  // Only a colon after position 0 splits the base; with no colon, or a leading
                  // colon, basePrefix stays empty and the whole value is kept as the base name.
                  if ( baseType.IndexOf( ':' ) > 0 ) { 
                     basePrefix=ckz.c( baseType,0,baseType.IndexOf( ':' ) ); 
                     baseType=ckz.a( baseType,baseType.IndexOf( ':' )+1 ); 
                  }
                  simpleType.e=basePrefix; 
                  simpleType.n=baseType; 
               } else if ( this.path.ToString(  ).Equals( "/schema/simpleType/restriction/enumeration" ) ) { 
                  this.AddEnumerationValue( simpleType,this.GetAttribute( "value" ) ); 
               }
            }
         } else if ( this.section == 1 ) { 
            if ( this.path.ToString(  ).Equals( "/schema/complexType" ) ) { 
               if ( !this.types.ContainsKey( this.GetNamespacePrefix( this.currentLocation )+":"+this.GetAttribute( "name" ) ) ) { 
                  this.currentTypeName=this.GetAttribute( "name" ); 
                  cuc complexType=new cuc(  ); 
                  complexType.U=this.currentTypeName; 
                  complexType.y=this.GetNamespacePrefix( this.currentLocation ); 
                  complexType.Q=(string)this.namespaces.o( complexType.y ); 
                  complexType.d=this.GetFileName( this.currentLocation ); 
                  this.J( this.currentTypeName,complexType ); 
               }
            } else if ( !cwv.cb( this.currentTypeName ) ) { 
               cuc complexType=(cuc)this.types.o( this.GetNamespacePrefix( this.currentLocation )+":"+this.currentTypeName ); 
               if ( this.path.ToString(  ).Equals( "/schema/complexType/sequence/element" ) 
                  || this.path.ToString(  ).Equals( "/schema/complexType/complexContent/extension/sequence/element" ) 
                  || this.path.ToString(  ).Equals( "/schema/complexType/attribute" ) 
                  || this.path.ToString(  ).Equals( "/schema/complexType/complexContent/extension/attribute" ) ) { 
                  string memberPrefix=""; 
                  string memberType=""; 
                  string memberName=""; 
                  string minOccurs=""; 
                  string maxOccurs=""; 
                  // Walks the entries of Y by index and keeps the last value for each of name,
                  // type, minOccurs and maxOccurs; any of them that is absent stays an empty
                  // string.
                  for ( int index=0; index < this.Y.c(  ); index++ ) { 
                     if ( this.Y.d( index ).Equals( "name" ) ) { 
                        memberName=this.Y.H( index ); 
                     } else if ( this.Y.d( index ).Equals( "type" ) ) { 
                        memberType=this.Y.H( index ); 
                        if ( memberType.IndexOf( ':' ) > 0 ) { 
                           memberPrefix=ckz.c( memberType,0,memberType.IndexOf( ':' ) ); 
                           memberType=ckz.a( memberType,memberType.IndexOf( ':' )+1 ); 
                        }
                     } else if ( this.Y.d( index ).Equals( "minOccurs" ) ) { 
                        minOccurs=this.Y.H( index ); 
                     } else if ( this.Y.d( index ).Equals( "maxOccurs" ) ) { 
                        maxOccurs=this.Y.H( index ); 
                     }
                  }
                  cuY member=new cuY(  ); 
                  member.U=memberName; 
                  member.n=memberType; 
                  member.G=minOccurs; 
                  member.clm=maxOccurs; 
                  member.e=memberPrefix; 
                  member.y=this.GetNamespacePrefix( this.currentLocation ); 
                  member.Q=(string)this.namespaces.o( complexType.y ); 
                  member.d=this.GetFileName( this.currentLocation ); 
                  // Members typed in the "xsd" prefix get no type reference; any other prefix is
                  // kept with its type name, and the referenced type is linked only if that
                  // "prefix:type" key was already registered, so a type defined later in parsing
                  // is not linked here.
                  if ( !memberPrefix.Equals( "xsd" ) ) { 
                     member.L=memberType; 
                     member.C=memberPrefix; 
                     if ( this.types.ContainsKey( memberPrefix+":"+memberType ) ) { 
                        member.N=(cuY)this.types.o( memberPrefix+":"+memberType ); 
                     }
                  }
                  // name is the qualified element name passed to the callback. AddMember files the
                  // member as an element or an attribute by its local name.
                  this.AddMember( complexType,this.StripPrefix( name ),member ); 
               } else if ( this.path.ToString(  ).Equals( "/schema/complexType/complexContent/extension" ) ) { 
                  string baseType=this.GetAttribute( "base" ); 
                  string basePrefix=""; 
                  if ( baseType.IndexOf( ':' ) > 0 ) { 
                     basePrefix=ckz.c( baseType,0,baseType.IndexOf( ':' ) ); 
                     baseType=ckz.a( baseType,baseType.IndexOf( ':' )+1 ); 
                  } else { 
                     basePrefix=this.GetFileName( this.currentLocation ); 
                  }
                  complexType.C=basePrefix; 
                  complexType.L=baseType; 
                  if ( this.types.ContainsKey( basePrefix+":"+baseType ) ) { 
                     complexType.N=(cuY)this.types.o( basePrefix+":"+baseType ); 
                  }
               }
            }
         }
      }
      /// <summary>
      /// Lock-guarded and duplicate-free, because simple types live in the shared map and may be
      /// filled by parsers running at the same time.
      /// </summary>
      private void AddEnumerationValue(cNc simpleType,string value) { 
         lock ( E ) { 
            if ( !simpleType.s.Contains( value ) ) { 
               simpleType.s.Add( value ); 
            }
         }
      }
      /// <summary>
      /// kind is the local element name, so "element" goes to f and "attribute" goes to X, and any
      /// other name is dropped. A member whose U (the name attribute) matches one already in the
      /// list is ignored, so a type parsed twice keeps its first members.
      /// </summary>
      private void AddMember(cuc complexType,string kind,cuY member) { 
         ckQ members=null; 
         if ( kind.Equals( "element" ) ) { 
            members=complexType.f; 
         } else if ( kind.Equals( "attribute" ) ) { 
            members=complexType.X; 
         }
         if ( members == null ) { 
            return; 
         }
         lock ( E ) { 
            bool isNew=true; 
            for ( int index=0; index < members.g(  ); index++ ) { 
               cuY existing=(cuY)members.T( index ); 
               if ( existing.U.Equals( member.U ) ) { 
                  isNew=false; 
                  break; 
               }
            }
            if ( isNew ) { 
               members.Add( member ); 
            }
         }
      }
      /// <summary>
      /// Handles each closing element: the path is trimmed at its last '/' before the section test,
      /// so the test sees the parent path.
      /// </summary>
      public void M(string uri,string localName,string name,bool isEmpty) { 
         if ( this.error == null ) { 
            this.path.K( this.path.ToString(  ).LastIndexOf( '/' ) ); 
            // section and the current type are cleared once the path no longer starts with
            // "/schema/", which means a top-level block or the root element has closed.
            if ( !( this.section < 0 || this.path.ToString(  ).ToLower(  ).StartsWith( "/schema/".ToLower(  ) ) ) ) { 
               this.section=-1; 
               this.currentTypeName=""; 
            }
         }
      }
      public void Lk(byte[] e) { 
      }
      /// <summary>
      /// Returns the text after the first colon; for "xsd:element" the colon is at index 3, so
      /// ckz.a gets 4. A name with no colon is returned unchanged.
      /// </summary>
      private string StripPrefix(string name) { 
         string localName; 
         if ( name.IndexOf( ':' ) != -1 ) { 
            localName=ckz.a( name,name.IndexOf( ':' )+1 ); 
         } else { 
            localName=name; 
         }
         return localName; 
      }
      /// <summary>
      /// Runs on the root element. It records every xmlns declaration as prefix and URI, with the
      /// alias rewrite applied, and then gives this file's name to each prefix bound to the
      /// targetNamespace that has no file yet. That mapping is what later lets GetNamespacePrefix
      /// find this file's prefix.
      /// </summary>
      private void ReadSchemaNamespaces() { 
         string targetNamespace=""; 
         for ( int index=0; index < this.Y.c(  ); index++ ) { 
            if ( this.Y.d( index ).Equals( "targetNamespace" ) ) { 
               targetNamespace=this.Y.H( index ); 
            } else if ( this.Y.m( index ).Equals( "xmlns" ) ) { 
               string prefix=this.Y.d( index ); 
               if ( customerTypeAliases[0].Equals( prefix ) ) { 
                  prefix=customerTypeAliases[1]; 
               } else if ( employeeTypeAliases[0].Equals( prefix ) ) { 
                  prefix=employeeTypeAliases[1]; 
               } else if ( financialTypeAliases[0].Equals( prefix ) ) { 
                  prefix=financialTypeAliases[1]; 
               }
               this.AddNamespace( prefix,this.Y.H( index ) ); 
            }
         }
         // The key test uses the namespace URI itself; the loop below then checks each matching
         // prefix on its own.
         if ( this.namespaces.ContainsValue( targetNamespace ) && !this.schemaLocations.ContainsKey( targetNamespace ) ) { 
            ckk prefixes; 
            // Only fetching the key set is locked; the loop reads the map afterwards without the
            // lock.
            lock ( namespaceLock ) { 
               prefixes=this.namespaces.s(  ); 
            }
            while ( prefixes.qn(  ) ) { 
               string prefix=(string)prefixes.qr(  ); 
               if ( ((string)this.namespaces.o( prefix )).Equals( targetNamespace ) && !this.schemaLocations.ContainsKey( prefix ) ) { 
                  this.AddSchemaLocation( prefix,this.GetFileName( this.currentLocation ) ); 
               }
            }
         }
      }
      private void AddNamespace(string prefix,string uri) { 
         lock ( namespaceLock ) { 
            if ( !this.namespaces.ContainsKey( prefix ) ) { 
               this.namespaces.N( prefix,uri ); 
            }
         }
      }
      private void AddSchemaLocation(string prefix,string fileName) { 
         lock ( locationLock ) { 
            if ( !this.schemaLocations.ContainsKey( prefix ) ) { 
               this.schemaLocations.N( prefix,fileName ); 
            }
         }
      }
      /// <summary>
      /// Resolves one import element. It stops early when the file name is already registered as a
      /// location. Otherwise it binds the imported namespace's prefixes to the file and loads the
      /// file from the local metadata folder if a copy is there, or downloads it and then saves it.
      /// The file is parsed by a new cuE with the same version and sandbox flag, so its types land
      /// in the same shared maps. Any exception is stored in error rather than thrown.
      /// </summary>
      private void Import() { 
         string location=""; 
         string targetNamespace=""; 
         for ( int index=0; index < this.Y.c(  ); index++ ) { 
            string attributeName=this.Y.d( index ); 
            if ( attributeName.Equals( "schemaLocation" ) ) { 
               location=this.Y.H( index ); 
            } else if ( attributeName.Equals( "namespace" ) ) { 
               targetNamespace=this.Y.H( index ); 
            }
         }
         try { 
            string fileName=this.GetFileName( location ); 
            if ( this.schemaLocations.ContainsValue( fileName ) ) { 
               return; 
            }
            // A self-import only binds prefixes, and it rebinds prefixes that already have a file;
            // the branch below only fills prefixes that have none, and also loads the file.
            if ( this.currentLocation.Equals( location ) ) { 
               if ( this.namespaces.ContainsValue( targetNamespace ) ) { 
                  ckk prefixes; 
                  lock ( namespaceLock ) { 
                     prefixes=this.namespaces.s(  ); 
                  }
                  while ( prefixes.qn(  ) ) { 
                     string prefix=(string)prefixes.qr(  ); 
                     if ( ((string)this.namespaces.o( prefix )).Equals( targetNamespace ) ) { 
                        this.AddSchemaLocation( prefix,fileName ); 
                     }
                  }
               }
            } else { 
               if ( this.namespaces.ContainsValue( targetNamespace ) ) { 
                  ckk prefixes; 
                  lock ( namespaceLock ) { 
                     prefixes=this.namespaces.s(  ); 
                  }
                  while ( prefixes.qn(  ) ) { 
                     string prefix=(string)prefixes.qr(  ); 
                     if ( ((string)this.namespaces.o( prefix )).Equals( targetNamespace ) && !this.schemaLocations.ContainsKey( prefix ) ) { 
                        this.AddSchemaLocation( prefix,fileName ); 
                     }
                  }
               }
               string[] cachedFiles=new string[0]; 
               // Cached files go in a subfolder per mode and version, "sandbox_" or "production_"
               // followed by the connection's version and the separator from cki.qv, so schemas
               // from different environments do not mix.
               string folder=this.clj.qy( "netsuitemetadatafolder" ); 
               if ( !cwv.cb( folder ) ) { 
                  if ( !folder.EndsWith( cki.qv(  ) ) ) { 
                     folder=folder+cki.qv(  ); 
                  }
                  if ( this.useSandbox ) { 
                     folder=folder+"sandbox_"+this.clj.qy( "version" )+cki.qv(  ); 
                  } else { 
                     folder=folder+"production_"+this.clj.qy( "version" )+cki.qv(  ); 
                  }
                  try { 
                     if ( !cwv.cI( folder ) ) { 
                        cwv.N( cwv.cq( folder ) ); 
                     }
                  } catch ( Exception createError ) { 
                     cTu.c( this.clj,"Encountered an error when attempting to create a directory at "+folder+".",2 ); 
                     if ( this.throwOnFileError ) { 
                        throw new cwc( cwv.fx( createError ) ); 
                     }
                  }
                  // After a folder creation failure that is only logged, listing is still tried; a
                  // listing failure that is also only logged leaves cachedFiles empty, which
                  // forces a download.
                  if ( !cwv.cb( folder ) ) { 
                     try { 
                        cachedFiles=cwv.d( folder,fileName ); 
                     } catch ( Exception listError ) { 
                        cTu.c( this.clj,"Encountered an error when attempting to list files in "+folder+".",2 ); 
                        if ( this.throwOnFileError ) { 
                           throw new cwc( cwv.fx( listError ) ); 
                        }
                     }
                  }
               }
               // The first cached match is used when there are several; with none, the schema is
               // downloaded from its original location.
               if ( cachedFiles.Length == 0 ) { 
                  cNG client=this.a(  ); 
                  string content; 
                  try { 
                     content=client.N( location ); 
                  } finally { 
                     // The finally block runs client.W() when client.m() is false, even if
                     // client.N throws.
                     if ( !client.m(  ) ) { 
                        client.W(  ); 
                     }
                  }
                  cuE importer=new cuE( this.clj,this.version,this.useSandbox ); 
                  // Parsing comes before writing, so a download whose parse throws is not saved; a
                  // later run will download it again instead of loading the bad copy.
                  importer.Q( content,location ); 
                  if ( !cwv.cb( folder ) ) { 
                     fileName=folder+fileName; 
                     try { 
                        cwv.E( content,fileName ); 
                     } catch ( Exception writeError ) { 
                        cTu.c( this.clj,"Encountered an error when attempting to write to file "+fileName+".",2 ); 
                        if ( this.throwOnFileError ) { 
                           throw new cwc( cwv.fx( writeError ) ); 
                        }
                     }
                  }
               } else { 
                  string content=null; 
                  try { 
                     // Read failures are logged and always rethrown, whatever throwOnFileError
                     // says; the outer catch then stores them in error.
                     content=cwv.H( cachedFiles[0] ); 
                  } catch ( Exception readError ) { 
                     cTu.c( this.clj,"Encountered an error when attempting to read from file "+cachedFiles[0]+".",2 ); 
                     throw readError; 
                  }
                  cuE importer=new cuE( this.clj,this.version,this.useSandbox ); 
                  // The bare file name is passed as the location, so GetFileName returns the same
                  // key that was registered for it in schemaLocations.
                  importer.Q( content,fileName ); 
               }
            }
         } catch ( Exception importError ) { 
            this.error=importError; 
         }
      }
      /// <summary>
      /// Reverse lookup in schemaLocations: returns the first prefix whose file name matches
      /// location's file name, or an empty string, which makes type keys look like ":Name".
      /// </summary>
      private string GetNamespacePrefix(string location) { 
         string prefix=""; 
         string fileName=this.GetFileName( location ); 
         if ( this.schemaLocations.ContainsValue( fileName ) ) { 
            ckk prefixes; 
            lock ( locationLock ) { 
               prefixes=this.schemaLocations.s(  ); 
            }
            while ( prefixes.qn(  ) ) { 
               string key=(string)prefixes.qr(  ); 
               string value=(string)this.schemaLocations.o( key ); 
               if ( value.Equals( fileName ) ) { 
                  prefix=key; 
                  break; 
               }
            }
         }
         return prefix; 
      }
      private string GetFileName(string location) { 
         string fileName=location; 
         if ( fileName.IndexOf( "https://"+cTu.J( "webservices",this.useSandbox )+"/xsd/" ) == 0 ) { 
            fileName=ckz.a( fileName,("http://"+cTu.J( "webservices",this.useSandbox )).Length+6 ); 
            fileName=fileName.Replace( "/","_" ); 
         } else if ( fileName.LastIndexOf( cki.qv(  ) ) > 0 ) { 
            fileName=ckz.a( fileName,fileName.LastIndexOf( cki.qv(  ) )+1 ); 
         }
         return fileName; 
      }
      /// <summary>
      /// Returns the value paired with the first entry of Y named name, or an empty string when no
      /// entry matches, so later lookups on a missing attribute see "" rather than null.
      /// </summary>
      private string GetAttribute(string name) { 
         string value=""; 
         for ( int index=0; index < this.Y.c(  ); index++ ) { 
            if ( this.Y.d( index ).Equals( name ) ) { 
               value=this.Y.H( index ); 
               break; 
            }
         }
         return value; 
      }
      /// <summary>
      /// Keys by the type's own y prefix plus name; an existing key is kept, so the first parser to
      /// register a type wins.
      /// </summary>
      public void J(string name,cuY type) { 
         lock ( E ) { 
            if ( !this.types.ContainsKey( type.y+":"+name ) ) { 
               this.types.N( type.y+":"+name,type ); 
            }
         }
      }
      /// <summary>
      /// Returns the shared map itself, not a copy, so callers see later additions by any parser
      /// with the same cacheKey.
      /// </summary>
      public ckG m() { 
         return this.types; 
      }
      public static void i(string name) { 
         if ( !registeredNames.Contains( name ) ) { 
            registeredNames.Add( name ); 
         }
      }
      public static ckv<string> c() { 
         return registeredNames; 
      }
   }
   internal class cNY : cTu, Lc { 
      /// <summary>
      /// Describes the operation's inputs and outputs as an rsb:info block with cTu.t appended
      /// before the closing tag.
      /// </summary>
      public string tO() { 
         string info="<rsb:info desc='Gets more results from NetSuite given a search id and the page index to start searching on.'>" 
            +"<ns prefix='netsuite' name='http://www.melmetro.com/ns?NetsuiteOps/v1/'/>" 
            +"<input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' />" 
            +"<input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' />" 
            +"<input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' />" 
            +"<input name='roleid'    desc='The id of the role for the user.' />" 
            +"<input name='accountid' desc='The account associated with the user.' />" 
            +"<input name='user'      desc='Your netsuite user name.' />" 
            +"<input name='password'  desc='Your netsuite password.' />" 
            +"<input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' />" 
            +"<input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/>" 
            +"<input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/>" 
            +"<input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/>" 
            +"<input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/>" 
            +"<input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/>" 
            +"<input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/>" 
            +"<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" 
            +"<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>" 
            +"<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" 
            +"<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" 
            +"<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" 
            +"<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" 
            +"<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" 
            +"<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" 
            +"<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" 
            +"<input name='proxy_authtoken'   desc='The proxy authentication token.' />" 
            +"<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>" 
            +"<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" 
            +"<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" 
            +"<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" 
            +"<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" 
            +"<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>" 
            +"<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" 
            +"<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>" 
            +"<input name=internalconfig#     desc='Sets a configuration setting on component.'/>" 
            +"<input name='limit' desc='The maximum number of results to retrieve from NetSuite.'/>" 
            +"<input name='pagesize' desc='The pagesize for each result set.' default='1000'/>" 
            +"<input name='limit' desc='The total number of results to return.'/>" 
            +"<input name='searchid' desc='The id of the search to continue returning results from.' required='true' />" 
            +"<input name='pageindex' desc='The index of the page to return results from.' required='true'/>" 
            +"<input name='listnames' desc='A comma separated list of listnames to append to the output.'/>" 
            +"<input name='tablename' desc='The name of the table being queried. This will be reflected in part of the aggregate output.'/>" 
            +"<input name='isjoin'    desc='A boolean indicating if this is a join query. This will have an effect on the xpath and the names of the values that come back.' default='false'/>" 
            +"<input name='pushonlist' desc='A list to push results on.'/>" 
            +"<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" 
            +"<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>" 
            +"<output name='*' desc='Outputs will vary depending on the query.'/>" 
            + cTu.t + 
            "</rsb:info>"; 
         return info; 
      }
      /// <summary>
      /// Runs searchMoreWithId: it builds the SOAP header with search preferences, sends the
      /// searchId and pageIndex body and streams the response rows to a cuf reader.
      /// </summary>
      public void LO(cQc connection) { 
         this.clj=connection; 
         this.c( "webservicesurl" ); 
         this.l(  ); 
         string header=this.N.o(  ); 
         int limit=0; 
         // limit stays 0 unless the setting passes both cwv.cb and cwv.ct; the same 0 is handed to
         // the reader below.
         if ( !cwv.cb( connection.qy( "limit" ) ) && cwv.ct( connection.qy( "limit" ) ) ) { 
            limit=cwv.cA( connection.qy( "limit" ) ); 
         }
         int pageSize=1000; 
         // Only an explicit pagesize is range-checked and can be shrunk by limit. For example,
         // pagesize 1000 with limit 50 sends 50; limit 5 keeps 1000, since it is not above 10.
         // With no pagesize given, 1000 is sent whatever the limit.
         if ( !cwv.cb( connection.qy( "pagesize" ) ) && cwv.ct( connection.qy( "pagesize" ) ) ) { 
            pageSize=cwv.cA( connection.qy( "pagesize" ) ); 
            if ( pageSize < 10 || pageSize > 1000 ) { 
               throw cuN.F( "SearchMoreWithId","The page size for searches must be at least 10 and can be no greater than 1000.",new object[] {  } ); 
            }
            if ( limit < pageSize && limit > 10 && limit > 0 ) { 
               pageSize=limit; 
            }
         }
         // System notes for custom fields are always turned off in the search preferences sent
         // with this call.
         string preferences="    <platformMsgs:searchPreferences>\r\n      " +"<platformMsgs:pageSize>"+pageSize+
"</platformMsgs:pageSize>\r\n      <platformMsgs:disableSystemNotesForCustomFields>" +"true</platformMsgs:disableSystemNotesForCustomFields>\r\n" +"    </platformMsgs:searchPreferences>\r\n" ; 
         header=header+preferences; 
         header=header+this.i( connection ); 
         this.N.K( header ); 
         this.N.o( this.b(  ) ); 
         this.N.a( "searchMoreWithId" ); 
         // The namespace follows the version setting; "2013_1" gives
         // "urn:messages_2013_1.platform.webservices.netsuite.com".
         this.N.p( string.Format( "urn:messages_{0}.platform.webservices.netsuite.com",connection.qy( "version" ) ) ); 
         // Both values are XML-escaped, so characters such as & or < in them cannot break the
         // request body.
         string body=string.Format( "    <searchMoreWithId>\r\n      <searchId>{0" +"}</searchId>\r\n      <pageIndex>{1}</pageIndex>\r\n    " +"</searchMoreWithId>\r\n",System.Security.SecurityElement.Escape( connection.qy( "searchId" ) ),System.Security.SecurityElement.Escape( connection.qy( "pageIndex" ) ) ); 
         this.N.x( body ); 
         this.N.o( this.H(  ) ); 
         string response=this.N.p(  ); 
         ckv<string> rowPaths=new ckv<string>(  ); 
         // Join queries read each searchrow whole, while other queries read only its basic child;
         // recordlist/record rows are read in both cases.
         if ( !cwv.cb( connection.qy( "isjoin" ) ) && cwv.T( connection.qy( "isjoin" ),false ) ) { 
            rowPaths.Add( "/envelope/body/searchmorewithidresponse/searchresult/sear" +"chrowlist/searchrow" ); 
         } else { 
            rowPaths.Add( "/envelope/body/searchmorewithidresponse/searchresult/sear" +"chrowlist/searchrow/basic" ); 
         }
         rowPaths.Add( "/envelope/body/searchmorewithidresponse/searchresult/recor" +"dlist/record" ); 
         ckv<string> statusPaths=new ckv<string>(  ); 
         statusPaths.Add( "/envelope/body/searchmorewithidresponse/searchresult/status/statusde" +"tail" ); 
         ckv<string> listNames=new ckv<string>(  ); 
         if ( !cwv.cb( connection.qy( "listnames" ) ) ) { 
            string listNamesValue=connection.qy( "listnames" ); 
            // Each piece from splitting listnames on commas is added in order.
            string[] names=ckz.o( listNamesValue,"," ); 
            for ( int index=0; index < names.Length; index++ ) { 
               listNames.Add( names[index] ); 
            }
         }
         cuf reader=new cuf( connection ); 
         if ( !cwv.cb( connection.qy( "pushexactnetsuiteaggregates" ) ) ) { 
            reader.i( cwv.T( connection.qy( "pushexactnetsuiteaggregates" ),false ) ); 
         }
         if ( !cwv.cb( connection.qy( "pushonlist" ) ) ) { 
            reader.VV( connection.qy( "pushonlist" ) ); 
         }
         reader.a( statusPaths ); 
         reader.R( limit ); 
         reader.F( "/envelope/body/searchmorewithidresponse/searchresult" +"/" ); 
         reader.K( connection.qy( "tablename" ) ); 
         reader.Vo( listNames ); 
         // The response, row paths and reader settings made above come together here; status
         // details are read from the statusdetail path set on the reader.
         reader.Q( response,rowPaths,null,true ); 
      }
   }
   /// <summary>
   /// Simple type with an extra list s of its enumeration values, added without duplicates by
   /// AddEnumerationValue.
   /// </summary>
   internal class cNc : cuY { 
      public ckQ s=new ckQ(  ); 
   }
} 
