/*
 * Persists a project-type lookup row keyed by a user-typed ID, with a name and an unlimited-length
 * description, shown under Settings as an editable list. Setters record changes through
 * SetPropertyValue. OnSaving fills in the last-update user and local time on each save, after the
 * base saving logic.
 */
using System;
using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;

namespace WINAPP.Module {
    /// <summary>
    /// In the list view, rows are edited inline, new rows appear at the bottom and the auto-filter
    /// row is hidden.
    /// </summary>
    [CustomAttribute("DefaultListViewAllowEdit", "True")]
    [CustomAttribute("DefaultListViewNewItemRowPosition", "Bottom")]
    [CustomAttribute("DefaultListViewShowAutoFilterRow", "False")]
    [CustomAttribute("ImageName", "sitemap")]
    [DefaultClassOptions]
    [NavigationItem("Settings")]
    public class ProjectType : XPLiteObject {
        string projectTypeID;
        /// <summary>
        /// The primary key is taken from the typed ID. XPLiteObject has no generated OID, so the ID
        /// must be set before the first save.
        /// </summary>
        [Key]
        [VisibleInListView(true)]
        public string ProjectTypeID {
            get { return projectTypeID; }
            set { SetPropertyValue<string>("ProjectTypeID", ref projectTypeID, value); }
        }
        string projectTypeName;
        [ImmediatePostData]
        [VisibleInListView(true)]
        public string ProjectTypeName {
            get { return projectTypeName; }
            set { SetPropertyValue<string>("ProjectTypeName", ref projectTypeName, value); }
        }
        string description;
        [ImmediatePostData]
        [Size(SizeAttribute.Unlimited)]
        [VisibleInListView(false)]
        public string Description {
            get { return description; }
            set { SetPropertyValue<string>("Description", ref description, value); }
        }
        string lastUpdateUser;
        [CustomAttribute("AllowEdit", "false")]
        [VisibleInListView(false)]
        public string LastUpdateUser {
            get { return lastUpdateUser; }
            set { SetPropertyValue<string>("LastUpdateUser", ref lastUpdateUser, value); }
        }
        /// <summary>
        /// Defaults to DateTime.MinValue until the first save stamps it.
        /// </summary>
        DateTime lastUpdateTime;
        [CustomAttribute("AllowEdit", "false")]
        [VisibleInListView(false)]
        public DateTime LastUpdateTime {
            get { return lastUpdateTime; }
            set { SetPropertyValue<DateTime>("LastUpdateTime", ref lastUpdateTime, value); }
        }
        /// <summary>
        /// Each save overwrites the audit fields with the current security user and local time,
        /// ignoring any values set through the setters.
        /// </summary>
        protected override void OnSaving() {
            base.OnSaving();
            // Direct field writes bypass SetPropertyValue, so the stamps raise no change
            // notification.
            lastUpdateUser = SecuritySystem.CurrentUser.ToString();
            lastUpdateTime = DateTime.Now;
        }

        public ProjectType(Session session) : base(session) { }
        /// <summary>
        /// Called only when a new object is created, not on load. It adds no defaults.
        /// </summary>
        public override void AfterConstruction() {
            base.AfterConstruction();
        }
        /// <summary>
        /// Reset is empty, so loading behaves as in the base class.
        /// </summary>
        protected override void OnLoaded() {
            base.OnLoaded();
            Reset();
        }
        private void Reset() { }
    }
}
