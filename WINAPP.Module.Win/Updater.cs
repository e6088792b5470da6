/*
 * Database update hook for this module that does nothing beyond the ModuleUpdater base; the
 * constructor passes the session and stored database version straight to the base class.
 */
using System;
using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.Xpo.DB;
using DevExpress.ExpressApp.Updating;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;

namespace WINAPP.Module.Win
{
    public class Updater : ModuleUpdater
    {
        public Updater(Session session, Version currentDBVersion) :
            base(session, currentDBVersion)
        {

        }
        public override void UpdateDatabaseAfterUpdateSchema()
        {
            base.UpdateDatabaseAfterUpdateSchema();	//'base.UpdateDatabaseAfterUpdateSchema' must be called before executing other database update operations
        }
    }
}
