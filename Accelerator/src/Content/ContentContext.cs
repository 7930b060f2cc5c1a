/*
 * Holds one process-wide list of content strategies and runs them. The static constructor builds
 * the single instance, which registers a MapStrategy as its only strategy.
 */
using System.Collections.Generic;

namespace Accelerator.Content
{
    public class ContentContext
    {
        private List<ContentStrategy> strategies;
        static ContentContext instance;

        public static ContentContext Instance
        {
            get
            {
                return instance;
            }
        }
        
        private ContentContext()
        {
            strategies = new List<ContentStrategy>();
            strategies.Add(new MapStrategy());
        }

        static ContentContext()
        {
            instance = new ContentContext();
        }

        public void ExecuteStrategies()
        {
            // Strategies run in the order they were added.
            foreach (ContentStrategy s in strategies)
            {
                s.Execute();
            }
        }
    }
}
