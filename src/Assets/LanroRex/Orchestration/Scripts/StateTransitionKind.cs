/*
 * Lists the two state transition kinds, begin and end, numbered zero and one.
 */
namespace LanroRex.Orchestration
{
    public enum StateTransitionKind
    {
        Begin = 0,
        End = 1
    }
}
