/*
 * Holds mutable counts of rotation steps about the row, column and level axes. FensaniaGeometry
 * fills these with signed values such as -3 or 2.
 */
namespace Fensania.Models
{
    public class BlockStackRotation
    {
        public BlockStackRotation(int rowRotations, int colRotations, int levelRotations)
        {
            this.RowRotations = rowRotations;
            this.ColRotations = colRotations;
            this.LevelRotations = levelRotations;
        }

        public int RowRotations { get; set; }
        public int ColRotations { get; set; }
        public int LevelRotations { get; set; }
    }
}
