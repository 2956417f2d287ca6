/*
 * Converts raw SAP values into forms the connector uses. Identifiers are stripped to ASCII
 * letters, digits and underscores, and trailing-minus numbers get a leading minus. YYYYMMDD dates
 * become yyyy-MM-dd and HHMMSS times become HH:mm:ss. ConvertSapDate and ConvertSapTime parse
 * fixed positions, check ranges, and hand valid values to FormatDate and FormatTime, which fill
 * fixed-size char arrays digit by digit through CreateInt, CreateInt2 and GetChar. The nested
 * FieldDescriptor holds column metadata and maps its ABAP type code to a data type name, size and
 * scale the first time the type or precision is requested.
 */
using System;

namespace SapConnector {
    class SapValueConverter {

        public SapValueConverter() {
        }
        /// <summary>
        /// Converts the input SAP String to a String suitable for C# use
        /// </summary>
        /// <param name="sapString"></param>
        /// <returns></returns>
        public static string SanitizeIdentifier(string sapString) {
            // Null gives null, and an empty string gives an empty string.
            if (sapString == null) {
                return null;
            }
            char[] chars = sapString.ToCharArray();
            string returnString = "";
            for (int i = 0; i < chars.Length; i++) {
                // Only ASCII letters, digits and underscore are kept. Everything else, including
                // spaces, hyphens and non-ASCII letters, is dropped, so "MATNR-01 x" gives
                // "MATNR01x".
                if ((chars[i] >= 'A' && chars[i] <= 'Z') ||
                    (chars[i] >= 'a' && chars[i] <= 'z') ||
                    (chars[i] >= '0' && chars[i] <= '9') ||
                    chars[i] == '_') {
                    returnString += chars[i];
                }
            }
            return returnString;
        }

        protected internal static bool IsDigits(string strNumber) {
            // An empty string gives false. Otherwise the result is true only if every char is an
            // ASCII digit, so "0042" gives true and "4.2" gives false.
            bool numbers = !CommonHelpers.IsNullOrEmpty(strNumber);
            for (int i = 0; i < strNumber.Length; i++ ) {
                char c = strNumber[i];
                if (c < '0' || c > '9') {
                    numbers = false;
                    break;
                }
            }
            return numbers;
        }

        /// <summary>
        /// This array and LanguageCodes each hold 41 entries.
        /// </summary>
        public static char[] CodeAlphabet = new char[] { 'a', 'A', 'W', 'c', '1', 'M', '6', 'C', 'K', 'N', 'E', '9', 'U', 'F', 'D', 'G', 'B', 'H', 'b', 'i', 'I', 'J', '3', 'Y', 'X', '7', 'O', 'L', 'P', 'Z', '4', 'R', '0', 'd', 'Q', '5', 'S', 'V', '2', 'T', '8' };
        public static string[] LanguageCodes = new string[] {"AF", "AR", "BG", "CA", "ZH", "ZF", "HR", "CS", "DA", "NL", "EN", "ET", "FI", "FR", "DE", "EL", "HE", "HU", "IS", "ID", "IT", "JA", "KO", "LV", "LT", "MS", "NO", "PL", "PT", "Z1", "RO", "RU", "SR", "SH", "SK", "SL", "ES", "SV", "TH", "TR", "UK"};

        /// <summary>
        /// Moves a trailing minus to the front, so "12.5-" becomes "-12.5"; spaces are first
        /// removed.
        /// </summary>
        public string NormalizeTrailingMinus(string parameterName) {
            // The trailing-minus test runs before spaces are removed, so "3 -" becomes "-3" but
            // "3- " is returned unchanged. Values without a trailing minus keep their spaces.
            if (!CommonHelpers.IsNullOrEmpty(parameterName) && parameterName[parameterName.Length - 1] == '-') {
                parameterName = parameterName.Replace(" ", "");
                parameterName = parameterName.Substring(0,parameterName.Length - 1);
                parameterName = "-" + parameterName;
            }
            return parameterName;
        }

