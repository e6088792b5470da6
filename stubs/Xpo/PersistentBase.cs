// Stand-in for the XPO persistent base classes and collections, written for WINAPP from how the
// project calls them; not the vendor's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace DevExpress.Xpo
{
    public abstract class PersistentBase : INotifyPropertyChanged
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        internal readonly Dictionary<string, List<PersistentBase>> links = new Dictionary<string, List<PersistentBase>>();
        internal Dictionary<string, List<string>> pendingLinks;
        internal string storedKey;

        protected PersistentBase(Session session)
        {
            Session = session;
            if (!session.IsObjectsLoading)
            {
                session.RegisterNew(this);
                AfterConstruction();
            }
        }

        public Session Session { get; private set; }
        public bool IsLoading { get; internal set; }
        public bool IsSaving { get; internal set; }
        public bool IsDeleted { get { return Session.IsObjectToDelete(this); } }
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void AfterConstruction() { }
        protected virtual void OnSaving() { }
        protected virtual void OnLoaded() { }
        internal void RaiseSaving() { OnSaving(); }
        internal void RaiseLoaded() { OnLoaded(); }

        public void Save() { Session.Save(this); }
        public void Delete() { Session.Delete(this); }

        /// <summary>Assigns the field; returns whether the value changed, and then raises the
        /// change. While loading it only assigns.</summary>
        protected bool SetPropertyValue<T>(string propertyName, ref T propertyValueHolder, T newValue)
        {
            if (EqualityComparer<T>.Default.Equals(propertyValueHolder, newValue)) return false;
            T oldValue = propertyValueHolder;
            propertyValueHolder = newValue;
            if (IsLoading) return false;
            OnChanged(propertyName, oldValue, newValue);
            return true;
        }

        protected T GetPropertyValue<T>(string propertyName)
        {
            object value;
            return values.TryGetValue(propertyName, out value) && value != null ? (T)value : default(T);
        }

        protected bool SetPropertyValue<T>(string propertyName, T newValue)
        {
            T oldValue = GetPropertyValue<T>(propertyName);
            values[propertyName] = newValue;
            if (IsLoading || EqualityComparer<T>.Default.Equals(oldValue, newValue)) return false;
            OnChanged(propertyName, oldValue, newValue);
            return true;
        }

        /// <summary>
        /// In this stub a delayed value is held like any other value and is filled in when the
        /// object loads. XPO instead reads a delayed property from the database only on its first
        /// access.
        /// </summary>
        protected T GetDelayedPropertyValue<T>(string propertyName) { return GetPropertyValue<T>(propertyName); }
        protected bool SetDelayedPropertyValue<T>(string propertyName, T newValue) { return SetPropertyValue(propertyName, newValue); }

        protected void OnChanged(string propertyName) { OnChanged(propertyName, null, null); }

        protected virtual void OnChanged(string propertyName, object oldValue, object newValue)
        {
            if (IsLoading) return;
            Session.MarkChanged(this);
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        protected XPCollection GetCollection(string propertyName) { return new XPCollection(this, propertyName); }
        protected XPCollection<T> GetCollection<T>(string propertyName) { return new XPCollection<T>(this, propertyName); }

        internal List<PersistentBase> GetLinks(string collection)
        {
            List<PersistentBase> list;
            if (!links.TryGetValue(collection, out list))
            {
                list = new List<PersistentBase>();
                links[collection] = list;
                List<string> keys;
                if (pendingLinks != null && pendingLinks.TryGetValue(collection, out keys))
                    foreach (string reference in keys)
                    {
                        PersistentBase linked = Session.GetObjectByReference(reference);
                        if (linked != null) list.Add(linked);
                    }
            }
            list.RemoveAll(o => o.IsDeleted);
            return list;
        }
    }

    /// <summary>A persistent object whose key is a member marked [Key].</summary>
    public abstract class XPLiteObject : PersistentBase
    {
        protected XPLiteObject(Session session) : base(session) { }
    }

    /// <summary>A live association collection: it lists, at each read, the objects of the session
    /// that point at the owner (or are linked to it, for many-to-many).</summary>
    public class XPCollection : IList
    {
        readonly PersistentBase owner;
        readonly XPCollectionInfo info;

        public XPCollection(PersistentBase owner, string propertyName)
        {
            this.owner = owner;
            info = XPClassInfo.Get(owner.GetType()).GetCollection(propertyName);
        }

        public PersistentBase Owner { get { return owner; } }
        /// <summary>
        /// In this stub ObjectClassInfo gives the element's Type. In XPO it gives the element's
        /// XPClassInfo.
        /// </summary>
        public Type ObjectClassInfo { get { return info.ElementType; } }
        public bool IsManyToMany { get { return info.IsManyToMany; } }

        protected List<object> Items()
        {
            if (info.IsManyToMany) return owner.GetLinks(info.Name).Cast<object>().ToList();
            return owner.Session.GetObjects(info.ElementType, null)
                .Where(o => ReferenceEquals(info.ReferenceMember.GetValue(o), owner)).ToList();
        }

        public int Count { get { return Items().Count; } }
        public object this[int index] { get { return Items()[index]; } set { throw new NotSupportedException(); } }
        public IEnumerator GetEnumerator() { return Items().GetEnumerator(); }

        public int Add(object value)
        {
            PersistentBase item = (PersistentBase)value;
            if (info.IsManyToMany)
            {
                List<PersistentBase> mine = owner.GetLinks(info.Name);
                if (!mine.Contains(item)) mine.Add(item);
                List<PersistentBase> theirs = item.GetLinks(info.OtherCollection);
                if (!theirs.Contains(owner)) theirs.Add(owner);
                owner.Session.MarkChanged(owner);
                item.Session.MarkChanged(item);
            }
            else
                info.ReferenceMember.SetValue(item, owner);
            return Items().IndexOf(item);
        }

        public void Remove(object value)
        {
            PersistentBase item = (PersistentBase)value;
            if (info.IsManyToMany)
            {
                owner.GetLinks(info.Name).Remove(item);
                item.GetLinks(info.OtherCollection).Remove(owner);
                owner.Session.MarkChanged(owner);
                item.Session.MarkChanged(item);
            }
            else if (ReferenceEquals(info.ReferenceMember.GetValue(item), owner))
                info.ReferenceMember.SetValue(item, null);
        }

        public bool Contains(object value) { return Items().Contains(value); }
        public int IndexOf(object value) { return Items().IndexOf(value); }
        public void Clear() { foreach (object item in Items()) Remove(item); }
        public void Insert(int index, object value) { Add(value); }
        public void RemoveAt(int index) { Remove(this[index]); }
        public bool IsReadOnly { get { return false; } }
        public bool IsFixedSize { get { return false; } }
        public void CopyTo(Array array, int index) { Items().ToArray().CopyTo(array, index); }
        public object SyncRoot { get { return this; } }
        public bool IsSynchronized { get { return false; } }
    }

    public class XPCollection<T> : XPCollection, IEnumerable<T>
    {
        public XPCollection(PersistentBase owner, string propertyName) : base(owner, propertyName) { }
        public new T this[int index] { get { return (T)base[index]; } }
        public void Add(T item) { base.Add(item); }
        public new IEnumerator<T> GetEnumerator() { return Items().Cast<T>().GetEnumerator(); }
    }
}
