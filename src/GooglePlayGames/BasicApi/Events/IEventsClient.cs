/*
 * Declares an event visibility enum and a client interface. The client fetches all events, or one
 * event by id, with a status passed to a callback, and increments an event.
 */
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi.Events
{
    public enum EventVisibility
    {
        Hidden = 1,
        Revealed = 2
    }
    public interface IEventsClient
    {
        void FetchAllEvents(DataSource source,
            Action<ResponseStatus, List<IEvent>> callback);

        void FetchEvent(DataSource source, string eventId,
            Action<ResponseStatus, IEvent> callback);

        /// <summary>
        /// The uint type keeps the step count from being negative.
        /// </summary>
        void IncrementEvent(string eventId, uint stepsToIncrement);
    }
}
