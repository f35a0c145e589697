// Stand-in for GoKit's AbstractGoTween: the timing shared by tweens and flows (delay,
// iterations, ping-pong, running/paused/complete state) and the completion callback.
using System;

public abstract class AbstractGoTween
{
    private float elapsedDelay;
    private bool didBegin;
    private Action<AbstractGoTween> onCompleteHandler;

    public GoTweenState state { get; protected set; }

    /// <summary>
    /// Length of one iteration in seconds.
    /// </summary>
    public float duration { get; protected set; }

    /// <summary>
    /// Length of all iterations (infinite when iterations is negative); the delay is not included.
    /// </summary>
    public float totalDuration { get; protected set; }

    /// <summary>
    /// Seconds to wait, when advanced by Go, before the first iteration starts.
    /// </summary>
    public float delay { get; protected set; }

    public GoUpdateType updateType { get; protected set; }

    public GoLoopType loopType { get; protected set; }

    /// <summary>
    /// Number of iterations; negative repeats forever.
    /// </summary>
    public int iterations { get; protected set; }

    /// <summary>
    /// Whether Go drops the tween once it completes (default true).
    /// </summary>
    public bool autoRemoveOnComplete { get; set; }

    /// <summary>
    /// Time run since the first iteration started.
    /// </summary>
    public float totalElapsedTime { get; protected set; }

    /// <summary>
    /// Position within the current iteration (running backwards on ping-pong returns).
    /// </summary>
    public float elapsedTime { get; protected set; }

    public bool isComplete
    {
        get { return state == GoTweenState.Complete; }
    }

    protected AbstractGoTween()
    {
        iterations = 1;
        autoRemoveOnComplete = true;
        updateType = Go.defaultUpdateType;
        loopType = Go.defaultLoopType;
    }

    protected void setTotalDuration()
    {
        totalDuration = iterations < 0 ? float.PositiveInfinity : duration * iterations;
    }

    public void setOnCompleteHandler(Action<AbstractGoTween> onComplete)
    {
        onCompleteHandler = onComplete;
    }

    /// <summary>
    /// False once the tween can no longer run (its target was destroyed); Go then drops it.
    /// </summary>
    public virtual bool isValid()
    {
        return true;
    }

    /// <summary>
    /// Called once, when the first iteration starts (after the delay).
    /// </summary>
    protected virtual void onBegin()
    {
    }

    /// <summary>
    /// Sets the animated values for the given time within an iteration.
    /// </summary>
    protected abstract void tickTo(float iterationTime);

    /// <summary>
    /// Runs (or resumes) the tween; a completed tween starts again from the beginning.
    /// </summary>
    public virtual void play()
    {
        if (state == GoTweenState.Destroyed)
        {
            return;
        }
        if (state == GoTweenState.Complete)
        {
            totalElapsedTime = 0f;
            elapsedDelay = 0f;
        }
        state = GoTweenState.Running;
    }

    /// <summary>
    /// Stops the tween for good and removes it from Go.
    /// </summary>
    public void destroy()
    {
        state = GoTweenState.Destroyed;
        Go.removeTween(this);
    }

    /// <summary>
    /// Applies the values at the given time since the first iteration started (the delay is
    /// skipped); reaching the end completes the tween.
    /// </summary>
    public void goTo(float time)
    {
        if (state == GoTweenState.Destroyed)
        {
            return;
        }
        if (time < 0f)
        {
            time = 0f;
        }
        if (time > totalDuration)
        {
            time = totalDuration;
        }
        totalElapsedTime = time;
        apply();
    }

    /// <summary>
    /// Advances a running tween by deltaTime; returns true when it is complete.
    /// </summary>
    public bool update(float deltaTime)
    {
        if (state != GoTweenState.Running)
        {
            return state == GoTweenState.Complete;
        }
        if (elapsedDelay < delay)
        {
            elapsedDelay += deltaTime;
            if (elapsedDelay < delay)
            {
                return false;
            }
            deltaTime = elapsedDelay - delay;
            elapsedDelay = delay;
        }
        totalElapsedTime += deltaTime;
        if (totalElapsedTime > totalDuration)
        {
            totalElapsedTime = totalDuration;
        }
        apply();
        return state == GoTweenState.Complete;
    }

    private void apply()
    {
        if (!didBegin)
        {
            didBegin = true;
            onBegin();
        }

        bool finished = iterations >= 0 && totalElapsedTime >= totalDuration;
        int iteration;
        float time;
        if (finished)
        {
            iteration = Math.Max(iterations - 1, 0);
            time = duration;
        }
        else if (duration > 0f)
        {
            iteration = (int)(totalElapsedTime / duration);
            time = totalElapsedTime - iteration * duration;
        }
        else
        {
            iteration = 0;
            time = 0f;
        }
        bool backwards = loopType == GoLoopType.PingPong && iteration % 2 == 1;
        elapsedTime = backwards ? duration - time : time;
        tickTo(elapsedTime);

        if (finished && state != GoTweenState.Complete && state != GoTweenState.Destroyed)
        {
            state = GoTweenState.Complete;
            if (onCompleteHandler != null)
            {
                onCompleteHandler(this);
            }
        }
    }
}
