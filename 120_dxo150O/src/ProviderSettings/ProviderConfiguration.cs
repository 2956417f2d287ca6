/*
 * Sets up process-wide provider state: a static constructor fills a shared option store with
 * default values and registers types under uppercase string keys, and BuildPipeline builds a chain
 * of request handlers for one connection. Each handler is built around the one made before it, so
 * calls enter at the outermost result handler and pass inward to the base handler, which has no
 * next handler. Mode N adds a read-only layer between caching and transactions.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Xml.XPath;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;

namespace ProviderSettings
{
    internal class ProviderConfiguration
    {
        /// <summary>
        /// Shared lookup from string keys to types; the static constructor fills it before any
        /// other member of the class can be used.
        /// </summary>
        public static LookupTable<string, Type> TypeRegistry = new LookupTable<string, Type>();

        public static LookupTable<string, Type> DefaultTypeRegistry = null;

        /// <summary>
        /// Static and shared by every caller; the static constructor calls it once for each default
        /// value below.
        /// </summary>
        public static OptionStore Settings = new OptionStore();
        /// <summary>
        /// Builds from the inside out, because each handler's constructor takes the handler it
        /// wraps, so a handler can only wrap one that already exists. In mode N the chain is
        /// Result, Throttling, Transaction, ReadOnly, Caching, Base; any other mode drops ReadOnly.
        /// A new chain is made on every call.
        /// </summary>
        public static IRequestHandler BuildPipeline(ConnectionInfo connection, ProviderMode mode)
        {
            IRequestHandler pipeline;
            IRequestHandler transactionHandler;

            // A null next handler marks the inner end of the chain.
            IRequestHandler baseHandler = new BaseRequestHandler(connection, (IRequestHandler)null);
            IRequestHandler cachingHandler = new CachingHandler(connection, baseHandler);

            if (mode == ProviderMode.N)
            {
                IRequestHandler readOnlyHandler = new ReadOnlyHandler(connection, cachingHandler);
                transactionHandler = new TransactionHandler(connection, readOnlyHandler);
            }
            else
                transactionHandler = new TransactionHandler(connection, cachingHandler);


            IRequestHandler throttlingHandler = new ThrottlingHandler(connection, transactionHandler);
            // The flag is true only in mode N, which matches whether the read-only layer was added
            // above.
            IRequestHandler resultHandler = new ResultHandler(connection, throttlingHandler, mode == ProviderMode.N);

            pipeline = resultHandler;

            return pipeline;
        }
        /// <summary>
        /// Runs once, before the first use of any static member, so Settings and TypeRegistry
        /// already hold these entries when BuildPipeline or any reader runs. Each option key is a
        /// raw number cast to OptionKey.
        /// </summary>
        static ProviderConfiguration()
        {
            DefaultTypeRegistry = null;
            Settings.g((OptionKey)178, (object)"*");
            Settings.g((OptionKey)118, (object)new string[] { "UpdatedDateUTC", "CreatedDateUTC" });
            Settings.g((OptionKey)121, (object)new string[]
            {
                "AgedPayablesByContact",
                "AgedReceivablesByContact",
                "BankStatement",
                "BudgetLines",
                "ContactCISSettings",
                "ContactGroups",
                "ExpenseClaimPayments",
                "ExpenseClaimReceipts",
                "HistoryBankTransactions",
                "HistoryBankTransfers",
                "HistoryBatchPayments",
                "HistoryContacts",
                "HistoryCreditNotes",
                "HistoryExpenseClaims",
                "HistoryInvoices",
                "HistoryItems",
                "HistoryOverpayments",
                "HistoryPayments",
                "HistoryPrepayments",
                "HistoryPurchaseOrders",
                "HistoryReceipts",
                "HistoryRepeatingInvoices"
            });
            Settings.g((OptionKey)117, (object)false);
            Settings.g((OptionKey)58, (object)true);
            Settings.g((OptionKey)65, (object)true);
            Settings.g((OptionKey)5, (object)true);
            Settings.g((OptionKey)186, (object)new string[] { "ReadOnly", "NotExists" });
            Settings.g((OptionKey)187, (object)new string[] { "ReadOnly", "NotExists" });
            Settings.g((OptionKey)124, (object)10000);
            Settings.g((OptionKey)79, (object)DataFormat.O);
            Settings.g((OptionKey)106, (object)typeof(TableDescriptor));
            Settings.g((OptionKey)141, (object)CacheMode.N);
            Settings.g((OptionKey)103, (object)typeof(ColumnDescriptor));
            Settings.g((OptionKey)74, (object)new string[] { "XeroAppAuthentication", "CertificateStore" });
            Settings.g((OptionKey)122, (object)true);
            Settings.g((OptionKey)93, (object)new string[] { "TICKS" });
            Settings.g((OptionKey)193, (object)true);
            Settings.g((OptionKey)42, (object)typeof(PropertyDescriptor));
            TypeRegistry.s("MELMETRO.XEROADOOPS.TESTCONNECTION", typeof(XeroClearTenantCacheCommand));
            TypeRegistry.s("MELMETRO.XEROADOOPS.XERO", typeof(XeroRequestBuilder));
            // The OAUTH and STOREDPROCEDURES keys map to the same type.
            TypeRegistry.s("MELMETRO.XEROADOOPS.OAUTH", typeof(XeroOperationDispatcher));
            TypeRegistry.s("MELMETRO.XEROADOOPS.STOREDPROCEDURES", typeof(XeroOperationDispatcher));
            TypeRegistry.s("MELMETRO.XEROADOOPS.REPORTS", typeof(XeroStoredProcedureCommand));
            TypeRegistry.s("MELMETRO.XEROADOOPS.TENANTS", typeof(XeroTenantsCommand));
        }
    }
}
