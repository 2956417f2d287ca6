namespace dxo150O;

internal sealed class LVB : CodedException
{
  internal LVB(CodedException error)
    : base(error.i(), error.N(), error.R())
  {
  }
}
