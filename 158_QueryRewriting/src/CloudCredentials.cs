using System;
using QueryRewriting;

namespace QueryRewriting {
  /// <summary>
  /// Instances of this class hold the credentials used for requests.
  /// </summary>
  internal sealed class CloudCredentials : System.ICloneable {

    /// <summary>
    /// Constructs an instance with default values.
    /// </summary>
    public CloudCredentials() {
    }

    public string GetAccessToken() {
      string sx = this.accessToken.L();
      return sx;
    }

    public void SetAccessToken(string sx) {
      this.accessToken.k(sx);
    }

    public string GetSecretAccessKey() {
      string sx = secretAccessKey.L();
      return sx;
    }

    public void SetSecretAccessKey(string sx) {
      secretAccessKey.k(sx);
    }

    public string GetSessionToken() {
      string sx = sessionToken.L();
      return sx;
    }

    public void SetSessionToken(string sx) {
      sessionToken.k(sx);
    }

    public string GetRefreshToken() {
      string sx = refreshToken.L();
      return sx;
    }

    public void SetRefreshToken(string sx) {
      refreshToken.k(sx);
    }

    public string GetClientSecret() {
      string sx = clientSecret.L();
      return sx;
    }

    public void SetClientSecret(string sx) {
      clientSecret.k(sx);
    }

    /// <summary>
    /// Returns a clone of this CloudCredentials object.
    /// </summary>
    public object Clone() {
      // Each TextBuffer field is copied into a new buffer, so the clone shares none of them with
      // the original.
      CloudCredentials sx = new CloudCredentials();
      sx.SetAccessToken(this.GetAccessToken());
      sx.SetSecretAccessKey(this.GetSecretAccessKey());
      sx.SetSessionToken(this.GetSessionToken());
      sx.SetRefreshToken(this.GetRefreshToken());
      sx.SetClientSecret(this.GetClientSecret());
      return sx;
    }

    /// <summary>
    /// Declared after the methods; field initializers still run before the constructor body.
    /// </summary>
    private TextBuffer accessToken = new TextBuffer();
    private TextBuffer secretAccessKey = new TextBuffer();
    private TextBuffer sessionToken = new TextBuffer();
    private TextBuffer refreshToken = new TextBuffer();
    private TextBuffer clientSecret = new TextBuffer();
  }
}
