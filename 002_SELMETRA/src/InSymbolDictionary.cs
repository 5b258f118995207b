/*
 * Holds three static string-to-integer lookup tables. The fields start out null, so something must
 * assign each dictionary before it is read.
 */
using System;
using System.Collections.Generic;

using ARGENTA_Utilities.Config;

internal class InSymbolDictionary
{
    internal static System.Collections.Generic.Dictionary<String, int> symbolsContantDictionary;
    internal static System.Collections.Generic.Dictionary<String, int> linestypesContantDictionary;
    internal static System.Collections.Generic.Dictionary<String, int> symbolcAlignDictionary;
}
