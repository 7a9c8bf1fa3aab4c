/*
 * Stores Path nodes in a list and raises PathAdded or PathRemoved whenever a path is actually
 * inserted or removed. Lookups filter by coordinates. GetOrCreatePath returns the existing node
 * for a cell, or creates one and adds it. Contains compares Path references, so duplicate checks
 * catch only the same object, not a second Path with equal coordinates.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fensania.Models
{
    public class PathSet
    {
        private List<Path> paths;

        public PathSet()
        {
            this.paths = new List<Path>();
        }

        public IEnumerable<Path> Paths
        {
            get { return this.paths; }
        }

        public event EventHandler<PathEventArgs> PathAdded;
        public event EventHandler<PathEventArgs> PathRemoved;

        /// <summary>
        /// SingleOrDefault returns null when no path matches and throws InvalidOperationException
        /// when more than one does.
        /// </summary>
        public Path GetPath(int row, int col, int level)
        {
            return this.paths.Where(
                path => path.Row == row
                        && path.Col == col
                        && path.Level == level
            ).SingleOrDefault();
        }

        /// <summary>
        /// A null argument matches any value on that axis. For example, GetPaths(null, 2, null)
        /// returns every path in column 2. The query is deferred, so it reflects the list at the
        /// time it is enumerated.
        /// </summary>
        public IEnumerable<Path> GetPaths(int? row, int? col, int? level)
        {
            return this.paths.Where(
                path => (!row.HasValue || (path.Row == row.Value && row.HasValue))
                        && (!col.HasValue || (path.Col == col.Value && col.HasValue))
                        && (!level.HasValue || (path.Level == level.Value && level.HasValue))
            );
        }

        /// <summary>
        /// Puts the path at the front of the list, unlike AddPath, which appends it. Handlers are
        /// told only when the path was not already present.
        /// </summary>
        public void InsertPath(Path path)
        {
            if (!this.paths.Contains(path))
            {
                this.paths.Insert(0, path);
                if (PathAdded != null)
                {
                    this.PathAdded(this, new PathEventArgs(path));
                }
            }
        }

        public void AddPath(Path path)
        {
            if (!this.paths.Contains(path))
            {
                this.paths.Add(path);
                if (PathAdded != null)
                {
                    this.PathAdded(this, new PathEventArgs(path));
                }
            }
        }

        public void RemovePath(Path path)
        {
            if (this.paths.Contains(path))
            {
                this.paths.Remove(path);
                if (PathRemoved != null)
                {
                    this.PathRemoved(this, new PathEventArgs(path));
                }
            }
        }

        /// <summary>
        /// Copies the paths first, because RemovePath changes the list, and changing a List during
        /// a foreach throws. Each removal raises its own PathRemoved event.
        /// </summary>
        public void Clear()
        {
            var removablePaths = new List<Path>();
            foreach (var path in this.Paths)
            {
                removablePaths.Add(path);
            }
            foreach (var path in removablePaths)
            {
                this.RemovePath(path);
            }
        }

        /// <summary>
        /// A null location returns null without creating anything. A newly created path goes
        /// through AddPath, so PathAdded fires for it.
        /// </summary>
        public Path GetOrCreatePath(BlockStackLocation location)
        {
            if (location != null)
            {
                var path = this.GetPath(location.Row, location.Col, location.Level);
                if (path == null)
                {
                    path = new Path(location.Row, location.Col, location.Level);
                    this.AddPath(path);
                }
                return path;
            }
            return null;
        }

    }
}
