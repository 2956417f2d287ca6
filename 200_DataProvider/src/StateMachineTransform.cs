namespace DataProvider
{
  internal sealed class StateMachineTransform : BufferedTransform
  {
    public StateMachineTransform()
    {
      this.SetBlockSize(3);
      this.state = 100;
    }

    public override void FlushBlock(byte[] data, int offset, int length)
    {
      switch (this.state)
      {
        case 100:
          this.state = 110;
          this.SetBlockSize(1);
          break;
        case 110:
          this.flags = data[offset];
          this.state = 120;
          this.SetBlockSize(6);
          break;
        case 120:
          if ((this.flags & 4) != 0)
          {
            this.state = 130;
            this.SetBlockSize(2);
          }
          else if ((this.flags & 8) != 0)
          {
            this.state = 140;
            this.SetBlockSize(1);
          }
          else if ((this.flags & 16) != 0)
          {
            this.state = 150;
            this.SetBlockSize(1);
          }
          else if ((this.flags & 2) != 0)
          {
            this.state = 160;
            this.SetBlockSize(2);
          }
          else
          {
            this.SetBlockSize(0);
          }
          break;
        case 130:
        {
          int value = (int) data[offset] & 255;
          int value2 = (int) data[offset + 1] & 255;
          int num2 = value + (value2 << 8);
          if (num2 > 0)
          {
            this.state = 131;
            this.SetBlockSize(num2);
          }
          else if ((this.flags & 8) != 0)
          {
            this.state = 140;
            this.SetBlockSize(1);
          }
          else if ((this.flags & 16) != 0)
          {
            this.state = 150;
            this.SetBlockSize(1);
          }
          else if ((this.flags & 2) != 0)
          {
            this.state = 160;
            this.SetBlockSize(2);
          }
          else
          {
            this.SetBlockSize(0);
          }
          break;
        }
        case 131:
          this.SetBlockSize(0);
          if ((this.flags & 8) != 0)
          {
            this.state = 140;
            this.SetBlockSize(1);
          }
          else if ((this.flags & 16) != 0)
          {
            this.state = 150;
            this.SetBlockSize(1);
          }
          else if ((this.flags & 2) != 0)
          {
            this.state = 160;
            this.SetBlockSize(2);
          }
          else
          {
            this.SetBlockSize(0);
          }
          break;
        case 140:
        {
          byte newByte = (byte) ((int) data[offset] & 255);
          if (newByte == 0)
          {
            if ((this.flags & 16) != 0)
            {
              this.state = 150;
              this.SetBlockSize(1);
            }
            else if ((this.flags & 2) != 0)
            {
              this.state = 160;
              this.SetBlockSize(2);
            }
            else
            {
              this.SetBlockSize(0);
            }
          }
          break;
        }
        case 150:
        {
          byte newByte = (byte) ((int) data[offset] & 255);
          if (newByte == 0)
          {
            if ((this.flags & 2) != 0)
            {
              this.state = 160;
              this.SetBlockSize(2);
            }
            else
            {
              this.SetBlockSize(0);
            }
          }
          break;
        }
        case 160:
          this.SetBlockSize(0);
          break;
      }
    }

    internal int flags = 0;

    internal int state = 100;

    internal TextBuilder window = new TextBuilder();
  }
}
