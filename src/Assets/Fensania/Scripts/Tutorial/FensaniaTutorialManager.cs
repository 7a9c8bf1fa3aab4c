/*
 * Loads a tutorial script from XML into an ordered list of events and plays them back one at a
 * time, paced by per-frame elapsed time. LoadTutorialFromXml builds command, restriction and
 * condition events, and Start rewinds the playback cursor. NextEvent then waits out each event's
 * delay, skips events not meant for the current platform or joystick setup, and updates the shared
 * restriction and condition state. Callers gate player input through IsAllowableCmd, the
 * Restricted* properties and IsCondition, and call SetEventConditionComplete to release a
 * condition wait so playback can continue.
 */
using System;
using System.Collections.Generic;
using System.Xml; //used to load tutorial file

namespace Fensania.Tutorial{
public class TutorialManager 
    {
        private bool HasJoystick;
        private List<TutorialEvent> tutorialEvents = new List<TutorialEvent>();
        private string RuntimePlatform = string.Empty;
        private float timeSinceLastEventSeconds = 0f;
        /// <summary>
        /// Starting at -1 lets the first NextEvent after Start fire at once, because -1 is never
        /// greater than the accumulated non-negative time.
        /// </summary>
        private float timeToNextEventSeconds = -1f;
        /// <summary>
        /// -1 so the first increment in NextEvent lands on index 0.
        /// </summary>
        private int currentEventIndex = -1;
        private bool waitingOnCondition = false;

        /// <summary>
        /// Name and optional value of the condition currently being waited on; an empty value
        /// accepts any value in IsCondition.
        /// </summary>
        private string condition = string.Empty;
        private string conditionvalue = string.Empty;
        // Restriction attributes
        private bool tutorialIsRunning = false;
        /// <summary>
        /// An empty list means no command restriction, so IsAllowableCmd accepts everything.
        /// </summary>
        private List<string> restrictedCommands = new List<string>();
        private int restrictedRow = 0;
        private int restrictedCol = 0;
        private int restrictedLevel = 0;
        /// <summary>
        /// A non-empty value means one piece kind is pinned; see IsPieceKindRestricted.
        /// </summary>
        private string restrictedPieceKindString = string.Empty;
        private int restrictedPieceKindRotationPlane = 0;

        public TutorialManager(string runtimePlatform, bool hasJoystick)
        {
            RuntimePlatform = runtimePlatform;
            HasJoystick = hasJoystick;
        }

        public bool TutorialIsRunning
        {
            get { return tutorialIsRunning; }
        }

        public bool IsWaitingOnCondition
        {
            get { return waitingOnCondition; }
        }

        public string RestrictedPieceKindString
        {
            get { return restrictedPieceKindString; }
        }

        public int RestrictedPieceKindRotationPlane
        {
            get { return restrictedPieceKindRotationPlane; }
        }

        public int RestrictedRow
        {
            get { return restrictedRow; }
        }

        public int RestrictedCol
        {
            get { return restrictedCol; }
        }

        public int RestrictedLevel
        {
            get { return restrictedLevel; }
        }

        /// <summary>
        /// Only the event list and command restrictions are emptied; the piece, row, column and
        /// level restrictions and the playback cursor keep their values.
        /// </summary>
        public void Clear()
        {
            tutorialEvents.Clear();
            restrictedCommands.Clear();
        }

        /// <summary>
        /// Call after loading and before the first NextEvent; only command restrictions are cleared
        /// here, and the other restriction fields are left as they were.
        /// </summary>
        public void Start()
        {
            timeSinceLastEventSeconds = 0f;
            timeToNextEventSeconds = -1;
            currentEventIndex = -1;
            waitingOnCondition = false;
            tutorialIsRunning = true;
            restrictedCommands.Clear();
        }

        public void Stop()
        {
            tutorialIsRunning = false;
        }

