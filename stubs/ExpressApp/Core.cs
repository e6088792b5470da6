// Stand-in for the DevExpress.ExpressApp core (modules, updaters, object spaces, views and
// controllers), written for WINAPP from how the project calls it; not the vendor's code.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.DC;
using DevExpress.Xpo;

namespace DevExpress.ExpressApp.DC
{
    /// <summary>The persistent classes that the application's modules declare.</summary>
    public interface ITypesInfo
    {
        IList<Type> PersistentTypes { get; }
    }
}

namespace DevExpress.ExpressApp
{
    public enum ViewType { Any, ListView, DetailView }
    public enum Nesting { Any, Root, Nested }

    public static class XafTypesInfo
    {
        class TypesInfo : ITypesInfo
        {
            readonly List<Type> types = new List<Type>();
            public IList<Type> PersistentTypes { get { return types; } }
        }
        static readonly ITypesInfo instance = new TypesInfo();
        public static ITypesInfo Instance { get { return instance; } }
    }

    /// <summary>A module: its assembly holds its persistent classes, controllers and updaters.</summary>
    public abstract class ModuleBase : Component
    {
        readonly List<Type> requiredModuleTypes = new List<Type>();
        public IList<Type> RequiredModuleTypes { get { return requiredModuleTypes; } }
        public string Name { get { return GetType().FullName; } }
        public Version Version { get { return GetType().Assembly.GetName().Version; } }
    }

    /// <summary>A unit of work with the objects a view shows.</summary>
    public class ObjectSpace : IDisposable
    {
        public ObjectSpace(UnitOfWork unitOfWork, ITypesInfo typesInfo)
        {
            Session = unitOfWork;
            TypesInfo = typesInfo;
        }
        public UnitOfWork Session { get; private set; }
        public ITypesInfo TypesInfo { get; private set; }
        public event EventHandler Refreshed;

        public IList<T> GetObjects<T>(CriteriaOperator criteria = null) { return GetObjects(typeof(T), criteria).Cast<T>().ToList(); }
        public IList<object> GetObjects(Type type, CriteriaOperator criteria) { return Session.GetObjects(type, criteria); }
        public object CreateObject(Type type) { return Activator.CreateInstance(type, Session); }
        /// <summary>The same record in this object space.</summary>
        public object GetObject(object obj)
        {
            PersistentBase persistent = obj as PersistentBase;
            if (persistent == null || persistent.Session == Session) return obj;
            XPMemberInfo key = XPClassInfo.Get(obj.GetType()).KeyMember;
            return Session.GetObjectByKey(obj.GetType(), key.GetValue(obj));
        }
        public void SetModified(object obj) { if (obj != null) Session.Save(obj); }
        public void Delete(object obj) { Session.Delete(obj); }
        public void CommitChanges() { Session.CommitChanges(); }
        /// <summary>Drops what this object space holds, so the views read the stored data again.</summary>
        public void Refresh()
        {
            Session.DropChanges();
            if (Refreshed != null) Refreshed(this, EventArgs.Empty);
        }
        public void Dispose() { Session.Dispose(); }
    }

    /// <summary>The objects of a list view: every object of its type that fits every criterion.</summary>
    public class CollectionSource
    {
        readonly CriteriaDictionary criteria = new CriteriaDictionary();
        public CollectionSource(ObjectSpace objectSpace, Type objectType)
        {
            ObjectSpace = objectSpace;
            ObjectType = objectType;
            criteria.Changed += (s, e) => { if (CriteriaApplied != null) CriteriaApplied(this, EventArgs.Empty); };
        }
        public ObjectSpace ObjectSpace { get; private set; }
        public Type ObjectType { get; private set; }
        public CriteriaDictionary Criteria { get { return criteria; } }
        public event EventHandler CriteriaApplied;
        public virtual IList<object> GetObjects()
        {
            return ObjectSpace.GetObjects(ObjectType, null).Where(o => criteria.Values.All(c => ReferenceEquals(c, null) || c.Fit(o))).ToList();
        }
    }

