/*
 * Describes one calculation outcome as a host reads it: ResultCode flags, the formula and species
 * as parsed, the masses and composition, text forms built for a culture, change events, and a
 * rollback pair that restores an earlier state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Brimerel.MassCalculator
{
    /// <summary>
    /// One calculation outcome as a host reads it.
    /// </summary>
    public interface IAnalysisResult
    {
        ResultCode Code { get; }
        IList<IChunk> AdductLosses { get; }
        int? OgliomerCount { get; }
        SpeciesDomain? SpeciesDomain { get; }
        FormulaDomain? FormulaDomain { get; }
        string Formula { get; }
        int? Charge { get; }
        Polarity? Polarity { get; }
        int? ResultingCharge { get; }
        double? Mass { get; }
        double? MassOverZ { get; }
        string Composition { get; }
        /// <summary>
        /// True when the formula reads in more than one domain, as C6H12O6 does; the editor control
        /// enables its domain choice only then.
        /// </summary>
        bool FormulaDomainNeeded { get; }

        string GetFormulaWithDomain(CultureInfo culture);
        string GetSpecies(CultureInfo culture);
        string GetReducedSpecies(CultureInfo culture);
        string GetFormulaWithSpecies(CultureInfo culture);
        string GetFormulaWithDomainWithSpecies(CultureInfo culture);

        event EventHandler ContentChanged;
        event EventHandler CodeChanged;
        event EventHandler FormulaChanged;
        event EventHandler SpeciesChanged;
        event EventHandler MassChanged;
        event EventHandler CompositionChanged;
        event EventHandler ChargeChanged;

        /// <summary>
        /// ApplyRollback accepts only information taken from this same result; information from a
        /// clone or any other object throws ArgumentException.
        /// </summary>
        object GetRollbackInformation();
        void ApplyRollback(object rollbackInformation);
    }
}
