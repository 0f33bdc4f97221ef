using UnityEngine;

public static class AnimationHelper
{
    /// <summary>
    /// Plays the first clip state the legacy Animation holds, with the given wrap mode and speed,
    /// and returns that state; null when the Animation has no states.
    /// </summary>
    public static AnimationState PlayFirstAvailableAnimation(Animation animation, WrapMode wrapMode, float speed)
    {
        foreach (AnimationState state in animation)
        {
            state.wrapMode = wrapMode;
            state.speed = speed;
            animation.Play(state.name);
            return state;
        }
        return null;
    }
}
