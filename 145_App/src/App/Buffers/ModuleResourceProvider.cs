/*
 * Builds a table that maps resource names to comma-separated expansion paths for one of three
 * named schemas, and registers extra path aliases and route templates alongside it. SetSchemaName
 * replaces Links with a new map, fills it from the branch that matches the schema name, adds
 * valueSets last, and throws for any other name. BeginCatalog writes nine aliases into
 * ResourceAliasRegistry, and EndCatalog adds route templates with key-field lists to
 * RestDataService.ProviderCache. None of the three methods reads what another writes, so this
 * class needs no fixed call order among them. The aliases and routes are registered the same way
 * whatever schema was chosen.
 */
namespace App.Buffers {
    /// <summary>
    /// Exporter override that supplies three kinds of data: the per-schema Links table, alias paths
    /// for a few deep child nodes, and URL route templates for selected resources. Links is the
    /// only state this class assigns itself. The other two methods add entries to registries
    /// reached through ResourceAliasRegistry and RestDataService. Every string here is passed on
    /// exactly as written. Nothing in this class lowercases, trims or validates names, so a change
    /// in spelling or casing changes what reaches the consumers.
    /// </summary>
    internal class ModuleResourceProvider : SchemaResourceExporter {
        /// <summary>
        /// Chooses one of three hard-coded entry sets by comparing schemaName against "Financials",
        /// "Procurement" and "ProjectManagement" in that order. Each later comparison runs only
        /// when the earlier ones did not match, so an unmatched name costs three comparisons and
        /// then an exception. For example, "Procurement" fails the first test and passes the
        /// second, so the Procurement entries are added, then valueSets. How strictly a name must
        /// match, for instance in letter case, is decided by StringHelper.AreEqual.
        /// </summary>
        public override void SetSchemaName(string schemaName) {
            // A new map is created on every call, so entries from an earlier call are never merged
            // into the new table.
            IValueMap links = new IValueMap();
            // Links is replaced before the schema name is checked. If the name matches none of the
            // three schemas, the method throws after this point, so Links is left holding this
            // new, empty map and the previous table is no longer reachable through it.
            this.Links = links;
            // f holds the negated comparison, so !f is true when AreEqual reports a match. With
            // schemaName "Financials", AreEqual returns true, f becomes false, and the branch
            // below is taken. The same variable is reused for the two later comparisons.
            bool f = !StringHelper.AreEqual(schemaName, "Financials");
            if (!f) {
                // Each value starts with the key itself, followed by dot-separated child paths
                // under it, all joined by commas with no spaces. Here the three children sit one
                // level below autoInvoiceInterfaceLines, so the value has four items.
                this.Links.Add("autoInvoiceInterfaceLines", "autoInvoiceInterfaceLines,autoInvoiceInterfaceLines.autoInvoiceHeaderInformationDFF,autoInvoiceInterfaceLines.autoInvoiceInterfaceLineTransactionDFF,autoInvoiceInterfaceLines.autoInvoiceLineInformationDFF");
                // A value that repeats only the key lists no child paths. That form is used for
                // every resource in this method that has no nested children.
                this.Links.Add("bankAccountUserRules", "bankAccountUserRules");
                // Parents come before their children in this list. For example,
                // cashBankAccounts.bankAccountPaymentDocuments comes before
                // cashBankAccounts.bankAccountPaymentDocuments.bankAccountCheckbooks, and
                // bankAccountUses comes before its own child. The value has nine items, and the
                // deepest reaches three segments.
                this.Links.Add("cashBankAccounts", "cashBankAccounts,cashBankAccounts.cashBankAccountDFF,cashBankAccounts.cashBankAccountGlobalDFF,cashBankAccounts.bankAccountGrants,cashBankAccounts.bankAccountPaymentDocuments,cashBankAccounts.bankAccountPaymentDocuments.bankAccountCheckbooks,cashBankAccounts.bankAccountTransactionCreationRules,cashBankAccounts.bankAccountUses,cashBankAccounts.bankAccountUses.bankAccountPaymentDocumentCategories");
                this.Links.Add("cashBankBranches", "cashBankBranches");
                this.Links.Add("cashBanks", "cashBanks");
                this.Links.Add("billManagementUsers", "billManagementUsers");
                this.Links.Add("brazilianFiscalDocuments", "brazilianFiscalDocuments");
                this.Links.Add("budgetaryControlBudgetTransactions", "budgetaryControlBudgetTransactions");
                this.Links.Add("budgetaryControlResultsBudgetImpacts", "budgetaryControlResultsBudgetImpacts");
                this.Links.Add("budgetaryControlResultsBudgetTransactions", "budgetaryControlResultsBudgetTransactions");
                this.Links.Add("budgetaryControlResults", "budgetaryControlResults");
                this.Links.Add("cashBankAccountTransfers", "cashBankAccountTransfers");
                // A single child is written as one extra item, giving the two-item value
                // "cashPools,cashPools.cashPoolMembers".
                this.Links.Add("cashPools", "cashPools,cashPools.cashPoolMembers");
                this.Links.Add("collectionPromises", "collectionPromises,collectionPromises.collectionPromiseDFF");
                // All three child paths here are one level deep, so no intermediate path has to be
                // listed for them.
                this.Links.Add("collectionsDelinquencies", "collectionsDelinquencies,collectionsDelinquencies.strategyTemplateTasks,collectionsDelinquencies.strategyExecutionTasks,collectionsDelinquencies.strategyUserTasks");
                this.Links.Add("dataPointValues", "dataPointValues");
                this.Links.Add("creditAndCollectionsDataPoints", "creditAndCollectionsDataPoints");
                this.Links.Add("currencyRates", "currencyRates");
                this.Links.Add("dataSecurities", "dataSecurities");
                this.Links.Add("debitAuthorizations", "debitAuthorizations,debitAuthorizations.debitAuthorizationVersions");
                this.Links.Add("localizationDocumentSequenceDerivations", "localizationDocumentSequenceDerivations");
                // The path to assignmentDff is three segments deep, and its parent path
                // buyerInitiatedEarlyPaymentOffers.assignments is listed just before it.
                this.Links.Add("buyerInitiatedEarlyPaymentOffers", "buyerInitiatedEarlyPaymentOffers,buyerInitiatedEarlyPaymentOffers.assignments,buyerInitiatedEarlyPaymentOffers.assignments.assignmentDff");
                this.Links.Add("erpBusinessEvents", "erpBusinessEvents");
                this.Links.Add("erpintegrations", "erpintegrations");
                // Segment casing varies between entries, for example Attachments here and
                // attachments under invoices. No casing is normalised in this class, so each
                // segment goes out exactly as typed.
                this.Links.Add("expenseCashAdvances", "expenseCashAdvances,expenseCashAdvances.Attachments,expenseCashAdvances.CashAdvanceDff");
                this.Links.Add("expenseCreditCardTransactions", "expenseCreditCardTransactions");
                this.Links.Add("expenseDelegations", "expenseDelegations");
                this.Links.Add("expenseDistributions", "expenseDistributions,expenseDistributions.PJCDFF");
                this.Links.Add("expensePerDiemCalculations", "expensePerDiemCalculations");
                this.Links.Add("expensePreferences", "expensePreferences");
                // Sixteen items. The nine child paths under expenseReports.Expense are the same
                // nine that follow expenses in the expenses entry below. The two strings are
                // separate literals, so editing one does not change the other.
                this.Links.Add("expenseReports", "expenseReports,expenseReports.Attachments,expenseReports.expenseNotes,expenseReports.processingDetails,expenseReports.ExpenseReportDff,expenseReports.ExpensePayment,expenseReports.Expense,expenseReports.Expense.Attachments,expenseReports.Expense.duplicateExpenses,expenseReports.Expense.ExpenseAttendee,expenseReports.Expense.ExpenseDff,expenseReports.Expense.ExpenseDistribution,expenseReports.Expense.ExpenseDistribution.PJCDFF,expenseReports.Expense.expenseErrors,expenseReports.Expense.ExpenseItemization,expenseReports.Expense.matchedExpenses");
                this.Links.Add("expenseTravelItineraries", "expenseTravelItineraries,expenseTravelItineraries.itineraryReservations,expenseTravelItineraries.itineraryReservations.reservationItems");
                // Ten items, whose children match the subtree listed under expenseReports.Expense
                // above. EndCatalog registers a route for expenses, but none for
                // expenseReports.Expense.
                this.Links.Add("expenses", "expenses,expenses.Attachments,expenses.duplicateExpenses,expenses.ExpenseAttendee,expenses.ExpenseDff,expenses.ExpenseDistribution,expenses.ExpenseDistribution.PJCDFF,expenses.expenseErrors,expenses.ExpenseItemization,expenses.matchedExpenses");
                this.Links.Add("externalBankAccounts", "externalBankAccounts,externalBankAccounts.accountOwners");
                this.Links.Add("cashExternalTransactions", "cashExternalTransactions,cashExternalTransactions.attachments,cashExternalTransactions.cashExternalTransactionDFF");
                this.Links.Add("paymentsExternalPayees", "paymentsExternalPayees,paymentsExternalPayees.externalPartyPaymentMethods");
                this.Links.Add("fedAccountSymbols", "fedAccountSymbols,fedAccountSymbols.fedAccountSymbolDFF");
                this.Links.Add("fedAgencyLocationCodes", "fedAgencyLocationCodes,fedAgencyLocationCodes.fedAgencyLocationCodeDFF");
                this.Links.Add("fedBudgetExecutionControls", "fedBudgetExecutionControls,fedBudgetExecutionControls.fedBudgetControlSegments");
                // The DFF under fedBudgetTransactionTypeAccounts is three segments deep. The
                // sibling fedBudgetTransactionTypeDFF is listed after that deeper branch, so items
                // are not strictly sorted by depth.
                this.Links.Add("fedBudgetTransactionTypes", "fedBudgetTransactionTypes,fedBudgetTransactionTypes.fedBudgetTransactionTypeAccounts,fedBudgetTransactionTypes.fedBudgetTransactionTypeAccounts.fedBudgetTransactionAccountDFF,fedBudgetTransactionTypes.fedBudgetTransactionTypeDFF");
                this.Links.Add("fedBusinessEventTypeCodes", "fedBusinessEventTypeCodes,fedBusinessEventTypeCodes.fedBusinessEventTypeCodeDFF");
                this.Links.Add("fedFundAttributes", "fedFundAttributes,fedFundAttributes.fedFundAttributeDFF");
                this.Links.Add("fedGroups", "fedGroups,fedGroups.fedGroupBudgetLevels");
                this.Links.Add("fedLedgerOptions", "fedLedgerOptions,fedLedgerOptions.fedLedgerOptionBudgetLevels,fedLedgerOptions.fedLedgerOptionDFF");
                this.Links.Add("fedPaymentFormatMappings", "fedPaymentFormatMappings,fedPaymentFormatMappings.fedPaymentFormatMappingDFF");
                this.Links.Add("fedSetupOptions", "fedSetupOptions,fedSetupOptions.fedSetupOptionDFF");
                // This is another three-segment path, under fedTASBusinessEventTypeCodes, listed
                // before the shallower fedTreasuryAccountSymbolDFF.
                this.Links.Add("fedTreasuryAccountSymbols", "fedTreasuryAccountSymbols,fedTreasuryAccountSymbols.fedTASBusinessEventTypeCodes,fedTreasuryAccountSymbols.fedTASBusinessEventTypeCodes.fedTASBusinessEventTypeCodeDFF,fedTreasuryAccountSymbols.fedTreasuryAccountSymbolDFF");
                this.Links.Add("fedTreasuryConfirmationSchedules", "fedTreasuryConfirmationSchedules,fedTreasuryConfirmationSchedules.fedTreasuryCheckRanges");
                this.Links.Add("fedTreasuryOffsetAmounts", "fedTreasuryOffsetAmounts");
                this.Links.Add("fedUSSGLAccounts", "fedUSSGLAccounts,fedUSSGLAccounts.fedUSSGLAccountDFF");
                this.Links.Add("payablesIncomeTaxTypes", "payablesIncomeTaxTypes");
                this.Links.Add("instrumentAssignments", "instrumentAssignments");
                this.Links.Add("interimDocumentsPayables", "interimDocumentsPayables");
                this.Links.Add("invoiceApprovalsAndNotificationsHistory", "invoiceApprovalsAndNotificationsHistory");
                this.Links.Add("invoiceHolds", "invoiceHolds,invoiceHolds.invoiceHoldDff");
                this.Links.Add("payablesInvoiceTolerances", "payablesInvoiceTolerances");
                // Seventeen items, reaching four segments at invoiceLines.invoiceDistributions and
                // its three children. EndCatalog adds routes keyed invoices, invoicesinvoicedff,
                // invoicesinvoiceinstallments, invoicesinvoicelines and
                // invoicesinvoicelinesinvoicedistributions. Each of those keys is a lowercased,
                // concatenated path that appears in this value.
                this.Links.Add("invoices", "invoices,invoices.appliedPrepayments,invoices.attachments,invoices.availablePrepayments,invoices.invoiceInstallments,invoices.invoiceInstallments.invoiceInstallmentDff,invoices.invoiceInstallments.invoiceInstallmentGdf,invoices.invoiceLines,invoices.invoiceLines.invoiceDistributions,invoices.invoiceLines.invoiceDistributions.invoiceDistributionDff,invoices.invoiceLines.invoiceDistributions.invoiceDistributionGdf,invoices.invoiceLines.invoiceDistributions.invoiceDistributionProjectDff,invoices.invoiceLines.invoiceLineDff,invoices.invoiceLines.invoiceLineProjectDff,invoices.invoiceLines.invoiceLineGdf,invoices.invoiceDff,invoices.invoiceGdf");
                this.Links.Add("jointVentureAccountSets", "jointVentureAccountSets,jointVentureAccountSets.filterSets,jointVentureAccountSets.filterSets.filters");
                this.Links.Add("jointVentureAccountingHeaders", "jointVentureAccountingHeaders,jointVentureAccountingHeaders.distributions,jointVentureAccountingHeaders.operationalMeasures");
                this.Links.Add("jointVentureApprovalCounts", "jointVentureApprovalCounts");
                this.Links.Add("jointVentureGLDistributionTotals", "jointVentureGLDistributionTotals");
                // This entry and jointVentureSLADistributions below list the same two children,
                // Account and partnerOffsetAccount, in separate literals.
                this.Links.Add("jointVentureGLDistributions", "jointVentureGLDistributions,jointVentureGLDistributions.Account,jointVentureGLDistributions.partnerOffsetAccount");
                this.Links.Add("jointVentureGLTransactionTotals", "jointVentureGLTransactionTotals");
                // This entry and jointVentureSLATransactions below share the same three child
                // names.
                this.Links.Add("jointVentureGLTransactions", "jointVentureGLTransactions,jointVentureGLTransactions.transactionAccount,jointVentureGLTransactions.transactionChanges,jointVentureGLTransactions.transactionDFF");
                this.Links.Add("jointVentureInvoicingPartners", "jointVentureInvoicingPartners,jointVentureInvoicingPartners.invoicingPartnerDFF");
                this.Links.Add("jointVentureMeasureTypes", "jointVentureMeasureTypes");
                this.Links.Add("jointVentureOperationalMeasures", "jointVentureOperationalMeasures,jointVentureOperationalMeasures.operationalMeasureDFF");
                this.Links.Add("jointVentureOperationalStates", "jointVentureOperationalStates,jointVentureOperationalStates.operationalStateDFF");
                this.Links.Add("jointVentureOptions", "jointVentureOptions,jointVentureOptions.optionsDFF");
                this.Links.Add("jointVentureOverheadDistributions", "jointVentureOverheadDistributions");
                this.Links.Add("jointVentureOverheadMethods", "jointVentureOverheadMethods,jointVentureOverheadMethods.overheadMethodDFF");
                this.Links.Add("jointVentureOverheadTransactions", "jointVentureOverheadTransactions,jointVentureOverheadTransactions.transactionChanges");
                this.Links.Add("jointVentureContributions", "jointVentureContributions,jointVentureContributions.attachments,jointVentureContributions.contributionDFF,jointVentureContributions.contributionReferences");
                this.Links.Add("jointVentureSourceTransactions", "jointVentureSourceTransactions,jointVentureSourceTransactions.sourceTransactionDFF");
                this.Links.Add("jointVentureStatusCounts", "jointVentureStatusCounts");
                this.Links.Add("jointVentureSLADistributionTotals", "jointVentureSLADistributionTotals");
                this.Links.Add("jointVentureSLATransactionTotals", "jointVentureSLATransactionTotals");
                this.Links.Add("jointVentureSLADistributions", "jointVentureSLADistributions,jointVentureSLADistributions.Account,jointVentureSLADistributions.partnerOffsetAccount");
                this.Links.Add("jointVentureSLATransactions", "jointVentureSLATransactions,jointVentureSLATransactions.transactionAccount,jointVentureSLATransactions.transactionChanges,jointVentureSLATransactions.transactionDFF");
                // Seventeen items with several three-segment paths, for example under
                // ownershipDefinitions.ownershipPercentages. In each case the parent path is
                // listed before the deeper one.
                this.Links.Add("jointVentures", "jointVentures,jointVentures.attachments,jointVentures.jointVentureCostCenters,jointVentures.jointVentureCostCenters.costCenterDFF,jointVentures.jointVentureCostCenters.distributableValueSets,jointVentures.distributableProjectRules,jointVentures.distributableProjectRules.distributableProjectDFF,jointVentures.jointVentureDFF,jointVentures.messages,jointVentures.ownershipDefinitions,jointVentures.ownershipDefinitions.attachments,jointVentures.ownershipDefinitions.ownershipDefinitionDFF,jointVentures.ownershipDefinitions.ownershipPercentages,jointVentures.ownershipDefinitions.ownershipPercentages.ownershipPercentageDFF,jointVentures.stakeholders,jointVentures.stakeholders.attachments,jointVentures.stakeholders.stakeholderDFF");
                // The deepest paths are four segments, under
                // journalBatches.journalHeaders.journalLines. Both journalBatches.journalHeaders
                // and journalBatches.journalHeaders.journalLines appear as their own items before
                // them.
                this.Links.Add("journalBatches", "journalBatches,journalBatches.journalActionLogs,journalBatches.batchAttachment,journalBatches.journalBatchDFF,journalBatches.journalErrors,journalBatches.journalHeaders,journalBatches.journalHeaders.journalAttachment,journalBatches.journalHeaders.journalDFF,journalBatches.journalHeaders.journalGDF,journalBatches.journalHeaders.journalLines,journalBatches.journalHeaders.journalLines.capturedInformationDFF,journalBatches.journalHeaders.journalLines.journalLineDFF,journalBatches.journalHeaders.journalLines.journalLineGDF");
                this.Links.Add("ledgerBalances", "ledgerBalances");
                this.Links.Add("nettingAgreements", "nettingAgreements,nettingAgreements.nettingCustomerTradingPartners,nettingAgreements.nettingPayGroups,nettingAgreements.nettingPayablesInvoiceTypes,nettingAgreements.nettingReceivablesTransactionTypes,nettingAgreements.nettingSupplierTradingPartners");
                this.Links.Add("partyFiscalClassifications", "partyFiscalClassifications,partyFiscalClassifications.fiscalClassificationTypeTaxRegimeAssociations");
                this.Links.Add("partyTaxProfiles", "partyTaxProfiles");
                this.Links.Add("payablesAndProcurementOptions", "payablesAndProcurementOptions");
                this.Links.Add("payablesCalendarTypes", "payablesCalendarTypes,payablesCalendarTypes.payablesCalendarPeriods");
                this.Links.Add("payablesDistributionSets", "payablesDistributionSets,payablesDistributionSets.payablesDistributionSetsLines");
                this.Links.Add("payablesIncomeTaxRegions", "payablesIncomeTaxRegions");
                this.Links.Add("payablesInvoiceHolds", "payablesInvoiceHolds");
                this.Links.Add("payablesOptions", "payablesOptions");
                // relatedInvoices.relatedInvoiceGdf is the only path here deeper than one level.
                this.Links.Add("payablesPayments", "payablesPayments,payablesPayments.paymentDff,payablesPayments.paymentGdf,payablesPayments.relatedInvoices,payablesPayments.relatedInvoices.relatedInvoiceGdf");
                this.Links.Add("payeeBankAccountsLOV", "payeeBankAccountsLOV");
                this.Links.Add("paymentProcessRequests", "paymentProcessRequests");
                this.Links.Add("payablesPaymentTerms", "payablesPaymentTerms,payablesPaymentTerms.payablesPaymentTermsLines,payablesPaymentTerms.payablesPaymentTermsSets,payablesPaymentTerms.payablesPaymentTermsTranslations");
                this.Links.Add("receiptMethodAssignments", "receiptMethodAssignments");
                this.Links.Add("receivablesAdjustments", "receivablesAdjustments,receivablesAdjustments.receivablesAdjustmentDFF");
                // Fourteen items. EndCatalog registers a route for receivablesCreditMemos itself
                // and, in the two-argument form, one for its attachments child.
                this.Links.Add("receivablesCreditMemos", "receivablesCreditMemos,receivablesCreditMemos.attachments,receivablesCreditMemos.notes,receivablesCreditMemos.receivablesCreditMemoDFF,receivablesCreditMemos.receivablesCreditMemoDistributions,receivablesCreditMemos.receivablesCreditMemoDistributions.receivablesCreditMemoDistributionDFF,receivablesCreditMemos.receivablesCreditMemoGdf,receivablesCreditMemos.receivablesCreditMemoLines,receivablesCreditMemos.receivablesCreditMemoLines.attachments,receivablesCreditMemos.receivablesCreditMemoLines.receivablesCreditMemoLineDFF,receivablesCreditMemos.receivablesCreditMemoLines.receivablesCreditMemoLineGdf,receivablesCreditMemos.receivablesCreditMemoLines.receivablesCreditMemoLineTaxLines,receivablesCreditMemos.receivablesCreditMemoLines.receivablesCreditMemoLineTransactionDFF,receivablesCreditMemos.receivablesCreditMemoTransactionDFF");
                // This entry and the site-level entry on the next line have the same nine child
                // paths in the same order, in separate literals.
                this.Links.Add("receivablesCustomerAccountActivities", "receivablesCustomerAccountActivities,receivablesCustomerAccountActivities.creditMemoApplications,receivablesCustomerAccountActivities.creditMemoApplications.creditMemoApplicationDFF,receivablesCustomerAccountActivities.creditMemos,receivablesCustomerAccountActivities.standardReceiptApplications,receivablesCustomerAccountActivities.standardReceiptApplications.standardReceiptApplicationDFF,receivablesCustomerAccountActivities.standardReceipts,receivablesCustomerAccountActivities.transactionAdjustments,receivablesCustomerAccountActivities.transactionPaymentSchedules,receivablesCustomerAccountActivities.transactionsPaidByOtherCustomers");
                this.Links.Add("receivablesCustomerAccountSiteActivities", "receivablesCustomerAccountSiteActivities,receivablesCustomerAccountSiteActivities.creditMemoApplications,receivablesCustomerAccountSiteActivities.creditMemoApplications.creditMemoApplicationDFF,receivablesCustomerAccountSiteActivities.creditMemos,receivablesCustomerAccountSiteActivities.standardReceiptApplications,receivablesCustomerAccountSiteActivities.standardReceiptApplications.standardReceiptApplicationDFF,receivablesCustomerAccountSiteActivities.standardReceipts,receivablesCustomerAccountSiteActivities.transactionAdjustments,receivablesCustomerAccountSiteActivities.transactionPaymentSchedules,receivablesCustomerAccountSiteActivities.transactionsPaidByOtherCustomers");
                // Seventeen items. EndCatalog registers the top-level receivablesInvoices route
                // plus routes for its attachments and notes children. notes is listed near the end
                // of this value, after the receivablesInvoiceLines branch.
                this.Links.Add("receivablesInvoices", "receivablesInvoices,receivablesInvoices.attachments,receivablesInvoices.receivablesInvoiceDFF,receivablesInvoices.receivablesInvoiceDistributions,receivablesInvoices.receivablesInvoiceDistributions.receivablesInvoiceDistributionDFF,receivablesInvoices.receivablesInvoiceGdf,receivablesInvoices.receivablesInvoiceInstallments,receivablesInvoices.receivablesInvoiceInstallments.receivablesInvoiceInstallmentGDF,receivablesInvoices.receivablesInvoiceInstallments.receivablesInvoiceInstallmentNotes,receivablesInvoices.receivablesInvoiceLines,receivablesInvoices.receivablesInvoiceLines.attachments,receivablesInvoices.receivablesInvoiceLines.receivablesInvoiceLineDFF,receivablesInvoices.receivablesInvoiceLines.receivablesInvoiceLineGdf,receivablesInvoices.receivablesInvoiceLines.receivablesInvoiceLineTaxLines,receivablesInvoices.receivablesInvoiceLines.receivablesInvoiceLineTransactionDFF,receivablesInvoices.notes,receivablesInvoices.receivablesInvoiceTransactionDFF");
                // The last item skips a level: sourceDocuments.sourceDocumentLines is not listed
                // before sourceDocuments.sourceDocumentLines.sourceDocumentSubLines. BeginCatalog
                // registers an alias keyed by the lowercased path down to sourceDocuments, and its
                // value continues one segment further to sourceDocumentLines.
                this.Links.Add("revenueContracts", "revenueContracts,revenueContracts.performanceObligations,revenueContracts.performanceObligations.performanceObligationSeries,revenueContracts.performanceObligations.promisedDetails,revenueContracts.performanceObligations.promisedDetails.satisfactionEvents,revenueContracts.performanceObligations.promisedDetails.sourceDocuments,revenueContracts.performanceObligations.promisedDetails.sourceDocuments.sourceDocumentLines.sourceDocumentSubLines");
                this.Links.Add("salespersonReferenceAccounts", "salespersonReferenceAccounts");
                // EndCatalog registers a route for standardReceipts and one for its attachments
                // child. Both names appear in this value.
                this.Links.Add("standardReceipts", "standardReceipts,standardReceipts.attachments,standardReceipts.remittanceReferences,standardReceipts.standardReceiptDFF,standardReceipts.standardReceiptGdf");
                this.Links.Add("taxAuthorityProfiles", "taxAuthorityProfiles");
                this.Links.Add("taxExemptions", "taxExemptions");
                this.Links.Add("taxProductCategories", "taxProductCategories");
                // taxRegistrations has no children here, and EndCatalog gives it a top-level route
                // with RegistrationId as its key field.
                this.Links.Add("taxRegistrations", "taxRegistrations");
                this.Links.Add("payablesTaxReportingEntities", "payablesTaxReportingEntities,payablesTaxReportingEntities.payablesTaxReportingEntityLine");
                this.Links.Add("taxTransactionBusinessCategories", "taxTransactionBusinessCategories");
                this.Links.Add("taxPayerIdentifiers", "taxPayerIdentifiers");
                this.Links.Add("thirdPartyFiscalClassifications", "thirdPartyFiscalClassifications");
                this.Links.Add("thirdPartySiteFiscalClassifications", "thirdPartySiteFiscalClassifications");
                this.Links.Add("thirdPartySiteTaxReportingCodeAssociations", "thirdPartySiteTaxReportingCodeAssociations");
                this.Links.Add("thirdPartyTaxReportingCodeAssociations", "thirdPartyTaxReportingCodeAssociations");
                this.Links.Add("transactionTaxLines", "transactionTaxLines");
                this.Links.Add("withholdingTaxLines", "withholdingTaxLines");
                // From here on, most Financials entries map a name to itself only, so they add no
                // child paths.
                this.Links.Add("accountCombinationsLOV", "accountCombinationsLOV");
                this.Links.Add("accountCombinationsShorthandAliasesLOV", "accountCombinationsShorthandAliasesLOV");
                this.Links.Add("accountingCalendarsLOV", "accountingCalendarsLOV");
                this.Links.Add("accountingPeriodStatusLOV", "accountingPeriodStatusLOV");
                this.Links.Add("accountingPeriodsLOV", "accountingPeriodsLOV");
                this.Links.Add("fixedAssetBooksLOV", "fixedAssetBooksLOV");
                this.Links.Add("cashBankAccountsLOV", "cashBankAccountsLOV");
                this.Links.Add("cashBankBranchesLOV", "cashBankBranchesLOV");
                this.Links.Add("bankCollectionBusinessUnitsLOV", "bankCollectionBusinessUnitsLOV");
                this.Links.Add("cashBanksLOV", "cashBanksLOV");
                this.Links.Add("payablesCalendarTypesLOV", "payablesCalendarTypesLOV");
                this.Links.Add("chartOfAccountsLOV", "chartOfAccountsLOV");
                this.Links.Add("controlBudgetPeriodsLOV", "controlBudgetPeriodsLOV");
                this.Links.Add("controlBudgetsLOV", "controlBudgetsLOV");
                this.Links.Add("currencyConversionTypesLOV", "currencyConversionTypesLOV");
                this.Links.Add("customerAccountSitesLOV", "customerAccountSitesLOV");
                this.Links.Add("dataAccessSetLedgersLOV", "dataAccessSetLedgersLOV");
                this.Links.Add("dataAccessSetsLOV", "dataAccessSetsLOV");
                this.Links.Add("payablesDistributionSetsLOV", "payablesDistributionSetsLOV");
                this.Links.Add("documentFiscalClassificationsLOV", "documentFiscalClassificationsLOV");
                this.Links.Add("encumbranceTypesLOV", "encumbranceTypesLOV");
                // Each of these policy entries has exactly one child path, which follows the
                // parent name with a Lines suffix, as in expenseAccommodationsPolicyLines.
                this.Links.Add("expenseAccommodationsPolicies", "expenseAccommodationsPolicies,expenseAccommodationsPolicies.expenseAccommodationsPolicyLines");
                this.Links.Add("expenseAirfarePolicies", "expenseAirfarePolicies,expenseAirfarePolicies.expenseAirfarePolicyLines");
                this.Links.Add("expenseOrganizationSettings", "expenseOrganizationSettings");
                this.Links.Add("expenseConversionRateOptions", "expenseConversionRateOptions,expenseConversionRateOptions.conversionRateTolerances");
                this.Links.Add("expenseDffContexts", "expenseDffContexts");
                this.Links.Add("expenseDffSegments", "expenseDffSegments");
                this.Links.Add("expenseEntertainmentPolicies", "expenseEntertainmentPolicies,expenseEntertainmentPolicies.expenseEntertainmentPolicyLines");
                this.Links.Add("expenseLocations", "expenseLocations");
                this.Links.Add("expenseMealsPolicies", "expenseMealsPolicies,expenseMealsPolicies.expenseMealsPolicyLines");
                this.Links.Add("expenseMileagePolicies", "expenseMileagePolicies,expenseMileagePolicies.expenseMileagePolicyLines");
                this.Links.Add("expenseMiscPolicies", "expenseMiscPolicies,expenseMiscPolicies.expenseMiscPolicyLines");
                // This is the one policy entry with two children rather than one.
                this.Links.Add("expensePerDiemPolicies", "expensePerDiemPolicies,expensePerDiemPolicies.expensePerDiemPolLines,expensePerDiemPolicies.expensePerDiemPolValues");
                this.Links.Add("expensePersons", "expensePersons");
                this.Links.Add("expensePreferredTypes", "expensePreferredTypes");
                this.Links.Add("expenseProfileAttributes", "expenseProfileAttributes");
                this.Links.Add("expenseSetupOptions", "expenseSetupOptions");
                // The three children under expenseTemplates.expenseTypes are the same three that
                // follow expenseTypes on the next line. mobileExpenseTypes is listed last, after
                // that deeper branch.
                this.Links.Add("expenseTemplates", "expenseTemplates,expenseTemplates.expenseTypes,expenseTemplates.expenseTypes.itemizedExpenseTypes,expenseTemplates.expenseTypes.preferredAgencyLists,expenseTemplates.expenseTypes.preferredMerchantLists,expenseTemplates.mobileExpenseTypes");
                this.Links.Add("expenseTypes", "expenseTypes,expenseTypes.itemizedExpenseTypes,expenseTypes.preferredAgencyLists,expenseTypes.preferredMerchantLists");
                this.Links.Add("fedAccountSymbolsLOV", "fedAccountSymbolsLOV");
                this.Links.Add("fedBETCAdjustmentsLOV", "fedBETCAdjustmentsLOV");
                this.Links.Add("fedBusinessEventTypeCodesLOV", "fedBusinessEventTypeCodesLOV");
                this.Links.Add("fedClosingSegmentsLOV", "fedClosingSegmentsLOV");
                this.Links.Add("fedGroupBudgetLevelsLOV", "fedGroupBudgetLevelsLOV");
                this.Links.Add("fedGroupsLOV", "fedGroupsLOV");
                this.Links.Add("fedNaturalAccountValueSetsLOV", "fedNaturalAccountValueSetsLOV");
                this.Links.Add("fedPartialSegmentsLOV", "fedPartialSegmentsLOV");
                this.Links.Add("fedTASBusinessEventTypeCodesLOV", "fedTASBusinessEventTypeCodesLOV");
                this.Links.Add("fedTreasuryAccountSymbolsLOV", "fedTreasuryAccountSymbolsLOV");
                this.Links.Add("fedUSSGLTreesLOV", "fedUSSGLTreesLOV");
                this.Links.Add("finBusinessUnitsLOV", "finBusinessUnitsLOV");
                this.Links.Add("fiscalDocumentBusinessUnitsLOV", "fiscalDocumentBusinessUnitsLOV");
                this.Links.Add("payablesIncomeTaxRegionsLOV", "payablesIncomeTaxRegionsLOV");
                this.Links.Add("payablesIncomeTaxTypesLOV", "payablesIncomeTaxTypesLOV");
                this.Links.Add("inputTaxClassificationsLOV", "inputTaxClassificationsLOV");
                this.Links.Add("intercompanyOrganizationsLOV", "intercompanyOrganizationsLOV");
                this.Links.Add("intercompanyTransactionTypesLOV", "intercompanyTransactionTypesLOV");
                this.Links.Add("payablesInvoiceHoldsLOV", "payablesInvoiceHoldsLOV");
                this.Links.Add("payablesInvoiceTolerancesLOV", "payablesInvoiceTolerancesLOV");
                this.Links.Add("jointVentureInvoicingPartnersLOV", "jointVentureInvoicingPartnersLOV");
                this.Links.Add("jointVentureSLADateReferencesLOV", "jointVentureSLADateReferencesLOV");
                this.Links.Add("jointVentureSLASupportingReferencesLOV", "jointVentureSLASupportingReferencesLOV");
                this.Links.Add("jointVentureStakeholdersLOV", "jointVentureStakeholdersLOV");
                this.Links.Add("journalCategoriesLOV", "journalCategoriesLOV");
                this.Links.Add("journalSourcesLOV", "journalSourcesLOV");
                this.Links.Add("ledgersLOV", "ledgersLOV");
                this.Links.Add("legalEntitiesLOV", "legalEntitiesLOV");
                this.Links.Add("legalJurisdictionsLOV", "legalJurisdictionsLOV");
                this.Links.Add("legalReportingUnitsLOV", "legalReportingUnitsLOV");
                this.Links.Add("nettingLegalEntitiesLOV", "nettingLegalEntitiesLOV");
                this.Links.Add("outputTaxClassificationsLOV", "outputTaxClassificationsLOV");
                this.Links.Add("ownershipDefinitionNamesLOV", "ownershipDefinitionNamesLOV");
                this.Links.Add("paymentCodesLOV", "paymentCodesLOV");
                this.Links.Add("disbursementPaymentMethodsLOV", "disbursementPaymentMethodsLOV");
                this.Links.Add("paymentProcessProfilesLOV", "paymentProcessProfilesLOV");
                this.Links.Add("payablesPaymentTermsLOV", "payablesPaymentTermsLOV");
                this.Links.Add("preferredCurrenciesLOV", "preferredCurrenciesLOV");
                this.Links.Add("productFiscalClassificationsLOV", "productFiscalClassificationsLOV");
                this.Links.Add("productTypesLOV", "productTypesLOV");
                this.Links.Add("purchaseToPayLegalEntitiesLOV", "purchaseToPayLegalEntitiesLOV");
                // receiptMethods carries one DFF child, while receiptMethodAssignments earlier has
                // none. They are separate keys.
                this.Links.Add("receiptMethods", "receiptMethods,receiptMethods.receiptMethodDFF");
                this.Links.Add("receivablesBusinessUnitsLOV", "receivablesBusinessUnitsLOV");
                this.Links.Add("memoLinesLOV", "memoLinesLOV");
                this.Links.Add("paymentTermsLOV", "paymentTermsLOV");
                this.Links.Add("transactionSourcesLOV", "transactionSourcesLOV");
                this.Links.Add("transactionTypesLOV", "transactionTypesLOV");
                this.Links.Add("taxClassifications", "taxClassifications");
                this.Links.Add("taxIntendedUses", "taxIntendedUses");
                this.Links.Add("taxIntendedUsesLOV", "taxIntendedUsesLOV");
                this.Links.Add("taxRatesLOV", "taxRatesLOV");
                this.Links.Add("taxRegimesLOV", "taxRegimesLOV");
                this.Links.Add("payablesTaxReportingEntitiesLOV", "payablesTaxReportingEntitiesLOV");
                this.Links.Add("withholdingTaxGroupsLOV", "withholdingTaxGroupsLOV");
                // This is the last Financials-only entry. Control then skips the other branches
                // and reaches the shared valueSets entry at the end of the method.
                this.Links.Add("workflowUsers", "workflowUsers");
            }
            else {
                // The second test runs only when the name did not match "Financials". A match with
                // "Procurement" sets f to false and selects the branch below.
                f = !StringHelper.AreEqual(schemaName, "Procurement");
                if (!f) {
                    // First entry of the Procurement set. None of the Financials entries are added
                    // to the same map.
                    this.Links.Add("supplierRegistrationAddressGeographies", "supplierRegistrationAddressGeographies");
                    // Child segments such as DFF are written in capitals here. EndCatalog
                    // registers routes keyed approvedsupplierlistsourcedocuments and
                    // approvedsupplierlistsourcedocumentsdff, which match this root and its DFF
                    // child.
                    this.Links.Add("approvedSupplierListSourceDocuments", "approvedSupplierListSourceDocuments,approvedSupplierListSourceDocuments.DFF");
                    this.Links.Add("browsingCategories", "browsingCategories");
                    this.Links.Add("catalogCategoryHierarchyNodes", "catalogCategoryHierarchyNodes");
                    this.Links.Add("complianceChecklistTemplates", "complianceChecklistTemplates");
                    this.Links.Add("complianceChecklists", "complianceChecklists");
                    this.Links.Add("contentZones", "contentZones,contentZones.catalogAssignments,contentZones.publicShoppingListAssignments,contentZones.securityAssignments,contentZones.smartFormAssignments");
                    // Fourteen items. lines.schedules.distributions is the deepest path here, and
                    // BeginCatalog's draftpurchaseorderslinesschedulesdistributions alias adds
                    // three paths below it. Compared with purchaseOrders, this value also lists
                    // specialHandlingDFF and summaryAttributes.
                    this.Links.Add("draftPurchaseOrders", "draftPurchaseOrders,draftPurchaseOrders.attachments,draftPurchaseOrders.DFF,draftPurchaseOrders.lines,draftPurchaseOrders.lines.attachments,draftPurchaseOrders.lines.DFF,draftPurchaseOrders.lines.schedules,draftPurchaseOrders.lines.schedules.attachments,draftPurchaseOrders.lines.schedules.distributions,draftPurchaseOrders.lines.schedules.DFF,draftPurchaseOrders.lines.schedules.globalDFFs,draftPurchaseOrders.specialHandlingDFF,draftPurchaseOrders.summaryAttributes,draftPurchaseOrders.globalDFFs");
                    // Twelve items, identical in child names and order to
                    // supplierNegotiationResponses further down. Each has its own BeginCatalog
                    // alias, adding attachments under sections.requirements.responseValues.
                    this.Links.Add("draftSupplierNegotiationResponses", "draftSupplierNegotiationResponses,draftSupplierNegotiationResponses.attachments,draftSupplierNegotiationResponses.lines,draftSupplierNegotiationResponses.lines.attachments,draftSupplierNegotiationResponses.lines.costFactors,draftSupplierNegotiationResponses.lines.lineAttributeGroups,draftSupplierNegotiationResponses.lines.lineAttributeGroups.lineAttributes,draftSupplierNegotiationResponses.lines.priceBreaks,draftSupplierNegotiationResponses.lines.priceTiers,draftSupplierNegotiationResponses.sections,draftSupplierNegotiationResponses.sections.requirements,draftSupplierNegotiationResponses.sections.requirements.attachments,draftSupplierNegotiationResponses.sections.requirements.responseValues");
                    this.Links.Add("externalPurchasePrices", "externalPurchasePrices");
                    this.Links.Add("externalPurchasePricesLines", "externalPurchasePricesLines");
                    this.Links.Add("externalPurchasePricesAgreementExceptions", "externalPurchasePricesAgreementExceptions");
                    // requisitioningBusinessUnits is the only child among the
                    // externalPurchasePrices entries. The others map to themselves.
                    this.Links.Add("externalPurchasePricesBusinessUnits", "externalPurchasePricesBusinessUnits,externalPurchasePricesBusinessUnits.requisitioningBusinessUnits");
                    this.Links.Add("externalPurchasePricesPurchasingCategories", "externalPurchasePricesPurchasingCategories");
                    this.Links.Add("externalPurchasePricesChangeOrderExceptions", "externalPurchasePricesChangeOrderExceptions");
                    this.Links.Add("externalPurchasePricesChangeOrders", "externalPurchasePricesChangeOrders,externalPurchasePricesChangeOrders.lines");
                    this.Links.Add("externalPurchasePricesImportExceptions", "externalPurchasePricesImportExceptions");
                    this.Links.Add("externalPurchasePricesLists", "externalPurchasePricesLists");
                    this.Links.Add("externalPurchasePricesManufacturers", "externalPurchasePricesManufacturers");
                    this.Links.Add("externalPurchasePricesSelectionCriteria", "externalPurchasePricesSelectionCriteria");
                    this.Links.Add("externalPurchasePricesSupplierSites", "externalPurchasePricesSupplierSites");
                    this.Links.Add("externalPurchasePricesUnitOfMeasures", "externalPurchasePricesUnitOfMeasures");
                    this.Links.Add("massReplacementExceptions", "massReplacementExceptions");
                    // massReplacementPODetails sits three segments down, and
                    // massReplacementHeaders.massReplacementLines is listed just before it.
                    this.Links.Add("massReplacementHeaders", "massReplacementHeaders,massReplacementHeaders.massReplacementGroupedOrgs,massReplacementHeaders.massReplacementLines,massReplacementHeaders.massReplacementLines.massReplacementPODetails");
                    this.Links.Add("massReplacementInvExceptions", "massReplacementInvExceptions");
                    this.Links.Add("massReplacementOrgs", "massReplacementOrgs");
                    this.Links.Add("massReplacementPrimaryItemsLOV", "massReplacementPrimaryItemsLOV");
                    this.Links.Add("massReplacementPrimaryMPNsLOV", "massReplacementPrimaryMPNsLOV");
                    this.Links.Add("massReplacementPurchaseOrders", "massReplacementPurchaseOrders,massReplacementPurchaseOrders.itemReplacementPODistributions");
                    this.Links.Add("massReplacementSourceDocumentsLOV", "massReplacementSourceDocumentsLOV");
                    this.Links.Add("massReplacementSubstituteItemsLOV", "massReplacementSubstituteItemsLOV");
                    this.Links.Add("massReplacementSubstituteMPNsLOV", "massReplacementSubstituteMPNsLOV");
                    this.Links.Add("personalShoppingLists", "personalShoppingLists,personalShoppingLists.lines");
                    this.Links.Add("procurementAgents", "procurementAgents");
                    this.Links.Add("procurementApprovedSupplierListEntries", "procurementApprovedSupplierListEntries,procurementApprovedSupplierListEntries.DFF");
                    this.Links.Add("publicShoppingListLines", "publicShoppingListLines");
                    this.Links.Add("publicShoppingLists", "publicShoppingLists");
                    this.Links.Add("punchoutConnections", "punchoutConnections");
                    // Both itemAttributes and translationItemAttributes are children of lines.
                    // lines comes before them, with businessUnitAccess ahead of that.
                    this.Links.Add("purchaseAgreementImportRequests", "purchaseAgreementImportRequests,purchaseAgreementImportRequests.businessUnitAccess,purchaseAgreementImportRequests.lines,purchaseAgreementImportRequests.lines.itemAttributes,purchaseAgreementImportRequests.lines.priceBreaks,purchaseAgreementImportRequests.lines.translationItemAttributes");
                    this.Links.Add("purchaseAgreementLines", "purchaseAgreementLines,purchaseAgreementLines.itemAttributes,purchaseAgreementLines.priceBreaks");
                    // The lines children, itemAttributes and priceBreaks, are the same two that
                    // purchaseAgreementLines lists on the previous line, in separate literals.
                    this.Links.Add("purchaseAgreements", "purchaseAgreements,purchaseAgreements.businessUnitAccess,purchaseAgreements.notificationControls,purchaseAgreements.lines,purchaseAgreements.lines.itemAttributes,purchaseAgreements.lines.priceBreaks");
                    this.Links.Add("purchaseOrderSchedules", "purchaseOrderSchedules");
                    // Eleven items. The purchaseorderslinesschedulesdistributions alias registered
                    // in BeginCatalog carries the same three-path value as the draft purchase
                    // order alias.
                    this.Links.Add("purchaseOrders", "purchaseOrders,purchaseOrders.attachments,purchaseOrders.DFF,purchaseOrders.lines,purchaseOrders.lines.attachments,purchaseOrders.lines.DFF,purchaseOrders.lines.schedules,purchaseOrders.lines.schedules.attachments,purchaseOrders.lines.schedules.distributions,purchaseOrders.lines.schedules.DFF,purchaseOrders.lines.schedules.globalDFFs,purchaseOrders.globalDFFs");
                    // Fourteen items, with a three-segment path under lines.distributions and one
                    // under lines.informationTemplates. EndCatalog registers routes for
                    // purchaseRequisitions and for purchaseRequisitions lines.
                    this.Links.Add("purchaseRequisitions", "purchaseRequisitions,purchaseRequisitions.attachments,purchaseRequisitions.DFF,purchaseRequisitions.lines,purchaseRequisitions.lines.attachments,purchaseRequisitions.lines.distributions,purchaseRequisitions.lines.distributions.DFF,purchaseRequisitions.lines.distributions.projectDFF,purchaseRequisitions.lines.DFF,purchaseRequisitions.lines.informationTemplates,purchaseRequisitions.lines.informationTemplates.informationTemplateDFF,purchaseRequisitions.lines.specialHandlingDFF,purchaseRequisitions.specialHandlingDFF,purchaseRequisitions.summaryAttributes");
                    this.Links.Add("purchasingDocumentImportErrors", "purchasingDocumentImportErrors");
                    this.Links.Add("purchasingNews", "purchasingNews");
                    // The deepest listed path ends at questionnaireResponseValues. BeginCatalog's
                    // alias for that node, whose key is the four segments lowercased and joined,
                    // adds responseAttachments beneath it.
                    this.Links.Add("questionnaireResponses", "questionnaireResponses,questionnaireResponses.questionnaireAttachments,questionnaireResponses.questionnaireResponseSections,questionnaireResponses.questionnaireResponseSections.questionnaireResponseDetails,questionnaireResponses.questionnaireResponseSections.questionnaireResponseDetails.questionAttachments,questionnaireResponses.questionnaireResponseSections.questionnaireResponseDetails.questionnaireResponseValues");
                    this.Links.Add("recentRequisitions", "recentRequisitions");
                    this.Links.Add("requisitionOneTimeLocations", "requisitionOneTimeLocations");
                    this.Links.Add("requisitionPreferences", "requisitionPreferences,requisitionPreferences.favoriteChargeAccounts,requisitionPreferences.projectDFF,requisitionPreferences.purchasingNews,requisitionPreferences.requisitioningOptions");
                    this.Links.Add("requisitionProcessingRequests", "requisitionProcessingRequests,requisitionProcessingRequests.lines");
                    this.Links.Add("requisitionProductDetails", "requisitionProductDetails,requisitionProductDetails.priceBreaks");
                    this.Links.Add("shoppingCatalogSmartFormDetails", "shoppingCatalogSmartFormDetails,shoppingCatalogSmartFormDetails.agreementRequisitionBUAssignments,shoppingCatalogSmartFormDetails.attachments,shoppingCatalogSmartFormDetails.informationTemplateAssignments");
                    this.Links.Add("shoppingLists", "shoppingLists");
                    this.Links.Add("shoppingSearches", "shoppingSearches,shoppingSearches.brandFilters,shoppingSearches.resultItems,shoppingSearches.resultPunchoutCatalogs");
                    this.Links.Add("specialHandlingTypes", "specialHandlingTypes");
                    // Most spendClassification entries from here to the end of the group map to
                    // themselves. Only the knowledge base and rules entries carry a child path.
                    this.Links.Add("spendClassificationAttributeSourceColumnsLOV", "spendClassificationAttributeSourceColumnsLOV");
                    this.Links.Add("spendClassificationAttributeSourceTables", "spendClassificationAttributeSourceTables");
                    this.Links.Add("spendClassificationAttributes", "spendClassificationAttributes");
                    this.Links.Add("spendClassificationBatchAnalysisByClassificationStatuses", "spendClassificationBatchAnalysisByClassificationStatuses");
                    this.Links.Add("spendClassificationBatchAnalysisCategoryRanges", "spendClassificationBatchAnalysisCategoryRanges");
                    this.Links.Add("spendClassificationBatchAnalysisInfluencers", "spendClassificationBatchAnalysisInfluencers");
                    this.Links.Add("spendClassificationBatchAnalysisMetrics", "spendClassificationBatchAnalysisMetrics");
                    this.Links.Add("spendClassificationBatchKeywordAnalyses", "spendClassificationBatchKeywordAnalyses");
                    this.Links.Add("spendClassificationBatchLogs", "spendClassificationBatchLogs");
                    this.Links.Add("spendClassificationBatchPredictedCategories", "spendClassificationBatchPredictedCategories");
                    this.Links.Add("spendClassificationBatchScoreboards", "spendClassificationBatchScoreboards");
                    this.Links.Add("spendClassificationBatchStatuses", "spendClassificationBatchStatuses");
                    this.Links.Add("spendClassificationBatchTransactionDetails", "spendClassificationBatchTransactionDetails");
                    this.Links.Add("spendClassificationBatchTransactions", "spendClassificationBatchTransactions");
                    this.Links.Add("spendClassificationBatchTrends", "spendClassificationBatchTrends");
                    this.Links.Add("spendClassificationBatches", "spendClassificationBatches");
                    this.Links.Add("spendClassificationCategories", "spendClassificationCategories");
                    this.Links.Add("spendClassificationControls", "spendClassificationControls");
                    this.Links.Add("spendClassificationDataSetLogs", "spendClassificationDataSetLogs");
                    this.Links.Add("spendClassificationDataSetTaxonomies", "spendClassificationDataSetTaxonomies");
                    this.Links.Add("spendClassificationDataSetTransactions", "spendClassificationDataSetTransactions");
                    this.Links.Add("spendClassificationDataSets", "spendClassificationDataSets");
                    this.Links.Add("spendClassificationGlobalExcludedWords", "spendClassificationGlobalExcludedWords");
                    this.Links.Add("spendClassificationItemsLOV", "spendClassificationItemsLOV");
                    this.Links.Add("spendClassificationKeywordCategories", "spendClassificationKeywordCategories");
                    this.Links.Add("spendClassificationKnowledgeBaseCategoryDetails", "spendClassificationKnowledgeBaseCategoryDetails");
                    this.Links.Add("spendClassificationKnowledgeBaseKeywordDetails", "spendClassificationKnowledgeBaseKeywordDetails");
                    this.Links.Add("spendClassificationKnowledgeBaseKeywords", "spendClassificationKnowledgeBaseKeywords");
                    this.Links.Add("spendClassificationKnowledgeBaseLogs", "spendClassificationKnowledgeBaseLogs");
                    this.Links.Add("spendClassificationKnowledgeBaseMetrics", "spendClassificationKnowledgeBaseMetrics");
                    this.Links.Add("spendClassificationKnowledgeBaseTransactions", "spendClassificationKnowledgeBaseTransactions");
                    this.Links.Add("spendClassificationPerformanceSummaryDefaults", "spendClassificationPerformanceSummaryDefaults");
                    // excludedWords is the only child here, and
                    // spendClassificationGlobalExcludedWords earlier is a separate top-level key.
                    this.Links.Add("spendClassificationKnowledgeBases", "spendClassificationKnowledgeBases,spendClassificationKnowledgeBases.excludedWords");
                    this.Links.Add("spendClassificationRules", "spendClassificationRules,spendClassificationRules.ruleConditions");
                    this.Links.Add("spendClassificationShipToLocationsLOV", "spendClassificationShipToLocationsLOV");
                    this.Links.Add("spendClassificationSummaryByCategories", "spendClassificationSummaryByCategories");
                    this.Links.Add("spendClassificationSummaryBySuppliers", "spendClassificationSummaryBySuppliers");
                    this.Links.Add("spendClassificationSummaryFromSources", "spendClassificationSummaryFromSources");
                    this.Links.Add("spendClassificationSupplierSitesLOV", "spendClassificationSupplierSitesLOV");
                    this.Links.Add("spendClassificationSupplierSummaryByCategories", "spendClassificationSupplierSummaryByCategories");
                    this.Links.Add("spendClassificationTaxonomies", "spendClassificationTaxonomies");
                    this.Links.Add("spendClassificationUnclassifiedTransactions", "spendClassificationUnclassifiedTransactions");
                    this.Links.Add("spendClassificationUnitOfMeasuresLOV", "spendClassificationUnitOfMeasuresLOV");
                    this.Links.Add("summaryOfMassReplacementPurchaseOrders", "summaryOfMassReplacementPurchaseOrders");
                    this.Links.Add("supplierEligibilities", "supplierEligibilities");
                    // All five children are one level deep, so they are listed with no
                    // intermediate paths.
                    this.Links.Add("supplierInitiatives", "supplierInitiatives,supplierInitiatives.attachments,supplierInitiatives.evaluationTeamMembers,supplierInitiatives.DFF,supplierInitiatives.qualificationAreas,supplierInitiatives.suppliers");
                    // This has the same child list as draftSupplierNegotiationResponses, and its
                    // alias in BeginCatalog has the same value as the draft alias.
                    this.Links.Add("supplierNegotiationResponses", "supplierNegotiationResponses,supplierNegotiationResponses.attachments,supplierNegotiationResponses.lines,supplierNegotiationResponses.lines.attachments,supplierNegotiationResponses.lines.costFactors,supplierNegotiationResponses.lines.lineAttributeGroups,supplierNegotiationResponses.lines.lineAttributeGroups.lineAttributes,supplierNegotiationResponses.lines.priceBreaks,supplierNegotiationResponses.lines.priceTiers,supplierNegotiationResponses.sections,supplierNegotiationResponses.sections.requirements,supplierNegotiationResponses.sections.requirements.attachments,supplierNegotiationResponses.sections.requirements.responseValues");
                    // Twenty-seven items. lines.lineAttributeGroups.lineAttributes is listed here.
                    // BeginCatalog's suppliernegotiationslineslineattributegroupslineattributes
                    // alias continues it with acceptableResponseScoreValues, a name that also
                    // appears here under sections.requirements.
                    this.Links.Add("supplierNegotiations", "supplierNegotiations,supplierNegotiations.abstracts,supplierNegotiations.abstracts.DFF,supplierNegotiations.attachments,supplierNegotiations.collaborationTeamMembers,supplierNegotiations.DFF,supplierNegotiations.lines,supplierNegotiations.lines.attachments,supplierNegotiations.lines.lineAttributeGroups,supplierNegotiations.lines.lineAttributeGroups.lineAttributes,supplierNegotiations.lines.costFactors,supplierNegotiations.lines.DFF,supplierNegotiations.lines.negotiationLineRecommendedSuppliers,supplierNegotiations.lines.priceBreaks,supplierNegotiations.lines.priceTiers,supplierNegotiations.negotiationActivities,supplierNegotiations.negotiationRecommendedSuppliers,supplierNegotiations.responseCurrencies,supplierNegotiations.scoringTeams,supplierNegotiations.scoringTeams.scoringTeamMembers,supplierNegotiations.sections,supplierNegotiations.sections.requirements,supplierNegotiations.sections.requirements.acceptableResponseScoreValues,supplierNegotiations.sections.requirements.attachments,supplierNegotiations.supplierDFF,supplierNegotiations.suppliers,supplierNegotiations.suppliers.supplierLineAccessRestrictions");
                    this.Links.Add("supplierQualificationAreas", "supplierQualificationAreas,supplierQualificationAreas.attachments,supplierQualificationAreas.businessUnits,supplierQualificationAreas.outcomes,supplierQualificationAreas.questions");
                    this.Links.Add("supplierQualificationQuestionResponses", "supplierQualificationQuestionResponses,supplierQualificationQuestionResponses.values,supplierQualificationQuestionResponses.values.attachments");
                    this.Links.Add("supplierQualificationQuestions", "supplierQualificationQuestions,supplierQualificationQuestions.acceptableResponses,supplierQualificationQuestions.acceptableResponses.branches,supplierQualificationQuestions.attachments,supplierQualificationQuestions.scores");
                    this.Links.Add("supplierRegistrationAddressStyleFormats", "supplierRegistrationAddressStyleFormats,supplierRegistrationAddressStyleFormats.AddressStyleFormatLayout");
                    this.Links.Add("supplierRegistrationConfigurations", "supplierRegistrationConfigurations");
                    this.Links.Add("supplierRegistrationOptions", "supplierRegistrationOptions");
                    this.Links.Add("supplierRegistrationPhoneCountryCodes", "supplierRegistrationPhoneCountryCodes");
                    // This follows the questionnaireResponses pattern, but the third segment is
                    // questionnaireResponses rather than questionnaireResponseDetails. Its alias
                    // in BeginCatalog is keyed on that exact sequence.
                    this.Links.Add("supplierRegistrationQuestionnaireResponses", "supplierRegistrationQuestionnaireResponses,supplierRegistrationQuestionnaireResponses.questionnaireAttachments,supplierRegistrationQuestionnaireResponses.questionnaireResponseSections,supplierRegistrationQuestionnaireResponses.questionnaireResponseSections.questionnaireResponses,supplierRegistrationQuestionnaireResponses.questionnaireResponseSections.questionnaireResponses.questionAttachments,supplierRegistrationQuestionnaireResponses.questionnaireResponseSections.questionnaireResponses.questionnaireResponseValues");
                    // Fifteen items, with several DFF and attachments children at the second and
                    // third levels. No route for supplierRegistrationRequests is added in
                    // EndCatalog.
                    this.Links.Add("supplierRegistrationRequests", "supplierRegistrationRequests,supplierRegistrationRequests.addresses,supplierRegistrationRequests.addresses.addressContacts,supplierRegistrationRequests.addresses.DFF,supplierRegistrationRequests.attachments,supplierRegistrationRequests.bankAccounts,supplierRegistrationRequests.bankAccounts.attachments,supplierRegistrationRequests.businessClassifications,supplierRegistrationRequests.businessClassifications.attachments,supplierRegistrationRequests.contacts,supplierRegistrationRequests.contacts.DFF,supplierRegistrationRequests.contacts.roles,supplierRegistrationRequests.DFF,supplierRegistrationRequests.productsAndServices");
                    // Nineteen items. EndCatalog registers routes for suppliers and for its
                    // addresses and contacts children, while sites and their children have no
                    // route there.
                    this.Links.Add("suppliers", "suppliers,suppliers.addresses,suppliers.addresses.DFF,suppliers.attachments,suppliers.businessClassifications,suppliers.businessClassifications.attachments,suppliers.contacts,suppliers.contacts.addresses,suppliers.contacts.DFF,suppliers.DFF,suppliers.globalDFF,suppliers.productsAndServices,suppliers.sites,suppliers.sites.attachments,suppliers.sites.DFF,suppliers.sites.globalDFF,suppliers.sites.assignments,suppliers.sites.thirdPartyPaymentRelationships");
                    this.Links.Add("workConfirmations", "workConfirmations,workConfirmations.attachments,workConfirmations.documentActions,workConfirmations.lines");
                    this.Links.Add("supplierRegistrationCertifyingAgenciesLOV", "supplierRegistrationCertifyingAgenciesLOV");
                    // This key is also added in the ProjectManagement branch. Only one branch runs
                    // per call, so it enters a given map once.
                    this.Links.Add("FlexFndDffDescriptiveFlexfieldContexts", "FlexFndDffDescriptiveFlexfieldContexts");
                    this.Links.Add("FlexFndPvsCharacterIdCharacterValues", "FlexFndPvsCharacterIdCharacterValues");
                    this.Links.Add("negotiationStatusesLOV", "negotiationStatusesLOV");
                    this.Links.Add("procurementBusinessUnitsLOV", "procurementBusinessUnitsLOV");
                    this.Links.Add("procurementPersonsLOV", "procurementPersonsLOV");
                    this.Links.Add("projectTaskCompletionEventsLOV", "projectTaskCompletionEventsLOV");
                    this.Links.Add("purchaseOrdersLOV", "purchaseOrdersLOV");
                    this.Links.Add("spendClassificationBusinessUnitsLOV", "spendClassificationBusinessUnitsLOV");
                    this.Links.Add("spendClassificationSuppliersLOV", "spendClassificationSuppliersLOV");
                    this.Links.Add("standardLookupsLOV", "standardLookupsLOV");
                    this.Links.Add("supplierNegotiationsLOV", "supplierNegotiationsLOV");
                    this.Links.Add("supplierRegistrationProductsAndServicesLOV", "supplierRegistrationProductsAndServicesLOV,supplierRegistrationProductsAndServicesLOV.childCategories");
                    this.Links.Add("supplierRegistrationBankBranchesLOV", "supplierRegistrationBankBranchesLOV");
                    this.Links.Add("supplierRegistrationBanksLOV", "supplierRegistrationBanksLOV");
                    this.Links.Add("supplierRegistrationRolesLOV", "supplierRegistrationRolesLOV");
                    // sitesLOV is the only child under suppliersLOV and ends the Procurement set.
                    this.Links.Add("suppliersLOV", "suppliersLOV,suppliersLOV.sitesLOV");
                }
                else {
                    // The third test runs only after both earlier names failed. A match adds the
                    // ProjectManagement entries, and anything else falls to the throw below.
                    f = !StringHelper.AreEqual(schemaName, "ProjectManagement");
                    if (!f) {
                        // The seven child paths here match those of projectBudgetSummary further
                        // down, including the two parallel Resources and Tasks branches, each
                        // three levels deep.
                        this.Links.Add("awardBudgetSummary", "awardBudgetSummary,awardBudgetSummary.Resources,awardBudgetSummary.Resources.BudgetLines,awardBudgetSummary.Resources.BudgetLines.PlanningAmountDetails,awardBudgetSummary.Tasks,awardBudgetSummary.Tasks.BudgetLines,awardBudgetSummary.Tasks.BudgetLines.PlanningAmountDetails,awardBudgetSummary.VersionErrors");
                        this.Links.Add("awardBudgets", "awardBudgets,awardBudgets.Attachments,awardBudgets.PlanningOptions,awardBudgets.PlanningOptions.PlanningOptionsDFF,awardBudgets.PlanningResources,awardBudgets.PlanningResources.PlanningAmounts,awardBudgets.PlanningResources.PlanningAmounts.PlanLinesDFF,awardBudgets.PlanningResources.PlanningAmounts.PlanningAmountDetails,awardBudgets.VersionErrors");
                        this.Links.Add("awardFundingPatterns", "awardFundingPatterns,awardFundingPatterns.distributionSets,awardFundingPatterns.distributionSets.distributionSetRules");
                        this.Links.Add("awardProjects", "awardProjects");
                        // Thirty items with Pascal-cased child segments. The deepest listed path,
                        // AwardProject.AwardProjectOverrideBurdenSchedules.Versions, is continued
                        // by BeginCatalog's alias to Multipliers.
                        this.Links.Add("awards", "awards,awards.Attachment,awards.AwardBudgetPeriod,awards.AwardCertification,awards.AwardCFDA,awards.AwardDepartmentCredit,awards.AwardHeaderDFF,awards.AwardError,awards.AwardFundingSource,awards.AwardFunding,awards.AwardFunding.AwardProjectFunding,awards.AwardKeyword,awards.AwardPersonnel,awards.AwardPersonnel.AwardPersonnelDFF,awards.AwardProject,awards.AwardProject.AwardProjectAttachment,awards.AwardProject.AwardProjectCertification,awards.AwardProject.AwardProjectDFF,awards.AwardProject.AwardProjectFundingSource,awards.AwardProject.AwardProjectKeyword,awards.AwardProject.AwardProjectDepartmentCredit,awards.AwardProject.AwardProjectOverrideBurdenSchedules,awards.AwardProject.AwardProjectOverrideBurdenSchedules.Versions,awards.AwardProject.AwardProjectPersonnel,awards.AwardProject.AwardProjectPersonnel.AwardProjectPersonnelDFF,awards.AwardProject.AwardProjectReference,awards.AwardProject.AwardProjectTaskBurdenSchedule,awards.AwardReference,awards.AwardTerms");
                        this.Links.Add("changeOrders", "changeOrders,changeOrders.ChangeImpacts,changeOrders.ChangeImpacts.ChangeImpactDetails,changeOrders.ChangeParticipants");
                        this.Links.Add("contractProjectandTaskBillRateOverrides", "contractProjectandTaskBillRateOverrides");
                        this.Links.Add("deliverables", "deliverables,deliverables.Attachment,deliverables.ProjectTaskAssociation,deliverables.RequirementAssociation");
                        this.Links.Add("enterpriseProjectAndTaskCodes", "enterpriseProjectAndTaskCodes,enterpriseProjectAndTaskCodes.AcceptedValues");
                        this.Links.Add("expenditureTypes", "expenditureTypes");
                        this.Links.Add("financialProjectPlans", "financialProjectPlans,financialProjectPlans.VersionErrors,financialProjectPlans.PlanningOptions,financialProjectPlans.PlanningOptions.PlanningCurrencies,financialProjectPlans.PlanningOptions.PlanningOptionsDFF,financialProjectPlans.ResourceAssignments,financialProjectPlans.ResourceAssignments.PlanningAmounts,financialProjectPlans.ResourceAssignments.PlanningAmounts.PlanLinesDFF,financialProjectPlans.ResourceAssignments.PlanningAmounts.PlanningAmountDetails");
                        this.Links.Add("grantsKeywords", "grantsKeywords");
                        this.Links.Add("grantsPersonnel", "grantsPersonnel,grantsPersonnel.GrantsPersonnelDFF,grantsPersonnel.GrantsPersonnelKeyword");
                        this.Links.Add("laborSchedulesCostDistributions", "laborSchedulesCostDistributions,laborSchedulesCostDistributions.costDistributionErrors");
                        // The laborSchedulesCostDistributions child and its costDistributionErrors
                        // child repeat the separate top-level entry just above.
                        this.Links.Add("laborSchedulesCosts", "laborSchedulesCosts,laborSchedulesCosts.laborSchedulesCostDistributions,laborSchedulesCosts.laborSchedulesCostDistributions.costDistributionErrors");
                        this.Links.Add("laborSchedulesCostsTotalErrors", "laborSchedulesCostsTotalErrors,laborSchedulesCostsTotalErrors.errorByPeriod");
                        this.Links.Add("payElementExpenditureTypeDerivations", "payElementExpenditureTypeDerivations,payElementExpenditureTypeDerivations.precedenceRules,payElementExpenditureTypeDerivations.precedenceRules.expenditureTypes");
                        this.Links.Add("projectPayElements", "projectPayElements");
                        this.Links.Add("personAssignmentLaborSchedules", "personAssignmentLaborSchedules,personAssignmentLaborSchedules.versions,personAssignmentLaborSchedules.versions.distributionRules");
                        this.Links.Add("projectPlanningRbs", "projectPlanningRbs,projectPlanningRbs.Elements,projectPlanningRbs.Formats");
                        this.Links.Add("projectandTaskCostRateOverrides", "projectandTaskCostRateOverrides");
                        this.Links.Add("projectAssetLines", "projectAssetLines,projectAssetLines.ProjectAssetLineDetails");
                        this.Links.Add("projectAssets", "projectAssets,projectAssets.ProjectAssetAssignments,projectAssets.ProjectAssetDff");
                        this.Links.Add("projectAwardDistributions", "projectAwardDistributions,projectAwardDistributions.ProjectAwardDistributionLines,projectAwardDistributions.ProjectAwardDistributionLines.ProjectAwardDistributionErrors");
                        this.Links.Add("projectBillingEvents", "projectBillingEvents,projectBillingEvents.billingEventDFF");
                        this.Links.Add("projectBudgetSummary", "projectBudgetSummary,projectBudgetSummary.Resources,projectBudgetSummary.Resources.BudgetLines,projectBudgetSummary.Resources.BudgetLines.PlanningAmountDetails,projectBudgetSummary.Tasks,projectBudgetSummary.Tasks.BudgetLines,projectBudgetSummary.Tasks.BudgetLines.PlanningAmountDetails,projectBudgetSummary.VersionErrors");
                        // PlanningOptions has five children here, and
                        // PlanningResources.PlanningAmounts has two at the third level.
                        // Attachments and VersionErrors come last, after those branches.
                        this.Links.Add("projectBudgets", "projectBudgets,projectBudgets.PlanningOptions,projectBudgets.PlanningOptions.AmountTypes,projectBudgets.PlanningOptions.BudgetaryControlSettings,projectBudgets.PlanningOptions.ExportOptions,projectBudgets.PlanningOptions.PlanningCurrencies,projectBudgets.PlanningOptions.PlanningOptionsDFF,projectBudgets.PlanningResources,projectBudgets.PlanningResources.PlanningAmounts,projectBudgets.PlanningResources.PlanningAmounts.PlanLinesDFF,projectBudgets.PlanningResources.PlanningAmounts.PlanningAmountDetails,projectBudgets.Attachments,projectBudgets.VersionErrors");
                        this.Links.Add("projectCommitments", "projectCommitments");
                        this.Links.Add("projectContractBillTransactions", "projectContractBillTransactions");
                        this.Links.Add("projectContractInvoices", "projectContractInvoices,projectContractInvoices.InvoiceHeaderDff,projectContractInvoices.InvoiceLines,projectContractInvoices.InvoiceLines.InvoiceLineDff,projectContractInvoices.InvoiceLines.InvoiceLineDistributions,projectContractInvoices.Attachments");
                        this.Links.Add("projectContractRevenue", "projectContractRevenue");
                        this.Links.Add("projectCosts", "projectCosts,projectCosts.Adjustments,projectCosts.ProjectCostsDFF,projectCosts.ProjectStandardCostCollectionFlexFields");
                        this.Links.Add("projectEnterpriseExpenseResources", "projectEnterpriseExpenseResources");
                        this.Links.Add("projectEnterpriseLaborResources", "projectEnterpriseLaborResources,projectEnterpriseLaborResources.Attachments,projectEnterpriseLaborResources.ResourceCalendars,projectEnterpriseLaborResources.ResourceCalendars.CalendarExceptions,projectEnterpriseLaborResources.PersonAssignmentDetails,projectEnterpriseLaborResources.ProjectEnterpriseResourceImage,projectEnterpriseLaborResources.ResourcePoolMembership");
                        this.Links.Add("projectEnterpriseResources", "projectEnterpriseResources");
                        this.Links.Add("projectEvents", "projectEvents");
                        this.Links.Add("projectExpenditureBatches", "projectExpenditureBatches");
                        this.Links.Add("projectExpenditureItems", "projectExpenditureItems,projectExpenditureItems.ProjectExpenditureItemsDFF");
                        this.Links.Add("projectExpenseResources", "projectExpenseResources");
                        this.Links.Add("projectFinancialTasks", "projectFinancialTasks");
                        this.Links.Add("projectForecasts", "projectForecasts,projectForecasts.VersionErrors,projectForecasts.PlanningOptions,projectForecasts.PlanningOptions.AmountTypes,projectForecasts.PlanningOptions.ExportOptions,projectForecasts.PlanningOptions.PlanningCurrencies,projectForecasts.PlanningOptions.PlanningOptionsDFF,projectForecasts.PlanningResources,projectForecasts.PlanningResources.PlanningAmounts,projectForecasts.PlanningResources.PlanningAmounts.PlanLinesDFF,projectForecasts.PlanningResources.PlanningAmounts.PlanningAmountDetails,projectForecasts.Attachments");
                        this.Links.Add("projectInsights", "projectInsights,projectInsights.Assignments,projectInsights.MissingTimeCards,projectInsights.PendingInvoices,projectInsights.TaskExceptions,projectInsights.TeamAllocations");
                        this.Links.Add("projectIssues", "projectIssues,projectIssues.Attachments,projectIssues.IssueAction");
                        this.Links.Add("projectLaborResources", "projectLaborResources");
                        this.Links.Add("projectNumberingConfigurations", "projectNumberingConfigurations,projectNumberingConfigurations.ProjectNumberingConfigurationDetails");
                        this.Links.Add("projectPerformance", "projectPerformance,projectPerformance.PeriodicProjectPerformance");
                        // This and projectPlans share most of their child structure, but
                        // projectPlans also lists Baselines, ProjectDFF, TaskFinancialActuals and
                        // Tasks.StatusHistory.
                        this.Links.Add("projectPlanDetails", "projectPlanDetails,projectPlanDetails.ProjectCalendars,projectPlanDetails.ProjectCalendars.CalendarExceptions,projectPlanDetails.TaskDeliverables,projectPlanDetails.TaskDeliverables.Attachments,projectPlanDetails.TaskDependencies,projectPlanDetails.TaskExpenseResourceAssignments,projectPlanDetails.TaskLaborResourceAssignments,projectPlanDetails.TaskWorkItems,projectPlanDetails.Tasks,projectPlanDetails.Tasks.GateApprovers,projectPlanDetails.Tasks.TaskDFF");
                        this.Links.Add("projectPlanResourceRequests", "projectPlanResourceRequests,projectPlanResourceRequests.ProjectPlanResourceRequestDFF,projectPlanResourceRequests.ProjectPlanResourceRequestLines,projectPlanResourceRequests.ProjectPlanResourceRequestQualifications,projectPlanResourceRequests.ResourceRequestSchedules");
                        this.Links.Add("projectPlans", "projectPlans,projectPlans.Baselines,projectPlans.ProjectCalendars,projectPlans.ProjectCalendars.CalendarExceptions,projectPlans.ProjectDFF,projectPlans.TaskDeliverables,projectPlans.TaskDeliverables.Attachments,projectPlans.TaskDependencies,projectPlans.TaskExpenseResourceAssignments,projectPlans.TaskFinancialActuals,projectPlans.TaskLaborResourceAssignments,projectPlans.TaskWorkItems,projectPlans.Tasks,projectPlans.Tasks.GateApprovers,projectPlans.Tasks.StatusHistory,projectPlans.Tasks.TaskDFF");
                        this.Links.Add("projectProcessConfigurators", "projectProcessConfigurators,projectProcessConfigurators.SourceAsgnmts");
                        this.Links.Add("projectProgramCommunicationAssociations", "projectProgramCommunicationAssociations");
                        this.Links.Add("projectProgramCommunicationCatalogs", "projectProgramCommunicationCatalogs");
                        this.Links.Add("projectProgramCommunicationFeedbacks", "projectProgramCommunicationFeedbacks");
                        this.Links.Add("projectProgramCommunications", "projectProgramCommunications,projectProgramCommunications.Associations,projectProgramCommunications.Associations.CommunicationRecipients,projectProgramCommunications.Contents,projectProgramCommunications.Feedbacks");
                        this.Links.Add("projectProgramInsights", "projectProgramInsights,projectProgramInsights.ProgramDFF");
                        this.Links.Add("projectProgramUsers", "projectProgramUsers,projectProgramUsers.ProgramPreferences");
                        this.Links.Add("projectPrograms", "projectPrograms,projectPrograms.ProgramAvatars,projectPrograms.ProgramDFF,projectPrograms.ProgramNotes,projectPrograms.ProgramProjects,projectPrograms.ProgramProjects.ProgramProjectNotes,projectPrograms.ProgramStakeholders");
                        this.Links.Add("projectProgress", "projectProgress,projectProgress.Attachments,projectProgress.Notes,projectProgress.ProjectProgressDFF,projectProgress.TaskProgress,projectProgress.TaskProgress.Attachments,projectProgress.TaskProgress.Notes,projectProgress.TaskProgress.ResourceProgress,projectProgress.TaskProgress.ResourceProgress.Attachments,projectProgress.TaskProgress.ResourceProgress.Notes,projectProgress.TaskProgress.ResourceProgress.ResourceProgressDFF,projectProgress.TaskProgress.TaskProgressDFF");
                        this.Links.Add("projectResourceActualHours", "projectResourceActualHours");
                        this.Links.Add("projectResourceAssignmentDailyHours", "projectResourceAssignmentDailyHours");
                        this.Links.Add("projectResourceAssignments", "projectResourceAssignments");
                        this.Links.Add("projectResourcePools", "projectResourcePools,projectResourcePools.ProjectResourcePoolManagers,projectResourcePools.ProjectResourcePoolMembers");
                        this.Links.Add("projectResourceRequestMatches", "projectResourceRequestMatches");
                        // projectPlanResourceRequests above lists the same children except for its
                        // own DFF name.
                        this.Links.Add("projectResourceRequests", "projectResourceRequests,projectResourceRequests.ProjectResourceRequestDFF,projectResourceRequests.ProjectResourceRequestLines,projectResourceRequests.ProjectResourceRequestQualifications,projectResourceRequests.ResourceRequestSchedules");
                        this.Links.Add("projectTemplates", "projectTemplates,projectTemplates.ProjectClassifications,projectTemplates.ProjectCustomers,projectTemplates.ProjectTeamMembers,projectTemplates.ProjectTransactionControls,projectTemplates.ProviderBusinessUnits,projectTemplates.QuickEntries,projectTemplates.SetupOptions,projectTemplates.Tasks,projectTemplates.Tasks.TaskTransactionControls");
                        this.Links.Add("projects", "projects,projects.Attachments,projects.ProjectClassifications,projects.ProjectCustomers,projects.ProjectDFF,projects.ProjectOpportunities,projects.ProjectStatusHistory,projects.ProjectTeamMembers,projects.ProjectTransactionControls,projects.ProviderBusinessUnits,projects.TaskDependencies,projects.Tasks,projects.Tasks.ExpenseResourceAssignments,projects.Tasks.LaborResourceAssignments,projects.Tasks.TaskTransactionControls,projects.Tasks.TasksDFF");
                        this.Links.Add("projectsUsers", "projectsUsers,projectsUsers.ChargeableProjects,projectsUsers.ChargeableFinancialTasks,projectsUsers.FollowedProjectTasks,projectsUsers.FollowedToDoTasks,projectsUsers.ProjectTasks,projectsUsers.ProjectTasks.LaborResourceAssignments,projectsUsers.ProjectTasks.TaskFollowers,projectsUsers.ToDoTasks,projectsUsers.ToDoTasks.ToDoTaskFollowers");
                        this.Links.Add("rateSchedules", "rateSchedules,rateSchedules.RateScheduleDFF,rateSchedules.Rates");
                        // ChildRequirements appears nested inside itself once. The innermost
                        // requirements.ChildRequirements.ChildRequirements has no further children
                        // listed, while the middle level carries BacklogItems.AcceptanceCriteria.
                        this.Links.Add("requirements", "requirements,requirements.BacklogItems,requirements.BacklogItems.AcceptanceCriteria,requirements.ChildRequirements,requirements.ChildRequirements.BacklogItems,requirements.ChildRequirements.BacklogItems.AcceptanceCriteria,requirements.ChildRequirements.ChildRequirements");
                        this.Links.Add("resourceEvents", "resourceEvents");
                        this.Links.Add("resourcePerformance", "resourcePerformance");
                        this.Links.Add("grantsSponsors", "grantsSponsors,grantsSponsors.GrantsSponsorAccountDetails,grantsSponsors.grantsSponsorReferenceTypes");
                        this.Links.Add("sprints", "sprints");
                        this.Links.Add("taskPerformance", "taskPerformance");
                        this.Links.Add("unprocessedProjectCosts", "unprocessedProjectCosts,unprocessedProjectCosts.Errors,unprocessedProjectCosts.ProjectStandardCostCollectionFlexfields,unprocessedProjectCosts.UnprocessedCostRestDFF");
                        this.Links.Add("workPlanTemplates", "workPlanTemplates,workPlanTemplates.TaskDeliverables,workPlanTemplates.TaskDependencies,workPlanTemplates.TaskExpenseResourceAssignments,workPlanTemplates.TaskLaborResourceAssignments,workPlanTemplates.Tasks,workPlanTemplates.Tasks.GateApprovers,workPlanTemplates.Tasks.TaskDFF");
                        this.Links.Add("awardBudgetPeriodsLOV", "awardBudgetPeriodsLOV");
                        this.Links.Add("awardFundingSourcesLOV", "awardFundingSourcesLOV");
                        // This is the same key and value as in the Procurement branch. It is
                        // repeated here because each branch builds its map alone.
                        this.Links.Add("FlexFndDffDescriptiveFlexfieldContexts", "FlexFndDffDescriptiveFlexfieldContexts");
                        this.Links.Add("awardProjectFundingSourcesLOV", "awardProjectFundingSourcesLOV");
                        this.Links.Add("awardTemplatesLOV", "awardTemplatesLOV");
                        this.Links.Add("awardsByProjectsLOV", "awardsByProjectsLOV");
                        this.Links.Add("burdenSchedulesLOV", "burdenSchedulesLOV");
                        this.Links.Add("deliverableTypesLOV", "deliverableTypesLOV");
                        this.Links.Add("expenditureTypesLOV", "expenditureTypesLOV, expenditureTypesLOV.ExpenditureTypeClassesLOV");
                        this.Links.Add("fundingSourcesLOV", "fundingSourcesLOV");
                        this.Links.Add("laborScheduleCostsPayElementsLOV", "laborScheduleCostsPayElementsLOV");
                        this.Links.Add("laborScheduleCostsPersonAssignmentsLOV", "laborScheduleCostsPersonAssignmentsLOV");
                        this.Links.Add("projectClassifiedOrganizationsLOV", "projectClassifiedOrganizationsLOV");
                        this.Links.Add("projectBillTransactionTypesLOV", "projectBillTransactionTypesLOV");
                        this.Links.Add("eventTypesLOV", "eventTypesLOV");
                        this.Links.Add("prjBusinessUnitsLOV", "prjBusinessUnitsLOV");
                        this.Links.Add("projectClassCodesLOV", "projectClassCodesLOV");
                        this.Links.Add("projectOrganizationsLOV", "projectOrganizationsLOV");
                        this.Links.Add("projectPlanningRbsElementsLOV", "projectPlanningRbsElementsLOV");
                        this.Links.Add("projectProgramsLOV", "projectProgramsLOV");
                        this.Links.Add("projectRolesLOV", "projectRolesLOV");
                        this.Links.Add("projectTasksLOV", "projectTasksLOV");
                        this.Links.Add("projectTemplatesLOV", "projectTemplatesLOV");
                        this.Links.Add("projectTypesLOV", "projectTypesLOV");
                        this.Links.Add("projectsLOV", "projectsLOV");
                        this.Links.Add("rateSchedulesLOV", "rateSchedulesLOV");
                        this.Links.Add("workTypesLOV", "workTypesLOV");
                    }
                    else {
                        // Reached only when none of the three names matched. Links already holds
                        // the empty map from the start of the method, and valueSets is never
                        // added.
                        string code = "500";
                        string message = " A schema could not be found that matches {0}.";
                        // The schema name is passed as the single format argument for the {0}
                        // placeholder in the message above.
                        string[] args = new string[] { schemaName };
                        // The code "500" is passed as a string, separate from the message. The
                        // exception leaves the method before the valueSets entry is added.
                        throw new ConfigurationException(code, StringHelper.Format(message, args));
                    }
                }
            }
            // Added after whichever branch ran, so every table that is successfully built ends
            // with valueSets and its two children.
            this.Links.Add("valueSets", "valueSets,valueSets.validationTable,valueSets.values");
        }
        /// <summary>
        /// Registers nine aliases whose values reach below the deepest path that the matching Links
        /// entry lists. Each key is the full path from the root, lowercased with the separators
        /// removed. Each value is one or more dot paths relative to the root, without the root
        /// segment. All nine are registered on every call, whatever schema was set. This method
        /// does not check for entries already registered.
        /// </summary>
        public override void BeginCatalog() {
            // The key covers
            // revenueContracts.performanceObligations.promisedDetails.sourceDocuments, and the
            // value extends that path by sourceDocumentLines. That level is the one skipped in the
            // revenueContracts Links entry.
            ResourceAliasRegistry.Register("revenuecontractsperformanceobligationspromiseddetailssourcedocuments", "performanceObligations.promisedDetails.sourceDocuments.sourceDocumentLines");
            // The three paths hang DFF, projectDFF and globalDFFs below
            // lines.schedules.distributions, which is the deepest draftPurchaseOrders path listed
            // in Links.
            ResourceAliasRegistry.Register("draftpurchaseorderslinesschedulesdistributions", "lines.schedules.distributions.DFF,lines.schedules.distributions.projectDFF,lines.schedules.distributions.globalDFFs");
            // The value adds attachments below sections.requirements.responseValues, relative to
            // draftSupplierNegotiationResponses.
            ResourceAliasRegistry.Register("draftsuppliernegotiationresponsessectionsrequirementsresponsevalues", "sections.requirements.responseValues.attachments");
            // This has the same value string as the draft purchase order alias, under a key built
            // from purchaseOrders instead.
            ResourceAliasRegistry.Register("purchaseorderslinesschedulesdistributions", "lines.schedules.distributions.DFF,lines.schedules.distributions.projectDFF,lines.schedules.distributions.globalDFFs");
            // The key has four segments lowercased and joined, and the value repeats the three
            // non-root segments and appends responseAttachments.
            ResourceAliasRegistry.Register("questionnaireresponsesquestionnaireresponsesectionsquestionnaireresponsedetailsquestionnaireresponsevalues", "questionnaireResponseSections.questionnaireResponseDetails.questionnaireResponseValues.responseAttachments");
            // This has the same value as the draft supplier negotiation response alias, under the
            // key without the draft prefix.
            ResourceAliasRegistry.Register("suppliernegotiationresponsessectionsrequirementsresponsevalues", "sections.requirements.responseValues.attachments");
            // The value adds acceptableResponseScoreValues below
            // lines.lineAttributeGroups.lineAttributes of supplierNegotiations.
            ResourceAliasRegistry.Register("suppliernegotiationslineslineattributegroupslineattributes", "lines.lineAttributeGroups.lineAttributes.acceptableResponseScoreValues");
            // The key follows the supplierRegistrationQuestionnaireResponses path, whose third
            // segment is questionnaireResponses, so it differs from the questionnaireResponses
            // alias above.
            ResourceAliasRegistry.Register("supplierregistrationquestionnaireresponsesquestionnaireresponsesectionsquestionnaireresponsesquestionnaireresponsevalues", "questionnaireResponseSections.questionnaireResponses.questionnaireResponseValues.responseAttachments");
            // The value keeps the Pascal casing of the awards Links entry and extends its Versions
            // path by Multipliers.
            ResourceAliasRegistry.Register("awardsawardprojectawardprojectoverrideburdenschedulesversions", "AwardProject.AwardProjectOverrideBurdenSchedules.Versions.Multipliers");
        }
        /// <summary>
        /// Adds 24 route definitions to RestDataService.ProviderCache. Each key is a lowercased,
        /// separator-free path, like the alias keys in BeginCatalog. Top-level routes list one key
        /// field, and child routes list one field per level, with parent fields named by prefixing
        /// the parent resource. Nothing here depends on which schema SetSchemaName chose.
        /// </summary>
        public override void EndCatalog() {
            // Four-argument form: collection path, item template with a placeholder, a third
            // template that is null here, and the key field name. For expenses, the item template
            // is expenses/{expenseuniqid} and the key field is ExpenseId.
            RestDataService.ProviderCache.Add("expenses", new RouteDefinition("expenses", "expenses/{expenseuniqid}", (string)null, "ExpenseId"));
            // Unlike expenses, this entry passes the item template again as the third argument
            // rather than null. About half of the four-argument routes do the same.
            RestDataService.ProviderCache.Add("purchaserequisitions", new RouteDefinition("purchaseRequisitions", "purchaseRequisitions/{requisitionheaderuniqid}", "purchaseRequisitions/{requisitionheaderuniqid}", "RequisitionHeaderId"));
            RestDataService.ProviderCache.Add("expensereports", new RouteDefinition("expenseReports", "expenseReports/{expensereportuniqid}", (string)null, "ExpenseReportId"));
            // The four arguments: invoices, invoices/{invoiceuniqid} twice, and InvoiceId as the
            // key field.
            RestDataService.ProviderCache.Add("invoices", new RouteDefinition("invoices", "invoices/{invoiceuniqid}", "invoices/{invoiceuniqid}", "InvoiceId"));
            RestDataService.ProviderCache.Add("receivablesinvoices", new RouteDefinition("receivablesInvoices", "receivablesInvoices/{customertransactionuniqid}", "receivablesInvoices/{customertransactionuniqid}", "CustomerTransactionId"));
            RestDataService.ProviderCache.Add("draftpurchaseorders", new RouteDefinition("draftPurchaseOrders", "draftPurchaseOrders/{poheaderuniqid}", "draftPurchaseOrders/{poheaderuniqid}", "POHeaderId"));
            RestDataService.ProviderCache.Add("suppliers", new RouteDefinition("suppliers", "suppliers/{supplieruniqid}", (string)null, "SupplierId"));
            RestDataService.ProviderCache.Add("taxregistrations", new RouteDefinition("taxRegistrations", "taxRegistrations/{registrationuniqid}", (string)null, "RegistrationId"));
            RestDataService.ProviderCache.Add("receivablescreditmemos", new RouteDefinition("receivablesCreditMemos", "receivablesCreditMemos/{customertransactionuniqid}", (string)null, "CustomerTransactionId"));
            RestDataService.ProviderCache.Add("standardreceipts", new RouteDefinition("standardReceipts", "standardReceipts/{standardreceiptuniqid}", "standardReceipts/{standardreceiptuniqid}", "StandardReceiptId"));
            // The child collection path embeds the parent item as
            // invoices/{invoicesUniqID}/child/invoiceDff. The key list InvoicesInvoiceId,InvoiceId
            // names the parent field first and the row field second.
            RestDataService.ProviderCache.Add("invoicesinvoicedff", new RouteDefinition("invoices/{invoicesUniqID}/child/invoiceDff", "invoices/{invoicesUniqID}/child/invoiceDff/{InvoiceUniqId}", (string)null, "InvoicesInvoiceId,InvoiceId"));
            // Here the own field, InstallmentNumber, comes before the parent field,
            // InvoicesInvoiceId, so key-field order is not the same across child routes.
            RestDataService.ProviderCache.Add("invoicesinvoiceinstallments", new RouteDefinition("invoices/{invoicesUniqID}/child/invoiceInstallments", "invoices/{invoicesUniqID}/child/invoiceInstallments/{InstallmentNumberUniqId}", "invoices/{invoicesUniqID}/child/invoiceInstallments/{InstallmentNumberUniqId}", "InstallmentNumber,InvoicesInvoiceId"));
            RestDataService.ProviderCache.Add("invoicesinvoicelines", new RouteDefinition("invoices/{invoicesUniqID}/child/invoiceLines", "invoices/{invoicesUniqID}/child/invoiceLines/{LineNumberUniqId}", "invoices/{invoicesUniqID}/child/invoiceLines/{LineNumberUniqId}", "LineNumber,InvoicesInvoiceId"));
            // This is the deepest route: two /child/ hops, invoices to invoiceLines to
            // invoiceDistributions. It has three key fields, InvoicelinesLineNumber,
            // InvoicesInvoiceId and InvoiceDistributionId. Placeholder casing, {invoicesUniqID}
            // against {InvoicelinesUniqId}, is passed on as written.
            RestDataService.ProviderCache.Add("invoicesinvoicelinesinvoicedistributions", new RouteDefinition("invoices/{invoicesUniqID}/child/invoiceLines/{InvoicelinesUniqId}/child/invoiceDistributions", "invoices/{invoicesUniqID}/child/invoiceLines/{InvoicelinesUniqId}/child/invoiceDistributions/{InvoiceDistributionUniqId}", "invoices/{invoicesUniqID}/child/invoiceLines/{InvoicelinesUniqId}/child/invoiceDistributions/{InvoiceDistributionUniqId}", "InvoicelinesLineNumber,InvoicesInvoiceId,InvoiceDistributionId"));
            RestDataService.ProviderCache.Add("approvedsupplierlistsourcedocuments", new RouteDefinition("approvedSupplierListSourceDocuments", "approvedSupplierListSourceDocuments/{AslSourceDocumentsUniqId}", "approvedSupplierListSourceDocuments/{AslSourceDocumentsUniqId}", "AslSourceDocumentsId"));
            // The key list puts the row field AslSourceDocumentsId before the parent-prefixed
            // field, the reverse of the invoice DFF route.
            RestDataService.ProviderCache.Add("approvedsupplierlistsourcedocumentsdff", new RouteDefinition("approvedSupplierListSourceDocuments/{approvedSupplierListSourceDocumentsUniqId}/child/DFF", "approvedSupplierListSourceDocuments/{approvedSupplierListSourceDocumentsUniqId}/child/DFF/{AslSourceDocumentsUniqId}", "approvedSupplierListSourceDocuments/{approvedSupplierListSourceDocumentsUniqId}/child/DFF/{AslSourceDocumentsUniqId}", "AslSourceDocumentsId,ApprovedSupplierListSourceDocumentsAslSourceDocumentsId"));
            // There are three key fields, one per level: DraftPurchaseOrdersPOHeaderId,
            // LinesPOLineId and LineLocationId. The path skips from lines straight to schedules,
            // with no route registered for lines alone.
            RestDataService.ProviderCache.Add("draftpurchaseorderslinesschedules", new RouteDefinition("draftPurchaseOrders/{draftPurchaseOrdersUniqID}/child/lines/{LinesUniqId}/child/schedules", "draftPurchaseOrders/{draftPurchaseOrdersUniqID}/child/lines/{LinesUniqId}/child/schedules/{LineLocationUniqId}", "draftPurchaseOrders/{draftPurchaseOrdersUniqID}/child/lines/{LinesUniqId}/child/schedules/{LineLocationUniqId}", "DraftPurchaseOrdersPOHeaderId,LinesPOLineId,LineLocationId"));
            RestDataService.ProviderCache.Add("purchaserequisitionslines", new RouteDefinition("purchaseRequisitions/{purchaseRequisitionsUniqID}/child/lines", "purchaseRequisitions/{purchaseRequisitionsUniqID}/child/lines/{RequisitionLineUniqId}", "purchaseRequisitions/{purchaseRequisitionsUniqID}/child/lines/{RequisitionLineUniqId}", "PurchaseRequisitionsRequisitionHeaderId,RequisitionLineId"));
            // This child route passes null as the third argument, like the top-level suppliers
            // route it sits under.
            RestDataService.ProviderCache.Add("suppliersaddresses", new RouteDefinition("suppliers/{SuppliersUniqId}/child/addresses", "suppliers/{SuppliersUniqId}/child/addresses/{SupplierAddressUniqId}", (string)null, "SuppliersSupplierId,SupplierAddressId"));
            RestDataService.ProviderCache.Add("supplierscontacts", new RouteDefinition("suppliers/{SuppliersUniqId}/child/contacts", "suppliers/{SuppliersUniqId}/child/contacts/{SupplierContactUniqId}", (string)null, "SuppliersSupplierId,SupplierContactId"));
            // Two-argument form: the collection and item templates are joined by a semicolon in
            // one string, followed by the key-field list. No separate third template is given.
            RestDataService.ProviderCache.Add("standardreceiptsattachments", new RouteDefinition("standardReceipts/{standardreceiptsuniqid}/child/attachments;standardReceipts/{standardreceiptsuniqid}/child/attachments/{attacheddocumentuniqid}", "StandardReceiptsStandardReceiptId,AttachedDocumentId"));
            RestDataService.ProviderCache.Add("receivablesinvoicesattachments", new RouteDefinition("receivablesInvoices/{receivablesinvoicesuniqid}/child/attachments;receivablesInvoices/{receivablesinvoicesuniqid}/child/attachments/{attacheddocumentuniqid}", "ReceivablesInvoicesCustomerTransactionId,AttachedDocumentId"));
            RestDataService.ProviderCache.Add("receivablesinvoicesnotes", new RouteDefinition("receivablesInvoices/{receivablesinvoicesuniqid}/child/notes;receivablesInvoices/{receivablesinvoicesuniqid}/child/notes/{noteuniqid}", "ReceivablesInvoicesCustomerTransactionId,NoteId"));
            // This is the last route added. It uses the same two-argument semicolon form, with the
            // placeholder {receivablesCreditMemosUniqId} in mixed case, unlike the all-lowercase
            // placeholders in the other two-argument entries.
            RestDataService.ProviderCache.Add("receivablescreditmemosattachments", new RouteDefinition("receivablesCreditMemos/{receivablesCreditMemosUniqId}/child/attachments;receivablesCreditMemos/{receivablesCreditMemosUniqId}/child/attachments/{attacheddocumentuniqid}", "ReceivablesCreditMemosCustomerTransactionId,AttachedDocumentId"));
        }
    }
}
