/*
 * Plain data holder pairing an output port's name with its full block path.
 */
namespace SWV_Converter.Components
{
    public class Outport
    {
        public string Name;
        public string FullBlockPath;
    }
}
