/*
 * Process-wide map from string keys to integers; null until assigned.
 */
using System.Collections.Generic;

class CodeCache
{
    internal static Dictionary<string, int> Codes=null;
}
