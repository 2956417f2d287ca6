/*
 * Runs a Facebook query operation by filling X with attributes from the inputs (f, cfi) and
 * connection settings (cfh), then scanning results with the handler held in G. dC keeps a fixed
 * order: it checks the token and target, applies search and target inputs and then time filters
 * and fields. It then routes by RelationType, where a handler may replace G or overwrite Target,
 * ID, Type or RelationType set earlier. Pseudo-columns, aggregation, paging and the limit follow,
 * then J(G, X, this) and the return filters in M. dR converts each row it is given and adds it to
 * C.
 */
using System;
using System.Xml.XPath;
using System.Linq;
using cts.rscore;
using cts.pclcore;
using rsj120;
using rsb120;
namespace obrelio
{
  ////////////////////////////////////////////////////////////////////////
  // Class: FacebookOps
  ////////////////////////////////////////////////////////////////////////
  internal class qNu : qHN , oH , HL
  {
    /// <summary>
    /// This method returns the input/output requirements for the method.
    /// These requirements are written in the RSB format.
    /// </summary>
    public string RV()
    {
      // The description declares operationname as the only required input and leaves all other
      // inputs and outputs open.
      qcA sb = new qcA();
      sb.fl("<rsb:info                     desc='Performs a FacebookOps operation.'>");
      sb.fl("<input name='operationname'   desc='The name of the FacebookOps operation being performed.' required='true' />");
      sb.fl("<input name='*'               desc='Inputs may vary for various operations.' />");
      sb.fl("<output name='id'             desc='Id of the returned entity.' />");
      sb.fl("<output name='*'              desc='Entities may be returned with many values.' />");
      sb.fl("</rsb:info>");
      string outputString = sb.ToString();
      return outputString;
    }

    /// <summary>
    /// This method performs the given operation on the given table.
    /// </summary>
    public void dC(qWW inputDoc)
    {
      // k and r run before anything reads f, cfh, cfi or X.
      k(inputDoc);
      r(X);

      // Get Authentication As Page flag
      string authAsPage = cfh.GetAttr("AuthenticateAsPage");

      // Check whether the required target parameter is specified.
      CheckRequiredInputs();

      // Apply other special input parameters.
      ApplySpecialInputs();

      // Apply custom where clauses.
      ApplyCustomInputs();

      // This runs after ApplySpecialInputs and ApplyCustomInputs, so what it writes to Target, ID,
      // Type or RelationType overrides their values, and a handler's ClearAttrs removes time
      // filters they set.
      ApplyRelationTypeInputs(authAsPage);


      // Q takes a fresh f.jj() result, which is passed with f to qHN.B below.
      Q = f.jj();

      // The flag is false only when PseudoColumns is exactly "*=*" and qrM.lx is false for it, so
      // qHN.B runs only in that one case; "a=1" or an empty setting skips it.
      bool bHasPseudoColumnsInInput = qrM.lx(cfh.GetAttr("PseudoColumns")) || (!cfh.GetAttr("PseudoColumns").Equals("*=*"));

      if (bHasPseudoColumnsInInput == false)
		qHN.B(Q,f);

      bool bHasPseudoColumnInput = qHH.YC(cfh);

      if (bHasPseudoColumnInput == true)
		qHH.J(f, cfh, X);
      
      // Apply aggregation.
      ApplyAggregation();

      // Apply paging.
      v();

      // Set the limit.
      X.SetAttr("Limit","" + L);

      // y() sits inside the try so that a qrW it raises also gets the token check below.
      try
      {
        y();
        // Scan the results from the API and aggregate them.
		J(G, X, this);
      }
      catch (qrW ex)
      {
        // The match is case-sensitive and on a substring, so only that exact wording triggers
        // qHH.fz.
        bool bError = ex.Message.Contains("Error validating access token");

        if (bError == true)
        {
          // qHH.fz(cfh) is called before the rethrow, so it runs even though the query still
          // fails.
          qHH.fz(cfh);
        }

        // The caller always receives a new qrW wrapping the original, whether or not the token
        // text matched.
        throw new qrW(ex);
      }

      // Apply return filters.
      M();
    }


    /// <summary>
    /// Function: CheckRequiredInputs
    /// This function checks that the target input for a select statement
    /// is specified.
    /// </summary>
    private void CheckRequiredInputs()
    {
      // CheckTargetRequired stays "" unless targetrequired is given, so the target check below is
      // skipped by default.
      string CheckTargetRequired = "";
      bool isNull = qrM.lx(f.jg("targetrequired"));

      if (isNull == false)
      {
        CheckTargetRequired = f.jg("targetrequired");
      }

      // The token check comes first, so a missing token is reported even when a target is missing
      // too.
      isNull = qrM.lx(qHH.fb(cfh));

      // Check that the access token was defined.
      if (isNull == true)
	  throw qNs.k("OperationException", "The OAuth Access Token must be specified to perform this operation.");

      // The comparison is exact and case-sensitive: "true" enforces a target, while "True" does
      // not.
      if (CheckTargetRequired.Equals("true") && qrM.lx(this.N))
	  throw qNs.k("OperationException", "A target must be specified to perform this operation.");
    }


