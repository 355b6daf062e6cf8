/*
 * Holds the outcome of one mass calculation: status flags, formula and its domain, OgliomerCount
 * and the adduct/loss chunks, mass, m/z, composition, charge and polarity. Each internal setter
 * that has a backing field compares the old and new value and raises its specific event only when
 * they differ. Every specific event also raises ContentChanged, so one ContentChanged handler
 * covers all of those properties. The text helpers build species notation such as "[2M + H]" from
 * the chunks and append it to the formula. CopyTo is the shared path behind Clone and behind the
 * rollback pair, which snapshots the object and later copies the snapshot back into the same
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Collections;
using Brimerel.MassCalculator.Me;

namespace Brimerel.MassCalculator
{
    public class AnalysisResult : IAnalysisResult, ICloneable, IDelayedUpdate
    {
        #region Fields

        /// <summary>
        /// Named-event registry that holds the handlers of all public events below.
        /// GetDelayedUpdate forwards to it.
        /// </summary>
        private DelayedUpdateAdapter m_events;
        /// <summary>
        /// Bit flags; several results such as errors and warnings are combined with | and tested
        /// with &amp;.
        /// </summary>
        private ResultCode m_code;
        private int? m_ogliomerCount;
        private SpeciesDomain? m_speciesDomain;
        private FormulaDomain? m_formulaDomain;

        private string m_formula;

        private double? m_mass;
        private double? m_massOverZ;
        private string m_composition;
        private int? m_charge;
        private Polarity? m_polarity;

        #endregion

        public AnalysisResult()
        {
            m_events = new DelayedUpdateAdapter(this);
            // A fresh instance carries the NoResult, InputError and Warning_NoCharge flags instead
            // of OK, so an untouched result cannot pass as a successful calculation.
            m_code = ResultCode.Warning_NoCharge | ResultCode.InputError | ResultCode.NoResult;
            // The list object is created here and never replaced, because the setter is private;
            // CopyTo and other callers edit it in place.
            AdductLosses = new List<IChunk>();

            // Null means "not known yet". GetSpecies and SpeciesValidAndNotTrivial read a null
            // domain as Monomerical and a null OgliomerCount as 1.
            m_speciesDomain = null;
            m_formulaDomain = null;
            m_formula = null;
            m_ogliomerCount = null;

            m_mass = null;
            m_massOverZ = null;
            m_composition = null;
            m_charge = null;
            m_polarity = null;
        }

        // delayed update template
        public IDisposable GetDelayedUpdate()
        {
            // CopyTo holds the returned scope open around a whole batch of assignments and
            // disposes it at the end of its using block.
            return m_events.GetDelayedUpdate();
        }

        // registry helper
        private void Register(string eventName, EventHandler handler)
        {
            m_events.Register(eventName, handler);
        }
        private void Unregister(string eventName, EventHandler handler)
        {
            m_events.Unregister(eventName, handler);
        }

        // ContentChanged event
        public event EventHandler ContentChanged
        {
            // Handlers are stored under this literal name, which must match the string that
            // FireContentChanged passes to Fire.
            add { Register("ContentChanged", value); }
            remove { Unregister("ContentChanged", value); }
        }
        /// <summary>
        /// Every other Fire method calls this after raising its own event, so the specific event is
        /// always raised before ContentChanged.
        /// </summary>
        internal protected void FireContentChanged()
        {
            m_events.Fire("ContentChanged");
        }

        // CodeChanged event
        public event EventHandler CodeChanged
        {
            add { Register("CodeChanged", value); }
            remove { Unregister("CodeChanged", value); }
        }
        /// <summary>
        /// Code changes raise CodeChanged first, then ContentChanged.
        /// </summary>
        internal protected void FireCodeChanged()
        {
            m_events.Fire("CodeChanged");
            FireContentChanged();
        }

        // FormulaChanged event
        public event EventHandler FormulaChanged
        {
            add { Register("FormulaChanged", value); }
            remove { Unregister("FormulaChanged", value); }
        }
        internal protected void FireFormulaChanged()
        {
            m_events.Fire("FormulaChanged");
            FireContentChanged();
        }

        // SpeciesChanged event
        public event EventHandler SpeciesChanged
        {
            add { Register("SpeciesChanged", value); }
            remove { Unregister("SpeciesChanged", value); }
        }
        internal protected void FireSpeciesChanged()
        {
            m_events.Fire("SpeciesChanged");
            FireContentChanged();
        }

        // MassChanged event
        public event EventHandler MassChanged
        {
            add { Register("MassChanged", value); }
            remove { Unregister("MassChanged", value); }
        }
        internal protected void FireMassChanged()
        {
            m_events.Fire("MassChanged");
            FireContentChanged();
        }

        // CompositionChanged event
        public event EventHandler CompositionChanged
        {
            add { Register("CompositionChanged", value); }
            remove { Unregister("CompositionChanged", value); }
        }
        internal protected void FireCompositionChanged()
        {
            m_events.Fire("CompositionChanged");
            FireContentChanged();
        }

        // ChargeChanged event
        public event EventHandler ChargeChanged
        {
            add { Register("ChargeChanged", value); }
            remove { Unregister("ChargeChanged", value); }
        }
        internal protected void FireChargeChanged()
        {
            m_events.Fire("ChargeChanged");
            FireContentChanged();
        }

        public ResultCode Code
        {
            get { return m_code; }
            // Assigning the same flags again raises nothing. CodeChanged fires only when the
            // stored value actually differs.
            internal set
            {
                ResultCode old = Code;
                m_code = value;
                if (old != Code)
                {
                    FireCodeChanged();
                }
            }
        }

        /// <summary>
        /// Holds adduct and loss chunks in display order. GetSpecies and CopyTo cast each element
        /// to Chunk, so only Chunk instances may be added.
        /// </summary>
        public IList<IChunk> AdductLosses
        {
            get;
            private set;
        }

        public int? OgliomerCount
        {
            get { return m_ogliomerCount; }
            // OgliomerCount and SpeciesDomain both report through SpeciesChanged, because both
            // shape the text that GetSpecies builds.
            internal set
            {
                int? oldOC = OgliomerCount;
                m_ogliomerCount = value;
                if (oldOC != OgliomerCount)
                {
                    FireSpeciesChanged();
                }
            }
        }

        public SpeciesDomain? SpeciesDomain
        {
            get { return m_speciesDomain; }
            internal set
            {
                SpeciesDomain? old = SpeciesDomain;
                m_speciesDomain = value;
                if (old != SpeciesDomain)
                {
                    FireSpeciesChanged();
                }
            }
        }

        public FormulaDomain? FormulaDomain
        {
            get { return m_formulaDomain; }
            // FormulaDomain and Formula share FormulaChanged. A change to either one alters what
            // GetFormulaWithDomain returns.
            internal set
            {
                FormulaDomain? old = FormulaDomain;
                m_formulaDomain = value;
                if (old != FormulaDomain)
                {
                    FireFormulaChanged();
                }
            }
        }

        public string Formula
        {
            get { return m_formula; }
            // Uses string value equality, so assigning an equal string held in another object
            // raises no event.
            internal set
            {
                string old = Formula;
                m_formula = value;
                if (old != Formula)
                {
                    FireFormulaChanged();
                }
            }
        }

        public int? Charge
        {
            get { return m_charge; }
            // Charge and Polarity both raise ChargeChanged, and ResultingCharge depends on both of
            // them.
            internal set
            {
                int? old = Charge;
                m_charge = value;
                if (old != Charge)
                {
                    FireChargeChanged();
                }
            }
        }
        public Polarity? Polarity
        {
            get { return m_polarity; }
            // There is no separate polarity event; listeners to ChargeChanged also hear polarity
            // changes.
            internal set
            {
                Polarity? old = Polarity;
                m_polarity = value;
                if (old != Polarity)
                {
                    FireChargeChanged();
                }
            }
        }

        /// <summary>
        /// Signed charge: Charge multiplied by the integer value of Polarity, or null when either
        /// is missing. Example: Charge 2 with a Polarity whose integer value is -1 gives -2.
        /// </summary>
        public int? ResultingCharge
        {
            get
            {
                if (Polarity.HasValue && Charge.HasValue)
                {
                    return Charge.Value * (int)Polarity.Value;
                }
                return null;
            }
        }

        /// <summary>
        /// Stores mass and m/z together and raises MassChanged at most once. Assigning Mass and
        /// MassOverZ separately could raise it twice.
        /// </summary>
        internal void SetMassItems(double? mass, double? massOverZ)
        {
            double? oldMass = Mass;
            m_mass = mass;
            double? oldMassOverZ = MassOverZ;
            m_massOverZ = massOverZ;
            // Fires when either value changed. Nullable comparison treats null and a number as
            // different, so clearing a value also fires.
            if (oldMass != Mass || oldMassOverZ != MassOverZ)
            {
                FireMassChanged();
            }
        }
        public double? Mass
        {
            get { return m_mass; }
            // Mass and MassOverZ share MassChanged, so a handler must re-read both values.
            internal set
            {
                double? old = Mass;
                m_mass = value;
                if (old != Mass)
                {
                    FireMassChanged();
                }
            }
        }

        public double? MassOverZ
        {
            get { return m_massOverZ; }
            internal set
            {
                double? old = MassOverZ;
                m_massOverZ = value;
                if (old != MassOverZ)
                {
                    FireMassChanged();
                }
            }
        }

        public string Composition
        {
            get { return m_composition; }
            internal set
            {
                string old = Composition;
                m_composition = value;
                if (old != Composition)
                {
                    FireCompositionChanged();
                }
            }
        }

        /// <summary>
        /// Plain flag with no change event. CopyTo copies it like the other values.
        /// </summary>
        public bool FormulaDomainNeeded { get; internal set; }

        /// <summary>
        /// Chemical and a null domain return the formula unchanged. Peptide gets "aa:", Protein
        /// gets "p:", and any other domain gets its enum name and ':'.
        /// FormulaDomainParser.DetectDomain maps "aa:" and "p:" back to Peptide and Protein.
        /// </summary>
        public static string GetFormulaWithDomain(FormulaDomain? domain, string formula, CultureInfo culture)
        {
            if (domain.HasValue)
            {
                switch (domain.Value)
                {
                    case Brimerel.MassCalculator.FormulaDomain.Chemical: 
                        return formula;
                    case Brimerel.MassCalculator.FormulaDomain.Peptide: 
                        return "aa:" + formula;
                    case Brimerel.MassCalculator.FormulaDomain.Protein: 
                        return "p:" + formula;
                    default: 
                        return domain.Value.ToString() + ":" + formula;
                }
            }
            else
            {
                return formula;
            }
        }

        public string GetFormulaWithDomain(CultureInfo culture)
        {
            return GetFormulaWithDomain(FormulaDomain, Formula, culture);
        }

        /// <summary>
        /// Builds species text from AdductLosses. A monomeric or null domain gives the signed chunk
        /// texts joined by single spaces. Any other domain wraps them as "[nM ...]".
        /// </summary>
        public string GetSpecies(CultureInfo culture)
        {
            StringBuilder sb = new StringBuilder();
            // A null SpeciesDomain counts as Monomerical, so no brackets are written.
            if ((SpeciesDomain ?? Brimerel.MassCalculator.SpeciesDomain.Monomerical) == Brimerel.MassCalculator.SpeciesDomain.Monomerical)
            {
                foreach (IChunk l in AdductLosses)
                {
                    // Signed content gives adducts a "+ " prefix and losses a "- " prefix. A chunk
                    // with no positive counts returns "" and is skipped.
                    string dump = ((Chunk)l).GetContent(culture, true);
                    if (!Helper.IsNullOrWhiteSpace(dump))
                    {
                        // The separator goes only between entries, so the result has no leading
                        // space.
                        if (sb.Length > 0)
                        {
                            sb.Append(" ");
                        }
                        sb.Append(dump.Trim());
                    }
                }
            }
            else
            {
                sb.Append("[");
                // A count of 1 or null is not written, giving "[M"; a count of 3 gives "[3M".
                int oc = OgliomerCount ?? 1;
                if (oc > 1)
                {
                    sb.Append(oc.ToString(culture));
                }
                sb.Append("M");
                foreach (IChunk l in AdductLosses)
                {
                    string dump = ((Chunk)l).GetContent(culture, true);
                    if (!Helper.IsNullOrWhiteSpace(dump))
                    {
                        // Each chunk is preceded by a space after "M": an adduct whose content is
                        // "+ H" with count 2 gives "[2M + H]", and no chunks give "[M]".
                        sb.Append(' ');
                        sb.Append(dump.Trim());
                    }
                }
                sb.Append(']');
            }
            return sb.ToString();
        }

        /// <summary>
        /// GetFormulaWithSpecies and GetFormulaWithDomainWithSpecies go through this method rather
        /// than calling GetSpecies directly.
        /// </summary>
        public string GetReducedSpecies(CultureInfo culture)
        {
            // no reduction yet
            return GetSpecies(culture);
        }

        /// <summary>
        /// True when the SpeciesError flag is clear and either the oligomer count (null counts as
        /// 1) is positive or at least one chunk is non-empty.
        /// </summary>
        private bool SpeciesValidAndNotTrivial
        {
            get
            {
                if ((Code & ResultCode.SpeciesError) == 0)
                {
                    // A missing OgliomerCount counts as 1, so a result without a count still gets
                    // species text appended.
                    int oc = OgliomerCount ?? 1;
                    if (oc > 0)
                    {
                        return true;
                    }
                    else
                    {
                        // When the count is zero or negative, only a non-empty chunk makes the
                        // species worth printing.
                        foreach (IChunk chunk in AdductLosses)
                        {
                            if (!chunk.Empty)
                            {
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
        }

        public string GetFormulaWithSpecies(CultureInfo culture)
        {
            // Formula must be non-null here, because Trim is called on it directly.
            string tmp = Formula.Trim();
            // add species
            if (SpeciesValidAndNotTrivial)
            {
                string dumpSpecies = GetReducedSpecies(culture);
                // An empty species (for example a monomeric result whose chunks all print "")
                // leaves the formula alone, with no trailing space.
                if (dumpSpecies != "")
                {
                    return tmp + " " + dumpSpecies;
                }
            }
            return tmp;
        }

        /// <summary>
        /// Same as GetFormulaWithSpecies, but it starts from the domain-prefixed formula, such as
        /// "aa:" followed by the formula.
        /// </summary>
        public string GetFormulaWithDomainWithSpecies(CultureInfo culture)
        {
            string tmp = GetFormulaWithDomain(culture).Trim();
            // add species
            if (SpeciesValidAndNotTrivial)
            {
                string dumpSpecies = GetReducedSpecies(culture);
                if (dumpSpecies != "")
                {
                    return tmp + " " + dumpSpecies;
                }
            }
            return tmp;
        }

        /// <summary>
        /// Copies every value into target through the internal setters, so target raises events
        /// only for the values that actually change. Adduct/loss chunks are replaced by clones.
        /// </summary>
        public void CopyTo(AnalysisResult target)
        {
            // All assignments run while target's delayed-update scope is open; the scope is
            // disposed when the using block ends.
            using (target.GetDelayedUpdate())
            {
                target.Code = Code;
                target.OgliomerCount = OgliomerCount;
                target.SpeciesDomain = SpeciesDomain;
                target.FormulaDomain = FormulaDomain;
                target.Formula = Formula;
                target.Mass = Mass;
                target.MassOverZ = MassOverZ;
                target.Composition = Composition;
                target.Charge = Charge;
                target.Polarity = Polarity;
                target.FormulaDomainNeeded = FormulaDomainNeeded;
                // List<T> does not override Equals, so this is a reference check. Skipping when
                // both lists are the same object prevents Clear from emptying the source before it
                // is read.
                if (!object.Equals(target.AdductLosses, AdductLosses))
                {
                    target.AdductLosses.Clear();
                    foreach (Chunk chunk in AdductLosses)
                    {
                        // Cloning means target never shares Chunk objects with the source, so
                        // later edits on one side do not reach the other.
                        target.AdductLosses.Add(chunk.Clone());
                    }
                    // Raised whenever the lists are distinct objects, even if the cloned chunks
                    // equal the old ones.
                    target.FireSpeciesChanged();
                }
            }
        }

        /// <summary>
        /// Deep copy: the values are copied and each chunk is cloned through CopyTo.
        /// </summary>
        public AnalysisResult Clone()
        {
            AnalysisResult target = new AnalysisResult();
            CopyTo(target);
            return target;
        }

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion

        /// <summary>
        /// Snapshot pair: Backup is a deep copy taken at the time of the request, and Target
        /// records the instance the snapshot belongs to.
        /// </summary>
        private class Rollback
        {
            internal AnalysisResult Backup { get; set; }
            internal AnalysisResult Target { get; set; }
        }

        /// <summary>
        /// Captures the current state for a later ApplyRollback on this same instance. The returned
        /// object is opaque to callers.
        /// </summary>
        public object GetRollbackInformation()
        {
            Rollback result = new Rollback();
            result.Target = this;
            result.Backup = new AnalysisResult();
            CopyTo(result.Backup);
            return result;
        }

        /// <summary>
        /// Restores the snapshot. Throws ArgumentNullException for null, and ArgumentException for
        /// a foreign type or for a snapshot taken from another instance.
        /// </summary>
        public void ApplyRollback(object rollbackInformation)
        {
            if (rollbackInformation == null)
            {
                throw new ArgumentNullException("rollbackInformation");
            }
            Rollback rb = rollbackInformation as Rollback;
            if (!(rollbackInformation is Rollback))
            {
                throw new ArgumentException("Argument is not of the type GetRollbackInformation() would create.",
                        "rollbackInformation");
            }
            // Reference comparison, so only the exact instance that created the snapshot may apply
            // it.
            if (rb.Target != this)
            {
                throw new ArgumentException("Argument is not created by this instance.", "rollbackInformation");
            }
            // Backup is copied, not adopted, and its chunks are cloned again, so the same rollback
            // information can be applied repeatedly.
            rb.Backup.CopyTo(this);
        }
    }
}
