using System.Collections.Generic;

namespace Brimerel.MassCalculator
{
    /// <summary>
    /// One adduct or loss group of a species, such as "+ 2Na".
    /// </summary>
    public interface IChunk
    {
        /// <summary>
        /// True for an adduct, false for a loss, null for a plain molecule.
        /// </summary>
        bool? IsAdduct { get; }

        int? Multiplier { get; }

        IList<IIsotopeWithCount> Items { get; }

        bool Empty { get; }
    }
}
