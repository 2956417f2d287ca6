/*
 * Parses a URI string once at construction, then hands out its parts through getters that each
 * read one property of the stored Uri.
 */
namespace YouTubeAnalytics {
   using System;
   internal class UriAddress {
      private Uri uri;
      /// <summary>
      /// The Uri constructor throws on null or unparseable input, so every constructed object holds
      /// a parsed Uri.
      /// </summary>
      public UriAddress(string uriString) {
         this.uri = new System.Uri(uriString);
      }
      public string GetHost() {
         string result = default(string);
         result = this.uri.Host;
         return result;
      }
      public string GetAbsolutePath() {
         string result = default(string);
         result = this.uri.AbsolutePath;
         return result;
      }
      public string GetLocalPath() {
         string result = default(string);
         result = this.uri.LocalPath;
         return result;
      }
      /// <summary>
      /// When the string names no port, this is the scheme's default port, such as 443 for https.
      /// </summary>
      public int GetPort() {
         int result = default(int);
         result = this.uri.Port;
         return result;
      }
      public string GetScheme() {
         string result = default(string);
         result = this.uri.Scheme;
         return result;
      }
      public bool HasDefaultPort() {
         bool result = default(bool);
         result = this.uri.IsDefaultPort;
         return result;
      }
   }
}
