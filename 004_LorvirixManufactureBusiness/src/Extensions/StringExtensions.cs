/*
 * Extension that strips NUL characters from a string, returning null for null input.
 */
using System;

namespace Lorvirix.Manufacture.Business.Extensions
{
  public static class StringExtensions
  {
    private const string NullChar = "\0";

    public static string ReplaceNullChar(this string value)
    {
      if (value == null)
        return null;

      if (!value.EndsWith(NullChar))
        return value;

      // Once the value is found to end with NUL, every NUL is removed, including inner ones. For
      // example, "A\0B\0" becomes "AB".
      return value.Replace(NullChar, "");
    }

  }
}
