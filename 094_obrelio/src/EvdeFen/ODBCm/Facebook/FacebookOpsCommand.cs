/*
 * Prepares and runs a FacebookOps operation. Init does base initialization, checks prerequisites,
 * copies settings from cpm, cpa and cmd into sp, and chooses the handler object held in partner.
 * It then passes partner, sp and this to ConnectToData. SetupAsPage picks at most one
 * Determine...Target method from the "RelationType" value. That method may replace partner, write
 * Target, ID, Type or RelationType into sp, or throw an OperationException when required inputs
 * are missing. Later steps read values that earlier steps wrote into sp: DetermineAdinsightsTarget
 * reads "Fields" and DetermineConversionsTarget clears the date keys, both written by
 * SetupPartner. For that reason the call order in Init must be kept.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using EvdeFen.ADO;
using EvdeFen.DbSchema;

namespace EvdeFen.ODBCm.Facebook {
  class FacebookOpsCommand : ADOCommandOpenPass, RN, JQ {

    /// <summary>
    /// Returns fixed rsb:info markup that describes the procedure: one required input,
    /// operationname, plus wildcard inputs, an id output and wildcard outputs. The padding spaces
    /// inside the tags are part of the returned string.
    /// </summary>
    public string GetStoredProcedureMetadata() {
      StringBuilder metadata = new StringBuilder();
      metadata.Append("<rsb:info                     desc='Performs a FacebookOps operation.'>");
      metadata.Append("<input name='operationname'   desc='The name of the FacebookOps operation being performed.' required='true' />");
      metadata.Append("<input name='*'               desc='Inputs may vary for various operations.' />");
      metadata.Append("<output name='id'             desc='Id of the returned entity.' />");
      metadata.Append("<output name='*'              desc='Entities may be returned with many values.' />");
      metadata.Append("</rsb:info>");
      var s = metadata.ToString();
      return s;
    }

    /// <summary>
    /// Runs every setup step in a fixed order before connecting. Any step that throws stops Init
    /// before ConnectToData, so an invalid request never reaches the handler.
    /// </summary>
    public void Init(ADOCommandCallConfiguration cpi) {

      PreInit(cpi);
      PostInit(sp);

      // This value is read once here and is used only by the newsfeed branch of SetupAsPage.
      string authenticateAsPage = cpm.GetAttr("AuthenticateAsPage");
      // Runs first so that a missing app access token, or a missing required target, aborts before
      // any setting is written into sp.
      DetermineTarget();
      SetupTargetUri();
      SetupPartner();
      // Must run after SetupPartner, because some branches read "Fields" from sp or clear the date
      // keys that SetupPartner wrote there. It also runs after SetupTargetUri, so branches that
      // leave Target alone keep the value copied there.
      SetupAsPage(authenticateAsPage);
      ri = cmd.CreateParameterList();
      // transformResults is false only when PseudoColumns is exactly "*=*", and only then is
      // SetupPseudoColumns applied to ri. For example, an empty value or "a=b" skips it, and "*=*"
      // runs it.
      bool transformResults = String.IsNullOrEmpty(cpm.GetAttr("PseudoColumns")) || !cpm.GetAttr("PseudoColumns").Equals("*=*");
      if (!transformResults) {
        ADOCommandOpenPass.SetupPseudoColumns(ri, cmd);
      }
      // Token setup on cmd and sp happens only when wJN reports a token for cpm. Otherwise nothing
      // is added here.
      bool accessTokenSpecified = wJN.IsAccessTokenSpecified(cpm);
      if (accessTokenSpecified) {
        wJN.SetupAccessToken(cmd, cpm, sp);
      }
      SetupAggregateXpaths();
      SetupDateBoundaries();
      // reqPageSize is turned into a string by concatenation, so a page size of 100 is stored as
      // "100".
      sp.SetAttr("Limit", "" + reqPageSize);
      try {
        // SetupChooseConnection is inside the try, so an ADONetException from it gets the same
        // token handling as one from ConnectToData.
        SetupChooseConnection();
        ConnectToData(partner, sp, this);
      }
      catch (ADONetException ex) {
        // The match is a case-sensitive substring test on the message. On a match the token stored
        // for cpm is invalidated before the exception is rethrown. Either way the exception is
        // wrapped in a new ADONetException. Exceptions of other types propagate unchanged.
        bool accessTokenInvalid = ex.Message.Contains("Error validating access token");
        if (accessTokenInvalid) {
          wJN.InvalidateAccessToken(cpm);
        }
        throw new ADONetException(ex);
      }

      // Reached only when ConnectToData returns normally. Any caught failure rethrows first, so
      // PostProcess is skipped.
      PostProcess();

    }

    /// <summary>
    /// Enforces two preconditions. An empty app access token always throws. A target is required
    /// only when cmd.Cd("targetrequired") equals "true" exactly: "True" or "1" do not require one.
    /// </summary>
    private void DetermineTarget() {
      // Starting from "" means the Equals call below never runs on null when cmd.Cd gives nothing.
      string targetRequired = "";
      bool csta = String.IsNullOrEmpty(cmd.Cd("targetrequired"));
      if (!csta) {
        targetRequired = cmd.Cd("targetrequired");
      }
      csta = !String.IsNullOrEmpty(wJN.GetAppAccessToken(cpm));
      if (!csta) {
        throw ADOException.ExceptionBuilder("OperationException", "The OAuth Access Token must be specified to perform this operation.");
      }
      // Passes when no target is required, or when target is non-empty. The only failing case is
      // targetrequired "true" with an empty target.
      csta = !targetRequired.Equals("true") || !String.IsNullOrEmpty(target);
      if (!csta) {
        throw ADOException.ExceptionBuilder("OperationException", "A target must be specified to perform this operation.");
      }
    }

    /// <summary>
    /// Copies optional date bounds from cpa into sp. All three pairs write the same two keys,
    /// "Fromdatetime" and "ToDateTime", so a later pair overwrites an earlier one. If both
    /// FBStartUpdatedTime and FBStartEventTime are set, Fromdatetime ends up holding the event
    /// time. If an ADOUriException is raised inside the block, the remaining copies are skipped
    /// silently.
    /// </summary>
    private void SetupPartner() {

      try {
        bool csta = String.IsNullOrEmpty(cpa.GetAttr("FBStartUpdatedTime"));
        if (!csta) {
          sp.SetAttr("Fromdatetime", cpa.GetAttr("FBStartUpdatedTime"));
        }
        csta = String.IsNullOrEmpty(cpa.GetAttr("FBEndUpdatedTime"));
        if (!csta) {
          sp.SetAttr("ToDateTime", cpa.GetAttr("FBEndUpdatedTime"));
        }
        csta = String.IsNullOrEmpty(cpa.GetAttr("FBStartCreatedTime"));
        if (!csta) {
          sp.SetAttr("Fromdatetime", cpa.GetAttr("FBStartCreatedTime"));
        }
        csta = String.IsNullOrEmpty(cpa.GetAttr("FBEndCreatedTime"));
        if (!csta) {
          sp.SetAttr("ToDateTime", cpa.GetAttr("FBEndCreatedTime"));
        }
        csta = String.IsNullOrEmpty(cpa.GetAttr("FBStartEventTime"));
        if (!csta) {
          sp.SetAttr("Fromdatetime", cpa.GetAttr("FBStartEventTime"));
        }
        csta = String.IsNullOrEmpty(cpa.GetAttr("FBEndEventTime"));
        if (!csta) {
          sp.SetAttr("ToDateTime", cpa.GetAttr("FBEndEventTime"));
        }

      }
      catch (ADOUriException) { }

      // Outside the try, so "Fields" is always written, even after an ADOUriException and even
      // when FBSelect comes back empty.
      sp.SetAttr("Fields", cpa.GetAttr("FBSelect"));

    }

    /// <summary>
    /// Builds a criteria object from the current Table and connection string, then asks cmd for the
    /// matching table criteria. Each criterion with a non-empty other:aggregatexpath adds a path
    /// and a name under the '#'-suffixed keys. Both keys are written in the same iteration, so
    /// paths and names stay paired by position. Criteria without a path add nothing.
    /// </summary>
    private void SetupAggregateXpaths() {
      ADOTableCriteria tc = cmd.CC();
      tc.SetAttr("query:table", cpa.GetAttr("Table"));
      tc.SetAttr(SDataSchema.CONNECTION_STRING, cpm.GetAttr(SDataSchema.CONNECTION_STRING));
      ADOTableCriteria[] agg = ((ADOCommandCallCriteria)cmd).GetTableCriteria(new Rh(), tc);
      for (int n = 0;n < agg.Length;n++) {
        if (!String.IsNullOrEmpty(agg[n].GetAttr("other:aggregatexpath"))) {
          sp.SetAttr("RelativeAggregateXPaths#", agg[n].GetAttr("other:aggregatexpath"));
          sp.SetAttr("RelativeAggregateXPathName#", agg[n].GetAttr("other:internalcolumnname"));
        }
      }
    }

    /// <summary>
    /// Search terms and target reach sp only when non-empty. AggregateFormat defaults to "xml", and
    /// a supplied value is lowercased, so "JSON" becomes "json".
    /// </summary>
    private void SetupTargetUri() {

      if (!String.IsNullOrEmpty(searchterms)) {
        sp.SetAttr("SearchTerms", searchterms);
      }
      if (!String.IsNullOrEmpty(target)) {
        sp.SetAttr("Target", target);
      }

      string format = "xml";

      if (!String.IsNullOrEmpty(cpm.GetAttr("AggregateFormat"))) {
        format = cpm.GetAttr("AggregateFormat").ToLower();
      }

      sp.SetAttr("AggregateFormat", format);

    }
 
    /// <summary>
    /// First chooses the handler. operationname equal to "facebookSearch" gives HttpHandler, and
    /// anything else, including a missing value, gives AsyncHttpHandler. Then RelationType is
    /// matched exactly and case-sensitively against a fixed list, and at most one Determine method
    /// is called. An empty or unlisted RelationType calls none, leaving partner as just chosen.
    /// </summary>
    private void SetupAsPage(string ap) {
      #region SetupAsPage
      string rt = "";
      bool csta = String.IsNullOrEmpty(cmd.Cd("RelationType"));
      if (!csta) {
        rt = cmd.Cd("RelationType");
      }

      // csta is false only when operationname is exactly "facebookSearch".
      csta = String.IsNullOrEmpty(cmd.Cd("operationname")) || !cmd.Cd("operationname").Equals("facebookSearch");
      if (!csta) {
        partner = new HttpHandler();
      } else {
        partner = new AsyncHttpHandler();
      }

      csta = !rt.Equals("adaccounts");
      if (!csta) {
        DetermineAdaccountsTarget();
      } else {
        csta = !rt.Equals("adreportruns");
        if (!csta) {
          DetermineAdReportRunsTarget();
        } else {
          csta = !rt.Equals("adreportschedules");
          if (!csta) {
            DetermineAdReportScheduleTarget();
          } else {
            csta = !rt.Equals("ads");
            if (!csta) {
              DetermineAdsTarget();
            } else {
              csta = !rt.Equals("adsets");
              if (!csta) {
                DetermineAdsetsTarget();
              } else {
                csta = !rt.Equals("campaigns");
                if (!csta) {
                  DetermineCampaignsTarget();
                } else {
                  csta = !rt.Equals("comments");
                  if (!csta) {
                    DetermineCommentsTarget();
                  } else {
                    csta = !rt.Equals("conversions");
                    if (!csta) {
                      DetermineConversionsTarget();
                    } else {
                      csta = !rt.Equals("events");
                      if (!csta) {
                        DetermineEventsTarget();
                      } else {
                        csta = !rt.Equals("feed");
                        if (!csta) {
                          DetermineFeedTarget();
                        } else {
                          csta = !rt.Equals("groups");
                          if (!csta) {
                            DetermineGroupsTarget();
                          } else {
                            csta = !rt.Equals("inbox");
                            if (!csta) {
                              DetermineInboxTarget();
                            } else {
                              csta = !rt.Equals("insights");
                              if (!csta) {
                                // Within "insights", a Table of "adinsights" in any letter case
                                // takes the ad insights path. Every other table takes the general
                                // insights path.
                                csta = !cpa.GetAttr("Table").ToLower().Equals("adinsights");
                                if (!csta) {
                                  DetermineAdinsightsTarget();
                                } else {
                                  DetermineInsightsTarget();
                                }
                              } else {
                                csta = !rt.Equals("likes");
                                if (!csta) {
                                  DetermineLikesTarget();
                                } else {
                                  csta = !rt.Equals("messages");
                                  if (!csta) {
                                    DetermineMessagesTarget();
                                  } else {
                                    csta = !rt.Equals("newsfeed");
                                    if (!csta) {
                                      DetermineNewsfeedTarget(ap);
                                    } else {
                                      csta = !rt.Equals("outbox");
                                      if (!csta) {
                                        DetermineOutboxTarget();
                                      } else {
                                        csta = !rt.Equals("pages");
                                        if (!csta) {
                                          DeterminePagesTarget();
                                        } else {
                                          csta = !rt.Equals("photos");
                                          if (!csta) {
                                            DeterminePhotosTarget();
                                          } else {
                                            csta = !rt.Equals("places");
                                            if (!csta) {
                                              DeterminePlacesTarget();
                                            } else {
                                              csta = !rt.Equals("posts");
                                              if (!csta) {
                                                DeterminePostsTarget();
                                              } else {
                                                csta = !rt.Equals("stats");
                                                if (!csta) {
                                                  DetermineStatsTarget();
                                                } else {
                                                  csta = !rt.Equals("users");
                                                  if (!csta) {
                                                    DetermineUsersTarget();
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
      #endregion SetupAsPage

    }

    /// <summary>
    /// With an ID, switches partner to HttpHandler. Without one nothing changes and nothing is
    /// required.
    /// </summary>
    private void DetermineAdaccountsTarget() {
      bool csta = String.IsNullOrEmpty(cmd.Cd("ID"));
      if (!csta) {
        partner = new HttpHandler();
      }
    }

    /// <summary>
    /// Shared pattern: an ID switches partner to HttpHandler. Without an ID a target is mandatory,
    /// and its absence throws naming adsets.
    /// </summary>
    private void DetermineAdsetsTarget() {
      bool csta = String.IsNullOrEmpty(cmd.Cd("ID"));
      if (!csta) {
        partner = new HttpHandler();
      } else {
        csta = !String.IsNullOrEmpty(target);
        if (!csta) {
          throw ADOException.ExceptionBuilder("OperationException", "Either an Id or a target must be specified to retrieve {0}.", "adsets");
        }
      }
    }

    /// <summary>
    /// Resolves the target in this precedence: an ID (partner becomes HttpHandler and target is
    /// untouched), then scheduledreportid (which replaces the target field), then an existing
    /// target, and otherwise throws. The resolved value is written under the lowercase key
    /// "target".
    /// </summary>
    private void DetermineAdReportRunsTarget() {
      bool csta = String.IsNullOrEmpty(cmd.Cd("ID"));
      if (!csta) {
        partner = new HttpHandler();
      } else {
        csta = String.IsNullOrEmpty(cmd.Cd("scheduledreportid"));
        if (!csta) {
          target = cmd.Cd("scheduledreportid");
          sp.SetAttr("target", target);
        } else {
          csta = String.IsNullOrEmpty(target);
          if (!csta) {
            sp.SetAttr("target", target);
          } else {
            throw ADOException.ExceptionBuilder("OperationException", "You must specify a ScheduledReportId to retrieve scheduled report runs.");
          }
        }
      }
    }

    /// <summary>
    /// Same precedence as the report-runs case, but with adaccountid as the fallback source in
    /// place of scheduledreportid.
    /// </summary>
    private void DetermineAdReportScheduleTarget() {
      bool csta = String.IsNullOrEmpty(cmd.Cd("ID"));
      if (!csta) {
        partner = new HttpHandler();
      } else {
        csta = String.IsNullOrEmpty(cmd.Cd("adaccountid"));
        if (!csta) {
          target = cmd.Cd("adaccountid");
          sp.SetAttr("target", target);
        } else {
          csta = String.IsNullOrEmpty(target);
          if (!csta) {
            sp.SetAttr("target", target);
          } else {
            throw ADOException.ExceptionBuilder("OperationException", "You must specify an AdAccountId to retrieve scheduled reports.");
          }
        }
      }
    }

    /// <summary>
    /// An ID selects HttpHandler. Otherwise a target is required, and its absence throws naming
    /// ads.
    /// </summary>
    private void DetermineAdsTarget() {
      bool csta = String.IsNullOrEmpty(cmd.Cd("ID"));
      if (!csta) {
        partner = new HttpHandler();
      } else {
        csta = !String.IsNullOrEmpty(target);
        if (!csta) {
          throw ADOException.ExceptionBuilder("OperationException", "Either an Id or a target must be specified to retrieve {0}.", "ads");
        }
      }
    }

    /// <summary>
    /// Requires a target and uses weh as the handler. It scans the lowercased Fields entries for
    /// known breakdown columns, records which ones appear, and checks their combination. It then
    /// writes the time window, breakdowns, extra URL parameters, TimeIncrement and Level into sp.
    /// </summary>
    private void DetermineAdinsightsTarget() {
      string brokendownbycolumns = "", orderBydateStart = "", columnNameFromUser = "";
      bool hasbrokendownbyage = false;
      bool hasbrokendownbygender = false;
      bool hasbrokendownbycountry = false;
      bool hasbrokendownbyplacement = false;
      bool hasbrokendownbyimpressiondevice = false;
      bool hasbrokendownbyregion = false;
      bool hasbrokendownbyproductid = false;
      bool hasbrokendownbyhourlyaggregatedbyadvertizertimezone = false;
      bool hasbrokendownbyhourlyaggregatedbyaudiencetimezone = false;
      bool csta = String.IsNullOrEmpty(target);
      if (!csta) {
        partner = new weh();
        // Columns are compared after lowercasing, so "Age" in FBSelect matches "age". Matching
        // names are appended to brokendownbycolumns in the order they appear.
        string[] columns = wIl.sH(sp.GetAttr("Fields").ToLower(), ",");
        foreach (string column in columns) {
          csta = !column.Equals("age");
          if (!csta) {
            hasbrokendownbyage = true;
            brokendownbycolumns = brokendownbycolumns + "age";
            continue;
          }
          csta = !column.Equals("gender");
          if (!csta) {
            hasbrokendownbygender = true;
            brokendownbycolumns = brokendownbycolumns + "gender";
            continue;
          }
          csta = !column.Equals("country");
          if (!csta) {
            hasbrokendownbycountry = true;
            brokendownbycolumns = brokendownbycolumns + "country";
            continue;
          }
          csta = !column.Equals("placement");
          if (!csta) {
            hasbrokendownbyplacement = true;
            brokendownbycolumns = brokendownbycolumns + "placement";
            continue;
          }
          csta = !column.Equals("impression_device");
          if (!csta) {
            hasbrokendownbyimpressiondevice = true;
            brokendownbycolumns = brokendownbycolumns + "impression_device";
            continue;
          }
          csta = !column.Equals("region");
          if (!csta) {
            hasbrokendownbyregion = true;
            brokendownbycolumns = brokendownbycolumns + "region";
            continue;
          }
          csta = !column.Equals("product_id");
          if (!csta) {
            hasbrokendownbyproductid = true;
            brokendownbycolumns = brokendownbycolumns + "product_id";
            continue;
          }
          csta = !column.Equals("hourly_stats_aggregated_by_advertizer_time_zone");
          if (!csta) {
            hasbrokendownbyhourlyaggregatedbyadvertizertimezone = true;
            brokendownbycolumns = brokendownbycolumns + "hourly_stats_aggregated_by_advertizer_time_zone";
            continue;
          }
          csta = !column.Equals("hourly_stats_aggregated_by_audience_time_zone");
          if (!csta) {
            hasbrokendownbyhourlyaggregatedbyaudiencetimezone = true;
            brokendownbycolumns = brokendownbycolumns + "hourly_stats_aggregated_by_audience_time_zone";
            continue;
          }
        }

        // The checks allow only these combinations: a single breakdown, age with gender, or
        // placement with impression_device. For example, age plus gender passes because gender is
        // not in this list, while age plus country throws here.
        csta = !hasbrokendownbyage || !hasbrokendownbycountry && !hasbrokendownbyplacement && !hasbrokendownbyimpressiondevice && !hasbrokendownbyregion && !hasbrokendownbyproductid && !hasbrokendownbyhourlyaggregatedbyadvertizertimezone && !hasbrokendownbyhourlyaggregatedbyaudiencetimezone;
        if (!csta) {
          throw ADOException.ExceptionBuilder("OperationException", "In most cases you may only select one breakdown column at a time. Select either Age, Country, Gender, Placement, ImpressionDevice, Region, ProductId, HStatsByAdvertiserTZ, or HStatsByAudienceTZ. You may select both Age and Gender together. If you select ImpressionDevice, you must also select Placement.");
        }
        csta = !hasbrokendownbygender || !hasbrokendownbycountry && !hasbrokendownbyplacement && !hasbrokendownbyimpressiondevice && !hasbrokendownbyregion && !hasbrokendownbyproductid && !hasbrokendownbyhourlyaggregatedbyadvertizertimezone && !hasbrokendownbyhourlyaggregatedbyaudiencetimezone;
        if (!csta) {
          throw ADOException.ExceptionBuilder("OperationException", "In most cases you may only select one breakdown column at a time. Select either Age, Country, Gender, Placement, ImpressionDevice, Region, ProductId, HStatsByAdvertiserTZ, or HStatsByAudienceTZ. You may select both Age and Gender together. If you select ImpressionDevice, you must also select Placement.");
        }
        csta = !hasbrokendownbycountry || !hasbrokendownbyplacement && !hasbrokendownbyimpressiondevice && !hasbrokendownbyregion && !hasbrokendownbyproductid && !hasbrokendownbyhourlyaggregatedbyadvertizertimezone && !hasbrokendownbyhourlyaggregatedbyaudiencetimezone;
        if (!csta) {
          throw ADOException.ExceptionBuilder("OperationException", "In most cases you may only select one breakdown column at a time. Select either Age, Country, Gender, Placement, ImpressionDevice, Region, ProductId, HStatsByAdvertiserTZ, or HStatsByAudienceTZ. You may select both Age and Gender together. If you select ImpressionDevice, you must also select Placement.");
        }
        // impression_device is left out of this list, so placement with impression_device passes.
        // The check that follows then makes placement mandatory whenever impression_device is
        // selected.
        csta = !hasbrokendownbyplacement || !hasbrokendownbyregion && !hasbrokendownbyproductid && !hasbrokendownbyhourlyaggregatedbyadvertizertimezone && !hasbrokendownbyhourlyaggregatedbyaudiencetimezone;
        if (!csta) {
          throw ADOException.ExceptionBuilder("OperationException", "In most cases you may only select one breakdown column at a time. Select either Age, Country, Gender, Placement, ImpressionDevice, Region, ProductId, HStatsByAdvertiserTZ, or HStatsByAudienceTZ. You may select both Age and Gender together. If you select ImpressionDevice, you must also select Placement.");
        }
        csta = !hasbrokendownbyregion || !hasbrokendownbyproductid && !hasbrokendownbyhourlyaggregatedbyadvertizertimezone && !hasbrokendownbyhourlyaggregatedbyaudiencetimezone;
        if (!csta) {
          throw ADOException.ExceptionBuilder("OperationException", "In most cases you may only select one breakdown column at a time. Select either Age, Country, Gender, Placement, ImpressionDevice, Region, ProductId, HStatsByAdvertiserTZ, or HStatsByAudienceTZ. You may select both Age and Gender together. If you select ImpressionDevice, you must also select Placement.");
        }
        csta = !hasbrokendownbyproductid || !hasbrokendownbyhourlyaggregatedbyadvertizertimezone && !hasbrokendownbyhourlyaggregatedbyaudiencetimezone;
        if (!csta) {
          throw ADOException.ExceptionBuilder("OperationException", "In most cases you may only select one breakdown column at a time. Select either Age, Country, Gender, Placement, ImpressionDevice, Region, ProductId, HStatsByAdvertiserTZ, or HStatsByAudienceTZ. You may select both Age and Gender together. If you select ImpressionDevice, you must also select Placement.");
        }
        csta = !hasbrokendownbyhourlyaggregatedbyadvertizertimezone || !hasbrokendownbyhourlyaggregatedbyaudiencetimezone;
        if (!csta) {
          throw ADOException.ExceptionBuilder("OperationException", "In most cases you may only select one breakdown column at a time. Select either Age, Country, Gender, Placement, ImpressionDevice, Region, ProductId, HStatsByAdvertiserTZ, or HStatsByAudienceTZ. You may select both Age and Gender together. If you select ImpressionDevice, you must also select Placement.");
        }
        // Fails when impression_device is selected without placement. Selecting impression_device
        // alone throws here.
        csta = !hasbrokendownbyimpressiondevice || hasbrokendownbyplacement;
        if (!csta) {
          throw ADOException.ExceptionBuilder("OperationException", "You must select both Placement and ImpressionDevice when selecting the ImpressionDevice column.");
        }
        // A TimeInterval of the form {'since':'…', 'until':'…'} is built only when both datestart
        // and dateend are non-empty, using the yyyy-MM-dd pattern. Any failure while building it
        // becomes an ADONetException. When only one date is given, it is ignored and datepreset is
        // used if present.
        csta = String.IsNullOrEmpty(cmd.Cd("datestart")) || String.IsNullOrEmpty(cmd.Cd("dateend"));
        if (!csta) {
          try {
            wIk uresolveordertime = new wIk();
            wIk uresolveorderstart = uresolveordertime.U(cmd.Cd("datestart"));
            wIk uresolveorderend = uresolveordertime.U(cmd.Cd("dateend"));
            orderBydateStart = "{'since':'" + uresolveorderstart.f("yyyy-MM-dd") + "', 'until':'" + uresolveorderend.f("yyyy-MM-dd") + "'}";
            sp.SetAttr("TimeInterval", orderBydateStart);
          }
          catch (Exception e) {
            throw new ADONetException(wIl.By(e));
          }
        } else {
          csta = String.IsNullOrEmpty(cmd.Cd("datepreset"));
          if (!csta) {
            sp.SetAttr("DatePreset", cmd.Cd("datepreset"));
          }
        }
        // FBReportOrderBy and FBReportFilter are joined as-is, with nothing added between them.
        columnNameFromUser = "";
        columnNameFromUser += cpa.GetAttr("FBReportOrderBy");
        columnNameFromUser += cpa.GetAttr("FBReportFilter");
        sp.SetAttr("Breakdowns", brokendownbycolumns);
        sp.SetAttr("ExtraUrlParameters", columnNameFromUser);
        // TimeIncrement and Level are written even when the command gives no value for them.
        sp.SetAttr("TimeIncrement", cmd.Cd("timeincrement"));
        sp.SetAttr("Level", cmd.Cd("level"));
      } else {
        throw ADOException.ExceptionBuilder("OperationException", "A target must be specified to perform this operation.", "reportstats");
      }
    }

    /// <summary>
    /// Same ID-or-target rule as ads, with campaigns named in the error.
    /// </summary>
    private void DetermineCampaignsTarget() {
      bool csta = String.IsNullOrEmpty(cmd.Cd("ID"));
      if (!csta) {
        partner = new HttpHandler();
      } else {
        csta = !String.IsNullOrEmpty(target);
        if (!csta) {
          throw ADOException.ExceptionBuilder("OperationException", "Either an Id or a target must be specified to retrieve {0}.", "campaigns");
        }
      }
    }

    /// <summary>
    /// Same ID-or-target rule, with comments named in the error.
    /// </summary>
    private void DetermineCommentsTarget() {
      bool csta = String.IsNullOrEmpty(cmd.Cd("ID"));
      if (!csta) {
        partner = new HttpHandler();
      } else {
        csta = !String.IsNullOrEmpty(target);
        if (!csta) {
          throw ADOException.ExceptionBuilder("OperationException", "Either an Id or a target must be specified to retrieve {0}.", "comments");
        }
      }
    }

    /// <summary>
    /// Builds an extra query fragment in which each present value adds an "&amp;name=value" pair.
    /// For example, AggregateDays "7" alone gives "&amp;aggregate_days=7". StartTime and EndTime
    /// are first passed through wIl.w(...).Fe(). A target is required even when every value is
    /// present.
    /// </summary>
    private void DetermineConversionsTarget() {
      string addToExistingQt = "";
      bool csta = String.IsNullOrEmpty(cmd.Cd("StartTime"));
      if (!csta) {
        addToExistingQt = addToExistingQt + "&start_time=" + wIl.w(cmd.Cd("StartTime"), null).Fe();
      }
      csta = String.IsNullOrEmpty(cmd.Cd("EndTime"));
      if (!csta) {
        addToExistingQt = addToExistingQt + "&end_time=" + wIl.w(cmd.Cd("EndTime"), null).Fe();
      }
      csta = String.IsNullOrEmpty(cmd.Cd("AggregateDays"));
      if (!csta) {
        addToExistingQt = addToExistingQt + "&aggregate_days=" + cmd.Cd("AggregateDays");
      }
      csta = !String.IsNullOrEmpty(target);
      if (!csta) {
        throw ADOException.ExceptionBuilder("OperationException", "A target must be specified to perform this operation.", "conversionstatistics");
      }

      sp.SetAttr("ExtraUrlParameters", addToExistingQt);
      // Removes the Fromdatetime and ToDateTime values that SetupPartner may have written, so only
      // the fragment above carries time limits.
      sp.ClearAttrs("Fromdatetime");
      sp.ClearAttrs("ToDateTime");
    }
   
    /// <summary>
    /// An ID or search terms set Type to "events" and switch to HttpHandler. Without either, an
    /// existing target is kept (SetupTargetUri already copied it). With no target, a non-empty app
    /// token makes the target "me", and otherwise the method throws.
    /// </summary>
    private void DetermineEventsTarget() {
      bool csta = String.IsNullOrEmpty(cmd.Cd("ID")) && String.IsNullOrEmpty(searchterms);
      if (!csta) {
        sp.SetAttr("Type", "events");
        partner = new HttpHandler();
      } else {
        csta = String.IsNullOrEmpty(target);
        if (csta) {
          csta = String.IsNullOrEmpty(wJN.GetAppAccessToken(cpm));
          if (!csta) {
            sp.SetAttr("Target", "me");
          } else {
            ADOException ex = ADOException.ExceptionBuilder("OperationException", "Either an Id, Target, or SearchTerms must be specified or an access token must be set in the connection string to retrieve {0}.", "events");
            throw ex;
          }
        }
      }
    }

    /// <summary>
    /// An empty target falls back to "me" when an app token exists, and otherwise throws. A
    /// non-empty target is left as copied earlier.
    /// </summary>
    private void DetermineFeedTarget() {
      bool csta = String.IsNullOrEmpty(target);
      if (csta) {
        csta = String.IsNullOrEmpty(wJN.GetAppAccessToken(cpm));
        if (!csta) {
          sp.SetAttr("Target", "me");
        } else {
          ADOException ex = ADOException.ExceptionBuilder("OperationException", "Either a target must be specified or an access token must be set in the connection string to retrieve {0}.");
          throw ex;
        }
      }
    }

    /// <summary>
    /// Same rules as the events case, with Type "groups".
    /// </summary>
    private void DetermineGroupsTarget() {
      bool csta = String.IsNullOrEmpty(cmd.Cd("ID")) && String.IsNullOrEmpty(searchterms);
      if (!csta) {
        sp.SetAttr("Type", "groups");
        partner = new HttpHandler();
      } else {
        csta = String.IsNullOrEmpty(target);
        if (csta) {
          csta = String.IsNullOrEmpty(wJN.GetAppAccessToken(cpm));
          if (!csta) {
            sp.SetAttr("Target", "me");
          } else {
            ADOException ex = ADOException.ExceptionBuilder("OperationException", "Either an Id, Target, or SearchTerms must be specified or an access token must be set in the connection string to retrieve {0}.", "groups");
            throw ex;
          }
        }
      }
    }

    /// <summary>
    /// With an ID, switches partner to HttpHandler. Without one, nothing is required.
    /// </summary>
    private void DetermineInboxTarget() {
      bool csta = String.IsNullOrEmpty(cmd.Cd("ID"));
      if (!csta) {
        partner = new HttpHandler();
      }
    }

    /// <summary>
    /// An ID selects weN as the handler rather than HttpHandler. Otherwise a target is required.
    /// </summary>
    private void DetermineInsightsTarget() {
      bool csta = String.IsNullOrEmpty(cmd.Cd("ID"));
      if (!csta) {
        partner = new weN();
      } else {
        csta = !String.IsNullOrEmpty(target);
        if (!csta) {
          throw ADOException.ExceptionBuilder("OperationException", "Either an Id or a target must be specified to retrieve {0}.", "insights");
        }
      }
    }

    /// <summary>
    /// Same fallback as feed: "me" when the target is empty and an app token exists, otherwise an
    /// error.
    /// </summary>
    private void DetermineLikesTarget() {
      bool csta = String.IsNullOrEmpty(target);
      if (csta) {
        csta = String.IsNullOrEmpty(wJN.GetAppAccessToken(cpm));
        if (!csta) {
          sp.SetAttr("Target", "me");
        } else {
          ADOException ex = ADOException.ExceptionBuilder("OperationException", "Either a target must be specified or an access token must be set in the connection string to retrieve {0}.");
          throw ex;
        }
      }
    }

    /// <summary>
    /// Same ID-or-target rule, with messages named in the error.
    /// </summary>
    private void DetermineMessagesTarget() {
      bool csta = String.IsNullOrEmpty(cmd.Cd("ID"));
      if (!csta) {
        partner = new HttpHandler();
      } else {
        csta = !String.IsNullOrEmpty(target);
        if (!csta) {
          throw ADOException.ExceptionBuilder("OperationException", "Either an Id or a target must be specified to retrieve {0}.", "messages");
        }
      }
    }

    /// <summary>
    /// Any non-empty AuthenticateAsPage value, even "false", rewrites RelationType in sp to "feed".
    /// An empty value leaves sp unchanged.
    /// </summary>
    private void DetermineNewsfeedTarget(string parameterap) {
      bool csta = String.IsNullOrEmpty(parameterap);
      if (!csta) {
        sp.SetAttr("RelationType", "feed");
      }
    }

    /// <summary>
    /// With an ID, switches partner to HttpHandler. Without one, nothing is required.
    /// </summary>
    private void DetermineOutboxTarget() {
      bool csta = String.IsNullOrEmpty(cmd.Cd("ID"));
      if (!csta) {
        partner = new HttpHandler();
      }
    }

    /// <summary>
    /// Type is always "pages". A parentid with no ID redirects to the global_brand_children
    /// relation of that parent, using AsyncHttpHandler. An ID always wins over parentid. With
    /// neither an ID nor search terms, ID defaults to "facebook".
    /// </summary>
    private void DeterminePagesTarget() {
      sp.SetAttr("Type", "pages");
      bool csta = String.IsNullOrEmpty(cmd.Cd("parentid")) || !String.IsNullOrEmpty(cmd.Cd("ID"));
      if (!csta) {
        sp.SetAttr("Target", cmd.Cd("parentid"));
        sp.SetAttr("RelationType", "global_brand_children");
        partner = new AsyncHttpHandler();
      } else {
        csta = !String.IsNullOrEmpty(cmd.Cd("ID")) || !String.IsNullOrEmpty(searchterms);
        if (!csta) {
          sp.SetAttr("ID", "facebook");
        }
      }

    }

    /// <summary>
    /// Always sets AsyncHttpHandler, replacing whatever SetupAsPage chose, even for facebookSearch.
    /// With a target the relation is "photos", and without one it is "photos/uploaded".
    /// </summary>
    private void DeterminePhotosTarget() {
      partner = new AsyncHttpHandler();
      bool csta = String.IsNullOrEmpty(target);
      if (!csta) {
        sp.SetAttr("Target", target);
        sp.SetAttr("RelationType", "photos");
      } else {
        sp.SetAttr("RelationType", "photos/uploaded");
      }
    }

    /// <summary>
    /// Type is always "pages". The fixed ID is written only when neither an ID nor search terms
    /// were supplied.
    /// </summary>
    private void DeterminePlacesTarget() {
      sp.SetAttr("Type", "pages");
      bool csta = !String.IsNullOrEmpty(cmd.Cd("ID")) || !String.IsNullOrEmpty(searchterms);
      if (!csta) {
        sp.SetAttr("ID", "166793820034304");
      }
    }

    /// <summary>
    /// Same ID-or-target rule, with stats named in the error.
    /// </summary>
    private void DetermineStatsTarget() {
      bool csta = String.IsNullOrEmpty(cmd.Cd("ID"));
      if (!csta) {
        partner = new HttpHandler();
      } else {
        csta = !String.IsNullOrEmpty(target);
        if (!csta) {
          throw ADOException.ExceptionBuilder("OperationException", "Either an Id or a target must be specified to retrieve {0}.", "stats");
        }
      }
    }
   
    /// <summary>
    /// An ID sets Type to "users" and switches to HttpHandler. Without an ID, an empty target falls
    /// back to "me" when an app token exists, and otherwise throws.
    /// </summary>
    private void DeterminePostsTarget() {
      bool csta = String.IsNullOrEmpty(cmd.Cd("ID"));
      if (!csta) {
        sp.SetAttr("Type", "users");
        partner = new HttpHandler();
      } else {
        csta = String.IsNullOrEmpty(target);
        if (csta) {
          csta = String.IsNullOrEmpty(wJN.GetAppAccessToken(cpm));
          if (!csta) {
            sp.SetAttr("Target", "me");
          } else {
            ADOException ex = ADOException.ExceptionBuilder("OperationException", "Either an Id, Target, or SearchTerms must be specified or an access token must be set in the connection string to retrieve {0}.", "users");
            throw ex;
          }
        }
      }
    }

    /// <summary>
    /// An ID or search terms only set Type to "users", and partner is left unchanged. Otherwise the
    /// fallback writes "me" into ID, not into Target, and the target value is never consulted here.
    /// </summary>
    private void DetermineUsersTarget() {
      bool csta = String.IsNullOrEmpty(cmd.Cd("ID")) && String.IsNullOrEmpty(searchterms);
      if (!csta) {
        sp.SetAttr("Type", "users");
      } else {
        csta = String.IsNullOrEmpty(wJN.GetAppAccessToken(cpm));
        if (!csta) {
          sp.SetAttr("ID", "me");
        } else {
          ADOException ex = ADOException.ExceptionBuilder("OperationException", "Either an Id or SearchTerms must be specified or an access token must be set in the connection string to retrieve {0}.", "users");
          throw ex;
        }
      }
    }

    /// <summary>
    /// Casts each row to wgI, so a row of any other type raises InvalidCastException. The result of
    /// r() is appended to cDocRdr.
    /// </summary>
    public void ExecuteReader(ADOTableCriteria row) {
      var pv = ((wgI)row).r();
      cDocRdr.Add 
        (pv);
    }
  }
}
