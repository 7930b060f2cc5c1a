/*
 * Holds one wizard step: an identifier, a heading used as its label text, a description drawn
 * below the steps, a context identifier, and a state that picks its image and whether its label is
 * enabled.
 */
namespace Accelerator.Breadcrumb
{
    public class Crumb
    {
        private string id;
        private string heading;
        private string description;
        private string contextId;
        private BreadCrumbState state;
        /// <summary>
        /// Only the identifier is set here; the other fields keep their defaults until assigned.
        /// </summary>
        public Crumb(string id)
        {
            this.id = id;
        }

        public string ContextId
        {
            get { return contextId; }
            set { contextId = value; }
        }

        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        public string Heading
        {
            get { return heading; }
            set { heading = value; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        public BreadCrumbState State
        {
            get { return state; }
            set { state = value; }
        }
    }
}
