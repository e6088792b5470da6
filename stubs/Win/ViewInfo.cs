// Stand-in for how the DevExpress.ExpressApp.Win host reads a class for its views (members,
// captions, display texts); written for WINAPP; not the vendor's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;

namespace DevExpress.ExpressApp.Win
{
    public static class ViewInfo
    {
        /// <summary>"MyCountry" gives "My Country".</summary>
        public static string Caption(Type type) { return ModelMemberViewItem.SplitWords(type.Name); }

        /// <summary>The public instance properties a view shows, in declaration order, base classes
        /// first; without indexers, the BaseObject key and the members of PersistentBase.</summary>
        public static IList<PropertyInfo> Members(Type type)
        {
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(PersistentBase) && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
            return chain.SelectMany(t => t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                .Where(p => p.GetIndexParameters().Length == 0 && p.GetGetMethod() != null
                    && !(p.DeclaringType == typeof(BaseObject) && p.Name == "Oid"))
                .ToList();
        }

        /// <summary>The list view's columns: the [VisibleInListView(true)] members, else the simple ones.</summary>
        public static IList<PropertyInfo> ListColumns(Type type)
        {
            IList<PropertyInfo> members = Members(type);
            List<PropertyInfo> marked = members.Where(p => p.GetCustomAttributes<VisibleInListViewAttribute>(true).Any(a => a.Visible)).ToList();
            return marked.Count > 0 ? marked : members.Where(IsSimple).ToList();
        }

        static bool IsSimple(PropertyInfo p)
        {
            Type t = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime)
                || typeof(PersistentBase).IsAssignableFrom(t);
        }

        /// <summary>A member's value as text: references by their display text, dates in the
        /// DisplayFormat (else the EditMask, else dd/MM/yyyy), an unset date as nothing.</summary>
        public static string Text(object value, IModelMemberViewItem model)
        {
            if (value == null || value is IEnumerable && !(value is string) || value is Image) return "";
            if (value is PersistentBase) return ObjectText(value);
            if (value is DateTime)
            {
                if ((DateTime)value == DateTime.MinValue) return "";
                if (model.DisplayFormat == null) return ((DateTime)value).ToString(model.EditMask ?? "dd/MM/yyyy", CultureInfo.InvariantCulture);
            }
            if (model.DisplayFormat != null) return string.Format(CultureInfo.InvariantCulture, model.DisplayFormat, value);
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        /// <summary>An object's display text: its class's own ToString, else its first string
        /// property whose name ends with "Name", else its key.</summary>
        public static string ObjectText(object obj)
        {
            if (obj == null) return "";
            Type type = obj.GetType();
            if (type.GetMethod("ToString", Type.EmptyTypes).DeclaringType != typeof(object)) return obj.ToString() ?? "";
            PropertyInfo name = Members(type).FirstOrDefault(p => p.PropertyType == typeof(string) && p.Name.EndsWith("Name"));
            if (name != null) return (string)name.GetValue(obj, null) ?? "";
            XPMemberInfo key = XPClassInfo.Get(type).KeyMember;
            return key == null ? "" : Convert.ToString(key.GetValue(obj), CultureInfo.InvariantCulture);
        }
    }
}
