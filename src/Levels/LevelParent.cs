/*
 * Swaps level scenes, which are loaded additively. Load starts a coroutine and returns a promise
 * that resolves after several steps: the old level is unloaded, the new scene is loaded and made
 * active, and the minimum loading time passes. The score is then reset and OnLoadLevel fires with
 * the Level found in the scene. LevelTime counts the seconds since the last completed load.
 */
using FullInspector;
using cydarel.Promises;
using cydarel.Utilities;
using SA.Analytics.Google;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Crossing.Levels
{
	public class LevelParent : BaseBehavior
	{

		[InspectorCategory("Level")]
		public SharedInstance<LevelInfo>	MainLevel;
		[InspectorCategory("Level")]
		public SharedInstance<LevelInfo>	MenuLevel;
		[InspectorCategory("Level")]
		public List<SharedInstance<LevelInfo>>	Levels = new List<SharedInstance<LevelInfo>>();
		[InspectorCategory("Level")]
		public Level	LoadedLevel;

		[InspectorCategory("Setup")]
		public float	MinLoadingTime;
		public float	LevelTime;

		public SafeEvent	OnUnloadLevel = new SafeEvent();
		public SafeEvent<Level>	OnLoadLevel = new SafeEvent<Level>();

		public static LevelParent	Instance;

		//----------

		protected override void Awake()
		{
			base.Awake();
			Instance = this;
		}

		private void Start()
		{
		}

		private void Update()
		{
			LevelTime += Time.deltaTime;
		}

		//----------

		public IEnumerator Unload()
		{
			if(LoadedLevel)
			{
				Debug.Log("Unloading scene: " + LoadedLevel.Info.Instance.SceneName);

				AsyncOperation unload = SceneManager.UnloadSceneAsync(LoadedLevel.Info.Instance.SceneName);
				// The Level object is destroyed straight away instead of waiting for the unload to
				// finish.
				if(LoadedLevel)
					Destroy(LoadedLevel.gameObject);

				while(!unload.isDone) yield return new WaitForEndOfFrame();

				// Fires only when a level was loaded; with nothing loaded the coroutine ends
				// without invoking it.
				OnUnloadLevel.Invoke();
			}
		}

		public Promise LoadDefault()
		{
			return Load(MenuLevel.Instance.SceneName);
		}

		public Promise Load(string name)
		{
			Deferred	deferred = new Deferred();
			StartCoroutine(LoadSequence(name, deferred));
			return deferred.Promise;
		}

		public IEnumerator LoadSequence(string name, Deferred deferred)
		{
			float	time = 0f;

			// Yielding the nested IEnumerator runs Unload to completion before the new load
			// starts.
			yield return Unload();
			yield return new WaitForEndOfFrame();

			Debug.Log("Loading scene: " + name);

			AsyncOperation load = SceneManager.LoadSceneAsync(name, LoadSceneMode.Additive);
			while(!load.isDone) yield return new WaitForEndOfFrame();

			Scene	scene = SceneManager.GetSceneByName(name);
			// Unity places objects created afterwards into the active scene, so they land in the
			// level rather than the persistent scene.
			SceneManager.SetActiveScene(scene);

			// Counts from when loading finished, so MinLoadingTime 2 still waits about two more
			// seconds even after a fast 0.5 s load.
			while(time < MinLoadingTime)
			{
				time += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}

			LevelTime = 0f;
			LevelScore.Instance.Reset();

			// Takes the first Level found among loaded objects; this is null if the scene has
			// none.
			LoadedLevel = FindObjectOfType<Level>();
			OnLoadLevel.Invoke(LoadedLevel);
			deferred.Resolve();
		}

	}
}
