/*
 * Enum naming the two animation states: idle and walking.
 */
namespace LD20_Game
{
    public enum AnimationStates
    {
        Idle,
        Walking,
    }
}
