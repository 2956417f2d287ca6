/*
 * Runs a login round trip for a session and copies the server's answer into the connection
 * settings. Connect does work only when the check on the persisted session token passes. It then
 * parses the user's sessionparameters string into a map, picks one of two login strategies from
 * how much of the stored credential lifetime remains, and runs that strategy through the session
 * context into a result batch. The first response in the batch goes to ApplyLoginResponse, which
 * stores tokens, session info and selected server parameters in the settings. Depending on the
 * mfapasscode setting, StoreCredentials then writes the same response into a credentials object
 * obtained from the context. The map filled by Connect is read by both later methods.
 */
using System;
using System.Security;
using System.Web;
namespace Snowflake.Settings {
    internal class LoginHandler : ProtocolHandlerBase{
      /// <summary>
      /// User-supplied session parameters keyed by name, filled by Connect before the login
      /// request. Both response handlers read it so that a user value for
      /// CLIENT_HONOR_CLIENT_TZ_FOR_TIMESTAMP_NTZ wins over the server's value.
      /// </summary>
      private IndexedValueMap<String, String> sessionParameters = new IndexedValueMap<String, String>();
      /// <summary>
      /// Assigned at the start of Connect; StoreCredentials uses it, so it must not be called
      /// before Connect.
      /// </summary>
      private SessionContext context;
      /// <summary>
      /// Always returns null; it reads no state and takes no input.
      /// </summary>
      public String ReadNullValue() {
        String value = null;
        return value;
      }
      public void Connect(SessionContext session) {
        context=session;
        ConnectionSettings settings=(ConnectionSettings)session.jO("connection");
        bool cond;
        // All of the login work below, including parsing and dispatch, sits inside this branch;
        // when the check fails, Connect returns without touching the settings.
        cond=(TextHelpers.Wx(settings.dd("_persist_sessiontoken")));
        if (cond) {
          String parameterText=settings.dd("sessionparameters");
          cond=(!TextHelpers.Wx(parameterText));
          if (cond) {
            // The string is split on ";" into entries and each entry on "=". Entries that do not
            // yield exactly two parts, or whose name or value fails the check, are skipped rather
            // than reported.
            var pairs=TextHelpers.Yg(parameterText, true, ";");
            int i;
            for (i=0; i<pairs.Length; i++) 
            {
              var pair=TextHelpers.Yg(pairs[i], true, "=");
              cond=(pair.Length==2);
              if(!cond) {
                continue;
              }
              cond=(TextHelpers.Wx(pair[0])||TextHelpers.Wx(pair[1]));
              if(!cond) {
                sessionParameters.P(pair[0], pair[1]);
              }
            }
          }
          ResultBatch batch=( new ResultBatch());
          JsonResponse request=(RequestFactory.Y());
          ProtocolHandlerBase strategy=(null);
          // When the stored lifetime still has margin (see IsMasterTokenValid), FreshLoginStrategy
          // is used; otherwise CachedLoginStrategy is used.
          cond=(IsMasterTokenValid(settings));
          if(cond) {
            strategy=( new FreshLoginStrategy());
          } else {
            strategy=( new CachedLoginStrategy());
          }
          // Headers are written into the request before it is handed to the context, because Ws
          // receives this same request object.
          RequestHeaderWriter.v(request, settings);
          context.Ws(strategy, request, (IResultCollector)batch);
          // An empty batch ends Connect with no error and no change to the settings.
          cond=(batch.w().HF() > 0);
          if (cond) {
            try {
              var response=batch.w().tC(0);
              ApplyLoginResponse(response, settings);
              cond=(!TextHelpers.Wx(settings.dd("mfapasscode")));
              if (cond) {
                // The response passed here is the one already applied above, so settings and
                // credentials receive values from the same login answer.
                StoreCredentials(batch.w().tC(0), settings);
              }
            }
            catch (RetryLoginException) {
              // RetryLoginException escapes unchanged so a caller can tell a retry request apart
              // from a failure.
              throw;
            }
            catch (System.Exception ex) {
              // DriverException2 thrown by ApplyLoginResponse or StoreCredentials is also caught
              // here and wrapped again, with the original kept as the inner exception.
              throw new DriverException2("CoreException", TextHelpers.Pl(ex), ex);
            }
          }
        }
      }
      /// <summary>
      /// Returns true only when all three persisted values are present and the elapsed time is
      /// within 90% of the lifetime and more than 10000 away from its end. Example: master validity
      /// 14400 and expires-in 3600 give 3600, scaled to 3600000; elapsed 3000000 passes, while
      /// elapsed 3300000 fails because it is above 3240000.
      /// </summary>
      private bool IsMasterTokenValid(ConnectionSettings settings) {
        String masterValidity = settings.dd("_persist_mastervalidityinseconds");
        String credentialsTimestamp = settings.dd("_persist_credentials_timestamp");
        String expiresIn = settings.dd("credentialsexpiresin");
        bool cond;
        // A missing value means no lifetime can be computed, so the credentials are treated as not
        // valid.
        cond=(TextHelpers.Wx(masterValidity)||TextHelpers.Wx(credentialsTimestamp)||TextHelpers.Wx(expiresIn));
        if (cond) {
          return false;
        }
        // The shorter of the two lifetimes bounds validity. long.Parse throws FormatException on
        // non-numeric text; nothing here catches it.
        long validity = System.Math.Min(long.Parse(masterValidity), long.Parse(expiresIn));
        long timestamp = long.Parse(credentialsTimestamp);
        long now = (TimeHelpers.b());
        long elapsed = (now-timestamp);
        long lifetimeMs = (validity*1000);
        // The first test leaves a 10% safety margin. The second catches short lifetimes: with
        // validity 5 the lifetime is 5000, so less than 10000 always remains and the result is
        // false.
        cond=((elapsed>(lifetimeMs*0.9))||((lifetimeMs-elapsed)<10000));
        if (cond) {
          return false;
        }
        return true;
      }
      /// <summary>
      /// Throws on an unsuccessful response. Otherwise it stores tokens, lifetimes and a fresh
      /// timestamp, then optional session info, then known server parameters under _persist_ keys,
      /// then the user's own parameters last.
      /// </summary>
      private void ApplyLoginResponse(JsonResponse response, ConnectionSettings settings) {
        bool cond;
        bool success = TextHelpers.AO(response.xQ("success"), false);
        cond=(!success);
        if (cond) {
          // A RETRY_LOGIN next action gets its own exception type, which Connect rethrows as is;
          // any other failure carries the server's code and message.
          cond=(TextHelpers.IM(response.xQ("data.nextAction"), "RETRY_LOGIN"));
          if (cond) {
            throw new RetryLoginException("");
          }
          throw new DriverException2("CoreException", TextHelpers.Wg("[{0}] {1}", new string[] { response.xQ("code"), response.xQ("message") }));
        }
        // 3600 is passed as the default for the validity in seconds.
        int validity = TextHelpers.AB(response.xQ("data.validityinseconds"), 3600);
        settings.AZ("credentialsexpiresin", TextHelpers.Fh(validity));
        // This timestamp, together with credentialsexpiresin and the master validity written
        // below, is what IsMasterTokenValid reads on a later call.
        settings.AZ("_persist_credentials_timestamp", TextHelpers.Fg(TimeHelpers.b()));
        settings.AZ("_persist_sessiontoken", response.xQ("data.token"));
        settings.AZ("_persist_mastertoken", response.xQ("data.mastertoken"));
        settings.AZ("_persist_sessionidentifier", SessionIdentifierProvider.Y(settings));
        settings.AZ("_persist_mastervalidityinseconds", response.xQ("data.masterValidityInSeconds"));
        // Warehouse, database and schema are written only when their check passes, so otherwise an
        // earlier persisted value stays in place.
        cond=(!TextHelpers.Wx(response.xQ("data.sessioninfo.warehousename")));
        if (cond) {
          settings.AZ("_persist_sessionwarehouse", response.xQ("data.sessioninfo.warehousename"));
        }
        cond=(!TextHelpers.Wx(response.xQ("data.sessioninfo.databasename")));
        if (cond) {
          settings.AZ("_persist_sessiondatabase", response.xQ("data.sessioninfo.databasename"));
        }
        cond=(!TextHelpers.Wx(response.xQ("data.sessioninfo.schemaname")));
        if (cond) {
          settings.AZ("_persist_sessionschema", response.xQ("data.sessioninfo.schemaname"));
        }
        // Names and values are read by the same index from two parallel lists. Names that match
        // none of the branches are ignored.
        int count = response.xA("data.parameters.name");
        int i;
        for (i=0; i<count; i++) 
        {
          var name=response.tU("data.parameters.name", i);
          var value=response.tU("data.parameters.value", i);
          cond=(TextHelpers.IM(name, "JDBC_TREAT_DECIMAL_AS_INT"));
          if (cond) {
            settings.AZ("_persist_jdbc_treat_decimal_as_int", value);
          }
          else {
            cond=(TextHelpers.IM(name, "CLIENT_TIMESTAMP_TYPE_MAPPING"));
            if (cond) {
              settings.AZ("_persist_client_timestamp_mapping", value);
            }
            else {
              cond=(TextHelpers.IM(name, "CLIENT_STAGE_ARRAY_BINDING_THRESHOLD"));
              if (cond) {
                // The server's threshold is stored only when the check on the existing persisted
                // threshold passes; otherwise the existing value is written back, so an earlier
                // value is kept.
                cond=(TextHelpers.Wx(settings.dd("_persist_client_binding_threshold")));
                if (cond) {
                  settings.AZ("_persist_client_binding_threshold", value);
                }
                else {
                  settings.AZ("_persist_client_binding_threshold", settings.dd("_persist_client_binding_threshold"));
                }
              }
              else {
                cond=(TextHelpers.IM(name, "CLIENT_HONOR_CLIENT_TZ_FOR_TIMESTAMP_NTZ"));
                if (cond) {
                  // The value parsed by Connect from the user's sessionparameters overrides the
                  // server's value for this one parameter.
                  cond=(sessionParameters.ContainsKey((object)"CLIENT_HONOR_CLIENT_TZ_FOR_TIMESTAMP_NTZ"));
                  if (cond) {
                    settings.AZ("_persist_hornorclientz2ntz", sessionParameters.i("CLIENT_HONOR_CLIENT_TZ_FOR_TIMESTAMP_NTZ"));
                  }
                  else {
                    settings.AZ("_persist_hornorclientz2ntz", value);
                  }
                }
                else {
                  cond=(TextHelpers.IM(name, "TIMEZONE"));
                  if (cond) {
                    settings.AZ("_persist_timezone", value);
                  }
                  else {
                    cond=(TextHelpers.IM(name, "DATE_OUTPUT_FORMAT"));
                    if (cond) {
                      settings.AZ("_persist_dateformat", value);
                    }
                    else {
                      cond=(TextHelpers.IM(name, "TIME_OUTPUT_FORMAT"));
                      if (cond) {
                        settings.AZ("_persist_timeformat", value);
                      }
                      else {
                        cond=(TextHelpers.IM(name, "TIMESTAMP_OUTPUT_FORMAT"));
                        if (cond) {
                          settings.AZ("_persist_timestampformat", value);
                        }
                        else {
                          cond=(TextHelpers.IM(name, "TIMESTAMP_LTZ_OUTPUT_FORMAT"));
                          if (cond) {
                            settings.AZ("_persist_timestampltzformat", value);
                          }
                          else {
                            cond=(TextHelpers.IM(name, "TIMESTAMP_NTZ_OUTPUT_FORMAT"));
                            if (cond) {
                              settings.AZ("_persist_timestampntzformat", value);
                            }
                            else {
                              cond=(TextHelpers.IM(name, "TIMESTAMP_TZ_OUTPUT_FORMAT"));
                              if (cond) {
                                settings.AZ("_persist_timestamptzformat", value);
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
        // Parsed the same way as in Connect. These entries are written after the server
        // parameters, so for a matching key the user's value is the one left stored.
        var parameterText = settings.dd("sessionparameters");
        cond=(!TextHelpers.Wx(parameterText));
        if (cond) {
          var pairs=TextHelpers.Yg(parameterText, true, ";");
          int j;
          for (j=0; j<pairs.Length; j++) 
          {
            var pair=TextHelpers.Yg(pairs[j], true, "=");
            cond=(pair.Length==2);
            if(!cond) {
              continue;
            }
            cond=(TextHelpers.Wx(pair[0])||TextHelpers.Wx(pair[1]));
            if(!cond) {
              settings.AZ("_persist_"+pair[0], pair[1]);
            }
          }
        }
      }
      /// <summary>
      /// Mirrors ApplyLoginResponse but targets the credentials object from the context. It has no
      /// RETRY_LOGIN branch: any unsuccessful response throws DriverException2.
      /// </summary>
      private void StoreCredentials(JsonResponse response, ConnectionSettings settings) {
        // All writes go to the object returned by context.er(), and context.en() is called only at
        // the end; an exception thrown before then skips that call.
        JsonResponse credentials = (context.er());
        credentials.xl(false);
        bool cond;
        bool success = TextHelpers.AO(response.xQ("success"), false);
        cond=(!success);
        if (cond) {
          throw new DriverException2("CoreException", TextHelpers.Wg("[{0}] {1}", new string[] { response.xQ("code"), response.xQ("message") }));
        }
        int validity = TextHelpers.AB(response.xQ("data.validityinseconds"), 3600);
        // Both tokens are packed into one string of key=value pairs, e.g. token "t1" and master
        // token "m1" give "_persist_sessiontoken=t1;_persist_mastertoken=m1;".
        credentials.ts("credentialstoken", TextHelpers.Wg("{0}={1};{2}={3};", new string[] { "_persist_sessiontoken", response.xQ("data.token"), "_persist_mastertoken", response.xQ("data.mastertoken") }));
        credentials.ts("credentialsexpiresin", TextHelpers.Fh(validity));
        // The timestamp goes to the settings, not to the credentials object.
        settings.AZ("_persist_credentials_timestamp", TextHelpers.Fg(TimeHelpers.b()));
        credentials.ts("_persist_sessionidentifier", SessionIdentifierProvider.Y(settings));
        credentials.ts("_persist_mastervalidityinseconds", response.xQ("data.masterValidityInSeconds"));
        // Unlike ApplyLoginResponse, these three are written with no check on the value.
        credentials.ts("_persist_sessionwarehouse", response.xQ("data.sessioninfo.warehousename"));
        credentials.ts("_persist_sessiondatabase", response.xQ("data.sessioninfo.databasename"));
        credentials.ts("_persist_sessionschema", response.xQ("data.sessioninfo.schemaname"));
        int count = response.xA("data.parameters.name");
        int i;
        for (i=0; i<count; i++) 
        {
          var name=response.tU("data.parameters.name", i);
          var value=response.tU("data.parameters.value", i);
          cond=(TextHelpers.IM(name, "JDBC_TREAT_DECIMAL_AS_INT"));
          if (cond) {
            credentials.ts("_persist_jdbc_treat_decimal_as_int", value);
          }
          else {
            cond=(TextHelpers.IM(name, "CLIENT_TIMESTAMP_TYPE_MAPPING"));
            if (cond) {
              credentials.ts("_persist_client_timestamp_mapping", value);
            }
            else {
              cond=(TextHelpers.IM(name, "CLIENT_STAGE_ARRAY_BINDING_THRESHOLD"));
              if (cond) {
                cond=(TextHelpers.Wx(settings.dd("_persist_client_binding_threshold")));
                if (cond) {
                  credentials.ts("_persist_client_binding_threshold", value);
                }
                else {
                  credentials.ts("_persist_client_binding_threshold", settings.dd("_persist_client_binding_threshold"));
                }
              }
              else {
                cond=(TextHelpers.IM(name, "CLIENT_HONOR_CLIENT_TZ_FOR_TIMESTAMP_NTZ"));
                if (cond) {
                  cond=(sessionParameters.ContainsKey((object)"CLIENT_HONOR_CLIENT_TZ_FOR_TIMESTAMP_NTZ"));
                  if (cond) {
                    // This parameter is written to the settings rather than to the credentials
                    // object, in both branches.
                    settings.AZ("_persist_hornorclientz2ntz", sessionParameters.i("CLIENT_HONOR_CLIENT_TZ_FOR_TIMESTAMP_NTZ"));
                  }
                  else {
                    settings.AZ("_persist_hornorclientz2ntz", value);
                  }
                }
                else {
                  cond=(TextHelpers.IM(name, "TIMEZONE"));
                  if (cond) {
                    credentials.ts("_persist_timezone", value);
                  }
                  else {
                    cond=(TextHelpers.IM(name, "DATE_OUTPUT_FORMAT"));
                    if (cond) {
                      credentials.ts("_persist_dateformat", value);
                    }
                    else {
                      cond=(TextHelpers.IM(name, "TIME_OUTPUT_FORMAT"));
                      if (cond) {
                        credentials.ts("_persist_timeformat", value);
                      }
                      else {
                        cond=(TextHelpers.IM(name, "TIMESTAMP_OUTPUT_FORMAT"));
                        if (cond) {
                          credentials.ts("_persist_timestampformat", value);
                        }
                        else {
                          cond=(TextHelpers.IM(name, "TIMESTAMP_LTZ_OUTPUT_FORMAT"));
                          if (cond) {
                            credentials.ts("_persist_timestampltzformat", value);
                          }
                          else {
                            cond=(TextHelpers.IM(name, "TIMESTAMP_NTZ_OUTPUT_FORMAT"));
                            if (cond) {
                              credentials.ts("_persist_timestampntzformat", value);
                            }
                            else {
                              cond=(TextHelpers.IM(name, "TIMESTAMP_TZ_OUTPUT_FORMAT"));
                              if (cond) {
                                credentials.ts("_persist_timestamptzformat", value);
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
        var parameterText = settings.dd("sessionparameters");
        cond=(!TextHelpers.Wx(parameterText));
        if (cond) {
          var pairs=TextHelpers.Yg(parameterText, true, ";");
          int j;
          for (j=0; j<pairs.Length; j++) 
          {
            var pair=TextHelpers.Yg(pairs[j], true, "=");
            cond=(pair.Length==2);
            if(!cond) {
              continue;
            }
            cond=(TextHelpers.Wx(pair[0])||TextHelpers.Wx(pair[1]));
            if(!cond) {
              // The user's entries go to the credentials object with the same _persist_ prefix and
              // are written after the server parameters.
              credentials.ts("_persist_"+pair[0], pair[1]);
            }
          }
        }
        // Called only after every write above has succeeded.
        context.en();
      }
    }
}
