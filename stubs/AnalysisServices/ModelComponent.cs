// Stand-in for the Analysis Services management library (AMO): the base classes of the object model
// (parent links, identity, Update/Drop/Process against the folder store of Server.cs) and its collections.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace Microsoft.AnalysisServices
{
    public abstract class ModelComponent
    {
        internal ModelComponent parent;
        internal ModelComponentCollection ownerCollection;
        // ASSL elements this model does not know; written back unchanged.
        internal List<XmlElement> unmodelled = new List<XmlElement>();

        internal T FindAncestor<T>() where T : ModelComponent
        {
            for (ModelComponent c = this; c != null; c = c.parent)
            {
                if (c is T)
                {
                    return (T)c;
                }
            }
            return null;
        }

        public ModelComponent Clone()
        {
            return AsslSerializer.Copy(this);
        }
    }

    public abstract class NamedComponent : ModelComponent
    {
        public string ID { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
    }

    public abstract class MajorObject : NamedComponent
    {
        private AnnotationCollection annotations;

        protected MajorObject()
        {
            annotations = new AnnotationCollection(this);
        }

        public AnnotationCollection Annotations
        {
            get { return annotations; }
        }

        /// <summary>
        /// AMO sends this object's changes to the server. Here the whole containing database is
        /// scripted and rewritten to its store file, whichever object is updated. The call throws
        /// InvalidOperationException unless that database sits on a connected server.
        /// </summary>
        public void Update()
        {
            ConnectedServer().Store.Save(FindAncestor<Database>());
        }

        /// <summary>
        /// The options are ignored, so ExpandFull and AlterDependents save the same thing as
        /// Default: the whole database.
        /// </summary>
        public void Update(UpdateOptions options)
        {
            Update();
        }

        public void Drop()
        {
            Server server = ConnectedServer();
            if (this is Database)
            {
                server.Store.Delete((Database)this);
                server.Databases.Remove((Database)this);
                return;
            }
            Database database = FindAncestor<Database>();
            if (ownerCollection != null)
            {
                ownerCollection.Remove(this);
            }
            server.Store.Save(database);
        }

        internal Server ConnectedServer()
        {
            Database database = FindAncestor<Database>();
            Server server = database == null ? null : database.parent as Server;
            if (server == null || !server.Connected)
            {
                throw new InvalidOperationException("The object '" + Name + "' is not part of a database on a connected server.");
            }
            return server;
        }
    }

    public abstract class ProcessableMajorObject : MajorObject
    {
        public void Process(ProcessType type)
        {
            Process(type, null);
        }

        /// <summary>
        /// Unlike AMO, nothing is processed here. The call only appends a line to the store's log,
        /// and the error configuration affects no data.
        /// </summary>
        public void Process(ProcessType type, ErrorConfiguration errorConfiguration)
        {
            ConnectedServer().Store.RecordProcessing(this, type, errorConfiguration);
        }
    }

    public abstract class ModelComponentCollection : IEnumerable
    {
        internal readonly ModelComponent owner;
        internal readonly string itemElementName;
        internal readonly List<ModelComponent> items = new List<ModelComponent>();
        // ASSL items this model does not know, each with the number of known items read before it; written back unchanged.
        internal readonly List<KeyValuePair<int, XmlElement>> unmodelled = new List<KeyValuePair<int, XmlElement>>();

        protected ModelComponentCollection(ModelComponent owner, string itemElementName)
        {
            this.owner = owner;
            this.itemElementName = itemElementName;
        }

        internal abstract Type ItemType { get; }

        public int Count
        {
            get { return items.Count; }
        }

        internal virtual void Attach(ModelComponent item)
        {
            item.parent = owner;
            item.ownerCollection = this;
            items.Add(item);
        }

        internal void Remove(ModelComponent item)
        {
            if (items.Remove(item))
            {
                item.parent = null;
                item.ownerCollection = null;
            }
        }

        public void Clear()
        {
            foreach (ModelComponent item in items.ToArray())
            {
                Remove(item);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class ModelComponentCollection<T> : ModelComponentCollection, IEnumerable<T> where T : ModelComponent
    {
        internal ModelComponentCollection(ModelComponent owner, string itemElementName)
            : base(owner, itemElementName)
        {
        }

        internal override Type ItemType
        {
            get { return typeof(T); }
        }

        public T this[int index]
        {
            get { return (T)items[index]; }
        }

        public int Add(T item)
        {
            Attach(item);
            return items.Count - 1;
        }

        public void Remove(T item)
        {
            base.Remove(item);
        }

        public IEnumerator<T> GetEnumerator()
        {
            foreach (ModelComponent item in items.ToArray())
            {
                yield return (T)item;
            }
        }
    }

    public class NamedComponentCollection<T> : ModelComponentCollection<T> where T : NamedComponent
    {
        internal NamedComponentCollection(ModelComponent owner, string itemElementName)
            : base(owner, itemElementName)
        {
        }

        internal override void Attach(ModelComponent item)
        {
            NamedComponent named = (NamedComponent)item;
            if (string.IsNullOrEmpty(named.ID))
            {
                named.ID = NewID(named.Name);
            }
            if (Find(named.ID) != null)
            {
                throw new ArgumentException("The collection already contains an object with the ID '" + named.ID + "'.");
            }
            base.Attach(item);
        }

        internal string NewID(string name)
        {
            string id = Utils.GetSyntacticallyValidID(name, typeof(T));
            string candidate = id;
            for (int i = 1; Find(candidate) != null; i++)
            {
                candidate = id + " " + i;
            }
            return candidate;
        }

        public T this[string id]
        {
            get
            {
                T item = Find(id);
                if (item == null)
                {
                    throw new ArgumentException("The collection has no object with the ID '" + id + "'.");
                }
                return item;
            }
        }

        public T Find(string id)
        {
            foreach (T item in items)
            {
                if (item.ID == id)
                {
                    return item;
                }
            }
            return null;
        }

        public bool Contains(string id)
        {
            return Find(id) != null;
        }

        public T FindByName(string name)
        {
            foreach (T item in items)
            {
                if (item.Name == name)
                {
                    return item;
                }
            }
            return null;
        }

        public bool ContainsName(string name)
        {
            return FindByName(name) != null;
        }

        public T GetByName(string name)
        {
            T item = FindByName(name);
            if (item == null)
            {
                throw new ArgumentException("The collection has no object named '" + name + "'.");
            }
            return item;
        }
    }
}
