/*
 * Keeps one BlockSetIndex each for the pile, piece and hero blocks of a BlockStack, built once in
 * the constructor from the Blocks of each set. Callers can query one set through its property, or
 * ask IsLocationEmpty to check all three at once.
 */
namespace Fensania.Models
{
    public class BlockStackIndex
    {
        private BlockSetIndex pileIndex;
        private BlockSetIndex pieceIndex;
        private BlockSetIndex heroIndex;

        public BlockStackIndex(BlockStack blockStack)
        {
            this.pileIndex = new BlockSetIndex(blockStack.Pile.Blocks);
            this.pieceIndex = new BlockSetIndex(blockStack.Piece.Blocks);
            this.heroIndex = new BlockSetIndex(blockStack.Hero.Blocks);
        }

        public BlockSetIndex PileIndex
        {
            get { return this.pileIndex; }
        }

        public BlockSetIndex PieceIndex
        {
            get { return this.pieceIndex; }
        }

        public BlockSetIndex HeroIndex
        {
            get { return this.heroIndex; }
        }

        /// <summary>
        /// A cell counts as empty only when none of the three indexes reports it occupied. The
        /// &amp;&amp; chain stops at the first index that reports the cell taken.
        /// </summary>
        public bool IsLocationEmpty(int row, int col, int level)
        {
            return this.pileIndex.IsLocationEmpty(row, col, level)
                && this.pieceIndex.IsLocationEmpty(row, col, level)
                && this.heroIndex.IsLocationEmpty(row, col, level);
        }
    }
}
