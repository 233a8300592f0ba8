/*
 * Appends every element of a sequence to an ObservableCollection one Add at a time, so each
 * element raises its own change notification.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace HackerNewsReader
{
    public static class Extensions
    {
        public static void AddRange<T>(this ObservableCollection<T> oc, IEnumerable<T> collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }

            foreach (var item in collection)
            {
                oc.Add(item);
            }
        }
    }
}
