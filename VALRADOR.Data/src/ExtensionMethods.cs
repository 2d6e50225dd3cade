namespace VALRADOR.Data {
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>Defines the <see cref="ExtensionMethods"/> class.</summary>
    public static class ExtensionMethods {
        /// <summary>Defines the predicate to uses for comparing the
        /// the collections.</summary>
        /// <typeparam name="T">The type of the items in the collection.</typeparam>
        /// <param name="source">The source collection to query.</param>
        /// <param name="childrenSelector">Defines the query to use for
        /// drilling into the child collection.</param>
        /// <param name="condition">Defines the result condition to use for
        /// the FirstOrDefault.</param>
        /// <returns>The FirstOrDefault of T based on the condition.</returns>
        public static T FirstOrDefaultFromMany<T>(
            this IEnumerable<T> source,
            Func<T, IEnumerable<T>> childrenSelector,
            Predicate<T> condition) {
            // A null or empty level ends the search with the default value, which also stops the
            // recursion once no deeper children exist.
            if (source == null || !source.Any()) {
                return default(T);
            }

            T firstOrDefault = source.FirstOrDefault(t => condition(t));

            // A match equal to default(T) counts as no match, so the search goes on one level
            // deeper; the whole level is searched before any children, giving breadth-first order.
            return !Equals(firstOrDefault, default(T)) ?
                firstOrDefault :
                FirstOrDefaultFromMany(
                    source.SelectMany(childrenSelector),
                    childrenSelector,
                    condition);
        }

        /// <summary>Defines the flatten method that performs invokes a query
        /// to return items as a flattened sequence.</summary>
        /// <typeparam name="T">The type of the items in the collection.</typeparam>
        /// <param name="enumeration">The enumerable collection.</param>
        /// <param name="function">Defines the function to invoke when
        /// querying the values.</param>
        /// <returns>The generic flattened values.</returns>
        public static IEnumerable<T> Flatten<T>(
            this IEnumerable<T> enumeration,
            Func<T, IEnumerable<T>> function) {
            // Descendants come before the items themselves: for a root A with child B, the result
            // is B then A.
            return enumeration.SelectMany(c => function(c).Flatten(function)).Concat(enumeration);
        }
    }
}
