/*
 * Declares event operations. Fetching all events, or one by id, reads from a chosen data source
 * and hands a status and result to a callback. Incrementing adds a step count to one event.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using System;
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.Events
{
    public interface IEventsClient
    {
        void FetchAllEvents(DataSource source,
                  Action<ResponseStatus, List<IEvent>> callback);

        void FetchEvent(DataSource source, string eventId,
                  Action<ResponseStatus, IEvent> callback);

        void IncrementEvent(string eventId, uint stepsToIncrement);
    }
}
