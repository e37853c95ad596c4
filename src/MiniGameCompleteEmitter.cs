/*
 * A mini game calls Complete to raise OnCleared for its subscribers.
 */
using UnityEngine;

public class MiniGameCompleteEmitter : MonoBehaviour
{
    public event System.Action OnCleared;

    public void Complete()
    {
        OnCleared?.Invoke();
    }
}
