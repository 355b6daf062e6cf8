namespace Brimerel.MassCalculator.CommonCore {
    // Represents a specific amino acid.

    /// <summary> Represents a specific amino acid. </summary>
    internal class AminoAcidWithCount {
        /// <summary>
        /// A null count is allowed and is stored as given.
        /// </summary>
        internal AminoAcidWithCount(AminoAcid aminoAcid, int? count) {
            this.AminoAcid = aminoAcid;
            Count = count;
        }

        /// <summary> Gets the aminoAcid. </summary>
        internal AminoAcid AminoAcid {
            get;
            private set;
        }

        /// <summary> Gets or sets the count. </summary>
        internal int? Count {
            get;
            set;
        }
    }
}
