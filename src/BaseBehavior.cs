/*
 * Base class that adds its GameObject to GameController's observer list at Start and removes it on
 * destroy. It gives empty virtual hooks for each game-state message, and subclasses override only
 * the ones they need.
 */
using UnityEngine;

public class BaseBehavior : MonoBehaviour
{
    /// <summary>
    /// Subclasses that override Start must call base.Start, or they are never registered and get no
    /// game-state messages.
    /// </summary>
    public virtual void Start()
    {
        GameController.instance.AddGameStateObserver(gameObject);
    }

    public virtual void OnDestroy()
    {
        GameController.instance.RemoveGameStateObserver(gameObject);
    }

    public virtual void OnGameStartedMessage() { }
    public virtual void OnGameMayEndMessage() { }
    public virtual void OnGameEndMessage() { }
    public virtual void OnGameResetMessage() { }
    public virtual void OnPlayerRevivedMessage() { }
}
