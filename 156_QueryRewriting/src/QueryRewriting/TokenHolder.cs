/*
 * Helpers for connection settings and their checks. ConnectionSettings5 reads each option from a
 * connection on first use and caches the parsed value. RowReader walks a flat string list in fixed
 * rows of 19 values. PropertyValidator runs rule arrays per property against connection
 * descriptors and gathers failures into one text that GetError throws. ConnectionStringBuilder
 * joins key/value pairs, quoting values that cannot be written bare.
 */
using EvdeFen;
using EvdeFen.Core;
using EvdeFen.Core.C3;
using EvdeFen.Core.Capabilities;
using EvdeFen.Core.Capabilities.Indices;
using EvdeFen.Core.Collections;
using EvdeFen.Core.Converters;
using EvdeFen.Core.Diagnostics;
using EvdeFen.Core.Extensions;
using EvdeFen.Core.Immutable;
using EvdeFen.Core.Queries;
using EvdeFen.Core.SchemaProvider;
using EvdeFen.Security;
using EvdeFen.Sql;
using EvdeFen.Sql.Compiler;
using EvdeFen.Sql.Expressions;
using EvdeFen.Sql.Providers;
using EvdeFen.Sql.Providers.Z;
using EvdeFen.Sql.Queries;
using EvdeFen.Sql.Resources;
using EvdeFen.Sql.Schema.Capabilities;
using EvdeFen.Sql.Schema.Capabilities.Indices;
using EvdeFen.Sql.Schema.Providers;
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using The.Optimus;
using The.Odbc.OdbcMemory;

namespace QueryRewriting {
    internal class TokenHolder {
        public string Key;
        public string Description;
        public string RawValue;

        public string GetValueOrEmpty() {
            string value = StringUtil2.uX( this.RawValue, "" );
            return value;
        }

    }

    /// <summary>
    /// Each getter fills its nullable field on the first call and returns the cached value
    /// afterwards, so later changes to the connection's options are not seen.
    /// </summary>
    internal class ConnectionSettings5 {
        private ConnectionBase connection;
        private int? verbosity;
        private bool? queryPassthrough;
        private bool? telemetryDisabled;
        private bool? realDb;
        private bool? upperCaseIdentifiers;
        private CultureInfo culture;

        public ConnectionSettings5( ConnectionBase connection ) {
            this.connection = connection;
        }

        /// <summary>
        /// Text whose parse raises LogException gives 1, the same default handed to the parser.
        /// </summary>
        public int GetVerbosity() {
            if( this.verbosity.HasValue == false ) {
                string verbosityText = this.connection.rx( "Verbosity" );
                try {
                    this.verbosity = StringUtil2.uB( verbosityText, 1 );
                } catch( LogException ) {
                    this.verbosity = 1;
                }
            }
            int result = this.verbosity.Value;
            return result;
        }

        public bool GetQueryPassthrough() {
            if( this.queryPassthrough.HasValue == false ) {
                // The option name is resolved through connection.Pu with QueryPassthrough as its
                // fallback; a LogException while parsing gives false.
                string passthroughText = this.connection.rx( this.connection.Pu( OptionKey.QueryPassthrough, "QueryPassthrough" ) );
                try {
                    this.queryPassthrough = StringUtil2.uD( passthroughText, false );
                } catch( LogException ) {
                    this.queryPassthrough = false;
                }
            }
            bool result = this.queryPassthrough.Value;
            return result;
        }

        public bool IsTelemetryDisabled() {
            if( this.telemetryDisabled.HasValue == false ) {
                // When CZ flags the connection value, the DisableTelemetry environment variable is
                // read instead; a LogException while parsing gives false.
                string telemetryText = this.connection.rx( "DisableTelemetry" );
                if( StringUtil2.CZ( telemetryText ) ) {
                    telemetryText = System.Environment.GetEnvironmentVariable( "DisableTelemetry" );
                }
                try {
                    this.telemetryDisabled = StringUtil2.uD( telemetryText, false );
                } catch( LogException ) {
                    this.telemetryDisabled = false;
                }
            }
            bool result = this.telemetryDisabled.Value;
            return result;
        }

        public bool IsRealDb() {
            if( this.realDb.HasValue == false ) {
                // Read from driver metadata rather than the connection, but cached per instance
                // like the other settings.
                this.realDb = StringUtil2.uQ( DriverMetadata.GetAttributeValue( "RealDB" ), "TRUE" );
            }
            bool result = this.realDb.Value;
            return result;
        }

