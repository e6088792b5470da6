/*
 * Defines a TaskStatus lookup record that XPO stores by a string key, shown under Settings in an
 * editable list whose new-item row sits at the bottom. Task refers to it through a plain reference
 * property with no association, so a status holds no list of its tasks. Before each save, OnSaving
 * records the current security user's string form and the local time in audit fields that the UI
 * shows as read-only.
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

namespace WINAPP.Module
{
    [DefaultClassOptions]
    [NavigationItem("Settings")]
    [CustomAttribute("DefaultListViewShowAutoFilterRow", "False")]
    [CustomAttribute("DefaultListViewAllowEdit", "True")]
    [CustomAttribute("DefaultListViewNewItemRowPosition", "Bottom")]
    [CustomAttribute("ImageName", "statusunknown")]
    
    public class TaskStatus : XPLiteObject {
        public TaskStatus(Session session) : base(session) {
        }
        private string taskStatusID;
        [Key]
        [VisibleInListView(true)]
        public string TaskStatusID {
            get { return taskStatusID; }
            set { SetPropertyValue("TaskStatusID", ref taskStatusID, value); }
        }
        private string taskStatusName;
        [ImmediatePostData]
        [VisibleInListView(true)]
        public string TaskStatusName {
            // ImmediatePostData posts the name to the object as soon as the editor changes, so
            // views bound to it refresh straight away.
            get { return taskStatusName; }
            set { SetPropertyValue("TaskStatusName", ref taskStatusName, value); }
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
        protected override void OnSaving() {
            base.OnSaving();
            // The field is set without its setter, so no change event fires, but the value is
            // still written because OnSaving precedes the write; this line needs a logged-in user.
            this.lastUpdateUser = SecuritySystem.CurrentUser.ToString();
            // Local machine time from DateTime.Now, not UTC.
            this.lastUpdateTime = DateTime.Now;
        }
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
