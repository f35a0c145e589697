// Stand-in for GoKit's enums: ease curves, the frame phase a tween advances in, loop styles,
// tween states and the rule for two tweens animating the same property of one target.

/// <summary>
/// Easing curves (see GoEase for their formulas).
/// </summary>
public enum GoEaseType
{
    Linear,
    SineIn,
    SineOut,
    SineInOut,
    QuadIn,
    QuadOut,
    QuadInOut,
    CubicIn,
    CubicOut,
    CubicInOut,
    BackIn,
    BackOut,
    BackInOut
}

/// <summary>
/// When a tween advances: in Update, LateUpdate or FixedUpdate on scaled time, or in Update on
/// unscaled time (TimeScaleIndependentUpdate, so it runs while the game is paused).
/// </summary>
public enum GoUpdateType
{
    Update,
    LateUpdate,
    FixedUpdate,
    TimeScaleIndependentUpdate
}

/// <summary>
/// How an iteration after the first starts: from the beginning, or backwards every other time.
/// </summary>
public enum GoLoopType
{
    RestartFromBeginning,
    PingPong
}

public enum GoTweenState
{
    Running,
    Paused,
    Complete,
    Destroyed
}

/// <summary>
/// What Go.addTween does when the new tween animates a property that a running tween of the same
/// target already animates.
/// </summary>
public enum GoDuplicatePropertyRuleType
{
    None,
    DontAddCurrentProperty,
    RemoveRunningProperty
}
