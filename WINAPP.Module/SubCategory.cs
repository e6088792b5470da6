/*
 * Defines a SubCategory lookup record that XPO stores by a string key, shown under Settings in an
 * editable list whose new-item row sits at the bottom. Each subcategory refers to one Category
 * through the "Category-SubCategorys" association. On every save, OnSaving writes the current
 * security user's string form and the local time into audit fields the UI shows as read-only.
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
    
    public class SubCategory : XPLiteObject {
        public SubCategory(Session session) : base(session) {
        }
        private string subCategoryID;
        [Key]
        [VisibleInListView(true)]
        public string SubCategoryID {
            get { return subCategoryID; }
            set { SetPropertyValue<string>("SubCategoryID", ref subCategoryID, value); }
        }
        private string subCategoryName;
        [ImmediatePostData]
        [VisibleInListView(true)]
        public string SubCategoryName {
            get { return subCategoryName; }
            set { SetPropertyValue("SubCategoryName", ref subCategoryName, value); }
        }
        private Category category;
        /// <summary>
        /// The association name must match the one on Category's collection of subcategories
        /// exactly, or XPO cannot link the two ends.
        /// </summary>
        [ImmediatePostData]
        [Association(@"Category-SubCategorys", typeof(Category))]
        public Category Category {
            get { return category; }
            set { SetPropertyValue<Category>("Category", ref category, value); }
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
            // Assigning the field skips change notification, yet the value is still saved because
            // OnSaving runs before the write. A current user must exist, since its ToString result
            // is taken.
            this.lastUpdateUser = SecuritySystem.CurrentUser.ToString();
            // Local time from DateTime.Now, not UTC.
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
