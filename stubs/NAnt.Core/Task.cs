// Stand-in for the NAnt build tool, which no package registry serves: only what
// Rallerio.NAntTasks and its example call, written from those callers.
using System;
using System.Globalization;

using NAnt.Core.Attributes;

namespace NAnt.Core
{
    /// <summary>
    /// A task of a build file; Execute runs the task's own ExecuteTask.
    /// </summary>
    public abstract class Task
    {
        private Project project;

        public Project Project {
            get { return project; }
            set { project = value; }
        }

        public void Execute() {
            ExecuteTask();
        }

        protected abstract void ExecuteTask();

        /// <summary>
        /// Writes the message to the console after the task's name, as a build's log shows it.
        /// </summary>
        public void Log(Level messageLevel, string message, params object[] args) {
            TaskNameAttribute taskName = (TaskNameAttribute)Attribute.GetCustomAttribute(GetType(), typeof(TaskNameAttribute));
            Console.WriteLine("[{0}] {1}", taskName.Name, string.Format(CultureInfo.InvariantCulture, message, args));
        }
    }
}
