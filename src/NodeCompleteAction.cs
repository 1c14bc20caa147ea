using UnityEngine;

/// <summary>
/// A step of a level that acts when it completes. OnComplete may be retried after StartDelay seconds, and
/// FinishActing is set once it has acted.
/// </summary>
public abstract class NodeCompleteAction : MonoBehaviour
{
    public float StartDelay;
    public bool FinishActing;

    public abstract string GetTypeName();

    public abstract void OnComplete();
}
