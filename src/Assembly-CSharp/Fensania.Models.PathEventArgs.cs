using System;

namespace Fensania.Models
{
    /// <summary>
    /// Immutable payload naming the path that was added or removed.
    /// </summary>
    public class PathEventArgs : EventArgs
    {
        private Path path;

        public PathEventArgs(Path path)
        {
            this.path = path;
        }

        public Path Path
        {
            get { return this.path; }
        }
    }
}
