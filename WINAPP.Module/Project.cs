/*
 * Defines the persisted project record: descriptive fields, a chain of cascading lookups, owned
 * tasks and attachments, and schedule and cost figures rolled up from its tasks. Six rollups
 * (target and actual start and end, total mandays and total cost) are cached in persistent fields
 * that start at a sentinel: DateTime.MaxValue for dates and null for totals. Reading a rollup
 * outside loading or saving recomputes any value still at its sentinel by scanning Tasks. Reset
 * returns all six to their sentinels after every load, and the public Update methods let other
 * code recompute one and raise a change event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp;

namespace WINAPP.Module
{
[DefaultClassOptions]
[CustomAttribute("ImageName", "project")]
[NavigationItem("Main")]
[CustomAttribute("DefaultListViewNewItemRowPosition", "Top")] // "None", "Top", "Bottom"
[CustomAttribute("DefaultListViewShowAutoFilterRow", "True")] // "True", "False"
[CustomAttribute("DefaultListViewAllowEdit", "False")] // "True", "False"
public class Project : BaseObject
{

    public Project(Session session): base(session){}

        #region Project Information
        
        private string projectName;
        [VisibleInListView(true)]
        [ImmediatePostData]
        public string ProjectName
        {
            get { return projectName; }
            set { SetPropertyValue<string>("ProjectName", ref projectName, value); }
        }   

        private string referenceNo;
        [VisibleInListView(false)]
        [ImmediatePostData]
        public string ReferenceNo
        {
            get { return referenceNo; }
            set { SetPropertyValue<string>("ReferenceNo", ref referenceNo, value); }
        }

        private ProjectManager projectManager;
        [Association("ProjectManager-Projects", typeof(ProjectManager))]
        [ImmediatePostData]
        [VisibleInListView(false)]
        public ProjectManager ProjectManager
        {
            get { return projectManager; }
            set { SetPropertyValue<ProjectManager>("ProjectManager", ref projectManager, value); }
        }

        private Customer customer;

        [Association("Customer-Projects", typeof(Customer))]
        [ImmediatePostData]
        [VisibleInListView(false)]
        public Customer Customer
        {
            get { return customer; }
            set { SetPropertyValue<Customer>("Customer", ref customer, value); }
        }
      
				private MainCategory mainCategory;
				[ImmediatePostData]
                public MainCategory MainCategory
            	{
            		get { return mainCategory; }
            		set
                    {
                        // SetPropertyValue returns true only when the value actually changed, so
                        // this cleanup runs only on a real change. A Category from another main
                        // category is cleared. Assigning null goes through the Category setter,
                        // which then clears a SubCategory whose Category is not null, so one
                        // change can empty both lower levels.
                        if (SetPropertyValue<MainCategory>("MainCategory", ref mainCategory, value))
                        {
                            // Reset the 'Category'  property value if it does not belong to the selected 'MainCategory'.
                            if(this.Category != null && this.Category.MainCategory != value)
                            {
                                this.Category = null;
                                this.OnChanged("Category");
                            }
                        }
                    }
            	}
            	
            	private Category category;
            
                /// <summary>
                /// The Category lookup lists only the selected main category's Categorys
                /// collection. With no MainCategory set, SelectAll offers every Category.
                /// </summary>
                [ImmediatePostData]
                [DataSourceProperty("MainCategory.Categorys",DataSourcePropertyIsNullMode.SelectAll)]
            	public Category Category
            	{
            		get { return category; }
            		set
                    {
                        // The same rule applies one level down: a change to Category drops a
                        // SubCategory that belongs to a different Category. Assigning the current
                        // value again returns false and leaves SubCategory alone.
                        if (SetPropertyValue<Category>("Category", ref category, value))
                        {
                            // Reset the 'SubCategory'  property value if it does not belong to the selected 'Category'.
                            if(this.SubCategory != null && this.SubCategory.Category != value)
                            {
                                this.SubCategory = null;
                                this.OnChanged("SubCategory");
                            }
                        }
                    }
            	}
            	
            
            	private SubCategory subCategory;
            	[ImmediatePostData]
            	[DataSourceProperty("Category.SubCategorys",DataSourcePropertyIsNullMode.SelectAll)]
            	public SubCategory SubCategory
            	{
            		get { return subCategory; }
            		set { SetPropertyValue<SubCategory>("SubCategory", ref subCategory, value); }
            	}
            
				private ProjectYear projectYear;
				[ImmediatePostData]
                public ProjectYear ProjectYear
                {
                    get { return projectYear; }
                    set
                    {
                        // A ProjectYear change clears a MasterProject whose own ProjectYear
                        // differs from the new value, including when the new value is null.
                        if (SetPropertyValue<ProjectYear>("ProjectYear", ref projectYear, value))
                        {
                            // Reset the 'MasterProject'  property value if it does not belong to the selected 'ProjectYear'.
                            if(this.MasterProject != null && this.MasterProject.ProjectYear != value)
                            {
                                this.MasterProject = null;
                                this.OnChanged("MasterProject");
                            }
                        }
                    }
                }
                
                
                private MasterProject masterProject;
                
                /// <summary>
                /// MasterProject choices are limited to the selected year's MasterProjects. With no
                /// year chosen, all master projects are listed.
                /// </summary>
                [ImmediatePostData]
                [DataSourceProperty("ProjectYear.MasterProjects",DataSourcePropertyIsNullMode.SelectAll)]
            	public MasterProject MasterProject
            	{
            		get { return masterProject; }
            		set { SetPropertyValue<MasterProject>("MasterProject", ref masterProject, value); }
            	}
        
        
             private ProjectStatus projectStatus;
             [ImmediatePostData]
             [VisibleInListView(false)]
             public ProjectStatus ProjectStatus
             {
             	get { return projectStatus; }
             	set { SetPropertyValue<ProjectStatus>("ProjectStatus", ref projectStatus, value); }
             }
             
             private ProjectType projectType;
             [ImmediatePostData]
             [VisibleInListView(false)]
             public ProjectType ProjectType
             {
             	get { return projectType; }
             	set { SetPropertyValue<ProjectType>("ProjectType", ref projectType, value); }
             }
        #endregion

        #region Task List
        
        /// <summary>
        /// Tasks is the source for every rollup below. Because the association is aggregated, its
        /// tasks belong to this project. The association name must match the one on the Task side
        /// exactly, including its trailing space.
        /// </summary>
        [Association("Project-Tasks ", typeof(Task)), Aggregated]    
        public XPCollection Tasks
        {
            get
            {
                return GetCollection("Tasks");
            }
        }           

        #endregion

        #region Attachments

        [Association("Project-ProjectAttachment", typeof(ProjectAttachment)), Aggregated]
        public XPCollection<ProjectAttachment> FileAttachment
        {
            get
            {
                return GetCollection<ProjectAttachment>("FileAttachment");
            }
        }

        #endregion

        #region Master Schedule

        [ImmediatePostData]
        [VisibleInListView(false)]
        [CustomAttribute("DisplayFormat", "{0:dd-MMM-yyyy HH:mm}")]
        [CustomAttribute("EditMask", "dd/MM/yyyy HH:mm")]
        [CustomAttribute("PropertyEditorType", "WINAPP.Module.Win.MyDatePropertyEditor")]
        public DateTime MasterScheduleStart
        {
            get { return masterScheduleStart; }
            set { SetPropertyValue("MasterScheduleStart", ref masterScheduleStart, value); }
        }

        [ImmediatePostData]
        [VisibleInListView(false)]
        [CustomAttribute("DisplayFormat", "{0:dd-MMM-yyyy HH:mm}")]
        [CustomAttribute("EditMask", "dd/MM/yyyy HH:mm")]
        [CustomAttribute("PropertyEditorType", "WINAPP.Module.Win.MyDatePropertyEditor")]
        public DateTime MasterScheduleEnd
        {
            get { return masterScheduleEnd; }
            set { SetPropertyValue("MasterScheduleEnd", ref masterScheduleEnd, value); }
        }

        private DateTime masterScheduleStart;
        private DateTime masterScheduleEnd;
        
        [ImmediatePostData]
        [VisibleInListView(false)]
        [CustomAttribute("DisplayFormat", "{0:dd-MMM-yyyy HH:mm}")]
        [CustomAttribute("EditMask", "dd/MM/yyyy HH:mm")]
        [CustomAttribute("PropertyEditorType", "WINAPP.Module.Win.MyDatePropertyEditor")]
        public DateTime ConfirmDateTime
        {
            get { return confirmDateTime; }
            set { SetPropertyValue("ConfirmDateTime", ref confirmDateTime, value); }
        }

        [ImmediatePostData]
        [VisibleInListView(false)]
        public double EstimatedManday
        {
            get { return estimatedManday; }
            set { SetPropertyValue<double>("EstimatedManday", ref estimatedManday, value); }
        }

        [ImmediatePostData]
        [VisibleInListView(false)]
        public double EstimatedCost
        {
            get { return estimatedCost; }
            set { SetPropertyValue<double>("EstimatedCost", ref estimatedCost, value); }
        }

        private DateTime confirmDateTime;
        private double estimatedManday;
        private double estimatedCost;
        #endregion

       [Size(SizeAttribute.Unlimited)]
       [ImmediatePostData]
       [VisibleInListView(false)]
       public string Description
       {
           get { return description; }
           set { SetPropertyValue<string>("Description", ref description, value); }
       }

        /// <summary>
        /// The stored column holds the last computed value. DateTime.MaxValue in the field means it
        /// has not been computed yet for this loaded instance. The other three date rollups follow
        /// the same pattern.
        /// </summary>
        [Persistent("TargetStartDate")]
        private DateTime? targetStartDate = DateTime.MaxValue;
        [VisibleInListView(false)]
        [PersistentAlias("targetStartDate")]
        public DateTime? TargetStartDate
        {
            get
            {
                // Recomputation is skipped while XPO is loading or saving the object. Reading the
                // property then does not enumerate Tasks and returns whatever is in the field.
                if (!IsLoading && !IsSaving)
                {
                    if (targetStartDate != null && targetStartDate == DateTime.MaxValue)
                        UpdateTargetStartDate(false);
                }
                // A sentinel left in place, because no task has a date or because recomputation
                // was skipped, is returned as null. Once the field is null it no longer passes the
                // sentinel test, so later reads keep returning null until Reset or an Update call
                // sets it again.
                if (targetStartDate == DateTime.MaxValue)
                {
                    targetStartDate = null;
                }
                return targetStartDate;
            }
        }
        /// <summary>
        /// Finds the earliest TargetStartDate among the tasks, skipping tasks whose date is
        /// DateTime.MinValue, which counts as unset. For tasks starting on day 5, day 2 and day 9
        /// of one month, day 5 sets minDate and is kept by the &lt;= test, day 2 replaces it, and
        /// day 9 is skipped, giving day 2. With no dated tasks the result stays MaxValue, which the
        /// getter shows as null. Pass true to raise a change event with the old and new values.
        /// </summary>
        public void UpdateTargetStartDate(bool forceChangeEvents)
        {
            DateTime minDate = DateTime.MinValue;
            DateTime? oldTargetStartDate = targetStartDate;
            DateTime TaskMinimunTargetStartDate = DateTime.MaxValue;
            bool targetStartDateFound = false;

            foreach (Task task in Tasks)
            {
                if (task.TargetStartDate != DateTime.MinValue)
                {
                    if (!targetStartDateFound)
                    {
                        minDate = task.TargetStartDate;
                        targetStartDateFound = true;
                    }

                    // The first counted date always passes this test, because minDate was just set
                    // to it. So the result never stays MaxValue once a dated task exists.
                    if(task.TargetStartDate <= minDate)
                    {
                        TaskMinimunTargetStartDate = task.TargetStartDate;
                        minDate = task.TargetStartDate;
                    }
                }
            }
            targetStartDate = TaskMinimunTargetStartDate;
            if (forceChangeEvents)
                OnChanged("TargetStartDate", oldTargetStartDate, targetStartDate);
        }

        [Persistent("TargetEndDate")]
        private DateTime? targetEndDate = DateTime.MaxValue;
        [VisibleInListView(false)]
        [PersistentAlias("targetEndDate")]
        public DateTime? TargetEndDate
        {
            get 
            {
                if (!IsLoading && !IsSaving)
                {
                    if (targetEndDate != null && targetEndDate == DateTime.MaxValue)
                        UpdateTargetEndDate(false);
                }
                if (targetEndDate == DateTime.MaxValue)
                {
                    targetEndDate = null;
                }
                return targetEndDate; 
            }
        }
        /// <summary>
        /// Finds the latest TargetEndDate. minDate starts at DateTime.MinValue and moves up to each
        /// later date, so unset MinValue dates never pass the &gt; test. For end dates on day 4,
        /// day 10 and day 7 the result is day 10, and equal dates do not replace it. With no dated
        /// tasks the result remains MaxValue, which the getter shows as null.
        /// </summary>
        public void UpdateTargetEndDate(bool forceChangeEvents)
        {
            DateTime minDate = DateTime.MinValue;
            DateTime? oldTargetEndDate = targetEndDate;
            DateTime TaskMaximumTargetEndDate = DateTime.MaxValue;

            foreach (Task task in Tasks)
            {
                if (task.TargetEndDate > minDate)
                {
                    TaskMaximumTargetEndDate = task.TargetEndDate;
                    minDate = task.TargetEndDate;
                }
            }
            targetEndDate = TaskMaximumTargetEndDate;
            if (forceChangeEvents)
                OnChanged("TargetEndDate", oldTargetEndDate, targetEndDate);
        }

        [Persistent("ActualStartDate")]
        private DateTime? actualStartDate = DateTime.MaxValue;
        [VisibleInListView(false)]
        [PersistentAlias("actualStartDate")]
        public DateTime? ActualStartDate
        {
            get
            {
                if (!IsLoading && !IsSaving)
                {
                    if (actualStartDate != null && actualStartDate == DateTime.MaxValue)
                        UpdateActualStartDate(false);
                }
                if (actualStartDate == DateTime.MaxValue)
                {
                    actualStartDate = null;
                }
                return actualStartDate;
            }
        }
        /// <summary>
        /// Uses the same earliest-date scan as UpdateTargetStartDate, applied to each task's
        /// ActualStartDate. Tasks at DateTime.MinValue are skipped, and if no task is counted the
        /// result stays MaxValue, which is shown as null.
        /// </summary>
        public void UpdateActualStartDate(bool forceChangeEvents)
        {
            DateTime minDate = DateTime.MinValue;
            DateTime? oldActualStartDate = actualStartDate;
            DateTime TaskMinimunActualStartDate = DateTime.MaxValue;
            bool actualStartDateFound = false;

            foreach (Task task in Tasks)
            {
                if (task.ActualStartDate != DateTime.MinValue)
                {
                    if (!actualStartDateFound)
                    {
                        minDate = task.ActualStartDate;
                        actualStartDateFound = true;
                    }

                    if (task.ActualStartDate <= minDate)
                    {
                        TaskMinimunActualStartDate = task.ActualStartDate;
                        minDate = task.ActualStartDate;
                    }
                }
            }
            actualStartDate = TaskMinimunActualStartDate;
            if (forceChangeEvents)
                OnChanged("ActualStartDate", oldActualStartDate, actualStartDate);
        }
        
        [Persistent("ActualEndDate")]
        private DateTime? actualEndDate = DateTime.MaxValue;
        [VisibleInListView(false)]
        [PersistentAlias("actualEndDate")]
        public DateTime? ActualEndDate
        {
            get
            {
                if (!IsLoading && !IsSaving)
                {
                    if (actualEndDate != null && actualEndDate == DateTime.MaxValue)
                        UpdateActualEndDate(false);
                }
                if (actualEndDate == DateTime.MaxValue)
                {
                    actualEndDate = null;
                }
                return actualEndDate;
            }
        }
        /// <summary>
        /// Uses the same latest-date scan as UpdateTargetEndDate, applied to ActualEndDate. The
        /// result is the greatest date after DateTime.MinValue, or MaxValue when there are no tasks
        /// or every task is at MinValue.
        /// </summary>
        public void UpdateActualEndDate(bool forceChangeEvents)
        {
            DateTime minDate = DateTime.MinValue;
            DateTime? oldActualEndDate = actualEndDate;
            DateTime TaskMaximumActualEndDate = DateTime.MaxValue;

            foreach (Task task in Tasks)
            {
                if (task.ActualEndDate > minDate)
                {
                    TaskMaximumActualEndDate = task.ActualEndDate;
                    minDate = task.ActualEndDate;
                }
            }
            actualEndDate = TaskMaximumActualEndDate;
            if (forceChangeEvents)
                OnChanged("ActualEndDate", oldActualEndDate, actualEndDate);
        }

        /// <summary>
        /// For the two totals the sentinel is null rather than MaxValue. A computed total is never
        /// null, so after each Reset the getter recomputes only on its first read outside loading
        /// or saving.
        /// </summary>
        [Persistent("TotalManday")]
        private double? totalManday = null;
        [VisibleInListView(false)]
        [PersistentAlias("totalManday")]
        public double? TotalManday
        {
            get
            {
                if (!IsLoading && !IsSaving)
                {
                    if (totalManday == null)
                        UpdateTotalManday(false);
                }
                return totalManday;
            }
        }
        /// <summary>
        /// Sums Manday over all tasks. With no tasks the total is 0.0, which, unlike null, counts
        /// as already computed.
        /// </summary>
        public void UpdateTotalManday(bool forceChangeEvents)
        {
            double? oldTotalManday = totalManday;
            double TotalTaskManday = 0.0;

            foreach (Task task in Tasks)
            {
                TotalTaskManday += task.Manday;
            }
            totalManday = TotalTaskManday;
            if (forceChangeEvents)
                OnChanged("TotalManday", oldTotalManday, totalManday);
        }

        [Persistent("TotalCost")]
        private double? totalCost = null;
        [VisibleInListView(false)]
        [PersistentAlias("totalCost")]
        public double? TotalCost
        {
            get
            {
                if (!IsLoading && !IsSaving)
                {
                    if (totalCost == null)
                        UpdateTotalCost(false);
                }
                return totalCost;
            }
        }
        /// <summary>
        /// Sums Cost over all tasks in the same way. For tasks costing 100, 250 and 50, the total
        /// is 400.
        /// </summary>
        public void UpdateTotalCost(bool forceChangeEvents)
        {
            double? oldTotalCost = totalCost;
            double TotalTaskCost = 0.0;

            foreach (Task task in Tasks)
            {
                TotalTaskCost += task.Cost;
            }
            totalCost = TotalTaskCost;
            if (forceChangeEvents)
                OnChanged("TotalCost", oldTotalCost, totalCost);
        }

        /// <summary>
        /// This field is set by OnSaving and is shown read-only through the AllowEdit attribute.
        /// </summary>
        [VisibleInListView(false)]
        [CustomAttribute("AllowEdit", "false")] 
        public string LastUpdateUser
        {
            get { return lastUpdateUser; }
            set { SetPropertyValue<string>("LastUpdateUser", ref lastUpdateUser, value); }
        }
        
        [VisibleInListView(false)]
        [CustomAttribute("AllowEdit", "false")] 
        public DateTime LastUpdateTime
        {
            get { return lastUpdateTime; }
            set { SetPropertyValue<DateTime>("LastUpdateTime", ref lastUpdateTime, value); }
        }

        private string description;
        private string lastUpdateUser;
        private DateTime lastUpdateTime;

        /// <summary>
        /// The audit values are written straight to their backing fields after base.OnSaving, so no
        /// property change notification is raised for them. The stamp takes the ToString text of
        /// SecuritySystem.CurrentUser and the local clock, so a current user object must be present
        /// when saving.
        /// </summary>
        protected override void OnSaving()
        {
            base.OnSaving();
            lastUpdateUser = SecuritySystem.CurrentUser.ToString();
            lastUpdateTime = DateTime.Now;
        }

        public override void AfterConstruction() 
        {
            base.AfterConstruction();
        }

        /// <summary>
        /// Every load discards the rollup values just read from the database by restoring the
        /// sentinels. The first read of each rollup then recalculates it from the current Tasks.
        /// </summary>
        protected override void OnLoaded() {
            base.OnLoaded();
            Reset();
        }
        /// <summary>
        /// Returns all six rollup fields to their uncomputed markers: MaxValue for the four dates
        /// and null for both totals.
        /// </summary>
        private void Reset() {
            targetStartDate = DateTime.MaxValue;
            targetEndDate = DateTime.MaxValue;
            actualStartDate = DateTime.MaxValue;
            actualEndDate = DateTime.MaxValue;
            totalManday = null;
            totalCost = null;
        }
	}
}
