/*
 * Empty marker; RoadEvents toggles the placeholders whose Parent is this object's transform.
 */
using FullInspector;
using UnityEngine;

namespace Crossing.Levels.Props
{
	using Crossing.Levels.Generators;
	using Crossing.Levels.Generators.Placeholders;

	public class RoadEvent : MonoBehaviour
	{
	}
}