    /// <summary>
    /// Function: ApplyCustomInputs.
    /// This function applies several inputs and options that are custom
    /// for this driver.
    /// </summary>
    private void ApplyCustomInputs()
    {
      // A qWM raised by any of the six reads ends the time-filter block silently, leaving the
      // values set before it in place.
      try
      {
        bool isNull = qrM.lx(cfi.GetAttr("FBStartUpdatedTime"));
        if (isNull == false)
        {
          X.SetAttr("Fromdatetime", cfi.GetAttr("FBStartUpdatedTime"));
        }

        isNull = qrM.lx(cfi.GetAttr("FBEndUpdatedTime"));
        if (isNull == false)
        {
          X.SetAttr("ToDateTime", cfi.GetAttr("FBEndUpdatedTime"));
        }

        // Later pairs overwrite earlier ones: with FBStartUpdatedTime and FBStartEventTime both
        // set, Fromdatetime ends up with the event value.
        isNull = qrM.lx(cfi.GetAttr("FBStartCreatedTime"));
        if (isNull == false)
        {
          X.SetAttr("Fromdatetime", cfi.GetAttr("FBStartCreatedTime"));
        }

        isNull = qrM.lx(cfi.GetAttr("FBEndCreatedTime"));
        if (isNull == false)
        {
          X.SetAttr("ToDateTime", cfi.GetAttr("FBEndCreatedTime"));
        }

        isNull = qrM.lx(cfi.GetAttr("FBStartEventTime"));
        if (isNull == false)
        {
          X.SetAttr("Fromdatetime", cfi.GetAttr("FBStartEventTime"));
        }

        isNull = qrM.lx(cfi.GetAttr("FBEndEventTime"));
        if (isNull == false)
        {
          X.SetAttr("ToDateTime", cfi.GetAttr("FBEndEventTime"));
        }
      }
      catch (qWM)
      {
      }

      // Fields is written outside the try, so it is set even when the time block was cut short,
      // and it is set even when FBSelect has no value.
      X.SetAttr ("Fields", cfi.GetAttr("FBSelect"));
    }


    /// <summary>
    /// Function: ApplyAggregation.
    /// This function applies aggregation functions.
    /// </summary>
    private void ApplyAggregation()
    {
      // tableProps carries the table name and the Ht.avy setting from cfh so that HY can return
      // the selected columns for that table.
      qAM tableProps = f.jj();
      tableProps.SetAttr("query:table", cfi.GetAttr("Table"));
      tableProps.SetAttr(Ht.avy, cfh.GetAttr(Ht.avy));
      qAM[] aggregateColumns = ((qWB)(object)f).HY(new od(), tableProps);
      for (int i = 0; i < aggregateColumns.Length; ++i)
      {
        // If aggregated columns report with x-path values.
        // Add them to input so they are available in the aggregation below and when constructing the output document.
        bool isNull = qrM.lx(aggregateColumns[i].GetAttr("other:aggregatexpath"));
        // Columns with no aggregate xpath are skipped and add nothing to X.
        if (isNull == false)
        {
          // The xpath and its internal column name are written together, one pair for each
          // matching column.
          X.SetAttr("RelativeAggregateXPaths#", aggregateColumns[i].GetAttr("other:aggregatexpath"));
          X.SetAttr("RelativeAggregateXPathName#", aggregateColumns[i].GetAttr("other:internalcolumnname"));
        }
      }
    }


    /// <summary>
    /// This method applies the Facebook API specific inputs.
    /// </summary>
    private void ApplySpecialInputs()
    {
      // Set the Search Terms
      bool isNull = qrM.lx(this.t);
      // SearchTerms is written only when qrM.lx is false for t; several relation handlers later
      // test t again.
      if (isNull == false)
      {
        X.SetAttr("SearchTerms", this.t);
      }

      // Set Target
      isNull = qrM.lx(this.N);
      if (isNull == false)
      {
        // The Target set here may be replaced later by a relation handler, for example with "me"
        // or a parentid.
        X.SetAttr("Target", this.N);
      }

      // Set Aggregate Format to Application Default XML
      string sAggregateFormat = "xml";
      // AggregateFormat defaults to "xml"; a configured value is lower-cased, so "JSON" becomes
      // "json".
      isNull = qrM.lx(cfh.GetAttr("AggregateFormat"));
      if (isNull == false)
      {
        sAggregateFormat = cfh.GetAttr("AggregateFormat").ToLower();
      }
      X.SetAttr("AggregateFormat", sAggregateFormat);
    }


