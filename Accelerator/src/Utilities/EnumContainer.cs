/*
 * Keeps a list of integer id and string value pairs, with lookups, updates and removal by id that
 * scan the list in order and act on the first match. The container is also its own enumerator:
 * each GetEnumerator call returns a fresh container sharing the same list, so several foreach
 * loops can walk it at once, each with its own position.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Accelerator.Utilities
{
    public class EnumContainer :IEnumerable, IEnumerator
    {
        private List<EnumItem> list;

        public EnumContainer()
        {
            list = new List<EnumItem>();
        }


        #region IEnumerable and IEnumerator Area

        /// <summary>
        /// Cursor for enumeration; -1 means before the first item, so the first MoveNext lands on
        /// index 0.
        /// </summary>
        int position = -1;
        public IEnumerator GetEnumerator()
        {
            // The new object starts at position -1 but points at this same list, so items added
            // later are seen by enumerators already handed out.
            EnumContainer enumerator = new EnumContainer();
            enumerator.list = list;
            return enumerator;
        }

        public bool MoveNext()
        {
            position++;
            return (position < list.Count);
        }

        public void Reset()
        { position = -1; }

        public object Current
        {
            // Valid only after MoveNext returned true; at -1 or past the end the list indexer
            // throws.
            get { return list[(position)]; }
        }

        #endregion IEnumerable and IEnumerator Area

        public string GetValue(int ID)
        {
            // Returns null when no item has this id.
            string retVal = null;

            foreach (EnumItem enumItem in list)
            {
                if (enumItem.id == ID)
                {
                    retVal = enumItem.value;
                    break;
                }
            }

            return retVal;
        }

        public EnumItem GetEnum(int ID)
        {
            EnumItem retVal = null;

            foreach (EnumItem enumItem in list)
            {
                if (enumItem.id == ID)
                {
                    retVal = enumItem;
                    break;
                }
            }

            return retVal;
        }

        public bool UpdateValue(int ID, string Value)
        {
            bool retVal = false;

            foreach (EnumItem enumItem in list)
            {
                if (enumItem.id == ID)
                {
                    enumItem.value = Value;
                    retVal = true;
                    break;
                }
            }

            return retVal;
        }

        public void AddEnum(int ID, string Value)
        {
            // Ids are not checked for duplicates; with two items of id 5, GetValue, GetEnum,
            // UpdateValue and Remove all act on the one added first.
            list.Add(new EnumItem(ID, Value));
        }

        public void Add(EnumItem enumItem)
        {
            list.Add(enumItem);
        }

        public bool Remove(int ID)
        {
            bool retVal = false;
            EnumItem ItemToRemove = null;

            foreach (EnumItem enumItem in list)
            {
                if (enumItem.id == ID)
                {
                    ItemToRemove = enumItem;
                    retVal = true;
                    break;
                }
            }

            // Removal happens after the loop because changing a List inside its own foreach makes
            // the enumerator throw.
            if (retVal)
            {
                list.Remove(ItemToRemove);
            }

            return retVal;
        }

        public int Count()
        {
            return list.Count;
        }

        public void Clear()
        {
            list.Clear();
        }

        public bool Exists(string Value)
        {
            bool retVal = false;

            foreach (EnumItem enumItem in list)
            {
                // Compares with string equality, so case matters.
                if (enumItem.value == Value)
                {
                    retVal = true;
                    break;
                }
            }

            return retVal;
        }
        public bool Exists(int ID)
        {
            bool retVal = false;

            foreach (EnumItem enumItem in list)
            {
                if (enumItem.id == ID)
                {
                    retVal = true;
                    break;
                }
            }

            return retVal;
        }
    }

    public class EnumItem
    {
        public int id;
        public string value;

        public EnumItem(int ID, string Value)
        {
            id = ID;
            value = Value;
        }
    }

}
