/*
 * Gives the FileWriters code three small helpers: string lookups grouped under an upper-cased
 * name, wrappers around AES decryption and Windows data protection that return or accept Base64
 * text, and a DataTable preset with the columns of a column-schema description. ProviderSettings
 * hands out instances that share one dictionary per group from a static map. The Crypto methods
 * are static and hold no state. SchemaTable defines its columns in its constructor, so a new
 * instance is ready to receive rows.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Security.Cryptography;

namespace FileWriters {
    /// <summary>
    /// Each instance reads from a single dictionary of code/value pairs, chosen by GetSettings.
    /// </summary>
    internal class ProviderSettings
    {
        /// <summary>
        /// Maps an upper-cased group name to its dictionary; it is shared by every instance that
        /// GetSettings hands out.
        /// </summary>
        static Dictionary<string, Dictionary<string, string>> settings = CreateSettings();
        /// <summary>
        /// Starts empty, so an instance built for an unknown group answers every lookup with null.
        /// </summary>
        Dictionary<string, string> values = new Dictionary<string, string>();

        private static Dictionary<string, Dictionary<string, string>> CreateSettings()
        {
            return new Dictionary<string, Dictionary<string, string>>();
        }

        /// <summary>
        /// Upper-cases the code before the lookup, so only keys stored in upper case can ever
        /// match; a null or empty code, or a missing key, gives null.
        /// </summary>
        public string GetValue(string code)
        {
            string result = null;
            if (! string.IsNullOrEmpty(code))
            {
                code = code.ToUpper();
                if (values.ContainsKey(code))
                {
                    result = values[code];
                }
            }

            return result;
        }

        /// <summary>
        /// Also false when the key exists but its stored value is null, because the test goes
        /// through GetValue.
        /// </summary>
        public bool HasValue(string code)
        {
            return (GetValue(code) != null);
        }

        /// <summary>
        /// Copies the keys into a fresh array in the dictionary's enumeration order; changing the
        /// array leaves the dictionary untouched.
        /// </summary>
        public string[] GetValues()
        {
            var keys = values.Keys;
            string[] result = new string[values.Count];
            int i = 0;
            foreach (string item in keys)
            {
                result[i++] = item;
            }

            return result;
        }

        public static ProviderSettings GetFacebookSettings()
        {
            return ProviderSettings.GetSettings("Facebook");
        }

        /// <summary>
        /// A null name throws on ToUpper. The lookup ignores case, so "abc" and "ABC" find the same
        /// group.
        /// </summary>
        public static ProviderSettings GetSettings(string language)
        {
            string key = language.ToUpper();
            ProviderSettings result = new ProviderSettings();
            if (settings.ContainsKey(key))
            {
                // Assigns the shared dictionary by reference, so edits made through one instance's
                // values are seen by every other instance of the same group.
                result.values = settings[key];
            }

            return result;
        }

    }


    /// <summary>
    /// encryption class
    /// </summary>
    internal class Crypto
    {
        /// <summary>
        /// Returns the raw decrypted bytes and leaves text decoding to the caller.
        /// </summary>
        public static byte[] DecryptAes(string password, string source)
        {
            byte[] R;
            // This check sits outside the try, so this exception reaches the caller unwrapped.
            if (password.Length > 16)
            {
                throw new Exception("The password of decrypt should be less than 16 bit.");
            }
            if (password.Length < 16)
            {
                // Pads to exactly 16 characters, e.g. "abc" becomes "abc" plus 13 spaces. With
                // one-byte characters the UTF-8 key is then 16 bytes, a 128-bit AES key.
                password = password.PadRight(16, ' ');
            }
            try
            {
                byte[] ocByte = System.Text.Encoding.UTF8.GetBytes(password);
                RijndaelManaged mRijndaelManaged = new RijndaelManaged();
                mRijndaelManaged.Key = ocByte;
                // ECB mode needs no IV, so only the key and the ciphertext are needed to decrypt.
                mRijndaelManaged.Mode = System.Security.Cryptography.CipherMode.ECB;
                mRijndaelManaged.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
                ICryptoTransform cTransform = mRijndaelManaged.CreateDecryptor();
                // Bad Base64, a wrong key or bad padding all fail inside this try.
                byte[] inputByte = System.Convert.FromBase64String(source);
                byte[] resultByte = cTransform.TransformFinalBlock(inputByte, 0, inputByte.Length);
                R = resultByte;
            }
            catch (Exception ex)
            {
                // Rewraps any failure as a plain Exception that keeps only the inner message, so
                // callers cannot catch the original exception type.
                throw new Exception("Unable to decrypt value: " + ex.Message);
            }

            return R;
        }

        /// <summary>
        /// Uses Windows DPAPI. The result can only be read back through UnprotectData with the same
        /// description and the same forMachine flag.
        /// </summary>
        public static string ProtectData (String value, string description, bool forMachine)
        {
            try
            {
                byte[] valueBytes = System.Text.Encoding.UTF8.GetBytes(value);
                // The description acts as extra entropy: a different description at unprotect time
                // makes decryption fail.
                byte[] entropyBytes = System.Text.Encoding.UTF8.GetBytes(description);
                // LocalMachine lets any process on the machine unprotect the data, while
                // CurrentUser limits it to the same Windows user account.
                DataProtectionScope scope = forMachine ? DataProtectionScope.LocalMachine : DataProtectionScope.CurrentUser;
                byte[] encodedBytes = System.Security.Cryptography.ProtectedData.Protect(valueBytes, entropyBytes, scope);
                return System.Convert.ToBase64String(encodedBytes);
            }
            catch (System.Exception ex)
            {
                throw new Exception("Unable to encrypt value: " + ex.Message);
            }
        }

        public static string UnprotectData(string encodedValue, string description, bool forMachine)
        {
            try
            {
                byte[] valueBytes = System.Convert.FromBase64String(encodedValue);
                byte[] entropyBytes = System.Text.Encoding.UTF8.GetBytes(description);
                DataProtectionScope scope = forMachine ? DataProtectionScope.LocalMachine : DataProtectionScope.CurrentUser;
                // Throws CryptographicException on a mismatched description or scope, which the
                // catch below rewraps.
                byte[] decodedBytes = ProtectedData.Unprotect(valueBytes, entropyBytes, scope);
                return System.Text.Encoding.UTF8.GetString(decodedBytes);
            }
            catch (System.Exception ex)
            {
                throw new Exception("Unable to encrypt value: " + ex.Message);
            }
        }

        /// <summary>
        /// Appends ch until the string reaches the given length and never truncates, e.g. ("ab",
        /// '0', 5) gives "ab000" and ("abcdef", '0', 3) gives "abcdef".
        /// </summary>
        public static string PadToLength(string value, char ch, int length)
        {
            string s = value;
            for (int i = value.Length; i < length; i++)
            {
                s += ch;
            }
            return s;
        }
    }

    /// <summary>
    /// Description of DataTable.
    /// </summary>
    internal sealed class SchemaTable : System.Data.DataTable
    {
        /// <summary>
        /// Column names for the table; some reuse the SchemaTableColumn constants and the others
        /// are literal strings.
        /// </summary>
        static public readonly string SourceTableName = "TABLE_NAME";
        static public readonly string SourceColumnName = "COLUMN_NAME";
        /// <summary>
        /// The static field hides DataTable.TableName, so SchemaTable.TableName names a column. To
        /// reach the table's own name, the instance has to be used as a DataTable.
        /// </summary>
        static public new readonly string TableName = "TableName";
        static public readonly string BaseServerName = "BaseServerName";
        static public readonly string BaseSchemaName = "BaseSchemaName";
        static public readonly string BaseCatalogName = "BaseCatalogName";
        static public readonly string BaseTableName = "BaseTableName";
        static public readonly string ColumnName = SchemaTableColumn.ColumnName;
        static public readonly string BaseColumnName = "BaseColumnName";
        static public readonly string ColumnOrdinal = SchemaTableColumn.ColumnOrdinal;
        static public readonly string DataType = SchemaTableColumn.DataType;
        static public readonly string ProviderType = SchemaTableColumn.ProviderType;
        static public readonly string NonVersionedProviderType = SchemaTableColumn.NonVersionedProviderType;
        static public readonly string CompactDataType = "CompactDataType";
        static public readonly string ColumnSize = SchemaTableColumn.ColumnSize;
        static public readonly string Description = "Description";
        static public readonly string IsLong = SchemaTableColumn.IsLong;
        static public readonly string IsKey = SchemaTableColumn.IsKey;
        static public readonly string IsUnique = SchemaTableColumn.IsUnique;
        static public readonly string IsRowVersion = "IsRowVersion";
        static public readonly string IsExpression = SchemaTableColumn.IsExpression;
        static public readonly string IsHidden = "IsHidden";
        static public readonly string AllowDBNull = SchemaTableColumn.AllowDBNull;
        static public readonly string IsReadOnly = "IsReadOnly";
        static public readonly string IsAutoIncrement = "IsAutoIncrement";

        /// <summary>
        /// Static name fields are set before this runs, so DefineColumns can use them. A second
        /// call to DefineColumns would throw, because the column names already exist.
        /// </summary>
        internal SchemaTable() : base()
        {
            this.DefineColumns();
        }

        internal void DefineColumns()
        {
            Columns.Add(new DataColumn(ColumnName, typeof(string)));
            Columns.Add(new DataColumn(ColumnOrdinal, typeof(int)));
            Columns.Add(new DataColumn(TableName, typeof(string)));
            Columns.Add(new DataColumn(BaseServerName, typeof(string)));
            Columns.Add(new DataColumn(BaseSchemaName, typeof(string)));
            Columns.Add(new DataColumn(BaseCatalogName, typeof(string)));
            Columns.Add(new DataColumn(BaseTableName, typeof(string)));
            Columns.Add(new DataColumn(BaseColumnName, typeof(string)));
            Columns.Add(new DataColumn(IsAutoIncrement, typeof(bool)));
            Columns.Add(new DataColumn(ColumnSize, typeof(int)));
            Columns.Add(new DataColumn(IsUnique, typeof(bool)));
            Columns.Add(new DataColumn(IsLong, typeof(bool)));
            Columns.Add(new DataColumn(IsKey, typeof(bool)));
            Columns.Add(new DataColumn(IsRowVersion, typeof(bool)));
            Columns.Add(new DataColumn(DataType, typeof(Type)));
            Columns.Add(new DataColumn(NonVersionedProviderType, typeof(Type)));
            Columns.Add(new DataColumn(AllowDBNull, typeof(bool)));
            Columns.Add(new DataColumn(ProviderType, typeof(Type)));
            Columns.Add(new DataColumn(IsExpression, typeof(bool)));
            Columns.Add(new DataColumn(IsHidden, typeof(bool)));
            Columns.Add(new DataColumn(IsReadOnly, typeof(bool)));
            Columns.Add(new DataColumn(Description, typeof(string)));
            Columns.Add(new DataColumn(CompactDataType, typeof(int)));
            Columns.Add(new DataColumn(SourceTableName, typeof(string)));
            Columns.Add(new DataColumn(SourceColumnName, typeof(string)));

            // Keying on ColumnName means each row needs a unique, non-null column name. A
            // duplicate raises a constraint error when the row is added.
            PrimaryKey = new DataColumn[] { Columns[ColumnName] };
            // Rows added without these fields get the defaults below: size 2000, AllowDBNull and
            // IsReadOnly true, every other flag false. Columns with no default, such as
            // ColumnOrdinal or DataType, stay DBNull.
            Columns[ColumnSize].DefaultValue = 2000;
            Columns[IsKey].DefaultValue = false;
            Columns[IsLong].DefaultValue = false;
            Columns[IsExpression].DefaultValue = false;
            Columns[IsRowVersion].DefaultValue = false;
            Columns[IsHidden].DefaultValue = false;
            Columns[IsUnique].DefaultValue = false;
            Columns[AllowDBNull].DefaultValue = true;
            Columns[IsReadOnly].DefaultValue = true;
            Columns[IsAutoIncrement].DefaultValue = false;
        }
    }
}
