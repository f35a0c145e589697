/*
 * Menu screen that, on entering, runs the base enter logic and then moves the camera to its named
 * CameraPosition.
 */
using Crossing.Cameras;
using FullInspector;
using cydarel.Interface;

namespace Crossing.Interface
{
    public abstract class BaseMenuScreen : MenuScreen
    {
        [InspectorCategory("Setup")]
        public string CameraPosition;

        public override void StateEnter()
        {
            base.StateEnter();
            CrossingCamera.Instance.ChangePosition(CameraPosition);
        }
    }
}
