/*
 * A menu screen with no behaviour beyond what MenuScreen provides.
 */
using UnityEngine;
using cydarel.Interface;

namespace Crossing.Interface
{
	public class EmptyScreen : MenuScreen
	{

	}
}
