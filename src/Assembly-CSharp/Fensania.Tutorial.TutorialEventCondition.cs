/*
 * A tutorial event that also holds a condition value string.
 */
namespace Fensania.Tutorial
{
    public class TutorialEventCondition : TutorialEvent
    {
        public TutorialEventCondition()
            : base()
        {
        }

        public string ConditionValue { get; set; }
    }
}
