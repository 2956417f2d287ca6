/*
 * Provides a parameterless check that always returns false.
 */
namespace fn220P
{
     static class PAu
     {
          public static bool P()
          {
               return false;
          }
     }
}
