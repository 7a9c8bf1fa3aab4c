/*
 * Defines the six named orientation planes as shared static instances, each naming the axis it
 * maps to x and the axis it maps to y. It also defines, for each PieceKind, the ordered list of
 * planes that kind can be flipped into. GetPlanes picks the list for a kind, and
 * FensaniaGeometry.GetNextPlane walks it cyclically to flip a piece. Both rely on reference
 * equality with these exact instances. Every list starts with ColRow and keeps the relative order
 * of the master Planes array.
 */
namespace Fensania.Models
{
    public class FensaniaPlane
    {
        private string name;
        private FensaniaAxis xAxis;
        private FensaniaAxis yAxis;

        public FensaniaPlane(string name, FensaniaAxis xAxis, FensaniaAxis yAxis)
        {
            this.name = name;
            this.xAxis = xAxis;
            this.yAxis = yAxis;
        }


        public string Name
        {
            get { return this.name; }
        }

        public FensaniaAxis XAxis
        {
            get { return this.xAxis; }
        }

        public FensaniaAxis YAxis
        {
            get { return this.yAxis; }
        }

        /// <summary>
        /// Returns the shared array itself, so changing one of its elements changes it for every
        /// caller. Any kind that none of the branches match, PieceKind.Empty included, gets
        /// DuckPlanes.
        /// </summary>
        public static FensaniaPlane[] GetPlanes(PieceKind pieceKind)
        {
            if (pieceKind == PieceKind.OneBlock)
                return FensaniaPlane.OneBlockPlanes;
            else if (pieceKind == PieceKind.TwoBlockBar)
                return FensaniaPlane.TwoBlockBarPlanes;
            else if (pieceKind == PieceKind.ThreeBlockBar)
                return FensaniaPlane.ThreeBlockBarPlanes;
            else if (pieceKind == PieceKind.FourBlockPanel)
                return FensaniaPlane.FourBlockPanelPlanes;
            else if (pieceKind == PieceKind.SixBlockPanel)
                return FensaniaPlane.SixBlockPanelPlanes;
            else if (pieceKind == PieceKind.EightBlocks)
                return FensaniaPlane.EightBlocksPlanes;
            else if (pieceKind == PieceKind.Corner)
                return FensaniaPlane.CornerPlanes;
            else if (pieceKind == PieceKind.LShape)
                return FensaniaPlane.LShapePlanes;
            else if (pieceKind == PieceKind.TShape)
                return FensaniaPlane.TShapePlanes;
            else if (pieceKind == PieceKind.QBert)
                return FensaniaPlane.QBertPlanes;
            else if (pieceKind == PieceKind.MickeyMouse)
                return FensaniaPlane.MickeyMousePlanes;
            else if (pieceKind == PieceKind.FourBlockTwist)
                return FensaniaPlane.FourBlockTwistPlanes;
            else if (pieceKind == PieceKind.SquareDoughnut)
                return FensaniaPlane.SquareDoughnutPlanes;
            else if (pieceKind == PieceKind.OpposingCorners)
                return FensaniaPlane.OpposingCornersPlanes;
            else if (pieceKind == PieceKind.TacklingDummy)
                return FensaniaPlane.TacklingDummyPlanes;
            else if (pieceKind == PieceKind.Flower)
                return FensaniaPlane.FlowerPlanes;
            else if (pieceKind == PieceKind.Snake)
                return FensaniaPlane.SnakePlanes;
            else if (pieceKind == PieceKind.SmallAirplane)
                return FensaniaPlane.SmallAirplanePlanes;
            else if (pieceKind == PieceKind.UShape)
                return FensaniaPlane.UShapePlanes;
            else if (pieceKind == PieceKind.FidgetSpinner)
                return FensaniaPlane.FidgetSpinnerPlanes;
            else if (pieceKind == PieceKind.TotemPole)
                return FensaniaPlane.TotemPolePlanes;
            else if (pieceKind == PieceKind.Gorilla)
                return FensaniaPlane.GorillaPlanes;
            else if (pieceKind == PieceKind.Voltron)
                return FensaniaPlane.VoltronPlanes;
            else
                return FensaniaPlane.DuckPlanes;
        }


