using System;
using System.Collections.Generic;

namespace Common
{
    /// <summary>
    /// Implements a cache
    /// </summary>
    public class Cache<TKey, TValue>
    {
        #region Fields (1)

        private IDictionary<TKey, TValue> cache;

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the <see cref="Cache{TKey, TValue}"/> class.
        /// </summary>
        public Cache()
        {
            cache = new Dictionary<TKey, TValue>();
        }

        #endregion Constructors

        #region Methods (4)

        // Public Methods (3) 

        /// <summary>
        /// Gets the value for the specified key,
        /// Uses a delegate to get value if key does not exist
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="valueProvider">The value.</param>
        /// <returns>the value for the passed key</returns>
        public TValue Get(TKey key, Func<TKey, TValue> valueProvider)
        {
            // The provider runs only on a miss. A stored null or default value counts as present
            // and is never recomputed.
            if (!cache.ContainsKey(key))
            {
                // If the provider throws, nothing is stored and the exception propagates, so the
                // next Get calls the provider again.
                cache[key] = valueProvider(key);
            }
            return cache[key];
        }

        /// <summary>
        /// Remove specified key from cache.
        /// </summary>
        /// <param name="key">The key.</param>
        public void Invalidate(TKey key)
        {
            // A null key is a no-op here, whereas Dictionary members throw ArgumentNullException
            // for a null key.
            if (key == null)
            {
                return;
            }

            if (cache.ContainsKey(key))
            {
                cache.Remove(key);
            }
        }

        /// <summary>
        /// Clears all items from cache.
        /// </summary>
        public void InvalidateAll()
        {
            cache.Clear();
        }

        /// <summary>
        /// Gets or Sets Value for the specified key.
        /// </summary>
        public TValue this[TKey idx]
        {
            get
            {
                // Unlike Get, the indexer never fills a miss. A missing key throws
                // KeyNotFoundException, and the setter overwrites an existing entry.
                return (cache[idx]);
            }
            set
            {
                cache[idx] = value;
            }
        }
        #endregion Methods

    }
}
