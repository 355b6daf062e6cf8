using System;

namespace Brimerel.MassCalculator
{
    /// <summary>
    /// The outcome of a calculation as a set of flags; OK means that no flag is set.
    /// </summary>
    [Flags]
    public enum ResultCode
    {
        OK = 0,
        NoError = 0,
        Warning_NoCharge = 0x001,
        InvalidFormula = 0x002,
        /// <summary>
        /// Holds the InvalidFormula bit, so a test for InvalidFormula also catches it.
        /// </summary>
        InputError = 0x004 | InvalidFormula,
        NoResult = 0x008,
        ChargeNotSupported = 0x010,
        PolarityNeeded = 0x020,
        DomainNeeded = 0x040,
        InvalidSpecies = 0x080,
        FatalInvalidCombination = 0x100,
        /// <summary>
        /// The mask of every species error.
        /// </summary>
        SpeciesError = InvalidSpecies | FatalInvalidCombination,
    }
}
