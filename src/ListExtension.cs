/*
 * Shuffles a list in place with the Fisher–Yates method, swapping each slot from the end with a
 * random slot at or before it.
 */
using System;
using System.Collections.Generic;

static class ListExtension
{
    private static Random rng = new Random();

    public static void Shuffle<T>(this IList<T> list)
    {
        int n = list.Count;
        while (n > 1)
        {
            n--;
            int k = rng.Next(n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }
}
