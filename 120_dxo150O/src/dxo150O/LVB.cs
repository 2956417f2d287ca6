namespace dxo150O;

internal sealed class LVB : LVJ
{
  internal LVB(LVJ error)
    : base(error.i(), error.N(), error.R())
  {
  }
}
