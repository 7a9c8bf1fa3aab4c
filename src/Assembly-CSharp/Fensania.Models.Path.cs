/*
 * A path node at a stack location. It has mutable links to its four compass neighbours, a Distance
 * value, and an ObjectID that is unique for each instance.
 */
namespace Fensania.Models
{
    public class Path : BlockStackLocation
    {
        private int objectID;

        public Path(int row, int col, int level) : base(row, col, level)
        {
            this.North = null;
            this.South = null;
            this.East = null;
            this.West = null;
            this.Distance = 0;

            // The lock makes the read-then-increment of the shared counter atomic, so concurrent
            // constructions never get the same ID. The first Path ever built gets 0.
            lock (_lock)
            {
                this.objectID = lastObjectID++;
            }
        }

        public Path North { get; set; }

        public Path South { get; set; }

        public Path East { get; set; }

        public Path West { get; set; }

        public int Distance { get; set; }

        public int ObjectID
        {
            get { return this.objectID; }
        }

        /// <summary>
        /// Shared by every Path instance. Static initializers run before the first constructor, so
        /// the lock object is always ready.
        /// </summary>
        private static object _lock = new object();
        private static int lastObjectID = 0;

    }
}
