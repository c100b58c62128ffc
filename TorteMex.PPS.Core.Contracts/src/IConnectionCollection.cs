/*
 * Plan data keeping connections in a list. Connections can be added and removed, listed by
 * location, and found by endpoint pair with or without a weight. ModifiedEvent is raised through
 * FireModifiedEvent.
 */
using System;
using System.Collections.Generic;
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts
{
    public interface IConnectionCollection : ICommunicationPlanData
    {
        event EventHandler ModifiedEvent;
        List<IConnection> List { get; }
        void Add(IConnection conn);
        void Remove(IConnection conn);
        int Count { get; }
        List<object> Locations { get; }
        List<IConnection> Find(object x, object y);
        List<IConnection> Find(object x, object y, int weight);
        void FireModifiedEvent();
    }
}
