/*
 * Persists values in PlayerPrefs under keys prefixed with the inspector-set Version. Each value is
 * serialized to a string with Full Serializer, so any serializable type round-trips. Typed static
 * properties wrap Get and Set for account fields and inventory. SetLevel and GetLevel add a
 * per-level namespace taken from the loaded level. All static methods go through the Instance set
 * in Awake, so they need a LocalStore to have awoken first. Writes reach disk when Save calls
 * PlayerPrefs.Save.
 */
using Crossing.Levels;
using FullInspector;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Crossing.Services
{
	public class LocalStore : BaseBehavior
	{
		public class Keys
		{
			public const string Collectables = "collectables";
		}


		public static string Username
		{
			get { return Get<string>("username", string.Empty); }
			set { Set<string>("username", value); }
		}

		public static string Password
		{
			get { return Get<string>("password", string.Empty); }
			set { Set<string>("password", value); }
		}

		public static string DisplayName
		{
			get { return Get<string>("displayName", string.Empty); }
			set { Set<string>("displayName", value); }
		}

		public static List<string> Inventory
		{
			get { return Get<List<string>>("inventory", new List<string>()); }
			set { Set<List<string>>("inventory", value); }
		}


		private static LocalStore Instance;

		public string Version;


		protected override void Awake()
		{
			base.Awake();
			Instance = this;
		}


		public static void Set<T>(string key, T value)
		{
			string serialized = FullInspector.SerializationHelpers.SerializeToContent<FullInspector.FullSerializerSerializer>(typeof(T), value);
			// Example: Version "2" and key "username" store under "2.username". After Version
			// changes, Get no longer finds older values and returns the default.
			PlayerPrefs.SetString(Instance.Version + "." + key, serialized);
		}


		public static T Get<T>(string key, T defaultValue)
		{
			if (!PlayerPrefs.HasKey(Instance.Version + "." + key)) return defaultValue;
			string serialized = PlayerPrefs.GetString(Instance.Version + "." + key);
			T result = (T)FullInspector.SerializationHelpers.DeserializeFromContent<FullInspector.FullSerializerSerializer>(typeof(T), serialized);
			return result;
		}


		public static void SetLevel<T>(string key, T value)
		{
			// With no loaded level the write is dropped, and GetLevel returns the default instead.
			if (!LevelParent.Instance.LoadedLevel) return;

			string levelIdentifier = LevelParent.Instance.LoadedLevel.Info.Instance.LevelIdentifier;
			string levelKey = "levels." + levelIdentifier + "." + key;
			Set<T>(levelKey, value);
		}


		public static T GetLevel<T>(string key, T defaultValue)
		{
			if (!LevelParent.Instance.LoadedLevel) return defaultValue;

			string levelIdentifier = LevelParent.Instance.LoadedLevel.Info.Instance.LevelIdentifier;
			string levelKey = "levels." + levelIdentifier + "." + key;
			return Get<T>(levelKey, defaultValue);
		}


		/// <summary>
		/// Reads any level's value without loading that level. It uses the same
		/// "levels.&lt;id&gt;.&lt;key&gt;" layout.
		/// </summary>
		public static T GetLevel<T>(string levelIdentifier, string key, T defaultValue)
		{
			string levelKey = "levels." + levelIdentifier + "." + key;
			return Get<T>(levelKey, defaultValue);
		}


		public static void Save()
		{
			PlayerPrefs.Save();
		}


		[InspectorButton]
		public static void Clear()
		{
			// PlayerPrefs.DeleteAll removes every key, including those under other Version
			// prefixes.
			PlayerPrefs.DeleteAll();
		}


		private void OnDestroy()
		{
			if (Instance == this)
			{
				Instance = null;
			}
		}
	}
}
