/*
 * Shows a speech bubble on the interface that follows either a world transform or a fixed world
 * point. Initialize sets the text and colours, scales the bubble in from zero and schedules a fade
 * whose completion returns the object to EffectInterface's dialog pool. Update projects the
 * tracked point into interface coordinates each frame and eases the bubble toward it. Initialize
 * must run after Awake, because it uses the components Awake collects.
 */
using System;
using UnityEngine;
using cydarel.Tweening;
using UI = UnityEngine.UI;

namespace Crossing.Effects
{
	public class DialogEffect : MonoBehaviour
	{
		public float Duration = 1.5f;
		public float Interpolation;
		public float FadeOutDuration = 0.3f;
		public float ScaleInDuration = 0.5f;

		public Transform TargetTransform;
		public Vector3 TargetPosition;
		public Vector3 TargetPositionOffset;
		public Vector2 Offset;
		/// <summary>
		/// Count of characters after which the next space becomes a line break, so words are never
		/// split.
		/// </summary>
		public int MaxCharactersInLine;

		[Header("Tweens")]
		public Color StartingImageColor;
		public Color StartingTextColor;

		private Vector2 desiredPosition;
		private RectTransform rectTransform;
		private CanvasRenderer canvasRenderer;
		private UI.Image image;
		private UI.Text text;
		private float time;

		protected void Awake()
		{
			rectTransform = GetComponent<RectTransform>();
			text = GetComponentInChildren<UI.Text>();
			image = GetComponentInChildren<UI.Image>();
			canvasRenderer = GetComponentInChildren<CanvasRenderer>();
		}

		public void Initialize(Transform target, string line, Color color, float duration = 0.0f)
		{
			TargetTransform = target;
			// Starting from the current spot means the bubble stays put until a projection
			// succeeds.
			desiredPosition = rectTransform.localPosition;
			rectTransform.localScale = Vector3.zero;
			text.text = string.Empty;

			var count = 0;
			for (var i = 0; i < line.Length; i++)
			{
				count++;

				var s = line[i].ToString();
				// With MaxCharactersInLine 5, "hello big world" breaks at the first space (count
				// 6). After the count resets, it does not break at the second space (count 4),
				// which gives "hello" and "big world" on two lines.
				if (count > MaxCharactersInLine && line[i] == ' ')
				{
					s = Environment.NewLine;
					count = 0;
				}

				text.text += s;
			}

			time = 0.0f;
			text.color = StartingTextColor;
			image.color = color;
			// The last fade left the reused renderer transparent.
			canvasRenderer.SetColor(Color.white);

			// A duration of zero or less falls back to Duration as the delay before fading.
			var delay = duration;
			if (delay <= 0.0f)
			{
				delay = Duration;
			}

			var colorChangeConfig = new GoTweenConfig();
			colorChangeConfig.addTweenProperty(new CanvasRendererColorProperty(new Color(color.r, color.g, color.b, 0.0f)));
			// The fade starts after delay seconds and lasts FadeOutDuration. Its completion returns
			// the object to the pool.
			colorChangeConfig.delay = delay;
			colorChangeConfig.easeType = GoEaseType.CubicIn;
			var colorChangeTween = new GoTween(canvasRenderer, FadeOutDuration, colorChangeConfig, delegate (AbstractGoTween t)
			{
				EffectInterface.Instance.DialogPool.FastDestroy(gameObject);
			});
			colorChangeTween.autoRemoveOnComplete = true;
			Go.addTween(colorChangeTween);

			var scaleConfig = new GoTweenConfig();
			scaleConfig.addTweenProperty(new ScaleTweenProperty(Vector3.one));
			// BackOut overshoots past full size before settling; the position overload uses
			// BackIn, which pulls back at the start instead.
			scaleConfig.easeType = GoEaseType.BackOut;
			var scaleTween = new GoTween(rectTransform, ScaleInDuration, scaleConfig);
			scaleTween.autoRemoveOnComplete = true;
			Go.addTween(scaleTween);

			// As the first sibling, the bubble is drawn before the others, so a newer bubble
			// appears beneath older ones.
			transform.SetAsFirstSibling();
		}

		public void Initialize(Vector3 position, string line, Color color, float duration = 0.0f)
		{
			TargetPosition = position;
			desiredPosition = rectTransform.localPosition;
			rectTransform.localScale = Vector3.zero;
			// This overload sets the text without wrapping and leaves TargetTransform unchanged;
			// Update follows TargetTransform whenever one is set.
			text.text = line;
			time = 0.0f;
			text.color = StartingTextColor;
			image.color = color;
			// The last fade left the reused renderer transparent.
			canvasRenderer.SetColor(Color.white);

			var delay = duration;
			if (delay <= 0.0f)
			{
				delay = Duration;
			}

			var colorChangeConfig = new GoTweenConfig();
			colorChangeConfig.addTweenProperty(new CanvasRendererColorProperty(new Color(color.r, color.g, color.b, 0.0f)));
			colorChangeConfig.delay = delay;
			colorChangeConfig.easeType = GoEaseType.CubicIn;
			var colorChangeTween = new GoTween(canvasRenderer, FadeOutDuration, colorChangeConfig, delegate (AbstractGoTween t)
			{
				EffectInterface.Instance.DialogPool.FastDestroy(gameObject);
			});
			colorChangeTween.autoRemoveOnComplete = true;
			Go.addTween(colorChangeTween);

			var scaleConfig = new GoTweenConfig();
			scaleConfig.addTweenProperty(new ScaleTweenProperty(Vector3.one));
			scaleConfig.easeType = GoEaseType.BackIn;
			var scaleTween = new GoTween(rectTransform, ScaleInDuration, scaleConfig);
			scaleTween.autoRemoveOnComplete = true;
			Go.addTween(scaleTween);

			transform.SetAsFirstSibling();
		}

		void Update()
		{
			time += Time.deltaTime;

			if (TargetTransform)
			{
				// A tracked transform overrides TargetPosition every frame, with
				// TargetPositionOffset added.
				TargetPosition = TargetTransform.position + TargetPositionOffset;
			}

			var result = EffectInterface.Instance.WorldToInterfacePosition(TargetPosition);
			// A null projection keeps the previous desired position.
			if (result != null)
			{
				desiredPosition = result.Value + Offset;
			}
			// The factor is a rate times unscaled frame time: Interpolation 10 at 60 frames per
			// second moves about 17% of the gap per frame. Unscaled time keeps bubbles following
			// during slow motion.
			rectTransform.localPosition = Vector3.Lerp(rectTransform.localPosition, desiredPosition, Interpolation * Time.unscaledDeltaTime);
		}

	}

}
