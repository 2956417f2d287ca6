/*
 * Builds an Igd model of a Swagger-style JSON API description from parser callbacks, tracking
 * where each callback sits in the document. Y fetches the text for an address, with an optional
 * bearer token, and hands it to Parse; the result goes into a cache shared by all instances, and G
 * is the same call without a token. During a parse, E extends the path string currentPath as keys
 * and array elements open, w files each value into the object the current path points to, and k
 * stores whatever object a closing token ends, then trims the path. The objects being built live
 * in fields, so the three callbacks depend on document order, and nothing resets them between
 * runs.
 */
using System;
using nJf;

namespace fn220P {
  /// <summary>
  /// Holds all parse state in instance fields. The public members with empty bodies (T, f, S, i, l)
  /// accept their calls without effect, so only E, w and k change that state.
  /// </summary>
  class Igv : kA {
    /// <summary>
    /// The model being filled. Parse attaches the collected parts to this object and returns it,
    /// and Y also stores it in the shared cache.
    /// </summary>
    Igd spec = new Igd();
    /// <summary>
    /// Position in the document as segments that each start with two slashes. After the keys json,
    /// paths, /pets and get it reads //json//paths//pets//get, and array elements add segments such
    /// as //[0].
    /// </summary>
    string currentPath = "";
    /// <summary>
    /// The most recent key passed to E. It is not cleared when a level closes, so scalars inside an
    /// array still see the array's key here.
    /// </summary>
    string lastName = "";
    /// <summary>
    /// Key of the path entry being read, kept with its leading slash, such as /pets.
    /// </summary>
    string pathKey = "";
    /// <summary>
    /// Whatever key was read directly under the current path entry, normally get, post, put, delete
    /// or patch.
    /// </summary>
    string httpMethod = "";
    /// <summary>
    /// Key read directly under an operation's responses, such as 200.
    /// </summary>
    string responseCode = "";
    /// <summary>
    /// Name of the property being read, either in a body parameter's schema or in a definition. k
    /// clears it when the property closes.
    /// </summary>
    string propertyName = "";
    /// <summary>
    /// Key read directly under definitions. Every definition comparison in E, w and k is built from
    /// it.
    /// </summary>
    string definitionName = "";
    kf parser = new kf();
    /// <summary>
    /// Shared by every instance and keyed by the exact address string, so two spellings of the same
    /// address are fetched and stored separately. Reads and writes in Y and lR are taken under
    /// cacheLock.
    /// </summary>
    static kuf<string,Igd> cache = new kuf<string,Igd>();
    /// <summary>
    /// k fills these collections as objects close. pathItems and definitions last for the whole
    /// run, while responses, properties, parameters, requiredFields and operationTags are replaced
    /// by fresh collections once their owner has been stored.
    /// </summary>
    kuf<string,Igh> pathItems = new kuf<string,Igh>();
    kuf<string,Igj> responses = new kuf<string,Igj>();
    kuf<string,Iuz> properties = new kuf<string,Iuz>();
    kty<IoI> parameters = new kty<IoI>();
    kty<string> requiredFields = new kty<string>();
    kty<Igl> schemes = new kty<Igl>();
    kty<string> operationTags = new kty<string>();
    kuf<string,Iut> definitions = new kuf<string,Iut>();
    kty<Igb> tags = new kty<Igb>();
    /// <summary>
    /// Objects for the path item, response, tag, operation and response $ref currently being read.
    /// k stores each one and puts a new one in its place, so later values go to the new object.
    /// </summary>
    Igh pathItem = new Igh();
    Igj response = new Igj();
    Igb tag = new Igb();
    /// <summary>
    /// w fills this from the info keys and Parse attaches it to spec. Unlike the objects above, it
    /// is never replaced during a run.
    /// </summary>
    Iot info = new Iot();
    IgI operation = new IgI();
    Igo responseRef = new Igo();
    /// <summary>
    /// Property of a body parameter's schema. w picks its class from a $ref or type value, and k
    /// stores it under propertyName.
    /// </summary>
    Iuz bodyProperty = null;
    /// <summary>
    /// Parse checks this after the parser finishes. When it is set, Parse throws instead of
    /// returning a model.
    /// </summary>
    Exception parseError = null;
    /// <summary>
    /// Type under construction for a response schema or a definition property. It is null between
    /// properties, and k stores a definition property only while this is non-null.
    /// </summary>
    Iox currentType = null;
    /// <summary>
    /// Starts null. After the first parameter closes, k leaves a fresh IgR here, so a name read
    /// before the in key is set on that object and also kept in parameterName.
    /// </summary>
    IoI parameter = null;
    /// <summary>
    /// The definition being read. E creates it as an IgN with type object, and w replaces it with
    /// an Iof when the definition's type is array.
    /// </summary>
    Iut definition = null;
    /// <summary>
    /// Raw schema type word of the current response. While it is empty, k stores responseRef for
    /// the response instead of currentType.
    /// </summary>
    string responseType = "";
    /// <summary>
    /// Holds a parameter's name until the in key has chosen the parameter's class. It is cleared
    /// once that object has received it.
    /// </summary>
    string parameterName = "";
    /// <summary>
    /// Schema of the current body parameter. k attaches it to the Ioo when the parameter closes and
    /// then starts a new one.
    /// </summary>
    IgN bodySchema = new IgN();
    /// <summary>
    /// Created lazily for the current tag and set back to null when that tag closes, so each tag
    /// gets its own.
    /// </summary>
    Iod externalDocs = null;
    /// <summary>
    /// Created on a property's first enum value and set back to null when the property closes.
    /// </summary>
    kty<string> enumValues = null;
    /// <summary>
    /// Static like cache, so one lock covers every instance's cache reads, fetches and lR.
    /// </summary>
    static object cacheLock = new object();
    /// <summary>
    /// Runs one parse of input over this instance's fields and returns spec. In DATA mode the text
    /// goes to parser.Q, otherwise to parser.O; Y always passes DATA. Nothing clears the
    /// collections first, so a second call on the same instance adds to what the first call
    /// collected.
    /// </summary>
    Igd Parse(string input, string mode){
      parser.k(this);
      parser.f(false);
      parser.J(true);
      bool flag = !mode.Equals("DATA");
      if(!flag){
        parser.Q(input);
      }
      else{
        parser.O(input);
      }
      parser.L("CacheContent=False");
      parser.L("TrackNameStackIndexes=True");
      parser.L("FireEndElementBeforeStackUpdate=True");
      parser.L("FireEventsOnBrackets=True");
      // The input and settings are all given to the parser before parser.m runs. The model parts
      // are attached only after it returns without a recorded error.
      parser.m();
      // An hb in parseError is rethrown unchanged. Any other recorded exception is wrapped in a
      // new hb whose first argument is "Json" and whose second comes from fc.PE.
      flag = parseError == null;
      if(!flag){
        flag = !(parseError is hb);
        if(!flag){
          throw (hb)parseError;
        }
        throw new hb("Json",fc.PE(parseError));
      }
      // Reached only on success, so a parse that throws leaves spec without info, schemes, tags,
      // path items or definitions attached.
      spec.O(info);
      spec.L(schemes);
      spec.Q(tags);
      spec.v(pathItems);
      spec.H(definitions);
      Igd result = spec;
      return result;
    }

