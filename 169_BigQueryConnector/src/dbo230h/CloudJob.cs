/*
 * Base for upload jobs that run once: the KZ entry point wj ignores its worker and calls the
 * subclass's Run.
 */
using System;

namespace dbo230h
{

  internal abstract class CloudJob : CloudRequestBase, KZ
  {

    public String o()
    {
      String result = null;
      return result;
    }

    public void wj(Sxa worker)
    {
      Run();
    }

    protected internal YS settings;

    protected internal CloudJob(YS settings)
    {
      this.settings = settings;
    }

    public abstract void Run();

  }

}
