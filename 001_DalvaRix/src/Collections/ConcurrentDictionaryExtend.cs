/*
 * Extension methods that store Lazy values, so that when callers race on GetOrAdd or AddOrUpdate
 * only the stored entry's factory runs. Each method reads the stored Lazy before returning.
 */
using System;
using System.Collections.Concurrent;

namespace DalvaRix.Collections
{
    public static class ConcurrentDictionaryExtend
    {
        public static V GetOrAddSafe<T, V>(this ConcurrentDictionary<T, Lazy<V>> dictionary, T key, Func<T, V> addValueFactory)
        {
            var value = dictionary.GetOrAdd(key, new Lazy<V>(() => addValueFactory(key)));
            return value.Value;
        }

        public static V AddOrUpdateSafe<T, V>(this ConcurrentDictionary<T, Lazy<V>> dictionary, T key, Func<T, V> addValueFactory, Func<T, V, V> updateValueFactory)
        {
            // The update delegate can be retried when callers race, but each retry only builds a
            // Lazy; updateValueFactory runs only when the stored Lazy is read.
            var value = dictionary.AddOrUpdate(key, new Lazy<V>(() => addValueFactory(key)), (k, oldValue) => new Lazy<V>(() => updateValueFactory(k, oldValue.Value))); 

            return value.Value;
        }
    }
}
