using System;
using System.Collections.Generic;

namespace Brimerel.MassCalculator.CommonCore {
    /// <summary>
    /// a class designed to parse the chemical formula presented like "C2H3O4 N3 S2H2" and determine the resulting
    /// isotope composition and mass.
    /// </summary>
    internal class ElementFormulaParser {
        /// <summary>
        /// the string to parse
        /// </summary>
        string m_isotopeComposition;
        /// <summary>
        /// the starting position to parse at for ResultingMass and ResultingData properties
        /// </summary>
        int m_startPosition;
        /// <summary>
        /// the total length of the isotope composition
        /// </summary>
        int m_totalLength;
        /// <summary>
        /// the initial composition
        /// </summary>
        string m_initialComposition;
        /// <summary>
        /// the resulting composition
        /// </summary>
        string m_resultingComposition;
        /// <summary>
        /// the resulting mass
        /// </summary>
        decimal m_resultingMass;
        /// <summary>
        /// the collection of elements extracted from the combined data
        /// </summary>
        Elements m_elements = new Elements();
        /// <summary>
        /// the isotope composition
        /// </summary>
        List<CommonCoreIsotopeWithCount> m_originalComposition = new List<CommonCoreIsotopeWithCount>();
        /// <summary>
        /// the collection of isotopes - backend data
        /// </summary>
        Dictionary<CommonCoreIsotope, int> m_data = new Dictionary<CommonCoreIsotope, int>();
        /// <summary>
        /// the culture used to parse the string data
        /// </summary>
        System.Globalization.CultureInfo m_culture = System.Globalization.CultureInfo.InvariantCulture;
        /// <summary>
        /// creates a new instance of the ElementFormulaParser class for internal use
        /// </summary>
        internal ElementFormulaParser() {
        }

        /// <summary>
        /// resets the local variables
        /// </summary>
        /// <param name="isotopeComposition">string to parse</param>
        /// <param name="position">position within the string to start from</param>
        /// <param name="culture">culture to use</param>
        private void Reset(string isotopeComposition, int position, System.Globalization.CultureInfo culture) {
            // Both collections are cleared so a reused parser never mixes results from an earlier
            // string, and the lazily computed properties below rebuild from empty.
            this.m_originalComposition.Clear();
            this.m_data.Clear();
            this.m_isotopeComposition = isotopeComposition;
            this.m_startPosition = position;
            this.m_totalLength = isotopeComposition.Length;
            this.m_initialComposition = null;
            this.m_resultingComposition = null;
            // Zero marks the mass as not yet computed, which ResultingMass relies on when it
            // decides whether to sum.
            this.m_resultingMass = 0.0M;
            this.m_culture = culture;
        }

