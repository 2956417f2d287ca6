using System;
namespace Archiving {
	class ErrorFactory : ErrorMessageBase {
		public static ErrorFactory Default = new ErrorFactory();
		private KeyedStore<string, string> messages = null;
		protected internal ErrorFactory() {
			messages = new KeyedStore<string, string>();
		}
        /// <summary>
        /// This is a generic interface for returning messages different from defaults.
        /// </summary>
		public string GetSettingOrDefault(string key, string defaultMessage) {
			bool f = !key.Equals(HttpConstants.t);
			if (!f) {
                string message = messages.e(defaultMessage);
				f = StringUtil.IsBlank(message);
				if (!f) {
					return message;
				}
			}
			return defaultMessage;
		}
        /// <summary>
        /// Helper to get the message for a given error code.
        /// </summary>
		public static string FormatMessage(string message, params Object[] args) {
			return HttpConstants.c(Default, message, args);
		}
        /// <summary>
        /// Helper to create a new exception.
        /// </summary>
        public static LogException BuildError(string key, string message, params Object[] args) {
			return HttpConstants.O(Default, key, message, args);
		}
        /// <summary>
        /// Helper to create a new exception.
        /// </summary>
        public static LogException CreateError(int code, string message, params Object[] args) {
			return CreateErrorWithCode(code, ErrorCode.General, message, args);
		}
        /// <summary>
        /// Helper to create a new exception.
        /// </summary>
        public static LogException CreateErrorWithCode(int code, ErrorCode category, string message, params Object[] args) {
			ErrorCode w = category;
			return ExceptionFactory.CreateDefaultError(BuildErrorInfo(code, w, message, args));
		}
        /// <summary>
        /// Helper to create a new exception.
        /// </summary>
        public static ErrorReport BuildErrorInfo(int code, ErrorCode category, string message, params Object[] args)
        {
            return new ErrorReport.ErrorReportBuilder().SetCode(code).SetCategory(category)
            	.SetResourceMessage(Default, message, args)
                .GetReport();
        }
	}
}
