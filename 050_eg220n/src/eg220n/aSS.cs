/*
 * Supplies Japanese translations for the connector's English error messages and builds errors from
 * them. The constructor fills R with English text as key and Japanese text as value. yk swaps a
 * message for its translation only when the culture equals cTm.F. i hands the shared instance E,
 * with the code, message and arguments, to cTm.t.
 */
using System;
using cTm = EvdeFen.Raldebex.GoogleCalendar.cbX;
using cay = eb102w.cay;
using EBv = eb102w.EBv;
using EvdeFen.Raldebex.GoogleCalendar;

namespace eg220n {
	internal class aSS : cbX {
		private bhw<string, string> R = null;
		
		protected internal aSS() {
			// Keys must match the message given to yk character for character, including the final
			// period; a message with no exact key stays untranslated.
			R = new bhw<string, string>();
				R.K("The Id and CalendarId must be specified.", "IdとCalendarIdを指定する必要があります。");
				R.K("The CalendarId must be specified.", "CalendarIdを指定する必要があります。");
				R.K("You must provide the OAuth access token. Refer to the help documentation to obtain the access token.", "OAuthアクセストークンを提供する必要があります。アクセストークンの取得方法については、ヘルプドキュメントを参照してください。");
				R.K("Authentication failed. Reenter your credentials.", "認証に失敗しました。認証情報を再入力してください。");
				R.K("Authentication failed: {0}", "認証に失敗しました：{0}");
				R.K("Internal error. _https1 must be initialized before calling EHttpRequest.", "内部エラー。EHttpRequestを呼び出す前に_https1を初期化する必要があります。");				
				R.K("The Id must be specified.", "Idを指定する必要があります。");				
				R.K("The EndDate or EndDateTime must be specified.", "EndDateまたはEndDateTimeを指定する必要があります。");						
				R.K("The StartDate or StartDateTime must be specified.", "StartDateまたはStartDateTimeを指定する必要があります。");						
				R.K("The Id, Destination, and CalendarId must be specified.", "Id、DestinationおよびCalendarIdを指定する必要があります。");						
				R.K("The summary must be specified.", "概要を指定する必要があります。");						
				R.K("The RemindersMethod and RemindersMinutes must be specified and must be equal.", "同値のRemindersMethodおよびRemindersMinutesを指定する必要があります。");										
				R.K("Only Email, Popup, or SMS are valid inputs for the RemindersMethod.", "Email、Popup、SMSのみがRemindersMethodのための有効な入力です。");
		}

		// Returns the string in the default 'en-us' or a valid localized string in the
		// current culture info if it exists; otherwise, returns the default.
		public string yk(string culture, string message) {
			var result = message;
			// Example: yk(cTm.F, "The Id must be specified.") yields the Japanese entry, while any
			// other culture, or a message missing from R or mapped to an empty value, returns
			// message unchanged.
			if (culture.Equals(cTm.F))
			{
				var localized = R.D(message);
				if (!cwn.sH(localized))
				{
					result = localized;
				}
			}
			return result;
		}

		// Called when the message needs arguments.
		public static cXD i(string code, string message, params object[] args) {
			var error = cTm.t(E, code, message, args);
			return error;
		}
		
		/// <summary>
		/// The one shared instance that i passes to cTm.t.
		/// </summary>
		public static aSS E = new aSS();
	}
}