        public string ConvertSapDate(string sapDate, int currentCharacterPosition, int trackLength) {  //YYYYMMDD
            // sapDate must hold at least eight characters, with numeric text at these positions;
            // otherwise Substring or Int32.Parse throws.
            int year = Int32.Parse(sapDate.Substring(0, 4));
            int month = Int32.Parse(sapDate.Substring(4, 2));
            int day = Int32.Parse(sapDate.Substring(6, 2));

            // An all-zero value such as "00000000" fails the year check and yields null. The day
            // check ignores month length, so a day past the month's end reaches the DateTime
            // constructor, which throws ArgumentOutOfRangeException.
            if (year > 0 && month > 0 && month < 13 && day > 0 && day < 32) {
                DateTime date = new DateTime(year, month, day);
                sapDate = FormatDate(date);
            } else {
                sapDate = null;
            }
            return sapDate;
        }
        public string ConvertSapTime(string sapTime) {  //HHMMSS
            int hours = Int32.Parse(sapTime.Substring(0, 2));
            int minutes = Int32.Parse(sapTime.Substring(2, 2));
            int seconds = Int32.Parse(sapTime.Substring(4, 2));

            // "123456" gives "12:34:56". "240000" fails the hour check and yields null. A field
            // such as "-1" parses to a negative value and also yields null.
            if (hours >= 0 && hours <= 23 && minutes >= 0 && minutes < 60 && seconds >= 0 && seconds < 60) {
                sapTime = FormatTime(hours, minutes, seconds);
            } else {
                sapTime = null;
            }
            return sapTime;
        }

        /// <summary>
        /// The result is always ten chars, with each part zero-padded; year 987 is written as
        /// "0987" and month 3 as "03".
        /// </summary>
        public string FormatDate(DateTime dt) {
            //automatically converts to isostd date
            char[] c = new char[10];

            CreateInt2(c, 0, dt.Year);

            c[4] = '-';
            CreateInt(c, 5, dt.Month);

            c[7] = '-';
            CreateInt(c, 8, dt.Day);
            string formattedDate = new string(c);
            return formattedDate;
        }

        public string FormatTime(int hour, int minute, int second) {
            char[] c = new char[8];
            CreateInt(c, 0, hour);

            c[2] = ':';
            CreateInt(c, 3, minute);

            c[5] = ':';
            CreateInt(c, 6, second);
            string formattedTime = new string(c);
            return formattedTime;
        }

        /// <summary>
        /// Writes the tens and units of value, so 7 gives '0','7'. Only values 0–99 give two
        /// digits, because GetChar does not clamp its input.
        /// </summary>
        private static void CreateInt(char[] array, int startPosition, int value) {
            array[startPosition] = GetChar(value / 10);
            array[startPosition + 1] = GetChar(value % 10);
        }

        /// <summary>
        /// Writes thousands, hundreds, tens and units, so 987 gives '0','9','8','7'. The thousands
        /// digit is not reduced mod 10, so values must stay below 10000, which DateTime years do.
        /// </summary>
        private static void CreateInt2(char[] array, int startPosition, int value) {
            array[startPosition] = GetChar(value / 1000);
            array[startPosition + 1] = GetChar((value / 100) % 10);
            array[startPosition + 2] = GetChar((value / 10) % 10);
            array[startPosition + 3] = GetChar(value % 10);
        }

        private static char GetChar(int i) {
            char returnChar = (char)(i + '0');
            return returnChar;
        }

        /// <summary>
        /// Column metadata. DataType, Size and Scale are derived from TypeCode, RawLength,
        /// DataElement and MaxLength the first time GetDataType or GetPrecision is called.
        /// </summary>
        public sealed class FieldDescriptor 
        {
            public string FieldName;
            public string Label;
            public string Alias;
            public string TableName;
            public string TypeCode;
            public string DataElement;
            public string Description;
            public string RawLength;
            public int Position;
            public int MaxLength;
            public int Size;
            public bool IsKey;
            public int Scale;

            /// <summary>
            /// The empty string marks the type as unresolved. A TypeCode that ResolveDataType does
            /// not recognise leaves it empty, so resolution repeats on every later call.
            /// </summary>
            public string DataType = "";

