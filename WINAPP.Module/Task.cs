/*
 * Defines a Task that XPO persists with planned and actual dates, a status, manday and cost
 * figures, and a reference to one Project. Whenever the Project reference changes outside loading
 * and saving, and again on every save, the task calls the same six Update methods on the affected
 * project, each with true. The setter handles moves between projects; OnSaving handles edits to
 * the task's own values, which the setter never sees. OnSaving also stamps the current user and
 * local time into read-only audit fields.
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
    [DefaultClassOptions]
    [CustomAttribute("ImageName", "taskassignedto")]
    [NavigationItem("Others")]
    [CustomAttribute("DefaultListViewShowAutoFilterRow", "False")]
    [CustomAttribute("DefaultListViewAllowEdit", "True")]
    [CustomAttribute("DefaultListViewNewItemRowPosition", "Bottom")]
    public class Task : BaseObject {
        public Task(Session session)
            : base(session) {
        }
        private string taskName;
        [ImmediatePostData]
        [VisibleInListView(true)]
        public string TaskName {
            get { return taskName; }
            set { SetPropertyValue("TaskName", ref taskName, value); }
        }
        private string taskReferenceNum;
        [ImmediatePostData]
        [VisibleInListView(true)]
        public string TaskReferenceNum {
            get { return taskReferenceNum; }
            set { SetPropertyValue("TaskReferenceNum", ref taskReferenceNum, value); }
        }
        /// <summary>
        /// As a DateTime value type, an unset date is DateTime.MinValue rather than null.
        /// </summary>
        private DateTime targetStartDate;
        [ImmediatePostData]
        [CustomAttribute("EditMask", "dd/MM/yyyy")]
        [CustomAttribute("DisplayFormat", "{0:dd-MMM-yyyy}")]
        [VisibleInListView(true)]
        public DateTime TargetStartDate {
            get { return targetStartDate; }
            set { SetPropertyValue<DateTime>("TargetStartDate", ref targetStartDate, value); }
        }
        private DateTime targetEndDate;
        [ImmediatePostData]
        [CustomAttribute("EditMask", "dd/MM/yyyy")]
        [CustomAttribute("DisplayFormat", "{0:dd-MMM-yyyy}")]
        [VisibleInListView(true)]
        public DateTime TargetEndDate {
            get { return targetEndDate; }
            set { SetPropertyValue<DateTime>("TargetEndDate", ref targetEndDate, value); }
        }
        private DateTime actualStartDate;
        [ImmediatePostData]
        [CustomAttribute("EditMask", "dd/MM/yyyy")]
        [CustomAttribute("DisplayFormat", "{0:dd-MMM-yyyy}")]
        [VisibleInListView(true)]
        public DateTime ActualStartDate {
            get { return actualStartDate; }
            set { SetPropertyValue<DateTime>("ActualStartDate", ref actualStartDate, value); }
        }
        private DateTime actualEndDate;
        [ImmediatePostData]
        [CustomAttribute("EditMask", "dd/MM/yyyy")]
        [CustomAttribute("DisplayFormat", "{0:dd-MMM-yyyy}")]
        [VisibleInListView(true)]
        public DateTime ActualEndDate {
            get { return actualEndDate; }
            set { SetPropertyValue<DateTime>("ActualEndDate", ref actualEndDate, value); }
        }
        private Project project;
        [ImmediatePostData]
        [Association(@"Project-Tasks ", typeof(Project))]
        public Project Project {
            get { return project; }
            set {
                // The old reference is kept here because SetPropertyValue overwrites the field on
                // the next line.
                Project prevProject = project;
                SetPropertyValue<Project>("Project", ref project, value);
                // The roll-up is skipped while XPO loads or saves, because the object is only
                // being filled or written then. It also does nothing when the project did not
                // change. When a task moves, the previous project is recomputed, so it drops this
                // task's dates and totals, and then the new project, so it takes them in.
                if ((!IsLoading && !IsSaving) && (prevProject != project)) {
                    (prevProject ?? project).UpdateTargetStartDate(true);
                    (prevProject ?? project).UpdateTargetEndDate(true);
                    (prevProject ?? project).UpdateActualStartDate(true);
                    (prevProject ?? project).UpdateActualEndDate(true);
                    (prevProject ?? project).UpdateTotalManday(true);
                    (prevProject ?? project).UpdateTotalCost(true);
                    // Only a move between two non-null projects reaches here, so the new project
                    // is refreshed after the old one.
                    if (prevProject != null && project != null) {
                        project.UpdateTargetStartDate(true);
                        project.UpdateTargetEndDate(true);
                        project.UpdateActualStartDate(true);
                        project.UpdateActualEndDate(true);
                        project.UpdateTotalManday(true);
                        project.UpdateTotalCost(true);
                    }
                }
            }
        }
        private TaskStatus taskStatus;
        [ImmediatePostData]
        [VisibleInListView(false)]
        public TaskStatus TaskStatus {
            get { return taskStatus; }
            set { SetPropertyValue<TaskStatus>("TaskStatus", ref taskStatus, value); }
        }
        /// <summary>
        /// Manday and Cost are doubles, so fractional values are kept.
        /// </summary>
        private double manday;
        [ImmediatePostData]
        [VisibleInListView(true)]
        public double Manday {
            get { return manday; }
            set { SetPropertyValue<double>("Manday", ref manday, value); }
        }
        private double cost;
        [ImmediatePostData]
        [VisibleInListView(true)]
        public double Cost {
            get { return cost; }
            set { SetPropertyValue<double>("Cost", ref cost, value); }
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
            // CurrentUser must be set, since ToString is called on it directly.
            this.lastUpdateUser = SecuritySystem.CurrentUser.ToString();
            this.lastUpdateTime = DateTime.Now;
            // The Project setter skips its calls while IsSaving is true, and editing dates, Manday
            // or Cost never runs that setter, so the save is where those edits reach the project.
            if (this.Project != null) {
                this.Project.UpdateTargetStartDate(true);
                this.Project.UpdateTargetEndDate(true);
                this.Project.UpdateActualStartDate(true);
                this.Project.UpdateActualEndDate(true);
                this.Project.UpdateTotalManday(true);
                this.Project.UpdateTotalCost(true);
            }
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