        public bool GetUpperCaseIdentifiers() {
            if( this.upperCaseIdentifiers.HasValue == false ) {
                this.upperCaseIdentifiers = this.connection.Po( "UpperCaseIdentifiers", false );
            }
            bool result = this.upperCaseIdentifiers.Value;
            return result;
        }

        public CultureInfo GetCulture() {
            // Caching keys on null, so if GetInvariantCulture returns null the lookup repeats on
            // every call; the connection's culture option is tried before OptionKey.Culture.
            if( this.culture == null ) {
                string cultureName = this.connection.rx( "culture" );
                if( StringUtil2.CZ(cultureName) ) {
                    cultureName = this.connection.Pu( OptionKey.Culture, null );
                }
                this.culture = ValueConverter2.GetInvariantCulture( cultureName );
            }
            CultureInfo result = this.culture;
            return result;
        }

    }



    /// <summary>
    /// The values form consecutive rows of 19; offset points at the first value of the current row.
    /// </summary>
    internal class RowReader {
        private string[] values;
        private int offset;

        public RowReader(IListProvider provider) {
            this.values = provider.GetList();
            // Starting at -19 makes the first MoveNext land on 0; calling GetValue before any
            // MoveNext would index below 0 and throw.
            this.offset = -19;
        }

        /// <summary>
        /// Example with 40 values: rows start at 0 and 19, the third step gives 38, and 38 + 19 =
        /// 57 exceeds 40, so it returns false. With exactly 19 values one row is returned.
        /// </summary>
        public bool MoveNext() {
            if( this.values == null ) {
                return false;
            }
            int rowWidth = 19;
            int next = this.offset + rowWidth;
            // A trailing partial row shorter than 19 values is never exposed. It is skipped when
            // fewer than 19 values remain from the next offset.
            if( next + rowWidth > this.values.Length ) {
                return false;
            }
            this.offset = next;
            return true;
        }

        /// <summary>
        /// Column 8 of the current row, parsed with true as the default; any exception, including a
        /// failed read, also yields true.
        /// </summary>
        public bool ReadFlag() {
            try {
                return StringUtil2.uD( this.GetValue(8), true );
            } catch(System.Exception ex) {
                return true;
            }
        }

        /// <summary>
        /// Indexes outside 0..18 return null instead of reading into a neighbouring row.
        /// </summary>
        public string GetValue(int index) {
            string value;
            if( -1 < index && index < 19 ) {
                value = this.values[this.offset + index];
            } else {
                value = (string) null;
            }
            return value;
        }
    }

    internal class PropertyValidator {
        private readonly PropertyDictionary<string, object> properties;
        private readonly ValueConverter2 converter;
        private readonly PropertyDictionary<string, ConnectionDescriptor> descriptors;
        private readonly TextBuilder errors;
        private readonly bool isUnitTest;

        /// <summary>
        /// Descriptors are keyed by lower-cased name to match the lower-cased rule keys looked up
        /// in Validate; the isunittest property chooses which key-listing helper Validate uses.
        /// </summary>
        public PropertyValidator(PropertyDictionary<string, object> properties, ResultList<ConnectionDescriptor> descriptorList, ValueConverter2 converter) {
            this.properties = properties;
            this.converter = converter;
            this.errors = new TextBuilder();
            this.isUnitTest = StringUtil2.uN((string) properties.Y( "isunittest" ), false);

            this.descriptors = new PropertyDictionary<string, ConnectionDescriptor>();

            if( descriptorList != null ) {
                for( int index = 0; index < descriptorList.ra(); ++index ) {
                    ConnectionDescriptor descriptor = descriptorList.LB( index );
                    this.descriptors.W( descriptor.Name.ToLower(), descriptor );
                }
            }
        }

        /// <summary>
        /// Only rule keys whose lower-cased property has a non-null value are checked; failures
        /// accumulate in errors until GetError is called.
        /// </summary>
        public void Validate(PropertyDictionary<string, IStatementBuilder[]> rules) {
            if( rules == null || rules.Y() == 0 ) {
                return;
            }
            string[] keys;
            if( this.isUnitTest ) {
                keys = StringUtil2.CU<string, IStatementBuilder[]>( rules );
            } else {
                keys = StringUtil2.CC<string, IStatementBuilder[]>( rules );
            }
            string[] keyArray = keys;
            for( int index = 0; index < keyArray.Length; ++index ) {
                string key = keyArray[index];
                string lowerKey = key.ToLower();
                object value = this.properties.Y( lowerKey );
                if( value != null ) {
                    this.ValidateProperty( lowerKey, value, rules.Y( key ) );
                }
            }
        }

