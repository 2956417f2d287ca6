/*
 * Wraps one BigQuery Storage message (C) and derives what is needed to send it to the v1beta1
 * BigQueryStorage RPC endpoint: the method name from T(), the x-goog-request-params value from
 * k(), and a ready fw connection from T(fvP). Only TLY (CreateReadSession) and TLg (ReadRows) are
 * recognised. v decodes the response bytes into the matching TLe or TLH and wraps it in a new THH.
 * Error bodies are parsed by r(byte[]) into a TAc and raised as Bu exceptions.
 */
using dbo200c;

namespace dbo200c
{
  internal class THH
  {
    public readonly TTI C;

    public THH(TTI message)
    {
      C = message;
    }

    /// <summary>
    /// The cast goes through object, so asking for a type that C is not raises InvalidCastException
    /// instead of returning null.
    /// </summary>
    public TMessage r<TMessage>() where TMessage : TTI
    {
      TMessage result = (TMessage)(object)C;
      return result;
    }

    /// <summary>
    /// The type tests here, in v and in k are checked in the same order over the same two types, so
    /// the method name, routing parameters and response decoder stay matched.
    /// </summary>
    public string T()
    {
      string methodName;
      bool flag = !((object)C is TLY);
      if (!flag)
      {
        methodName = "CreateReadSession";
      }
      else
      {
        flag = !((object)C is TLg);
        if (!flag)
        {
          methodName = "ReadRows";
        }
        else
        {
          methodName = "";
        }
      }
      return methodName;
    }

    public TAc r(byte[] data)
    {
      try
      {
        TAc status = new TAc();
        TTq.F(status, data);
        return status;
      }
      catch (System.Exception)
      {
        // Any failure while TTq.F fills the TAc is replaced by this fixed-message Bu, and the
        // original exception is dropped.
        throw new Bu("GoogleBigQuery", "Unable to parse contents of error response");
      }
    }

    /// <summary>
    /// Every path ends in a throw. When DZ.Kn(status.O) is false the service's own message is used;
    /// otherwise the given error is rethrown if it already is a Bu, or wrapped in a new one. An
    /// unparsable body throws from r(data) before error is examined.
    /// </summary>
    public void r(byte[] data, System.Exception error)
    {
      TAc status = r(data);
      string message = status.O;
      bool flag = !DZ.Kn(message);
      if (!flag)
      {
        flag = !((object)error is Bu);
        if (!flag)
        {
          throw (Bu)(object)error;
        }
        throw new Bu("GoogleBigQuery", DZ.dO(error), error);
      }
      throw new Bu("GoogleBigQuery", "Received error from service: " + status.O);
    }

    public THH v(byte[] buffer, int offset, int count)
    {
      TTI response = null;
      THH result;
      bool flag = !((object)C is TLY);
      if (!flag)
      {
        response = new TLe();
      }
      else
      {
        flag = !((object)C is TLg);
        if (!flag)
        {
          response = new TLH();
        }
        else
        {
          throw new Bu("GoogleBigQuery", "Could not find decoder for unexpected request type");
        }
      }
      TTq.L(response, buffer, offset, count);
      result = new THH(response);
      return result;
    }

    public string k()
    {
      string projectId, datasetId, streamName, requestParams;
      bool flag = !((object)C is TLY);
      if (!flag)
      {
        projectId = this.r<TLY>().q.d;
        datasetId = this.r<TLY>().q.w;
        // Any %2F that DZ.td leaves in its output is turned back into '/', so slash-separated
        // names keep their slashes.
        requestParams = "table_reference.project_id=" + DZ.td(projectId, true).Replace("%2F", "/") + "&table_reference.dataset_id=" + DZ.td(datasetId, true).Replace("%2F", "/");
      }
      else
      {
        flag = !((object)C is TLg);
        if (!flag)
        {
          streamName = this.r<TLg>().M.r.l;
          requestParams = "read_position.stream.name=" + DZ.td(streamName, true).Replace("%2F", "/");
        }
        else
        {
          // An unrecognised message type still yields a header, sent with an empty value.
          requestParams = "";
        }
      }
      return requestParams;
    }

    public static THH T(string streamName, long offset)
    {
      TLw stream = new TLw();
      stream.l = streamName;
      TLJ position = new TLJ();
      position.r = stream;
      position.j = offset;
      TLg readRequest = new TLg();
      readRequest.M = position;
      THH result = new THH(readRequest);
      return result;
    }

    public fw T(fvP properties)
    {
      string requestParams = this.k();
      string accessToken = DZ.tE(properties.Kf("OAuthAccessToken"), "");
      TN request = new TN(properties);
      request.Lz("2.0");
      request.Qu("https://bigquerystorage.googleapis.com:443/$rpc/google.cloud.bigquery.storage.v1beta1.BigQueryStorage/" + this.T());
      request.LH("application/x-protobuf");
      request.LL("Bearer " + accessToken);
      request.QM("grpc-csharp/3.5");
      request.LA("AllowNTLMFallback=false");
      // Built before the body is attached, from k(), which reads fields of C.
      request.c("x-goog-request-params", requestParams);
      fw connection = new fw(request);
      connection.k(TTq.J(C));
      fw result = connection;
      return result;
    }
  }
}
