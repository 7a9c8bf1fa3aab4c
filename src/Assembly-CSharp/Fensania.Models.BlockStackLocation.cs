/*
 * Holds an immutable integer cell coordinate (row, col, level) for the block stack, with
 * comparisons between two cells and vector arithmetic. Translate applies a BlockStackVector and
 * returns a new location. Subtract returns the vector between two locations, so
 * b.Translate(a.Subtract(b)) gives a cell equal to a. Every comparison method reads the argument's
 * properties, so passing null throws a NullReferenceException.
 */
namespace Fensania.Models
{
    public class BlockStackLocation
    {
        private readonly int row;
        private readonly int col;
        private readonly int level;

        public BlockStackLocation(int row, int col, int level)
        {
            this.row = row;
            this.col = col;
            this.level = level;
        }

        public int Row
        {
            get { return this.row; }
        }

        public int Col
        {
            get { return this.col; }
        }

        public int Level
        {
            get { return this.level; }
        }

        public override string ToString()
        {
            return row.ToString() + ", " + col.ToString() + ", " + level.ToString();
        }

        public BlockStackLocation Clone()
        {
            return new BlockStackLocation(this.row, this.col, this.level);
        }

        /// <summary>
        /// This is an overload, not an override of object.Equals. List.Contains, IndexOf and ==
        /// still compare BlockStackLocation instances by reference.
        /// </summary>
        public bool Equals(BlockStackLocation compare)
        {
            return compare.Row == this.Row
                && compare.Col == this.Col
                && compare.Level == this.Level;
        }

        /// <summary>
        /// True when any single coordinate matches. For example, (1,2,3) and (5,2,9) are in line
        /// because their columns match.
        /// </summary>
        public bool IsInLineWith(BlockStackLocation compare)
        {
            return compare.Row == this.Row
                || compare.Col == this.Col
                || compare.Level == this.Level;
        }

        /// <summary>
        /// Counts the four diagonal cells on the same level (row ±1 and col ±1 together) and the
        /// cells straight above and below. For example, from (2,2,0) the cell (3,3,0) is adjacent,
        /// but (3,2,0) and (2,2,0) itself are not.
        /// </summary>
        public bool IsAdjacentTo(BlockStackLocation compare)
        {

            return (compare.Row == this.Row - 1 && compare.Col == this.Col - 1 && compare.Level == this.Level)
                || (compare.Row == this.Row - 1 && compare.Col == this.Col + 1 && compare.Level == this.Level)
                || (compare.Row == this.Row + 1 && compare.Col == this.Col - 1 && compare.Level == this.Level)
                || (compare.Row == this.Row + 1 && compare.Col == this.Col + 1 && compare.Level == this.Level)
                || (compare.Row == this.Row && compare.Col == this.Col && compare.Level == this.Level - 1)
                || (compare.Row == this.Row && compare.Col == this.Col && compare.Level == this.Level + 1);
        }

        /// <summary>
        /// True when compare sits one level higher in the same row and column. For example, this
        /// (1,1,2) with compare (1,1,3) gives true.
        /// </summary>
        public bool IsDirectlyBelow(BlockStackLocation compare)
        {
            return compare.Row == this.Row
                && compare.Col == this.Col
                && compare.Level == this.Level + 1;
        }

        /// <summary>
        /// Mirror of IsDirectlyBelow: compare must be one level lower in the same row and column.
        /// </summary>
        public bool IsDirectlyAbove(BlockStackLocation compare)
        {
            return compare.Row == this.Row
                && compare.Col == this.Col
                && compare.Level == this.Level - 1;
        }

        public BlockStackLocation Translate(BlockStackVector vector)
        {
            return new BlockStackLocation(this.Row + vector.RowTranslation, this.Col + vector.ColTranslation, this.Level + vector.LevelTranslation);
        }

        /// <summary>
        /// Returns this minus location, one axis at a time. For example, (4,1,2).Subtract((1,1,0))
        /// gives the vector (3,0,2).
        /// </summary>
        public BlockStackVector Subtract(BlockStackLocation location)
        {
            return new BlockStackVector(this.Row - location.Row, this.Col - location.Col, this.Level - location.Level);
        }
    }
}
