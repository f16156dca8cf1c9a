/*
 * Wraps any sequence in a new ObservableCollection, copying its items in order; a null source
 * throws.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace JALRANIX.BIT.COBie.API
{
    public static class CollectionExtensions
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source)
        {
            return new ObservableCollection<T>(source);
        }
    }
}
