/*
 * Gives a read-only, case-insensitive lookup from one-letter amino acid codes to AminoAcid
 * objects. The table is one static dictionary shared by every instance. The first constructor call
 * fills it with compositions built from the most abundant isotope of each element supplied by
 * Elements. All reads go straight to that shared dictionary, and every mutating IDictionary member
 * throws InvalidOperationException.
 */
namespace Brimerel.MassCalculator.CommonCore {
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class AminoAcids : IDictionary<char, AminoAcid> {
        #region Amino acid dictionary
        /// <summary>
        /// The field is static, so all instances see the same 21 entries. The comparer makes 'k'
        /// and 'K' the same key.
        /// </summary>
        private static Dictionary<char, AminoAcid> m_content = new Dictionary<char, AminoAcid>(new CharacterComparerIgnoreCase());

        #endregion

        /// <summary>For character comparer dictionary, ignore case</summary>
        private class CharacterComparerIgnoreCase : IEqualityComparer<char> {

            /// <summary>
            /// Only ASCII 'a' to 'z' are folded, by subtracting 'a' - 'A' (32). For example,
            /// Equals('k', 'K') compares 'K' with 'K' and returns true. Every other character is
            /// compared unchanged, so letters outside ASCII are not folded.
            /// </summary>
            public bool Equals(char x, char y) {
                if ((x >= 'a') && (x <= 'z')) {
                    x -= (char)('a' - 'A');
                }
                if ((y >= 'a') && (y <= 'z')) {
                    y -= (char)('a' - 'A');
                }
                return (x == y);
            }

            /// <summary>
            /// Folds exactly as Equals does, so keys that compare equal also get equal hash codes.
            /// Without this, a lowercase lookup would search the wrong bucket and miss the
            /// upper-case entry.
            /// </summary>
            public int GetHashCode(char obj) {
                if ((obj >= 'a') && (obj <= 'z')) {
                    obj -= (char)('a' - 'A');
                }
                return obj.GetHashCode();
            }
        }


        /// <summary>
        /// Creates an instance of the class.
        /// </summary>
        internal AminoAcids() {
            // The check and the fill run under one lock on the shared dictionary, so concurrent
            // first constructions fill it only once. Without the lock, two threads could both see
            // Count 0, and the second Add('A', ...) would throw a duplicate-key ArgumentException.
            lock (m_content) {
                if (m_content.Count == 0) {
                    InitializeDictionary();
                }
            }
        }

        /// <summary>
        /// Builds one composition entry from the element's most abundant isotope, passing false for
        /// ExplicitNominalMass and setting Count to the given atom count.
        /// </summary>
        private CommonCoreIsotopeWithCount From(Elements e, string elementName, int count) { return new CommonCoreIsotopeWithCount(e[elementName].MostAbundantIsotope, false) { Count = count }; }
        /// <summary>
        /// Adds 21 letters. B, J, U, X and Z are not added, so ContainsKey returns false for them
        /// and the indexer throws for them.
        /// </summary>
        private void InitializeDictionary() {
            var e = new Elements();

            // Traced: the mass of 'A' is 3·mass(C) + 5·mass(H) + 1·mass(N) + 1·mass(O), using the
            // most abundant isotope of each element.
            m_content.Add('A', new AminoAcid('A', new CommonCoreIsotopeWithCount[]{
                From(e, "C", 3), From(e, "H", 5), From(e, "N", 1), From(e, "O", 1)}));
            m_content.Add('C', new AminoAcid('C', new CommonCoreIsotopeWithCount[] {
                From(e, "C", 3), From(e, "H", 5), From(e, "N", 1), From(e, "O", 1), From(e, "S", 1)}));
            m_content.Add('D', new AminoAcid('D', new CommonCoreIsotopeWithCount[]{
                From(e, "C", 4), From(e, "H", 5), From(e, "N", 1), From(e, "O", 3)}));
            m_content.Add('E', new AminoAcid('E', new CommonCoreIsotopeWithCount[]{
                From(e, "C", 5), From(e, "H", 7), From(e, "N", 1), From(e, "O", 3)}));
            m_content.Add('F', new AminoAcid('F', new CommonCoreIsotopeWithCount[]{
                From(e, "C", 9), From(e, "H", 9), From(e, "N", 1), From(e, "O", 1)}));
            m_content.Add('G', new AminoAcid('G', new CommonCoreIsotopeWithCount[]{
                From(e, "C", 2), From(e, "H", 3), From(e, "N", 1), From(e, "O", 1)}));
            m_content.Add('H', new AminoAcid('H', new CommonCoreIsotopeWithCount[]{
                From(e, "C", 6), From(e, "H", 7), From(e, "N", 3), From(e, "O", 1)}));
            // 'I' here and 'L' below have identical compositions, so their Mass values are equal.
            m_content.Add('I', new AminoAcid('I', new CommonCoreIsotopeWithCount[]{
                From(e, "C", 6), From(e, "H", 11), From(e, "N", 1), From(e, "O", 1)}));
            m_content.Add('K', new AminoAcid('K', new CommonCoreIsotopeWithCount[]{
                From(e, "C", 6), From(e, "H", 12), From(e, "N", 2), From(e, "O", 1)}));
            m_content.Add('L', new AminoAcid('L', new CommonCoreIsotopeWithCount[]{
                From(e, "C", 6), From(e, "H", 11), From(e, "N", 1), From(e, "O", 1)}));
            m_content.Add('M', new AminoAcid('M', new CommonCoreIsotopeWithCount[]{
                From(e, "C", 5), From(e, "H", 9), From(e, "N", 1), From(e, "O", 1), From(e, "S", 1)}));
            m_content.Add('N', new AminoAcid('N', new CommonCoreIsotopeWithCount[]{
                From(e, "C", 4), From(e, "H", 6), From(e, "N", 2), From(e, "O", 2)}));
            m_content.Add('O', new AminoAcid('O', new CommonCoreIsotopeWithCount[]{
                From(e, "C", 5), From(e, "H", 10), From(e, "N", 2), From(e, "O", 1)}));
            m_content.Add('P', new AminoAcid('P', new CommonCoreIsotopeWithCount[]{
                From(e, "C", 5), From(e, "H", 7), From(e, "N", 1), From(e, "O", 1)}));
            m_content.Add('Q', new AminoAcid('Q', new CommonCoreIsotopeWithCount[]{
                From(e, "C", 5), From(e, "H", 8), From(e, "N", 2), From(e, "O", 2)}));
            m_content.Add('R', new AminoAcid('R', new CommonCoreIsotopeWithCount[]{
                From(e, "C", 6), From(e, "H", 12), From(e, "N", 4), From(e, "O", 1)}));
            m_content.Add('S', new AminoAcid('S', new CommonCoreIsotopeWithCount[]{
                From(e, "C", 3), From(e, "H", 5), From(e, "N", 1), From(e, "O", 2)}));
            m_content.Add('T', new AminoAcid('T', new CommonCoreIsotopeWithCount[]{
                From(e, "C", 4), From(e, "H", 7), From(e, "N", 1), From(e, "O", 2)}));
            m_content.Add('V', new AminoAcid('V', new CommonCoreIsotopeWithCount[]{
                From(e, "C", 5), From(e, "H", 9), From(e, "N", 1), From(e, "O", 1)}));
            m_content.Add('W', new AminoAcid('W', new CommonCoreIsotopeWithCount[]{
                From(e, "C", 11), From(e, "H", 10), From(e, "N", 2), From(e, "O", 1)}));
            m_content.Add('Y', new AminoAcid('Y', new CommonCoreIsotopeWithCount[]{
                From(e, "C", 9), From(e, "H", 9), From(e, "N", 1), From(e, "O", 2)}));
        }

        #region IDictionary
        /// <summary>
        /// Lookups are case-insensitive, so this['k'] returns the 'K' entry. An unknown letter
        /// makes the dictionary throw KeyNotFoundException; TryGetValue avoids that.
        /// </summary>
        public AminoAcid this[char key] {
            get {
                return m_content[key];
            }
            // Assigning through the indexer is rejected like every other write, so the table
            // cannot be changed through this class.
            set {
                throw new InvalidOperationException("Write access to a readonly collection");
            }
        }

        public int Count {
            get {
                return m_content.Count;
            }
        }

        public bool IsReadOnly {
            get {
                return true;
            }
        }

        /// <summary>
        /// Keys and Values return the shared dictionary's live collections, not copies. The keys
        /// are the upper-case letters as they were added.
        /// </summary>
        public ICollection<char> Keys {
            get {
                return m_content.Keys;
            }
        }

        public ICollection<AminoAcid> Values {
            get {
                return m_content.Values;
            }
        }

        public void Add(KeyValuePair<char, AminoAcid> item) {
            throw new InvalidOperationException("Write access to a readonly collection");
        }

        public void Add(char key, AminoAcid value) {
            throw new InvalidOperationException("Write access to a readonly collection");
        }

        public void Clear() {
            throw new InvalidOperationException("Write access to a readonly collection");
        }

        /// <summary>
        /// This call resolves through LINQ to the dictionary's own ICollection Contains. That
        /// method finds the key with the case-insensitive comparer and then compares the value with
        /// default equality.
        /// </summary>
        public bool Contains(KeyValuePair<char, AminoAcid> item) {
            return m_content.Contains(item);
        }

        public bool ContainsKey(char key) {
            return m_content.ContainsKey(key);
        }

        /// <summary>
        /// The cast is needed because Dictionary implements CopyTo for key-value pairs only
        /// explicitly. An array that is too short for all entries makes the dictionary throw.
        /// </summary>
        public void CopyTo(KeyValuePair<char, AminoAcid>[] array, int arrayIndex) {
            ((IDictionary<char, AminoAcid>)m_content).CopyTo(array, arrayIndex);
        }

        public IEnumerator<KeyValuePair<char, AminoAcid>> GetEnumerator() {
            return m_content.GetEnumerator();
        }

        public bool Remove(KeyValuePair<char, AminoAcid> item) {
            throw new InvalidOperationException("Write access to a readonly collection");
        }

        public bool Remove(char key) {
            throw new InvalidOperationException("Write access to a readonly collection");
        }

        /// <summary>
        /// Returns false and sets value to null for letters that are not in the table. Lowercase
        /// letters match as their upper-case entries.
        /// </summary>
        public bool TryGetValue(char key, out AminoAcid value) {
            return m_content.TryGetValue(key, out value);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return m_content.GetEnumerator();
        }
        #endregion
    }
}
