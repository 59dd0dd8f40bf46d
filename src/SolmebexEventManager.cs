/*
 * Counts how often each event has been called. The counts are kept in a file that is loaded on
 * Awake and rewritten after every call, and listeners can react to each new count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SolmebexEventData {
    public Dictionary<SolmebexEvent, int> data = new Dictionary<SolmebexEvent, int>();
}

public class SolmebexEventsManager : MonoBehaviour {
    private SolmebexEventData eventsData;
    /// <summary>
    /// Listeners live only in memory; counts are saved, delegates are not.
    /// </summary>
    private Dictionary<SolmebexEvent, Action<int>> eventListeners = new Dictionary<SolmebexEvent, Action<int>>();

    private void Awake() {
        LoadEvents();
    }

    public void CallEvent(SolmebexEvent eventType) {
        int count = 0;

        if (eventsData.data.ContainsKey(eventType)) {
            count = eventsData.data[eventType];
        }

        // Listeners get the count including this call, so the third call passes 3. They run before
        // the count is stored, so EventCallCount inside a listener still returns the previous
        // value.
        count++;

        if (eventListeners.ContainsKey(eventType) && eventListeners[eventType] != null) {
            eventListeners[eventType](count);
        }

        if (eventsData.data.ContainsKey(eventType)) {
            eventsData.data[eventType] = count;
        } else {
            // A first call stores 1, the same value count holds here.
            eventsData.data.Add(eventType, 1);
        }

        SaveEvents();
    }

    public int EventCallCount(SolmebexEvent eventType) {
        if (eventsData.data.ContainsKey(eventType)) {
            return eventsData.data[eventType];
        }

        return 0;
    }

    public void RegisterListener(SolmebexEvent eventType, Action<int> eventDelegate) {
        if (eventListeners.ContainsKey(eventType)) {
            eventListeners[eventType] += eventDelegate;
        } else {
            eventListeners.Add(eventType, eventDelegate);
        }
    }

    /// <summary>
    /// Drops every listener for each given event.
    /// </summary>
    public void RemoveListeners(params SolmebexEvent[] events) {
        foreach (SolmebexEvent e in events) {
            eventListeners.Remove(e);
        }
    }

    public void RemoveListener(SolmebexEvent eventType, Action<int> eventDelegate) {
        // Removing the last delegate can leave a null entry, which CallEvent checks for.
        if (eventListeners.ContainsKey(eventType)) {
            eventListeners[eventType] -= eventDelegate;
        }
    }

    private void LoadEvents() {
        Serializer<SolmebexEventData> testSerializer = new Serializer<SolmebexEventData>("REPLACE_WITH_32_CHAR_SECRET_KEY!");
        eventsData = testSerializer.LoadSerialized(Application.persistentDataPath + "/ev.pmb", true);

        // When nothing is loaded, every count starts at zero.
        if (eventsData == null) {
            eventsData = new SolmebexEventData();
        }
    }

    private void SaveEvents() {
        Serializer<SolmebexEventData> testSerializer = new Serializer<SolmebexEventData>("REPLACE_WITH_32_CHAR_SECRET_KEY!");
        testSerializer.SaveSerialized(Application.persistentDataPath + "/ev.pmb", eventsData, true);
    }
}
