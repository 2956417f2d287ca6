/*
 * Collects an HTTP response for RestRequestBase. Text chunks are decoded, optionally copied into
 * body, checked for two not-found phrases, and fed to the parser set up in the constructor;
 * OnComplete then finishes the parse. A failure is stored in error, later chunks are skipped once
 * one is stored, and ThrowIfError raises it after the request.
 */
using System;

namespace App.Counters {
internal class ResponseBodyCollector : RequestOptions, bo, IJsonCollector {
   private const int MimeText = 1;
   private Yj decoder;
   private fl parser;
   private ComparisonException error;
   private bool collectBody = false;
   private QueryBuilder body = null;
   public ResponseBodyCollector(ProcedureSession props) {
      this.decoder = new Yj();
      this.parser = new fl(props);
      this.parser.v(true);
      this.parser.F(1);
      this.parser.y('.');
      this.parser.D(this);
      this.parser.j("$");
   }  
   /// <summary>
   /// Must be called with true before the request for GetBody to return text; otherwise GetBody
   /// returns null.
   /// </summary>
   public void SetCollectBody(bool isSpy) {
      this.collectBody = isSpy;
      if (isSpy) {
         body = new QueryBuilder();
      }
   }
   public string GetBody() {
      if (body == null) { return null; }
      return body.ToString();
   }
   public void ThrowIfError() {
      if (error != null) { throw error; }
   }
   public void ProcessChunk(int mime, long length, int charsetId, byte[] buf) {
      if (error != null) { return; }
      if (mime == MimeText) {
         try {
            decoder.C(buf);
            string response = decoder.F();
            // The body is copied before the not-found checks, so it still holds the failing text.
            if (collectBody) { body.Ti(response); }
            // Either phrase becomes a ComparisonException with code "404";
            // BucketCreator.EnsureBucketAbsent looks for the first phrase's message.
            if (KeywordValidator.ss(response, "Requested resource not found.", true)) {
               throw new ComparisonException("404", "Requested resource not found.");
            }
            if (KeywordValidator.ss(response, "Attempt to access non existent bucket", true)) {
               throw new ComparisonException("404", "Attempt to access non existent bucket ");
            }
            this.parser.v(response);
         }
         catch (ComparisonException t) { error = t; }
      }
   }
   public void OnComplete(int mime) {
      if (mime == MimeText) {
         try { this.parser.F(); }
         catch (ComparisonException thr) { error = thr; }
         catch (Exception ex) { error = new ComparisonException("Couchbase", KeywordValidator.Mq(ex)); }
      }
   }
   public void ReadResponse(ProcedureSession pl) {
      ArgumentMap args = pl.Tc();
      string[] keys = args.TU();
      // All keys are checked for an "errors." prefix before any "_" key is checked, so an errors
      // entry wins even when "_" comes first.
      for (int i = 0; i < keys.Length; i++) {
         string key = keys[i];
         if (key.StartsWith("errors.")) {
            throw new ComparisonException("Couchbase", "Error received from server: " + args.fR(key));
         }
      }
      for (int i = 0; i < keys.Length; i++) {
         string key = keys[i];
         if (key.Equals("_")) {
            throw new ComparisonException("Couchbase", "Error received from server: " + args.fR(key));
         }
      }
   }
   public void OnHeader(string name, string value) {
      if (KeywordValidator.tw(name, "content-type")) {
         this.parser.C(value);
      }
   }
   public void OnErrorResponse(int code, string message) {
      // Code 0 is ignored, and an earlier stored error is kept.
      if (code != 0 && error == null) {
         error = new ComparisonException(code.ToString(), message);
      }
   }
   public void OnStatus(int code, string text) { }
   public void OnHeaderLine(string name, int index, string value) {}
   public void OnReason(int code, string text) { }
   public void OnWarning(int code, string text, string detail) { }
   public void OnTrailer(string name, bool[] flags) { }
   public void OnRequest(string a, string b, string c, string d, string e, bool f) {}
   public void OnRawBody(byte[] data, string a, string b, string c, bool[] flags) {}
   public void OnMessage(string text) { }
   public void OnCode(int code) { }
   public void OnEvent(string name, int index, string value) { }
}
}
