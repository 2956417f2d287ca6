/*
 * Percent-encodes a string over its UTF-8 bytes: unreserved ASCII letters, digits and -_.~ are
 * kept, and every other byte becomes % plus two uppercase hex digits, so a space becomes %20 and é
 * becomes %C3%A9.
 */
namespace dwo200f
{
  using System;
  using System.Data;

  using MelmeTro;

  internal class dUm
  {
    public static string x(string value)
    {
      byte[] bytes = null;
      bytes = System.Text.Encoding.UTF8.GetBytes(value);
      qyl builder = new qyl();
      if (bytes != null)
      {
        foreach (byte current in bytes)
        {
          char ch = (char)current;
          if ("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789-_.~".IndexOf(ch) >= 0)
          {
            builder.CZ(ch);
          }
          else
          {
            builder.CZ("%" + current.ToString("X2"));
          }
        }
      }
      return builder.ToString();
    }
  }
}
