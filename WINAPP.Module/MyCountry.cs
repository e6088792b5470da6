/*
 * Persists a country lookup keyed by a user-entered code and holds the one side of
 * "MyCountry-Provinces". Provinces link to a country through their own reference and appear here
 * as a collection. It is listed under Settings and edited inline. Ordinary edits go through
 * SetPropertyValue, and OnSaving replaces the audit user and time on each write.
 */
using System;
using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;

namespace WINAPP.Module {
    /// <summary>
    /// Inline editing in the list, new rows added at the bottom, and no auto-filter row.
    /// </summary>
    [CustomAttribute("DefaultListViewAllowEdit", "True")]
    [CustomAttribute("DefaultListViewNewItemRowPosition", "Bottom")]
    [CustomAttribute("DefaultListViewShowAutoFilterRow", "False")]
    [CustomAttribute("ImageName", "sitemap")]
    [DefaultClassOptions]
    [NavigationItem("Settings")]
    public class MyCountry : XPLiteObject {
        string countryCode;
        /// <summary>
        /// The primary key is the typed country code, not an OID, so it must be assigned before
        /// saving and cannot be shared by two countries.
        /// </summary>
        [Key]
        [VisibleInListView(true)]
        public string CountryCode {
            get { return countryCode; }
            set { SetPropertyValue<string>("CountryCode", ref countryCode, value); }
        }
        string countryName;
        [ImmediatePostData]
        [VisibleInListView(true)]
        public string CountryName {
            get { return countryName; }
            set { SetPropertyValue<string>("CountryName", ref countryName, value); }
        }
        /// <summary>
        /// Many side of "MyCountry-Provinces". The Province type must carry the matching
        /// association name.
        /// </summary>
        [Association("MyCountry-Provinces", typeof(Province))]
        public XPCollection Provinces {
            // GetCollection loads the provinces on first access. Adding a Province to it sets that
            // province's country reference through the association.
            get {return GetCollection("Provinces");}
        }
        string description;
        /// <summary>
        /// Unlimited-length text column.
        /// </summary>
        [Size(SizeAttribute.Unlimited)]
        [VisibleInListView(false)]
        [ImmediatePostData]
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
        /// Holds DateTime.MinValue until the object is saved once.
        /// </summary>
        DateTime lastUpdateTime;
        [CustomAttribute("AllowEdit", "false")]
        [VisibleInListView(false)]
        public DateTime LastUpdateTime {
            get { return lastUpdateTime; }
            set { SetPropertyValue<DateTime>("LastUpdateTime", ref lastUpdateTime, value); }
        }
        /// <summary>
        /// Rewrites the last-update user and local time on every save. Values set through the
        /// setters do not survive a save.
        /// </summary>
        protected override void OnSaving() {
            base.OnSaving();
            // Assigned to the backing fields directly, so no change notification fires for these
            // values.
            lastUpdateUser = SecuritySystem.CurrentUser.ToString();
            lastUpdateTime = DateTime.Now;
        }

        public MyCountry(Session session) : base(session) { }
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
