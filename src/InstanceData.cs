/*
 * Holds the adduct and loss species offered for each polarity and the default species for each
 * polarity. Species strings are parsed with the invariant culture into Adduct or Loss chunks that
 * share this instance's Core, and are rendered back with the current culture. A leading "+" or "-"
 * on a default or normalized species overrides whether it is read as an adduct or a loss.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Brimerel.MassCalculator.CommonCore;

namespace Brimerel.MassCalculator
{
	internal class InstanceData
	{
		private Core m_core = new Core();
		private List<Chunk> m_xcaliburPositiveSpecies;
		private List<Chunk> m_xcaliburNegativeSpecies;

		private Chunk m_defaultPositive;
		private Chunk m_defaultNegative;
		private static Chunk m_plusH;
		private static Chunk m_minusH;

		/// <summary>
		/// The copy shares the source's lists and default chunks as the same objects but gets its
		/// own new Core from the field initializer.
		/// </summary>
		internal InstanceData(InstanceData source)
		{
			m_xcaliburPositiveSpecies = source.m_xcaliburPositiveSpecies;
			m_xcaliburNegativeSpecies = source.m_xcaliburNegativeSpecies;
			m_defaultPositive = source.m_defaultPositive;
			m_defaultNegative = source.m_defaultNegative;
		}

		/// <summary>
		/// The positive list holds adducts then losses; the negative list holds losses then
		/// adducts.
		/// </summary>
		internal InstanceData(string[] adductsPositive, string[] lossesPositive, string[] adductsNegative, string[] lossesNegative, string defaultPositive, string defaultNegative)
		{
			m_xcaliburPositiveSpecies = new List<Chunk>();
			m_xcaliburPositiveSpecies.AddRange(ToChunks(true, adductsPositive));
			m_xcaliburPositiveSpecies.AddRange(ToChunks(false, lossesPositive));

			m_xcaliburNegativeSpecies = new List<Chunk>();
			m_xcaliburNegativeSpecies.AddRange(ToChunks(false, lossesNegative));
			m_xcaliburNegativeSpecies.AddRange(ToChunks(true, adductsNegative));

			m_defaultPositive = ToChunk(defaultPositive, true);
			m_defaultNegative = ToChunk(defaultNegative, false);
		}

		/// <summary>
		/// Parsing starts at position 0, and whatever position SetContent stops at is not checked.
		/// </summary>
		private Chunk ToChunk(bool adduct, string item)
		{
			Chunk ret;
			if (!adduct)
			{
				ret = new Loss(m_core);
			}
			else
			{
				ret = new Adduct(m_core);
			}
			int position = 0;
			ret.SetContent(item, ref position, CultureInfo.InvariantCulture);
			return ret;
		}

		/// <summary>
		/// Whitespace is trimmed around the sign and again after it, so " - H " becomes a loss of
		/// "H" even when defaultAsAdduct is true.
		/// </summary>
		private Chunk ToChunk(string item, bool defaultAsAdduct)
		{
			item = item.Trim();
			if (item.StartsWith("+", StringComparison.Ordinal))
			{
				defaultAsAdduct = true;
				item = item.Substring(1);
			}
			else if (item.StartsWith("-", StringComparison.Ordinal))
			{
				defaultAsAdduct = false;
				item = item.Substring(1);
			}
			return ToChunk(defaultAsAdduct, item.Trim());
		}

		private List<Chunk> ToChunks(bool adduct, params string[] items)
		{
			List<Chunk> ret = new List<Chunk>();
			foreach (string item in items)
			{
				var chunk = ToChunk(adduct, item);
				ret.Add(chunk);
			}

			return ret;
		}

		internal Core Core
		{
			get
			{
				return m_core;
			}
		}

		internal List<Chunk> XcaliburPositiveSpecies
		{
			get
			{
				if (m_xcaliburPositiveSpecies == null)
				{
					// Fallback list: an empty adduct first, then H, Na, K and NH4 as adducts.
					m_xcaliburPositiveSpecies = ToChunks(true, "", "H", "Na", "K", "NH4");
				}
				return m_xcaliburPositiveSpecies;
			}
		}

		internal List<Chunk> XcaliburNegativeSpecies
		{
			get
			{
				if (m_xcaliburNegativeSpecies == null)
				{
					// Fallback list: an empty loss and a loss of H, followed by Cl, OH and HCOO as
					// adducts.
					m_xcaliburNegativeSpecies = ToChunks(false, "", "H");
					m_xcaliburNegativeSpecies.AddRange(ToChunks(true, "Cl", "OH", "HCOO"));
				}
				return m_xcaliburNegativeSpecies;
			}
		}

		public IEnumerable<string> XcaliburPositiveSpeciesStrings
		{
			get
			{
				// Select is lazy, so the strings are rendered anew, in the culture current at that
				// moment, each time the result is enumerated.
				return XcaliburPositiveSpecies.Select(n => n.GetContent(CultureInfo.CurrentCulture, true));
			}
		}

		public IEnumerable<string> XcaliburNegativeSpeciesStrings
		{
			get
			{
				return XcaliburNegativeSpecies.Select(n => n.GetContent(CultureInfo.CurrentCulture, true));
			}
		}

		#region species

		/// <summary>
		/// The cached chunk is static, so every instance shares the one built with the Core of
		/// whichever instance asked first.
		/// </summary>
		internal Chunk PlusH
		{
			get
			{
				if (m_plusH == null)
				{
					m_plusH = ToChunks(true, "H")[0];
				}

				return m_plusH;
			}
		}

		internal Chunk MinusH
		{
			get
			{
				if (m_minusH == null)
				{
					m_minusH = ToChunks(false, "H")[0];
				}

				return m_minusH;
			}
		}

		#endregion species

		#region Normalizing

		internal string GetDefaultSpecies(bool positivePolarity)
		{
			// Renders the stored default in the current culture on each call.
			return (positivePolarity ? m_defaultPositive : m_defaultNegative).GetContent(CultureInfo.CurrentCulture, true);
		}

		/// <summary>
		/// Parses with the invariant culture and renders with the current one, giving a single
		/// canonical text for the species.
		/// </summary>
		internal string NormalizeSpecies(string species, bool defaultAsAdduct)
		{
			Chunk current = ToChunk(species, defaultAsAdduct);
			return current.GetContent(CultureInfo.CurrentCulture, true);
		}

		#endregion Normalizing
	}

}
