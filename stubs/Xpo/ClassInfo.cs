// Stand-in for the XPO class metadata, written for WINAPP from how the project calls XPO; not the
// vendor's code. It finds a persistent class's key, stored members and associations by reflection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DevExpress.Xpo.Metadata;

namespace DevExpress.Xpo
{
    /// <summary>One stored member: a read-write property or a [Persistent] field.</summary>
    public class XPMemberInfo
    {
        internal XPMemberInfo(MemberInfo member, string name)
        {
            Member = member;
            Name = name;
            Type type = member is PropertyInfo ? ((PropertyInfo)member).PropertyType : ((FieldInfo)member).FieldType;
            MemberType = type;
            ValueConverterAttribute converter = member.GetCustomAttribute<ValueConverterAttribute>();
            if (converter != null) Converter = (ValueConverter)Activator.CreateInstance(converter.ConverterType);
            IsKey = member.IsDefined(typeof(KeyAttribute), true);
        }
        public MemberInfo Member { get; private set; }
        public string Name { get; private set; }
        public Type MemberType { get; private set; }
        public ValueConverter Converter { get; private set; }
        public bool IsKey { get; private set; }
        public bool IsReference { get { return typeof(PersistentBase).IsAssignableFrom(MemberType); } }
        public object GetValue(object obj)
        {
            PropertyInfo property = Member as PropertyInfo;
            return property != null ? property.GetValue(obj, null) : ((FieldInfo)Member).GetValue(obj);
        }
        public void SetValue(object obj, object value)
        {
            PropertyInfo property = Member as PropertyInfo;
            if (property != null) property.SetValue(obj, value, null);
            else ((FieldInfo)Member).SetValue(obj, value);
        }
    }

    /// <summary>A collection member and the other end of its association.</summary>
    public class XPCollectionInfo
    {
        public string Name;
        public string AssociationName;
        public Type ElementType;
        public bool Aggregated;
        /// <summary>The element's reference back to the owner (one-to-many).</summary>
        public XPMemberInfo ReferenceMember;
        /// <summary>The element's collection back to the owner (many-to-many).</summary>
        public string OtherCollection;
        public bool IsManyToMany { get { return ReferenceMember == null; } }
    }

    public class XPClassInfo
    {
        static readonly Dictionary<Type, XPClassInfo> cache = new Dictionary<Type, XPClassInfo>();
        const BindingFlags Instance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static XPClassInfo Get(Type type)
        {
            lock (cache)
            {
                XPClassInfo info;
                if (!cache.TryGetValue(type, out info))
                {
                    info = new XPClassInfo(type);
                    cache[type] = info;
                }
                return info;
            }
        }

        XPClassInfo(Type type)
        {
            ClassType = type;
            Members = new List<XPMemberInfo>();
            Collections = new List<XPCollectionInfo>();
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(PersistentBase); t = t.BaseType) chain.Insert(0, t);
            foreach (Type t in chain)
            {
                foreach (MemberInfo member in t.GetMembers(Instance | BindingFlags.DeclaredOnly))
                {
                    PersistentAttribute persistent = member.GetCustomAttribute<PersistentAttribute>();
                    PropertyInfo property = member as PropertyInfo;
                    FieldInfo field = member as FieldInfo;
                    if (property != null && typeof(XPCollection).IsAssignableFrom(property.PropertyType))
                    {
                        AssociationAttribute association = property.GetCustomAttribute<AssociationAttribute>();
                        if (association != null)
                            Collections.Add(new XPCollectionInfo
                            {
                                Name = property.Name,
                                AssociationName = association.Name,
                                ElementType = association.ElementType ?? property.PropertyType.GetGenericArguments().FirstOrDefault(),
                                Aggregated = property.IsDefined(typeof(AggregatedAttribute), true)
                            });
                        continue;
                    }
                    bool stored = property != null
                        ? property.GetIndexParameters().Length == 0 && property.CanRead && property.CanWrite
                          && (persistent != null || (property.GetGetMethod() != null && property.GetSetMethod() != null))
                          && !property.IsDefined(typeof(PersistentAliasAttribute), true)
                        : field != null && persistent != null;
                    if (stored)
                        Members.Add(new XPMemberInfo(member, persistent != null && persistent.MapTo != null ? persistent.MapTo : member.Name));
                }
            }
            KeyMember = Members.FirstOrDefault(m => m.IsKey);
        }

        public Type ClassType { get; private set; }
        public XPMemberInfo KeyMember { get; private set; }
        /// <summary>
        /// Members holds only the stored members, and collections are kept apart in Collections.
        /// XPO's Members also lists non-persistent and collection members, and PersistentProperties
        /// is the stored subset there.
        /// </summary>
        public List<XPMemberInfo> Members { get; private set; }
        public List<XPCollectionInfo> Collections { get; private set; }

        /// <summary>The collection of this name, with the other end of its association resolved.</summary>
        public XPCollectionInfo GetCollection(string name)
        {
            XPCollectionInfo collection = Collections.FirstOrDefault(c => c.Name == name);
            if (collection == null) throw new InvalidOperationException(ClassType.Name + " has no association collection " + name);
            if (collection.ReferenceMember == null && collection.OtherCollection == null)
            {
                XPClassInfo other = Get(collection.ElementType);
                collection.ReferenceMember = other.Members.FirstOrDefault(m => m.IsReference
                    && m.MemberType.IsAssignableFrom(ClassType) && AssociationOf(m.Member) == collection.AssociationName);
                if (collection.ReferenceMember == null)
                {
                    XPCollectionInfo back = other.Collections.FirstOrDefault(c => c.AssociationName == collection.AssociationName);
                    if (back == null) throw new InvalidOperationException("Association " + collection.AssociationName + " has no other end in " + other.ClassType.Name);
                    collection.OtherCollection = back.Name;
                }
            }
            return collection;
        }

        static string AssociationOf(MemberInfo member)
        {
            AssociationAttribute association = member.GetCustomAttribute<AssociationAttribute>();
            return association == null ? null : association.Name;
        }
    }
}
