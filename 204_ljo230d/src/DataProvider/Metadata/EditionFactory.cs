/*
 * Chooses the concrete command class that serves a request, based on the edition type of the
 * current connection. Each factory method calls EditionResolver.ResolveEditionType, which throws
 * on an empty or unlisted Edition property and otherwise returns "CRM" or "ERP". The method
 * compares that result with StringUtil.Mh and returns a new instance of the matching class. A type
 * that matches neither raises a 500 "Unknown edition type" error carrying the value. The small
 * responder classes each call one method here and hand the result to context.RU. Three entity
 * methods also read UseEntityDefinitions, and the pick-list and change-tracking methods throw for
 * ERP.
 */
namespace DataProvider.Metadata {
  class EditionFactory {
    /// <summary>
    /// CRM gives a ChangeTrackingQuery and ERP an UpdateDateTimeRegistration; CrmBaseResponder
    /// calls this.
    /// </summary>
    public static ODataHandlerBase CreateCrmOrErpBase(ExecutionContext context) {
      string edition = EditionResolver.ResolveEditionType(context);
      ODataHandlerBase result;
      // flag holds the negated match, so the if(!flag) branch runs when Mh matches "CRM"; every
      // method below uses the same inverted test for both edition types.
      bool flag = !StringUtil.Mh(edition, "CRM");
      if(!flag) {
        result = new ChangeTrackingQuery();
      }
      else {
        flag = !StringUtil.Mh(edition, "ERP");
        if(!flag) {
          result = new UpdateDateTimeRegistration();
        }
        else {
          // The single-element args array supplies the edition for the {0} placeholder, so the
          // error names the value that was rejected.
          string code = "500";
          string message = "Unknown edition type: '{0}'";
          object[] args = new object[1];
          args[0] = edition;
          throw ErrorFactory2.CreateError(code, message, args);
        }
      }
      return result;
    }
    /// <summary>
    /// CRM gives a NavigationBinding and ERP a ChangeTrackingRegistration, both returned as
    /// SettingsHandlerBase; ServiceResponder calls this.
    /// </summary>
    public static SettingsHandlerBase CreateCrmOrErpService(ExecutionContext context) {
      string edition = EditionResolver.ResolveEditionType(context);
      SettingsHandlerBase result;
      bool flag = !StringUtil.Mh(edition, "CRM");
      if(!flag) {
        result = new NavigationBinding();
      }
      else {
        flag = !StringUtil.Mh(edition, "ERP");
        if(!flag) {
          result = new ChangeTrackingRegistration();
        }
        else {
          string code = "500";
          string message = "Unknown edition type: '{0}'";
          object[] args = new object[1];
          args[0] = edition;
          throw ErrorFactory2.CreateError(code, message, args);
        }
      }
      return result;
    }
    /// <summary>
    /// CRM gives a BindOnNavigationRegistration and ERP a BatchEntityRegistration;
    /// NavigationResponder calls this.
    /// </summary>
    public static BatchCommandBase CreateCrmOrErpReport(ExecutionContext context) {
      string edition = EditionResolver.ResolveEditionType(context);
      BatchCommandBase result;
      bool flag = !StringUtil.Mh(edition, "CRM");
      if(!flag) {
        result = new BindOnNavigationRegistration();
      }
      else {
        flag = !StringUtil.Mh(edition, "ERP");
        if(!flag) {
          result = new BatchEntityRegistration();
        }
        else {
          string code = "500";
          string message = "Unknown edition type: '{0}'";
          object[] args = new object[1];
          args[0] = edition;
          throw ErrorFactory2.CreateError(code, message, args);
        }
      }
      return result;
    }
    /// <summary>
    /// CRM gives a NavigationRegistration and ERP a ReadOnlyEntityRegistration; ViewResponder calls
    /// this.
    /// </summary>
    public static ExportBase CreateCrmOrErpExport(ExecutionContext context) {
      string edition = EditionResolver.ResolveEditionType(context);
      ExportBase result;
      bool flag = !StringUtil.Mh(edition, "CRM");
      if(!flag) {
        result = new NavigationRegistration();
      }
      else {
        flag = !StringUtil.Mh(edition, "ERP");
        if(!flag) {
          result = new ReadOnlyEntityRegistration();
        }
        else {
          string code = "500";
          string message = "Unknown edition type: '{0}'";
          object[] args = new object[1];
          args[0] = edition;
          throw ErrorFactory2.CreateError(code, message, args);
        }
      }
      return result;
    }
    /// <summary>
    /// For CRM the class depends on UseEntityDefinitions: when it is true the result is
    /// MetadataListingHandler, otherwise ColumnMetadataProcessor. ERP gives an ETagRegistration.
    /// EntityResponder calls this.
    /// </summary>
    public static ICommand CreateEntityResponder(ExecutionContext context) {
      string edition = EditionResolver.ResolveEditionType(context);
      ICommand result;
      bool flag = !StringUtil.Mh(edition, "CRM");
      if(!flag) {
        // dM reads UseEntityDefinitions with false as the default, so a connection without the
        // setting takes the else branch.
        flag = !((global::ConnectionSettings)context.RG("connection")).dM("UseEntityDefinitions", false);
        if(!flag) {
          result = new MetadataListingHandler();
        }
        else {
          result = new ColumnMetadataProcessor();
        }
      }
      else {
        flag = !StringUtil.Mh(edition, "ERP");
        if(!flag) {
          result = new ETagRegistration();
        }
        else {
          string code = "500";
          string message = "Unknown edition type: '{0}'";
          object[] args = new object[1];
          args[0] = edition;
          throw ErrorFactory2.CreateError(code, message, args);
        }
      }
      return result;
    }
    /// <summary>
    /// For CRM, UseEntityDefinitions selects MetadataListingHandler, and otherwise EntitySetLoader
    /// is used. ERP gives a TopRegistration. EntityListResponder calls this.
    /// </summary>
    public static ICommand CreateEntityListResponder(ExecutionContext context) {
      string edition = EditionResolver.ResolveEditionType(context);
      ICommand result;
      bool flag = !StringUtil.Mh(edition, "CRM");
      if(!flag) {
        flag = !((global::ConnectionSettings)context.RG("connection")).dM("UseEntityDefinitions", false);
        if(!flag) {
          result = new MetadataListingHandler();
        }
        else {
          result = new EntitySetLoader();
        }
      }
      else {
        flag = !StringUtil.Mh(edition, "ERP");
        if(!flag) {
          result = new TopRegistration();
        }
        else {
          string code = "500";
          string message = "Unknown edition type: '{0}'";
          object[] args = new object[1];
          args[0] = edition;
          throw ErrorFactory2.CreateError(code, message, args);
        }
      }
      return result;
    }
    /// <summary>
    /// For CRM, UseEntityDefinitions selects MetadataListingHandler, and otherwise ViewStep is
    /// used. ERP gives a SkipRegistration. TrackingResponder calls this only when
    /// ConnectionHelper.yX is true.
    /// </summary>
    public static ICommand CreateEntityTrackingResponder(ExecutionContext context) {
      string edition = EditionResolver.ResolveEditionType(context);
      ICommand result;
      bool flag = !StringUtil.Mh(edition, "CRM");
      if(!flag) {
        flag = !((global::ConnectionSettings)context.RG("connection")).dM("UseEntityDefinitions", false);
        if(!flag) {
          result = new MetadataListingHandler();
        }
        else {
          result = new ViewStep();
        }
      }
      else {
        flag = !StringUtil.Mh(edition, "ERP");
        if(!flag) {
          result = new SkipRegistration();
        }
        else {
          string code = "500";
          string message = "Unknown edition type: '{0}'";
          object[] args = new object[1];
          args[0] = edition;
          throw ErrorFactory2.CreateError(code, message, args);
        }
      }
      return result;
    }
    /// <summary>
    /// CRM gives a ChangeTrackingGuard. ERP is rejected with a 500 error telling the user to set
    /// EnableChangeTracking to false. PickListResponder calls this.
    /// </summary>
    public static PickListQuery CreatePickListQuery(ExecutionContext context) {
      string edition = EditionResolver.ResolveEditionType(context);
      PickListQuery result;
      bool flag = !StringUtil.Mh(edition, "CRM");
      if(!flag) {
        result = new ChangeTrackingGuard();
      }
      else {
        flag = !StringUtil.Mh(edition, "ERP");
        if(!flag) {
          // Because ERP throws here, the generic unknown-edition error below is reached only for a
          // type that matches neither name.
          throw ErrorFactory2.CreateError("500", "The change tracking feature is only supported for the CRM editions. Set 'EnableChangeTracking' to false to continue.");
        }
        string code = "500";
        string message = "Unknown edition type: '{0}'";
        object[] args = new object[1];
        args[0] = edition;
        throw ErrorFactory2.CreateError(code, message, args);
      }
      return result;
    }
    /// <summary>
    /// CRM gives a MetadataRegistration and ERP an ErpProcessResponder; MetadataResponder calls
    /// this.
    /// </summary>
    public static RetrieveMetadataCommand CreateProcessResponder(ExecutionContext context) {
      string edition = EditionResolver.ResolveEditionType(context);
      RetrieveMetadataCommand result;
      bool flag = !StringUtil.Mh(edition, "CRM");
      if(!flag) {
        result = new MetadataRegistration();
      }
      else {
        flag = !StringUtil.Mh(edition, "ERP");
        if(!flag) {
          result = new ErpProcessResponder();
        }
        else {
          string code = "500";
          string message = "Unknown edition type: '{0}'";
          object[] args = new object[1];
          args[0] = edition;
          throw ErrorFactory2.CreateError(code, message, args);
        }
      }
      return result;
    }
    /// <summary>
    /// CRM gives an EntityDataRegistration and ERP a StandardEntityRegistration; DeleteResponder
    /// calls this. For example, Edition "Sales" is lowercased to "sales", which is in CrmEditions,
    /// so the type is "CRM" and the result is EntityDataRegistration. An Edition of "commerce"
    /// resolves to "ERP" and gives a StandardEntityRegistration.
    /// </summary>
    public static ConnectionQuery CreateDeleteResponder(ExecutionContext context) {
      string edition = EditionResolver.ResolveEditionType(context);
      ConnectionQuery result;
      bool flag = !StringUtil.Mh(edition, "CRM");
      if(!flag) {
        result = new EntityDataRegistration();
      }
      else {
        flag = !StringUtil.Mh(edition, "ERP");
        if(!flag) {
          result = new StandardEntityRegistration();
        }
        else {
          string code = "500";
          string message = "Unknown edition type: '{0}'";
          object[] args = new object[1];
          args[0] = edition;
          throw ErrorFactory2.CreateError(code, message, args);
        }
      }
      return result;
    }
    /// <summary>
    /// CRM gives a SchemaLoader and ERP a DeltaRegistration; ListNavigationResponder calls this.
    /// </summary>
    public static NavigationHandler CreateNavigationResponder(ExecutionContext context) {
      string edition = EditionResolver.ResolveEditionType(context);
      NavigationHandler result;
      bool flag = !StringUtil.Mh(edition, "CRM");
      if(!flag) {
        result = new SchemaLoader();
      }
      else {
        flag = !StringUtil.Mh(edition, "ERP");
        if(!flag) {
          result = new DeltaRegistration();
        }
        else {
          string code = "500";
          string message = "Unknown edition type: '{0}'";
          object[] args = new object[1];
          args[0] = edition;
          throw ErrorFactory2.CreateError(code, message, args);
        }
      }
      return result;
    }
    /// <summary>
    /// CRM gives a TableStep and ERP a PagingRegistration; CrmListResponder calls this.
    /// </summary>
    public static ListNavigationHandler CreateListNavigationResponder(ExecutionContext context) {
      string edition = EditionResolver.ResolveEditionType(context);
      ListNavigationHandler result;
      bool flag = !StringUtil.Mh(edition, "CRM");
      if(!flag) {
        result = new TableStep();
      }
      else {
        flag = !StringUtil.Mh(edition, "ERP");
        if(!flag) {
          result = new PagingRegistration();
        }
        else {
          string code = "500";
          string message = "Unknown edition type: '{0}'";
          object[] args = new object[1];
          args[0] = edition;
          throw ErrorFactory2.CreateError(code, message, args);
        }
      }
      return result;
    }
    /// <summary>
    /// CRM gives an AttributeStep and ERP an OrderByRegistration; ProcedureResponder calls this.
    /// </summary>
    public static ProcedureFilterHandler CreateProcedureResponder(ExecutionContext context) {
      string edition = EditionResolver.ResolveEditionType(context);
      ProcedureFilterHandler result;
      bool flag = !StringUtil.Mh(edition, "CRM");
      if(!flag) {
        result = new AttributeStep();
      }
      else {
        flag = !StringUtil.Mh(edition, "ERP");
        if(!flag) {
          result = new OrderByRegistration();
        }
        else {
          string code = "500";
          string message = "Unknown edition type: '{0}'";
          object[] args = new object[1];
          args[0] = edition;
          throw ErrorFactory2.CreateError(code, message, args);
        }
      }
      return result;
    }
    /// <summary>
    /// CRM gives a RelationshipStep and ERP a SelectRegistration; TransactionResponder calls this.
    /// </summary>
    public static TransactionHandler CreateTransactionResponder(ExecutionContext context) {
      string edition = EditionResolver.ResolveEditionType(context);
      TransactionHandler result;
      bool flag = !StringUtil.Mh(edition, "CRM");
      if(!flag) {
        result = new RelationshipStep();
      }
      else {
        flag = !StringUtil.Mh(edition, "ERP");
        if(!flag) {
          result = new SelectRegistration();
        }
        else {
          string code = "500";
          string message = "Unknown edition type: '{0}'";
          object[] args = new object[1];
          args[0] = edition;
          throw ErrorFactory2.CreateError(code, message, args);
        }
      }
      return result;
    }
    /// <summary>
    /// CRM gives a KeyStep and ERP a CountRegistration; ExportResponder calls this.
    /// </summary>
    public static ExportHandler CreateExportResponder(ExecutionContext context) {
      string edition = EditionResolver.ResolveEditionType(context);
      ExportHandler result;
      bool flag = !StringUtil.Mh(edition, "CRM");
      if(!flag) {
        result = new KeyStep();
      }
      else {
        flag = !StringUtil.Mh(edition, "ERP");
        if(!flag) {
          result = new CountRegistration();
        }
        else {
          string code = "500";
          string message = "Unknown edition type: '{0}'";
          object[] args = new object[1];
          args[0] = edition;
          throw ErrorFactory2.CreateError(code, message, args);
        }
      }
      return result;
    }
    /// <summary>
    /// CRM gives an OptionSetStep and ERP an ExpandRegistration; ReportResponder calls this.
    /// </summary>
    public static ReportHandler CreateReportResponder(ExecutionContext context) {
      string edition = EditionResolver.ResolveEditionType(context);
      ReportHandler result;
      bool flag = !StringUtil.Mh(edition, "CRM");
      if(!flag) {
        result = new OptionSetStep();
      }
      else {
        flag = !StringUtil.Mh(edition, "ERP");
        if(!flag) {
          result = new ExpandRegistration();
        }
        else {
          string code = "500";
          string message = "Unknown edition type: '{0}'";
          object[] args = new object[1];
          args[0] = edition;
          throw ErrorFactory2.CreateError(code, message, args);
        }
      }
      return result;
    }
    /// <summary>
    /// CRM gives a ChangeTrackingEnabler. ERP throws the same EnableChangeTracking error as
    /// CreatePickListQuery. ChangeTrackingResponder calls this.
    /// </summary>
    public static ICommand CreateChangeTrackingResponder(ExecutionContext context) {
      string edition = EditionResolver.ResolveEditionType(context);
      ICommand result;
      bool flag = !StringUtil.Mh(edition, "CRM");
      if(!flag) {
        result = new ChangeTrackingEnabler();
      }
      else {
        flag = !StringUtil.Mh(edition, "ERP");
        if(!flag) {
          throw ErrorFactory2.CreateError("500", "The change tracking feature is only supported for the CRM editions. Set 'EnableChangeTracking' to false to continue.");
        }
        string code = "500";
        string message = "Unknown edition type: '{0}'";
        object[] args = new object[1];
        args[0] = edition;
        throw ErrorFactory2.CreateError(code, message, args);
      }
      return result;
    }
  }
}
