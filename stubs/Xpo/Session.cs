// Stand-in for the XPO sessions and data layer, written for WINAPP from how the project calls
// XPO; not the vendor's code. A session keeps one instance per stored record, tracks new, changed
// and deleted objects, and writes them to its data layer on commit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using DevExpress.Data.Filtering;

namespace DevExpress.Xpo
{
    /// <summary>One stored object: its class, key, member values and many-to-many links, as text.</summary>
    public class DataRecord
    {
        public string TypeName;
        public string Key;
        public Dictionary<string, string> Values = new Dictionary<string, string>();
        public Dictionary<string, List<string>> Links = new Dictionary<string, List<string>>();
    }

    public interface IDataLayer
    {
        IDictionary<string, string> ModuleVersions { get; }
        IEnumerable<string> TypeNames { get; }
        IEnumerable<DataRecord> GetRecords(string typeName);
        DataRecord FindRecord(string typeName, string key);
        void PutRecord(DataRecord record);
        void RemoveRecord(string typeName, string key);
        void Flush();
    }

    public class Session : IDisposable
    {
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        readonly Dictionary<string, PersistentBase> loaded = new Dictionary<string, PersistentBase>();
        readonly List<PersistentBase> objects = new List<PersistentBase>();
        readonly HashSet<PersistentBase> newObjects = new HashSet<PersistentBase>();
        readonly HashSet<PersistentBase> changed = new HashSet<PersistentBase>();
        readonly HashSet<PersistentBase> deleted = new HashSet<PersistentBase>();
        int loading;

        public Session(IDataLayer dataLayer) { DataLayer = dataLayer; }

        public IDataLayer DataLayer { get; private set; }
        public bool IsObjectsLoading { get { return loading > 0; } }
        public bool IsObjectToDelete(object obj) { return deleted.Contains(obj); }

        internal void RegisterNew(PersistentBase obj) { newObjects.Add(obj); objects.Add(obj); }
        internal void MarkChanged(PersistentBase obj) { if (!deleted.Contains(obj) && !IsObjectsLoading) changed.Add(obj); }

        /// <summary>
        /// Save only marks the object as changed, and nothing is written until CommitChanges. An
        /// XPO Session outside a transaction behaves differently: its Save writes the object at
        /// once.
        /// </summary>
        public void Save(object obj) { MarkChanged((PersistentBase)obj); }

        /// <summary>Marks the object deleted: it leaves every collection at once, its aggregated
        /// members are deleted with it, and references to it from other collections are cleared.</summary>
        public void Delete(object obj)
        {
            PersistentBase target = (PersistentBase)obj;
            if (deleted.Contains(target)) return;
            XPClassInfo info = XPClassInfo.Get(target.GetType());
            var members = info.Collections.Select(c => info.GetCollection(c.Name))
                .Select(c => new { Collection = c, Items = c.IsManyToMany ? target.GetLinks(c.Name).ToList() : new XPCollection(target, c.Name).Cast<PersistentBase>().ToList() })
                .ToList();
            deleted.Add(target);
            changed.Remove(target);
            if (newObjects.Remove(target)) objects.Remove(target);
            // Leaving its owners' collections clears its references through their setters.
            foreach (XPMemberInfo reference in info.Members.Where(m => m.IsReference && m.Member.IsDefined(typeof(AssociationAttribute), true)))
                reference.SetValue(target, null);
            foreach (var member in members)
                foreach (PersistentBase item in member.Items)
                {
                    if (member.Collection.IsManyToMany)
                    {
                        item.GetLinks(member.Collection.OtherCollection).Remove(target);
                        MarkChanged(item);
                    }
                    else if (member.Collection.Aggregated) Delete(item);
                    else member.Collection.ReferenceMember.SetValue(item, null);
                }
        }

        /// <summary>Every live object of the type (and the types under it) that fits the criteria,
        /// stored ones first in stored order, then the new ones.</summary>
        public List<object> GetObjects(Type type, CriteriaOperator criteria)
        {
            foreach (string typeName in StoredTypeNames(type))
                foreach (DataRecord record in DataLayer.GetRecords(typeName).ToList()) Load(record);
            return objects.Where(o => type.IsInstanceOfType(o) && !deleted.Contains(o) && (ReferenceEquals(criteria, null) || criteria.Fit(o)))
                .Cast<object>().ToList();
        }

        public T FindObject<T>(CriteriaOperator criteria) { return (T)FindObject(typeof(T), criteria); }
        public object FindObject(Type type, CriteriaOperator criteria) { return GetObjects(type, criteria).FirstOrDefault(); }

