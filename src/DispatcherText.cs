/// <summary>
/// One line of dispatcher dialogue, shown for Duration.
/// </summary>
public class DispatcherText
{
    public string Text;
    public float Duration;
}
