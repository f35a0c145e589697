/*
 * Declares a menu screen that adds nothing to MenuScreen.
 */
using cydarel.Interface;
using UnityEngine;

namespace Crossing.Interface
{
    public class OutroWaitScreen : MenuScreen
    {
    }
}
