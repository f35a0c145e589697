using cydarel.Interface;

namespace Crossing.Interface
{
    /// <summary>
    /// GameMenu's screen while a level loads and its intro plays; the level's intro screen moves
    /// GameMenu on to the game screen.
    /// </summary>
    public class IntroWaitScreen : MenuScreen
    {
    }
}
