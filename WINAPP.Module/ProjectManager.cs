/*
 * These are persisted business types and enums for a DevExpress XAF application. ProjectManager
 * and MasterProject are XPLiteObject records keyed by a string ID the user enters, and each
 * overwrites its last-update user and time in OnSaving on every save. FilteringProject stores a
 * filter criterion as text, and its ObjectType property ties that criterion to the Project type.
 * Class attributes set the default list-view behaviour and the navigation group in the application
 * model. Enum members carry image names that the UI shows next to each value.
 */
namespace WINAPP.Module {
    using System;
    using DevExpress.Xpo;
    using DevExpress.ExpressApp;
    using DevExpress.ExpressApp.Editors;
    using DevExpress.Data.Filtering;
    using DevExpress.Persistent.Base;
    using DevExpress.Persistent.BaseImpl;

    /// <summary>
    /// Together these make the default list view read-only in the grid, with the new-item row at
    /// the top and an auto filter row shown.
    /// </summary>
    [CustomAttribute("DefaultListViewAllowEdit", "False")]
    [CustomAttribute("DefaultListViewNewItemRowPosition", "Top")]
    [CustomAttribute("DefaultListViewShowAutoFilterRow", "True")]
    [CustomAttribute("ImageName", "myaccount")]
    [DefaultClassOptions]
    [NavigationItem("Main")]
    public class ProjectManager : XPLiteObject {
        string projectManagerID;
        /// <summary>
        /// XPLiteObject supplies no generated key, so this string is the primary key and must be
        /// set and unique before the object is saved.
        /// </summary>
        [Key]
        [VisibleInListView(true)]
        public string ProjectManagerID {
            get { return projectManagerID; }
            set { SetPropertyValue<string>("ProjectManagerID", ref projectManagerID, value); }
        }
        string projectManagerName;
        /// <summary>
        /// ImmediatePostData pushes each edit to the object as it is made, instead of when the
        /// editor loses focus, so views bound to this value refresh at once.
        /// </summary>
        [ImmediatePostData]
        [VisibleInListView(true)]
        public string ProjectManagerName {
            get { return projectManagerName; }
            set { SetPropertyValue<string>("ProjectManagerName", ref projectManagerName, value); }
        }
        /// <summary>
        /// The untyped XPCollection is fetched through GetCollection, and XPO pairs it with the
        /// reference on the other side by the matching association name.
        /// </summary>
        [Association("ProjectManager-Projects", typeof(Project))]
        public XPCollection Projects {
            get { return GetCollection("Projects"); }
        }
        string description;
        /// <summary>
        /// Size(SizeAttribute.Unlimited) maps to an unlimited-length text column.
        /// </summary>
        [Size(SizeAttribute.Unlimited)]
        [VisibleInListView(false)]
        [ImmediatePostData]
        public string Description {
            get { return description; }
            set { SetPropertyValue<string>("Description", ref description, value); }
        }
        string lastUpdateUser;
        /// <summary>
        /// AllowEdit false makes the field read-only in views. Whatever is assigned, OnSaving
        /// overwrites it on every save.
        /// </summary>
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
        /// This is the same stamping pattern as the other classes: base first, then direct field
        /// writes, so the stamps take no part in change tracking.
        /// </summary>
        protected override void OnSaving() {
            base.OnSaving();
            lastUpdateUser = SecuritySystem.CurrentUser.ToString();
            lastUpdateTime = DateTime.Now;
        }

        public ProjectManager(Session session) : base(session) { }
        public override void AfterConstruction() {
            base.AfterConstruction();
        }
        protected override void OnLoaded() {
            base.OnLoaded();
            Reset();
        }
        private void Reset() { }
    }

    /// <summary>
    /// BaseObject supplies its own generated key, so unlike the XPLiteObject classes here no key
    /// property is declared.
    /// </summary>
    [ImageName("Action_Filter")]
    [DefaultClassOptions]
    [NavigationItem("Filtering")]
    public class FilteringProject : BaseObject {
        public FilteringProject(Session session) : base(session) { }

        /// <summary>
        /// Delayed loading fetches Description from the database only when it is first read,
        /// through GetDelayedPropertyValue, and not together with the rest of the object.
        /// </summary>
        [Delayed]
        public string Description {
            get { return GetDelayedPropertyValue<string>("Description"); }
            set { SetDelayedPropertyValue<string>("Description", value); }
        }

