/*
 * Reads the response's @errors.error value and throws unless Hw.Fe accepts it: EvT when it
 * contains a Djb.s fragment, otherwise a general error.
 */
using System;

namespace jwo230I
{
  internal class DjK
  {
    public static void O(DIw response)
    {
      string error = response.Kx("@errors.error");
      if (Hw.Fe(error))
        return;
      foreach (string message in Djb.s)
      {
        if (error.Contains(message))
          throw new EvT(error);
      }
      throw DND.H("Received error from Workday: {0}.", new string[1]
      {
        response.Kx("@errors.error")
      });
    }
  }
}
