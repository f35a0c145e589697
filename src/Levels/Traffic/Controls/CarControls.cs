/*
 * Base for input schemes whose Control sets player car inputs.
 */
namespace Crossing.Levels.Traffic.Controls
{
    public abstract class CarControls
    {
        public abstract void Control();
    }
}
