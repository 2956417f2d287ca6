/*
 * Stores the packet length and sequence number that the packet classes inherit; ReadHeader fills
 * both from a PacketReader.
 */
namespace Archiving
{
   //-----------
   internal class PacketHeader
   {
      //*************************************************************************
      //** PacketHeader.PacketHeader
      //*************************************************************************
      public PacketHeader()
      {
         packetLength = 0;
         sequenceId = 0;
      }

      //*************************************************************************
      //** PacketHeader.ReadHeader
      //*************************************************************************
      public int ReadHeader(PacketReader a)
      {
         int i,
             iv;

         iv = 0;

         // The order is fixed: three little-endian length bytes, then one sequence byte. For
         // example, 05 00 00 02 gives length 5 and sequence 2, and the method always returns 0.
         packetLength = a.ReadInt24();
         sequenceId = (byte) a.ReadByte();

         i = iv;
         return i;
      }

      private int packetLength;
      private byte sequenceId;
   };
};
