using System;

namespace Brimerel.MassCalculator.Me {
    /// <summary>
    /// describes an interface for making sure that set of controls is managed in the correct way
    /// </summary>
    internal interface IDelayedUpdate {
        /// <summary>
        /// gets the disposable "lock" for the update for the set of controls
        /// </summary>
        /// <returns>returns an IDisposable object that is used for deciding when the collection of controls is unlocked</returns>
        IDisposable GetDelayedUpdate();
    }

    /// <summary>
    /// describes an adapter interface for raising notifications of whether the update is completed (so, some events should be blocked)
    /// </summary>
    internal interface IDelayedUpdateAdapter : IDelayedUpdate {
        /// <summary>
        /// registers an event handler (and adds it to a list for this event name) for this particular named event
        /// </summary>
        /// <param name="name">name of the event to register for</param>
        /// <param name="eh">event handle for this event</param>
        void Register(string name, EventHandler eh);

        /// <summary>
        /// unregisters an event from this adapter
        /// </summary>
        /// <param name="name">name of the event for this event handler</param>
        /// <param name="eh">event handler to unregister</param>
        void Unregister(string name, EventHandler eh);

        /// <summary>
        /// fires an event with the specified name if and only if the update has been completed (and each of the event handlers will be dispatched)
        /// with the latest sender
        /// </summary>
        /// <param name="name">event name</param>
        void Fire(string name);
    }

    /// <summary>
    /// simple delegate taking an argument and returning a result
    /// </summary>
    /// <param name="arg">argument data</param>
    /// <returns>the result</returns>
    internal delegate object SimpleDelegate(object arg);
}
