/*
 * Defines a City record that XPO stores in its own table, keyed by a string code and listed under
 * the Settings navigation group in an editable list whose new-item row sits at the bottom. Each
 * city refers to one Province and owns a collection of District objects through the
 * "City-Districts" association. Before every save, OnSaving stamps the current security user's
 * string form and the local time into two audit fields that the UI shows as read-only.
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
    [NavigationItem("Settings")]
    [CustomAttribute("DefaultListViewShowAutoFilterRow", "False")]
    [CustomAttribute("DefaultListViewAllowEdit", "True")]
    [CustomAttribute("DefaultListViewNewItemRowPosition", "Bottom")]
    [CustomAttribute("ImageName", "sitemap")]
    public class City : XPLiteObject {
        public City(Session session) : base(session) {
        }
        private string cityCode;
        [Key]
        [VisibleInListView(true)]
        public string CityCode {
            get { return cityCode; }
            set { SetPropertyValue<string>("CityCode", ref cityCode, value); }
        }
        private string cityName;
        [ImmediatePostData]
        [VisibleInListView(true)]
        public string CityName {
            get { return cityName; }
            set { SetPropertyValue("CityName", ref cityName, value); }
        }
        /// <summary>
        /// XPO pairs this collection with District's reference back to City by the association
        /// name, so the two strings must be identical.
        /// </summary>
        [Association(@"City-Districts", typeof(District))]
        public XPCollection Districts {
            get { return GetCollection("Districts"); }
        }
        private Province province;
        /// <summary>
        /// ImmediatePostData sends a new province to the object as soon as the editor value
        /// changes, not when focus leaves the field.
        /// </summary>
        [ImmediatePostData]
        [Association(@"Province-Citys", typeof(Province))]
        public Province Province {
            get { return province; }
            set { SetPropertyValue<Province>("Province", ref province, value); }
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
            // The fields are assigned directly, so no change notification fires; OnSaving runs
            // before the values are written, so the stamp is still stored. A logged-in user is
            // required here, because ToString is called on CurrentUser.
            this.lastUpdateUser = SecuritySystem.CurrentUser.ToString();
            // DateTime.Now is local machine time, not UTC.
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
