/*
 * Plain data holder pairing a signal name with its full block path.
 */
namespace SWV_Converter.Components
{
    public class TestPointedSignal
    {
        public string SignalName;
        public string FullBlockPath;
    }
}
