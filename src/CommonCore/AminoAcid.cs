/*
 * Holds one amino acid: its one-letter code as a char and as a string, a read-only copy of its
 * element composition, and a mass. The mass is computed once, in the constructor, as the sum of
 * each isotope's mass times its count.
 */
namespace Brimerel.MassCalculator.CommonCore {
    using System.Collections.Generic;

    /// <summary>Represents a specific amino acid.</summary>
    internal class AminoAcid {

        internal AminoAcid(char letterCode, CommonCoreIsotopeWithCount[] composition) {
            LetterCode = letterCode;
            Letter = new string(letterCode, 1);
            // The entries are copied into a new list before being wrapped, so later writes to the
            // caller's array do not show up in Composition.
            Composition = (new List<CommonCoreIsotopeWithCount>(composition)).AsReadOnly();

            decimal mass = 0;
            foreach (var isotopeWithCount in composition) {
                // A null Count counts as one atom. For example, an entry with Count 3 and isotope
                // mass m adds 3m, and an entry with no count adds m. Decimal arithmetic keeps the
                // sum free of binary rounding.
                mass += (isotopeWithCount.Count ?? 1) * isotopeWithCount.Isotope.Mass;
            }
            Mass = mass;
        }

        #region Public Properties
        /// <summary>Gets the letter code.</summary>
        internal char LetterCode {
            get;
            private set;
        }

        /// <summary>Gets the letter code.</summary>
        internal string Letter {
            get;
            private set;
        }

        /// <summary>Gets the composition.</summary>
        internal System.Collections.ObjectModel.ReadOnlyCollection<CommonCoreIsotopeWithCount> Composition {
            get;
            private set;
        }

        /// <summary>Gets the mass.</summary>
        internal decimal Mass {
            get;
            private set;
        }
        #endregion
    }
}
