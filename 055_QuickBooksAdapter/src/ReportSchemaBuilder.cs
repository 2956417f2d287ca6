/*
 * Builds a report schema file from a live report request. The caller's inputs pick a report type,
 * and the type maps to an operation name. That operation decides which inputs are checked and
 * forwarded on Request before context.XQ runs it. After the call, the leading TitleData rows in
 * Records give the column list. A script is then written that declares those columns, declares the
 * inputs allowed for the operation with any supplied values as defaults, and binds each column to
 * its result position. The script is saved under the Location folder, and its path and column
 * count are set as results. CreateSchema runs Initialize and ApplyQbXmlVersion before
 * BuildReportSchema.
 */
namespace QuickBooksAdapter
{
    using System;
    using System.Resources;

    /// <summary>
    /// The class passes itself to context.XQ as the host. AddRow appends to base.Records, the same
    /// list the column scan reads once that call returns, so rows handed to the host become the
    /// source of the schema's columns.
    /// </summary>
    internal class ReportSchemaBuilder : QbRequestBase2, IRequestHandler, IReportSchemaHost
    {
        public string GetEmptyString()
        {
            return "";
        }

        /// <summary>
        /// Entry point. The context goes to Initialize before Connection or Request are touched
        /// here, and ApplyQbXmlVersion runs before the build. Any exception from BuildReportSchema
        /// reaches the caller unchanged, and in that case no results are set on the context.
        /// </summary>
        public void CreateSchema(RequestContext context)
        {
            this.Initialize(context);
            Connection.m(FUG.eit + "," + FUG.c, "CreateReportSchema");
            this.ApplyQbXmlVersion(context);
            this.BuildReportSchema(context);
        }

