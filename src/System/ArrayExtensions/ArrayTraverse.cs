/*
 * Walks every index tuple of an array of any rank like an odometer: Position starts at all zeros,
 * and each Step advances the first dimension, resetting it and carrying into the next when it is
 * full.
 */
using System;

namespace System.ArrayExtensions
{
    class ArrayTraverse
    {
        public int[] Position;
        private int[] maxLengths;

        public ArrayTraverse(Array array)
        {
            maxLengths = new int[array.Rank];
            for (int i = 0; i < array.Rank; ++i)
            {
                maxLengths[i] = array.GetLength(i) - 1;
            }
            Position = new int[array.Rank];
        }

        /// <summary>
        /// For a 2 by 3 array the positions run (0,0), (1,0), (0,1), (1,1), (0,2), (1,2), then Step
        /// returns false; any empty dimension gives false at once.
        /// </summary>
        public bool Step()
        {
            for (int i = 0; i < Position.Length; ++i)
            {
                if (Position[i] < maxLengths[i])
                {
                    Position[i]++;
                    for (int j = 0; j < i; j++)
                    {
                        Position[j] = 0;
                    }
                    return true;
                }
            }
            return false;
        }
    }
}