    /// <summary>
    /// Sorts data requests of the given entity into the appropriate 
    /// request type classes.
    /// </summary>
    private void ApplyRelationTypeInputs(string authAsPage)
    {
      // With no RelationType input the string stays "", which matches no branch below, so G keeps
      // the handler chosen next.
      string RelationType = "";
      bool isNull = qrM.lx(f.jg("RelationType"));
      if (isNull == false)
      {
        RelationType = f.jg("RelationType");
      }

      // G starts as qNY only when operationname is exactly "facebookSearch"; any other value,
      // including different casing, gives qNN.
      isNull = qrM.lx(f.jg("operationname")) || (!f.jg("operationname").Equals("facebookSearch"));
      if (isNull == false)
      {
	 G = new qNY();
      }
      else
      {
	 G = new qNN();
      }

      // Each comparison is exact and case-sensitive, so "Feed" matches no branch and applies no
      // relation-specific inputs.
      if (RelationType.Equals("adaccounts")) ApplyAdAccountsInputs();
      else
      if (RelationType.Equals("adreportruns")) ApplyAdReportRunsInputs();
      else
      if (RelationType.Equals("adreportschedules")) ApplyAdReportSchedulesInputs();
      else
      if (RelationType.Equals("ads")) ApplyAdsInputs();
      else
      if (RelationType.Equals("adsets")) ApplyAdSetsInputs();
      else
      if (RelationType.Equals("campaigns")) ApplyCampaignsInputs();
      else
      if (RelationType.Equals("comments")) ApplyCommentsInputs();
      else
      if (RelationType.Equals("conversions")) ApplyConversionsInputs();
      else
      if (RelationType.Equals("events")) ApplyEventsInputs();
      else
      if (RelationType.Equals("feed")) ApplyFeedInputs();
      else
      if (RelationType.Equals("groups")) ApplyGroupsInputs();
      else
      if (RelationType.Equals("inbox")) ApplyInboxInputs();
      else
      if (RelationType.Equals("insights"))
      {
        // The table name is lower-cased before comparing, so "AdInsights" and "adinsights" both
        // take the ad insights path; every other table uses the general insights path.
        if (cfi.GetAttr("Table").ToLower().Equals("adinsights")) ApplyAdInsightsInputs();
        else ApplyInsightsInputs();
      }
      else
      if (RelationType.Equals("likes")) ApplyLikesInputs();
      else
      if (RelationType.Equals("messages")) ApplyMessagesInputs();
      else
      if (RelationType.Equals("newsfeed")) ApplyNewsfeedInputs(authAsPage);
      else
      if (RelationType.Equals("outbox")) ApplyOutboxInputs();
      else
      if (RelationType.Equals("pages")) ApplyPagesInputs();
      else
      if (RelationType.Equals("photos")) ApplyPhotosInputs();
      else
      if (RelationType.Equals("places")) ApplyPlacesInputs();
      else
      if (RelationType.Equals("posts")) ApplyPostsInputs();
      else
      if (RelationType.Equals("stats")) ApplyStatsInputs();
      else
      if (RelationType.Equals("users")) ApplyUsersInputs();
    }


    /// <summary>
    /// Validate and Apply Accounts Inputs
    /// </summary>
    private void ApplyAdAccountsInputs()
    {
      // With no ID nothing changes and no error is raised, unlike most handlers below.
      bool isNull = qrM.lx(f.jg("ID"));

      if (isNull == false)
      {
		G = new qNY();
      }
    }


    /// <summary>
    /// Validate and Apply AdSets Inputs
    /// </summary>
    private void ApplyAdSetsInputs()
    {
      // An ID switches G to qNY; without an ID a target is required instead.
      bool isNull = qrM.lx(f.jg("ID"));

      if (isNull == false)
      {
	     G = new qNY();
      }
      else
      {
	    isNull = qrM.lx(this.N);
		if (isNull == true) throw qNs.k("OperationException","Either an Id or a target must be specified to retrieve {0}.", "adsets");
      }
    }


