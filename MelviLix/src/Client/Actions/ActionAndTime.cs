/*
 * Pairs an untyped action object with a timestamp the caller supplies, both kept in public mutable
 * fields.
 */
using System;

namespace MelviLix.Client.Actions
{
    public class ActionAndTime
    {
        public object Action;
        public DateTime Time;

        public ActionAndTime(object action, DateTime now)
        {
            Action = action;
            Time = now;
        }
    }
}
