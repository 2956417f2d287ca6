/*
 * Provides a replaceable assertion singleton whose failures throw, and a description of an HTTP
 * test case whose checks are switched on from a comma-separated flag string. Assertion.GetInstance
 * creates a PassingAssertion on first use unless Instance was assigned earlier. Failures raise an
 * EncodingException or, for a wrapped error, the result of ExceptionConverter.ConvertToBase.
 * HttpTestCase.Load reads the test file to find its line separator, records the paths and sets
 * flags, and ToString writes the enabled flags and set values back as a comma-separated list.
 */
using System;

namespace QueryRewriting {

   internal abstract class Assertion {
       public static Assertion Instance = null;

       /// <summary>
       /// Creates the instance on first use; a value stored in Instance before the first call is
       /// kept and returned.
       /// </summary>
       public static Assertion GetInstance(){
           if (Instance == null) Instance = new PassingAssertion();
           return Instance;
       }

        public abstract void Pass();

        public virtual void Fail(string message){
               throw new EncodingException(message);
        }
        public virtual void FailNotEqual(string message, string expected, string actual){
             // With message m, expected 1 and actual 2, this gives m followed by "Actual: 2" and
             // "Expected: 1", each ending in CRLF.
             string text = message + "\r\nActual: " + actual + "\r\nExpected: " + expected + "\r\n";
             throw new EncodingException(text);
        }

        public virtual void FailWithError(Exception error){
                       // Rethrows as a LogException, so an error that already is one is thrown
                       // unchanged.
                       throw ExceptionConverter.ConvertToBase(error);
        }
   }

   internal class PassingAssertion : Assertion {

     public override void Pass(){ }
   }

   /// <summary>
   /// Settings for one HTTP comparison test. Every check starts off, and the two nullable fields
   /// stay null unless they are set outside Load.
   /// </summary>
   internal class HttpTestCase {

       public bool CheckStatusCode = false;

       public bool CheckStatusMessage = false;

       public bool CheckResponseHeaders = false;

       public bool CheckRequestHeaders = false;

       public bool CheckResponseLines = false;

       public bool CheckRequestLines = false;

       public bool ValidateUrl = false;

       public bool ValidateHttpMethod = false;

       public bool CaseInsensitive = false;

       public bool IgnoreOrder = false;

       public bool ValidateRequestHeaders = false;

       public bool EncodeRequest = false;

       public bool EncodeResponse = false;

       public bool ResetConnection = false;

       public bool Interrupted = false;

       public bool? CertificateValidated = default(bool?);

       public bool? KeepAliveOverride = default(bool?);

       public ArrayHelper Parameters = new ArrayHelper();

       /// <summary>
       /// TokenMask starts as an empty string while the Skip* strings start as null; ToString
       /// handles both through StringUtil2.CZ.
       /// </summary>
       public string TokenMask = "";

       public string SkipHeaders;

       public string SkipUrlParameters;

       public string SkipRequestElements;

       public string LineSeparator;

       public string HttpTestFile;

       public string ExpectedSource;

       public string RequestFile;

       public string Description;

       public string Tag;

       /// <summary>
       /// Reads the file only when StringUtil2.q reports it for the ConfigPath. A flags value for
       /// which StringUtil2.CZ holds turns on only the request and response line checks. Any other
       /// value is split on commas, and each option is matched with StringUtil2.uQ, or with UU for
       /// Key=value options.
       /// </summary>
       public static HttpTestCase Load( string testFile, string expectedSource, string flags ) {
           string content = null;
           HttpTestCase testCase = new HttpTestCase();
           bool exists = StringUtil2.q( new ConfigPath( testFile ) );
           if ( exists ) content = StringUtil2.D( testFile, "utf-8" );
           // CRLF is the default, and LF is chosen only when the content contains a newline but no
           // CRLF anywhere.
           testCase.LineSeparator = "\r\n";
           if ( exists ) {
               if ( !content.Contains( "\r\n" ) ) {
                   if ( content.Contains( "\n" ) ) testCase.LineSeparator = "\n";
               }
           }
           testCase.HttpTestFile = testFile;
           testCase.ExpectedSource = expectedSource;
           if ( StringUtil2.CZ( flags ) ) {
               testCase.CheckRequestLines = true;
               testCase.CheckResponseLines = true;
               return testCase;
           }
           // Key=value options pass their prefix length to StringHelper.N, for example 10 for
           // TokenMask= and 18 for SkipURLParameters=; an option matching no name is ignored.
           string[] options = StringUtil2.ky( flags, "," );
           foreach ( string option in options ) {
               if ( StringUtil2.uQ( option, "StatusCode" ) ) testCase.CheckStatusCode = true;
               if ( StringUtil2.uQ( option, "StatusMessage" ) ) testCase.CheckStatusMessage = true;
               else if ( StringUtil2.uQ( option, "RequestHeaders" ) ) testCase.CheckRequestHeaders = true;
               else if ( StringUtil2.uQ( option, "ResponseHeaders" ) ) testCase.CheckResponseHeaders = true;
               else if ( StringUtil2.uQ( option, "RequestLines" ) ) testCase.CheckRequestLines = true;
               else if ( StringUtil2.uQ( option, "ResponseLines" ) ) testCase.CheckResponseLines = true;
               else if ( StringUtil2.uQ( option, "ValidateUrl" ) ) testCase.ValidateUrl = true;
               else if ( StringUtil2.uQ( option, "ValidateHttpMethod" ) ) testCase.ValidateHttpMethod = true;
               else if ( StringUtil2.uQ( option, "ValidateRequestHeaders" ) ) testCase.ValidateRequestHeaders = true;
               else if ( StringUtil2.uQ( option, "IgnoreOrder" ) ) testCase.IgnoreOrder = true;
               else if ( StringUtil2.uQ( option, "CaseInsensitive" ) ) testCase.CaseInsensitive = true;
               else if ( StringUtil2.uQ( option, "EncodeRequest" ) ) testCase.EncodeRequest = true;
               else if ( StringUtil2.uQ( option, "EncodeResponse" ) ) testCase.EncodeResponse = true;
               else if ( StringUtil2.uQ( option, "ResetConnection" ) ) testCase.ResetConnection = true;
               else if ( StringUtil2.uQ( option, "Interrupted" ) ) testCase.Interrupted = true;
               else if ( StringUtil2.UU( option, "TokenMask=", true ) ) testCase.TokenMask = StringHelper.N( option, 10 );
               else if ( StringUtil2.UU( option, "SkipURLParameters=", true ) ) testCase.SkipUrlParameters = StringHelper.N( option, 18 );
               else if ( StringUtil2.UU( option, "SkipRequestElements=", true ) ) testCase.SkipRequestElements = StringHelper.N( option, 20 );
               else if ( StringUtil2.UU( option, "SkipHeaders=", true ) ) testCase.SkipHeaders = StringHelper.N( option, 12 );
           }
           return testCase;
       }

