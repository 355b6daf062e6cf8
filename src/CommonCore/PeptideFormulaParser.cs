using System;
using System.Text;
using System.Globalization;
using Brimerel.MassCalculator.CommonCore;
using System.Collections.Generic;

namespace Brimerel.MassCalculator.CommonCore {
    /// <summary>
    /// contains all the required data to determine the resulting isotope composition from the given peptide sequence
    /// </summary>
    internal class PeptideFormulaParser {
        /// <summary>
        /// amino acid composition to parse
        /// </summary>
        private string m_aminoAcidComposition;
        /// <summary>
        /// the parsing position
        /// </summary>
        private int m_startPosition;
        /// <summary>
        /// total length of the isotope composition to parse
        /// </summary>
        private int m_totalLength;
        /// <summary>
        /// the resulting composition
        /// </summary>
        private string m_resultingComposition;
        /// <summary>
        /// the resulting mass
        /// </summary>
        private decimal m_resultingMass;
        /// <summary>
        /// a collection of known amino acids
        /// </summary>
        private AminoAcids m_aminoAcids = new AminoAcids();
        /// <summary>
        /// contains all the amino acids contained in the formula with their counts
        /// </summary>
        private Dictionary<AminoAcid, int> m_data = new Dictionary<AminoAcid, int>();
        /// <summary>
        /// the culture info used to parse the numbers
        /// </summary>
        private CultureInfo m_culture = CultureInfo.InvariantCulture;
        /// <summary>
        /// creates a new instance of the PeptideFormulaParser class for internal use
        /// </summary>
        internal PeptideFormulaParser() {
        }
        /// <summary>
        /// resets the local variables
        /// </summary>
        /// <param name="aminoAcidComposition">string to parse</param>
        /// <param name="position">position within the string to start from</param>
        /// <param name="culture">culture override</param>
        private void Reset(string aminoAcidComposition, int position, CultureInfo culture) {
            // The counts are cleared so a reused parser does not add earlier sequences into this
            // one.
            this.m_data.Clear();
            this.m_aminoAcidComposition = aminoAcidComposition;
            this.m_startPosition = position;
            this.m_totalLength = aminoAcidComposition.Length;
            this.m_resultingComposition = null;
            // Zero marks the mass as not computed for the lazy ResultingMass getter.
            this.m_resultingMass = 0.0M;
            this.m_culture = culture;
        }
        /// <summary>
        /// executes the parsing of the string from the given position
        /// </summary>
        /// <param name="position">position to start parsing at</param>
        private void Run(ref int position) {
            int toSkip = 0; // will skip spaces for us, if any
            int tempSkip = 0;
            if (char.IsWhiteSpace(this.m_aminoAcidComposition, position)) {
                ++tempSkip;
                for (; position + tempSkip < this.m_totalLength && char.IsWhiteSpace(this.m_aminoAcidComposition, position + tempSkip); ++tempSkip) ;
            }
            toSkip += tempSkip;
            // everything else is just an amino acid, determine its count, then proceed
            if (position + toSkip >= this.m_totalLength) {
                return;
            }

            AminoAcid aminoAcid;
            // Each amino acid is one character, so no backtracking is needed, unlike element
            // symbols.
            if (!this.m_aminoAcids.TryGetValue(this.m_aminoAcidComposition[position + toSkip], out aminoAcid)) {
                return; // unknown amino acid
            }
            ++toSkip;

            // now try to get the number
            // first, find where the number is
            int numberLength = 0;
            for (; position + toSkip + numberLength < this.m_totalLength; ++numberLength) {
                if (this.m_aminoAcidComposition[position + toSkip + numberLength] < '0' ||
                    this.m_aminoAcidComposition[position + toSkip + numberLength] > '9') {
                    break;
                }
            }
            int number = 1;
            if (numberLength > 0) {
                // A zero or unparseable count stops parsing before this residue, and position
                // stays unchanged.
                if (!int.TryParse(this.m_aminoAcidComposition.Substring(position + toSkip, numberLength), System.Globalization.NumberStyles.Integer, this.m_culture, out number) || number == 0) {
                    return;
                }
            }
            toSkip += numberLength;
            // Position moves and the count is recorded only after the residue and its number have
            // both parsed.
            position = position + toSkip;
            // insert the amino acid
            int count;
            if (this.m_data.TryGetValue(aminoAcid, out count)) {
                // Repeated residues are summed, so "A2 G A" stores A as 3 and G as 1.
                this.m_data[aminoAcid] = count + number;
            } else {
                this.m_data.Add(aminoAcid, number);
            }
        }

        /// <summary>
        /// parses the string to determine the resulting elemental composition
        /// </summary>
        /// <param name="aminoAcidComposition">amino acid - based sequence of amino acids in one letter code for parsing</param>
        /// <param name="position">position to start parsing from</param>
        /// <param name="culture">the culture override</param>
        /// <returns>returns whether the parsing was successful; true if it was, false otherwise</returns>
        internal bool Run(string aminoAcidComposition, ref int position, System.Globalization.CultureInfo culture) {
            if (aminoAcidComposition == null) {
                throw new System.ArgumentNullException("aminoAcidComposition");
            }
            this.Reset(aminoAcidComposition, position, culture);

            // run
            while (position < this.m_totalLength) {
                int oldPosition = position;
                this.Run(ref position);
                // Stops when a step consumes nothing. Earlier progress keeps the counts and
                // returns true, and failure at the first residue clears them and returns false.
                if (oldPosition == position) // couldn't parse from this position
                {
                    if (this.m_startPosition != position) // some progress has occurred, we're good, just return
                    {
                        break;
                    } else // cannot parse at all, return false
                    {
                        this.m_data.Clear();
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// gets the resulting sequence mass
        /// </summary>
        internal decimal ResultingMass {
            get {
                // A zero total is treated as not yet computed; the mass is the sum of residue mass
                // times count.
                if (this.m_resultingMass == 0.0M) {
                    foreach (var kvp in this.m_data) {
                        this.m_resultingMass += kvp.Key.Mass * kvp.Value;
                    }
                }
                return this.m_resultingMass;
            }
        }

        /// <summary>
        /// generates the resulting composition from the result
        /// </summary>
        internal string ResultingComposition {
            get {
                if (this.m_resultingComposition == null) {
                    // internally resolve into isotopes
                    Dictionary<CommonCoreIsotope, int> cacheResult = new Dictionary<CommonCoreIsotope, int>();
                    foreach (var kvp in this.m_data) {
                        int count = kvp.Value; // count of amino acids
                        int currentCount;
                        foreach (var item in kvp.Key.Composition) {
                            if (cacheResult.TryGetValue(item.Isotope, out currentCount)) {
                                // Each residue's atom counts are multiplied by how many times the
                                // residue occurs; for example, 3 residues each with H5 add 15 H.
                                cacheResult[item.Isotope] = currentCount + (count * (item.Count ?? 1));
                            } else {
                                cacheResult.Add(item.Isotope, count * (item.Count ?? 1));
                            }
                        }
                    }
                    // turn the cache into the resulting composition string
                    StringBuilder builder = new StringBuilder();
                    foreach (var kvp in cacheResult) {
                        if (builder.Length > 0) {
                            builder.Append(' ');
                        }
                        builder.Append(kvp.Key.Name);
                        // A count of 1 is left off, matching the element parser's output format.
                        if (kvp.Value > 1) {
                            builder.Append(kvp.Value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                        }
                    }
                    this.m_resultingComposition = builder.ToString();
                }
                return this.m_resultingComposition;
            }
        }
    }
}