    /// <summary>
    /// Validate and Apply AdReportRuns Inputs
    /// </summary>
    private void ApplyAdReportRunsInputs()
    {
      // The lookup order is ID, then scheduledreportid, then an existing target; when none of them
      // is present the method throws.
      bool isNull = qrM.lx(f.jg("ID"));

      if (isNull == false)
      {
		G = new qNY();
      }
      else
      {
	    isNull = qrM.lx(f.jg("scheduledreportid"));
        if (isNull == false)
        {
          // scheduledreportid replaces N and is written to the lowercase "target" attribute, so it
          // takes precedence over a Target given as input.
          this.N = f.jg("scheduledreportid");
          X.SetAttr("target", this.N);
        }
        else
        {
          isNull = qrM.lx(this.N);
          if (isNull == false)
          {
            X.SetAttr("target", this.N);
          }
		  else throw qNs.k("OperationException","You must specify a ScheduledReportId to retrieve scheduled report runs.");
        }
      }
    }

	
    /// <summary>
    /// Validate and Apply AdReportSchedules Inputs
    /// </summary>
    private void ApplyAdReportSchedulesInputs()
    {
      bool isNull = qrM.lx(f.jg("ID"));

      if (isNull == false)
      {
		G = new qNY();
      }
      else
      {
	    // The same order applies here with adaccountid in place of scheduledreportid.
	    isNull = qrM.lx(f.jg("adaccountid"));
        if (isNull == false)
        {
          this.N = f.jg("adaccountid");
          X.SetAttr("target", this.N);
        }
        else
        {
          isNull = qrM.lx(this.N);
          if (isNull == false)
          {
            X.SetAttr("target", this.N);
          }
		  else throw qNs.k("OperationException","You must specify an AdAccountId to retrieve scheduled reports.");
        }
      }
    }

	
    /// <summary>
    /// Validate and Apply Ads Inputs
    /// </summary>
    private void ApplyAdsInputs()
    {
      // This follows the ID-or-target rule used for adsets, campaigns, comments, messages,
      // insights and stats.
      bool isNull = qrM.lx(f.jg("ID"));

      if (isNull == false)
      {
		G = new qNY();
      }
      else
      {
	    isNull = qrM.lx(this.N);
		if (isNull == true) throw qNs.k("OperationException","Either an Id or a target must be specified to retrieve {0}.", "ads");
      }
    }