        /// <summary>
        /// resolves the element that is not in parenthesis
        /// </summary>
        /// <param name="position">position to start parsing</param>
        /// <param name="length">length of the string to parse</param>
        /// <param name="found">current isotope composition as recognized by this parser</param>
        /// <param name="nominalFirstMassOfFirst">the nominal first mass of the first isotope to search for; 0 if not specified</param>
        /// <returns>returns true if the element has been resolved to successfully parse this part of the formula</returns>
        private bool Run(int position, int length, List<CommonCoreIsotopeWithCount> found, int nominalFirstMassOfFirst) {
            // All letters in this run have been matched to elements, so the current list in found
            // is a complete reading of the run.
            if (length == 0) // done parsing
            {
                return true;
            }
            Element element;
            CommonCoreIsotope oneLetterIsotope = null;
            CommonCoreIsotope twoLetterIsotope = null;
            // Tries a one-letter symbol at the position; an explicit nominal mass selects that
            // isotope, and an unknown mass leaves oneLetterIsotope null so this reading is dropped.
            if (this.m_elements.TryGetValue(this.m_isotopeComposition.Substring(position, 1), out element)) {
                if (nominalFirstMassOfFirst == 0) {
                    oneLetterIsotope = element.MostAbundantIsotope;
                } else {
                    element.TryGetValue(nominalFirstMassOfFirst, out oneLetterIsotope);
                }
            }
            // Tries a two-letter symbol only when at least two letters remain, so Substring never
            // reads past the letter run.
            if (length >= 2 && this.m_elements.TryGetValue(this.m_isotopeComposition.Substring(position, 2), out element)) {
                if (nominalFirstMassOfFirst == 0) {
                    twoLetterIsotope = element.MostAbundantIsotope;
                } else {
                    element.TryGetValue(nominalFirstMassOfFirst, out twoLetterIsotope);
                }
            }
            // When the second character is lowercase the two-letter symbol is tried first, so "Co"
            // reads as one element; when it is uppercase, as in "CO", the one-letter reading goes
            // first. If one reading fails later, the other is still tried by backtracking.
            foreach (CommonCoreIsotope item in (twoLetterIsotope == null || !char.IsUpper(this.m_isotopeComposition, position + 1)) ? new CommonCoreIsotope[] { twoLetterIsotope, oneLetterIsotope } : new CommonCoreIsotope[] { oneLetterIsotope, twoLetterIsotope }) {
                if (item != null) {
                    // The explicit-mass flag is true only for the first isotope of a run, because
                    // the bracketed mass applies to the symbol right after it.
                    found.Add(new CommonCoreIsotopeWithCount(item, nominalFirstMassOfFirst != 0));
                    // The step uses the length of the element's most abundant isotope name, which
                    // is the plain symbol, rather than item.Name, which can carry a "[mass]"
                    // prefix when the isotope was chosen by nominal mass.
                    int symbolLength = item.Element.MostAbundantIsotope.Name.Length;
                    // Later symbols in the run are parsed with no nominal mass, so "[13]CH"
                    // applies the mass to C only.
                    if (this.Run(position + symbolLength, length - symbolLength, found, 0)) // move on to the next element
                    {
                        return true;
                    }
                    // Undoes the guess before the other candidate is tried, so found only holds
                    // the reading that succeeded.
                    found.RemoveAt(found.Count - 1);
                }
            }
            return false;
        }

