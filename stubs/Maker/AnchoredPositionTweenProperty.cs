// Stand-in for the maker's cydarel.Tweening.AnchoredPositionTweenProperty: a GoKit tween
// property that animates a RectTransform's anchoredPosition.
using UnityEngine;

namespace cydarel.Tweening
{
    public class AnchoredPositionTweenProperty : AbstractTweenProperty
    {
        private readonly Vector2 endValueSetting;
        private RectTransform target;
        private Vector2 startValue;
        private Vector2 diffValue;

        public AnchoredPositionTweenProperty(Vector2 endValue, bool isRelative = false) : base(isRelative)
        {
            endValueSetting = endValue;
        }

        public override bool validateTarget(object target)
        {
            return target is RectTransform;
        }

        public override void prepareForUse()
        {
            target = (RectTransform)_ownerTween.target;
            startValue = target.anchoredPosition;
            diffValue = _isRelative ? endValueSetting : endValueSetting - startValue;
        }

        public override void tick(float totalElapsedTime)
        {
            target.anchoredPosition = startValue + diffValue * easedTime(totalElapsedTime);
        }
    }
}
