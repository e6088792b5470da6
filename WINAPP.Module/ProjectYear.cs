/*
 * ProjectYear is a lookup record keyed by a hand-entered string, holding a name, a description and
 * the master projects linked to it. Its list view edits rows inline with new rows at the bottom,
 * and each save writes the current user and time into read-only stamp fields.
 */
using System;
using System.ComponentModel;
using DevExpress.ExpressApp;
using DevExpress.Xpo;
using DevExpress.ExpressApp.DC;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Base.General;
using DevExpress.Persistent.Validation;

namespace WINAPP.Module { 
    /// <summary>
    /// ProjectYear is a lookup that groups master projects by year. Its key is a user-entered
    /// string, not a date.
    /// </summary>
    [DefaultClassOptions]
    [CustomAttribute("DefaultListViewShowAutoFilterRow", "False")]
    [CustomAttribute("DefaultListViewAllowEdit", "True")]
    [CustomAttribute("DefaultListViewNewItemRowPosition", "Bottom")]
    [CustomAttribute("ImageName", "calendartoday")]
    [NavigationItem("Settings")]
    public class ProjectYear : XPLiteObject {
        public ProjectYear(Session session) : base(session) {
        }
        /// <summary>
        /// There is no generated Oid, so this field is the row's whole identity; it must be set and
        /// unique before saving.
        /// </summary>
        private string projectYearID;
        /// <summary>
        /// Because the key is a string, sorting by it is textual.
        /// </summary>
        [Key]
        [VisibleInListView(true)]
        public string ProjectYearID {
            get { return projectYearID; }
            set { SetPropertyValue("ProjectYearID", ref projectYearID, value); }
        }
        private string projectYearName;
        /// <summary>
        /// ImmediatePostData pushes the name to the object as soon as it is edited.
        /// </summary>
        [ImmediatePostData]
        [VisibleInListView(true)]
        public string ProjectYearName {
            get { return projectYearName; }
            set { 
                SetPropertyValue("ProjectYearName", ref projectYearName, value); 
            }
        }
        
        /// <summary>
        /// These are the master projects linked to this year through the
        /// "ProjectYear-MasterProjects" association.
        /// </summary>
        [Association(@"ProjectYear-MasterProjects", typeof(MasterProject))]
        public XPCollection MasterProjects {
            // The string passed to GetCollection must equal the property name, and the association
            // name must match the one on MasterProject.
            get { return GetCollection("MasterProjects"); }
        }
        private string description;
        [ImmediatePostData]
        [Size(SizeAttribute.Unlimited)]
        [VisibleInListView(false)]
        public string Description {
            get { return description; }
            set { SetPropertyValue<string>("Description", ref description, value); }
        }
        private string lastUpdateUser;
        /// <summary>
        /// Shown read-only in views; only OnSaving assigns it, by writing the field.
        /// </summary>
        [CustomAttribute("AllowEdit", @"false")]
        [VisibleInListView(false)]
        public string LastUpdateUser {
            get { return lastUpdateUser; }
            set { SetPropertyValue<string>("LastUpdateUser", ref lastUpdateUser, value); }
        }
        private DateTime lastUpdateTime;
        [CustomAttribute("AllowEdit", @"false")]
        [VisibleInListView(false)]
        public DateTime LastUpdateTime {
            get { return lastUpdateTime; }
            set { SetPropertyValue<DateTime>("LastUpdateTime", ref lastUpdateTime, value); }
        }
        /// <summary>
        /// Records the saving user and time, without change notification.
        /// </summary>
        protected override void OnSaving() {
            base.OnSaving();
            // SecuritySystem.CurrentUser is dereferenced, so a save with no current user throws.
            this.lastUpdateUser = SecuritySystem.CurrentUser.ToString();
            // Local time from DateTime.Now.
            this.lastUpdateTime = DateTime.Now;
        }
        /// <summary>
        /// AfterConstruction and Reset add nothing, so new and loaded years keep only the base
        /// behaviour.
        /// </summary>
        public override void AfterConstruction() {
            base.AfterConstruction();
        }
        protected override void OnLoaded() {
            base.OnLoaded();
            Reset();
        }
        private void Reset() {
        }
    }
}
