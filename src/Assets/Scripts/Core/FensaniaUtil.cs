/*
 * Two numeric helpers: a swap that negates the value moved into the second slot, and linear
 * interpolation where 0 yields minValue and 1 yields maxValue.
 */
using Fensania.Models;
using UnityEngine;

namespace Fensania.Core
{
    public static class FensaniaUtil
    {
        public static void SwapAndInvertSecond(ref int i1, ref int i2)
        {
            int temp = i1;
            i1 = i2;
            i2 = temp * -1;
        }

        public static float GetPercentOfRangeValue(float minValue, float maxValue, float percentage)
        {
            float rangeDelta = (maxValue - minValue);
            return minValue + (percentage * rangeDelta);
        }
    }
}
