/*
 * Holds two integers, level and amount, which stay zero until Decode sets them; there are no
 * setters. Encode passes level and then amount to PacketBase.v with 1 each, and Decode reads them
 * in that order.
 */
using System.Security.Cryptography;

namespace QueryRewriting{
internal sealed class LevelAmountPacket:PacketBase
{
  private int level=0;
  private int amount=0;
  public LevelAmountPacket()
  {
    h(5,false);
    level=0;
    amount=0;
  }
  public int GetLevel()
  {
    k();return level;
  }
  public int GetAmount()
  {
    k();return amount;
  }
  protected internal override void Encode(TextBuffer buffer)
  {
    PacketBase.v(buffer,this.level,1);
    PacketBase.v(buffer,this.amount,1);
  }
  protected internal override void Decode()
  {
    this.level=F(1);
    this.amount=F(1);
  }
  public override string ToString()
  {
    base.ToString();
    base.M.B("\r\n\t\t\tLevel: ");
    base.M.N(GetLevel());
    base.M.B("\r\n\t\t\tAmount: ");
    base.M.N(GetAmount());
    return base.M.L();
  }
}

}
