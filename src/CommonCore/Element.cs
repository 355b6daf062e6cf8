/*
 * Represents one element as a read-only map from nominal mass to isotope, built from an array of
 * exact masses for consecutive nominal masses. The constructor picks the isotope whose nominal
 * mass equals the given nominalMass as MostAbundantIsotope. It passes false as the second isotope
 * argument for that isotope and true for every other one. Isotopes returns the element itself, and
 * every mutating IDictionary member throws InvalidOperationException.
 */
namespace Brimerel.MassCalculator.CommonCore {
    using System;
    using System.Collections.Generic;

    /// <summary>Represents an element of the periodic table.</summary>
    public class Element : IDictionary<int, CommonCoreIsotope> {
        private Dictionary<int, CommonCoreIsotope> m_isotopes
            = new Dictionary<int, CommonCoreIsotope>();

        /// <summary>
        /// masses[i] belongs to nominal mass firstIndex + i. For example, firstIndex 12 with three
        /// masses gives keys 12, 13 and 14, and nominalMass 13 makes the second isotope the most
        /// abundant. If nominalMass lies outside that range, MostAbundantIsotope stays null. An
        /// empty array gives an element with no isotopes.
        /// </summary>
        internal Element(int nominalMass, int firstIndex, decimal[] masses, string atomName) {
            for (int i = 0; i < masses.Length; i++) {
                bool isMostAbundant = firstIndex + i == nominalMass;
                var isotope = new CommonCoreIsotope(firstIndex + i, !isMostAbundant, atomName, masses[i], this);
                if (isMostAbundant) {
                    MostAbundantIsotope = isotope;
                }
                m_isotopes[firstIndex + i] = isotope;
            }
        }

        /// <summary>Gets the most abundant isotope.</summary>
        public CommonCoreIsotope MostAbundantIsotope {
            get;
            private set;
        }

        /// <summary>Gets the isotopes.</summary>
        public IDictionary<int, CommonCoreIsotope> Isotopes {
            // Returns this object rather than a copy, so Isotopes and the element expose the same
            // read-only entries.
            get { return this; }
        }

        #region IDictionary
        /// <summary>
        /// Throws KeyNotFoundException for a nominal mass that was not built. ContainsKey or
        /// TryGetValue avoid the exception.
        /// </summary>
        public CommonCoreIsotope this[int nominalMass] {
            get {
                return m_isotopes[nominalMass];
            }
            set {
                throw new InvalidOperationException("Write access to a readonly collection");
            }
        }

        public int Count {
            get {
                return m_isotopes.Count;
            }
        }

        public bool IsReadOnly {
            get {
                return true;
            }
        }

        public ICollection<int> Keys {
            get {
                return m_isotopes.Keys;
            }
        }

        public ICollection<CommonCoreIsotope> Values {
            get {
                return m_isotopes.Values;
            }
        }

        public void Add(KeyValuePair<int, CommonCoreIsotope> item) {
            throw new InvalidOperationException("Write access to a readonly collection");
        }

        public void Add(int key, CommonCoreIsotope value) {
            throw new InvalidOperationException("Write access to a readonly collection");
        }

        public void Clear() {
            throw new InvalidOperationException("Write access to a readonly collection");
        }

        public bool Contains(KeyValuePair<int, CommonCoreIsotope> item) {
            // The cast reaches Dictionary's explicit Contains, which matches the key and then
            // compares the isotope with default equality.
            return ((ICollection<KeyValuePair<int, CommonCoreIsotope>>)m_isotopes).Contains(item);
        }

        public bool ContainsKey(int key) {
            return m_isotopes.ContainsKey(key);
        }

        /// <summary>
        /// The cast reaches Dictionary's explicit CopyTo. An array with too little room from
        /// arrayIndex on makes it throw.
        /// </summary>
        public void CopyTo(KeyValuePair<int, CommonCoreIsotope>[] array, int arrayIndex) {
            ((IDictionary<int, CommonCoreIsotope>)m_isotopes).CopyTo(array, arrayIndex);
        }

        public IEnumerator<KeyValuePair<int, CommonCoreIsotope>> GetEnumerator() {
            return m_isotopes.GetEnumerator();
        }

        public bool Remove(KeyValuePair<int, CommonCoreIsotope> item) {
            throw new InvalidOperationException("Write access to a readonly collection");
        }

        public bool Remove(int key) {
            throw new InvalidOperationException("Write access to a readonly collection");
        }

        public bool TryGetValue(int key, out CommonCoreIsotope value) {
            return m_isotopes.TryGetValue(key, out value);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return m_isotopes.GetEnumerator();
        }
        #endregion

    }
}
