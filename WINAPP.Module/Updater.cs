/*
 * Seeds security and reports after each schema update. The administrator user and the
 * Administrators and Users roles are looked up by name and created only if missing. Each role's
 * stored permissions are then deleted and added again from the fixed list below. Finally the
 * administrator is given the admin role, and three reports are created from embedded layouts when
 * no report with that name exists yet. Because everything is found by name or rebuilt, the method
 * can run again on an existing database.
 */
namespace WINAPP.Module {
    using System;
    using System.Reflection;
    using DevExpress.ExpressApp;    
    using DevExpress.Xpo;
    using DevExpress.Data.Filtering;
    using DevExpress.ExpressApp.Reports;
    using DevExpress.Persistent.Validation;
    using DevExpress.ExpressApp.Updating;
    using DevExpress.Persistent.BaseImpl;
    using DevExpress.ExpressApp.Security;
    using System.Security.Permissions;

    public class Updater : ModuleUpdater {
        public Updater(Session session, Version currentDBVersion) :
            base(session, currentDBVersion) { }
        public override void UpdateDatabaseAfterUpdateSchema() {
            base.UpdateDatabaseAfterUpdateSchema();

            // Looking the user up by name lets a rerun reuse the existing account. Only a newly
            // created account gets the initial password set here.
            User userAdmin = Session.FindObject<User>(new BinaryOperator("UserName", "administrator"));
            if (userAdmin == null) {
                userAdmin = new User(Session);
                userAdmin.UserName = "administrator";
                userAdmin.FirstName = "administrator";
                userAdmin.SetPassword("000000");
            }

            Role roleAdmin = Session.FindObject<Role>(new BinaryOperator("Name", "Administrators"));
            if (roleAdmin == null) {
                roleAdmin = new Role(Session);
                roleAdmin.Name = "Administrators";
            }

            Role roleUser = Session.FindObject<Role>(new BinaryOperator("Name", "Users"));
            if (roleUser == null) {
                roleUser = new Role(Session);
                roleUser.Name = "Users";
            }

            // Emptying both permission collections first means the adds below form the complete
            // set on every run, rather than piling on top of earlier ones.
            while (roleAdmin.PersistentPermissions.Count > 0) {
                Session.Delete(roleAdmin.PersistentPermissions[0]);
            }

            while (roleUser.PersistentPermissions.Count > 0) {
                Session.Delete(roleUser.PersistentPermissions[0]);
            }

            // Administrators get full access to every object type and may edit the application
            // model.
            roleAdmin.AddPermission(new ObjectAccessPermission(typeof(object), ObjectAccess.AllAccess));
            roleAdmin.AddPermission(new EditModelPermission(ModelAccessModifier.Allow));
            roleAdmin.Save();

            // Users are denied model editing and start with full object access. Specific denials
            // then cover deleting any object, changing or navigating to User objects, and any
            // access to Role objects.
            roleUser.AddPermission(new EditModelPermission(ModelAccessModifier.Deny));
            roleUser.AddPermission(new ObjectAccessPermission(typeof(object), ObjectAccess.AllAccess));
            roleUser.AddPermission(new ObjectAccessPermission(typeof(object), ObjectAccess.Delete, ObjectAccessModifier.Deny));
            roleUser.AddPermission(new ObjectAccessPermission(typeof(User), ObjectAccess.ChangeAccess, ObjectAccessModifier.Deny));
            roleUser.AddPermission(new ObjectAccessPermission(typeof(User), ObjectAccess.Navigate, ObjectAccessModifier.Deny));
            roleUser.AddPermission(new ObjectAccessPermission(typeof(Role), ObjectAccess.AllAccess, ObjectAccessModifier.Deny));
            roleUser.Save();

            userAdmin.Roles.Add(roleAdmin);
            userAdmin.Save();

            // Each name must match an embedded layout file, for example "Customer List" is read
            // from the resource "WINAPP.Module.EmbeddedReports.Customer List.repx".
            CreateReport("Project Task Summary");
            CreateReport("Project Manager List");
            CreateReport("Customer List");
        }
        private void CreateReport(string reportName) {
            ReportData reportData = Session.FindObject<ReportData>(new BinaryOperator("Name", reportName));
            if (reportData == null) {
                reportData = new ReportData(Session);
                XafReport report = new XafReport();
                report.ReportName = reportName;
                // The report gets its own object space on a new unit of work over the same data
                // layer as the updater's session, and it is disposed once the layout has been
                // saved.
                report.ObjectSpace = new DevExpress.ExpressApp.ObjectSpace(new UnitOfWork(Session.DataLayer), DevExpress.ExpressApp.XafTypesInfo.Instance);
                using (System.IO.Stream layout = GetType().Assembly.GetManifestResourceStream("WINAPP.Module.EmbeddedReports." + reportName + ".repx"))
                    report.LoadLayout(layout);
                reportData.SaveXtraReport(report);
                // Disposing the object space also disposes its unit of work.
                report.ObjectSpace.Dispose();
                reportData.Save();
            }
        }
    }
}