        public T GetObjectByKey<T>(object key) { return (T)GetObjectByKey(typeof(T), key); }

        /// <summary>A key that cannot be turned into the key member's type finds nothing; a null
        /// string key finds the record stored under the empty key.</summary>
        public object GetObjectByKey(Type type, object key)
        {
            XPMemberInfo keyMember = XPClassInfo.Get(type).KeyMember;
            if (keyMember == null) return null;
            string keyText;
            try
            {
                object converted = keyMember.MemberType == typeof(Guid) ? (key is Guid ? key : new Guid(Convert.ToString(key)))
                    : Convert.ChangeType(key, keyMember.MemberType, CultureInfo.InvariantCulture);
                keyText = ToText(converted) ?? "";
            }
            catch (FormatException) { return null; }
            catch (InvalidCastException) { return null; }
            catch (OverflowException) { return null; }
            PersistentBase held = objects.FirstOrDefault(o => type.IsInstanceOfType(o) && !deleted.Contains(o) && KeyOf(o) == keyText);
            if (held != null) return held;
            foreach (string typeName in StoredTypeNames(type))
            {
                DataRecord record = DataLayer.FindRecord(typeName, keyText);
                if (record != null)
                {
                    PersistentBase found = Load(record);
                    return deleted.Contains(found) ? null : found;
                }
            }
            return null;
        }

        /// <summary>Writes every new or changed object (after its OnSaving) and removes the deleted
        /// ones. A key that another record holds is refused before anything is written.</summary>
        public virtual void CommitChanges()
        {
            List<PersistentBase> saved = new List<PersistentBase>();
            HashSet<PersistentBase> seen = new HashSet<PersistentBase>();
            while (true)
            {
                List<PersistentBase> next = objects.Where(o => (newObjects.Contains(o) || changed.Contains(o)) && !deleted.Contains(o) && !seen.Contains(o)).ToList();
                if (next.Count == 0) break;
                foreach (PersistentBase obj in next)
                {
                    seen.Add(obj);
                    obj.IsSaving = true;
                    try { obj.RaiseSaving(); }
                    finally { obj.IsSaving = false; }
                    saved.Add(obj);
                }
            }
            ILookup<string, PersistentBase> byKey = saved.ToLookup(ReferenceOf);
            foreach (PersistentBase obj in saved)
            {
                string key = KeyOf(obj);
                if (obj.storedKey != key && (byKey[ReferenceOf(obj)].Count() > 1 || DataLayer.FindRecord(obj.GetType().FullName, key) != null
                    && !deleted.Any(d => d.GetType() == obj.GetType() && d.storedKey == key)))
                    throw new InvalidOperationException("A " + obj.GetType().Name + " with the key '" + key + "' already exists.");
            }
            foreach (PersistentBase obj in deleted)
            {
                if (obj.storedKey != null)
                {
                    DataLayer.RemoveRecord(obj.GetType().FullName, obj.storedKey);
                    loaded.Remove(obj.GetType().FullName + "|" + obj.storedKey);
                }
                objects.Remove(obj);
            }
            foreach (PersistentBase obj in saved)
            {
                string typeName = obj.GetType().FullName, key = KeyOf(obj);
                if (obj.storedKey != null && obj.storedKey != key)
                {
                    DataLayer.RemoveRecord(typeName, obj.storedKey);
                    loaded.Remove(typeName + "|" + obj.storedKey);
                }
                DataLayer.PutRecord(ToRecord(obj));
                obj.storedKey = key;
                loaded[typeName + "|" + key] = obj;
            }
            newObjects.Clear();
            changed.Clear();
            deleted.Clear();
            DataLayer.Flush();
        }

        /// <summary>Forgets every object and change, so the next read comes from the data layer.</summary>
        public void DropChanges()
        {
            loaded.Clear();
            objects.Clear();
            newObjects.Clear();
            changed.Clear();
            deleted.Clear();
        }

        /// <summary>
        /// Dispose does nothing in this stub, so the session keeps its objects and pending changes
        /// and can still be used. A disposed XPO session releases them instead.
        /// </summary>
        public void Dispose() { }

        internal static string KeyOf(PersistentBase obj)
        {
            XPMemberInfo keyMember = XPClassInfo.Get(obj.GetType()).KeyMember;
            return keyMember == null ? "" : ToText(keyMember.GetValue(obj)) ?? "";
        }

