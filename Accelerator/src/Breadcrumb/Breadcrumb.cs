/*
 * Keeps an ordered list of crumbs and gives each one a state relative to a chosen crumb: current,
 * visited or not visited. AddCrumb appends crumbs in call order, GetCrumb finds one by id, and
 * SetCurrentCrumb recomputes every state from that order.
 */
using System;
using System.Collections.Generic;

namespace Accelerator.Breadcrumb
{
    public class BreadCrumb
    {
        private List<Crumb> crumbs;

        private SitemapControl sitemap;

        public BreadCrumb(SitemapControl sitemap)
        {
            crumbs = new List<Crumb>();
            this.sitemap = sitemap;
        }

        public Crumb AddCrumb(string id)
        {
            Crumb crumb = new Crumb(id);
            crumbs.Add(crumb);
            return crumb;
        }

        public Crumb AddCrumb()
        {
            // The id is a new GUID string, so it will not collide with ids that callers choose
            // themselves.
            Crumb crumb = new Crumb(Guid.NewGuid().ToString());
            crumbs.Add(crumb);
            return crumb;
        }

        public List<Crumb> GetBreadCrumb()
        {
            // Returns the live list rather than a copy, so any change a caller makes to it alters
            // this breadcrumb.
            return crumbs;
        }

        public Crumb GetCrumb(string id)
        {
            Crumb crumb = null;
            bool found = false;
            // A linear search that stops at the first match. If several crumbs share an id, only
            // the earliest is ever returned; an unknown id returns null.
            for (int i = 0; !found && i < crumbs.Count; i++)
            {
                if (crumbs[i].Id == id)
                {
                    crumb = crumbs[i];
                    found = true;
                }
            }

            return crumb;
        }

        public void SetCurrentCrumb(Crumb localcrumb)
        {
            // A null crumb leaves every state as it was.
            if (localcrumb != null)
            {
                string contextId = localcrumb.ContextId;
                bool found = false;
                // Every crumb with the same ContextId becomes Current. Before the first match, the
                // others become Visited, except one whose Id equals that ContextId. After it, all
                // others become NotVisited. Example: for A, B, C where only C matches, A and B are
                // Visited and C is Current.
                for (int i = 0; i < crumbs.Count; i++)
                {
                    Crumb loopcrumb = crumbs[i];
                    if (loopcrumb.ContextId == contextId)
                    {
                        loopcrumb.State = BreadCrumbState.Current;
                        found = true;
                    }
                    else
                    {
                        if (!found && loopcrumb.Id != contextId)
                        {
                            loopcrumb.State = BreadCrumbState.Visited;
                        }
                        else
                        {
                            loopcrumb.State = BreadCrumbState.NotVisited;
                        }
                    }
                }
            }
        }
    }
}
