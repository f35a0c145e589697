// Stand-in for GoKit's Go: the tween manager. A hidden MonoBehaviour, created on first use and
// kept across scene loads, advances every added tween each frame (scaled time in Update,
// LateUpdate or FixedUpdate, or unscaled time) and drops tweens that completed or whose target
// was destroyed.
using System.Collections.Generic;
using UnityEngine;

public class Go : MonoBehaviour
{
    public static GoEaseType defaultEaseType = GoEaseType.Linear;
    public static GoLoopType defaultLoopType = GoLoopType.RestartFromBeginning;
    public static GoUpdateType defaultUpdateType = GoUpdateType.Update;

    /// <summary>
    /// Applied by addTween when a new tween animates a property a running tween of the same
    /// target already animates.
    /// </summary>
    public static GoDuplicatePropertyRuleType duplicatePropertyRule = GoDuplicatePropertyRuleType.None;

    private static Go instance;
    private static readonly List<AbstractGoTween> tweens = new List<AbstractGoTween>();

    private static void EnsureInstance()
    {
        if (instance == null)
        {
            GameObject host = new GameObject("GoKit");
            host.hideFlags = HideFlags.HideInHierarchy;
            DontDestroyOnLoad(host);
            instance = host.AddComponent<Go>();
        }
    }

    /// <summary>
    /// Starts advancing the tween each frame (paused tweens wait for play()).
    /// </summary>
    public static void addTween(AbstractGoTween tween)
    {
        if (tween == null || tweens.Contains(tween))
        {
            return;
        }
        EnsureInstance();
        GoTween newTween = tween as GoTween;
        if (newTween != null && duplicatePropertyRule != GoDuplicatePropertyRuleType.None)
        {
            ApplyDuplicateRule(newTween);
        }
        tweens.Add(tween);
    }

    /// <summary>
    /// Stops advancing the tween; true if it was added.
    /// </summary>
    public static bool removeTween(AbstractGoTween tween)
    {
        return tweens.Remove(tween);
    }

    private static void ApplyDuplicateRule(GoTween newTween)
    {
        foreach (AbstractGoTween running in tweens)
        {
            GoTween other = running as GoTween;
            if (other == null || !ReferenceEquals(other.target, newTween.target) || other.isComplete)
            {
                continue;
            }
            foreach (AbstractTweenProperty property in newTween.allTweenProperties())
            {
                if (!other.containsTweenProperty(property))
                {
                    continue;
                }
                if (duplicatePropertyRule == GoDuplicatePropertyRuleType.DontAddCurrentProperty)
                {
                    newTween.removeTweenProperty(property);
                }
                else
                {
                    other.removeTweenProperty(property);
                }
            }
        }
    }

    private static void Tick(GoUpdateType type, float deltaTime)
    {
        foreach (AbstractGoTween tween in tweens.ToArray())
        {
            if (tween.updateType != type || !tweens.Contains(tween))
            {
                continue;
            }
            if (tween.state == GoTweenState.Destroyed || !tween.isValid())
            {
                tweens.Remove(tween);
                continue;
            }
            if (tween.update(deltaTime) && tween.autoRemoveOnComplete)
            {
                tweens.Remove(tween);
            }
        }
    }

    private void Update()
    {
        Tick(GoUpdateType.Update, Time.deltaTime);
        Tick(GoUpdateType.TimeScaleIndependentUpdate, Time.unscaledDeltaTime);
    }

    private void LateUpdate()
    {
        Tick(GoUpdateType.LateUpdate, Time.deltaTime);
    }

    private void FixedUpdate()
    {
        Tick(GoUpdateType.FixedUpdate, Time.fixedDeltaTime);
    }
}
