/*
 * Converts piece orientations, given as FensaniaPlane values, into BlockStackRotation step counts,
 * and chooses the next plane when a piece is flipped. A plane change is expressed as two rotations
 * that pass through ColRow: the first undoes fromPlane, the second applies toPlane. Plane checks
 * use ==, which compares references, so they only match the static instances declared on
 * FensaniaPlane.
 */
using System.Collections.Generic;

namespace Fensania.Models
{
    public static class FensaniaGeometry
    {
        /// <summary>
        /// For example, going from RowLevel to LevelRow yields (-3,0,0) and then (1,0,0). When both
        /// planes are ColRow, the list holds two all-zero rotations.
        /// </summary>
        public static IEnumerable<BlockStackRotation> GetRotations(FensaniaPlane fromPlane, FensaniaPlane toPlane)
        {
            var rotations = new List<BlockStackRotation>();

            rotations.Add(FensaniaGeometry.GetRotationToFromColRowPlane(fromPlane, -1));
            rotations.Add(FensaniaGeometry.GetRotationToFromColRowPlane(toPlane, 1));

            return rotations;
        }

        /// <summary>
        /// Only Row and Col are tested explicitly. Any other axis value puts the count in the level
        /// slot.
        /// </summary>
        public static BlockStackRotation GetRotation(FensaniaAxis axis, int rotations)
        {
            if (axis == FensaniaAxis.Row)
            {
                return new BlockStackRotation(rotations, 0, 0);
            }
            else if (axis == FensaniaAxis.Col)
            {
                return new BlockStackRotation(0, rotations, 0);
            }
            return new BlockStackRotation(0, 0, rotations);
        }

        /// <summary>
        /// The flip cycle follows the order of the plane list for the kind. For a single-plane
        /// kind, the result is always ColRow.
        /// </summary>
        public static FensaniaPlane GetNextPieceFlipPlane(PieceKind pieceKind, FensaniaPlane fromPlane, int direction)
        {
            var planes = FensaniaPlane.GetPlanes(pieceKind);
            return FensaniaGeometry.GetNextPlane(planes, fromPlane, direction);
        }

        /// <summary>
        /// The direction is reduced to a sign, and 0 counts as positive. The mapping from ColRow
        /// is: RowCol is 2 col steps, LevelRow is 1 row step, ColLevel is 3 col steps, RowLevel is
        /// 3 row steps, and anything else, LevelCol included, is 1 col step.
        /// </summary>
        private static BlockStackRotation GetRotationToFromColRowPlane(FensaniaPlane plane, int direction)
        {
            int convertedDirection;
            if (direction < 0)
                convertedDirection = -1;
            else
                convertedDirection = 1;
            if (plane == FensaniaPlane.ColRow)
                return new BlockStackRotation(0, 0, 0);
            else if (plane == FensaniaPlane.RowCol)
                return new BlockStackRotation(0, convertedDirection * 2, 0);
            else if (plane == FensaniaPlane.LevelRow)
                return new BlockStackRotation(convertedDirection, 0, 0);
            else if (plane == FensaniaPlane.ColLevel)
                return new BlockStackRotation(0, convertedDirection * 3, 0);
            else if (plane == FensaniaPlane.RowLevel)
                return new BlockStackRotation(convertedDirection * 3, 0, 0);
            else
                return new BlockStackRotation(0, convertedDirection, 0);
        }

        /// <summary>
        /// Steps forward for direction &gt;= 0 and backward otherwise, wrapping at both ends. For
        /// example, in {ColRow, RowLevel}, going forward from RowLevel returns ColRow. A fromPlane
        /// that is not in the array falls through to ColRow.
        /// </summary>
        private static FensaniaPlane GetNextPlane(FensaniaPlane[] planes, FensaniaPlane fromPlane, int direction)
        {
            for (var i = 0; i < planes.Length; i++)
            {
                if (planes[i] == fromPlane)
                {
                    if (direction >= 0)
                    {
                        if (i == planes.Length - 1)
                        {
                            return planes[0];
                        }
                        return planes[i + 1];
                    }
                    else
                    {
                        if (i == 0)
                        {
                            return planes[planes.Length - 1];
                        }
                        return planes[i - 1];
                    }
                }
            }
            return FensaniaPlane.ColRow;
        }

    }

}
