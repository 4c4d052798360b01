/*
 * Plain data holder for a named block whose Blocks list can hold child blocks, forming a tree.
 */
using System.Collections.Generic;

namespace SWV_Converter.Components
{
    public class Block
    {
        public string Name;
        public string FullBlockPath;
        public string BlockType;
        public List<Block> Blocks;
    }
}
