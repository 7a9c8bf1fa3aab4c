/*
 * Holds a mutable integer translation along the row, column and level axes, which
 * BlockStackLocation.Translate applies and Subtract produces. The compass helpers are unit steps
 * on one axis only: North is +1 row, South -1 row, East +1 col and West -1 col. Each call returns
 * a new instance, so changing one vector never affects another.
 */
namespace Fensania.Models
{
    public class BlockStackVector
    {
        public BlockStackVector(int rowTranslation, int colTranslation, int levelTranslation)
        {
            this.RowTranslation = rowTranslation;
            this.ColTranslation = colTranslation;
            this.LevelTranslation = levelTranslation;
        }

        public int RowTranslation { get; set; }
        public int ColTranslation { get; set; }
        public int LevelTranslation { get; set; }

        public static BlockStackVector North()
        {
            return new BlockStackVector(1, 0, 0);
        }

        public static BlockStackVector South()
        {
            return new BlockStackVector(-1, 0, 0);
        }

        public static BlockStackVector East()
        {
            return new BlockStackVector(0, 1, 0);
        }

        public static BlockStackVector West()
        {
            return new BlockStackVector(0, -1, 0);
        }
    }
}
