// Stand-in for GoKit's GoTweenFlow and GoTweenCollectionConfig: a timeline that runs tweens
// inserted at given start times, so they overlap; it completes when the last one has finished.
using System;
using System.Collections.Generic;

/// <summary>
/// Settings for a flow.
/// </summary>
public class GoTweenCollectionConfig
{
    public GoUpdateType propertyUpdateType = Go.defaultUpdateType;

    public GoTweenCollectionConfig setUpdateType(GoUpdateType setUpdateType)
    {
        propertyUpdateType = setUpdateType;
        return this;
    }
}

/// <summary>
/// A flow starts paused: add it with Go.addTween and call play().
/// </summary>
public class GoTweenFlow : AbstractGoTween
{
    private class FlowItem
    {
        public float startTime;
        public AbstractGoTween tween;
    }

    private readonly List<FlowItem> items = new List<FlowItem>();

    public GoTweenFlow() : this(new GoTweenCollectionConfig())
    {
    }

    public GoTweenFlow(GoTweenCollectionConfig config)
    {
        updateType = config.propertyUpdateType;
        state = GoTweenState.Paused;
        setTotalDuration();
    }

    /// <summary>
    /// Adds a tween that starts startTime seconds into the flow. The flow drives it from then on
    /// (its own delay is not applied again), so it is taken out of Go's own list.
    /// </summary>
    public GoTweenFlow insert(float startTime, AbstractGoTween tween)
    {
        Go.removeTween(tween);
        items.Add(new FlowItem { startTime = startTime, tween = tween });
        duration = Math.Max(duration, startTime + tween.totalDuration);
        setTotalDuration();
        return this;
    }

    protected override void tickTo(float iterationTime)
    {
        foreach (FlowItem item in items.ToArray())
        {
            AbstractGoTween tween = item.tween;
            if (tween.isComplete || tween.state == GoTweenState.Destroyed || !tween.isValid())
            {
                continue;
            }
            float local = iterationTime - item.startTime;
            if (local >= 0f)
            {
                tween.goTo(local);
            }
        }
    }
}