        /// <summary>
        /// Static fields are initialized in textual order. These six planes must stay above the
        /// arrays that list them, or those arrays would be built holding nulls.
        /// </summary>
        public static FensaniaPlane ColRow = new FensaniaPlane(
            "ColRow", FensaniaAxis.Col, FensaniaAxis.Row);
        public static FensaniaPlane RowCol = new FensaniaPlane(
            "RowCol", FensaniaAxis.Row, FensaniaAxis.Col);
        public static FensaniaPlane LevelRow = new FensaniaPlane(
            "LevelRow", FensaniaAxis.Level, FensaniaAxis.Row);
        public static FensaniaPlane ColLevel = new FensaniaPlane(
            "ColLevel", FensaniaAxis.Col, FensaniaAxis.Level);
        public static FensaniaPlane RowLevel = new FensaniaPlane(
            "RowLevel", FensaniaAxis.Row, FensaniaAxis.Level);
        public static FensaniaPlane LevelCol = new FensaniaPlane(
            "LevelCol", FensaniaAxis.Level, FensaniaAxis.Col);

        /// <summary>
        /// Master order of all six planes. Every per-kind list below is a subset that keeps this
        /// relative order.
        /// </summary>
        public static FensaniaPlane[] Planes = new FensaniaPlane[] {
            FensaniaPlane.ColRow, FensaniaPlane.RowCol,
            FensaniaPlane.LevelRow, FensaniaPlane.ColLevel,
            FensaniaPlane.RowLevel, FensaniaPlane.LevelCol
        };

        /// <summary>
        /// With a single entry, GetNextPlane returns ColRow in both directions, so flipping leaves
        /// the piece in the same plane.
        /// </summary>
        public static FensaniaPlane[] OneBlockPlanes = new FensaniaPlane[] {
            FensaniaPlane.ColRow
        };

        /// <summary>
        /// With two entries, a flip in either direction toggles between ColRow and RowLevel.
        /// </summary>
        public static FensaniaPlane[] TwoBlockBarPlanes = new FensaniaPlane[] {
            FensaniaPlane.ColRow,
            FensaniaPlane.RowLevel
        };

        public static FensaniaPlane[] ThreeBlockBarPlanes = new FensaniaPlane[] {
            FensaniaPlane.ColRow,
            FensaniaPlane.RowLevel
        };

        public static FensaniaPlane[] FourBlockPanelPlanes = new FensaniaPlane[] {
            FensaniaPlane.ColRow,
            FensaniaPlane.RowLevel
        };

        /// <summary>
        /// Forward flips cycle ColRow, RowLevel, LevelCol and back to ColRow. Backward flips run
        /// the same cycle in reverse.
        /// </summary>
        public static FensaniaPlane[] SixBlockPanelPlanes = new FensaniaPlane[] {
            FensaniaPlane.ColRow,
            FensaniaPlane.RowLevel, FensaniaPlane.LevelCol
        };

        /// <summary>
        /// Also a single entry, so flipping always returns ColRow.
        /// </summary>
        public static FensaniaPlane[] EightBlocksPlanes = new FensaniaPlane[] {
            FensaniaPlane.ColRow
        };

        /// <summary>
        /// Three planes. Going forward from ColRow gives LevelRow, then RowLevel, then ColRow
        /// again.
        /// </summary>
        public static FensaniaPlane[] CornerPlanes = new FensaniaPlane[] {
            FensaniaPlane.ColRow,
            FensaniaPlane.LevelRow,
            FensaniaPlane.RowLevel
        };

        /// <summary>
        /// Holds all six planes in master order, the same as Planes and TacklingDummyPlanes.
        /// </summary>
        public static FensaniaPlane[] LShapePlanes = new FensaniaPlane[] {
            FensaniaPlane.ColRow, FensaniaPlane.RowCol,
            FensaniaPlane.LevelRow, FensaniaPlane.ColLevel,
            FensaniaPlane.RowLevel, FensaniaPlane.LevelCol
        };

        /// <summary>
        /// Four planes, without RowCol and LevelRow. Going backward from ColRow wraps to LevelCol.
        /// </summary>
        public static FensaniaPlane[] TShapePlanes = new FensaniaPlane[] {
            FensaniaPlane.ColRow,
            FensaniaPlane.ColLevel,
            FensaniaPlane.RowLevel, FensaniaPlane.LevelCol
        };

