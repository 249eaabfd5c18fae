// Stand-in for the NAnt build tool, which no package registry serves: only what
// Rallerio.NAntTasks and its example call, written from those callers.
namespace NAnt.Core
{
    /// <summary>
    /// A set of functions that build files call as prefix::name(...).
    /// </summary>
    public abstract class FunctionSetBase
    {
        private Project project;

        protected FunctionSetBase(Project project, PropertyDictionary properties) {
            this.project = project;
        }

        public Project Project {
            get { return project; }
        }
    }
}