    /// <summary>
    /// Validate and Apply Insights Obj "Ad" Inputs
    /// </summary>
    private void ApplyAdInsightsInputs()
    {
      // Ad insights always need a target; without one the method throws before any field checks.
      bool isNull = qrM.lx(this.N);
      if (isNull == false)
      {
		// G becomes qNd whatever was chosen for it before.
		G = new qNd();
        // The selected Fields are lower-cased and split on commas, and each piece is compared
        // exactly against the breakdown names below.
        string[] sFields = qrM.hB(X.GetAttr("Fields").ToLower(), ",");
        bool bAgeInInput = false;
        bool bGenderInInput = false;
        bool bCountryInInput = false;
        bool bPlacementInInput = false;
        bool bImpressionDeviceInInput = false;
        bool bRegionInInput = false;
	    bool bProductIdInInput = false;
	    bool bHStatsByAdvertiserTZInInput = false;
	    bool bHStatsByAudienceTZInInput = false;
	    // sBreakdowns gathers the recognized breakdown names in the order they appear in Fields.
	    string sBreakdowns = "";
        for (int i = 0; i < sFields.Length; ++i)
        {
          if (sFields[i].Equals("age") == true)
          {
            bAgeInInput = true;
            sBreakdowns = sBreakdowns + "age";
          }
          if (sFields[i].Equals("gender") == true)
          {
            bGenderInInput = true;
            sBreakdowns = sBreakdowns + "gender";
          }
          if (sFields[i].Equals("country") == true)
          {
            bCountryInInput = true;
            sBreakdowns = sBreakdowns + "country";
          }          
          if (sFields[i].Equals("placement") == true)
          {
            bPlacementInInput = true;
            sBreakdowns = sBreakdowns + "placement";
          }          
          if (sFields[i].Equals("impression_device") == true)
          {
            bImpressionDeviceInInput = true;
            sBreakdowns = sBreakdowns + "impression_device";
          }          
          if (sFields[i].Equals("region") == true)
          {
            bRegionInInput = true;
            sBreakdowns = sBreakdowns + "region";
          }                   
          if (sFields[i].Equals("product_id") == true)
          {
            bProductIdInInput = true;
            sBreakdowns = sBreakdowns + "product_id";
          }          
          if (sFields[i].Equals("hourly_stats_aggregated_by_advertizer_time_zone") == true)
          {
            bHStatsByAdvertiserTZInInput = true;
            sBreakdowns = sBreakdowns + "hourly_stats_aggregated_by_advertizer_time_zone";
          }
          if (sFields[i].Equals("hourly_stats_aggregated_by_audience_time_zone") == true)
          {
            bHStatsByAudienceTZInInput = true;
            sBreakdowns = sBreakdowns + "hourly_stats_aggregated_by_audience_time_zone";
          }
          
        }
        // Taken together, the checks allow only age, gender or age with gender, or else one
        // breakdown alone, or placement with impression_device; "age,country" throws here.
        if ( (bAgeInInput == true) && ( (bCountryInInput == true) || (bPlacementInInput == true) ||  (bImpressionDeviceInInput == true) ||  (bRegionInInput == true) || ( bProductIdInInput == true) || (bHStatsByAdvertiserTZInInput == true) || (bHStatsByAudienceTZInInput == true)))
          throw qNs.k("OperationException","In most cases you may only select one breakdown column at a time. Select either Age, Country, Gender, Placement, ImpressionDevice, Region, ProductId, HStatsByAdvertiserTZ, or HStatsByAudienceTZ. You may select both Age and Gender together. If you select ImpressionDevice, you must also select Placement.");
        if ( (bGenderInInput == true) && ( (bCountryInInput == true) || (bPlacementInInput == true) ||  (bImpressionDeviceInInput == true) ||  (bRegionInInput == true)  || ( bProductIdInInput == true) || (bHStatsByAdvertiserTZInInput == true) || (bHStatsByAudienceTZInInput == true) ))
          throw qNs.k("OperationException","In most cases you may only select one breakdown column at a time. Select either Age, Country, Gender, Placement, ImpressionDevice, Region, ProductId, HStatsByAdvertiserTZ, or HStatsByAudienceTZ. You may select both Age and Gender together. If you select ImpressionDevice, you must also select Placement.");
        if ( (bCountryInInput == true) && ( (bAgeInInput == true) || (bGenderInInput == true) || (bPlacementInInput == true) ||  (bImpressionDeviceInInput == true) ||  (bRegionInInput == true) || (bProductIdInInput == true) || (bHStatsByAdvertiserTZInInput == true) || (bHStatsByAudienceTZInInput == true) ) )
          throw qNs.k("OperationException","In most cases you may only select one breakdown column at a time. Select either Age, Country, Gender, Placement, ImpressionDevice, Region, ProductId, HStatsByAdvertiserTZ, or HStatsByAudienceTZ. You may select both Age and Gender together. If you select ImpressionDevice, you must also select Placement.");
        // The placement check leaves out impression_device, so placement with impression_device
        // passes.
        if ( (bPlacementInInput == true) && ( (bAgeInInput == true) || (bGenderInInput == true) || (bCountryInInput == true) ||  (bRegionInInput == true) || (bProductIdInInput == true) || (bHStatsByAdvertiserTZInInput == true) || (bHStatsByAudienceTZInInput == true) ) )
          throw qNs.k("OperationException","In most cases you may only select one breakdown column at a time. Select either Age, Country, Gender, Placement, ImpressionDevice, Region, ProductId, HStatsByAdvertiserTZ, or HStatsByAudienceTZ. You may select both Age and Gender together. If you select ImpressionDevice, you must also select Placement.");
        if ( (bRegionInInput == true) && ( (bAgeInInput == true) || (bGenderInInput == true) || (bCountryInInput == true) || (bPlacementInInput == true) || (bProductIdInInput == true) || (bHStatsByAdvertiserTZInInput == true) || (bHStatsByAudienceTZInInput == true) ) )
          throw qNs.k("OperationException","In most cases you may only select one breakdown column at a time. Select either Age, Country, Gender, Placement, ImpressionDevice, Region, ProductId, HStatsByAdvertiserTZ, or HStatsByAudienceTZ. You may select both Age and Gender together. If you select ImpressionDevice, you must also select Placement.");
        if ( (bProductIdInInput == true) && ( (bAgeInInput == true) || (bGenderInInput == true) || (bCountryInInput == true) || (bPlacementInInput == true) || (bRegionInInput == true) || (bHStatsByAdvertiserTZInInput == true) || (bHStatsByAudienceTZInInput == true) ) )
          throw qNs.k("OperationException","In most cases you may only select one breakdown column at a time. Select either Age, Country, Gender, Placement, ImpressionDevice, Region, ProductId, HStatsByAdvertiserTZ, or HStatsByAudienceTZ. You may select both Age and Gender together. If you select ImpressionDevice, you must also select Placement.");
        if ( (bHStatsByAdvertiserTZInInput == true) && ( (bAgeInInput == true) || (bGenderInInput == true) || (bCountryInInput == true) || (bPlacementInInput == true) || (bRegionInInput == true) || (bProductIdInInput == true) || (bHStatsByAudienceTZInInput == true) ) )
          throw qNs.k("OperationException","In most cases you may only select one breakdown column at a time. Select either Age, Country, Gender, Placement, ImpressionDevice, Region, ProductId, HStatsByAdvertiserTZ, or HStatsByAudienceTZ. You may select both Age and Gender together. If you select ImpressionDevice, you must also select Placement.");
        if ( (bHStatsByAudienceTZInInput == true) && ( (bAgeInInput == true) || (bGenderInInput == true) || (bCountryInInput == true) || (bPlacementInInput == true) || (bRegionInInput == true) || (bProductIdInInput == true) || (bHStatsByAdvertiserTZInInput == true) ) )
          throw qNs.k("OperationException","In most cases you may only select one breakdown column at a time. Select either Age, Country, Gender, Placement, ImpressionDevice, Region, ProductId, HStatsByAdvertiserTZ, or HStatsByAudienceTZ. You may select both Age and Gender together. If you select ImpressionDevice, you must also select Placement.");
        // impression_device needs placement: "impression_device" alone throws here, while
        // "placement,impression_device" passes.
        if ( (bImpressionDeviceInInput == true) && (!bPlacementInInput == true) )
          throw qNs.k("OperationException","You must select both Placement and ImpressionDevice when selecting the ImpressionDevice column.");

        // A time range is built only when both datestart and dateend are given; with just one of
        // them the code falls through to datepreset.
        isNull = qrM.lx(f.jg("datestart")) || qrM.lx(f.jg("dateend"));
        if (isNull == false)
        {
          try
          {
            qrF sdo = new qrF();
            // Both dates are parsed through the same qrF instance and formatted as yyyy-MM-dd
            // inside a single-quoted since/until object.
            qrF sd = sdo.W(f.jg("datestart"));
            qrF ed = sdo.W(f.jg("dateend"));
            string TimeInterval = "{'since':'" + sd.a("yyyy-MM-dd") + "', 'until':'" + ed.a("yyyy-MM-dd") + "'}";
            X.SetAttr("TimeInterval", TimeInterval);
          }
          catch (System.Exception ex)
          {
            // A parse failure is rethrown as qrW built from qrM.DR(ex).
            throw new qrW(qrM.DR(ex));
          }
        }
        else
        {
          // datepreset is used only when no full date range was given.
          isNull = qrM.lx(f.jg("datepreset"));
          if (isNull == false) X.SetAttr ("DatePreset", f.jg("datepreset"));
        }
		// The order-by and filter settings are joined as they stand, with no separator added here.
		string ExtraUrlParameters = "";
        ExtraUrlParameters = ExtraUrlParameters + cfi.GetAttr("FBReportOrderBy");

        ExtraUrlParameters = ExtraUrlParameters + cfi.GetAttr("FBReportFilter");

	X.SetAttr("Breakdowns", sBreakdowns);
	X.SetAttr("ExtraUrlParameters", ExtraUrlParameters);
	// TimeIncrement and Level are copied from the input even when no value was given for them.
	X.SetAttr("TimeIncrement", f.jg("timeincrement"));
	X.SetAttr("Level", f.jg("level"));
      }
      else
	  throw qNs.k("OperationException","A target must be specified to perform this operation.", "reportstats");
    }


