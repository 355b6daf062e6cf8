namespace Brimerel.MassCalculator.CommonCore {
    /// <summary> Represents an isotope composition of an ion. </summary>
    internal class CommonCoreIsotopeWithCount {
        /// <summary>
        /// Count starts null, which mass sums elsewhere treat as one atom; SpacesInFront starts at
        /// zero.
        /// </summary>
        internal CommonCoreIsotopeWithCount(CommonCoreIsotope isotope, bool explicitNominalMass) {
            this.Isotope = isotope;
            Count = default(int?);
            SpacesInFront = 0;
            // Records whether the caller named a nominal mass; entries built from amino-acid
            // formulas always pass false.
            ExplicitNominalMass = explicitNominalMass;
        }


        /// <summary> Gets the isotope. </summary>
        internal CommonCoreIsotope Isotope {
            get;
            private set;
        }
        /// <summary> Gets or sets the count. </summary>
        internal int? Count {
            get;
            set;
        }

        /// <summary> Gets or sets the spaces in front. </summary>
        internal int SpacesInFront {
            get;
            set;
        }
        /// <summary> Gets or sets the explicit nominal mass flag. </summary>
        internal bool ExplicitNominalMass {
            get;
            private set;
        }
    }
}
