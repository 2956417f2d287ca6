/*
 * Forwards written bytes to a DDT channel's g with a false final flag, while ele sends a
 * zero-count call with true instead.
 */
namespace fpp240k{
   internal sealed class Oyc : OKH{
      DDT channel;
      bool closeOnFlush = false;
      public Oyc(DDT target,bool closeAfterFlush){
         channel=target;
         this.closeOnFlush = closeAfterFlush;
      }
      
       public override void ejo(int value)
      {
         // The cast keeps only the low eight bits, so 300 is written as 44.
         ht(new byte[]{(byte)value}, 0, 1);
      }
       public override void ht(byte[] buffer,int offset,int count)
      {
         channel.g(buffer, offset, count, false);
      }
       public override void ele()
      {
         try
         {
            channel.g(Hpp.j, 0, 0, true);
         }
         catch(System.Exception failure_)
         {
            throw new Oup(failure_);
         }
         finally
         {
            if (this.closeOnFlush)
            {
               channel.ty();
            }
         }
      }
   }
}
