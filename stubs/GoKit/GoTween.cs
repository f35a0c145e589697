// Stand-in for GoKit's GoTween: animates the properties of one target object from their values
// when it starts to the configured end values, over a duration with an ease curve.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoTween : AbstractGoTween
{
    private readonly List<AbstractTweenProperty> tweenProperties = new List<AbstractTweenProperty>();

    /// <summary>
    /// The object whose properties are animated.
    /// </summary>
    public object target { get; private set; }

    public GoEaseType easeType { get; set; }

    public GoTween(object target, float duration, GoTweenConfig config, Action<AbstractGoTween> onComplete = null)
    {
        this.target = target;
        this.duration = duration;
        delay = config.delay;
        iterations = config.iterations;
        loopType = config.loopType;
        easeType = config.easeType;
        updateType = config.propertyUpdateType;
        state = GoTweenState.Running;
        setTotalDuration();
        if (onComplete != null)
        {
            setOnCompleteHandler(onComplete);
        }

        foreach (AbstractTweenProperty configured in config.tweenProperties)
        {
            AbstractTweenProperty property = configured.isInitialized ? configured.clone() : configured;
            if (!property.validateTarget(target))
            {
                Debug.LogWarning("GoTween: " + property.GetType().Name + " cannot animate " + (target == null ? "null" : target.GetType().Name));
                continue;
            }
            property.init(this);
            tweenProperties.Add(property);
        }
    }

    /// <summary>
    /// The properties this tween animates.
    /// </summary>
    public List<AbstractTweenProperty> allTweenProperties()
    {
        return new List<AbstractTweenProperty>(tweenProperties);
    }

    public bool containsTweenProperty(AbstractTweenProperty property)
    {
        return tweenProperties.Contains(property);
    }

    /// <summary>
    /// Stops animating the property equal to the given one (same kind and member).
    /// </summary>
    public void removeTweenProperty(AbstractTweenProperty property)
    {
        tweenProperties.Remove(property);
    }

    /// <summary>
    /// Eased progress (0..1, Back curves overshoot) at the given time within an iteration.
    /// </summary>
    public float easedProgress(float iterationTime)
    {
        float t = duration > 0f ? iterationTime / duration : 1f;
        return GoEase.Evaluate(easeType, t);
    }

    public override bool isValid()
    {
        UnityEngine.Object unityTarget = target as UnityEngine.Object;
        if (!ReferenceEquals(unityTarget, null))
        {
            return unityTarget != null;
        }
        return target != null;
    }

    protected override void onBegin()
    {
        foreach (AbstractTweenProperty property in tweenProperties)
        {
            property.prepareForUse();
        }
    }

    protected override void tickTo(float iterationTime)
    {
        if (!isValid())
        {
            return;
        }
        foreach (AbstractTweenProperty property in tweenProperties.ToArray())
        {
            property.tick(iterationTime);
        }
    }
}
