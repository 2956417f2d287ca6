/*
 * Holds static provider configuration: a DAC of options filled once by the static constructor, a
 * table from string keys to Type, and the factory p. p stacks providers, each wrapping the one
 * before: DTM, DTY, XCE (only for DAn.H), zJ, vY, and finally XeroSlicingProvider.
 */
using System;
namespace dxo220r {
	internal class XeroProviderSettings {
		public static XTO<string, Type> i;
		public static XTO<string, Type> X;
		public static DAC S;
		public static iO p(uB connection, DAn mode) {
			iO baseProvider = new DTM(connection, null);
			iO tableProvider = new DTY(connection, baseProvider);
			iO cachingProvider;
			if (mode == DAn.H) {
				iO extendedProvider = new XCE(connection, tableProvider);
				cachingProvider = new zJ(connection, extendedProvider);
			} else {
				cachingProvider = new zJ(connection, tableProvider);
			}
			iO outerProvider = new vY(connection, cachingProvider);
			// mode == DAn.H becomes the slicingEnabled flag, so other modes never run
			// XeroSliceSupport.h before execution.
			return new XeroSlicingProvider(connection, outerProvider, mode == DAn.H);
		}
		static XeroProviderSettings() {
			XeroProviderSettings.i = new XTO<string, Type>();
			XeroProviderSettings.X = null;
			XeroProviderSettings.S = new DAC();
			XeroProviderSettings.S.p(DAu.j0, "*");
			// settings aliases S, so arrays passed through it land in the same DAC.
			DAC settings = XeroProviderSettings.S;
			string[] names = new string[2];
			names[0] = "UpdatedDateUTC";
			names[1] = "CreatedDateUTC";
			settings.p(DAu.jW, names);
			// names is rebound to a new array each time, so arrays already passed to p are not
			// altered.
			names = new string[22];
			names[0] = "AgedPayablesByContact";
			names[1] = "AgedReceivablesByContact";
			names[2] = "BankStatement";
			names[3] = "BudgetLines";
			names[4] = "ContactCISSettings";
			names[5] = "ContactGroups";
			names[6] = "ExpenseClaimPayments";
			names[7] = "ExpenseClaimReceipts";
			names[8] = "HistoryBankTransactions";
			names[9] = "HistoryBankTransfers";
			names[10] = "HistoryBatchPayments";
			names[11] = "HistoryContacts";
			names[12] = "HistoryCreditNotes";
			names[13] = "HistoryExpenseClaims";
			names[14] = "HistoryInvoices";
			names[15] = "HistoryItems";
			names[16] = "HistoryOverpayments";
			names[17] = "HistoryPayments";
			names[18] = "HistoryPrepayments";
			names[19] = "HistoryPurchaseOrders";
			names[20] = "HistoryReceipts";
			names[21] = "HistoryRepeatingInvoices";
			settings.p(DAu.jk, names);
			XeroProviderSettings.S.p(DAu.ji, false);
			XeroProviderSettings.S.p(DAu.Q, true);
			XeroProviderSettings.S.p(DAu.P, true);
			XeroProviderSettings.S.p(DAu.p, true);
			XeroProviderSettings.S.p(DAu.kG, 10000);
			XeroProviderSettings.S.p(DAu.K, Dur.e);
			XeroProviderSettings.S.p(DAu.kL, typeof(XeroSliceSupport));
			names = new string[2];
			names[0] = "XeroAppAuthentication";
			names[1] = "CertificateStore";
			settings.p(DAu.C, names);
			XeroProviderSettings.S.p(DAu.kE, true);
			names = new string[1];
			names[0] = "TICKS";
			settings.p(DAu.J, names);
			// OAUTH and STOREDPROCEDURES both map to Sif, and X stays null since nothing here
			// assigns it.
			XeroProviderSettings.i.T("MELMETRO.XEROADOOPS.TESTCONNECTION", typeof(Siv));
			XeroProviderSettings.i.T("MELMETRO.XEROADOOPS.XERO", typeof(SiE));
			XeroProviderSettings.i.T("MELMETRO.XEROADOOPS.OAUTH", typeof(Sif));
			XeroProviderSettings.i.T("MELMETRO.XEROADOOPS.STOREDPROCEDURES", typeof(Sif));
			XeroProviderSettings.i.T("MELMETRO.XEROADOOPS.REPORTS", typeof(SiW));
			XeroProviderSettings.i.T("MELMETRO.XEROADOOPS.TENANTS", typeof(Siq));
		}
	}
}
