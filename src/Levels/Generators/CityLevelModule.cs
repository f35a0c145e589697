/*
 * Inspector data: a module prefab and the materials listed for static batching.
 */
using UnityEngine;

namespace Crossing.Levels.Generators
{
	public class CityLevelModule : MonoBehaviour
	{
		[Header("Build")]
		public GameObject Prefab;
		public Material[] StaticBatchingMaterials;
	}
}
