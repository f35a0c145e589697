/*
 * Sets a 30 fps target and shows the last frame's rate in a child Text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Crossing.Interface
{
	public class FrameTimeText : MonoBehaviour
	{
		private Text text;

		private void Awake ()
		{
			text = GetComponentInChildren<Text> ();
			Application.targetFrameRate = 30;
		}

		private void Start ()
		{
		}

		private void Update ()
		{
			// This is the rate for a single frame. A 0.04 s delta shows "25.0".
			float fps = 1 / Time.deltaTime;
			text.text = fps.ToString ("#0.0");
		}
	}
}
