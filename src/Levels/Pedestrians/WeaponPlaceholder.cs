/*
 * Empty marker component; it holds no data or behaviour of its own.
 */
using FullInspector;
using UnityEngine;
using Crossing.Levels.Generators.Placeholders;

namespace Crossing.Levels.Pedestrians
{
	public class WeaponPlaceholder : MonoBehaviour
	{
	}
}