       /// <summary>
       /// Items are written in a fixed order, not the order the flags were given in, and every one
       /// except the first goes through AppendSeparator, so no leading comma appears. Load always
       /// sets LineSeparator, so its value always appears for a loaded case.
       /// </summary>
       public override string ToString() {
           var builder = new TextBuilder();
           if ( CheckStatusCode ) {
               builder.Md( "StatusCode" );
           }
           if ( CheckStatusMessage ) {
               AppendSeparator( builder );
               builder.Md( "StatusMessage" );
           }
           if ( CheckRequestHeaders ) {
               AppendSeparator( builder );
               builder.Md( "RequestHeaders" );
           }
           if ( CheckResponseHeaders ) {
               AppendSeparator( builder );
               builder.Md( "ResponseHeaders" );
           }
           if ( CheckRequestLines ) {
               AppendSeparator( builder );
               builder.Md( "RequestLines" );
           }
           if ( CheckResponseLines ) {
               AppendSeparator( builder );
               builder.Md( "ResponseLines" );
           }
           if ( ValidateUrl ) {
               AppendSeparator( builder );
               builder.Md( "ValidateUrl" );
           }
           if ( ValidateHttpMethod ) {
               AppendSeparator( builder );
               builder.Md( "ValidateHttpMethod" );
           }
           if ( IgnoreOrder ) {
               AppendSeparator( builder );
               builder.Md( "IgnoreOrder" );
           }
           if ( ValidateRequestHeaders ) {
               AppendSeparator( builder );
               builder.Md( "ValidateRequestHeaders" );
           }
           if ( CaseInsensitive ) {
               AppendSeparator( builder );
               builder.Md( "CaseInsensitive" );
           }
           if ( EncodeRequest ) {
               AppendSeparator( builder );
               builder.Md( "EncodeRequest" );
           }
           if ( EncodeResponse ) {
               AppendSeparator( builder );
               builder.Md( "EncodeResponse" );
           }
           if ( ResetConnection ) {
               AppendSeparator( builder );
               builder.Md( "ResetConnection" );
           }
           if ( Interrupted ) {
               AppendSeparator( builder );
               builder.Md( "Interrupted" );
           }
           if ( !StringUtil2.CZ( LineSeparator ) ) {
               AppendSeparator( builder );
               builder.Md( "LineSeparator=" ).Md( LineSeparator );
           }
           if ( !StringUtil2.CZ( HttpTestFile ) ) {
               AppendSeparator( builder );
               builder.Md( "HttpTestFile=" ).Md( HttpTestFile );
           }
           if ( !StringUtil2.CZ( SkipHeaders ) ) {
               AppendSeparator( builder );
               builder.Md( "SkipHeaders=" ).Md( SkipHeaders );
           }
           if ( !StringUtil2.CZ( TokenMask ) ) {
               AppendSeparator( builder );
               builder.Md( "TokenMask=" ).Md( TokenMask );
           }
           if ( !StringUtil2.CZ( SkipUrlParameters ) ) {
               AppendSeparator( builder );
               builder.Md( "SkipURLParameters=" ).Md( SkipUrlParameters );
           }
           if ( !StringUtil2.CZ( SkipRequestElements ) ) {
               AppendSeparator( builder );
               builder.Md( "SkipRequestElements=" ).Md( SkipRequestElements );
           }
           string f = builder.ToString();
           return f;
       }

       private void AppendSeparator( TextBuilder e ) {
           // Adds a comma only when e.D() is positive, so the first item written has no comma
           // before it.
           if ( e.D() > 0 ) {
               e.Md( "," );
           }
       }
   }
}
