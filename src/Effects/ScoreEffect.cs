/*
 * Floating score text pooled by EffectInterface: it follows a fixed world point on the interface
 * and fades out after a delay. Initialize sets the text and starts a tween that, once finished,
 * returns the object to EffectInterface's ScorePool.
 */
using cydarel.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Crossing.Effects
{
    public class ScoreEffect : MonoBehaviour
    {
        [Header("Setup")]
        public float Duration = 1.5f;
        public float FadeOutDuration = 0.3f;

        public Vector2 Offset = new Vector2(0, 0);
        public float Interpolation;

        [Header("Tweens")]
        public Color StartingTextColor;

        private Vector3 targetPosition;
        private Text text;
        private CanvasRenderer canvasRenderer;
        private Vector2 desiredPosition;
        private RectTransform rectTransform;


        protected void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
            canvasRenderer = GetComponent<CanvasRenderer>();            
            text = GetComponentInChildren<Text>();
        }

        public void Initialize(Vector3 targetPosition, string line)
        {
            this.targetPosition = targetPosition;
            desiredPosition = rectTransform.localPosition;
            text.text = line;            
            text.color = StartingTextColor;
            // The last fade left the reused renderer transparent.
            canvasRenderer.SetColor(Color.white);

            var properties = new GoTweenConfig();
            // Fades to the starting color with alpha 0, starting after Duration seconds and
            // lasting FadeOutDuration with cubic-in easing, e.g. fully visible for 1.5 s then
            // fading over 0.3 s.
            properties.addTweenProperty(new CanvasRendererColorProperty(new Color(StartingTextColor.r, StartingTextColor.g, StartingTextColor.b, 0), false));
            properties.delay = Duration;
            properties.easeType = GoEaseType.CubicIn;
             
            var tween = new GoTween(canvasRenderer, FadeOutDuration, properties, t =>
            {
                EffectInterface.Instance.ScorePool.FastDestroy(gameObject);
            });
            tween.autoRemoveOnComplete = true;
            Go.addTween(tween);
        }

        // Update is called once per frame
        void Update()
        {
            var interfacePosition = EffectInterface.Instance.WorldToInterfacePosition(targetPosition);
            if (interfacePosition != null)
            {
                // Keeps the last desired position while the point is behind the camera or can't be
                // mapped.
                desiredPosition = interfacePosition.Value + Offset;
            }
            // Eases toward the target by Interpolation times frame time per frame; a factor of 1
            // or more jumps straight there because Lerp clamps it.
            rectTransform.localPosition = Vector3.Lerp(rectTransform.localPosition, desiredPosition, Interpolation*Time.deltaTime);
        }
    }
}