    /// <summary>
    /// Validate and Apply Campaigns Inputs
    /// </summary>
    private void ApplyCampaignsInputs()
    {
      bool isNull = qrM.lx(f.jg("ID"));

      if (isNull == false)
      {
		G = new qNY();
      }
      else
      {
	    isNull = qrM.lx(this.N);
		if (isNull == true) throw qNs.k("OperationException","Either an Id or a target must be specified to retrieve {0}.", "campaigns");
      }
    }


    /// <summary>
    /// Validate and Apply Comments Inputs
    /// </summary>
    private void ApplyCommentsInputs()
    {
      bool isNull = qrM.lx(f.jg("ID"));

      if (isNull == false)
      {
	     G = new qNY();
      }
      else
      {
	    isNull = qrM.lx(this.N);
		if (isNull == true) throw qNs.k("OperationException","Either an Id or a target must be specified to retrieve {0}.", "comments");
      }
    }


    /// <summary>
    /// Validate and Apply Conversions Inputs
    /// </summary>
    private void ApplyConversionsInputs()
    {
      // Each optional conversion parameter is appended as a query-string fragment that begins with
      // &.
      string ExtraUrlParameters = "";

      bool isNull = qrM.lx(f.jg("StartTime"));
      if (isNull == false)
      {
	        // StartTime and EndTime are converted through qrM.a into qrF and written with RM().
	        ExtraUrlParameters = ExtraUrlParameters + "&start_time=" + (qrM.a(f.jg("StartTime"),(qrF)null)).RM();
      }

      isNull = qrM.lx(f.jg("EndTime"));
      if (isNull == false)
      {
	        ExtraUrlParameters = ExtraUrlParameters + "&end_time=" + (qrM.a(f.jg("EndTime"),(qrF)null)).RM();
      }

      // AggregateDays is appended as raw text.
      isNull = qrM.lx(f.jg("AggregateDays"));
      if (isNull == false)
      {
        ExtraUrlParameters = ExtraUrlParameters + "&aggregate_days=" + f.jg("AggregateDays");
      }
 
      // The target check comes after the parameters are built, so a missing target throws before
      // anything is written to X.
      isNull = qrM.lx(this.N);
      if (isNull == true)
	  throw qNs.k("OperationException","A target must be specified to perform this operation.", "conversionstatistics");

      X.SetAttr("ExtraUrlParameters", ExtraUrlParameters);
      // Clearing Fromdatetime and ToDateTime removes any time filters ApplyCustomInputs set, so
      // conversions use only the parameters built here.
      X.ClearAttrs("Fromdatetime");
      X.ClearAttrs("ToDateTime");
    }


