using System;
using System.Text;
using System.Globalization;
using Brimerel.MassCalculator.CommonCore;

namespace Brimerel.MassCalculator
{
	/// <summary>
	/// Defines a chemical isotope by atom and nominal mass
	/// </summary>
	internal struct Isotope : IEquatable<Isotope>
	{
		#region data

		private int m_nominalMass;
		private string m_atom;
		private static Elements m_elements = new Elements();

		#endregion data

		/// <summary>
		/// Instantiate a new isotope instance
		/// </summary>
		/// <param name="atom">atomic symbol</param>
		/// <param name="nominalMass">nominal mass</param>
		/// <exception cref="System.ArgumentNullException">atom is null or whitespace</exception>
		public Isotope(string atom, int nominalMass)
		{
			// Throws ArgumentNullException for whitespace-only text as well as for null.
			if (Helper.IsNullOrWhiteSpace(atom))
			{
				throw new ArgumentNullException("atom");
			}

			Element element;
			// A mass equal to the element's most abundant isotope is stored as 0. So "[12]C" and
			// "C" compare equal, assuming 12 is the most abundant mass for C.
			if (nominalMass != default(int) && m_elements.TryGetValue(atom, out element) && nominalMass == element.MostAbundantIsotope.NominalMass)
			{
				nominalMass = default(int);
			}
			m_atom = atom;
			m_nominalMass = nominalMass;
		}

		/// <summary>
		/// Gets the atomic symbol
		/// </summary>
		public string Atom
		{
			get
			{
				return m_atom;
			}
		}

		/// <summary>
		/// Gets the nominal mass
		/// </summary>
		public int NominalMass
		{
			get
			{
				return m_nominalMass;
			}
		}

		/// <summary>
		/// A mass of 0 means the most abundant isotope and is printed without brackets. Otherwise
		/// the result looks like "[13]C".
		/// </summary>
		public string ToString(CultureInfo culture)
		{
			StringBuilder sb = new StringBuilder();
			if (NominalMass != 0)
			{
				sb.AppendFormat(culture, "[{0}]", NominalMass);
			}
			sb.Append(Atom);

			return sb.ToString();
		}

		#region IEquatable<Isotope> Members

		public override int GetHashCode()
		{
			// Equal isotopes always hash alike, because the hash uses the same two fields that
			// Equals compares.
			return Atom.GetHashCode() + (~NominalMass.GetHashCode());
		}

		public bool Equals(Isotope other)
		{
			return other.Atom == Atom && other.NominalMass == NominalMass;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			// An exact type check is used, so a boxed IsotopeWithCount is never equal to an
			// Isotope.
			if (obj.GetType() != typeof(Isotope))
			{
				return false;
			}
			Isotope other = (Isotope)obj;
			return other.Atom == Atom && other.NominalMass == NominalMass;
		}

		#endregion IEquatable<Isotope> Members

		/// <summary>
		/// The string representation of this instance
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return ToString(CultureInfo.InvariantCulture);
		}
	}
}
