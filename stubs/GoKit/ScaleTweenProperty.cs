// Stand-in for GoKit's ScaleTweenProperty: animates a Transform's localScale.
using UnityEngine;

public class ScaleTweenProperty : AbstractTweenProperty
{
    private readonly Vector3 endValueSetting;
    private Transform target;
    private Vector3 startValue;
    private Vector3 diffValue;

    public ScaleTweenProperty(Vector3 endValue, bool isRelative = false) : base(isRelative)
    {
        endValueSetting = endValue;
    }

    public override bool validateTarget(object target)
    {
        return target is Transform;
    }

    public override void prepareForUse()
    {
        target = (Transform)_ownerTween.target;
        startValue = target.localScale;
        // Ignores from tweens; GoKit swaps start and end when the owner tween is one.
        diffValue = _isRelative ? endValueSetting : endValueSetting - startValue;
    }

    public override void tick(float totalElapsedTime)
    {
        target.localScale = startValue + diffValue * easedTime(totalElapsedTime);
    }
}
