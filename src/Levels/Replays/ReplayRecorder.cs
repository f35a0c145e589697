/*
 * Editor-only recorder that samples directional input every frame and keeps a snapshot only when
 * it differs from the last one. When a level unloads, it writes the list as JSON. The filename
 * comes from the scene name and UTC ticks when a level loads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Crossing.Interface;
using FullInspector;
using Newtonsoft.Json;
using UnityEngine;

namespace Crossing.Levels.Replays
{
	public class ReplayRecorder : BaseBehavior
	{
		List<InputSnapshot> snapshots = new List<InputSnapshot>();

		string filename;

		protected override void Awake()
		{
			base.Awake();
			if (!Application.isEditor) 
			{
				// Outside the editor, the component removes itself before subscribing to anything.
				Destroy(this);
				return;
			}
			LevelParent.Instance.OnLoadLevel.AddListener(level => 
				{
					this.filename = level.Info.Instance.SceneName + "_" + System.DateTime.UtcNow.Ticks;
				}, true);
			LevelParent.Instance.OnUnloadLevel.AddListener(this.Save);
		}

		void LateUpdate()
		{
			InputSnapshot snapshot;
			// Keyboard keys and on-screen control buttons count alike.
			snapshot.Up = Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow) || ControlButton.Gas;
			snapshot.Down = Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow) || ControlButton.Brake;
			snapshot.Left = Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow) || ControlButton.SteeringLeft;
			snapshot.Right = Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow) || ControlButton.SteeringRight;
			snapshot.Time = Time.timeSinceLevelLoad;
			
			if (this.snapshots.Count == 0) 
			{
				this.snapshots.Add(snapshot);
			}
			else 
			{
				var previous = this.snapshots[this.snapshots.Count-1];
				if (!snapshot.Equals(previous)) 
				{
					this.snapshots.Add(snapshot);
				}
			}
		}

		void Save()
		{
			if (this.snapshots.Count > 0 && !string.IsNullOrEmpty(this.filename)) 
			{
				var path = Application.persistentDataPath + "/" + this.filename + ".replay";

				var json = JsonConvert.SerializeObject(this.snapshots);
				File.WriteAllText(path, json);
			}
			// Cleared even when nothing was written, so each level starts empty; input between an
			// unload and the next load goes into the next file.
			this.filename = string.Empty;

			this.snapshots.Clear();
		}
	}
}
