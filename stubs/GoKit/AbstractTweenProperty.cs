// Stand-in for GoKit's AbstractTweenProperty: one animated value of a tween's target. It reads
// its start value when the tween begins and sets the eased value on every tick. Two properties
// are equal when they animate the same member (same class, and same name where named).
using System;

public abstract class AbstractTweenProperty
{
    protected bool _isInitialized;
    protected bool _isRelative;
    protected GoTween _ownerTween;

    protected AbstractTweenProperty(bool isRelative = false)
    {
        _isRelative = isRelative;
    }

    public bool isInitialized
    {
        get { return _isInitialized; }
    }

    /// <summary>
    /// Whether this property can animate the target.
    /// </summary>
    public virtual bool validateTarget(object target)
    {
        return true;
    }

    /// <summary>
    /// Binds the property to its tween.
    /// </summary>
    public virtual void init(GoTween owner)
    {
        _isInitialized = true;
        _ownerTween = owner;
    }

    /// <summary>
    /// An unbound copy, for a config used by more than one tween.
    /// </summary>
    public virtual AbstractTweenProperty clone()
    {
        AbstractTweenProperty copy = (AbstractTweenProperty)MemberwiseClone();
        copy._isInitialized = false;
        copy._ownerTween = null;
        return copy;
    }

    /// <summary>
    /// Reads the start value from the target (called when the tween begins).
    /// </summary>
    public abstract void prepareForUse();

    /// <summary>
    /// Sets the value for the given time within an iteration.
    /// </summary>
    public abstract void tick(float totalElapsedTime);

    /// <summary>
    /// Eased progress of the owner tween at the given time.
    /// </summary>
    protected float easedTime(float totalElapsedTime)
    {
        return _ownerTween.easedProgress(totalElapsedTime);
    }

    public override bool Equals(object obj)
    {
        return obj != null && obj.GetType() == GetType();
    }

    public override int GetHashCode()
    {
        return GetType().GetHashCode();
    }
}
