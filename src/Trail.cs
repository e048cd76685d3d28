/*
 * Turns the ball's trail off when the game enters WIN and back on after each completed level load,
 * using Game's static events.
 */
using UnityEngine;

public class Trail : MonoBehaviour
{
    TrailRenderer trailRenderer;

    void Start()
    {
        trailRenderer = GetComponent<TrailRenderer>();
        Game.OnLoadLevel += OnLoadLevel;
        Game.OnChangeState += OnChangeState;
    }

    void OnLoadLevel(bool completed)
    {
        if (!completed)
            return;

        trailRenderer.enabled = true;
    }

    void OnChangeState(Game.GameState newState)
    {
        if (newState == Game.GameState.WIN)
        {
            trailRenderer.enabled = false;
        }
    }

    /// <summary>
    /// Removing the handlers stops the static events from reaching a destroyed component.
    /// </summary>
    void OnDestroy()
    {
        Game.OnLoadLevel -= OnLoadLevel;
        Game.OnChangeState -= OnChangeState;
    }
}
