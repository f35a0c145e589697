/*
 * Fades a black image between transparent and opaque. FadeIn goes to alpha 0 and FadeOut goes to
 * alpha 1. Each returns a promise that resolves when its tween completes, and the instant versions
 * set the color directly. The last Fade to run Awake is stored in Instance. StartFaded makes the
 * image begin opaque.
 */
using UnityEngine;
using FullInspector;
using UnityEngine.UI;
using cydarel.Tweening;
using cydarel.Promises;

namespace Crossing.Interface
{
	public class Fade : BaseBehavior
	{
		public static Fade Instance;
		[InspectorCategory("Setup")]
		public bool StartFaded;
		[InspectorCategory("Setup")]
		public float FadeOutDuration;
		[InspectorCategory("Setup")]
		public float FadeInDuration;
		[InspectorCategory("Setup")]
		public GoEaseType FadeEase;

		private Image fadeImage;

		protected override void Awake ()
		{
			base.Awake ();
			Instance = this;

			fadeImage = GetComponent<Image> ();
		}

		private void Start ()
		{
			if (StartFaded) {
				FadeOutInstant ();
			}
		}

		public Promise FadeIn ()
		{
			Deferred d = new Deferred ();
			// This rule is set on the static Go class, so it also applies to every tween added
			// later.
			Go.duplicatePropertyRule = GoDuplicatePropertyRuleType.RemoveRunningProperty;
			GoTweenConfig c = new GoTweenConfig ();
			c.colorProp ("color", new Color (0, 0, 0, 0));
			// Time-scale independent, so fades still run while the game is paused with a time
			// scale of 0.
			c.propertyUpdateType = GoUpdateType.TimeScaleIndependentUpdate;
			c.easeType = FadeEase;
			GoTween gt = new GoTween (fadeImage, FadeInDuration, c);
			
			gt.setOnCompleteHandler (t => {
				d.Resolve ();
			});
			Go.addTween (gt);
			return d.Promise;
		}
	
		public void FadeInInstant ()
		{
			fadeImage.color = new Color (0, 0, 0, 0);
		}

		public Promise FadeOut ()
		{
			Deferred d = new Deferred ();
			Go.duplicatePropertyRule = GoDuplicatePropertyRuleType.RemoveRunningProperty;
			GoTweenConfig c = new GoTweenConfig ();
			c.colorProp ("color", new Color (0, 0, 0, 1));
			c.propertyUpdateType = GoUpdateType.TimeScaleIndependentUpdate;
			c.easeType = FadeEase;
			GoTween gt = new GoTween (fadeImage, FadeOutDuration, c);
			
			gt.setOnCompleteHandler (t => {
				d.Resolve ();
			});
			Go.addTween (gt);
			return d.Promise;
		}

		public void FadeOutInstant ()
		{
			fadeImage.color = new Color (0, 0, 0, 1);
		}
	}
}
