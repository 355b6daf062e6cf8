/*
 * Pairs an Isotope with an optional count, where null means no count was given. When rendered, a
 * null count and a count of 1 both print nothing, but equality tells them apart. The implicit
 * conversion back to Isotope drops the count.
 */
using System;
using System.Globalization;
using System.Text;

namespace Brimerel.MassCalculator
{
	/// <summary>
	/// Isotope with an associated multiplier
	/// </summary>
	
	internal struct IsotopeWithCount : IIsotopeWithCount, IEquatable<IIsotopeWithCount>
	{
		private Isotope m_isotope;
		private int? m_count;

		internal IsotopeWithCount(Isotope isotope)
		{
			m_isotope = isotope;
			m_count = null;
		}

		/// <summary>
		/// The assignment uses the implicit conversion below to take only the isotope part.
		/// </summary>
		internal IsotopeWithCount(IsotopeWithCount isotope)
		{
			m_isotope = isotope;
			m_count = isotope.m_count;
		}

		/// <summary>
		/// Gets the atomic symbol
		/// </summary>
		public string Atom
		{
			get
			{
				return m_isotope.Atom;
			}
		}

		/// <summary>
		/// Gets the nominal mass
		/// </summary>
		public int NominalMass
		{
			get
			{
				return m_isotope.NominalMass;
			}
		}

		/// <summary>
		/// Gets the count
		/// </summary>
		public int? Count
		{
			get
			{
				return m_count;
			}
			set
			{
				m_count = value;
			}
		}

		public string ToString(CultureInfo culture)
		{
			StringBuilder sb = new StringBuilder();
			// A nominal mass of 0 is what Isotope stores for the element's most abundant isotope,
			// so no bracket is written; e.g. [13]C with count 2 gives "[13]C2".
			if (NominalMass != 0)
			{
				sb.AppendFormat(culture, "[{0}]", NominalMass);
			}
			sb.Append(Atom);
			// A null count is treated as 1 here, so only counts other than 1 are appended.
			if ((Count ?? 1) != 1)
			{
				sb.Append(Count.Value.ToString(culture));
			}
			return sb.ToString();
		}

		public static implicit operator Isotope(IsotopeWithCount isoWithCount)
		{
			return isoWithCount.m_isotope;
		}

		/// <summary>
		/// The string representation of this instance
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return ToString(CultureInfo.InvariantCulture);
		}

		#region IEquatable<IsotopeWithCount> Members

		public override int GetHashCode()
		{
			// Addition binds tighter than ^, so this is (atom hash + ~mass hash) ^ count hash, and
			// a null count hashes to 0.
			return Atom.GetHashCode() + (~NominalMass.GetHashCode()) ^ m_count.GetHashCode();
		}

		/// <summary>
		/// Nullable Equals treats null as equal only to null, so a count of null and a count of 1
		/// compare unequal.
		/// </summary>
		public bool Equals(IIsotopeWithCount other)
		{
			bool ret = other.Atom == Atom;
			ret &= other.NominalMass == NominalMass;
			ret &= other.Count.Equals(Count);
			return ret;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			// This overload requires the exact type IsotopeWithCount, whereas
			// Equals(IIsotopeWithCount) accepts any implementation of the interface.
			if (obj.GetType() != typeof(IsotopeWithCount))
			{
				return false;
			}
			IsotopeWithCount other = (IsotopeWithCount)obj;
			if (other.Atom == Atom
				&& other.NominalMass == NominalMass)
			{
				return other.Count.Equals(Count);
			}
			return false;
		}

		#endregion IEquatable<IsotopeWithCount> Members
	}
}