    /// <summary>The objects of a nested list view: the members of one collection of its owner.</summary>
    public class PropertyCollectionSource : CollectionSource
    {
        public PropertyCollectionSource(ObjectSpace objectSpace, Type objectType, object masterObject, string propertyName)
            : base(objectSpace, objectType)
        {
            MasterObject = masterObject;
            PropertyName = propertyName;
        }
        public object MasterObject { get; private set; }
        public string PropertyName { get; private set; }
        public XPCollection Collection { get { return (XPCollection)MasterObject.GetType().GetProperty(PropertyName).GetValue(MasterObject, null); } }
        public override IList<object> GetObjects() { return Collection.Cast<object>().ToList(); }
    }

    public class CriteriaDictionary : Dictionary<string, CriteriaOperator>
    {
        public event EventHandler Changed;
        public new CriteriaOperator this[string key]
        {
            get { return base[key]; }
            set { base[key] = value; OnChanged(); }
        }
        public new void Clear() { base.Clear(); OnChanged(); }
        void OnChanged() { if (Changed != null) Changed(this, EventArgs.Empty); }
    }

    public abstract class View : IDisposable
    {
        protected View(string id, ObjectSpace objectSpace, Type objectType, bool isRoot)
        {
            Id = id;
            ObjectSpace = objectSpace;
            ObjectType = objectType;
            IsRoot = isRoot;
        }
        public string Id { get; private set; }
        public ObjectSpace ObjectSpace { get; private set; }
        public Type ObjectType { get; private set; }
        public bool IsRoot { get; private set; }
        public object CurrentObject { get; set; }
        public virtual void Dispose() { }
    }

    public class ListView : View
    {
        /// <summary>Id "&lt;Class&gt;_ListView", or "&lt;Owner&gt;_&lt;Collection&gt;_ListView" for a nested list.</summary>
        public ListView(CollectionSource collectionSource, bool isRoot)
            : base((collectionSource is PropertyCollectionSource ? ((PropertyCollectionSource)collectionSource).MasterObject.GetType().Name + "_"
                + ((PropertyCollectionSource)collectionSource).PropertyName : collectionSource.ObjectType.Name) + "_ListView",
                collectionSource.ObjectSpace, collectionSource.ObjectType, isRoot)
        {
            CollectionSource = collectionSource;
        }
        public CollectionSource CollectionSource { get; private set; }
    }

    public class DetailView : View
    {
        public DetailView(ObjectSpace objectSpace, object obj, bool isRoot)
            : base(obj.GetType().Name + "_DetailView", objectSpace, obj.GetType(), isRoot)
        {
            CurrentObject = obj;
        }
    }

    public abstract class Controller : Component
    {
        readonly List<ActionBase> actions = new List<ActionBase>();
        public XafApplication Application { get; set; }
        public IList<ActionBase> Actions { get { return actions; } }
        public bool Active { get; protected set; }
        public event EventHandler Activated;

        protected void RegisterActions(IContainer container)
        {
            foreach (ActionBase action in container.Components.OfType<ActionBase>())
            {
                action.Controller = this;
                actions.Add(action);
            }
        }
        protected void OnActivated()
        {
            Active = true;
            if (Activated != null) Activated(this, EventArgs.Empty);
        }
        public void Deactivate() { Active = false; }
    }

    /// <summary>A controller of one view; it is active when its TargetViewId (if set) is the view's.</summary>
    public class ViewController : Controller
    {
        public View View { get; private set; }
        public string TargetViewId { get; set; }
        public void SetView(View view)
        {
            View = view;
            // Only TargetViewId decides whether the controller activates in this stub, so every
            // other controller is active in every view; XAF's ViewController also checks its
            // target object type, view type and nesting.
            if (string.IsNullOrEmpty(TargetViewId) || TargetViewId == view.Id) OnActivated();
        }
    }
}

namespace DevExpress.ExpressApp.Updating
{
    /// <summary>Brings the data of one module up to date.</summary>
    public abstract class ModuleUpdater
    {
        protected ModuleUpdater(Session session, Version currentDBVersion)
        {
            Session = session;
            CurrentDBVersion = currentDBVersion;
        }
        public Session Session { get; private set; }
        public Version CurrentDBVersion { get; private set; }
        public virtual void UpdateDatabaseAfterUpdateSchema() { }
    }
}