    /// <summary>
    /// Validate and Apply Events Inputs
    /// </summary>
    private void ApplyEventsInputs()
    {
      // An ID or search terms switch to qNY with Type "events"; otherwise an existing target is
      // kept, a configured token falls back to Target "me", and with neither the method throws.
      bool isNull = qrM.lx(f.jg("ID")) && qrM.lx(this.t);
      if (isNull == false)
      {
        X.SetAttr("Type", "events");
		G = new qNY();
      }
      else
      {
	    isNull = qrM.lx(this.N);
        if (isNull == false)
        {
        }
        else
        {
          isNull = qrM.lx(qHH.fb(cfh));
          if (isNull == false)
          {
            X.SetAttr("Target", "me");
          }
          else
		  throw qNs.k("OperationException","Either an Id, Target, or SearchTerms must be specified or an access token must be set in the connection string to retrieve {0}.", "events");
        }
      }
    }


    /// <summary>
    /// Validate and Apply Feed Inputs
    /// </summary>
    private void ApplyFeedInputs()
    {
      // A target given as input is kept; otherwise a configured token sets Target to "me", and
      // without a token the method throws.
      bool isNull = qrM.lx(this.N);
      if (isNull == false)
      {
      }
      else
      {
        isNull = qrM.lx(qHH.fb(cfh));
        if (isNull == false)
        {
          X.SetAttr("Target", "me");
        }
        else
	    throw qNs.k("OperationException","Either a target must be specified or an access token must be set in the connection string to retrieve {0}.", "feed");
      }
    }


    /// <summary>
    /// Validate and Apply Groups Inputs
    /// </summary>
    private void ApplyGroupsInputs()
    {
      // Same rule as events, with Type "groups".
      bool isNull = qrM.lx(f.jg("ID")) && qrM.lx(this.t);
      if (isNull == false)
      {
        X.SetAttr("Type", "groups");
		G = new qNY();
      }
      else
      {
	    isNull = qrM.lx(this.N);
        if (isNull == false)
        {
        }
        else
        {
          isNull = qrM.lx(qHH.fb(cfh));
          if (isNull == false)
          {
            X.SetAttr("Target", "me");
          }
          else
		  throw qNs.k("OperationException","Either an Id, Target, or SearchTerms must be specified or an access token must be set in the connection string to retrieve {0}.", "groups");
        }
      }
    }


    /// <summary>
    /// Validate and Apply Inbox Inputs
    /// </summary>
    private void ApplyInboxInputs()
    {
      // With no ID nothing changes and no error is raised.
      bool isNull = qrM.lx(f.jg("ID"));

      if (isNull == false)
      {
		G = new qNY();
      }
    }


    /// <summary>
    /// Validate and Apply Insights Inputs
    /// </summary>
    private void ApplyInsightsInputs()
    {
      bool isNull = qrM.lx(f.jg("ID"));

      if (isNull == false)
      {
        // Insights with an ID use qNH rather than qNY.
        G = new qNH();
      }
      else
      {
	    isNull = qrM.lx(this.N);
		if (isNull == true) throw qNs.k("OperationException","Either an Id or a target must be specified to retrieve {0}.", "insights");
      }
    }


    /// <summary>
    /// Validate and Apply Likes Inputs
    /// </summary>
    private void ApplyLikesInputs()
    {
      bool isNull = qrM.lx(this.N);
      if (isNull == false)
      {
      }
      else
      {
        isNull = qrM.lx(qHH.fb(cfh));
        if (isNull == false)
        {
          X.SetAttr("Target", "me");
        }
        else
	    throw qNs.k("OperationException","Either a target must be specified or an access token must be set in the connection string to retrieve {0}.", "likes");
      }
    }


    /// <summary>
    /// Validate and Apply Messages Inputs
    /// </summary>
    private void ApplyMessagesInputs()
    {
      bool isNull = qrM.lx(f.jg("ID"));

      if (isNull == false)
      {
		G = new qNY();
      }
      else
      {
	    isNull = qrM.lx(this.N);
		if (isNull == true) throw qNs.k("OperationException","Either an Id or a target must be specified to retrieve {0}.", "messages");
      }
    }


    /// <summary>
    /// Validate and Apply Newsfeed Inputs
    /// </summary>
    private void ApplyNewsfeedInputs(string authAsPage)
    {
      // Only when AuthenticateAsPage has a value is RelationType rewritten to "feed"; otherwise
      // the newsfeed request keeps its own RelationType.
      bool isNull = qrM.lx(authAsPage);
      if (isNull == false)
      {
        X.SetAttr("RelationType", "feed");
      }
    }


