namespace dxo150O;

internal sealed class ScriptExecutionException : CodedException
{
  internal ScriptExecutionException(CodedException error)
    : base(error.i(), error.N(), error.R())
  {
  }
}
