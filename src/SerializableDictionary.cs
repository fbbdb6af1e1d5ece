using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Intel.DAL.Services.DfxHooks
{
    /// <summary>
    /// A dictionary that BinaryFormatter writes and reads back with its entries and key comparer.
    /// </summary>
    [Serializable]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public SerializableDictionary()
        {
        }

        public SerializableDictionary(IEqualityComparer<TKey> comparer) : base(comparer)
        {
        }

        protected SerializableDictionary(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