    /// <summary>
    /// Validate and Apply Outbox Inputs
    /// </summary>
    private void ApplyOutboxInputs()
    {
      bool isNull = qrM.lx(f.jg("ID"));

      if (isNull == false)
      {
		G = new qNY();
      }
    }


    /// <summary>
    /// Validate and Apply Pages Inputs
    /// </summary>
    private void ApplyPagesInputs()
    {
      // Type "pages" is set before any branch, so it applies on every path.
      X.SetAttr("Type", "pages");

      // The parent path is taken only when parentid is given and no ID is; an ID takes precedence
      // over parentid.
      bool isNull = qrM.lx(f.jg("parentid")) || (qrM.lx(f.jg("ID")) == false);

      if (isNull == false)
      {
        // Children of the parent are read through global_brand_children, and G is forced to qNN
        // even for a search operation.
        X.SetAttr("Target", f.jg("parentid"));
        X.SetAttr("RelationType", "global_brand_children");
		G = new qNN();
      }
      else
      {
	    // When neither an ID nor search terms are given, ID is set to "facebook".
	    isNull = (qrM.lx(f.jg("ID")) == false) || (qrM.lx(this.t) == false);
	     if (isNull == false) X.SetAttr("ID", "facebook");
      }
    }


    /// <summary>
    /// Validate and Apply Photos Inputs
    /// </summary>
    private void ApplyPhotosInputs()
    {
	  // Photos always use qNN, replacing the handler chosen from operationname.
	  G = new qNN();

      // With a target, that target's photos are read; without one, RelationType becomes
      // "photos/uploaded".
      bool isNull = qrM.lx(this.N);
      if (isNull == false)
      {
        X.SetAttr("Target", this.N);
        X.SetAttr("RelationType", "photos");
      }
      else
        X.SetAttr("RelationType", "photos/uploaded");
    }


    /// <summary>
    /// Validate and Apply Places Inputs
    /// </summary>
    private void ApplyPlacesInputs()
    {
      // Places are queried as Type "pages"; the fixed ID below is used only when neither an ID nor
      // search terms are given.
      X.SetAttr("Type", "pages");
      bool isNull = (qrM.lx(f.jg("ID")) == false) || (qrM.lx(this.t) == false);

      if (isNull == false)
      {
        X.SetAttr("ID", "166793820034304");
      }      
    }


    /// <summary>
    /// Validate and Apply Stats Inputs
    /// </summary>
    private void ApplyStatsInputs()
    {
      // Same ID-or-target rule as adsets.
      bool isNull = qrM.lx(f.jg("ID"));

      if (isNull == false)
      {
	     G = new qNY();
      }
      else
      {
	    isNull = qrM.lx(this.N);
		if (isNull == true) throw qNs.k("OperationException","Either an Id or a target must be specified to retrieve {0}.", "stats");
      }
    }


    /// <summary>
    /// Validate and Apply Posts Inputs
    /// </summary>
    private void ApplyPostsInputs()
    {
      // An ID sets Type "users" and switches to qNY; otherwise an existing target, then a token
      // falling back to Target "me", and with neither the method throws.
      bool isNull = qrM.lx(f.jg("ID"));
      if (isNull == false)
      {
        X.SetAttr("Type", "users");
        G = new qNY();
      }
      else
      {
	    isNull = qrM.lx(this.N);
        if (isNull == false)
        {
        }
        else
        {
          isNull = qrM.lx(qHH.fb(cfh));
          if (isNull == false)
          {
            X.SetAttr("Target", "me");
          }
          else
		  throw qNs.k("OperationException","Either an Id, Target, or SearchTerms must be specified or an access token must be set in the connection string to retrieve {0}.", "users");
        }
      }
    }


    /// <summary>
    /// Validate and Apply Users Inputs
    /// </summary>
    private void ApplyUsersInputs()
    {
      // An ID or search terms set Type "users" and leave G unchanged; otherwise a token sets ID
      // rather than Target to "me", and with neither the method throws.
      bool isNull = qrM.lx(f.jg("ID")) && qrM.lx(this.t);
      if (isNull == false)
      {
        X.SetAttr("Type", "users");
      }
      else
      {
        isNull = qrM.lx(qHH.fb(cfh));
        if (isNull == false)
        {
          X.SetAttr("ID", "me");
        }
        else
		throw qNs.k("OperationException","Either an Id or SearchTerms must be specified or an access token must be set in the connection string to retrieve {0}.", "users");
      }
    }

    /// <summary>
    /// Each row is cast to qAc, converted with k() and added to C.
    /// </summary>
    public void dR(qAM inputRow)
    {
      qWj outputRow = ((qAc)(object)inputRow).k();
      C.Add((object)outputRow);
    }
  }
}