        /// <summary>
        /// CriteriaObjectTypeMember names ObjectType as the property that gives the type the
        /// criterion editor builds filters against. Because ObjectType always returns Project,
        /// every criterion stored here filters Project objects.
        /// </summary>
        [ImmediatePostData]
        [CriteriaObjectTypeMember("ObjectType")]
        [Size(SizeAttribute.Unlimited)]
        public string Criterion {
            get { return GetPropertyValue<string>("Criterion"); }
            set { SetPropertyValue<string>("Criterion", value); }
        }

        public Type ObjectType {
            get { return typeof(WINAPP.Module.Project); }
        }

        /// <summary>
        /// This is a read-only view of Criterion and returns the same stored text.
        /// </summary>
        public string CriterionString {
            get { return Criterion; }
        }
    }

    /// <summary>
    /// Unlike ProjectManager, this list view allows in-place editing, adds new rows at the bottom
    /// and hides the auto filter row.
    /// </summary>
    [CustomAttribute("DefaultListViewShowAutoFilterRow", "False")]
    [CustomAttribute("DefaultListViewAllowEdit", "True")]
    [CustomAttribute("DefaultListViewNewItemRowPosition", "Bottom")]
    [CustomAttribute("ImageName", "taskassignedto")]
    [DefaultClassOptions]
    [NavigationItem("Settings")]
    public class MasterProject : XPLiteObject {
        string masterProjectID;
        [Key]
        [VisibleInListView(true)]
        public string MasterProjectID {
            get { return masterProjectID; }
            set { SetPropertyValue<string>("MasterProjectID", ref masterProjectID, value); }
        }
        string masterProjectName;
        [ImmediatePostData]
        [VisibleInListView(true)]
        public string MasterProjectName {
            get { return masterProjectName; }
            set { SetPropertyValue<string>("MasterProjectName", ref masterProjectName, value); }
        }
        ProjectYear projectYear;
        /// <summary>
        /// Each master project refers to a single ProjectYear, and XPO links this reference to a
        /// collection on ProjectYear by the association name. ImmediatePostData posts a newly
        /// picked year at once.
        /// </summary>
        [Association("ProjectYear-MasterProjects", typeof(ProjectYear))]
        [ImmediatePostData]
        public ProjectYear ProjectYear {
            get { return projectYear; }
            set { SetPropertyValue<ProjectYear>("ProjectYear", ref projectYear, value); }
        }
        string description;
        [Size(SizeAttribute.Unlimited)]
        [ImmediatePostData]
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
        DateTime lastUpdateTime;
        [CustomAttribute("AllowEdit", "false")]
        [VisibleInListView(false)]
        public DateTime LastUpdateTime {
            get { return lastUpdateTime; }
            set { SetPropertyValue<DateTime>("LastUpdateTime", ref lastUpdateTime, value); }
        }
        /// <summary>
        /// The stamp fields are overwritten on each save, the first save included.
        /// </summary>
        protected override void OnSaving() {
            base.OnSaving();
            lastUpdateUser = SecuritySystem.CurrentUser.ToString();
            lastUpdateTime = DateTime.Now;
        }

        public MasterProject(Session session) : base(session) { }
        public override void AfterConstruction() {
            base.AfterConstruction();
        }
        protected override void OnLoaded() {
            base.OnLoaded();
            Reset();
        }
        private void Reset() { }
    }

    /// <summary>
    /// Members take the implicit values 0, 1, 2 in declaration order. Where an enum is stored as
    /// its number, inserting or reordering members changes the meaning of rows already saved.
    /// </summary>
    public enum IssuseStatusEnum {
        [ImageName("State_Task_InProgress")]
        InProgress,
        [ImageName("State_Task_Completed")]
        Resolved,
        [ImageName("State_Task_Deferred")]
        ClosedButNotResolved
    }
    public enum PriorityEnum {
        [ImageName("State_Priority_Normal")]
        Normal,
        [ImageName("State_Priority_Low")]
        Low,
        [ImageName("State_Priority_High")]
        High,
        [ImageName("BO_Attention")]
        Emergency
    }
    /// <summary>
    /// NA comes first, so it has value 0 and is what an unset field of this type holds.
    /// </summary>
    public enum SexEnum {
        [ImageName("BO_MyDetails")]
        NA,
        [ImageName("Male")]
        Male,
        [ImageName("Female")]
        Female,
    }
    /// <summary>
    /// NotStart has value 0 and is the default for a new, unset status field.
    /// </summary>
    public enum StatusEnum {
        [ImageName("State_Task_NotStarted")]
        NotStart,
        [ImageName("State_Task_InProgress")]
        InProgress,
        [ImageName("State_Task_Completed")]
        Completed,
        [ImageName("State_Task_Deferred")]
        Deferred,
        [ImageName("State_Task_WaitingForSomeoneElse")]
        WaitingForSomeoneElse
    }
}
