/*
 * Persists a district lookup row keyed by a user-entered code, belonging to one City through the
 * "City-Districts" association, and listed under Settings for inline editing. Ordinary edits go
 * through SetPropertyValue, while OnSaving overwrites the two audit fields just before each write,
 * so they reflect the last save rather than any assigned value.
 */
namespace WINAPP.Module {
    using System;
    using DevExpress.Xpo;
    using DevExpress.ExpressApp;
    using DevExpress.ExpressApp.Editors;
    using DevExpress.Data.Filtering;
    using DevExpress.Persistent.Base;

    /// <summary>
    /// List defaults: rows are edited in place, a new row appears at the bottom, and no auto-filter
    /// row is shown.
    /// </summary>
    [CustomAttribute("DefaultListViewAllowEdit", "True")]
    [CustomAttribute("DefaultListViewNewItemRowPosition", "Bottom")]
    [CustomAttribute("DefaultListViewShowAutoFilterRow", "False")]
    [CustomAttribute("ImageName", "sitemap")]
    [DefaultClassOptions]
    [NavigationItem("Settings")]
    public class District : XPLiteObject {
        string districtCode;
        /// <summary>
        /// The key is the typed district code. Nothing generates it, so it must be set before the
        /// first save, and as the primary key it cannot repeat across districts.
        /// </summary>
        [Key]
        [VisibleInListView(true)]
        public string DistrictCode {
            get { return districtCode; }
            set { SetPropertyValue<string>("DistrictCode", ref districtCode, value); }
        }
        string districtName;
        [VisibleInListView(true)]
        [ImmediatePostData]
        public string DistrictName {
            get { return districtName; }
            set { SetPropertyValue<string>("DistrictName", ref districtName, value); }
        }
        City city;
        /// <summary>
        /// Immediate post makes the view refresh as soon as the city changes. "City-Districts" must
        /// match the collection declared on City.
        /// </summary>
        [ImmediatePostData]
        [Association("City-Districts", typeof(City))]
        public City City {
            get { return city; }
            set { SetPropertyValue<City>("City", ref city, value); }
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
        /// Stays at DateTime.MinValue until the first save, because AfterConstruction sets no
        /// default.
        /// </summary>
        DateTime lastUpdateTime;
        [CustomAttribute("AllowEdit", "false")]
        [VisibleInListView(false)]
        public DateTime LastUpdateTime {
            get { return lastUpdateTime; }
            set { SetPropertyValue<DateTime>("LastUpdateTime", ref lastUpdateTime, value); }
        }
        /// <summary>
        /// Every save stamps the current security user and local time, overwriting whatever the
        /// setters stored.
        /// </summary>
        protected override void OnSaving() {
            base.OnSaving();
            // These are plain field assignments rather than SetPropertyValue calls, so the stamps
            // fire no change event.
            lastUpdateUser = SecuritySystem.CurrentUser.ToString();
            lastUpdateTime = DateTime.Now;
        }

        public District(Session session) : base(session) { }
        /// <summary>
        /// Runs only for newly created objects, not for loaded ones, and adds nothing to the base.
        /// </summary>
        public override void AfterConstruction() {
            base.AfterConstruction();
        }
        /// <summary>
        /// Reset is empty, so this adds nothing to the base load.
        /// </summary>
        protected override void OnLoaded() {
            base.OnLoaded();
            Reset();
        }
        private void Reset() { }
    }
}
