namespace DataProvider
{
  internal sealed class CompressionPipeline : ComponentBase
  {
    private BufferedTransform transform;

    public int Mode = 0;

    private byte[] input = null;

    private string label = "";

    private ProgressListener listener = null;

    private MemoryOutputStream output = null;

    private StreamWrapper writer = null;

    private Utf inputStream = null;

    private FrameReader reader = null;

    private bool capturing = false;

    private ByteBuffer captured = new ByteBuffer();

    private int level = 4;

    private bool verify = false;

    public CompressionPipeline(object owner, object parent) : base(parent)
    {
      bool flag = owner is ProgressListener;
      if ((flag))
      {
        this.listener = (ProgressListener) owner;
      }
    }

    public void SetLevel(int value)
    {
      this.level = value;
    }

    public void SetVerify(bool value)
    {
      this.verify = value;
    }

    public void SetMode(int value)
    {
      this.Mode = value;
    }

    private FrameReader CreateReader(System.IO.Stream stream)
    {
      FrameReader result;
      try
      {
        FrameReader created = null;
        bool flag = this.Mode == CompressionPipeline.ModeBest;
        if ((flag))
        {
          created = new GzipDecompressor((StreamWrapper) stream);
        }
        else
        {
          flag = (this.Mode == CompressionPipeline.ModeFast);
          if ((flag))
          {
            created = new BlockReader((StreamWrapper) stream, false);
            ((BlockReader) created).T(true);
          }
          else
          {
            flag = (this.Mode == CompressionPipeline.ModeNone);
            if ((flag))
            {
              created = new FrameReader((StreamWrapper) stream);
            }
          }
        }
        flag = created != null;
        if ((flag))
        {
          created.r(this.verify);
        }
        result = created;
      }
      catch (System.IO.IOException ex)
      {
        throw new ArchiveException(ex);
      }
      return result;
    }

    private StreamWrapper CreateWriter(System.IO.Stream stream)
    {
      FrameWriter created = null;
      bool flag = this.Mode == CompressionPipeline.ModeBest;
      if ((flag))
      {
        created = new RawWriter((StreamWrapper) stream);
      }
      else
      {
        flag = (this.Mode == CompressionPipeline.ModeFast);
        if ((flag))
        {
          created = new BlockWriter((StreamWrapper) stream);
        }
        else
        {
          flag = (this.Mode == CompressionPipeline.ModeNone);
          if ((flag))
          {
            created = new FrameWriter((StreamWrapper) stream);
          }
        }
      }
      flag = created != null;
      if ((flag))
      {
        created.K(this.verify);
        created.U(this.level);
      }
      return (StreamWrapper) (System.IO.Stream) new StreamWrapper2(created);
    }

    public void Compress(bool finish)
    {
      try
      {
        byte[] byteArray;
        bool flag = this.writer == null;
        if ((flag))
        {
          flag = this.output == null;
          if ((flag))
          {
            this.output = new MemoryOutputStream();
          }
          this.writer = this.CreateWriter(this.output);
        }
        flag = this.input != null && this.input.Length > 0;
        if ((flag))
        {
          this.writer.WriteRange(this.input, 0, this.input.Length);
          this.input = null;
        }
        if ((finish))
        {
          this.writer.FlushStream();
          this.writer.CloseStream();
          this.writer = null;
        }
        byteArray = this.output.x();
        this.EmitCompressed(byteArray);
        if ((finish))
        {
          this.output = null;
        }
        else
        {
          this.output.W();
        }
      }
      catch (System.IO.IOException ex)
      {
        throw new ArchiveException(ex);
      }
    }

    public void Decompress()
    {
      try
      {
        bool flag = this.inputStream == null;
        if ((flag))
        {
          this.inputStream = new Utf();
        }
        flag = this.transform == null;
        if ((flag))
        {
          flag = (CompressionPipeline.ModeBest == this.Mode);
          if ((flag))
          {
            this.transform = new StateMachineTransform();
          }
          else
          {
            flag = (CompressionPipeline.ModeFast == this.Mode);
            if ((flag))
            {
              this.transform = new PassthroughTransform();
            }
            else
            {
              this.transform = new BufferedTransform();
            }
          }
        }
        flag = this.transform.IsEmpty();
        if ((!flag))
        {
          int value = this.transform.Process(this.input, 0, this.input.Length);
          flag = this.transform.IsEmpty();
          if ((flag))
          {
            this.inputStream.q(this.input, value, this.input.Length);
            this.input = null;
          }
          else
          {
            this.input = null;
            return;
          }
        }
        flag = this.input != null && this.input.Length > 0;
        if ((flag))
        {
          this.inputStream.Y(this.input);
          this.input = null;
        }
        flag = this.reader == null;
        if ((flag))
        {
          this.reader = this.CreateReader(this.inputStream);
          this.reader.d(true);
          this.reader.x(true);
        }
        byte[] array = new byte[1048576];
        while (this.reader.RemainingLength() > 0)
        {
          int num4 = this.reader.ReadInto(array, 0, array.Length);
          flag = (num4 > 0);
          if ((!flag))
          {
            break;
          }
          this.EmitDecompressed(array, 0, num4);
        }
        this.inputStream.g();
      }
      catch (System.IO.IOException ex)
      {
        throw new ArchiveException(ex);
      }
    }

    public void SetInput(byte[] data)
    {
      this.input = data;
    }

    private void EmitCompressed(byte[] data)
    {
      bool flag2 = data != null && data.Length > 0;
      if ((flag2))
      {
        flag2 = this.capturing;
        if ((flag2))
        {
          this.captured.Append(data);
        }
        flag2 = this.listener != null;
        if ((flag2))
        {
          this.listener.bae(data);
        }
      }
    }

    private void EmitDecompressed(byte[] data, int offset, int count)
    {
      bool flag2 = data != null && data.Length > 0 && count > 0;
      if ((flag2))
      {
        byte[] array = new byte[count];
        IoUtil.CopyRange(data, offset, array, 0, count);
        flag2 = this.capturing;
        if ((flag2))
        {
          this.captured.Append(array);
        }
        flag2 = this.listener != null;
        if ((flag2))
        {
          this.listener.baD(array);
        }
      }
    }

    public override void OnError(int code, string message)
    {
      bool flag = this.listener != null;
      if ((flag))
      {
        this.listener.OG(code, message);
      }
    }

    public byte[] GetBuffer()
    {
      byte[] result = this.captured.ToArray();
      return result;
    }

    public void Finish()
    {
      try
      {
        this.capturing = true;
        this.captured.ResetCapacity();
        this.Compress(true);
      }
      finally
      {
        this.capturing = false;
      }
    }

    public static int ModeNone = 0;

    public static int ModeFast = 1;

    public static int ModeBest = 2;
  }
}