            /**
             * Creates a new instance of FieldDescriptor.
             */
            public FieldDescriptor() {
            }

            /**
             * Copies the field metadata into the given field metadata object.
             */
            public void CopyTo(SapValueConverter.FieldDescriptor fieldMetadataCopy) {
                // All fourteen fields are copied, including DataType. A copy made after resolution
                // keeps the adjusted Size and Scale and does not resolve again; a copy made before
                // resolution adjusts its own Size when first asked.
                fieldMetadataCopy.FieldName = FieldName;
                fieldMetadataCopy.Label = Label;
                fieldMetadataCopy.Alias = Alias;
                fieldMetadataCopy.TableName = TableName;
                fieldMetadataCopy.TypeCode = TypeCode;
                fieldMetadataCopy.DataElement = DataElement;
                fieldMetadataCopy.Description = Description;
                fieldMetadataCopy.RawLength = RawLength;
                fieldMetadataCopy.Position = Position;
                fieldMetadataCopy.MaxLength = MaxLength;
                fieldMetadataCopy.IsKey = IsKey;
                fieldMetadataCopy.Size = Size;
                fieldMetadataCopy.DataType = DataType;
                fieldMetadataCopy.Scale = Scale;
            }

            /**
             * Gets the data type based upon the ABAP type.
             *
             * @return the data type based upon the ABAP type
             */
            public string GetDataType() {
                if ("".Equals(DataType)) {
                    ResolveDataType();
                }
                return DataType;
            }

            /**
             * Gets the number of decimal places based upon the ABAP type.
             *
             * @return the number of decimal places
             */
            public int GetPrecision() {
                if ("".Equals(DataType)) {
                    ResolveDataType();
                }
                return Scale;
            }

            private void ResolveDataType() {
                // RawLength is used only as the scale of packed (P) fields.
                int rawLength = CommonHelpers.ParseInteger(RawLength);

                if ("C".Equals(TypeCode)) {
                    DataType = "string";
                } else if ("N".Equals(TypeCode)) {
                    DataType = "string";
                } else if ("D".Equals(TypeCode)) {
                    DataType = "date";
                } else if ("T".Equals(TypeCode)) {
                    DataType = "time";
                } else if ("X".Equals(TypeCode)) {
                    DataType = "string";
                } else if ("I".Equals(TypeCode)) {
                    // Integers get a fixed size of 10 and scale 0, whatever Size held before.
                    DataType = "int";
                    Scale = 0;
                    Size = 10;
                } else if ("P".Equals(TypeCode)) {
                    DataType = "double";
                    Scale = rawLength;
                    // Size becomes a digit count through Size * 2 - 1, so Size 7 with RawLength
                    // "2" gives Scale 2 and Size 13. The stored Size is changed here, and this
                    // happens only once because DataType has already been set to a non-empty
                    // value.
                    Size = Size * 2 - 1;

                    if (DataElement.Equals("QUAN") || DataElement.Equals("DEC")) {
                        DataType = "decimal";
                    }
                    // If the digit count does not exceed the scale and MaxLength is larger than
                    // the scale, MaxLength is used instead. For example, Size 1, Scale 3 and
                    // MaxLength 5 give Size 5.
                    if (Size <= Scale && MaxLength > Scale) {
                        Size = MaxLength;
                    }
                } else if ("F".Equals(TypeCode)) {
                    DataType = "double";
                    Scale = 16;
                    Size = 16;
                } else if ("b".Equals(TypeCode)) {
                    // The b and s codes give int with sizes 3 and 6 and leave Scale unchanged.
                    // Type code checks are case-sensitive, so "B" matches no branch.
                    DataType = "int";
                    Size = 3;
                } else if ("s".Equals(TypeCode)) {
                    DataType = "int";
                    Size = 6;
                } else if ("g".Equals(TypeCode) ||
                            "y".Equals(TypeCode) ||
                            "u".Equals(TypeCode) ||
                            "v".Equals(TypeCode) ||
                            "h".Equals(TypeCode) ||
                            "l".Equals(TypeCode)) {
                    DataType = "string";
                }
            }
        }
    }
}
