/*
 * Carries the nesting level and name of a group being opened; SqlDatabaseSink treats level 1 as
 * having no parent group.
 */
using System;

namespace DataExchange
{
    public class GroupStartedEventArgs : EventArgs
    {
        public GroupStartedEventArgs(int level, string name)
        {
            this.Level = level;
            this.Name = name;
        }

        public int Level { get; private set; }

        public string Name { get; private set; }
    }
}
