/*
 * Persists a project-status lookup row keyed by a user-entered ID, with a name and a long
 * description, edited inline under Settings. Its only logic is in OnSaving, which stamps the
 * last-update user and local time on each write after the base saving logic has run.
 */
namespace WINAPP.Module {
    using System;
    using DevExpress.Xpo;
    using DevExpress.ExpressApp;
    using DevExpress.ExpressApp.Editors;
    using DevExpress.Data.Filtering;
    using DevExpress.Persistent.Base;

    /// <summary>
    /// List defaults let rows be edited in place, with new rows at the bottom and no auto-filter
    /// row.
    /// </summary>
    [CustomAttribute("DefaultListViewAllowEdit", "True")]
    [CustomAttribute("DefaultListViewNewItemRowPosition", "Bottom")]
    [CustomAttribute("DefaultListViewShowAutoFilterRow", "False")]
    [CustomAttribute("ImageName", "statusunknown")]
    [DefaultClassOptions]
    [NavigationItem("Settings")]
    public class ProjectStatus : XPLiteObject {
        string projectStatusID;
        /// <summary>
        /// The ID is the primary key and is never generated, so a new status needs it filled in
        /// before saving.
        /// </summary>
        [Key]
        [VisibleInListView(true)]
        public string ProjectStatusID {
            get { return projectStatusID; }
            set { SetPropertyValue<string>("ProjectStatusID", ref projectStatusID, value); }
        }
        string projectStatusName;
        /// <summary>
        /// Immediate post pushes the name into the object as soon as the editor value changes, not
        /// when focus leaves.
        /// </summary>
        [ImmediatePostData]
        [VisibleInListView(true)]
        public string ProjectStatusName {
            get { return projectStatusName; }
            set { SetPropertyValue<string>("ProjectStatusName", ref projectStatusName, value); }
        }
        string description;
        [ImmediatePostData]
        [VisibleInListView(false)]
        [Size(SizeAttribute.Unlimited)]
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
        DateTime lastUpdateTime;
        [CustomAttribute("AllowEdit", "false")]
        [VisibleInListView(false)]
        public DateTime LastUpdateTime {
            get { return lastUpdateTime; }
            set { SetPropertyValue<DateTime>("LastUpdateTime", ref lastUpdateTime, value); }
        }
        /// <summary>
        /// Replaces the user and time stamp on every save with the current security user and the
        /// local clock. It does not use UTC.
        /// </summary>
        protected override void OnSaving() {
            base.OnSaving();
            lastUpdateUser = SecuritySystem.CurrentUser.ToString();
            lastUpdateTime = DateTime.Now;
        }

        public ProjectStatus(Session session) : base(session) { }
        /// <summary>
        /// Runs for new objects only and sets no defaults, so LastUpdateTime stays
        /// DateTime.MinValue until the first save.
        /// </summary>
        public override void AfterConstruction() {
            base.AfterConstruction();
        }
        /// <summary>
        /// The Reset call does nothing because Reset is empty.
        /// </summary>
        protected override void OnLoaded() {
            base.OnLoaded();
            Reset();
        }
        private void Reset() { }
    }
}
