/*
 * Builds Google Cloud Storage JSON API addresses for uploads and object access, and turns failed
 * responses into errors. ToError parses the response body. When the body holds an error code, it
 * returns a PP carrying that code and message, with the original exception as cause. When the body
 * is empty, has no code or cannot be parsed, it returns the original exception.
 */
using System;

namespace dbo230h
{

  internal sealed class GoogleStorageUrls
  {

    public static string UploadUrl(string bucket)
    {
      string url = ((("https://storage.googleapis.com/upload/storage/v1/b/" + aa.hh(bucket)) + "/o"));
      return url;
    }

    public static string ObjectUrl(string bucket, string name)
    {
      try
      {
        return (((("https://storage.googleapis.com/storage/v1/b/" + aa.hh(bucket)) + "/o/") + aa.PY(name, true)));
      }
      catch (PP)
      {
        // A PP from aa.PY yields an empty address instead of an error.
        return "";
      }
    }

    public static Exception ToError(string response, Exception cause)
    {
      Exception result;
      if (response.Length > 0)
      {
        try
        {
          hP json = new hP();
          json.W(true);
          json.a(response);
          json.L();

          if (json.d("/json/error/code"))
          {
            json.B("/json/error/code");
            String statusCode = json.F();

            json.B("/json/error/message");
            String message = json.F();


            result = new PP(statusCode, message, cause);
            return result;
          }
        }
        catch (Exception)
        {
        }
      }

      result = cause;
      return result;
    }
  }

}