        /// <summary>
        /// Throws a LogException with source InvalidProperty and code 327683 carrying every
        /// collected message when any were recorded; returns null only when there were none.
        /// </summary>
        public LogException GetError() {
            LogException error;
            if(this.errors.D() > 0 ) {
                throw ExceptionConverter.WrapRecord( new ErrorRecord.ErrorRecordBuilder().WithMessage(this.errors.ToString()).WithSource( ErrorCode.InvalidProperty ).WithCode( 327683 ).BuildRecord() );
            }
            error = (LogException) null;
            return error;
        }

        /// <summary>
        /// Properties with no rules or no matching descriptor are skipped. Rules run in order; a
        /// failed outcome that reports a recoverable value stops the remaining rules, and the
        /// messages gathered so far are still reported.
        /// </summary>
        private void ValidateProperty(string key, object value, IStatementBuilder[] rules) {
            if( rules == null || rules.Length == 0 ) {
                return;
            }

            ResultList<string> messages = new ResultList<string>();

            // A constraint is not defined for the provided value.
            ConnectionDescriptor descriptor = this.descriptors.Y( key );
            if( descriptor == null ) {
                return;
            }

            string category = descriptor.Category;
            foreach( IStatementBuilder rule in rules ) {
                ValidationResult outcome = rule.BuildStatement( descriptor, value, this.converter );
                if( outcome.Passed() == false ) {
                    string message = outcome.Message();
                    messages.Add( message );
                    if( outcome.IsRecoverableValue() ) {
                        this.AppendErrors( category, messages.ra(), messages );
                        return;
                    }
                }
            }
            int count = messages.ra();
            if( count > 0 ) {
                this.AppendErrors( category, count, messages );
            }
        }

        /// <summary>
        /// Each block is a line break, a dashed rule, a header naming the descriptor category
        /// passed in rather than the key, and one bullet per message, e.g. a count of 2 gives
        /// 'Validation errors for property ...'.
        /// </summary>
        private void AppendErrors(string property, int count, ResultList<string> messages) {
            this.errors.Md("\r\n");

            TextBuilder block = new TextBuilder();
            TextBuilder header = block.Md("------------------------------------------------").Md("\r\n");
            string[] parts = new string[] { "Validation error", (count == 1) ? "" : "s", " for property '", property, "': " };
            header.Md(string.Concat(parts)).Md("\r\n");
            for( int i = 0; i < count; ++i ) {
                if( i > 0 )
                    block.Md("\r\n");
                block.Md("• ").Md(messages.LB(i));
            }
            this.errors.Md(block);

        }
    }

    internal class ConnectionStringBuilder {
        private TextBuilder buffer = new TextBuilder();
        /// <summary>
        /// Matches values with no quote, '=', ';', whitespace or control character, which can be
        /// written bare; the empty string also matches.
        /// </summary>
        private static Regex SafeValuePattern = new Regex( "^[^\"'=;\\s\\p{Cc}]*$", (RegexOptions) RegexOptions.Compiled );

        public void Append(string key, string value) {
            AppendPair( this.buffer, key, value );
        }

        public string Build() {
            return this.buffer.ToString();
        }

        /// <summary>
        /// A null key adds nothing; '=' inside keys is doubled, and a null value leaves the key
        /// followed by '=' alone.
        /// </summary>
        private static void AppendPair(TextBuilder builder, string key, string value) {
            if( key == null ) {
                return;
            }

            if( builder.D() > 0 && builder.c(builder.D() - 1) != ';') {
                builder.Md(";");
            }
            builder.Md( key.Replace( "=", "==" ) );
            builder.Md( "=" );
            if( value != null ) {
                // Worked cases: abc stays bare; an empty value becomes ''; say "hi" has only
                // double quotes, so it becomes 'say "hi"'; it's "x" holds both kinds, so it is
                // wrapped in double quotes with inner ones doubled as "it's ""x""".
                if( SafeValuePattern.IsMatch( value ) ) {
                    builder.Md( value.Equals( "" ) ? "''" : value );
                } else if( value.IndexOf( '"' ) > -1 && value.IndexOf( '\'' ) == -1 ) {
                    builder.Md( '\'' );
                    builder.Md( value );
                    builder.Md( '\'' );
                } else {
                    builder.Md( '"' );
                    builder.Md( value.Replace( "\"", "\"\"" ) );
                    builder.Md( '"' );
                }
            }
        }
    }

}
