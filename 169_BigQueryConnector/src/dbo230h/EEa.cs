/*
 * Reads one storage read stream and feeds its rows into the shared page buffer. ro looks up the
 * EEG saved under StorageStreamName, picks one of four consumer handlers, opens the stream from an
 * EEh client and registers itself as its listener. Data chunks arrive through f and go to the EEu
 * decoder, which hands whole messages to the handler; gRPC status trailers arrive through wK.
 * Every stop, whether from an error, an interruption or an idle timeout in Y or E, goes through d.
 * After the stream ends, ro turns the recorded outcome into an exception.
 */
using System;

namespace dbo230h
{
  internal class EEa : Ki, RO
  {
    private hmx context;
    private Exception error;
    private EEu decoder;
    private int stopReason;
    internal string ejy;
    internal string V;

    private KE stream;
    private SuE pageBuffer;
    private bool stopped;
    private int pageSize;

    private int storageTimeout;

    public string Sp()
    {
      var val = "";
      return val;
    }

    public void ro(hmx ctx)
    {
      context = ctx;
      var stateStore = ((Svq)ctx.Cx("statestore"));
      var streamName = ctx.Cq("StorageStreamName");
      var startingRow = aa.PB(ctx.Cq("StartingRow"), 0L);
      var streamInfo = (EEG)stateStore.DV(streamName);
      pageBuffer = (SuE)ctx.Cx("QueryPageBuffer");
      var limit = aa.PP(ctx.Cq("ReadLimit"), -1);
      var flatten = aa.Pg(ctx.Cq("FlattenObjects"), true);

      // StorageTimeout is multiplied by 1000 when positive, so the default 300 becomes 300000.
      // Zero or a negative value disables the idle checks in Y and E.
      storageTimeout = aa.PP(ctx.Cq("StorageTimeout"), 300);
      if (storageTimeout > 0)
      {
        storageTimeout = storageTimeout * 1000;
      }

      pageSize = aa.PP(ctx.Cq("StoragePageSize"), 10000);

      stopped = false;
      EKa consumerHandler;
      if (streamInfo.d != null)
      {
        if (streamInfo.c.Equals("data"))
        {
          var dataHandler = new EKv(this, streamInfo.d);
          dataHandler.Q(streamInfo.ekd);
          dataHandler.H(streamInfo.L);
          dataHandler.R(streamInfo.D);
          consumerHandler = dataHandler;
        }
        else
        {
          var rowHandler = new EKl(this, streamInfo.d);
          rowHandler.c(streamInfo.ekd);
          rowHandler.v(streamInfo.V);
          rowHandler.E(streamInfo.eke);
          rowHandler.O(streamInfo.L);
          rowHandler.A(aa.RJ(ctx.ax(), ""), aa.RJ(ctx.ax(), ""));
          consumerHandler = rowHandler;
        }
      }
      else
      {
        if (streamInfo.c.Equals("data"))
        {
          var dataHandler = new EKC(this, streamInfo.I);
          dataHandler.G(streamInfo.ekd);
          dataHandler.m(streamInfo.L);
          dataHandler.O(streamInfo.D);
          consumerHandler = dataHandler;
        }
        else
        {
          var rowHandler = new EKG(this, streamInfo.I);
          rowHandler.X(streamInfo.ekd);
          rowHandler.P(streamInfo.V);
          rowHandler.W(streamInfo.eke);
          rowHandler.O(streamInfo.L);
          rowHandler.Q(streamInfo.D.P());
          rowHandler.A(aa.RJ(ctx.ax(), ""), aa.RJ(ctx.ax(), ""));
          consumerHandler = rowHandler;
        }
      }
      consumerHandler.LD(pageSize);
      consumerHandler.LS(limit);
      consumerHandler.Ln(flatten);

      var client = EEh.H(streamInfo.A, startingRow);
      decoder = new EEu(consumerHandler, client);
      stream = null;
      stopReason = 0;
      try
      {
        try
        {
          // This object is registered as the listener before stream.v runs, so wK, ww and f can
          // stop the read through d while v is still running.
          stream = client.X(context, context.ax());
          stream.X(this);
          stream.v();
        }
        catch (PP ex)
        {
          // An Interrupted. PP is swallowed only when stopReason is already set, that is, when d
          // requested the stop. Any other PP, or an interruption that d did not request,
          // propagates.
          if (stopReason == 0 || !aa.KD(ex).Equals("Interrupted."))
          {
            throw;
          }
        }
      }
      finally
      {
        if (stream != null)
        {
          stream.F();
        }
      }
      // stopReason 2 means an idle timeout fired. It becomes an Nb with Q(1) and replaces any
      // error recorded earlier.
      if (stopReason == 2)
      {
        error = new Nb("GoogleBigQuery", "Attempting reconnect due to idle time exceeding StorageTimeout");
        ((Nb)error).Q(1);
      }
      // A grpc-status trailer stored by wK that did not already produce an error is converted now.
      if (error == null && ejy != null)
      {
        error = EEh.k(V, ejy, null);
      }

      // The end-of-stream work runs when error is null or is anything other than Nb or NW. It
      // finishes the handler and the decoder, then takes a page from the buffer and puts it back.
      // A failure here is recorded only if nothing failed before.
      if (!(error is Nb || error is NW))
      {
        try
        {
          consumerHandler.Mr();
          decoder.W();
          var page = pageBuffer.tD();
          pageBuffer.Dx(page);
        }
        catch (Exception ex)
        {
          if (error == null)
          {
            error = ex;
          }
        }
      }
      // A PP error is rethrown as it is; any other error is wrapped in a PP carrying its message.
      if (error is PP)
      {
        throw (PP)error;
      }
      if (error != null)
      {
        throw new PP("GoogleBigQuery", aa.KD(error), error);
      }
    }