    public Igv(){
    }
    /// <summary>
    /// Calls Y with a null token. Caching works exactly as it does for Y.
    /// </summary>
    public Igd G(kbh connection, string url){
      Igd result = Y(connection, url, null);
      return result;
    }
    /// <summary>
    /// Returns the model for the address, fetching and parsing it only on the first request. The
    /// first check and read are made under the lock, and the repeat inside the second lock stops
    /// two threads from both fetching the same address.
    /// </summary>
    public Igd Y(kbh connection, string url, string token){
      Igd result = null;
      bool flag;
      lock(cacheLock){
        flag = !cache.ContainsKey(url);
        if(!flag){
          result = cache.t(url);
        }
      }
      if(flag){
        lock(cacheLock){
          flag = !cache.ContainsKey(url);
          if(!flag){
            result = cache.t(url);
          }
          else{
            // The fetch and the parse both run while cacheLock is held. A slow download therefore
            // also delays cache hits and lR on other threads until it finishes.
            IR request = new IR(connection);
            // When fc.UY(token) is false, the string "Authorization=Bearer " plus the token goes
            // to request.wi. Otherwise request.wM receives connection.TD("authorization").
            flag = fc.UY(token);
            if(!flag){
              request.wi("Authorization=Bearer " + token);
            }
            else{
              request.wM(connection.TD("authorization"));
            }
            request.LS(url);
            kd reader = new kd(request);
            // cache.a runs only after Parse returns, so a failed download or parse caches nothing
            // and the next request for that address tries again. reader.c runs in finally on both
            // paths.
            try {
              spec = Parse(new Ik().Y(reader), "DATA");
              cache.a(url, spec);
            }
            finally {
              reader.c();
            }
            // Returns this instance's spec, the same object now held in the cache, so later
            // callers for the address share it.
            result = spec;
          }
        }
      }
      return result;
    }
    public void T(){
    }
    public void f(){
    }
    /// <summary>
    /// Tracks position as keys and brackets open. A key first updates the field its parent path
    /// calls for: pathKey under paths, httpMethod under a path entry, responseCode under responses,
    /// propertyName under a body schema's or a definition's properties, and definitionName (with a
    /// new IgN) under definitions. The key is then appended to currentPath. An opening [ or { adds
    /// an index segment only when its parent is an array, and an empty name changes nothing.
    /// </summary>
    public void E(string name){
      string indexName;
      int depth;
      bool flag = name.Equals("") || name.Equals("[") || name.Equals("{");
      if(!flag){
        // Set before the path changes, so the value that follows this key sees the key in w.
        lastName = name;
        // Each parent test compares the path before this key is added. For example, with
        // currentPath at //json//paths, the key /pets becomes pathKey.
        flag = !currentPath.Equals("//json//paths");
        if(!flag){
          pathKey = name;
        }
        else{
          // Matches only the path entry itself, so any key directly inside it becomes httpMethod,
          // including keys that are not methods.
          flag = !currentPath.Equals("//json//paths/" + pathKey);
          if(!flag){
            httpMethod = name;
          }
          else{
            string pathForResponses = currentPath;
            string[] parts = new string[5];
            parts[0]  = "//json//paths/";
            parts[1]  = pathKey;
            parts[2]  = "//";
            parts[3]  = httpMethod;
            parts[4]  = "//responses";
            // For example, at //json//paths//pets//get//responses the key 200 becomes
            // responseCode.
            flag = !pathForResponses.Equals(string.Concat(parts));
            if(!flag){
              responseCode = name;
            }
            else{
              string pathForParameters = currentPath;
              parts = new string[5];
              parts[0]  = "//json//paths/";
              parts[1]  = pathKey;
              parts[2]  = "//";
              parts[3]  = httpMethod;
              parts[4]  = "//parameters";
              // Body-schema properties: any path below the operation's parameters that ends in
              // schema//properties, so this key names a property.
              flag = !pathForParameters.StartsWith(string.Concat(parts)) || !currentPath.EndsWith("schema//properties");
              if(!flag){
                propertyName = name;
              }
              else{
                // Accepts the definition's own properties object and also properties under any
                // allOf element. For allOf, only the prefix and suffix are checked.
                flag = !currentPath.Equals("//json//definitions//" + definitionName + "//properties") && (!currentPath.StartsWith("//json//definitions//" + definitionName + "//allOf//[") || !currentPath.EndsWith("//properties"));
                if(!flag){
                  propertyName = name;
                }
                else{
                  flag = !currentPath.Equals("//json//definitions");
                  if(!flag){
                    definitionName = name;
                    // A new definition starts as an IgN with type object, and w may swap it for an
                    // Iof later.
                    definition = new IgN();
                    ((IgN)definition).H("object");
                  }
                }
              }
            }
          }
        }
        // A key that starts with a slash, such as /pets, is joined with a single slash, so the
        // segment still reads //pets. The path-entry comparisons build the same string from
        // //json//paths/ plus pathKey.
        flag = !name.StartsWith("/");
        if(!flag){
          currentPath = currentPath + "/" + name;
        }
        else{
          currentPath = currentPath + "//" + name;
        }
        // Runs after the append, so it fires when the key just opened is the current definition
        // property. The Igo placeholder is what w's $ref branch writes into through kM, and what
        // its type branch replaces.
        flag = !currentPath.Equals("//json//definitions//" + definitionName + "//properties//" + propertyName) && (!currentPath.StartsWith("//json//definitions//" + definitionName + "//allOf//[") || !currentPath.EndsWith("//properties//" + propertyName));
        if(!flag){
          currentType = new Igo();
        }
      }
      else{
        flag = !name.Equals("[") && !name.Equals("{");
        if(!flag){
          // The depth comes from parser.N minus one, and IsInArray then looks one level further
          // up. Only brackets whose parent is an array push a segment, built from parser.U at that
          // level, giving segments like //[0] and //[1] that the allOf comparisons expect.
          depth = parser.N() - 1;
          flag = !IsInArray(depth);
          if(!flag){
            indexName = "[" + parser.U(depth - 1) + "]";
            currentPath = currentPath + "//" + indexName;
          }
        }
      }
    }
    /// <summary>
    /// Files one value by comparing currentPath, and sometimes lastName, against expected locations
    /// in a fixed order; the first test that matches wins. Top-level fields go to spec and info,
    /// tag fields to tag or its externalDocs, and operation fields to operation. Response fields go
    /// to response, responseRef or currentType, parameter fields to parameter or the body schema,
    /// and definition fields to definition or currentType. A value at any other path is dropped.
    /// </summary>
    public void w(string value){
      // Every branch below reads this processed text. swagger, host and basePath pass it through
      // fc.wZ a second time.
      string text = fc.wZ(value, true);
      // Built from definitionName at call time. allOfPath names only element [1] of allOf, while
      // the definition $ref test further down also accepts element [0].
      string definitionPath = "//json//definitions//" + definitionName;
      string allOfPath = definitionPath + "//allOf//[1]";
      bool flag = !currentPath.Equals("//json//swagger");
      if(!flag){
        spec.K(fc.wZ(text, true));
      }
      else{
        flag = !currentPath.Equals("//json//host");
        if(!flag){
          spec.U(fc.wZ(text, true));
        }
        else{
          flag = !currentPath.Equals("//json//basePath");
          if(!flag){
            spec.C(fc.wZ(text, true));
          }
          else{
            // The test uses equality, so only values at the schemes path itself are added, each
            // passed through Igl.L first.
            flag = !currentPath.Equals("//json//schemes");
            if(!flag){
              schemes.Add(Igl.L(text));
            }
            else{
              flag = !currentPath.Equals("//json//info//version");
              if(!flag){
                info.m(text);
              }
              else{
                flag = !currentPath.Equals("//json//info//title");
                if(!flag){
                  info.Q(text);
                }
                else{
                  flag = !currentPath.Equals("//json//info//description");
                  if(!flag){
                    info.a(text);
                  }
                  else{
                    // Matches only the key spelled termsofService with a lower-case o; a value
                    // under any other spelling falls through and is dropped.
                    flag = !currentPath.Equals("//json//info//termsofService");
                    if(!flag){
                      info.b(text);
                    }
                    else{
                      // Any path under tags lands here. The IndexOf test sends values below an
                      // externalDocs key to the tag's externalDocs; all other values are told
                      // apart only by lastName, so name and description are the only tag fields
                      // kept.
                      flag = !currentPath.StartsWith("//json//tags");
                      if(!flag){
                        flag = currentPath.IndexOf("externalDocs") <= 0;
                        if(!flag){
                          // Created on a tag's first externalDocs value and attached to the tag at
                          // once, so later values of the same tag reuse it.
                          flag = !(externalDocs == null);
                          if(!flag){
                            externalDocs = new Iod();
                            tag.P(externalDocs);
                          }
                          flag = !lastName.Equals("description");
                          if(!flag){
                            externalDocs.b(text);
                          }
                          else{
                            flag = !lastName.Equals("url");
                            if(!flag){
                              externalDocs.v(text);
                            }
                          }
                        }
                        else{
                          flag = !lastName.Equals("name");
                          if(!flag){
                            tag.Y(text);
                          }
                          else{
                            flag = !lastName.Equals("description");
                            if(!flag){
                              tag.U(text);
                            }
                          }
                        }
                      }
                      else{
                        string pathForTags = currentPath;
                        string[] parts = new string[5];
                        parts[0] = "//json//paths/";
                        parts[1] = pathKey;
                        parts[2] = "//";
                        parts[3] = httpMethod;
                        // Uses equality again, so each tag name listed under the operation is
                        // appended to operationTags, which k gives to the operation when it
                        // closes.
                        parts[4] = "//tags";
                        flag = !pathForTags.Equals(string.Concat(parts));
                        if(!flag){
                          operationTags.Add(text);
                        }
                        else{
                          string pathForOperationId = currentPath;
                          parts = new string[5];
                          parts[0] = "//json//paths/";
                          parts[1] = pathKey;
                          parts[2] = "//";
                          parts[3] = httpMethod;
                          parts[4] = "//operationId";
                          flag = !pathForOperationId.Equals(string.Concat(parts));
                          if(!flag){
                            operation.K(text);
                          }
                          else{
                            string pathForDescription = currentPath;
                            parts = new string[5];
                            parts[0] = "//json//paths/";
                            parts[1] = pathKey;
                            parts[2] = "//";
                            parts[3] = httpMethod;
                            parts[4] = "//description";
                            flag = !pathForDescription.Equals(string.Concat(parts));
                            if(!flag){
                              operation.s(text);
                            }
                            else{
                              string pathForResponseDescription = currentPath;
                              parts = new string[7];
                              parts[0] = "//json//paths/";
                              parts[1] = pathKey;
                              parts[2] = "//";
                              parts[3] = httpMethod;
                              parts[4] = "//responses//";
                              parts[5] = responseCode;
                              parts[6] = "//description";
                              flag = !pathForResponseDescription.Equals(string.Concat(parts));
                              if(!flag){
                                response.C(text);
                              }
                              else{
                                string pathForSchemaRef = currentPath;
                                parts = new string[7];
                                parts[0] = "//json//paths/";
                                parts[1] = pathKey;
                                parts[2] = "//";
                                parts[3] = httpMethod;
                                parts[4] = "//responses//";
                                parts[5] = responseCode;
                                parts[6] = "//schema//$ref";
                                // A $ref directly under the response schema goes into responseRef,
                                // which k stores when no schema type was read.
                                flag = !pathForSchemaRef.Equals(string.Concat(parts));
                                if(!flag){
                                  responseRef.kM(text);
                                }
                                else{
                                  string pathForSchemaType = currentPath;
                                  parts = new string[7];
                                  parts[0] = "//json//paths/";
                                  parts[1] = pathKey;
                                  parts[2] = "//";
                                  parts[3] = httpMethod;
                                  parts[4] = "//responses//";
                                  parts[5] = responseCode;
                                  parts[6] = "//schema//type";
                                  // The type word picks the class of currentType: boolean gives
                                  // Iog, array Ioy, integer Ioq, string Ige, date Iol and
                                  // date-time IoA, with Ige again for any other word. The raw word
                                  // is then passed to x, and responseType keeps it so k stores
                                  // currentType rather than responseRef.
                                  flag = !pathForSchemaType.Equals(string.Concat(parts));
                                  if(!flag){
                                    responseType = text;
                                    flag = !responseType.Equals("boolean");
                                    if(!flag){
                                      currentType = new Iog();
                                    }
                                    else{
                                      flag = !responseType.Equals("array");
                                      if(!flag){
                                        currentType = new Ioy();
                                      }
                                      else{
                                        flag = !responseType.Equals("integer");
                                        if(!flag){
                                          currentType = new Ioq();
                                        }
                                        else{
                                          flag = !responseType.Equals("string");
                                          if(!flag){
                                            currentType = new Ige();
                                          }
                                          else{
                                            flag = !responseType.Equals("date");
                                            if(!flag){
                                              currentType = new Iol();
                                            }
                                            else{
                                              flag = !responseType.Equals("date-time");
                                              if(!flag){
                                                currentType = new IoA();
                                              }
                                              else{
                                                currentType = new Ige();
                                              }
                                            }
                                          }
                                        }
                                      }
                                    }
                                    currentType.x(text);
                                  }
                                  else{
                                    string pathForAdditionalType = currentPath;
                                    parts = new string[7];
                                    parts[0] = "//json//paths/";
                                    parts[1] = pathKey;
                                    parts[2] = "//";
                                    parts[3] = httpMethod;
                                    parts[4] = "//responses//";
                                    parts[5] = responseCode;
                                    parts[6] = "//schema//additionalProperties//type";
                                    // additionalProperties and the schema description write to
                                    // currentType, so they need schema//type to have come earlier
                                    // in the same response, which is what sets it.
                                    flag = !pathForAdditionalType.Equals(string.Concat(parts));
                                    if(!flag){
                                      currentType.x(text);
                                    }
                                    else{
                                      string pathForAdditionalFormat = currentPath;
                                      parts = new string[7];
                                      parts[0] = "//json//paths/";
                                      parts[1] = pathKey;
                                      parts[2] = "//";
                                      parts[3] = httpMethod;
                                      parts[4] = "//responses//";
                                      parts[5] = responseCode;
                                      parts[6] = "//schema//additionalProperties//format";
                                      flag = !pathForAdditionalFormat.Equals(string.Concat(parts));
                                      if(!flag){
                                        currentType.I(text);
                                      }
                                      else{
                                        string pathForSchemaProperties = currentPath;
                                        parts = new string[7];
                                        parts[0] = "//json//paths/";
                                        parts[1] = pathKey;
                                        parts[2] = "//";
                                        parts[3] = httpMethod;
                                        parts[4] = "//responses//";
                                        parts[5] = responseCode;
                                        parts[6] = "//schema//properties";
                                        // A $ref anywhere under the response schema's properties
                                        // goes to the same responseRef object as a direct schema
                                        // $ref.
                                        flag = !pathForSchemaProperties.StartsWith(string.Concat(parts)) || !currentPath.EndsWith("$ref");
                                        if(!flag){
                                          responseRef.kM(text);
                                        }
                                        else{
                                          string pathForSchemaDescription = currentPath;
                                          parts = new string[7];
                                          parts[0] = "//json//paths/";
                                          parts[1] = pathKey;
                                          parts[2] = "//";
                                          parts[3] = httpMethod;
                                          parts[4] = "//responses//";
                                          parts[5] = responseCode;
                                          parts[6] = "//schema//description";
                                          flag = !pathForSchemaDescription.Equals(string.Concat(parts));
                                          if(!flag){
                                            currentType.wg(text);
                                          }
                                          else{
                                            string pathForItemsRef = currentPath;
                                            parts = new string[7];
                                            parts[0] = "//json//paths/";
                                            parts[1] = pathKey;
                                            parts[2] = "//";
                                            parts[3] = httpMethod;
                                            parts[4] = "//responses//";
                                            parts[5] = responseCode;
                                            parts[6] = "//schema//items//$ref";
                                            // Needs currentType to be an Ioy, as set by a schema
                                            // type of array; the cast fails otherwise.
                                            flag = !pathForItemsRef.Equals(string.Concat(parts));
                                            if(!flag){
                                              Igo responseItemRef = new Igo();
                                              responseItemRef.kM(text);
                                              ((Ioy)currentType).P(responseItemRef);
                                            }
                                            else{
                                              string pathForParameterName = currentPath;
                                              parts = new string[5];
                                              parts[0] = "//json//paths/";
                                              parts[1] = pathKey;
                                              parts[2] = "//";
                                              parts[3] = httpMethod;
                                              parts[4] = "//parameters";
                                              // The name may come before or after in. Before the
                                              // first parameter exists, the name is only kept in
                                              // parameterName; later it is also set on whatever
                                              // parameter is current. For example, name id then in
                                              // path: id is saved, then an IgR is built and given
                                              // id.
                                              flag = !pathForParameterName.StartsWith(string.Concat(parts)) || !lastName.Equals("name");
                                              if(!flag){
                                                parameterName = text;
                                                flag = parameter == null;
                                                if(!flag){
                                                  parameter.wT(parameterName);
                                                }
                                              }
                                              else{
                                                string pathForParameter = currentPath;
                                                parts = new string[5];
                                                parts[0] = "//json//paths/";
                                                parts[1] = pathKey;
                                                parts[2] = "//";
                                                parts[3] = httpMethod;
                                                parts[4] = "//parameters";
                                                // Handles the other values under the operation's
                                                // parameters. The in key chooses the class, then
                                                // lastName decides which field of that class the
                                                // value fills.
                                                flag = !pathForParameter.StartsWith(string.Concat(parts));
                                                if(!flag){
                                                  // in picks the class: path gives IgR, body gives
                                                  // Ioo, formData gives IoM, and any other location
                                                  // gives Igf. parameterName is cleared once handed
                                                  // over, so it cannot reach the next parameter.
                                                  flag = !lastName.Equals("in");
                                                  if(!flag){
                                                    flag = !text.Equals("path");
                                                    if(!flag){
                                                      parameter = new IgR();
                                                    }
                                                    else{
                                                      flag = !text.Equals("body");
                                                      if(!flag){
                                                        parameter = new Ioo();
                                                      }
                                                      else{
                                                        flag = !text.Equals("formData");
                                                        if(!flag){
                                                          parameter = new IoM();
                                                        }
                                                        else{
                                                          parameter = new Igf();
                                                        }
                                                      }
                                                    }
                                                    parameter.wT(parameterName);
                                                    parameterName = "";
                                                  }
                                                  // IgR and Igf take type, required and description,
                                                  // with required passed through fc.wg(text, false)
                                                  // first. An IoM parameter gets no further fields
                                                  // here.
                                                  flag = !(parameter is IgR);
                                                  if(!flag){
                                                    flag = !lastName.Equals("type");
                                                    if(!flag){
                                                      ((IgR)parameter).wo(text);
                                                    }
                                                    else{
                                                      flag = !lastName.Equals("required");
                                                      if(!flag){
                                                        parameter.ww(fc.wg(text, false));
                                                      }
                                                      else{
                                                        flag = !lastName.Equals("description");
                                                        if(!flag){
                                                          parameter.wN(text);
                                                        }
                                                      }
                                                    }
                                                  }
                                                  else{
                                                    flag = !(parameter is Igf);
                                                    if(!flag){
                                                      flag = !lastName.Equals("type");
                                                      if(!flag){
                                                        ((Igf)parameter).wo(text);
                                                      }
                                                      else{
                                                        flag = !lastName.Equals("required");
                                                        if(!flag){
                                                          parameter.ww(fc.wg(text, false));
                                                        }
                                                        else{
                                                          flag = !lastName.Equals("description");
                                                          if(!flag){
                                                            parameter.wN(text);
                                                          }
                                                        }
                                                      }
                                                    }
                                                    else{
                                                      // Body parameters: required set directly on the
                                                      // parameter sets its flag, while values at
                                                      // schema//required are field names collected into
                                                      // requiredFields. The EndsWith test in the required
                                                      // check keeps the two apart.
                                                      flag = !(parameter is Ioo);
                                                      if(!flag){
                                                        flag = !lastName.Equals("description");
                                                        if(!flag){
                                                          parameter.wN(text);
                                                        }
                                                        else{
                                                          flag = !lastName.Equals("required")
                                                              || currentPath.EndsWith("schema//required");
                                                          if(!flag){
                                                            parameter.ww(fc.wg(text, false));
                                                          }
                                                          else{
                                                            flag = !currentPath.EndsWith("schema//required");
                                                            if(!flag){
                                                              requiredFields.Add(text);
                                                            }
                                                            else{
                                                              flag = !currentPath.EndsWith("schema//type");
                                                              if(!flag){
                                                                bodySchema.H(text);
                                                              }
                                                              else{
                                                                // A schema-level $ref goes to bodySchema.Nz.
                                                                // Properties are matched by suffix using
                                                                // propertyName, which E set when the property key
                                                                // opened.
                                                                flag = !currentPath.EndsWith("schema//$ref");
                                                                if(!flag){
                                                                  bodySchema.Nz(text);
                                                                }
                                                                else{
                                                                  // A property with a $ref becomes an Igo given the
                                                                  // reference through kM, and one with a type becomes
                                                                  // an Ige given the type word. k stores the result
                                                                  // under propertyName when the property's object
                                                                  // closes.
                                                                  flag = !currentPath.EndsWith("schema//properties//" + propertyName + "//$ref");
                                                                  if(!flag){
                                                                    bodyProperty = new Igo();
                                                                    ((Igo)bodyProperty).kM(text);
                                                                  }
                                                                  else{
                                                                    flag = !currentPath.EndsWith("schema//properties//" + propertyName + "//type");
                                                                    if(!flag){
                                                                      bodyProperty = new Ige();
                                                                      ((Ige)bodyProperty).x(text);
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
                                                else{
                                                  // A definition-level type of array replaces the IgN
                                                  // made in E with an Iof. Any other word leaves the
                                                  // IgN as it is and is not recorded.
                                                  flag = !currentPath.Equals(definitionPath + "//type") && !currentPath.Equals(allOfPath + "//type");
                                                  if(!flag){
                                                    flag = !text.Equals("array");
                                                    if(!flag){
                                                      definition = new Iof();
                                                      ((Iof)definition).x(text);
                                                    }
                                                  }
                                                  else{
                                                    // The description goes to G on an Iof or to Y on an
                                                    // IgN; a definition of any other class keeps none.
                                                    flag = !currentPath.Equals(definitionPath + "//description") && !currentPath.Equals(allOfPath + "//description");
                                                    if(!flag){
                                                      flag = !(definition is Iof);
                                                      if(!flag){
                                                        ((Iof)definition).G(text);
                                                      }
                                                      else{
                                                        flag = !(definition is IgN);
                                                        if(!flag){
                                                          ((IgN)definition).Y(text);
                                                        }
                                                      }
                                                    }
                                                    else{
                                                      // The definition's required names collect into
                                                      // requiredFields, which k gives to the IgN when the
                                                      // definition closes.
                                                      flag = !currentPath.Equals(definitionPath + "//required") && !currentPath.Equals(allOfPath + "//required");
                                                      if(!flag){
                                                        requiredFields.Add(text);
                                                      }
                                                      else{
                                                        // A $ref at definition level, or in allOf element
                                                        // [0], goes to Nz on whatever class definition
                                                        // holds.
                                                        flag = !currentPath.Equals(definitionPath + "//$ref") && !currentPath.Equals(definitionPath + "//allOf//[0]//$ref");
                                                        if(!flag){
                                                          definition.Nz(text);
                                                        }
                                                        else{
                                                          // A property $ref goes to r when currentType is an
                                                          // Igk, or to kM when it is still an Igo such as E's
                                                          // placeholder. After a type has replaced it with
                                                          // another class, the $ref is dropped.
                                                          flag = !currentPath.Equals(definitionPath + "//properties//" + propertyName + "//$ref") && !currentPath.Equals(allOfPath + "//properties//" + propertyName + "//$ref");
                                                          if(!flag){
                                                            flag = !(currentType is Igk);
                                                            if(!flag){
                                                              ((Igk)currentType).r(text);
                                                            }
                                                            else{
                                                              flag = !(currentType is Igo);
                                                              if(!flag){
                                                                ((Igo)currentType).kM(text);
                                                              }
                                                            }
                                                          }
                                                          else{
                                                            // The type word replaces currentType, but the null
                                                            // test through fc.wO returns before anything
                                                            // changes, so the previous type stays. string,
                                                            // integer, number, date and datetime pass
                                                            // currentType.kc() to the new object, while array,
                                                            // boolean, float and object start fresh. An unlisted
                                                            // word keeps the old object, and in every case
                                                            // except null the word is passed to x.
                                                            flag = !currentPath.Equals(definitionPath + "//properties//" + propertyName + "//type") && !currentPath.Equals(allOfPath + "//properties//" + propertyName + "//type");
                                                            if(!flag){
                                                              flag = !fc.wO(text, "null");
                                                              if(!flag){
                                                                return;
                                                              }
                                                              flag = !text.Equals("string");
                                                              if(!flag){
                                                                currentType = new Ige(currentType.kc());
                                                              }
                                                              else{
                                                                flag = !text.Equals("integer");
                                                                if(!flag){
                                                                  currentType = new Iou(currentType.kc());
                                                                }
                                                                else{
                                                                  flag = !text.Equals("array");
                                                                  if(!flag){
                                                                    currentType = new Ioy();
                                                                  }
                                                                  else{
                                                                    flag = !text.Equals("number");
                                                                    if(!flag){
                                                                      currentType = new IoS(currentType.kc());
                                                                    }
                                                                    else{
                                                                      flag = !text.Equals("boolean");
                                                                      if(!flag){
                                                                        currentType = new Iog();
                                                                      }
                                                                      else{
                                                                        flag = !text.Equals("float");
                                                                        if(!flag){
                                                                          currentType = new Iow();
                                                                        }
                                                                        else{
                                                                          flag = !text.Equals("date");
                                                                          if(!flag){
                                                                            currentType = new Iol(currentType.kc());
                                                                          }
                                                                          else{
                                                                            flag = !text.Equals("datetime");
                                                                            if(!flag){
                                                                              currentType = new IoA(currentType.kc());
                                                                            }
                                                                            else{
                                                                              flag = !text.Equals("object");
                                                                              if(!flag){
                                                                                currentType = new Igk();
                                                                              }
                                                                            }
                                                                          }
                                                                        }
                                                                      }
                                                                    }
                                                                  }
                                                                }
                                                              }
                                                              currentType.x(text);
                                                            }
                                                            else{
                                                              // description and format go to whatever currentType
                                                              // holds at the time, whether that is the placeholder
                                                              // or an object already typed.
                                                              flag = !currentPath.Equals(definitionPath + "//properties//" + propertyName + "//description") && !currentPath.Equals(allOfPath + "//properties//" + propertyName + "//description");
                                                              if(!flag){
                                                                currentType.wg(text);
                                                              }
                                                              else{
                                                                flag = !currentPath.Equals(definitionPath + "//properties//" + propertyName + "//format") && !currentPath.Equals(allOfPath + "//properties//" + propertyName + "//format");
                                                                if(!flag){
                                                                  currentType.I(text);
                                                                }
                                                                else{
                                                                  // Each enum value is appended to one list for the
                                                                  // property, and the list is handed to an Ige again
                                                                  // after every value, so the Ige ends up with all of
                                                                  // them. Values read before currentType becomes an
                                                                  // Ige still stay in the list.
                                                                  flag = !currentPath.Equals(definitionPath + "//properties//" + propertyName + "//enum") && !currentPath.Equals(allOfPath + "//properties//" + propertyName + "//enum");
                                                                  if(!flag){
                                                                    flag = !(enumValues == null);
                                                                    if(!flag){
                                                                      enumValues = new kty<string>();
                                                                    }
                                                                    enumValues.Add(text);
                                                                    flag = !(currentType is Ige);
                                                                    if(!flag){
                                                                      ((Ige)currentType).b(enumValues);
                                                                    }
                                                                  }
                                                                  else{
                                                                    flag = !currentPath.Equals(definitionPath + "//properties//" + propertyName + "//items//type") && !currentPath.Equals(allOfPath + "//properties//" + propertyName + "//items//type");
                                                                    if(!flag){
                                                                      currentType.I(text);
                                                                    }
                                                                    else{
                                                                      flag = !currentPath.Equals(definitionPath + "//properties//" + propertyName + "//items//$ref") && !currentPath.Equals(allOfPath + "//properties//" + propertyName + "//items//$ref");
                                                                      if(!flag){
                                                                        currentType.I("object");
                                                                        Igo itemRef = new Igo();
                                                                        itemRef.kM(text);
                                                                        ((Ioy)currentType).P(itemRef);
                                                                      }
                                                                      else{
                                                                        // Items of an array definition: the reference goes
                                                                        // onto definition, which must be the Iof made when
                                                                        // its type was array.
                                                                        flag = !currentPath.Equals(definitionPath + "//items//$ref") && !currentPath.Equals(allOfPath + "//items//$ref");
                                                                        if(!flag){
                                                                          Igo itemRef = new Igo();
                                                                          itemRef.kM(text);
                                                                          ((Iof)definition).P(itemRef);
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
      }
    }
    /// <summary>
    /// Handles closing tokens. Before trimming the path, it checks in order whether the token ends
    /// a tag, a body-schema property, a body schema, a parameter, a response, an operation, a path
    /// entry, a definition property or a definition. If so, it stores the finished object in its
    /// parent collection and starts a fresh one. Then a ] or } removes a segment only when it
    /// closes an array element, matching the index segment E added, and any other non-empty token
    /// always removes one.
    /// </summary>
    public void k(string token){
      int depth;
      bool flag = token.Equals("");
      if(!flag){
        // The test runs while currentPath still holds the element being closed, such as
        // //json//tags//[0] for a tag object. A } below externalDocs is skipped, so only the tag's
        // own close stores it.
        flag = !currentPath.StartsWith("//json//tags") || currentPath.EndsWith("externalDocs") || !token.Equals("}");
        if(!flag){
          tags.Add(tag);
          tag = new Igb();
          flag = externalDocs == null;
          if(!flag){
            externalDocs = null;
          }
        }
        else{
          string pathForBodyProperty = currentPath;
          string[] parts = new string[5];
          parts[0] = "//json//paths/";
          parts[1] = pathKey;
          parts[2] = "//";
          parts[3] = httpMethod;
          parts[4] = "//parameters";
          // Closing a body-schema property puts the value built in w into properties under
          // propertyName. bodyProperty is then left as an empty Igo, not null.
          flag = !pathForBodyProperty.StartsWith(string.Concat(parts)) || !currentPath.EndsWith("schema//properties//" + propertyName) || !token.Equals("}");
          if(!flag){
            properties.a(propertyName, bodyProperty);
            propertyName = "";
            bodyProperty = new Igo();
          }
          else{
            string pathForBodySchema = currentPath;
            parts = new string[5];
            parts[0] = "//json//paths/";
            parts[1] = pathKey;
            parts[2] = "//";
            parts[3] = httpMethod;
            parts[4] = "//parameters";
            // Closing the schema hands the required names and properties to bodySchema and starts
            // new collections, so the next schema or definition does not inherit them.
            flag = !pathForBodySchema.StartsWith(string.Concat(parts)) || !currentPath.EndsWith("schema") || !token.Equals("}");
            if(!flag){
              bodySchema.K(requiredFields);
              bodySchema.n(properties);
              requiredFields = new kty<string>();
              properties = new kuf<string,Iuz>();
            }
            else{
              string pathForParameterItem = currentPath;
              parts = new string[5];
              parts[0] = "//json//paths/";
              parts[1] = pathKey;
              parts[2] = "//";
              parts[3] = httpMethod;
              parts[4] = "//parameters//[";
              // Closing a parameter element: a body parameter takes bodySchema and a new one is
              // prepared. Every parameter class is then appended, and a new IgR is left in
              // parameter, which is why parameter is null only before the first one.
              flag = !pathForParameterItem.StartsWith(string.Concat(parts)) || !currentPath.EndsWith("]") || !token.Equals("}");
              if(!flag){
                flag = !(parameter is Ioo);
                if(!flag){
                  ((Ioo)parameter).Q(bodySchema);
                  bodySchema = new IgN();
                }
                parameters.Add(parameter);
                parameter = new IgR();
              }
              else{
                string pathForResponse = currentPath;
                parts = new string[6];
                parts[0] = "//json//paths/";
                parts[1] = pathKey;
                parts[2] = "//";
                parts[3] = httpMethod;
                parts[4] = "//responses//";
                parts[5] = responseCode;
                // Closing a response: if no schema type was read, responseRef is stored instead of
                // currentType, even if nothing was written to it. The response goes into responses
                // under responseCode, and all response state resets.
                flag = !pathForResponse.Equals(string.Concat(parts)) || !token.Equals("}");
                if(!flag){
                  response.O(responseType.Equals("") ? responseRef : currentType);
                  responses.a(responseCode, response);
                  responseType = "";
                  response = new Igj();
                  responseRef = new Igo();
                  currentType = null;
                }
                else{
                  // Closing an operation: the method word picks the slot on pathItem. Only get,
                  // post, put, delete and patch are placed; for any other key the operation is
                  // built but not attached, yet its tags, responses and parameters are still
                  // reset.
                  flag = !currentPath.Equals("//json//paths/" + pathKey + "//" + httpMethod) || !token.Equals("}");
                  if(!flag){
                    operation.L(operationTags);
                    operation.H(responses);
                    operation.r(parameters);
                    operation.P(httpMethod);
                    flag = !httpMethod.Equals("get");
                    if(!flag){
                      pathItem.Y(operation);
                    }
                    else{
                      flag = !httpMethod.Equals("post");
                      if(!flag){
                        pathItem.t(operation);
                      }
                      else{
                        flag = !httpMethod.Equals("put");
                        if(!flag){
                          pathItem.I(operation);
                        }
                        else{
                          flag = !httpMethod.Equals("delete");
                          if(!flag){
                            pathItem.a(operation);
                          }
                          else{
                            flag = !httpMethod.Equals("patch");
                            if(!flag){
                              pathItem.C(operation);
                            }
                          }
                        }
                      }
                    }
                    operationTags = new kty<string>();
                    responses = new kuf<string,Igj>();
                    parameters = new kty<IoI>();
                    operation = new IgI();
                  }
                  else{
                    // Closing a path entry stores pathItem under pathKey, with the leading slash
                    // kept in the key.
                    flag = !currentPath.Equals("//json//paths/" + pathKey) || !token.Equals("}");
                    if(!flag){
                      pathItems.a(pathKey, pathItem);
                      pathItem = new Igh();
                    }
                    else{
                      // Closing a definition property runs only when currentType is non-null. An
                      // Igo whose x() returns null is dropped instead of stored, and propertyName,
                      // enumValues and currentType reset in both cases.
                      flag = !currentPath.Equals("//json//definitions//" + definitionName + "//properties//" + propertyName) && (!currentPath.StartsWith("//json//definitions//" + definitionName + "//allOf//[") || !currentPath.EndsWith("//properties//" + propertyName)) || currentType == null || !token.Equals("}");
                      if(!flag){
                        flag = (currentType is Igo) && (((Igo)currentType).x() == null);
                        if(!flag){
                          properties.a(propertyName, currentType);
                        }
                        propertyName = "";
                        enumValues = null;
                        currentType = null;
                      }
                      else{
                        // Closing a definition: an IgN receives the required names and properties
                        // gathered for it, while an Iof is stored without them. The collections
                        // are replaced in both cases.
                        flag = !currentPath.Equals("//json//definitions//" + definitionName) || !token.Equals("}");
                        if(!flag){
                          flag = !(definition is IgN);
                          if(!flag){
                            ((IgN)definition).K(requiredFields);
                            ((IgN)definition).n(properties);
                          }
                          definitions.a(definitionName, definition);
                          requiredFields = new kty<string>();
                          properties = new kuf<string,Iuz>();
                          definition = null;
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
        // Trimming needs a // somewhere in the path; without one nothing is removed, so Substring
        // never receives -1.
        flag = currentPath.Length <= 0 || !(currentPath.LastIndexOf("//") > -1);
        if(!flag){
          flag = !token.Equals("]") && !token.Equals("}");
          if(!flag){
            depth = parser.N() - 1;
            flag = !IsInArray(depth);
            if(!flag){
              // For example, a } closing the element at //json//tags//[0] trims the path to
              // //json//tags. A } closing an object whose parent is not an array leaves the path
              // for the key's own end token to trim.
              currentPath = currentPath.Substring(0, currentPath.LastIndexOf("//"));
            }
          }
          else{
            currentPath = currentPath.Substring(0, currentPath.LastIndexOf("//"));
          }
        }
      }
    }
    public void S(int a, string b){
    }
    public void i(string a){
    }
    public void l(string a){
    }
    /// <summary>
    /// Reports whether the level above depth is an array by comparing parser.Y(depth - 1) with [.
    /// Depths below 1 return false without calling the parser, so the top level never counts as an
    /// array element and depth - 1 never goes below zero.
    /// </summary>
    bool IsInArray(int depth){
      bool result;
      bool flag = depth >= 1;
      if(!flag){
        result = false;
      }
      else{
        result = parser.Y(depth - 1).Equals("[");
      }
      return result;
    }
    /// <summary>
    /// Empties the cache shared by all instances, under the same lock Y uses. Every address is then
    /// fetched and parsed again on its next request.
    /// </summary>
    public static void lR(){
      lock(cacheLock){
        cache.Clear();
      }
    }
  }
  /// <summary>
  /// Plain holder whose fields all start initialized: the strings as empty and the collections as
  /// new, empty instances.
  /// </summary>
  class IgM {
    public string g = "";
    public kuf<string,string> E = new kuf<string,string>();
    kuf<IgP,Nou<IoI>> parameterMap = new kuf<IgP,Nou<IoI>>();
    public Nou<Igw> cwo = new Nou<Igw>();
    public string o = "";
    public string b = "";
  }
  /// <summary>
  /// Tag record that Igv.w fills through Y for the name, U for the description and P for
  /// externalDocs. Each setter replaces the stored value, so a later value for the same field
  /// overwrites an earlier one.
  /// </summary>
  class Igb {
    string name;
    string description;
    Iod externalDocs;
    kuf<string,object> extensions = new kuf<string,object>();
    public void Y(string value){
      name = value;
    }
    public void U(string value){
      description = value;
    }
    public void P(Iod value){
      externalDocs = value;
    }
  }
  class Igc {
  }
  /// <summary>
  /// Carries a single stop flag: e sets it to true, and nothing here sets it back.
  /// </summary>
  class Igt {
    public void e(){
      stopped = true;
    }
    /// <summary>
    /// Marked volatile, so a thread reading stopped sees the write made by e without any lock.
    /// </summary>
    volatile bool stopped = false;
  }
}
