/*
 * Small object helpers: a null test on two values and one hash combining many elements.
 */
namespace FrescoService.Utility
{
    using System.Collections.Generic;

    public static class ObjectHelper
    {
        public static bool EitherNull(object a, object b)
        {
            return a == null || b == null;
        }

        public static int CombinedHashCodes<T>(IEnumerable<T> objects)
        {
            // Starting from 0, each step computes (a * 397) XOR the element's hash.
            return CollectionHelper.FoldLeft<T, int>((int a, T b) => a * 397 ^ b.GetHashCode(), 0, objects);
        }
    }
}