    /// <summary>
    /// Times the wait for the next page from the buffer. If the wait exceeded storageTimeout, the
    /// stream is stopped with stopReason 2, but the page is still returned.
    /// </summary>
    internal SER Y()
    {
      var time = KhY.Y();
      var page = pageBuffer.tD();
      var timeDiff = KhY.Y() - time;

      if (storageTimeout > 0 && timeDiff > storageTimeout)
      {
        stopReason = 2;
        d(null);
      }

      var val = page;
      return val;
    }

    /// <summary>
    /// Applies the same idle check around handing a page to the buffer and to the context.
    /// </summary>
    internal void E(SER page)
    {
      var time = KhY.Y();
      pageBuffer.Dx(page);
      context.ap();
      var timeDiff = KhY.Y() - time;

      if (storageTimeout > 0 && timeDiff > storageTimeout)
      {
        stopReason = 2;
        d(null);
      }
    }

    /// <summary>
    /// stopReason becomes 1 unless a timeout already set it to 2. Closing the decoder and setting
    /// stopped make later chunks be ignored, and a non-null e replaces any earlier error.
    /// </summary>
    internal void d(Exception e)
    {
      if (stopReason == 0)
      {
        stopReason = 1;
      }

      stream.k();
      decoder.E();
      stopped = true;
      if (e != null)
      {
        error = e;
      }
    }

    /// <summary>
    /// The remaining listener callbacks have no work here.
    /// </summary>
    public void wg(int code, string text)
    {
    }

    public void p(string name, int index, string value)
    {
    }

    public void wy(int code, string text)
    {
    }

    public void h(int code, string name, string value)
    {
    }

    public void wf(string name, bool[] flags)
    {
    }

    public void y(string first, string second, string third, string fourth, string fifth, bool flag)
    {
    }

    public void f(byte[] data, string first, string second, string third, bool[] flags)
    {
    }

    public void Z(string text)
    {
    }

    public void wg(int code)
    {
    }

    public void i(int code)
    {
    }

    public void C(string name, int index, string value)
    {
    }

    /// <summary>
    /// The first grpc-status is kept and later ones are ignored, while each grpc-message overwrites
    /// the previous one. Once both are present, the stream is stopped with the error EEh.k builds
    /// from them.
    /// </summary>
    public void wK(string key, string val)
    {
      if (ejy == null && key.Equals("grpc-status"))
      {
        ejy = val;
      }
      else if (key.Equals("grpc-message"))
      {
        V = val;
      }
      if (ejy != null && V != null)
      {
        d(EEh.k(V, ejy, null));
      }
    }

    /// <summary>
    /// A message containing "interrupted" in any letter case stops the read without an error.
    /// Otherwise a nonzero code becomes a PP whose first argument is the code as text, unless an
    /// error is already recorded.
    /// </summary>
    public void ww(int code, string message)
    {
      if (message.ToLower().Contains("interrupted"))
      {
        d(null);
        return;
      }

      if (code != 0 && error == null)
      {
        d(new PP("" + code, message));
      }
    }

    /// <summary>
    /// Only chunks of type 1 reach the decoder, and only while no error is recorded. A decode
    /// failure stops the stream with that exception.
    /// </summary>
    public void f(int type, byte[] data, int offset, int length)
    {
      if (stopped)
      {
        return;
      }

      if (type == 1 && error == null)
      {
        try
        {
          decoder.W(data, offset, length);
        }
        catch (Exception ex)
        {
          d(ex);
        }
      }
    }
  }
}
