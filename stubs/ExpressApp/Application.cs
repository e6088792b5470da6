// Stand-in for the DevExpress.ExpressApp application and its database updater, written for
// WINAPP from how the project and its application class use them; not the vendor's code.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Updating;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;

namespace DevExpress.ExpressApp
{
    public class DatabaseVersionMismatchEventArgs : EventArgs
    {
        public DatabaseVersionMismatchEventArgs(DatabaseUpdater updater) { Updater = updater; }
        public DatabaseUpdater Updater { get; private set; }
        public bool Handled { get; set; }
    }

    /// <summary>Runs every module updater found in the modules' assemblies, then records the
    /// modules' versions in the data store.</summary>
    public class DatabaseUpdater
    {
        readonly XafApplication application;
        public DatabaseUpdater(XafApplication application) { this.application = application; }
        public void Update()
        {
            IDataLayer dataLayer = application.DataLayer;
            UnitOfWork unitOfWork = new UnitOfWork(dataLayer);
            Version stored = dataLayer.ModuleVersions.Count == 0 ? new Version(0, 0) : dataLayer.ModuleVersions.Values.Select(v => new Version(v)).Min();
            foreach (Type updaterType in application.ModuleAssemblies.SelectMany(a => a.GetTypes())
                .Where(t => typeof(ModuleUpdater).IsAssignableFrom(t) && !t.IsAbstract))
            {
                ModuleUpdater updater = (ModuleUpdater)Activator.CreateInstance(updaterType, unitOfWork, stored);
                updater.UpdateDatabaseAfterUpdateSchema();
            }
            foreach (ModuleBase module in application.Modules) dataLayer.ModuleVersions[module.Name] = module.Version.ToString();
            unitOfWork.CommitChanges();
        }
    }

    public abstract class XafApplication : Component
    {
        readonly List<ModuleBase> modules = new List<ModuleBase>();
        public string ApplicationName { get; set; }
        public string ConnectionString { get; set; }
        public SecurityComplex Security { get; set; }
        public IList<ModuleBase> Modules { get { return modules; } }
        public IDataLayer DataLayer { get; private set; }
        public event EventHandler<DatabaseVersionMismatchEventArgs> DatabaseVersionMismatch;

        public IEnumerable<Assembly> ModuleAssemblies { get { return modules.Select(m => m.GetType().Assembly).Distinct(); } }

        /// <summary>Adds the modules that the modules require, opens the data store and sets up security.</summary>
        public virtual void Setup()
        {
            for (int i = 0; i < modules.Count; i++)
                foreach (Type required in modules[i].RequiredModuleTypes)
                    if (!modules.Any(m => m.GetType() == required)) modules.Add((ModuleBase)Activator.CreateInstance(required));
            DataLayer = new XmlFileDataLayer(ConnectionString);
            foreach (Type type in ModuleAssemblies.SelectMany(a => a.GetTypes()).Where(t => typeof(PersistentBase).IsAssignableFrom(t) && !t.IsAbstract))
                if (!XafTypesInfo.Instance.PersistentTypes.Contains(type)) XafTypesInfo.Instance.PersistentTypes.Add(type);
            SecuritySystem.Instance = Security;
            SecuritySystem.CurrentUser = null;
        }

        /// <summary>Raises DatabaseVersionMismatch when the store is new or older than a module.</summary>
        public void CheckCompatibility()
        {
            bool mismatch = modules.Any(m =>
            {
                string stored;
                return !DataLayer.ModuleVersions.TryGetValue(m.Name, out stored) || new Version(stored) < m.Version;
            });
            if (!mismatch) return;
            DatabaseVersionMismatchEventArgs args = new DatabaseVersionMismatchEventArgs(new DatabaseUpdater(this));
            if (DatabaseVersionMismatch != null) DatabaseVersionMismatch(this, args);
            if (!args.Handled) throw new InvalidOperationException("The database is older than the application's modules and was not updated.");
        }

        public ObjectSpace CreateObjectSpace() { return new ObjectSpace(new UnitOfWork(DataLayer), XafTypesInfo.Instance); }

        /// <summary>Logs the user on; throws AuthenticationException for a wrong name or password.</summary>
        public void Logon(string userName, string password) { Security.Logon(CreateObjectSpace(), userName, password); }

        /// <summary>The classes with [DefaultClassOptions], by navigation group, that the user may navigate to.</summary>
        public IEnumerable<IGrouping<string, Type>> GetNavigationItems()
        {
            return XafTypesInfo.Instance.PersistentTypes
                .Where(t => t.IsDefined(typeof(DefaultClassOptionsAttribute), false) && SecuritySystem.IsGranted(t, ObjectAccess.Navigate))
                .GroupBy(t => { NavigationItemAttribute item = t.GetCustomAttribute<NavigationItemAttribute>(); return item == null ? "Default" : item.Group; });
        }

        /// <summary>Every controller of every module, each with the view set; those that fit it are active.</summary>
        public IList<ViewController> CreateControllers(View view)
        {
            List<ViewController> controllers = new List<ViewController>();
            foreach (Type type in ModuleAssemblies.SelectMany(a => a.GetTypes())
                .Where(t => typeof(ViewController).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null))
            {
                ViewController controller = (ViewController)Activator.CreateInstance(type);
                controller.Application = this;
                controller.SetView(view);
                controllers.Add(controller);
            }
            return controllers;
        }
    }
}
