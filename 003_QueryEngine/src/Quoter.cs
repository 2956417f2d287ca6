/*
 * Holds an identifier pattern, a parameter pattern and case and quoting flags, and turns names
 * into quoted identifiers. Format quotes each dot-separated part on its own, while FormatWhole
 * quotes the name as one piece. Both first apply the case setting, with upper case taking
 * precedence over lower. The three static instances are shared, so dialects take a Clone before
 * use.
 */
using System;

namespace QueryEngine
{
    /// <summary>
    /// Default escape mechanism. Defines the escape pattern for column
    /// names and values.
    /// </summary>
    internal class Quoter {

        /// <summary>
        /// The seven-argument constructor leaves escaped false for all three instances.
        /// </summary>
        public static Quoter BracketQuoted = new Quoter("[{0}]", "@{0}", true, false, true, false, false);//默认： [表].[字段] / 查询参数：@参数名
        public static Quoter BracketUnquotedCase = new Quoter("[{0}]", "@{0}", false, true, false, false, false);
        public static Quoter BacktickQuoted = new Quoter("`{0}`", "@{0}", true, false, true, false, false);//MySql

        private string identifierFormat;
        private string parameterFormat;
        private bool upperCase;
        private bool lowerCase;
        private bool delimited;
        private bool trimmed;
        private bool forced;
        private bool wholeName = false;
        private bool escaped = false;

        public Quoter(string identifierFormat, string parameterFormat, bool delimited, bool trimmed, bool forced,
                   bool upperCase, bool lowerCase, bool escaped) {
            this.identifierFormat = identifierFormat;
            this.parameterFormat = parameterFormat;
            this.upperCase = upperCase;
            this.lowerCase = lowerCase;
            this.delimited = delimited;
            this.trimmed = trimmed;
            this.forced = forced;
            this.escaped = escaped;
        }

        /// <summary>
        /// Shorthand for the eight-argument constructor with escaped set to false.
        /// </summary>
        public Quoter(string identifierFormat, string parameterFormat, bool delimited, bool trimmed, bool forced,
                  bool upperCase, bool lowerCase) : this(identifierFormat, parameterFormat, delimited, trimmed,
                                                          forced, upperCase, lowerCase, false) {
        }

        /// <summary>
        /// Leaves every field at its default; only Clone uses it, and Clone then assigns every
        /// field.
        /// </summary>
        private Quoter() {
        }

        public bool IsDelimited() {
            bool result = delimited;
            return result;
        }

        public bool IsTrimmed() {
            bool result = trimmed;
            return result;
        }

        public bool IsForced() {
            bool result = forced;
            return result;
        }

        public bool IsUpperCase() {
            bool result = upperCase;
            return result;
        }

        public void SetUpperCase(bool value) {
            upperCase = value;
        }

        public bool IsLowerCase() {
            bool result = lowerCase;
            return result;
        }

        public void SetLowerCase(bool value) {
            lowerCase = value;
        }

        public bool IsEscaped() {
            bool result = escaped;
            return result;
        }
        /// <summary>
        /// 转换表名
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public string Format(string name) {
            SqlBuilder builder;
            // Null and empty names come back unchanged, as does a lone "*", so a wildcard column
            // is never quoted.
            if (name == null || !(name.Length > 0)) {
                return name;
            }

            if ("*".Equals(name)) {
                return name;
            }
            //是否强制转大写
            if (IsUpperCase()) {
                // Trimming happens only together with a case change; with neither flag set,
                // surrounding spaces end up inside the quotes.
                name = name.Trim().ToUpper();
            }
                //是否强制小写
            else if (IsLowerCase()) {
                name = name.Trim().ToLower();
            }

            builder = new SqlBuilder();
            if (wholeName) {
                builder.Append(string.Format(identifierFormat, name));
            } else {
                // For example, with BracketQuoted "dbo.users" becomes "[dbo].[users]", and "t.*"
                // becomes "[t].*" because a "*" part is left bare.
                string[] parts = name.Split('.');
                for (int index = 0; index < parts.Length; ++index) {
                    if (index > 0) {
                        builder.Append(".");
                    }
                    builder.Append("*".Equals(parts[index]) ? parts[index]
                        : string.Format(identifierFormat, parts[index]));
                }
            }

            return builder.ToString();
        }
        /// <summary>
        /// 转换字段名
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public string FormatWhole(string name) {
            SqlBuilder builder;
            if (name == null || !(name.Length > 0)) {
                return name;
            }

            if ("*".Equals(name)) {
                return name;
            }
            if (IsUpperCase()) {
                name = name.Trim().ToUpper();
            } else if (IsLowerCase()) {
                name = name.Trim().ToLower();
            }

            builder = new SqlBuilder();
            // For example, with BacktickQuoted "a.b" becomes "`a.b`", with no splitting at the
            // dot.
            builder.Append(string.Format(identifierFormat, name));
            return builder.ToString();
        }
        /// <summary>
        /// [{0}]
        /// </summary>
        /// <returns></returns>
        public string GetIdentifierFormat() {
            return identifierFormat;
        }
        /// <summary>
        /// 入参格式 @{0}
        /// </summary>
        /// <returns></returns>
        public string GetParameterFormat() {
            return parameterFormat;
        }

        /// <summary>
        /// Copies every field, including escaped and wholeName, so the copy formats exactly like
        /// the source while its case setters act on the copy alone.
        /// </summary>
        public Quoter Clone() {
            Quoter copy=new Quoter();
            copy.identifierFormat = identifierFormat;
            copy.parameterFormat = parameterFormat;
            copy.upperCase = upperCase;
            copy.lowerCase = lowerCase;
            copy.delimited = delimited;
            copy.trimmed = trimmed;
            copy.forced = forced;
            copy.wholeName = wholeName;
            copy.escaped = escaped;

            return copy;
        }
    }
}
