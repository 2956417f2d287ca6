/*
 * Implements StreamCodec by passing number encoding and decoding to DataConverter's Int64 writer
 * and reader with the given byte count; DataStream reaches these through WriteNumber and
 * ReadNumber. The static helpers set a service installer's Username, return big-endian UTF-16, or
 * wrap Encoding.Convert, ignoring their key and salt parameters.
 */
using System;
using System.Text;
using System.ServiceProcess;
namespace Codec
{
  internal sealed class ManagedStreamCodec : StreamCodec
  {
    public override void Process(long value, byte[] buffer, int offset, int count)
    {
      DataConverter.WriteInt64(value, buffer, offset, count);
    }
    public override long Compute(byte[] buffer, int offset, int count)
    {
      return DataConverter.ReadInt64(buffer, offset, count);
    }
    public ManagedStreamCodec()
    {
    }
    static ManagedStreamCodec()
    {
      PacketCodec.RegisterResourceResolver();
    }
    internal static void ApplyInstaller<T0, T1>(T1 installer, T0 userName, int key, short salt) where T0: class where T1: ServiceProcessInstaller
    {
      installer.Username = (string)(object)userName;
    }
    internal static Encoding GetEncoding(int key, int salt)
    {
      return Encoding.BigEndianUnicode;
    }
    internal static byte[] ConvertBytes<T0, T1>(T1 source, T0 target, byte[] bytes, int index, int count, short key, int salt) where T0: Encoding where T1: Encoding
    {
      return Encoding.Convert(source, target, bytes, index, count);
    }
  }
}
