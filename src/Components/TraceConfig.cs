/*
 * Plain data holder for a named trace setup, its block path and its input strings.
 */
using System.Collections.Generic;

namespace SWV_Converter.Components
{
    public class TraceConfig
    {
        public string Name;
        public string FullBlockpath;
        public List<string> Inputs;
    }
}
