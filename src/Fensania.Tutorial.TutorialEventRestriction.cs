/*
 * A tutorial event that also holds a list of restriction strings. The getter exposes the live
 * list, and CloneRestrictionList returns an independent copy that can be changed without affecting
 * the event.
 */
using System.Collections.Generic;

namespace Fensania.Tutorial
{
    public class TutorialEventRestriction : TutorialEvent
    {
        List<string> restrictionList = new List<string>();

        public TutorialEventRestriction()
            : base()
        {
        }

        public List<string> RestrictionList
        {
            get { return this.restrictionList; }
        }

        /// <summary>
        /// Builds a new list with the same strings in the same order. Strings are immutable, so
        /// this copy fully separates the two lists.
        /// </summary>
        public List<string> CloneRestrictionList()
        {
            List<string> tmpList = 
                new List<string>();
            foreach (string str in this.RestrictionList)
            {
                tmpList.Add(str);
            }

            return tmpList;
        }

    }
}
