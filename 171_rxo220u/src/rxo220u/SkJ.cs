/*
 * Builds an SB request for a URL and attaches one of three credential schemes read from ct: a
 * bearer token, a SharedKey signature, or a signature token added to the query string. For
 * SharedKey, G fills in x-ms-date and x-ms-version in the metadata map before signing.
 * BuildAuthorization then hashes the canonical string from BuildStringToSign, which combines the
 * method, the metadata headers, the account resource path and the query pairs sorted by
 * ParseQuery. After the credential step, every metadata entry is sent as a request header, so the
 * headers that were signed are the ones sent.
 */
using System;
using System.Collections.Generic;


namespace rxo220u
{
  internal class SkJ
  {
    public static SB G(cOA ct, String url, String account, string httpMethod, cut metadata, int postLength)
    {
      SB http = new SB(ct);
      http.lx(url);
      http.dW(null);
      http.ly(10000000);

      // Only one credential is applied: token wins over AccessKey, which wins over
      // AzureSharedAccessSignature, and each is skipped when pO.YF reports it unset.
      string token = ct.MH("token");
      string accessKey = ct.MH("AccessKey");
      string sigToken = ct.MH("AzureSharedAccessSignature");

      if(!pO.YF(token))
      {
        http.dI("Bearer " + token);
      }
      else if(!pO.YF(accessKey))
      {
        // A map is created here so the date and version can be signed; the same map later supplies
        // the request headers.
        if(metadata == null)
        {
          metadata = new cut();
        }

        if(!metadata.ContainsKey("x-ms-date"))
        {
          // Added only when the caller did not supply one, so a caller value is kept and signed as
          // given.
          metadata.E("x-ms-date", AG.x().sc("ddd, dd MMM yyyy HH:mm:ss") + " GMT");
        }

        if(!metadata.ContainsKey("x-ms-version"))
        {
          metadata.E("x-ms-version", "2018-03-28");
        }

        // A postLength of -1 gives an empty content-length line in the signed string; any other
        // value is converted with pO.Wz.
        http.dI(BuildAuthorization(accessKey, account, url, httpMethod, (postLength == -1) ? "" : pO.Wz(postLength), "", metadata));
      }
      else if(!pO.YF(sigToken))
      {
        // A leading '?' is dropped and the token is joined with '&' or '?' depending on whether
        // the URL already has a query; e.g. '/c?a=1' plus '?sig' gives '/c?a=1&sig', and the URL
        // is then set again on http.
        if(sigToken.StartsWith("?"))
        {
          sigToken = sigToken.Substring(1);
        }

        if(url.IndexOf("?") != -1)
        {
          url = url + "&";
        }
        else
        {
          url = url + "?";
        }

        url = url + sigToken;
        http.lx(url);
      }

      // Each metadata entry becomes a request header; with a bearer or signature token and no
      // caller metadata this adds nothing.
      if(metadata != null)
      {
        cuV keys = pO.jC(metadata);
        while(keys.Ft())
        {
          String key = (String) keys.FB();
          http.q(key, (String) metadata.U(key));
        }
      }

      return http;
    }

    /// <summary>
    /// Signs the canonical string with an HMAC keyed by pO.FC(key) and returns 'SharedKey
    /// account:signature'; any failure while building or signing is rethrown as Af wrapping the
    /// original exception.
    /// </summary>
    private static string BuildAuthorization(string key, string account, string url, string httpMethod, string postLength, string md5, cut headers)
    {
      string signature, StringToSign;

      try
      {
        StringToSign = BuildStringToSign(account, url, httpMethod, postLength, md5, headers);

        AIp hmacSha256 = new AIp();

        hmacSha256.R(13);
        hmacSha256.m(false);
        hmacSha256.T(pO.FC(key));
        hmacSha256.Y(pO.FE(StringToSign));
        hmacSha256.i();

        signature = pO.FY(hmacSha256.n());
      }
      catch(System.Exception Err)
      {
        throw new Af("", pO.Fh(Err), Err);
      }

      return "SharedKey " + account + ":" + signature;
    }

    private static string BuildStringToSign(string account, string url, string httpMethod, string postLength, string md5, cut headers)
    {
      // Only the method, the length slot and the md5 argument carry values; every other standard
      // slot becomes an empty line.
      string StringToSign = BuildStringToSign(account, url, httpMethod, "", "", postLength, "", md5, "", "", "", "", "", "", headers);

      return StringToSign;
    }