        /// <summary>
        /// The name is compared case-insensitively, and a null name is always false. If the stored
        /// value is empty, any value matches; for example, a stored condition "x" with value ""
        /// matches ("X", "7").
        /// </summary>
        public bool IsCondition(string conditionString, string conditionValueString)
        {
            if (conditionString == null) {
                return false;
            }
            if (condition.Equals(conditionString, StringComparison.OrdinalIgnoreCase)) {
                if (conditionvalue == null || conditionvalue == string.Empty || 
                    conditionvalue.Equals(conditionValueString, StringComparison.OrdinalIgnoreCase)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Determine if the command string is allowable in the current game state
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public bool IsAllowableCmd(string cmd)
        {
            // With no restriction, every command is allowed.
            if (restrictedCommands.Count == 0)
            {
                return true;
            }
            else 
            {
                // Otherwise the command must be in the list, using ordinal, case-sensitive string
                // equality.
                return restrictedCommands.Contains(cmd);
            }
        }

        /// <summary>
        /// Determine if the piece kind is restricted to the  one defined
        /// </summary>
        /// <returns></returns>
        public bool IsPieceKindRestricted()
        {
            // we can only have one piece kind restricted at a time
            if(RestrictedPieceKindString.Length>0)
            {
                return true;
            } 
            else {
                return false;
            }
        }

        /// <summary>
        /// After Start with an empty event list this is false until the first NextEvent moves the
        /// index from -1 to 0.
        /// </summary>
        public bool isTutorialComplete()
        {
            if (currentEventIndex >= tutorialEvents.Count)
                return true;
            else
                return false;
        }

        /// <summary>
        /// A condition wait takes precedence and reports false, even though NextEvent is still
        /// holding back events.
        /// </summary>
        public bool isWaitingForNextEvent()
        {
            if (waitingOnCondition)
                return false;
            else if (timeToNextEventSeconds > timeSinceLastEventSeconds)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Returns the next applicable event once its predecessor's delay has elapsed, or null
        /// while delayed, blocked on a condition, or past the end. For example, with a delay of 2
        /// and frames of 0.5, the first three calls accumulate 0.5, 1.0 and 1.5 and return null;
        /// the fourth reaches 2.0, and since 2 &gt; 2 is false it advances.
        /// </summary>
        public TutorialEvent NextEvent(float deltaTime)
        {
            timeSinceLastEventSeconds += deltaTime;
            if (waitingOnCondition)
                return null;
            if (timeToNextEventSeconds > timeSinceLastEventSeconds)
                return null;
            // Past the end, each further call keeps incrementing the index and returns null.
            currentEventIndex++;
            if (currentEventIndex >= tutorialEvents.Count)
                return null;
            TutorialEvent tutorialEvent = tutorialEvents[currentEventIndex];
            // A filtered event is skipped by recursing, which adds deltaTime once more; the time
            // is reset when an event is finally returned. The recursion depth equals the number of
            // consecutive skipped events.
            if (tutorialEvent.isPlatformIncluded(RuntimePlatform) == false)
                return NextEvent(deltaTime);
            // joystick type filtering
            if (tutorialEvent.joystick && HasJoystick == false)
                return NextEvent(deltaTime);
            // The delay is measured from this event, so the next event waits this event's
            // TimeToNextEvent.
            timeSinceLastEventSeconds = 0;
            timeToNextEventSeconds = tutorialEvents[currentEventIndex].TimeToNextEvent;
            // An exact type comparison, so only an exact TutorialEventRestriction replaces every
            // restriction field at once.
            if (tutorialEvent.GetType().Equals(typeof(TutorialEventRestriction)))
            {
                TutorialEventRestriction newRestrictingEvent = (TutorialEventRestriction)tutorialEvent;
                restrictedCommands = newRestrictingEvent.CloneRestrictionList();
                restrictedPieceKindRotationPlane = newRestrictingEvent.RotationPlane;
                restrictedPieceKindString = newRestrictingEvent.PieceKindString;
                restrictedRow = newRestrictingEvent.Row;
                restrictedCol = newRestrictingEvent.Col;
                restrictedLevel = newRestrictingEvent.Level;
            }
    
            // A condition event blocks further events until SetEventConditionComplete is called,
            // even if its own delay is zero.
            if (tutorialEvent.GetType().Equals(typeof(TutorialEventCondition)))
            {
                TutorialEventCondition conditionEvent = (TutorialEventCondition)tutorialEvent;
                waitingOnCondition = true;
                condition = conditionEvent.Action;
                conditionvalue = conditionEvent.ConditionValue;
            }
            return tutorialEvent;
        }

        /// <summary>
        /// Releases the condition wait and leaves "NO_CMD" as the only allowed command until the
        /// next restriction event replaces the list.
        /// </summary>
        public void SetEventConditionComplete()
        {
            waitingOnCondition = false;
            condition = string.Empty;
            conditionvalue = string.Empty;
            // now we are only allowed to use the NO_CMD command to reach a level which staisfied the condition
            restrictedCommands = new List<string>();
            restrictedCommands.Add("NO_CMD");
        }

        /// <summary>
        /// Replaces any previously loaded events. Setting XmlResolver to null stops external
        /// resources referenced by the XML from being resolved. Malformed XML makes LoadXml throw;
        /// otherwise this returns true even if no events were recognised.
        /// </summary>
        public bool LoadTutorialFromXml(string xml)
        {
            Clear();
            XmlDocument xmlDoc = new XmlDocument(); // xmlDoc is the new xml document.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(xml);


            // Matches "event" elements at any depth, in document order, which becomes the playback
            // order.
            XmlNodeList eventNodes = xmlDoc.GetElementsByTagName("event");
            foreach (XmlNode node in eventNodes)
            {
                // Nodes with a missing type attribute, or a type other than the three handled
                // below, are ignored.
                XmlNode eventType = node.Attributes.GetNamedItem("type");
                if (eventType != null)
                {
                    if (eventType.Value == "command")
                    {
                        TutorialEvent tutorialEventCommand = CreateTutorialEventFromNode(node);
                        if (tutorialEventCommand != null)
                            tutorialEvents.Add(tutorialEventCommand);
                    }
                    else if (eventType.Value == "restriction")
                    {
                        TutorialEventRestriction tutorialEventRestriction = CreateTutorialEventRestrictionFromNode(node);
                        if (tutorialEventRestriction != null)
                            tutorialEvents.Add(tutorialEventRestriction);
                    }
                    else if (eventType.Value == "condition")
                    {
                        TutorialEventCondition tutorialEventCondition = CreateTutorialEventConditionFromNode(node);
                        if (tutorialEventCondition != null)
                            tutorialEvents.Add(tutorialEventCondition);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// When cmds is missing, the event inherits the command list of the most recent restriction
        /// already loaded, so its position in the file matters. Otherwise cmds is split on commas
        /// with empty entries dropped; the entries are not trimmed, so "a, b" yields "a" and " b".
        /// </summary>
        private TutorialEventRestriction CreateTutorialEventRestrictionFromNode(XmlNode node)
        {
            TutorialEventRestriction tutorialEvent = new TutorialEventRestriction();
            tutorialEvent.RestrictionList.Clear();
            // The pre-built subtype is passed in so the shared parser fills its base fields and
            // hands the same instance back for the cast.
            tutorialEvent = (TutorialEventRestriction)CreateTutorialEventFromNode(node, tutorialEvent);
            XmlNode restrictedCmdList = node.Attributes.GetNamedItem("cmds");
            if (restrictedCmdList == null)
            {
                // if there is no new restriction defined, use the previous
                TutorialEventRestriction previousRestriction = tutorialEvents.FindLast(e => e is TutorialEventRestriction) as TutorialEventRestriction;
                if (previousRestriction != null)
                    tutorialEvent.RestrictionList.AddRange(previousRestriction.RestrictionList);
                return tutorialEvent;
            }
            string[] commands = restrictedCmdList.Value.Split(new[] { ",", }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < commands.Length; i++)
                tutorialEvent.RestrictionList.Add(commands[i]);
            return tutorialEvent;
        }

        /// <summary>
        /// If conditionvalue is absent, ConditionValue is left as the constructor set it.
        /// </summary>
        private TutorialEventCondition CreateTutorialEventConditionFromNode(XmlNode node)
        {
            TutorialEventCondition tutorialEvent = new TutorialEventCondition();
            tutorialEvent = (TutorialEventCondition)CreateTutorialEventFromNode(node, tutorialEvent);
            XmlNode conditionNode = node.Attributes.GetNamedItem("conditionvalue");
            if (conditionNode == null)
                return tutorialEvent;
            tutorialEvent.ConditionValue = conditionNode.Value;

            if (tutorialEvent.ConditionValue == null)
                tutorialEvent.ConditionValue = string.Empty;
            return tutorialEvent;
        }

        private TutorialEvent CreateTutorialEventFromNode(XmlNode node)
        {
            return CreateTutorialEventFromNode(node, null);
        }

        /// <summary>
        /// Fills the given event, or a new base TutorialEvent when none is given, from the node's
        /// attributes. Attributes that are absent leave their fields untouched.
        /// </summary>
        private TutorialEvent CreateTutorialEventFromNode(XmlNode node, TutorialEvent tutorialEvent)
        {
            // For a node that is not named "event", the argument comes back unchanged, which is
            // null for the one-argument overload.
            if (node.Name != "event")
                return tutorialEvent;
            TutorialEvent newTutorialEvent = tutorialEvent;
            if (newTutorialEvent == null)
                newTutorialEvent = new TutorialEvent();
            XmlNode eventType = node.Attributes.GetNamedItem("type");
            if (eventType != null)
                newTutorialEvent.SetEventType(eventType.Value);
            XmlNode attrNode = node.Attributes.GetNamedItem("action");
            if (attrNode != null)
                newTutorialEvent.Action = attrNode.Value;
            attrNode = node.Attributes.GetNamedItem("timeToNextEventSeconds");
            if (attrNode != null)
                newTutorialEvent.SetTimeToNextEventFromString(attrNode.Value);
            attrNode = node.Attributes.GetNamedItem("text");
            if (attrNode != null)                
                newTutorialEvent.Text = attrNode.Value;   
            attrNode = node.Attributes.GetNamedItem("textJoystick");
            if (attrNode != null)
                newTutorialEvent.TextJoystick = attrNode.Value;
            attrNode = node.Attributes.GetNamedItem("Platform");
            if (attrNode != null)
            {
                // The platform list is comma-separated, with empty entries dropped and whitespace
                // trimmed, so "A, B" yields "A" and "B".
                string[] platformSplit = attrNode.Value.Split(new[] { ",", }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < platformSplit.Length; i++)
                {
                    platformSplit[i] = platformSplit[i].Trim();
                    newTutorialEvent.RuntimePlatforms.Add(platformSplit[i]);
                }
            }

            attrNode = node.Attributes.GetNamedItem("joystick");
            if (attrNode != null)
            {
                // Only a case-insensitive "TRUE" sets the flag; any other value clears it.
                if (attrNode.Value.Equals("TRUE", StringComparison.OrdinalIgnoreCase))
                {
                    newTutorialEvent.joystick = true;
                }
                else
                {
                    newTutorialEvent.joystick = false;
                }
            }
            attrNode = node.Attributes.GetNamedItem("InputMethod");
            if (attrNode != null)
            {
                // Parsed the same way as Platform: comma-separated, empty entries dropped, entries
                // trimmed.
                string[] inputTypes = attrNode.Value.Split(new[] { ",", }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < inputTypes.Length; i++)
                {
                    inputTypes[i] = inputTypes[i].Trim();
                    newTutorialEvent.InputMethods.Add(inputTypes[i]);
                }
            }

            attrNode = node.Attributes.GetNamedItem("piecekind");
            if (attrNode != null)
                newTutorialEvent.PieceKindString = attrNode.Value;
            attrNode = node.Attributes.GetNamedItem("rotationplane");
            if(attrNode != null)
                newTutorialEvent.SetRotationPlaneFromString(attrNode.Value);
            attrNode = node.Attributes.GetNamedItem("row");
            if (attrNode != null)
                newTutorialEvent.SetRowValueFromString(attrNode.Value);
            attrNode = node.Attributes.GetNamedItem("col");
            if (attrNode != null)
                newTutorialEvent.SetColValueFromString(attrNode.Value);
            attrNode = node.Attributes.GetNamedItem("level");
            if (attrNode != null)
                newTutorialEvent.SetLevelValueFromString(attrNode.Value);
            return newTutorialEvent;
        }
    }
}