        internal static string ReferenceOf(PersistentBase obj) { return obj.GetType().FullName + "|" + KeyOf(obj); }

        internal PersistentBase GetObjectByReference(string reference)
        {
            PersistentBase held;
            if (loaded.TryGetValue(reference, out held)) return deleted.Contains(held) ? null : held;
            int bar = reference.IndexOf('|');
            DataRecord record = DataLayer.FindRecord(reference.Substring(0, bar), reference.Substring(bar + 1));
            return record == null ? null : Load(record);
        }

        PersistentBase Load(DataRecord record)
        {
            string id = record.TypeName + "|" + record.Key;
            PersistentBase obj;
            if (loaded.TryGetValue(id, out obj)) return obj;
            Type type = ResolveType(record.TypeName);
            if (type == null) return null;
            loading++;
            try
            {
                obj = (PersistentBase)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { this }, null);
                loaded[id] = obj;
                objects.Add(obj);
                obj.storedKey = record.Key;
                obj.pendingLinks = record.Links;
                obj.IsLoading = true;
                foreach (XPMemberInfo member in XPClassInfo.Get(type).Members)
                {
                    string text;
                    if (!record.Values.TryGetValue(member.Name, out text)) continue;
                    object value = FromText(member, text);
                    if (value != null || !member.MemberType.IsValueType || Nullable.GetUnderlyingType(member.MemberType) != null)
                        member.SetValue(obj, value);
                }
                obj.RaiseLoaded();
                obj.IsLoading = false;
            }
            finally { loading--; }
            return obj;
        }

        DataRecord ToRecord(PersistentBase obj)
        {
            XPClassInfo info = XPClassInfo.Get(obj.GetType());
            DataRecord record = new DataRecord { TypeName = obj.GetType().FullName, Key = KeyOf(obj) };
            foreach (XPMemberInfo member in info.Members)
            {
                object value = member.GetValue(obj);
                if (member.Converter != null) value = member.Converter.ConvertToStorageType(value);
                PersistentBase reference = value as PersistentBase;
                string text = reference != null ? (deleted.Contains(reference) ? null : ReferenceOf(reference)) : ToText(value);
                if (text != null) record.Values[member.Name] = text;
            }
            foreach (XPCollectionInfo collection in info.Collections)
            {
                if (obj.links.ContainsKey(collection.Name))
                    record.Links[collection.Name] = obj.GetLinks(collection.Name).Select(ReferenceOf).ToList();
                else if (obj.pendingLinks != null && obj.pendingLinks.ContainsKey(collection.Name))
                    record.Links[collection.Name] = obj.pendingLinks[collection.Name];
            }
            return record;
        }

        static string ToText(object value)
        {
            if (value == null) return null;
            if (value is byte[]) return Convert.ToBase64String((byte[])value);
            if (value is DateTime) return ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
            if (value is double) return ((double)value).ToString("R", CultureInfo.InvariantCulture);
            IFormattable formattable = value as IFormattable;
            return formattable != null && !(value is Enum) ? formattable.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
        }

        object FromText(XPMemberInfo member, string text)
        {
            Type type = member.Converter != null ? member.Converter.StorageType : member.MemberType;
            type = Nullable.GetUnderlyingType(type) ?? type;
            object value;
            if (typeof(PersistentBase).IsAssignableFrom(type)) value = GetObjectByReference(text);
            else if (type == typeof(string)) value = text;
            else if (type == typeof(byte[])) value = Convert.FromBase64String(text);
            else if (type == typeof(DateTime)) value = DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            else if (type == typeof(Guid)) value = new Guid(text);
            else if (type.IsEnum) value = Enum.Parse(type, text);
            else value = Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            return member.Converter != null ? member.Converter.ConvertFromStorageType(value) : value;
        }

        /// <summary>The stored class names of the type and the types under it.</summary>
        List<string> StoredTypeNames(Type type)
        {
            return DataLayer.TypeNames.Where(n => { Type stored = ResolveType(n); return stored != null && type.IsAssignableFrom(stored); }).ToList();
        }

        internal static Type ResolveType(string name)
        {
            lock (types)
            {
                Type type;
                if (!types.TryGetValue(name, out type))
                {
                    type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
                    if (type != null) types[name] = type;
                }
                return type;
            }
        }
    }

    /// <summary>A session whose changes reach the data layer together, on CommitChanges.</summary>
    public class UnitOfWork : Session
    {
        public UnitOfWork(IDataLayer dataLayer) : base(dataLayer) { }
    }
}
