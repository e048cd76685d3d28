/*
 * Reports level loads and level wins as custom Unity Analytics events, sending each only when the
 * NPA setting equals NPA_ALLOW. Handlers attach to Game's static events in Start and are removed
 * in OnDestroy, and a completed load also sets limitUserTracking from the same setting.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class AnalyticsManager : MonoBehaviour {

    public static AnalyticsManager instance;

    private void Start() {
        // A second copy removes only this component and returns before subscribing, so each event
        // is reported once.
        if(instance != null) {
            Destroy(this);
            return;
        }
        instance = this;

        Game.OnChangeState += OnChangeState;
        Game.OnLoadLevel += OnLoadLevel;
    }

    private void OnFinishMatch(bool win) {
    }

    private void OnLoadLevel(bool completed) {

        // The start-of-load notification is ignored; level data is read once loading has
        // completed.
        if (!completed)
            return;

        Analytics.limitUserTracking = Settings.GetNPA() != Settings.NPA_ALLOW;
        
        if (Settings.GetNPA() == Settings.NPA_ALLOW)
        {
            string eventName = "Level loaded";
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("count", Settings.GetCompletedLevelCount());
            data.Add("level", FileHandler.instance.loadedFile.name);
            Analytics.CustomEvent(eventName, data);
        }
    }

    private void OnChangeState(Game.GameState newGameState) {
        if(newGameState == Game.GameState.WIN)
        {
            if (Settings.GetNPA() == Settings.NPA_ALLOW)
            {
                string eventName = "Level finished";
                Dictionary<string, object> data = new Dictionary<string, object>();
                data.Add("count", Settings.GetCompletedLevelCount());
                data.Add("level", FileHandler.instance.loadedFile.name);
                Analytics.CustomEvent(eventName, data);
            }
        }
    }
    /// <summary>
    /// Sent regardless of the current setting, so the consent choice itself is recorded.
    /// </summary>
    public void SetNPA(bool allow)
    {
        string eventName = "NPA";
        Dictionary<string, object> data = new Dictionary<string, object>();

        data.Add("allow", allow);
        Analytics.CustomEvent(eventName, data);
    }

    private void OnDestroy()
    {
        // The static events keep references to this instance; on a duplicate that never
        // subscribed, removing does nothing.
        Game.OnChangeState -= OnChangeState;
        Game.OnLoadLevel -= OnLoadLevel;
    }
}