        public static FensaniaPlane[] QBertPlanes = new FensaniaPlane[] {
            FensaniaPlane.ColRow,
            FensaniaPlane.RowLevel
        };

        /// <summary>
        /// Four planes. Going forward from RowCol skips LevelRow and lands on ColLevel.
        /// </summary>
        public static FensaniaPlane[] MickeyMousePlanes = new FensaniaPlane[] {
            FensaniaPlane.ColRow, FensaniaPlane.RowCol,
            FensaniaPlane.ColLevel,
            FensaniaPlane.RowLevel
        };

        public static FensaniaPlane[] FourBlockTwistPlanes = new FensaniaPlane[] {
            FensaniaPlane.ColRow, FensaniaPlane.RowCol,
            FensaniaPlane.RowLevel
        };

        public static FensaniaPlane[] SquareDoughnutPlanes = new FensaniaPlane[] {
            FensaniaPlane.ColRow,
            FensaniaPlane.RowLevel, FensaniaPlane.LevelCol
        };

        public static FensaniaPlane[] OpposingCornersPlanes = new FensaniaPlane[] {
            FensaniaPlane.ColRow,
            FensaniaPlane.RowLevel
        };

        public static FensaniaPlane[] TacklingDummyPlanes = new FensaniaPlane[] {
            FensaniaPlane.ColRow, FensaniaPlane.RowCol,
            FensaniaPlane.LevelRow, FensaniaPlane.ColLevel,
            FensaniaPlane.RowLevel, FensaniaPlane.LevelCol
        };

        public static FensaniaPlane[] FlowerPlanes = new FensaniaPlane[] {
            FensaniaPlane.ColRow, FensaniaPlane.RowCol,
            FensaniaPlane.RowLevel
        };

        /// <summary>
        /// The only list that leaves out RowLevel. It cycles ColRow, LevelRow, ColLevel.
        /// </summary>
        public static FensaniaPlane[] SnakePlanes = new FensaniaPlane[] {
            FensaniaPlane.ColRow,
            FensaniaPlane.LevelRow, FensaniaPlane.ColLevel
        };

        /// <summary>
        /// Five planes, everything except LevelRow. DuckPlanes holds the same set.
        /// </summary>
        public static FensaniaPlane[] SmallAirplanePlanes = new FensaniaPlane[] {
            FensaniaPlane.ColRow, FensaniaPlane.RowCol,
            FensaniaPlane.ColLevel,
            FensaniaPlane.RowLevel, FensaniaPlane.LevelCol
        };

        public static FensaniaPlane[] UShapePlanes = new FensaniaPlane[] {
            FensaniaPlane.ColRow, FensaniaPlane.RowCol,
            FensaniaPlane.RowLevel, FensaniaPlane.LevelCol
        };

        public static FensaniaPlane[] FidgetSpinnerPlanes = new FensaniaPlane[] {
            FensaniaPlane.ColRow,
            FensaniaPlane.RowLevel
        };

        /// <summary>
        /// Three planes. Going forward from ColLevel gives LevelCol, then wraps to ColRow.
        /// </summary>
        public static FensaniaPlane[] TotemPolePlanes = new FensaniaPlane[] {
            FensaniaPlane.ColRow,
            FensaniaPlane.ColLevel,
            FensaniaPlane.LevelCol
        };

        public static FensaniaPlane[] GorillaPlanes = new FensaniaPlane[] {
            FensaniaPlane.ColRow, FensaniaPlane.RowCol,
            FensaniaPlane.RowLevel, FensaniaPlane.LevelCol
        };

        public static FensaniaPlane[] VoltronPlanes = new FensaniaPlane[] {
            FensaniaPlane.ColRow, FensaniaPlane.RowCol,
            FensaniaPlane.RowLevel
        };

        /// <summary>
        /// Besides PieceKind.Duck, this list is also the fallback in GetPlanes for any kind that is
        /// not listed there.
        /// </summary>
        public static FensaniaPlane[] DuckPlanes = new FensaniaPlane[] {
            FensaniaPlane.ColRow, FensaniaPlane.RowCol,
            FensaniaPlane.ColLevel,
            FensaniaPlane.RowLevel, FensaniaPlane.LevelCol
        };

    }

}
