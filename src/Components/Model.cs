/*
 * Plain data holder for a named model and its top-level blocks, with a copying constructor.
 */
using System.Collections.Generic;

namespace SWV_Converter.Components
{
    public class Model
    {
        public Model()
        {
        }
        /// <summary>
        /// Copies the three fields only, so the new model shares the same Blocks list object as the
        /// source.
        /// </summary>
        public Model(Model CopyModel)
        {
            Name = CopyModel.Name;
            FullBlockPath = CopyModel.FullBlockPath;
            Blocks = CopyModel.Blocks;
        }
        public string Name;
        public string FullBlockPath;
        public List<Block> Blocks;
    }
}
