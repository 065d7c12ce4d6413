// Stand-in for TextFx: the animated-text component, with no rendering; it keeps the animation last played.
namespace TextFx
{
    public class TextFxUGUI : UnityEngine.MonoBehaviour
    {
        public TextFxAnimationManager AnimationManager = new TextFxAnimationManager();
    }

    public class TextFxAnimationManager
    {
        internal int playing = -1;
        public void PlayAnimation(int animationIndex, int startDelay) => playing = animationIndex;
    }
}
