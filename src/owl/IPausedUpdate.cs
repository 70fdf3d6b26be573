namespace Selralin.owl;

/// <summary>
/// Marks an object that keeps animating while time is stopped: the paused camera draws it with
/// the real time stacker.
/// </summary>
internal interface IPausedUpdate
{
}
