/*
 * Equality comparers for chunks in two strengths, each a lazily created shared instance.
 * HonorOrder requires the same sign, the same multiplier and the same items in the same order.
 * DishonorOrder first sums the counts per isotope, so order and the splitting of items do not
 * matter. The Chunk-typed overloads forward to the virtual IChunk overloads, so they follow
 * whichever rules the instance uses. Chunk.Equals and Chunk.GetHashCode rely on HonorOrder.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brimerel.MassCalculator
{
    internal class ChunkComparer : IEqualityComparer<IChunk>, IEqualityComparer<Chunk>
    {
        /// <summary>
        /// Cached comparers stay null until their property is first read.
        /// </summary>
        private static ChunkComparer m_honorOrder = null;
        private static ChunkComparer m_dishonorOrder = null;

        /// <summary>
        /// Private, so the two cached properties are the only ways to obtain a comparer.
        /// </summary>
        private ChunkComparer()
        { }

        internal static ChunkComparer HonorOrder
        {
            get
            {
                if (m_honorOrder == null)
                {
                    m_honorOrder = new ChunkComparer();
                }
                return m_honorOrder;
            }
        }

        internal static ChunkComparer DishonorOrder
        {
            get
            {
                if (m_dishonorOrder == null)
                {
                    m_dishonorOrder = new DishonorChunkComparer();
                }
                return m_dishonorOrder;
            }
        }

        #region IEqualityComparer<IChunk> Members

        /// <summary>
        /// Overrides only the IChunk members; the inherited Chunk-typed members dispatch to these
        /// overrides.
        /// </summary>
        private class DishonorChunkComparer : ChunkComparer
        {
            /// <summary>
            /// Merges repeated isotopes, so "C2 C" and "C3" compare equal. A null count counts as 1.
            /// </summary>
            private Dictionary<Isotope, int> GetIsotopes(IList<IIsotopeWithCount> items)
            {
                Dictionary<Isotope, int> result = new Dictionary<Isotope, int>();
                foreach (IIsotopeWithCount iwc in items)
                {
                    // The key is a new Isotope built from atom and nominal mass, so merging
                    // depends on Isotope equality and hashing.
                    Isotope key = new Isotope(iwc.Atom, iwc.NominalMass);
                    int value;
                    if (!result.TryGetValue(key, out value))
                    {
                        value = 0;
                    }
                    result[key] = (iwc.Count ?? 1) + value;
                }
                return result;
            }
            public override bool Equals(IChunk x, IChunk y)
            {
                if (x == null)
                {
                    if (y == null)
                    {
                        return true;
                    }
                    return false;
                }
                if (y == null)
                {
                    return false;
                }
                // Nullable Equals treats a null multiplier as different from 1, although
                // GetContent prints neither.
                if (x.IsAdduct != y.IsAdduct || !x.Multiplier.Equals(y.Multiplier))
                {
                    return false;
                }
                Dictionary<Isotope, int> xIso, yIso;
                xIso = GetIsotopes(x.Items);
                yIso = GetIsotopes(y.Items);
                // An equal key count plus a matching total for every key of x means both sides
                // hold the same isotopes with the same totals: "C2 C" and "C3" both reduce to C
                // with 3.
                if (xIso.Count != yIso.Count)
                {
                    return false;
                }
                foreach (KeyValuePair<Isotope,int> kvp in xIso)
                {
                    int value;
                    if (!yIso.TryGetValue(kvp.Key, out value))
                    {
                        return false;
                    }
                    if (kvp.Value != value)
                    {
                        return false;
                    }
                }
                return true;
            }

            public override int GetHashCode(IChunk obj)
            {
                if (obj == null)
                {
                    return 0;
                }
                // XOR of per-isotope terms does not depend on enumeration order, so equal merged
                // dictionaries always give equal hashes.
                int result = ~obj.Multiplier.GetHashCode() + obj.IsAdduct.GetHashCode();
                foreach (KeyValuePair<Isotope, int> kvp in GetIsotopes(obj.Items))
                {
                    int tmp = kvp.Key.GetHashCode() + kvp.Value;
                    result ^= tmp;
                }
                return result;
            }
        }

        /// <summary>
        /// Order-sensitive check: "C H" and "H C" differ here but are equal under DishonorOrder.
        /// </summary>
        public virtual bool Equals(IChunk x, IChunk y)
        {
            if (x == null)
            {
                if (y == null)
                {
                    return true;
                }
                return false;
            }
            if (y == null)
            {
                return false;
            }
            if (x.IsAdduct != y.IsAdduct || !x.Multiplier.Equals(y.Multiplier))
            {
                return false;
            }
            // A different item count fails at once, before any item is compared.
            if (x.Items.Count != y.Items.Count)
            {
                return false;
            }
            for (int i = 0; i < x.Items.Count; ++i)
            {
                if (!x.Items[i].Equals(y.Items[i]))
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region IEqualityComparer<Chunk> Members

        /// <summary>
        /// Forwards to the virtual IChunk overload, so a DishonorChunkComparer instance applies its
        /// own rules here too.
        /// </summary>
        public virtual bool Equals(Chunk x, Chunk y)
        {
            return Equals((IChunk)x, (IChunk)y);
        }

        #endregion

        #region IEqualityComparer<IChunk> Members


        /// <summary>
        /// Order-sensitive hash: each item's hash is rotated left by its position modulo 32 before
        /// it is XORed in, so swapped items usually change the result.
        /// </summary>
        public virtual int GetHashCode(IChunk obj)
        {
            if (obj == null)
            {
                return 0;
            }
            int result = ~obj.Multiplier.GetHashCode() + obj.IsAdduct.GetHashCode();
            int shift = 0;
            foreach (IIsotopeWithCount item in obj.Items)
            {
                int hash = item.GetHashCode();
                int lo = hash << shift;
                // At shift 0 the count 32 is masked to 0 by C#, so hi equals hash and the first
                // item enters unrotated.
                int hi = (int)((uint)hash >> (32 - shift));
                result ^= lo | hi;
                // Compares the value before the increment, so shift runs through 0..31 and then
                // starts again at 0.
                if (shift++ > 30)
                {
                    shift = 0;
                }
            }
            return result;
        }

        #endregion

        #region IEqualityComparer<Chunk> Members


        /// <summary>
        /// Forwards to the IChunk overload, so overrides in the subclass are honoured.
        /// </summary>
        public virtual int GetHashCode(Chunk obj)
        {
            return GetHashCode((IChunk)obj);
        }

        #endregion
    }
}
