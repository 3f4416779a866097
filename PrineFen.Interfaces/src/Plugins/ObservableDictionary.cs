/*
 * Wraps a private Dictionary and exposes it as an IDictionary of DictValue entries, raising change
 * notifications when content is changed through its own methods. Every successful change raises
 * CollectionChanged with Reset, never item-level Add or Remove, then PropertyChanged for "Keys"
 * and "Values", so bound views reload everything. Reads, enumeration, Keys and Values pass
 * straight to the inner dictionary. Changing a stored DictValue in place raises nothing. No
 * locking is done, and events fire on the calling thread.
 */
namespace PrineFen.Interfaces.Plugins
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;

    public class ObservableDictionary<TKey, TValue> : IDictionary<TKey, DictValue<TValue>>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        #region Public events

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Data
        /// <summary>
        /// Every member delegates here, so Dictionary rules hold unchanged: a duplicate key on Add
        /// throws, and a null key throws.
        /// </summary>
        private readonly IDictionary<TKey, DictValue<TValue>> dictionary = new Dictionary<TKey, DictValue<TValue>>();
        #endregion

        #region IEnumerable<KeyValuePair<string,object>> Members

        /// <summary>
        /// The inner enumerator is invalidated by any change made during enumeration, as with
        /// Dictionary.
        /// </summary>
        public IEnumerator<KeyValuePair<TKey, DictValue<TValue>>> GetEnumerator()
        {
            return this.dictionary.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion

        #region ICollection<KeyValuePair<string,object>> Members

        /// <summary>
        /// If the inner Add throws for a duplicate key, no event is raised, because the throw comes
        /// before notification.
        /// </summary>
        public void Add(KeyValuePair<TKey, DictValue<TValue>> item)
        {
            dictionary.Add(item);
            if (CollectionChanged != null)
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("Keys"));
                PropertyChanged(this, new PropertyChangedEventArgs("Values"));
            }
        }

        /// <summary>
        /// Count is taken before clearing so that clearing an empty dictionary raises nothing: 0
        /// returns early, while 3 notifies once.
        /// </summary>
        public void Clear()
        {
            int count = dictionary.Keys.Count;
            this.dictionary.Clear();
            if (count <= 0)
                return;

            if (CollectionChanged != null)
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("Keys"));
                PropertyChanged(this, new PropertyChangedEventArgs("Values"));
            }
        }

        /// <summary>
        /// Matches key and value together; the value is compared with the default equality
        /// comparer.
        /// </summary>
        public bool Contains(KeyValuePair<TKey, DictValue<TValue>> item)
        {
            return this.dictionary.Contains(item);
        }

        public void CopyTo(KeyValuePair<TKey, DictValue<TValue>>[] array, int arrayIndex)
        {
            this.dictionary.CopyTo(array, arrayIndex);
        }

        public bool Remove(KeyValuePair<TKey, DictValue<TValue>> item)
        {
            // We can only raise the change notification if the collection has been modified
            // (i.e. the 'Remove' operation succeeded).
            bool wasChanged = dictionary.Remove(item);
            // A pair whose key exists but whose value differs is not removed and raises nothing.
            if (wasChanged == true)
            {
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Keys"));
                    PropertyChanged(this, new PropertyChangedEventArgs("Values"));
                }
            }
            return wasChanged;
        }
        public int Count
        {
            get { return this.dictionary.Count; }
        }

        public bool IsReadOnly
        {
            get { return this.dictionary.IsReadOnly; }
        }

        #endregion

        #region IDictionary<TKey,object> Members

        public bool ContainsKey(TKey key)
        {
            return this.dictionary.ContainsKey(key);
        }

        /// <summary>
        /// A duplicate key throws inside the inner Add before either event fires.
        /// </summary>
        public void Add(TKey key, DictValue<TValue> value)
        {
            dictionary.Add(key, value);
            if (CollectionChanged != null)
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("Keys"));
                PropertyChanged(this, new PropertyChangedEventArgs("Values"));
            }
        }

        /// <summary>
        /// Notifies only when a key was actually removed; a missing key returns false silently.
        /// </summary>
        public bool Remove(TKey key)
        {
            if (dictionary.Remove(key) == true)
            {
                if (CollectionChanged != null)
                    CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Keys"));
                    PropertyChanged(this, new PropertyChangedEventArgs("Values"));
                }
                return true;
            }
            return false;
        }

        public bool TryGetValue(TKey key, out DictValue<TValue> value)
        {
            return this.dictionary.TryGetValue(key, out value);
        }

        public DictValue<TValue> this[TKey key]
        {
            get
            {
                // A missing key throws KeyNotFoundException; TryGetValue avoids that.
                return this.dictionary[key];
            }
            // Notifies on every assignment, whether it adds a key, replaces a value or stores the
            // same value again.
            set
            {
                this.dictionary[key] = value;
                if (CollectionChanged != null)
                    CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Keys"));
                    PropertyChanged(this, new PropertyChangedEventArgs("Values"));
                }
            }
        }

        /// <summary>
        /// Keys and Values are live views of the inner dictionary: they follow its changes but
        /// raise no events themselves.
        /// </summary>
        public ICollection<TKey> Keys
        {
            get { return this.dictionary.Keys; }
        }

        public ICollection<DictValue<TValue>> Values
        {
            get { return this.dictionary.Values; }
        }

        #endregion

    }
}
