/*
 * Base for formula pieces (adducts or losses) that carry an optional multiplier and a list of
 * isotope counts. SetContent parses one piece from a string position using the Core's shared
 * element parser. GetContent prints the piece back, with a leading sign taken from IsAdduct. Empty
 * tells whether the piece contributes any atoms. Subclasses supply IsAdduct and Clone, as Adduct
 * does with CopyTo. Equality and hashing both go through ChunkComparer.HonorOrder, so item order
 * matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;

namespace Brimerel.MassCalculator
{
    internal abstract class Chunk : IChunk, ICloneable, IEquatable<IChunk>
    {
        public abstract bool? IsAdduct
        {
            get;
        }

        /// <summary>
        /// The list is never replaced, only edited, so Items hands out this live list.
        /// </summary>
        private List<IIsotopeWithCount> m_items = new List<IIsotopeWithCount>();
        internal Chunk(Core core)
        {
            Core = core;
        }

        protected Core Core { get; private set; }

        public IList<IIsotopeWithCount> Items
        {
            get { return m_items; }
        }

        /// <summary>
        /// Reads an optional integer multiplier, then one element formula, and moves position past
        /// it and past trailing whitespace. Returns false for a bad or zero multiplier, or when no
        /// element was parsed. Parsed items are appended to Items, not swapped in.
        /// </summary>
        internal bool SetContent(string str, ref int position, CultureInfo culture)
        {
            Helper.JumpWhitespace(str, ref position);
            if (Helper.IsDigit(str, position, culture))
            {
                int m;
                bool success = Helper.ParseIntWithWhiteSpace(str, ref position, culture, out m);
                // Multiplier is stored before the check, so a zero multiplier stays recorded even
                // though the call returns false.
                Multiplier = m;
                if (!success || m == 0)
                {
                    return false;
                }
            }
            // One parser object per Core has its state read after Run, so the lock covers both the
            // run and the reading of InitialComposition. Core's own methods lock the same object.
            lock (Core.ElementParser)
            {
                Core.ElementParser.Run(str, ref position, culture);
                foreach (Brimerel.MassCalculator.CommonCore.CommonCoreIsotopeWithCount ciwc in Core.ElementParser.InitialComposition)
                {
                    // Each entry is built from the name of its element's most abundant isotope
                    // plus the parsed nominal mass, and carries the parsed count.
                    Items.Add(new IsotopeWithCount(
                        new Isotope(ciwc.Isotope.Element.MostAbundantIsotope.Name, ciwc.Isotope.NominalMass)) 
                    { Count = ciwc.Count });
                }
            }
            Helper.JumpWhitespace(str, ref position);
            // do not test for end of string to make multiple chunks possible.
            if (Items.Count == 0)
            {
                // No element was recognised at position, so the chunk has no content.
                return false;
            }
            return true;
        }

        /// <summary>
        /// True when the multiplier is below 1, or when no item has a positive count. A null
        /// multiplier or null count counts as 1, so "0C" and "C0" are both empty.
        /// </summary>
        public bool Empty
        {
            get
            {
                if ((Multiplier ?? 1) < 1)
                {
                    return true;
                }
                foreach (IsotopeWithCount iwc in Items)
                {
                    if ((iwc.Count ?? 1) > 0)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public string GetContent(CultureInfo culture, bool showSign)
        {
            StringBuilder sb = new StringBuilder();
            // The multiplier is written only when it is above 1, so null, 1 and lower values print
            // nothing.
            if ((Multiplier ?? 1) > 1)
            {
                sb.AppendFormat(culture, "{0}", Multiplier.Value);
            }
            int len = sb.Length;
            foreach (IsotopeWithCount item in Items)
            {
                if ((item.Count ?? 1) > 0)
                {
                    sb.Append(item.ToString(culture));
                }
            }
            // Nothing was appended after the multiplier, so the result is "" and not the
            // multiplier alone; multiplier 2 with all counts 0 gives "".
            if (len == sb.Length)
            {
                return "";
            }
            if (showSign)
            {
                // A null IsAdduct writes no sign even when showSign is true.
                if (IsAdduct.HasValue)
                {
                    sb.Insert(0, IsAdduct.Value ? "+ " : "- ");
                }
            }
            return sb.ToString();
        }

        public int? Multiplier { get; internal set; }

        public override string ToString()
        {
            return GetContent(CultureInfo.InvariantCulture, true);
        }

        /// <summary>
        /// Replaces target's multiplier and items. Each item is wrapped in a new IsotopeWithCount,
        /// so target gets its own list entries.
        /// </summary>
        internal virtual void CopyTo(Chunk target)
        {
            target.Multiplier = Multiplier;
            target.Items.Clear();
            foreach (IsotopeWithCount iwc in Items)
            {
                target.Items.Add(new IsotopeWithCount(iwc));
            }
        }

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return Clone();
        }

        public abstract Chunk Clone();

        #endregion

        /// <summary>
        /// Built on the same comparer as Equals, so equal chunks hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return ChunkComparer.HonorOrder.GetHashCode(this);
        }

        public bool Equals(IChunk chunk)
        {
            return ChunkComparer.HonorOrder.Equals(this, chunk);
        }

        /// <summary>
        /// Objects that are not a Chunk become null here and compare unequal, because this instance
        /// is never null.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as Chunk);
        }
    }
}
