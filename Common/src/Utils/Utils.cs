/*
 * Static helpers for range validation, licence-code format checks and collecting font files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Common.Utils
{
	public class Utils
	{
		private static readonly Regex CodeRegex = new Regex(@"[2-9A-HJ-NP-Z]{5}-[2-9A-HJ-NP-Z]{5}-[2-9A-HJ-NP-Z]{5}-[2-9A-HJ-NP-Z]{5}-[2-9A-HJ-NP-Z]{5}");

		/// <summary>
		/// Throws when value lies in none of the inclusive ranges; with no ranges, Any is false, so
		/// it always throws. For example, ranges 2..47 and 58..255 reject 50.
		/// </summary>
		public static void CheckRange(int value, string propertyName, params Range[] ranges)
		{
			if (!ranges.Any(r => r.From <= value && value <= r.To))
				throw new Exception(string.Format("value {0} is not valid for {1} property", value, propertyName));
		}

		public static void CheckRange(int? value, string propertyName, params Range[] ranges)
		{
			if (value == null)
				return;
			CheckRange(value.Value, propertyName, ranges);
		}

		public static bool CheckRange<T>(T value, IComparer<T> comparer, params Range<T>[] ranges)
		{
			return ranges.Any(r => comparer.Compare(value, r.From) >= 0 && comparer.Compare(r.To, value) >= 0);
		}

		/// <summary>
		/// The pattern is not anchored, so a match succeeds if five dash-separated groups of five
		/// allowed characters appear anywhere in the input.
		/// </summary>
		public static bool CheckLicenseCode(string userInput)
		{
			return CodeRegex.Match(userInput).Success;
		}

		public static bool IsValidChar(char ch)
		{
			return CheckRange(ch, Comparer<char>.Default,
				new Range<char>('2', '9'),
				new Range<char>('A', 'H'),
				new Range<char>('J', 'N'),
				new Range<char>('P', 'Z'));
		}
	
		/// <summary>
		/// Only the top level of fontsDir is scanned. Extensions are compared in lower case, and
		/// matching full paths are appended to the caller's list.
		/// </summary>
		public static void AddFonts(string fontsDir, List<string> fontFiles)
		{
			var acceptableFileExtensions = new List<string> { ".ttf", ".fon", ".ttc", ".otf" };

			Directory.GetFiles(fontsDir).ToList().ForEach(x =>
			{
				var fileName = Path.GetFileName(x);
				var fileExt = Path.GetExtension(fileName);
				if (acceptableFileExtensions.Contains(fileExt.ToLower()))
				{
					fontFiles.Add(x);
				}
			});
		}
	}

}
