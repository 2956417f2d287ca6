/*
 * Carries a single public Enabled switch that starts out true.
 */
using System;

namespace dbo230h
{
  internal class CloudFlag
  {
    public Boolean Enabled = true;
    public CloudFlag() { }
  }

}
