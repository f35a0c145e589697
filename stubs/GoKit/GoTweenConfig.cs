// Stand-in for GoKit's GoTweenConfig: a fluent description of a tween (its properties, delay,
// iterations, ease and update type) that a GoTween is built from.
using System.Collections.Generic;
using UnityEngine;

public class GoTweenConfig
{
    private readonly List<AbstractTweenProperty> properties = new List<AbstractTweenProperty>();

    public float delay;
    public int iterations = 1;
    public GoLoopType loopType = Go.defaultLoopType;
    public GoEaseType easeType = Go.defaultEaseType;
    public GoUpdateType propertyUpdateType = Go.defaultUpdateType;

    public List<AbstractTweenProperty> tweenProperties
    {
        get { return properties; }
    }

    public GoTweenConfig addTweenProperty(AbstractTweenProperty tweenProp)
    {
        properties.Add(tweenProp);
        return this;
    }

    /// <summary>
    /// Animates a Color field or property of the target, found by name.
    /// </summary>
    public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false)
    {
        return addTweenProperty(new ColorTweenProperty(propertyName, endValue, isRelative));
    }

    public GoTweenConfig setDelay(float seconds)
    {
        delay = seconds;
        return this;
    }

    public GoTweenConfig setIterations(int iterations, GoLoopType loopType)
    {
        this.iterations = iterations;
        this.loopType = loopType;
        return this;
    }

    public GoTweenConfig setEaseType(GoEaseType easeType)
    {
        this.easeType = easeType;
        return this;
    }

    public GoTweenConfig setUpdateType(GoUpdateType setUpdateType)
    {
        propertyUpdateType = setUpdateType;
        return this;
    }
}