    /// <summary>
    /// Writes twelve newline-terminated lines, then one 'key:value' line per header in the order
    /// pO.WY gives, then '/account/path', then '\nname:value' for each sorted query pair, with no
    /// trailing newline. E.g. GET with no headers on '/c/b?comp=list' gives 'GET' with twelve
    /// newlines in all, then '/acct/' plus pO.YC('c/b'), then '\ncomp:list'.
    /// </summary>
    private static string BuildStringToSign(string account, string url, string httpMethod, string contentEncoding, string contentLanguage, string contentLength, string contentMD5, string contentType, string date, String ifModifiedSince, String ifMatch, String ifNoneMatch, String ifUnmodifiedSince, String range, cut headers)
    {
      ckS sb = new ckS();

      AppendLine(sb, httpMethod);
      AppendLine(sb, contentEncoding);
      AppendLine(sb, contentLanguage);
      AppendLine(sb, contentLength);
      AppendLine(sb, contentMD5);
      AppendLine(sb, contentType);
      AppendLine(sb, date);
      AppendLine(sb, ifModifiedSince);
      AppendLine(sb, ifMatch);
      AppendLine(sb, ifNoneMatch);
      AppendLine(sb, ifUnmodifiedSince);
      AppendLine(sb, range);

      string[] hKeys;

      String tmpVal;

      if (headers != null)
      {
        hKeys = pO.WY(headers);
        for (int i = 0; i < hKeys.Length; i++)
        {
          tmpVal = (String) headers.U(hKeys[i]);
          AppendHeader(sb, hKeys[i], tmpVal);
        }
      }

      String path = new pf(url).S();

      // The leading slash is removed so the path joins '/account/' without a doubled slash; an
      // empty path leaves the resource as '/account/'.
      if (!pO.YF(path) && path.StartsWith("/"))
      {
        path = path.Substring(1);
      }

      sb.Mg("/").Mg(account);

      if (!pO.YF(path))
      {
        sb.Mg("/").Mg(pO.YC(path));
      }
      else
      {
        sb.Mg("/");
      }

      JQl<pR> queryParams = ParseQuery(url);

      cue<pR> itr = queryParams.U();

      pR param;

      try
      {
        while (itr.MoveNext())
        {
          param = itr.Current;

          sb.Mg('\n').Mg(param.a).Mg(':').Mg(param.q);
        }
      }
      finally
      {
        // The enumerator is disposed even when appending throws.
        if (itr != null)
        {
          ((IDisposable) itr).Dispose();
        }
      }

      String StringToSign = sb.ToString();

      return StringToSign;
    }

    /// <summary>
    /// Returns an empty list for an empty URL. Otherwise it splits the text after the first '?' on
    /// '&amp;', drops pieces with no '=', lowercases names, passes both parts through pO.YO and
    /// sorts by name; duplicate names stay as separate entries.
    /// </summary>
    private static JQl<pR> ParseQuery(string url)
    {
      JQl<pR> queryParams = new JQl<pR>();

      if (pO.YF(url))
      {
        return queryParams;
      }

      int queryDex = url.IndexOf('?');

      if (queryDex > -1)
      {
        url = url.Substring(queryDex + 1);
        string[] rawParams = pO.fV(url, true, '&');
        for (int i = 0; i < rawParams.Length; i++)
        {
          String param = rawParams[i];
          int p = param.IndexOf('=');
          if (p > -1)
          {
            String[] pair = pO.fV(param, true, '=');
            queryParams.Add(new pR(pO.YO(pair[0].ToLower()), pO.YO(pair[1])));
          }
        }
      }

      pO.rQ<pR>(queryParams, new ParamComparer());

      return queryParams;
    }

    private static void AppendLine(ckS sb, string str)
    {
      sb.Mg(str).Mg('\n');
    }

    private static void AppendHeader(ckS sb, string key, string val)
    {
      sb.Mg(key).Mg(':').Mg(val).Mg('\n');
    }

    /// <summary>
    /// Orders pairs by name alone through pO.bP; values play no part in the order.
    /// </summary>
    private sealed class ParamComparer : IComparer<pR>
    {
      public int Compare(pR x, pR y)
      {
        return pO.bP(x.a, y.a);
      }
    }
  }
}
