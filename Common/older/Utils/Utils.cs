using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Common.Utils
{
  public class Range
  {
    public readonly int From;
    public readonly int To;

    public Range(int from, int to)
    {
      From = from;
      To = to;
    }
  }

  public class Range<T>
  {
    public readonly T From;
    public readonly T To;

    public Range(T from, T to)
    {
      From = from;
      To = to;
    }
  }

  public class Utils
  {
    public Utils()
    {
    }

    /// <summary>
    /// The pattern is unanchored, so a match found anywhere inside longer input still counts as
    /// success.
    /// </summary>
    static private readonly Regex CodeRegex = new Regex(
         @"[2-9A-HJ-NP-Z]{5}-[2-9A-HJ-NP-Z]{5}-[2-9A-HJ-NP-Z]{5}-[2-9A-HJ-NP-Z]{5}-[2-9A-HJ-NP-Z]{5}"); 

    public static void CheckRange(int value, string propertyName, params Range[] ranges)
    {
      // Bounds are inclusive. Passing no ranges makes Any false, so every value throws.
      var isOneOf = ranges.Any(r => r.From <= value && value <= r.To);

      if (!isOneOf)
      {
        throw new Exception(string.Format("value {0} is not valid for {1} property", value, propertyName));
      }
    }
    /// <summary>
    /// A null value skips the check entirely.
    /// </summary>
    public static void CheckRange(int? value, string propertyName, params Range[] ranges)
    {
      if (value.HasValue)
      {
        CheckRange(value.Value, propertyName, ranges);
      }
    }

    public static bool CheckRange<T>(T value, IComparer<T> comparer, params Range<T>[] ranges)
    {
      // Inclusive on both ends: value must compare at or above From, and To must compare at or
      // above value.
      return ranges.Any(r => comparer.Compare(value, r.From) >= 0 && comparer.Compare(r.To, value) >= 0);
    }

    public static bool CheckLicenseCode(string userInput)
    {
      System.Text.RegularExpressions.Match match = CodeRegex.Match(userInput);
      return match.Success;
    }

    public static bool IsValidChar(char ch)
    {
      // Accepts the same alphabet as CodeRegex. For example, 'I' falls between the 'A'-'H' and
      // 'J'-'N' ranges and '1' lies below '2', so both return false.
      return CheckRange(ch, System.Collections.Generic.Comparer<char>.Default, 
                          new Range<char>('2', '9'),
                          new Range<char>('A', 'H'),
                          new Range<char>('J', 'N'),
                          new Range<char>('P', 'Z'));
    }
  }
}
