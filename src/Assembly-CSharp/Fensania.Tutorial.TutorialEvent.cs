/*
 * Describes one tutorial step: an event type, an action, a delay, text, optional platform and
 * input filters, and target cell data. Setter helpers turn raw strings into these values and fall
 * back to fixed defaults when parsing fails. The is... methods let a caller check whether the
 * event applies to the current platform and input method, and whether it matches a command action.
 * Text, TextJoystick and PieceKindString start as null.
 */
using System.Collections.Generic;

namespace Fensania.Tutorial
{
    public class TutorialEvent
    {
        /// <summary>
        /// These are public static ints, not constants, so they can be reassigned at run time.
        /// EventType comparisons read their current values.
        /// </summary>
        public static class EVENTTYPE
        {
            public static int NULL = 0;
            public static int COMMAND = 1;
            public static int RESTRICTION = 2;
        }

        public TutorialEvent()
        {
            EventType = TutorialEvent.EVENTTYPE.NULL;
            Action = string.Empty;
            TimeToNextEvent = -1f;
            RuntimePlatforms = new List<string>();
            InputMethods = new List<string>();
            joystick = false;
        }

        public int EventType { get; set; }
        public string Action { get; set; }
        public float TimeToNextEvent { get; set; }
        public string Text { get; set; }
        public string TextJoystick { get; set; }
        public List<string> InputMethods { get; set; }
        public bool joystick { get; set; }
        public List<string> RuntimePlatforms { get; set; }
        public string PieceKindString { get; set; }
        public int RotationPlane { get; set; }
        public int Row { get; set; }
        public int Col { get; set; }
        public int Level { get; set; }

        /// <summary>
        /// Trims and upper-cases the input before comparing, so " command " becomes COMMAND. Any
        /// other string, "RESTRICTION" included, gives NULL. A null argument throws.
        /// </summary>
        public void SetEventType(string eventString)
        {
            if (eventString.Trim().ToUpper() == "COMMAND")
            {
                EventType = TutorialEvent.EVENTTYPE.COMMAND;
            }
            else
            {
                EventType = TutorialEvent.EVENTTYPE.NULL;
            }
        }

        /// <summary>
        /// TryParse writes 0 to its out value on failure, so the -1 fallback has to be assigned
        /// again. Parsing follows the current culture's number format.
        /// </summary>
        public void SetTimeToNextEventFromString(string timeToEventStr)
        {
            var tmpTimeToNextEvent = -1f;
            if (!float.TryParse(timeToEventStr, out tmpTimeToNextEvent))
            {
                tmpTimeToNextEvent = -1f;
            }
            TimeToNextEvent = tmpTimeToNextEvent;
        }

        /// <summary>
        /// The fallback is 1, not the 0 that TryParse leaves after a failure. For example, "abc"
        /// gives Row = 1 and "7" gives 7. The Col and Level setters follow the same pattern.
        /// </summary>
        public void SetRowValueFromString(string rowStr)
        {
            var tmpRow = 1;
            if (!int.TryParse(rowStr, out tmpRow))
            {
                tmpRow = 1;
            }
            Row = tmpRow;
        }

        public void SetColValueFromString(string colStr)
        {
            var tmpCol = 1;
            if (!int.TryParse(colStr, out tmpCol))
            {
                tmpCol = 1;
            }
            Col = tmpCol;
        }

        public void SetLevelValueFromString(string levelStr)
        {
            var tmpLevel = 1;
            if (!int.TryParse(levelStr, out tmpLevel))
            {
                tmpLevel = 1;
            }
            Level = tmpLevel;
        }

        /// <summary>
        /// An unparsable string leaves RotationPlane at 0.
        /// </summary>
        public void SetRotationPlaneFromString(string rotationPlaneStr)
        {
            var tmpRotationPlane = 0;
            if (!int.TryParse(rotationPlaneStr, out tmpRotationPlane))
            {
                tmpRotationPlane = 0;
            }
            RotationPlane = tmpRotationPlane;
        }

        /// <summary>
        /// An empty list means the event applies to every platform. Otherwise the name must match
        /// exactly, case included.
        /// </summary>
        public bool isPlatformIncluded(string RuntimePlatform)
        {
            if (RuntimePlatforms.Count == 0)
            {
                return true;
            }
            if (RuntimePlatforms.Contains(RuntimePlatform))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same rule as the platform filter: an empty list accepts every input method.
        /// </summary>
        public bool isInputMethodIncluded(string inputMethod)
        {
            if (InputMethods.Count == 0)
            {
                return true;
            }
            if (InputMethods.Contains(inputMethod))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only COMMAND events can match, and the action names are compared without regard to case.
        /// A null cmdAction throws.
        /// </summary>
        public bool isCommandAction(string cmdAction)
        {
            if (EventType == TutorialEvent.EVENTTYPE.COMMAND
                 && Action.ToLower() == cmdAction.ToLower())
            {
                return true;
            }
            return false;
        }
    }
}
