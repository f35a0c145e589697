using System.Collections.Generic;
using UnityEngine;
using FullInspector;
using cydarel.Utilities;
#if UNITY_EDITOR
using UnityEditor;
#endif

namespace Crossing.Levels.Generators
{
	public class CityLevelGenerator : LevelGenerator
	{
		public static CityLevelGenerator CityInstance;

		[InspectorCategory("Setup")]
		public List<CityLevelModule> Modules = new List<CityLevelModule>();

		protected override void Awake()
		{
			base.Awake();

			CityInstance = this;
			LevelGenerator.Instance = this;

			if (!ModuleParent)
			{
				ModuleParent = transform;
			}
			for (int i = 0; i < ModuleParent.childCount; i++)
			{
				Destroy(ModuleParent.GetChild(i).gameObject);
			}
		}
		
		private void OnDestroy()
		{
			if (CityInstance == this)
			{
				CityInstance = null;
			}
		}
	}
}
