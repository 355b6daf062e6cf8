/*
 * Character-level scanning helpers for the string parsers, plus a comparison of chunk lists. Each
 * scanner takes a position by reference, advances it past what it consumed, and where a parse
 * fails puts it back where it started, so a caller can try another reading from the same spot.
 */
namespace Brimerel.MassCalculator
{
	using System.Collections.Generic;
	using System.Globalization;

	using Brimerel.MassCalculator.CommonCore;

	internal static class Helper
	{
		/// <summary>
		/// Only ASCII 0–9 count as digits here, unlike char.IsDigit, which also accepts other
		/// Unicode digit characters.
		/// </summary>
		private static HashSet<char> m_digits = new HashSet<char>("0123456789");

		internal static bool IsNullOrWhiteSpace(string s)
		{
			if (s == null)
			{
				return true;
			}

			int position = 0;
			// JumpWhitespace returns true when a non-whitespace character remains, so an empty or
			// all-whitespace string gives true.
			return !JumpWhitespace(s, ref position);
		}

		internal static bool JumpWhitespace(string str, ref int position)
		{
			while (position < str.Length && char.IsWhiteSpace(str, position))
			{
				++position;
			}

			// Position is left on the first non-whitespace character, or at the string's length
			// when none remains.
			return position < str.Length;
		}

		internal static bool IsDigit(string str, int position, CultureInfo culture)
		{
			if (position >= str.Length)
			{
				return false;
			}

			return m_digits.Contains(str[position]);
		}

		internal static bool IsWhiteFollowedByDigit(string str, int position, CultureInfo culture)
		{
			// Position is passed by value here, so the caller's position does not move.
			return JumpWhitespace(str, ref position) && (m_digits.Contains(str[position]));
		}

		internal static bool ParseInt(string str, ref int position, CultureInfo culture, out int value)
		{
			int index = position;
			while (position < str.Length && m_digits.Contains(str[position]))
			{
				++position;
			}

			// No digits leaves an empty substring and the parse fails, as does a run too long for
			// int; e.g. "12a" from 0 gives 12 with position 2.
			if (!int.TryParse(str.Substring(index, position - index), NumberStyles.Integer, culture, out value))
			{
				value = int.MinValue;
				position = index;
				return false;
			}
			return true;
		}

		internal static bool ParseIntWithWhiteSpace(string str, ref int position, CultureInfo culture, out int value)
		{
			int index = position;
			JumpWhitespace(str, ref position);

			if (!ParseInt(str, ref position, culture, out value))
			{
				// This restores the position from before the leading whitespace, not just before
				// the digits.
				position = index;
				return false;
			}
			// Trailing whitespace is consumed too, so the next token starts right at the position.
			JumpWhitespace(str, ref position);

			return true;
		}

		/// <summary>
		/// Returns the next non-empty chunk and moves index past it, or null once the list is used
		/// up.
		/// </summary>
		private static IChunk NextOf(IList<IChunk> list, ref int index)
		{
			while (index < list.Count)
			{
				IChunk item = list[index++];
				if (!item.Empty)
				{
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// Compares the non-empty chunks of both lists pairwise in order, so empty chunks anywhere
		/// do not affect the result.
		/// </summary>
		internal static bool Equals(IList<IChunk> list1, IList<IChunk> list2)
		{
			int index1 = 0;
			int index2 = 0;
			IChunk item1, item2;

			while ((item1 = NextOf(list1, ref index1)) != null)
			{
				item2 = NextOf(list2, ref index2);
				if (!item1.Equals(item2))
				{
					return false;
				}
			}
			// list1 is exhausted, so any non-empty chunk left in list2 means the lists differ.
			item2 = NextOf(list2, ref index2);
			if (item2 != null)
			{
				return false;
			}
			return true;
		}
	}
}