        /// <summary>
        /// The build has no return value: its outputs are the written file and the result entries
        /// set on the context. Every validation failure is thrown before XQ runs. A failure after
        /// the reporttype and includedatatypes QT calls leaves those entries already on Request.
        /// </summary>
        public void BuildReportSchema(RequestContext context)
        {
            // ReportName is optional and ReportType is required. The type must be accepted by sC
            // against one of the ReportTypes entries, or the build stops with a bad-request error.
            string reportName = context.DZ("ReportName");
            string reportType = context.DZ("ReportType");
            if (StringHelper2.No(reportType))
            {
                throw QueryErrorFactory.CreateBadRequest("500", "The ReportType is missing", new object[0]);
            }
            string matchedType = "";
            // The loop takes the first entry for which sC holds. matchedType keeps the list's
            // spelling and later fills the column descriptions. reportType keeps the caller's
            // spelling, and that spelling is what is forwarded and stored in the script. Example:
            // a type accepted against TrialBalance with no ReportName gives reportName
            // ReportTrialBalance.
            string[] reportTypes = StringHelper.l(ReportTypes, ",");
            for (int i = 0; i < reportTypes.Length; i++)
            {
                if (StringHelper2.sC(reportType, reportTypes[i]))
                {
                    // The default name is built only when no ReportName was given. A supplied name
                    // is kept as is and goes through the same clean-up below.
                    if (StringHelper2.No(reportName))
                    {
                        reportName = "Report" + reportTypes[i];
                    }
                    matchedType = reportTypes[i];
                    break;
                }
            }
            // The type is checked before the Location folder, so a bad type is reported even when
            // no folder is configured.
            if (StringHelper2.No(matchedType))
            {
                throw QueryErrorFactory.CreateBadRequest("500", "The ReportType is not valid", new object[0]);
            }
            // Percent and number signs in the name are spelled out before ND is applied. Example:
            // Sales%ByRep becomes SalesPercentByRep. The cleaned name becomes both the file name
            // and the script title.
            if (reportName.IndexOf("%") > 0)
            {
                reportName = reportName.Replace("%", "Percent");
            }
            if (reportName.IndexOf("#") > 0)
            {
                reportName = reportName.Replace("#", "Number");
            }
            reportName = StringHelper2.ND(reportName);
            // Connection.SI() supplies the target folder. An empty value stops the build before
            // the report is run, so no request is sent without somewhere to write.
            string schemaPath = Connection.SI();
            if (StringHelper2.No(schemaPath))
            {
                throw QueryErrorFactory.CreateBadRequest("500", "Please set the Location connection string property. The Location is the folder where schema files are created and it must be specified to define new schemas.", new object[0]);
            }
            string schemaFileName = reportName + ".rsd";
            // FileChecker.u() is appended only when the folder does not already end with it. A
            // folder given with or without that trailing value therefore yields exactly one before
            // the .rsd file name.
            if (!schemaPath.EndsWith(FileChecker.u()))
            {
                schemaPath = schemaPath + FileChecker.u();
            }
            schemaPath = schemaPath + schemaFileName;
            // These two entries are set for every report, whatever operation follows. The column
            // scan below reads a datatype entry for each column and maps it through GetSchemaType.
            Request.QT("reporttype", reportType);
            Request.QT("includedatatypes", "true");
            // Report types are mapped to an operation name by fixed groups. Any accepted type not
            // matched by these groups falls to qbReportGeneralDetail in the final else. The
            // operation name then drives everything after it: the validation rules, which inputs
            // are forwarded, which inputs the script declares, and the service resolved by
            // Services.q.
            string operationName = "";
            if (((StringHelper2.sC(reportType, "APAGINGDETAIL") || StringHelper2.sC(reportType, "APAGINGSUMMARY")) || (StringHelper2.sC(reportType, "ARAGINGDETAIL") || StringHelper2.sC(reportType, "ARAGINGSUMMARY"))) || StringHelper2.sC(reportType, "COLLECTIONSREPORT"))
            {
                operationName = "qbReportAging";
            }
            else if ((((StringHelper2.sC(reportType, "BALANCESHEETBUDGETOVERVIEW") || StringHelper2.sC(reportType, "BALANCESHEETBUDGETVSACTUAL")) || StringHelper2.sC(reportType, "PROFITANDLOSSBUDGETOVERVIEW")) || StringHelper2.sC(reportType, "PROFITANDLOSSBUDGETPERFORMANCE")) || StringHelper2.sC(reportType, "PROFITANDLOSSBUDGETVSACTUAL"))
            {
                operationName = "qbReportBudgetSummary";
            }
            else if (((StringHelper2.sC(reportType, "TIMEBYITEM") || StringHelper2.sC(reportType, "TIMEBYJOBDETAIL")) || StringHelper2.sC(reportType, "TIMEBYJOBSUMMARY")) || StringHelper2.sC(reportType, "TIMEBYNAME"))
            {
                operationName = "qbReportTime";
            }
            else if (((((StringHelper2.sC(reportType, "ITEMESTIMATESVSACTUALS") || StringHelper2.sC(reportType, "ITEMPROFITABILITY")) || StringHelper2.sC(reportType, "JOBESTIMATESVSACTUALSDETAIL")) || StringHelper2.sC(reportType, "JOBESTIMATESVSACTUALSSUMMARY")) || StringHelper2.sC(reportType, "JOBPROFITABILITYDETAIL")) || StringHelper2.sC(reportType, "JOBPROFITABILITYSUMMARY"))
            {
                operationName = "qbReportJob";
            }
            else if (((StringHelper2.sC(reportType, "EMPLOYEESTATETAXESDETAIL") || StringHelper2.sC(reportType, "PAYROLLITEMDETAIL")) || (StringHelper2.sC(reportType, "PAYROLLREVIEWDETAIL") || StringHelper2.sC(reportType, "PAYROLLTRANSACTIONDETAIL"))) || StringHelper2.sC(reportType, "PAYROLLTRANSACTIONSBYPAYEE"))
            {
                operationName = "qbReportPayrollDetail";
            }
            else if ((StringHelper2.sC(reportType, "EMPLOYEEEARNINGSSUMMARY") || StringHelper2.sC(reportType, "PAYROLLLIABILITYBALANCES")) || StringHelper2.sC(reportType, "PAYROLLSUMMARY"))
            {
                operationName = "qbReportPayrollSummary";
            }
            else if ((((((((((((((((((((((((StringHelper2.sC(reportType, "BALANCESHEETPREVYEARCOMP") || StringHelper2.sC(reportType, "BALANCESHEETSTANDARD")) || StringHelper2.sC(reportType, "BALANCESHEETSUMMARY")) || StringHelper2.sC(reportType, "CUSTOMERBALANCESUMMARY")) || StringHelper2.sC(reportType, "EXPENSEBYVENDORSUMMARY")) || StringHelper2.sC(reportType, "INCOMEBYCUSTOMERSUMMARY")) || StringHelper2.sC(reportType, "INVENTORYSTOCKSTATUSBYITEM")) || StringHelper2.sC(reportType, "INVENTORYSTOCKSTATUSBYVENDOR")) || StringHelper2.sC(reportType, "INCOMETAXSUMMARY")) || StringHelper2.sC(reportType, "INVENTORYVALUATIONSUMMARY")) || StringHelper2.sC(reportType, "PHYSICALINVENTORYWORKSHEET")) || StringHelper2.sC(reportType, "PROFITANDLOSSBYCLASS")) || StringHelper2.sC(reportType, "PROFITANDLOSSBYJOB")) || StringHelper2.sC(reportType, "PROFITANDLOSSPREVYEARCOMP")) || StringHelper2.sC(reportType, "PROFITANDLOSSSTANDARD")) || StringHelper2.sC(reportType, "PROFITANDLOSSYTDCOMP")) || StringHelper2.sC(reportType, "PURCHASEBYITEMSUMMARY")) || StringHelper2.sC(reportType, "PURCHASEBYVENDORSUMMARY")) || StringHelper2.sC(reportType, "SALESBYCUSTOMERSUMMARY")) || StringHelper2.sC(reportType, "SALESBYITEMSUMMARY")) || StringHelper2.sC(reportType, "SALESBYREPSUMMARY")) || StringHelper2.sC(reportType, "SALESTAXLIABILITY")) || StringHelper2.sC(reportType, "SALESTAXREVENUESUMMARY")) || StringHelper2.sC(reportType, "TRIALBALANCE")) || StringHelper2.sC(reportType, "VENDORBALANCESUMMARY"))
            {
                operationName = "qbReportGeneralSummary";
            }
            else if (StringHelper2.sC(reportType, "CUSTOMDETAIL"))
            {
                operationName = "qbReportCustomDetail";
            }
            else if (StringHelper2.sC(reportType, "CUSTOMSUMMARY"))
            {
                operationName = "qbReportCustomSummary";
            }
            else
            {
                operationName = "qbReportGeneralDetail";
            }
            // ReportPeriod is split on colons. Each part must either pass DateParser.l without a
            // ProcessingException or be accepted by uu against the PeriodMacros list; otherwise
            // the build stops with the macro list in the message. A lone part that parses is
            // widened to a closed range, so a single date D becomes D:D. A lone part that fails to
            // parse but passes the macro check is kept as given.
            string reportPeriod = StringHelper2.No(context.DZ("ReportPeriod")) ? "" : context.DZ("ReportPeriod");
            if (!StringHelper2.No(reportPeriod))
            {
                string[] periodParts = StringHelper2.KQ(reportPeriod, ":");
                string[] periodMacros = StringHelper2.KQ(PeriodMacros, ",");
                foreach (string part in periodParts)
                {
                    try
                    {
                        DateParser.l(part);
                        // Widening happens only when the period has exactly one part and that part
                        // parsed. The break then ends the loop at once, since reportPeriod has
                        // been rewritten and there is nothing left to check.
                        if (periodParts.Length == 1)
                        {
                            reportPeriod = part + ":" + part;
                            break;
                        }
                    }
                    catch (ProcessingException)
                    {
                        if (!StringHelper2.uu(periodMacros, part, true))
                        {
                            throw new ProcessingException("The operation CreateReportSchema.rsb expects one of the following as a value for the attribute ReportPeriod. Supported date format: yyyy-MM-dd OR Supported Macro values are " + PeriodMacros);
                        }
                    }
                }
            }
            // Each optional input is read with DZ and replaced by an empty string whenever No
            // holds for it. Every later use tests the value with No again, so an input left empty
            // is neither forwarded nor given a default in the script.
            string transactionTypes = StringHelper2.No(context.DZ("TransactionTypes")) ? "" : context.DZ("TransactionTypes");
            string summarizeColumnsBy = StringHelper2.No(context.DZ("SummarizeColumnsBy")) ? "" : context.DZ("SummarizeColumnsBy");
            string accountType = StringHelper2.No(context.DZ("AccountType")) ? "" : context.DZ("AccountType");
            string accountList = StringHelper2.No(context.DZ("AccountList")) ? "" : context.DZ("AccountList");
            string accountListType = StringHelper2.No(context.DZ("AccountListType")) ? "" : context.DZ("AccountListType");
            string entityType = StringHelper2.No(context.DZ("EntityType")) ? "" : context.DZ("EntityType");
            string entityList = StringHelper2.No(context.DZ("EntityList")) ? "" : context.DZ("EntityList");
            string entityListType = StringHelper2.No(context.DZ("EntityListType")) ? "" : context.DZ("EntityListType");
            string itemType = StringHelper2.No(context.DZ("ItemType")) ? "" : context.DZ("ItemType");
            string itemList = StringHelper2.No(context.DZ("ItemList")) ? "" : context.DZ("ItemList");
            string itemListType = StringHelper2.No(context.DZ("ItemListType")) ? "" : context.DZ("ItemListType");
            string classList = StringHelper2.No(context.DZ("ClassList")) ? "" : context.DZ("ClassList");
            string classListType = StringHelper2.No(context.DZ("ClassListType")) ? "" : context.DZ("ClassListType");
            string modifiedDateRange = StringHelper2.No(context.DZ("ModifiedDateRange")) ? "" : context.DZ("ModifiedDateRange");
            string detailLevel = StringHelper2.No(context.DZ("DetailLevel")) ? "" : context.DZ("DetailLevel");
            string includeSubColumns = StringHelper2.No(context.DZ("IncludeSubColumns")) ? "" : context.DZ("IncludeSubColumns");
            string includeColumns = StringHelper2.No(context.DZ("IncludeColumns")) ? "" : context.DZ("IncludeColumns");
            string includeAccounts = StringHelper2.No(context.DZ("IncludeAccounts")) ? "" : context.DZ("IncludeAccounts");
            string summarizeRowsBy = StringHelper2.No(context.DZ("SummarizeRowsBy")) ? "" : context.DZ("SummarizeRowsBy");
            string reportCalendar = StringHelper2.No(context.DZ("ReportCalendar")) ? "" : context.DZ("ReportCalendar");
            string returnRows = StringHelper2.No(context.DZ("ReturnRows")) ? "" : context.DZ("ReturnRows");
            string returnColumns = StringHelper2.No(context.DZ("ReturnColumns")) ? "" : context.DZ("ReturnColumns");
            string postingStatus = StringHelper2.No(context.DZ("PostingStatus")) ? "" : context.DZ("PostingStatus");
            string reportAsOf = StringHelper2.No(context.DZ("ReportAsOf")) ? "" : context.DZ("ReportAsOf");
            string reportBasis = StringHelper2.No(context.DZ("ReportBasis")) ? "" : context.DZ("ReportBasis");
            string fiscalYear = StringHelper2.No(context.DZ("FiscalYear")) ? "" : context.DZ("FiscalYear");
            string budgetCriterion = StringHelper2.No(context.DZ("BudgetCriterion")) ? "" : context.DZ("BudgetCriterion");
            string summarizeBudgetColumnsBy = StringHelper2.No(context.DZ("SummarizeBudgetColumnsBy")) ? "" : context.DZ("SummarizeBudgetColumnsBy");
            string summarizeBudgetRowsBy = StringHelper2.No(context.DZ("SummarizeBudgetRowsBy")) ? "" : context.DZ("SummarizeBudgetRowsBy");
            // The two detail job reports need EntityList or EntityListType, and MissingChecks
            // needs AccountList or AccountListType. The error is raised only when both inputs of
            // the pair are empty, so supplying either one passes. These tests read the context
            // directly rather than the local copies.
            if (StringHelper2.sC(reportType, "JOBESTIMATESVSACTUALSDETAIL") || StringHelper2.sC(reportType, "JOBPROFITABILITYDETAIL"))
            {
                if (StringHelper2.No(context.DZ("EntityList")) && StringHelper2.No(context.DZ("EntityListType")))
                {
                    throw QueryErrorFactory.CreateBadRequest("500", "The {0} and {1} inputs must be specified to execute the report {2}.", new object[] { "EntityList", "EntityListType", reportType });
                }
            }
            else if (StringHelper2.sC(reportType, "MISSINGCHECKS") && (StringHelper2.No(context.DZ("AccountList")) && StringHelper2.No(context.DZ("AccountListType"))))
            {
                throw QueryErrorFactory.CreateBadRequest("500", "The {0} and {1} inputs must be specified to execute the report {2}.", new object[] { "AccountList", "AccountListType", reportType });
            }
            // Budget operations cannot run without FiscalYear. The same value is forwarded below
            // and written as the FiscalYear default in the script's budget section.
            if (operationName.Equals("qbReportBudgetSummary") && StringHelper2.No(fiscalYear))
            {
                throw QueryErrorFactory.CreateBadRequest("500", "A default fiscal year must be specified for the report {0}.", new object[] { reportType });
            }
            // SummarizeColumnsBy is refused for the four operations whose branches below never
            // forward it. A caller gets an error instead of having the input silently dropped.
            if ((((StringHelper2.sC(operationName, "qbReportGeneralDetail") || StringHelper2.sC(operationName, "qbReportAging")) || StringHelper2.sC(operationName, "qbReportBudgetSummary")) || StringHelper2.sC(operationName, "qbReportCustomDetail")) && !StringHelper2.No(summarizeColumnsBy))
            {
                throw QueryErrorFactory.CreateBadRequest("500", "QuickBooks does not support SummarizeColumnsBy input in the Report Type: " + reportType, new object[0]);
            }
            // These eight operations share one forwarding block. Inputs are forwarded only when
            // non-empty, so Request carries no empty keys. Time skips the account inputs and also
            // the transaction type, modified date, detail level and posting status inputs.
            // PayrollSummary and Time skip ReportAsOf. The rest depends on the operation-specific
            // ladder that follows.
            if (((((((operationName.Equals("qbReportAging") || operationName.Equals("qbReportGeneralDetail")) || operationName.Equals("qbReportGeneralSummary")) || operationName.Equals("qbReportJob")) || operationName.Equals("qbReportPayrollDetail")) || operationName.Equals("qbReportPayrollSummary")) || operationName.Equals("qbReportTime")) || operationName.Equals("qbReportCustomSummary"))
            {
                if (!StringHelper2.No(reportPeriod))
                {
                    Request.QT("ReportPeriod", reportPeriod);
                }
                if (!operationName.Equals("qbReportTime"))
                {
                    if (!StringHelper2.No(accountType))
                    {
                        Request.QT("AccountType", accountType);
                    }
                    if (!StringHelper2.No(accountList))
                    {
                        Request.QT("AccountList", accountList);
                    }
                    if (!StringHelper2.No(accountListType))
                    {
                        Request.QT("AccountListType", accountListType);
                    }
                }
                if (!StringHelper2.No(entityType))
                {
                    Request.QT("EntityType", entityType);
                }
                if (!StringHelper2.No(entityList))
                {
                    Request.QT("EntityList", entityList);
                }
                if (!StringHelper2.No(entityListType))
                {
                    Request.QT("EntityListType", entityListType);
                }
                if (!StringHelper2.No(itemType))
                {
                    Request.QT("ItemType", itemType);
                }
                if (!StringHelper2.No(itemList))
                {
                    Request.QT("ItemList", itemList);
                }
                if (!StringHelper2.No(itemListType))
                {
                    Request.QT("ItemListType", itemListType);
                }
                if (!StringHelper2.No(classList))
                {
                    Request.QT("ClassList", classList);
                }
                if (!StringHelper2.No(classListType))
                {
                    Request.QT("ClassListType", classListType);
                }
                if (!operationName.Equals("qbReportTime"))
                {
                    if (!StringHelper2.No(transactionTypes))
                    {
                        Request.QT("TransactionTypes", transactionTypes);
                    }
                    if (!StringHelper2.No(modifiedDateRange))
                    {
                        Request.QT("ModifiedDateRange", modifiedDateRange);
                    }
                    if (!StringHelper2.No(detailLevel))
                    {
                        Request.QT("DetailLevel", detailLevel);
                    }
                    if (!StringHelper2.No(postingStatus))
                    {
                        Request.QT("PostingStatus", postingStatus);
                    }
                }
                if (!operationName.Equals("qbReportPayrollSummary") && !operationName.Equals("qbReportTime"))
                {
                    if (!StringHelper2.No(reportAsOf))
                    {
                        Request.QT("ReportAsOf", reportAsOf);
                    }
                }
                // The nested negative tests act as a switch on operationName. GeneralSummary and
                // CustomSummary take the outer else, GeneralDetail takes the next else and Job the
                // one after. Aging forwards only IncludeColumns. PayrollDetail gets
                // summarize-columns, include columns, include accounts and summarize-rows.
                // PayrollSummary and Time reach the innermost block. Each of the eight operations
                // ends in exactly one branch.
                if (!operationName.Equals("qbReportGeneralSummary") && !operationName.Equals("qbReportCustomSummary"))
                {
                    if (!operationName.Equals("qbReportGeneralDetail"))
                    {
                        if (!operationName.Equals("qbReportJob"))
                        {
                            if (!operationName.Equals("qbReportAging"))
                            {
                                if (!operationName.Equals("qbReportPayrollDetail"))
                                {
                                    if (operationName.Equals("qbReportPayrollSummary") || operationName.Equals("qbReportTime"))
                                    {
                                        if (!StringHelper2.No(summarizeColumnsBy))
                                        {
                                            Request.QT("SummarizeColumnsBy", summarizeColumnsBy);
                                        }
                                        if (!StringHelper2.No(includeSubColumns))
                                        {
                                            Request.QT("IncludeSubColumns", includeSubColumns);
                                        }
                                        if (!StringHelper2.No(reportCalendar))
                                        {
                                            Request.QT("ReportCalendar", reportCalendar);
                                        }
                                        if (!StringHelper2.No(returnRows))
                                        {
                                            Request.QT("ReturnRows", returnRows);
                                        }
                                        if (!StringHelper2.No(returnColumns))
                                        {
                                            Request.QT("ReturnColumns", returnColumns);
                                        }
                                    }
                                }
                                else
                                {
                                    if (!StringHelper2.No(summarizeColumnsBy))
                                    {
                                        Request.QT("SummarizeColumnsBy", summarizeColumnsBy);
                                    }
                                    if (!StringHelper2.No(includeColumns))
                                    {
                                        Request.QT("IncludeColumns", includeColumns);
                                    }
                                    if (!StringHelper2.No(includeAccounts))
                                    {
                                        Request.QT("IncludeAccounts", includeAccounts);
                                    }
                                    if (!StringHelper2.No(summarizeRowsBy))
                                    {
                                        Request.QT("SummarizeRowsBy", summarizeRowsBy);
                                    }
                                }
                            }
                            else if (!StringHelper2.No(includeColumns))
                            {
                                Request.QT("IncludeColumns", includeColumns);
                            }
                        }
                        else
                        {
                            if (!StringHelper2.No(summarizeColumnsBy))
                            {
                                Request.QT("SummarizeColumnsBy", summarizeColumnsBy);
                            }
                            if (!StringHelper2.No(includeSubColumns))
                            {
                                Request.QT("IncludeSubColumns", includeSubColumns);
                            }
                        }
                    }
                    else
                    {
                        if (!StringHelper2.No(includeAccounts))
                        {
                            Request.QT("IncludeAccounts", includeAccounts);
                        }
                        if (!StringHelper2.No(reportBasis))
                        {
                            Request.QT("ReportBasis", reportBasis);
                        }
                        if (!StringHelper2.No(includeColumns))
                        {
                            Request.QT("IncludeColumns", includeColumns);
                        }
                        if (!StringHelper2.No(summarizeRowsBy))
                        {
                            Request.QT("SummarizeRowsBy", summarizeRowsBy);
                        }
                    }
                }
                else
                {
                    if (!StringHelper2.No(summarizeColumnsBy))
                    {
                        Request.QT("SummarizeColumnsBy", summarizeColumnsBy);
                    }
                    if (!StringHelper2.No(includeSubColumns))
                    {
                        Request.QT("IncludeSubColumns", includeSubColumns);
                    }
                    if (!StringHelper2.No(reportBasis))
                    {
                        Request.QT("ReportBasis", reportBasis);
                    }
                    if (!StringHelper2.No(returnColumns))
                    {
                        Request.QT("ReturnColumns", returnColumns);
                    }
                    if (!StringHelper2.No(returnRows))
                    {
                        Request.QT("ReturnRows", returnRows);
                    }
                    if (!StringHelper2.No(reportCalendar))
                    {
                        Request.QT("ReportCalendar", reportCalendar);
                    }
                    // Within this branch only CustomSummary forwards SummarizeRowsBy. A value
                    // given for a GeneralSummary report is not sent.
                    if (operationName.Equals("qbReportCustomSummary") && !StringHelper2.No(summarizeRowsBy))
                    {
                        Request.QT("SummarizeRowsBy", summarizeRowsBy);
                    }
                }
            }
            else if (operationName.Equals("qbReportBudgetSummary"))
            {
                if (!StringHelper2.No(fiscalYear))
                {
                    Request.QT("FiscalYear", fiscalYear);
                }
                if (!StringHelper2.No(reportPeriod))
                {
                    Request.QT("ReportPeriod", reportPeriod);
                }
                if (!StringHelper2.No(budgetCriterion))
                {
                    Request.QT("BudgetCriterion", budgetCriterion);
                }
                if (!StringHelper2.No(summarizeBudgetColumnsBy))
                {
                    Request.QT("SummarizeBudgetColumnsBy", summarizeBudgetColumnsBy);
                }
                if (!StringHelper2.No(summarizeBudgetRowsBy))
                {
                    Request.QT("SummarizeBudgetRowsBy", summarizeBudgetRowsBy);
                }
                if (!StringHelper2.No(classList))
                {
                    Request.QT("ClassList", classList);
                }
                if (!StringHelper2.No(classListType))
                {
                    Request.QT("ClassListType", classListType);
                }
            }
            else if (operationName.Equals("qbReportCustomDetail"))
            {
                if (!StringHelper2.No(reportPeriod))
                {
                    Request.QT("ReportPeriod", reportPeriod);
                }
                if (!StringHelper2.No(accountType))
                {
                    Request.QT("AccountType", accountType);
                }
                if (!StringHelper2.No(accountListType))
                {
                    Request.QT("AccountListType", accountListType);
                }
                if (!StringHelper2.No(accountList))
                {
                    Request.QT("AccountList", accountList);
                }
                if (!StringHelper2.No(entityType))
                {
                    Request.QT("EntityType", entityType);
                }
                if (!StringHelper2.No(entityListType))
                {
                    Request.QT("EntityListType", entityListType);
                }
                if (!StringHelper2.No(entityList))
                {
                    Request.QT("EntityList", entityList);
                }
                if (!StringHelper2.No(itemType))
                {
                    Request.QT("ItemType", itemType);
                }
                if (!StringHelper2.No(itemListType))
                {
                    Request.QT("ItemListType", itemListType);
                }
                if (!StringHelper2.No(itemList))
                {
                    Request.QT("ItemList", itemList);
                }
                if (!StringHelper2.No(classListType))
                {
                    Request.QT("ClassListType", classListType);
                }
                if (!StringHelper2.No(classList))
                {
                    Request.QT("ClassList", classList);
                }
                if (!StringHelper2.No(transactionTypes))
                {
                    Request.QT("TransactionTypes", transactionTypes);
                }
                if (!StringHelper2.No(detailLevel))
                {
                    Request.QT("DetailLevel", detailLevel);
                }
                if (!StringHelper2.No(postingStatus))
                {
                    Request.QT("PostingStatus", postingStatus);
                }
                if (!StringHelper2.No(summarizeRowsBy))
                {
                    Request.QT("SummarizeRowsBy", summarizeRowsBy);
                }
                if (!StringHelper2.No(includeColumns))
                {
                    Request.QT("IncludeColumns", includeColumns);
                }
                if (!StringHelper2.No(includeAccounts))
                {
                    Request.QT("IncludeAccounts", includeAccounts);
                }
                if (!StringHelper2.No(reportAsOf))
                {
                    Request.QT("ReportAsOf", reportAsOf);
                }
                if (!StringHelper2.No(reportBasis))
                {
                    Request.QT("ReportBasis", reportBasis);
                }
            }
            // Services.q resolves the operation name, and XQ is given Request and this class as
            // host. The scan below reads base.Records straight after the call, and AddRow is this
            // class's member that appends to that list.
            context.XQ(QbRequestBase2.Services.q(operationName), Request, this);
            // columns holds ColumnInfo2 entries and columnNames holds their final names at the
            // same positions. The two lists are always written together, so a Contains check on
            // columnNames sees every name already given out.
            LineItemList columnNames = new LineItemList();
            LineItemList columns = new LineItemList();
            // Only the leading run of TitleData rows is scanned. continue moves on to the next
            // title row, and the first row of any other type ends the scan through break. Each
            // title row visits every column index, so a report with two header rows gets column
            // names built from both.
            for (int rowIndex = 0; rowIndex < base.Records.VX(); rowIndex++)
            {
                IStringStore row = (IStringStore)base.Records.O(rowIndex);
                if (row.br("rowtype").Equals("TitleData"))
                {
                    // The loop bound is bN for column_value. At each index, column_value and
                    // datatype are read through Qe, and the index doubles as the column's position
                    // in the result.
                    for (int columnIndex = 0; columnIndex < row.bN("column_value"); columnIndex++)
                    {
                        string columnName = "";
                        // The raw title is used unchanged on the first row, when no column exists
                        // yet at this index, or when the column already there is a Label
                        // placeholder. Otherwise a non-empty title is joined to the name already
                        // held: Amount from the first row and Jan from the second give Amount_Jan.
                        // An empty title leaves columnName empty and leads to the Label branch.
                        if (!((rowIndex != 0) && (columns.VX() > columnIndex) && !((ColumnInfo2)columns.O(columnIndex)).S.StartsWith("Label")))
                        {
                            columnName = row.Qe("column_value", columnIndex);
                        }
                        else if (!StringHelper2.No(row.Qe("column_value", columnIndex)))
                        {
                            columnName = ((ColumnInfo2)columns.O(columnIndex)).S + "_" + row.Qe("column_value", columnIndex);
                        }
                        if (!columnName.Equals(""))
                        {
                            // w keeps the title as read before clean-up, while S later receives
                            // the cleaned, unique name. Only S, b and ghp are written into the
                            // script.
                            ColumnInfo2 column = new ColumnInfo2();
                            column.w = columnName;
                            // Symbols are spelled out before ND runs. Example: % of Sales becomes
                            // Percent of Sales, and Qty > 0 becomes Qty Greater Than 0. The
                            // comparison signs are replaced only when they have a space on each
                            // side.
                            if (columnName.IndexOf("#") > -1)
                            {
                                columnName = columnName.Replace("#", "Number");
                            }
                            if (columnName.IndexOf("%") > -1)
                            {
                                columnName = columnName.Replace("%", "Percent");
                            }
                            if (columnName.IndexOf(" > ") > -1)
                            {
                                columnName = columnName.Replace(" > ", " Greater Than ");
                            }
                            if (columnName.IndexOf(" < ") > -1)
                            {
                                columnName = columnName.Replace(" < ", " Less Than ");
                            }
                            columnName = StringHelper2.ND(columnName);
                            // A name that clashes with one already collected gets _2, then _3 and
                            // so on. Three titles all named Amount therefore become Amount,
                            // Amount_2 and Amount_3. The suffix goes onto the cleaned name, and
                            // the check runs before this column's own name is stored.
                            int suffix = 2;
                            string candidate = columnName;
                            while (columnNames.Contains(candidate))
                            {
                                candidate = columnName + "_" + suffix;
                                suffix++;
                            }
                            columnName = candidate;
                            column.S = columnName;
                            column.l = row.Qe("datatype", columnIndex);
                            // The datatype entry is kept in l, and GetSchemaType turns it into the
                            // schema type kept in b, which the script writes as xs:type. ghp is
                            // the 1-based position used as the ColumnValue index in the call
                            // section, so column index 0 maps to ColumnValue1.
                            column.b = this.GetSchemaType(column.l);
                            column.ghp = columnIndex + 1;
                            // A later title row revisiting an index passes the same index to the
                            // two-argument O call on both lists. A new index appends to both lists
                            // with Add. Either way, position i in columns and in columnNames
                            // describes the same column.
                            if (columns.VX() > columnIndex)
                            {
                                columns.O(column, columnIndex);
                                columnNames.O(column.S, columnIndex);
                            }
                            else
                            {
                                columns.Add(column);
                                columnNames.Add(column.S);
                            }
                        }
                        else
                        {
                            // Columns with no title become Label, Label_2 and so on, by the same
                            // suffix rule. Names starting with Label are retitled from the next
                            // row's raw value. Example: an empty first-row cell followed by Total
                            // in the second row ends as Total.
                            ColumnInfo2 labelColumn = new ColumnInfo2();
                            columnName = "Label";
                            int suffix = 2;
                            string candidate = columnName;
                            while (columnNames.Contains(candidate))
                            {
                                candidate = columnName + "_" + suffix;
                                suffix++;
                            }
                            columnName = candidate;
                            labelColumn.S = columnName;
                            labelColumn.l = row.Qe("datatype", columnIndex);
                            labelColumn.b = this.GetSchemaType(labelColumn.l);
                            labelColumn.ghp = columnIndex + 1;
                            if (columns.VX() > columnIndex)
                            {
                                columns.O(labelColumn, columnIndex);
                                columnNames.O(labelColumn.S, columnIndex);
                            }
                            else
                            {
                                columns.Add(labelColumn);
                                columnNames.Add(labelColumn.S);
                            }
                        }
                    }
                    continue;
                }
                break;
            }
            // Without a ReportDescription, the title is looked up by position: the index of the
            // type in ReportTypes picks the entry at the same index in ReportTitles. TrialBalance
            // therefore gives Trial Balance Report. The two lists must stay in the same order, and
            // a comma inside a title would shift every later title.
            string description = context.DZ("ReportDescription");
            if (StringHelper2.No(description))
            {
                string[] typeNames = StringHelper.l(ReportTypes, ",");
                string[] typeTitles = StringHelper.l(ReportTitles, ",");
                for (int i = 0; i < typeNames.Length; i++)
                {
                    if (StringHelper2.sC(reportType, typeNames[i].Trim().ToUpper()))
                    {
                        description = typeTitles[i].Trim() + " Report";
                        break;
                    }
                }
            }
            QbXmlBuffer script = new QbXmlBuffer();
            script.wX("<api:script xmlns:api=\"http://apiscript.com/ns?v1\">\r\n\r\n");
            // The script title is the cleaned reportName. A period is appended after the
            // description, so the text Trial Balance Report is written ending in a full stop.
            script.wX("  <api:info title=\"").wX(reportName).wX("\" other:version=\"").wX("20").wX("\" description=\"").wX(description).wX(".\">\r\n");
            string indent = "    ";
            // Each column becomes one attr line with xs:type taken from b. The int from
            // DataTypeHelper.u and the first three entries of the array from DataTypeHelper.J,
            // which is given Connection as a ColumnFormatContext, go to ColumnFormatter.O. Its
            // text is placed between the type and readonly. Each column description names
            // matchedType.
            for (int i = 0; i < columns.VX(); i++)
            {
                ColumnInfo2 column = (ColumnInfo2)columns.O(i);
                int dataType = DataTypeHelper.u(column.b);
                int[] format = DataTypeHelper.J((ColumnFormatContext)Connection, dataType, null, null, null, false);
                script.wX(indent + "<attr name=\"").wX(column.S).wX("\" xs:type=\"").wX(column.b).wX("\"").wX(ColumnFormatter.O(dataType, format[0], format[1], format[2])).wX("readonly=\"true\" desc=\"The ").wX(column.S).wX(" column of the ").wX(matchedType).wX(" report.\" />\r\n");
            }
            // The RowType attribute is added only when sT holds for IncludeRowtype, with false
            // passed as the fallback. It follows the report columns in the attribute list.
            if (StringHelper2.sT(context.DZ("IncludeRowtype"), false))
            {
                script.wX(indent).wX("<attr name=\"RowType\" xs:type=\"string\" readonly=\"true\" desc=\"The type of data in the row. For example, Text, Data, Subtotal, or Total.\" />\r\n");
            }
            script.wX("\r\n");
            // The shared and budget input sections mirror the forwarding ladder above, branch for
            // branch. WithDefault writes each supplied value as that input's default, so a schema
            // built with ReportPeriod THISYEAR declares ReportPeriod with that default. Unlike the
            // forwarding, every allowed input is declared even when its value is empty.
            if (((((((operationName.Equals("qbReportAging") || operationName.Equals("qbReportGeneralDetail")) || operationName.Equals("qbReportGeneralSummary")) || operationName.Equals("qbReportJob")) || operationName.Equals("qbReportPayrollDetail")) || operationName.Equals("qbReportPayrollSummary")) || operationName.Equals("qbReportTime")) || operationName.Equals("qbReportCustomSummary"))
            {
                script.wX(WithDefault(indent + ReportPeriodInput, reportPeriod));
                if (!operationName.Equals("qbReportTime"))
                {
                    script.wX(WithDefault(indent + AccountTypeInput, accountType));
                    script.wX(WithDefault(indent + AccountListInput, accountList));
                    script.wX(WithDefault(indent + AccountListTypeInput, accountListType));
                }
                script.wX(WithDefault(indent + EntityTypeInput, entityType));
                script.wX(WithDefault(indent + EntityListInput, entityList));
                script.wX(WithDefault(indent + EntityListTypeInput, entityListType));
                script.wX(WithDefault(indent + ItemTypeInput, itemType));
                script.wX(WithDefault(indent + ItemListInput, itemList));
                script.wX(WithDefault(indent + ItemListTypeInput, itemListType));
                script.wX(WithDefault(indent + ClassListInput, classList));
                script.wX(WithDefault(indent + ClassListTypeInput, classListType));
                if (!operationName.Equals("qbReportTime"))
                {
                    script.wX(WithDefault(indent + TransactionTypesInput, transactionTypes));
                    script.wX(WithDefault(indent + ModifiedDateRangeInput, modifiedDateRange));
                    script.wX(WithDefault(indent + DetailLevelInput, detailLevel));
                    script.wX(WithDefault(indent + PostingStatusInput, postingStatus));
                }
                if (!operationName.Equals("qbReportPayrollSummary") && !operationName.Equals("qbReportTime"))
                {
                    script.wX(WithDefault(indent + ReportAsOfInput, reportAsOf));
                }
                if (!operationName.Equals("qbReportGeneralSummary") && !operationName.Equals("qbReportCustomSummary"))
                {
                    if (!operationName.Equals("qbReportGeneralDetail"))
                    {
                        if (!operationName.Equals("qbReportJob"))
                        {
                            if (!operationName.Equals("qbReportAging"))
                            {
                                if (!operationName.Equals("qbReportPayrollDetail"))
                                {
                                    if (operationName.Equals("qbReportPayrollSummary") || operationName.Equals("qbReportTime"))
                                    {
                                        script.wX(WithDefault(indent + SummarizeColumnsByInput, summarizeColumnsBy));
                                        script.wX(WithDefault(indent + IncludeSubColumnsInput, includeSubColumns));
                                        script.wX(WithDefault(indent + ReportCalendarInput, reportCalendar));
                                        script.wX(WithDefault(indent + ReturnRowsInput, returnRows));
                                        script.wX(WithDefault(indent + ReturnColumnsInput, returnColumns));
                                    }
                                }
                                else
                                {
                                    script.wX(WithDefault(indent + SummarizeColumnsByInput, summarizeColumnsBy));
                                    script.wX(WithDefault(indent + IncludeColumnsInput, includeColumns));
                                    script.wX(WithDefault(indent + IncludeAccountsInput, includeAccounts));
                                    script.wX(WithDefault(indent + SummarizeRowsByInput, summarizeRowsBy));
                                }
                            }
                            else
                            {
                                script.wX(WithDefault(IncludeColumnsInput, includeColumns));
                            }
                        }
                        else
                        {
                            script.wX(WithDefault(indent + SummarizeColumnsByInput, summarizeColumnsBy));
                            script.wX(WithDefault(indent + IncludeSubColumnsInput, includeSubColumns));
                        }
                    }
                    else
                    {
                        script.wX(WithDefault(indent + IncludeAccountsInput, includeAccounts));
                        script.wX(WithDefault(indent + ReportBasisInput, reportBasis));
                        script.wX(WithDefault(indent + IncludeColumnsInput, includeColumns));
                        script.wX(WithDefault(indent + SummarizeRowsByInput, summarizeRowsBy));
                    }
                }
                else
                {
                    script.wX(WithDefault(indent + SummarizeColumnsByInput, summarizeColumnsBy));
                    script.wX(WithDefault(indent + IncludeSubColumnsInput, includeSubColumns));
                    script.wX(WithDefault(indent + ReportBasisInput, reportBasis));
                    script.wX(WithDefault(indent + ReturnColumnsInput, returnColumns));
                    script.wX(WithDefault(indent + ReturnRowsInput, returnRows));
                    script.wX(WithDefault(indent + ReportCalendarInput, reportCalendar));
                    if (operationName.Equals("qbReportCustomSummary"))
                    {
                        script.wX(WithDefault(indent + SummarizeRowsByInput, summarizeRowsBy));
                    }
                }
            }
            else if (operationName.Equals("qbReportBudgetSummary"))
            {
                // Budget schemas declare FiscalYear, which is required above, then the period, the
                // criterion, the class pair and the two budget summarize inputs.
                script.wX(WithDefault(indent + FiscalYearInput, fiscalYear));
                script.wX(WithDefault(indent + ReportPeriodInput, reportPeriod));
                script.wX(WithDefault(indent + BudgetCriterionInput, budgetCriterion));
                script.wX(WithDefault(indent + ClassListInput, classList));
                script.wX(WithDefault(indent + ClassListTypeInput, classListType));
                script.wX(WithDefault(indent + SummarizeBudgetColumnsByInput, summarizeBudgetColumnsBy));
                script.wX(WithDefault(indent + SummarizeBudgetRowsByInput, summarizeBudgetRowsBy));
            }
            else if (operationName.Equals("qbReportCustomDetail"))
            {
                // CustomDetail declares DetailLevel and IncludeColumns first and the remaining
                // inputs in its own order. Each declaration carries the value given at build time
                // as its default.
                script.wX(WithDefault(indent + DetailLevelInput, detailLevel));
                script.wX(WithDefault(indent + IncludeColumnsInput, includeColumns));
                script.wX(WithDefault(indent + ReportPeriodInput, reportPeriod));
                script.wX(WithDefault(indent + AccountTypeInput, accountType));
                script.wX(WithDefault(indent + AccountListTypeInput, accountListType));
                script.wX(WithDefault(indent + AccountListInput, accountList));
                script.wX(WithDefault(indent + EntityTypeInput, entityType));
                script.wX(WithDefault(indent + EntityListTypeInput, entityListType));
                script.wX(WithDefault(indent + EntityListInput, entityList));
                script.wX(WithDefault(indent + ItemTypeInput, itemType));
                script.wX(WithDefault(indent + ItemListTypeInput, itemListType));
                script.wX(WithDefault(indent + ItemListInput, itemList));
                script.wX(WithDefault(indent + ClassListTypeInput, classListType));
                script.wX(WithDefault(indent + ClassListInput, classList));
                script.wX(WithDefault(indent + TransactionTypesInput, transactionTypes));
                script.wX(WithDefault(indent + ModifiedDateRangeInput, modifiedDateRange));
                script.wX(WithDefault(indent + PostingStatusInput, postingStatus));
                script.wX(WithDefault(indent + SummarizeRowsByInput, summarizeRowsBy));
                script.wX(WithDefault(indent + IncludeAccountsInput, includeAccounts));
                script.wX(WithDefault(indent + ReportAsOfInput, reportAsOf));
                script.wX(WithDefault(indent + ReportBasisInput, reportBasis));
            }
            script.wX("\r\n");
            script.wX("  </api:info>\r\n");
            script.wX("\r\n");
            script.wX("  <!-- Table specific information -->\r\n");
            // The chosen operation and report type are stored as fixed values in the script.
            // reporttype keeps the caller's spelling rather than matchedType.
            script.wX("  <api:set attr=\"operationname\" value=\"" + operationName + "\"/>\r\n");
            script.wX("  <api:set attr=\"reporttype\" value=\"" + reportType + "\"/>\r\n");
            script.wX("\r\n");
            script.wX("<!-- Operation definitions -->\r\n");
            script.wX("<api:script method=\"GET\">\r\n");
            script.wX("\r\n");
            // The call op depends on Request's provideroperation. One exact value selects the
            // second op name; an empty value or any other value selects the first.
            if (StringHelper2.No(Request.br("provideroperation")) || !Request.br("provideroperation").Equals("reckonadoops"))
            {
                script.wX("  <api:call op=\"quickbooksadoDesktopExecuteReport\">\r\n");
            }
            else
            {
                script.wX("  <api:call op=\"reckonadoDesktopExecuteReport\">\r\n");
            }
            // Each column is bound to its result position. The column whose ghp is 3 gets the
            // value [ColumnValue3 | def()], so ghp must keep the order in which the title rows
            // were read.
            for (int i = 0; i < columns.VX(); i++)
            {
                ColumnInfo2 column = (ColumnInfo2)columns.O(i);
                QbXmlBuffer writer = script;
                object[] parts = new object[5];
                parts[0] = "    <api:set attr=\"";
                parts[1] = column.S;
                parts[2] = "\" value=\"[ColumnValue";
                parts[3] = column.ghp;
                parts[4] = " | def()]\" />\r\n";
                writer.wX(string.Concat(parts));
            }
            // push follows the column sets. The closing tags then end the call, the GET script and
            // finally the outer script, in that order, because the two api:script elements are
            // nested.
            script.wX("    <api:push />\r\n");
            script.wX("  </api:call>\r\n");
            script.wX("</api:script>\r\n");
            script.wX("\r\n");
            script.wX("</api:script>");
            // The script is written to schemaPath in the Location folder, and schemaPath is also
            // reported back in the result.
            StringHelper2.B(context, script.ToString(), schemaPath, false);
            // The results set here are success, the full file path, and the number of collected
            // columns plus one. yF is given a title naming the file and a message with the full
            // path.
            context.yw("result", "success");
            context.yw("schemafile", schemaPath);
            context.yw("columns", (columns.VX() + 1).ToString());
            context.yF("Schema: " + reportName + ".rsd", "The schema " + schemaPath + " was created.");
        }