        /// <summary>
        /// helper function - tests a character for being a latin letter
        /// </summary>
        /// <param name="stringToTest">string to test</param>
        /// <param name="index">index of the character to test</param>
        /// <returns>returns whether this is a latin letter, true if it is and false otherwise</returns>
        private static bool IsLatinLetter(string stringToTest, int index) {
            char c = stringToTest[index];
            return (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z');
        }

        /// <summary>
        /// parses part of the formula
        /// </summary>
        /// <param name="position">position to parse the next chemical formula from</param>
        private void Run(ref int position) {
            int toSkip = 0;
            int tempSkip = 0;
            // Leading whitespace is counted separately in tempSkip so it can be stored on the
            // first isotope and replayed by InitialCompositionString.
            if (char.IsWhiteSpace(this.m_isotopeComposition, position)) {
                ++tempSkip;
                for (; position + tempSkip < this.m_totalLength && char.IsWhiteSpace(this.m_isotopeComposition, position + tempSkip); ++tempSkip) ;
            }
            toSkip += tempSkip;
            int overrideNominalMass = 0;
            // see, if there's an override nominal mass set
            if (position + toSkip < this.m_totalLength && this.m_isotopeComposition[position + toSkip] == '[') {
                // A "[" with no closing "]" or no integer inside stops parsing here without moving
                // position, so the caller treats it as the end of parseable input.
                int closingBracketIndex = this.m_isotopeComposition.IndexOf(']', position + toSkip + 1);
                if (closingBracketIndex < 0) {
                    return;
                }
                if (!int.TryParse(this.m_isotopeComposition.Substring(position + toSkip + 1, closingBracketIndex - position - toSkip - 1), System.Globalization.NumberStyles.Integer, System.Globalization.NumberFormatInfo.InvariantInfo, out overrideNominalMass)) {
                    return;
                }
                // Moves toSkip to just past the "]"; for example, with position 0 and "[13]C", the
                // bracket closes at 3 and toSkip becomes 4.
                toSkip += (closingBracketIndex - position - toSkip + 1);
                // further - strip away any whitespaces
                for (; position + toSkip < this.m_totalLength && char.IsWhiteSpace(this.m_isotopeComposition, position + toSkip); ++toSkip) ;
            }

            int letterLength = 0;
            // records their length
            for (; position + toSkip + letterLength < this.m_totalLength && IsLatinLetter(this.m_isotopeComposition, position + toSkip + letterLength); ++letterLength) ;

            // No letters means nothing was consumed and position stays unchanged, which the caller
            // reads as the end of parseable input.
            if (letterLength == 0) {
                return;
            }

            List<CommonCoreIsotopeWithCount> found = new List<CommonCoreIsotopeWithCount>();
            // The whole letter run must split into known symbols; otherwise nothing in it is
            // recorded.
            if (!this.Run(position + toSkip, letterLength, found, overrideNominalMass)) {
                return;
            }
            // found[0] always exists here because a successful split of a non-empty run adds at
            // least one isotope.
            found[0].SpacesInFront = tempSkip;
            toSkip += letterLength;

            // now try to get the number
            // first, find where the number is
            int numberLength = 0;
            for (; position + toSkip + numberLength < this.m_totalLength; ++numberLength) {
                if (this.m_isotopeComposition[position + toSkip + numberLength] < '0' ||
                    this.m_isotopeComposition[position + toSkip + numberLength] > '9') {
                    break;
                }
            }
            int number = 1;
            if (numberLength > 0) {
                // An explicit count of zero is rejected and parsing stops before this element, so
                // position does not move past it.
                if (!int.TryParse(this.m_isotopeComposition.Substring(position + toSkip, numberLength), System.Globalization.NumberStyles.Integer, this.m_culture, out number) || number == 0) {
                    return;
                } else {
                    // The count belongs to the last symbol only, so "CH3" gives H a count of 3 and
                    // leaves C with no count, which means 1.
                    found[found.Count - 1].Count = number;
                }
            }
            toSkip += numberLength;
            // Position is moved forward only after the whole element and its count parsed, so a
            // failure partway through leaves position where it was.
            position = position + toSkip;
            // insert the collection of found isotopes verbatim
            this.m_originalComposition.AddRange(found);
        }

        /// <summary>
        /// parses the string to determine the isotope composition present within.
        /// </summary>
        /// <param name="isotopeComposition">isotope formula to parse</param>
        /// <param name="position">position to start from</param>
        /// <param name="culture">culture override</param>
        /// <returns>true if the parsing was successful</returns>
        internal bool Run(string isotopeComposition, ref int position, System.Globalization.CultureInfo culture) {
            if (isotopeComposition == null) {
                throw new System.ArgumentNullException("isotopeComposition");
            }

            this.Reset(isotopeComposition, position, culture);

            // run
            while (position < this.m_totalLength) {
                int oldPosition = position;
                this.Run(ref position);
                // Stops when a step consumes nothing. Earlier success keeps what was parsed and
                // returns true, and failure at the very first element returns false. Position then
                // points at the first unparsed character.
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
        /// gets the initial composition that has been parsed
        /// </summary>
        internal System.Collections.ObjectModel.ReadOnlyCollection<CommonCoreIsotopeWithCount> InitialComposition {
            get {
                return this.m_originalComposition.AsReadOnly();
            }
        }

        /// <summary>
        /// gets the initial entered string composition
        /// </summary>
        internal string InitialCompositionString {
            get {
                if (this.m_initialComposition == null) {
                    System.Text.StringBuilder builder = new System.Text.StringBuilder();
                    for (int i = 0; i < this.m_originalComposition.Count; ++i) {
                        CommonCoreIsotopeWithCount isotopeWithCount = this.m_originalComposition[i];
                        // Spaces are left off before the first entry, so leading blanks in the
                        // input are not reproduced.
                        if (i != 0 && isotopeWithCount.SpacesInFront > 0) {
                            builder.Append(new string(' ', isotopeWithCount.SpacesInFront));
                        }
                        // The bracketed mass is written only when the isotope name does not
                        // already begin with one, so the prefix never appears twice.
                        if (isotopeWithCount.ExplicitNominalMass && isotopeWithCount.Isotope.Name[0] != '[') {
                            builder.AppendFormat(System.Globalization.NumberFormatInfo.InvariantInfo, "[{0}]", isotopeWithCount.Isotope.NominalMass);
                        }
                        builder.Append(isotopeWithCount.Isotope.Name);
                        if (isotopeWithCount.Count.HasValue) {
                            builder.Append(isotopeWithCount.Count.Value.ToString(this.m_culture));
                        }
                        // This assignment runs on every pass; after the loop it holds the full
                        // string. With no entries it stays null and the getter returns null.
                        this.m_initialComposition = builder.ToString();
                    }
                }
                return this.m_initialComposition;
            }
        }

        /// <summary>
        /// gets the dictionary of the resulting data
        /// </summary>
        internal Dictionary<CommonCoreIsotope, int> ResultingData {
            get {
                // The sum is built once and then cached; an empty m_data with a non-empty
                // composition means it has not been computed yet.
                if (this.m_originalComposition.Count > 0 && this.m_data.Count == 0) {
                    // the calculation has not been performed
                    for (int i = 0; i < this.m_originalComposition.Count; ++i) {
                        int currentCount;
                        CommonCoreIsotope isotope = this.m_originalComposition[i].Isotope;
                        if (this.m_data.TryGetValue(isotope, out currentCount)) {
                            // Repeated isotopes are merged, so "CH3 CH3" gives C2 and H6; a
                            // missing count counts as 1.
                            this.m_data[isotope] = currentCount + (this.m_originalComposition[i].Count ?? 1);
                        } else {
                            this.m_data.Add(isotope, this.m_originalComposition[i].Count ?? 1);
                        }
                    }
                }
                return this.m_data;
            }
        }

        /// <summary>
        /// gets the resulting sequence mass
        /// </summary>
        internal decimal ResultingMass {
            get {
                // A zero total is treated as not yet computed, so a composition that truly sums to
                // zero is summed again on each call with the same result.
                if (this.m_resultingMass == 0.0M) {
                    foreach (var kvp in this.ResultingData) {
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
                    System.Text.StringBuilder builder = new System.Text.StringBuilder();
                    foreach (var kvp in this.ResultingData) {
                        if (builder.Length > 0) {
                            builder.Append(' ');
                        }
                        builder.Append(kvp.Key.Name);
                        // A count of 1 is written without a number, as in chemical notation.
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

    /// <summary>
    /// represents a single isotope
    /// </summary>
    public class CommonCoreIsotope : IEquatable<CommonCoreIsotope> {
        /// <summary>
        /// creates a new instance of the Isotope and associates it with an element
        /// </summary>
        /// <param name="nominalMass">The nominal mass.</param>
        /// <param name="nameIncludesNominalMass">should the nominal mass be prepended to atomName in the isotope name?</param>
        /// <param name="atomName">The atom name.</param>
        /// <param name="mass">The mass.</param>
        /// <param name="element">the element this isotope belongs to.</param>
        internal CommonCoreIsotope(int nominalMass, bool nameIncludesNominalMass, string atomName, decimal mass, Element element) {
            this.NominalMass = nominalMass;
            // An isotope chosen by nominal mass gets a "[mass]" prefix, so 13 and "C" give "[13]C"
            // and its name differs from the plain symbol.
            if (nameIncludesNominalMass) {
                this.Name = string.Format(System.Globalization.CultureInfo.InvariantCulture, "[{0}]{1}", nominalMass, atomName);
            } else {
                this.Name = atomName;
            }
            this.Element = element;
            this.Mass = mass;
        }

        /// <summary>
        /// Gets the element this isotope belongs to.
        /// </summary>
        public Element Element {
            get;
            private set;
        }
        /// <summary>
        /// Gets the nominal mass this isotope has.
        /// </summary>
        public int NominalMass {
            get;
            private set;
        }
        /// <summary>
        /// Gets the unique name of this isotope.
        /// </summary>
        public string Name {
            get;
            private set;
        }
        /// <summary>
        /// gets the mass this isotope has.
        /// </summary>
        public decimal Mass {
            get;
            private set;
        }

        /// <summary>
        /// Checks if this isotope is equal to the other one - compares only their names
        /// </summary>
        /// <param name="other">other isotope to compare with</param>
        /// <returns>true if the isotopes are equal; false otherwise</returns>
        public bool Equals(CommonCoreIsotope other) {
            if (other == null) {
                return false;
            }
            // Equality and hashing depend only on Name, so isotopes with equal names share one
            // dictionary key whatever their mass or element.
            return this.Name.Equals(other.Name, StringComparison.Ordinal);
        }

        /// <summary>
        /// Returns a hash code for this isotope
        /// </summary>
        public override int GetHashCode() {
            return this.Name.GetHashCode();
        }

        /// <summary>
        /// Compares this isotope with the object
        /// </summary>
        /// <param name="obj">the object to compare this isotope with</param>
        /// <returns>returns true if the object is an isotope with the same name, otherwise false</returns>
        public override bool Equals(object obj) {
            return this.Equals(obj as CommonCoreIsotope);
        }
    }
}
