/*
 * Builds error objects whose English messages can be shown in Japanese. A lookup table pairs each
 * known message with its translation. The shared instance p is passed to Jxw.a with every error
 * built through m.
 */
using System;

using EvdeFen.Raldebex;

namespace galveRel {
    internal class MQR : JRs {
        /// <summary>
        /// Keys must match the message text exactly, placeholders such as {0} included, or no
        /// translation is found.
        /// </summary>
        private RFJ<string, string> translations = null;

        protected internal MQR() {
            this.translations = new RFJ<string, string>();
            this.translations.p("The Id and CalendarId must be specified.", "IdとCalendarIdを指定する必要があります。");
            this.translations.p("The CalendarId must be specified.", "CalendarIdを指定する必要があります。");
            this.translations.p("You must provide the OAuth access token. Refer to the help documentation to obtain the access token.", "OAuthアクセストークンを提供する必要があります。アクセストークンの取得方法については、ヘルプドキュメントを参照してください。");
            this.translations.p("Authentication failed. Reenter your credentials.", "認証に失敗しました。認証情報を再入力してください。");
            this.translations.p("Authentication failed: {0}", "認証に失敗しました：{0}");
            this.translations.p("Internal error. _https1 must be initialized before calling EHttpRequest.", "内部エラー。EHttpRequestを呼び出す前に_https1を初期化する必要があります。");
            this.translations.p("The Id must be specified.", "Idを指定する必要があります。");
            this.translations.p("The EndDate or EndDateTime must be specified.", "EndDateまたはEndDateTimeを指定する必要があります。");
            this.translations.p("The StartDate or StartDateTime must be specified.", "StartDateまたはStartDateTimeを指定する必要があります。");
            this.translations.p("The Id, Destination, and CalendarId must be specified.", "Id、DestinationおよびCalendarIdを指定する必要があります。");
            this.translations.p("The summary must be specified.", "概要を指定する必要があります。");
            this.translations.p("The RemindersMethod and RemindersMinutes must be specified and must be equal.", "同値のRemindersMethodおよびRemindersMinutesを指定する必要があります。");
            this.translations.p("Only Email, Popup, or SMS are valid inputs for the RemindersMethod.", "Email、Popup、SMSのみがRemindersMethodのための有効な入力です。");
        }

        /// <summary>
        /// Returns the translation only when language equals Jxw.u and the table entry passes the
        /// JhI.JF check as non-empty. Otherwise the message comes back unchanged, for example an
        /// unlisted message or any other language.
        /// </summary>
        public string TH(string language, string message) {
            string result = message;

            if (language.Equals(Jxw.u)) {
                string translated = this.translations.Y(message);
                if (!JhI.JF(translated)) {
                    result = translated;
                }
            }
            return result;
        }

        /// <summary>
        /// Wraps Jxw.a with the shared instance. Callers throw the returned JIN, as MQg does with
        /// code "500".
        /// </summary>
        public static JIN m(string code, string message, params object[] args) {
            JIN error = Jxw.a(p, code, message, args);
            return error;
        }

        public static MQR p = new MQR();
    }
}