        /// <summary>
        /// Maps a report datatype entry to a schema type: AMTTYPE gives double, DATETYPE gives
        /// date, and anything else gives string. string.Equals compares exactly and is
        /// case-sensitive, so amttype would map to string. A null argument throws.
        /// </summary>
        private string GetSchemaType(string qbDataType)
        {
            string str = "string";
            if (qbDataType.Equals("AMTTYPE"))
            {
                str = "double";
            }
            else if (qbDataType.Equals("DATETYPE"))
            {
                str = "date";
            }
            return str;
        }

        /// <summary>
        /// Returns the input line unchanged when No holds for the value. Otherwise StringHelper.g
        /// is given the range 0 to Length - 4, which on each input constant here stops before the
        /// closing /&gt; and CRLF. A default attribute holding hN of the value and a fresh closing
        /// are then added.
        /// </summary>
        private string WithDefault(string inputLine, string defaultValue)
        {
            if (!StringHelper2.No(defaultValue))
            {
                inputLine = StringHelper.g(inputLine, 0, inputLine.Length - 4) + " default=\"" + StringHelper2.hN(defaultValue) + "\" />\r\n";
            }
            return inputLine;
        }

        /// <summary>
        /// Appends one row to base.Records with no check on its content. The column scan casts
        /// every Records entry to IStringStore and reads its rowtype, column_value and datatype
        /// entries.
        /// </summary>
        public void AddRow(IStringStore row)
        {
            base.Records.Add(row);
        }

