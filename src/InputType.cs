namespace Crossing
{
    /// <summary>
    /// How the player steers. The names are also the names of the control screens, and Keyboard
    /// must stay 0 because mobile builds skip value 0 when cycling.
    /// </summary>
    public enum InputType
    {
        Keyboard = 0,
        Touch,
        Gyro
    }
}
