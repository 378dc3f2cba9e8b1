/*
 * Parses the string as a double, then Convert.ToInt32 rounds to the nearest whole number, with
 * ties going to even: "2.5" gives 2 and "3.7" gives 4.
 */
using System;
using System.Collections.Concurrent;
using System.Dynamic;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace ElveDex
{
    internal class Utility
    {
        public static int DoubleToInt(string str)
        {
            return Convert.ToInt32(double.Parse(str));
        }

    }
}