        /// <summary>
        /// Comma-separated list of accepted report types. Order matters: ReportTitles is read at
        /// the same index, and the first entry accepted by sC becomes matchedType.
        /// </summary>
        private static string ReportTypes = "1099Detail,APAgingDetail,APAgingSummary,ARAgingDetail,ARAgingSummary,AuditTrail,BalanceSheetBudgetOverview,BalanceSheetBudgetVsActual,BalanceSheetDetail,BalanceSheetPrevYearComp,BalanceSheetStandard,BalanceSheetSummary,CheckDetail,CollectionsReport,CustomDetail,CustomerBalanceDetail,CustomerBalanceSummary,CustomSummary,DepositDetail,EmployeeEarningsSummary,EmployeeStateTaxesDetail,EstimatesByJob,ExpenseByVendorDetail,ExpenseByVendorSummary,GeneralLedger,IncomeByCustomerDetail,IncomeByCustomerSummary,IncomeTaxDetail,IncomeTaxSummary,InventoryStockStatusByItem,InventoryStockStatusByVendor,InventoryValuationDetail,InventoryValuationSummary,ItemEstimatesVsActuals,ItemProfitability,JobEstimatesVsActualsDetail,JobEstimatesVsActualsSummary,JobProfitabilityDetail,JobProfitabilitySummary,JobProgressInvoicesVsEstimates,Journal,MissingChecks,OpenInvoices,OpenPOs,OpenPOsByJob,OpenSalesOrderByCustomer,OpenSalesOrderByItem,PayrollItemDetail,PayrollLiabilityBalances,PayrollReviewDetail,PayrollSummary,PayrollTransactionDetail,PayrollTransactionsByPayee,PendingSales,PhysicalInventoryWorksheet,ProfitAndLossBudgetOverview,ProfitAndLossBudgetPerformance,ProfitAndLossBudgetVsActual,ProfitAndLossByClass,ProfitAndLossByJob,ProfitAndLossDetail,ProfitAndLossPrevYearComp,ProfitAndLossStandard,ProfitAndLossYTDComp,PurchaseByItemDetail,PurchaseByItemSummary,PurchaseByVendorDetail,PurchaseByVendorSummary,SalesByCustomerDetail,SalesByCustomerSummary,SalesByItemDetail,SalesByItemSummary,SalesByRepDetail,SalesByRepSummary,SalesTaxLiability,SalesTaxRevenueSummary,TimeByItem,TimeByJobDetail,TimeByJobSummary,TimeByName,TrialBalance,TxnDetailByAccount,TxnListByCustomer,TxnListByDate,TxnListByVendor,UnbilledCostsByJob,UnpaidBillsDetail,VendorBalanceDetail,VendorBalanceSummary";
        /// <summary>
        /// Display titles, one for each ReportTypes entry and in the same order. A title plus
        /// Report becomes the default description, for example A/P Aging Summary Report.
        /// </summary>
        private static string ReportTitles = "Detail 1099,A/P Aging Detail,A/P Aging Summary,A/R Aging Detail,A/R Aging Summary,Audit Trail,Balance Sheet Budget Overview,Budget vs. Actual,Balance Sheet Detail,Balance Sheet Prev Year Comparison,Balance Sheet Standard,Balance Sheet Summary,Check Detail,Collections Report,Custom Detail,Customer Balance Detail,Customer Balance Summary,Custom Summary,Deposit Detail,Employee Earnings Summary,Employee State Taxes Detail,Estimates By Job,Expense By Vendor Detail,Expense By Vendor Summary,General Ledger,Income By Customer Detail,Income By Customer Summary,Income Tax Detail,Income Tax Summary,Inventory Stock Status By Item,Inventory Stock Status By Vendor,Inventory Valuation Detail,Inventory Valuation Summary,Item Estimates Vs Actuals,Item Profitability,Job Estimates Vs Actuals Detail,Job Estimates Vs Actuals Summary,Job Profitability Detail,Job Profitability Summary,Job Progress Invoices Vs Estimates,Journal,Missing Checks,Open Invoices,Open Purchase Orders,Open Purchase Orders By Job,Open Sales Orders By Customer,Open Sales Orders By Item,Payroll Item Detail,Payroll Liability Balances,Payroll Review Detail,Payroll Summary,Payroll Transaction Detail,Payroll Transactions By Payee,Pending Sales,Physical Inventory Worksheet,Budget Overview (Profit & Loss),Profit & Loss Budget Performance,Budget vs Actual (Profit & Loss),Profit & Loss By Class,Profit & Loss By Job,Profit & Loss Detail,Profit & Loss Prev Year Comparison,Profit & Loss Standard,Profit & Loss YTD Comparison,Purchase By Item Detail,Purchase By Item Summary,Purchase By Vendor Detail,Purchase By Vendor Summary,Sales By Customer Detail,Sales By Customer Summary,Sales By Item Detail,Sales By Item Summary,Sales By Rep Detail,Sales By Rep Summary,Sales Tax Liability,Sales Tax Revenue Summary,Time By Item,Time By Job Detail,Time By Job Summary,Time By Name,Trial Balance,Txn Detail By Account,Txn List By Customer,Txn List By Date,Txn List By Vendor,Unbilled Costs By Job,Unpaid Bills Detail,Vendor Balance Detail,Vendor Balance Summary";
        /// <summary>
        /// Macros accepted for ReportPeriod parts that do not parse as dates. The validation error
        /// quotes this same string as the list of supported values.
        /// </summary>
        private static string PeriodMacros = "ALL,TODAY,THISWEEK,THISWEEKTODATE,THISMONTH,THISMONTHTODATE,THISQUARTER,THISQUARTERTODATE,THISYEAR,THISYEARTODATE,YESTERDAY,LASTWEEK,LASTWEEKTODATE,LASTMONTH,LASTMONTHTODATE,LASTQUARTER,LASTQUARTERTODATE,LASTYEAR,LASTYEARTODATE,NEXTWEEK,NEXTFOURWEEKS,NEXTMONTH,NEXTQUARTER,NEXTYEAR";
        /// <summary>
        /// Script input declarations, one per line. Each ends with a space, /&gt; and CRLF, and
        /// WithDefault depends on that ending. The macro list inside this description is separate
        /// text from PeriodMacros, so a macro added there must also be added here.
        /// </summary>
        private static string ReportPeriodInput = "<input name=\"ReportPeriod\"               desc=\"Report date range in the format fromdate:todate where either value may be omitted for an open-ended range (e.g., 2009-12-25:) or a macro. Supported date format: yyyy-MM-dd. Support Macro values: ALL,TODAY,THISWEEK,THISWEEKTODATE,THISMONTH,THISMONTHTODATE,THISQUARTER,THISQUARTERTODATE,THISYEAR,THISYEARTODATE,YESTERDAY,LASTWEEK,LASTWEEKTODATE,LASTMONTH,LASTMONTHTODATE,LASTQUARTER,LASTQUARTERTODATE,LASTYEAR,LASTYEARTODATE,NEXTWEEK,NEXTFOURWEEKS,NEXTMONTH,NEXTQUARTER,NEXTYEAR\" />\r\n";
        private static string AccountTypeInput = "<input name=\"AccountType\"                desc=\"The specific type of account to request in the report. values: NONE,ACCOUNTSPAYABLE,ACCOUNTSRECEIVABLE,ALLOWEDFOR1099,APANDSALESTAX,APORCREDITCARD,ARANDAP,ASSET,BALANCESHEET,BANK,BANKANDARANDAPANDUF,BANKANDUF,COSTOFSALES,CREDITCARD,CURRENTASSET,CURRENTASSETANDEXPENSE,CURRENTLIABILITY,EQUITY,EQUITYANDINCOMEANDEXPENSE,EXPENSEANDOTHEREXPENSE,FIXEDASSET,INCOMEANDEXPENSE,INCOMEANDOTHERINCOME,LIABILITY,LIABILITYANDEQUITY,LONGTERMLIABILITY,NONPOSTING,ORDINARYEXPENSE,ORDINARYINCOME,ORDINARYINCOMEANDCOGS,ORDINARYINCOMEANDEXPENSE,OTHERASSET,OTHERCURRENTASSET,OTHERCURRENTLIABILITY,OTHEREXPENSE,OTHERINCOME,OTHERINCOMEOREXPENSE\" />\r\n";
        private static string AccountListInput = "<input name=\"AccountList\"                desc=\"A comma separated list of account names or IDs. Also specify a value for AccountListType if specifying a value for this input.\" />\r\n";
        private static string AccountListTypeInput = "<input name=\"AccountListType\"            desc=\"Allows the user to query for specific list accounts. values: LISTID,FULLNAME,LISTIDWITHCHILDREN,FULLNAMEWITHCHILDREN\" />\r\n";
        private static string EntityTypeInput = "<input name=\"EntityType\"                 desc=\"The specific type of entity to request in the report. values: NONE,CUSTOMER,EMPLOYEE,OTHERNAME,VENDOR\" />\r\n";
        private static string EntityListInput = "<input name=\"EntityList\"                 desc=\"A comma separated list of entity names or IDs. Also specify a value for EntityListType if specifying a value for this input.\" />\r\n";
        private static string EntityListTypeInput = "<input name=\"EntityListType\"             desc=\"Allows the user to query for specific list of entities. values: LISTID,FULLNAME,LISTIDWITHCHILDREN,FULLNAMEWITHCHILDREN\" />\r\n";
        private static string ItemTypeInput = "<input name=\"ItemType\"                   desc=\"The specific type of item to request in the report. values: NONE,ALLEXCEPTFIXEDASSET,ASSEMBLY,DISCOUNT,FIXEDASSET,INVENTORY,INVENTORYANDASSEMBLY,NONINVENTORY,OTHERCHARGE,PAYMENT,SALES,SALESTAX,SERVICE\" />\r\n";
        private static string ItemListInput = "<input name=\"ItemList\"                   desc=\"A comma separated list of item names or IDs. Also specify a value for ItemListType if specifying a value for this input.\" />\r\n";
        private static string ItemListTypeInput = "<input name=\"ItemListType\"               desc=\"Allows the user to query for specific list of items. values: LISTID,FULLNAME,LISTIDWITHCHILDREN,FULLNAMEWITHCHILDREN\" />\r\n";
        private static string ClassListInput = "<input name=\"ClassList\"                  desc=\"A comma separated list of class names or IDs. Also specify a value for ClassListType if specifying a value for this input.\" />\r\n";
        private static string ClassListTypeInput = "<input name=\"ClassListType\"              desc=\"Allows the user to query for specific list of classes. values: LISTID,FULLNAME,LISTIDWITHCHILDREN,FULLNAMEWITHCHILDREN\" />\r\n";
        private static string ModifiedDateRangeInput = "<input name=\"ModifiedDateRange\"          desc=\"Date modified range in the format fromdate:todate where either value may be omitted for an open-ended range (e.g., 2009-12-25:) or a macro. Supported date format: yyyy-MM-dd. Support Macro values: ALL,TODAY,THISWEEK,THISWEEKTODATE,THISMONTH,THISMONTHTODATE,THISQUARTER,THISQUARTERTODATE,THISYEAR,THISYEARTODATE,YESTERDAY,LASTWEEK,LASTWEEKTODATE,LASTMONTH,LASTMONTHTODATE,LASTQUARTER,LASTQUARTERTODATE,LASTYEAR,LASTYEARTODATE,NEXTWEEK,NEXTFOURWEEKS,NEXTMONTH,NEXTQUARTER,NEXTYEAR\" />\r\n";
        private static string DetailLevelInput = "<input name=\"DetailLevel\"                desc=\"The level of detail to include in the report. values: ALL, ALLEXCEPTSUMMARY, SUMMARYONLY\" />\r\n";
        private static string SummarizeColumnsByInput = "<input name=\"SummarizeColumnsBy\"         desc=\"Determines which data the report calculates and how the columns will be labeled across the top of the report. values: NONE,ACCOUNT,BALANCESHEET,CLASS,CUSTOMER,CUSTOMERTYPE,DAY,EMPLOYEE,FOURWEEK,HALFMONTH,INCOMESTATEMENT,ITEMDETAIL,ITEMTYPE,MONTH,PAYEE,PAYMENTMETHOD,PAYROLLITEMDETAIL,QUARTER,SALESREP,SALESTAXCODE,SHIPMETHOD,TERMS,TOTALONLY,TWOWEEK,VENDOR,VENDORTYPE,WEEK,YEAR\" />\r\n";
        private static string IncludeSubColumnsInput = "<input name=\"IncludeSubColumns\"          desc=\"A boolean indicating if subcolumns should be included.\" />\r\n";
        private static string IncludeColumnsInput = "<input name=\"IncludeColumns\"             desc=\"A comma separated list of columns to include. Supported values include ACCOUNT,AGING,AMOUNT,AMOUNTDIFFERENCE,AVERAGECOST,BILLEDDATE,BILLINGSTATUS,CALCULATEDAMOUNT,CLASS,CLEAREDSTATUS,COSTPRICE,CREDIT,CURRENCY,DATE,DEBIT,DELIVERYDATE,DUEDATE,ESTIMATEACTIVE,EXCHANGERATE,FOB,INCOMESUBJECTTOTAX,INVOICED,ITEM,ITEMDESC,LASTMODIFIEDBY,LATESTORPRIORSTATE,MEMO,MODIFIEDTIME,NAME,NAMEACCOUNTNUMBER,NAMEADDRESS,NAMECITY,NAMECONTACT,NAMEEMAIL,NAMEFAX,NAMEPHONE,NAMESTATE,NAMEZIP,OPENBALANCE,ORIGINALAMOUNT,PAIDAMOUNT,PAIDSTATUS,PAIDTHROUGHDATE,PAYMENTMETHOD,PAYROLLITEM,PONUMBER,PRINTSTATUS,PROGRESSAMOUNT,PROGRESSPERCENT,QUANTITY,QUANTITYAVAILABLE,QUANTITYONHAND,QUANTITYONSALESORDER,RECEIVEDQUANTITY,REFNUMBER,RUNNINGBALANCE,SALESREP,SALESTAXCODE,SHIPDATE,SHIPMETHOD,SOURCENAME,SPLITACCOUNT,SSNORTAXID,TAXLINE,TAXTABLEVERSION,TERMS,TXNID,TXNNUMBER,TXNTYPE,UNITPRICE,USEREDIT,VALUEONHAND,WAGEBASE,WAGEBASETIPS\" />\r\n";
        private static string IncludeAccountsInput = "<input name=\"IncludeAccounts\"            desc=\"Indicates whether this report should include all accounts or just those that are currently in use. values: ALL,INUSE\" />\r\n";
        private static string SummarizeRowsByInput = "<input name=\"SummarizeRowsBy\"            desc=\"Determines along with includecolumnlist, in most cases, what data is calculated for this report and controls how the rows are organized and labeled. For example, if you set the value to Account, the reports row labels might be Checking, Savings, and so on. values: NONE,ACCOUNT,BALANCESHEET,CLASS,CUSTOMER,CUSTOMERTYPE,DAY,EMPLOYEE,FOURWEEK,HALFMONTH,INCOMESTATEMENT,ITEMDETAIL,ITEMTYPE,MONTH,PAYEE,PAYMENTMETHOD,PAYROLLITEMDETAIL,QUARTER,SALESREP,SALESTAXCODE,SHIPMETHOD,TAXLINE,TERMS,TOTALONLY,TWOWEEK,VENDOR,VENDORTYPE,WEEK,YEAR\" />\r\n";
        private static string ReportCalendarInput = "<input name=\"ReportCalendar\"             desc=\"Specifies the type of year that will be used for this report. values: NONE,CALENDARYEAR,FISCALYEAR,TAXYEAR\" />\r\n";
        private static string ReturnRowsInput = "<input name=\"ReturnRows\"                 desc=\"Specifies whether you want the report to include only rows with active information, only rows with nonzero values, or all rows regardless of their content or active status. values: NONE,ACTIVEONLY,NONZERO,All\" />\r\n";
        private static string ReturnColumnsInput = "<input name=\"ReturnColumns\"              desc=\"Specifies whether you want the report to include only columns with active information, only columns with nonzero values, or all columns regardless of their content or active status. values: NONE,ACTIVEONLY,NONZERO,All\" />\r\n";
        private static string PostingStatusInput = "<input name=\"PostingStatus\"              desc=\"Allows you to query for posting reports, nonposting reports, or reports that are either one. values: EITHER,NONPOSTING,POSTING\" />\r\n";
        private static string ReportAsOfInput = "<input name=\"ReportAsOf\"                 desc=\"The report will return open balance information up to the reportopenbalanceasof date. values: REPORTENDDATE,TODAY\" />\r\n";
        private static string TransactionTypesInput = "<input name=\"TransactionTypes\"           desc=\"A comma separated list of the transaction types you want the report to cover. Values include ALL,ARREFUNDCREDITCARD,BILL,BILLPAYMENTCHECK,BILLPAYMENTCREDITCARD,BUILDASSEMBLY,CHARGE,CHECK,CREDITCARDCHARGE,CREDITCARDCREDIT,CREDITMEMO,DEPOSIT,ESTIMATE,INVENTORYADJUSTMENT,INVOICE,ITEMRECEIPT,JOURNALENTRY,LIABILITYADJUSTMENT,PAYCHECK,PAYROLLLIABILITYCHECK,PURCHASEORDER,RECEIVEPAYMENT,SALESORDER,SALESRECEIPT,SALESTAXPAYMENTCHECK,TRANSFER,VENDORCREDIT,YTDADJUSTMENT.\" />\r\n";
        private static string ReportBasisInput = "<input name=\"ReportBasis\"                desc=\"If reportbasis is Cash, the report bases income and expenses on the dates when money changed hands. If Accrual, the report bases income on the dates when customers were invoiced and bases expenses on the dates when bills were entered. If None, the report uses the default report basis, which is either the QuickBooks preference setting or the QuickBooks default for a given type of report. In a report response, the SDK returns None for reports that do not support a report basis. (The 1099 report, for example, has its own basis for generation.)\" />\r\n";
        /// <summary>
        /// Declared only in the budget section, where a schema cannot be built without a FiscalYear
        /// value.
        /// </summary>
        private static string FiscalYearInput = "<input name=\"FiscalYear\"                 desc=\"The fiscal year of the budget to be queried. For example, 2014.\" />\r\n";
        private static string BudgetCriterionInput = "<input name=\"BudgetCriterion\"            desc=\"Specifies what this budget covers. values: NONE,ACCOUNTS,ACCOUNTSANDCLASSES,ACCOUNTSANDCUSTOMERS\" />\r\n";
        private static string SummarizeBudgetColumnsByInput = "<input name=\"SummarizeBudgetColumnsBy\"   desc=\"The data the report calculates and how the columns will be labeled across the top of the report. values: NONE,CLASS,CUSTOMER,DATE\" />\r\n";
        private static string SummarizeBudgetRowsByInput = "<input name=\"SummarizeBudgetRowsBy\"      desc=\"How rows are to be labeled in the report. For example, if you set the value to Account, the row labels of the report might be Checking, Savings, and so on. values: NONE,CLASS,CUSTOMER,ACCOUNT\" />\r\n";
    }
}
