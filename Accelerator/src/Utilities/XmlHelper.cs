using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Accelerator.Utilities
{
    public class XmlHelper
    {
        private string GetXPath(XmlNode node)
        {
            string xpath = "";
            while (node.NodeType == XmlNodeType.Element)
            {
                if (node.Name.ToLower() == "folder" || node.Name.ToLower() == "file")
                {
                    xpath = xpath.Insert(0, String.Format("{0}/", (node.Name + "[@name='" + node.Attributes["name"].Value + "']")));
                }
                else
                {
                    xpath = xpath.Insert(0, node.Name + "/");
                }
                node = node.ParentNode;
            }
            if (!xpath.Contains("/"))
                return xpath;

            return xpath.Remove(xpath.LastIndexOf("/"));
        }

        /// <summary>
        /// This method is used to merge two given xml nodes, to one node
        /// for example a favorite share containing the same name as existing favorite share
        /// we then merge the two. The first node is our target node, the one 
        /// we change. We then merge our source node into the target node, without changing the source node.              
        /// </summary>
        /// <param name="targetNode">our target node, this one will get the information specifed in sourceNode</param>
        /// <param name="sourceNode">our source node, the node giving its information to the target nodes</param>
        public void MergeXml(XmlNode targetNode, XmlNode sourceNode)
        {
            List<List<string>> LevelOnePaths = new List<List<string>>();
            //Loop through all child nodes of source, build a list containing all XPATHS for all childnodes of this node, 
            //e.g. first child node depth 1 contains favorite and 342 child nodes,
            //but none of its child nodes has children, so we have al list for the first child node looking like this below:
            //favorites/file[@name='4434s33'], innerXml for this node give us the entire xml, representing one favorite
            //favorites/folder[@name='f343g43'], so for folders we add all children nodes of this folder, we then add one list containing all paths
            //so here the first child node of the following list contains three child nodes itself:
            //favorites/folder[@name='f343g43']/file[@name='343s423']
            //favorites/folder[@name='f343g43']/file[@name='11s2as']
            //favorites/folder[@name='f343g43']/file[@name='23s438']
            //for the second child node depth 1 onwards we do the same
            foreach (XmlNode childNodeOne in sourceNode.ChildNodes)
            {
                List<string> levelOnePath = new List<string>();
                BuildXPaths(childNodeOne, levelOnePath);
                LevelOnePaths.Add(levelOnePath);
            }
            //loop each list with all xpaths for a child depth 1 node
            foreach (List<string> childRenderTrees in LevelOnePaths)
            {
                foreach (string childRenderTree in childRenderTrees)
                {
                    //use xpath to get individual favorite from source node
                    XmlNode n = sourceNode.OwnerDocument.SelectSingleNode(childRenderTree);
                    //since our node could come from a different document we need to import
                    XmlNode imp = targetNode.OwnerDocument.ImportNode(n, true);
                    //check if this favorite exists in our target node
                    if (targetNode.OwnerDocument.SelectSingleNode(childRenderTree) == null)
                    {

                        //if not, we extract its prior path, e.g. folder[@name='f343g43']
                        string priorPath = childRenderTree.Substring(0, childRenderTree.LastIndexOf("/"));
                        //does our target node contain a file/folder with this path?
                        if (targetNode.OwnerDocument.SelectSingleNode(priorPath) != null)
                        {
                            GlobalsRegistry.XmlLog.Log("Merging favorite: " + childRenderTree, LogType.Normal, false, false);
                            //if so the favorite is added to target node
                            targetNode.OwnerDocument.SelectSingleNode(priorPath).AppendChild(imp);
                        }
                    }
                    else
                    {
                        if (GlobalsRegistry.Instance.OverwriteExistingAnalysis && imp.Name.ToLower() == "file")
                        {
                            GlobalsRegistry.XmlLog.Log("Overwriting favorite: " + childRenderTree, LogType.Normal, false, false);
                            XmlNode existing = targetNode.OwnerDocument.SelectSingleNode(childRenderTree);
                            existing.ParentNode.ReplaceChild(imp, existing);
                        }

                    }
                }

            }
        }
        private void BuildXPaths(XmlNode sourceNode, List<string> result)
        {
            string path = this.GetXPath(sourceNode);
            if (path != "")
            {
                result.Add(path);
            }

            foreach (XmlNode childNode in sourceNode.ChildNodes)
            {
                this.BuildXPaths(childNode, result);
            }

        }
    }
}
