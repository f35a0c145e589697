// Stand-in for the maker's cydarel.Tweening.GoTweenSetup: an inspector-set description of one
// GoKit animation (which property, end value, delay, duration, ease, loops) that builds a GoTween
// for each of its targets, or for a target given by the caller.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace cydarel.Tweening
{
    [Serializable]
    public class GoTweenSetup
    {
        /// <summary>
        /// What the tween animates.
        /// </summary>
        public enum TweenProperty
        {
            /// <summary>RectTransform.anchoredPosition towards (Value.x, Value.y).</summary>
            AnchoredPosition,
            /// <summary>Transform.localScale towards Value.</summary>
            LocalScale
        }

        /// <summary>
        /// Objects animated by CreateTweens().
        /// </summary>
        public List<Transform> Targets = new List<Transform>();

        public TweenProperty Property = TweenProperty.AnchoredPosition;
        public Vector3 Value;
        public Color Color = new Color(1f, 1f, 1f, 1f);

        /// <summary>
        /// Value and Color are added to the start value instead of replacing it.
        /// </summary>
        public bool Relative;

        public float Delay;
        public float Duration = 0.3f;
        public GoEaseType EaseType = GoEaseType.Linear;
        public int Iterations = 1;
        public GoLoopType LoopType = GoLoopType.RestartFromBeginning;

        /// <summary>
        /// Update type of the created tweens when they run on their own (a flow uses its own).
        /// </summary>
        public GoUpdateType UpdateType = GoUpdateType.Update;

        /// <summary>
        /// One tween per entry of Targets (not yet added to Go).
        /// </summary>
        public List<GoTween> CreateTweens()
        {
            List<GoTween> tweens = new List<GoTween>();
            foreach (Transform target in Targets)
            {
                tweens.AddRange(CreateTweens(target));
            }
            return tweens;
        }

        /// <summary>
        /// The tween of this setup for the given target (not yet added to Go); empty when the
        /// target lacks the animated component.
        /// </summary>
        public List<GoTween> CreateTweens(Transform target)
        {
            List<GoTween> tweens = new List<GoTween>();
            if (target == null)
            {
                return tweens;
            }

            Component tweenTarget;
            AbstractTweenProperty property;
            switch (Property)
            {
                case TweenProperty.AnchoredPosition:
                    tweenTarget = target is RectTransform ? target : target.GetComponent<RectTransform>();
                    property = new AnchoredPositionTweenProperty(new Vector2(Value.x, Value.y), Relative);
                    break;
                case TweenProperty.LocalScale:
                    tweenTarget = target;
                    property = new ScaleTweenProperty(Value, Relative);
                    break;
                default:
                    tweenTarget = target.GetComponent<CanvasRenderer>();
                    property = new CanvasRendererColorProperty(Color, Relative);
                    break;
            }
            if (tweenTarget == null)
            {
                Debug.LogWarning("GoTweenSetup: " + target.name + " has nothing to animate for " + Property);
                return tweens;
            }

            GoTweenConfig config = new GoTweenConfig();
            config.addTweenProperty(property);
            config.setDelay(Delay);
            config.setEaseType(EaseType);
            config.setIterations(Iterations, LoopType);
            config.setUpdateType(UpdateType);
            tweens.Add(new GoTween(tweenTarget, Duration, config));
            return tweens;
        }
    }
}
