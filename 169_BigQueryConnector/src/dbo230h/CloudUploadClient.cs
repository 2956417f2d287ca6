/*
 * Collects input streams into chunks and hands them to a job pool for upload. Each AddStream call
 * reads one whole stream into one chunk, either raw or through the compressor, and appends it to
 * the chunk list, which is created on first use. Subclasses then queue work on pool in
 * UploadChunks or DeleteObject. WaitForCompletion calls pool.R only when a pool exists. Create
 * always returns the Google Storage implementation, whose constructor builds the pool.
 */
using System;

namespace dbo230h
{

  internal abstract class CloudUploadClient
  {

    public abstract void UploadChunks();

    public abstract void DeleteObject();

    protected internal bool compress = false;

    protected internal Sva pool;

    protected internal EqW listener;

    protected internal YS settings = null;

    protected internal SlR<NC> chunks = null;

    protected internal CloudUploadClient(YS settings)
    {
      this.settings = settings;
    }

    public static CloudUploadClient Create(CloudUploadTarget target, YS settings)
    {
      CloudUploadClient client = new GoogleStorageUploadClient(target, settings);
      return client;
    }

    public void SetListener(EqW listener)
    {
      this.listener = listener;
    }

    public void AddStream(hRG input)
    {
      GetChunks().Add(compress ? this.ReadCompressed(input) : ReadRaw(input));
    }

    public void WaitForCompletion()
    {
      if (this.pool != null)
      {
        this.pool.R();
      }
    }

    private NC ReadRaw(hRG input)
    {
      NC chunk = null;
      byte[] buffer = new byte[4096];
      int read;

      try
      {
        // The chunk is created on the first read that does not return -1, so a stream that reports
        // -1 straight away gives back null, and AddStream still adds that null to the list.
        while ((read = input.P(buffer)) != -1)
        {
          if (chunk == null)
          {
            chunk = new NC();
          }
          chunk.Q(buffer, 0, read);
        }
      }
      catch (Exception ex)
      {
        throw new PP("CloudClient", aa.KD(ex), ex);
      }

      return chunk;
    }

    private NC ReadCompressed(hRG input)
    {
      // The value from settings.fa() becomes the sink's logger, which it uses to report failed
      // writes.
      CompressedChunkSink sink = new CompressedChunkSink(settings.fa());

      WRm compressor = new WRm(sink);
      compressor.A(4);
      compressor.U(2);
      compressor.J(sink);

      byte[] buffer = new byte[4096];
      int read;

      try
      {
        while ((read = input.P(buffer)) != -1)
        {
          compressor.v(buffer, 0, read);
        }
      }
      catch (Exception ex)
      {
        throw new PP("CloudClient", aa.KD(ex), ex);
      }
      compressor.F(true);
      compressor.A();

      NC result = sink.GetBuffer();
      return result;
    }

    protected internal SlR<NC> GetChunks()
    {
      if (chunks == null)
      {
        chunks = new SlR<NC>();
      }

      SlR<NC> result = chunks;
      return result;
    }

  }

}
