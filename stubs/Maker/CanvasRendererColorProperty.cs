// Stand-in for the maker's cydarel.Tweening.CanvasRendererColorProperty: a GoKit tween property
// that animates a CanvasRenderer's colour (GetColor/SetColor).
using UnityEngine;

namespace cydarel.Tweening
{
    public class CanvasRendererColorProperty : AbstractTweenProperty
    {
        private readonly Color endValueSetting;
        private CanvasRenderer target;
        private Color startValue;
        private Color endValue;

        public CanvasRendererColorProperty(Color endValue, bool isRelative = false) : base(isRelative)
        {
            endValueSetting = endValue;
        }

        public override bool validateTarget(object target)
        {
            return target is CanvasRenderer;
        }

        public override void prepareForUse()
        {
            target = (CanvasRenderer)_ownerTween.target;
            startValue = target.GetColor();
            endValue = _isRelative
                ? new Color(startValue.r + endValueSetting.r, startValue.g + endValueSetting.g, startValue.b + endValueSetting.b, startValue.a + endValueSetting.a)
                : endValueSetting;
        }

        public override void tick(float totalElapsedTime)
        {
            float t = easedTime(totalElapsedTime);
            target.SetColor(new Color(
                startValue.r + (endValue.r - startValue.r) * t,
                startValue.g + (endValue.g - startValue.g) * t,
                startValue.b + (endValue.b - startValue.b) * t,
                startValue.a + (endValue.a - startValue.a) * t));
        }
    }
}
