/*
 * Defines the top level of the category hierarchy: a persisted record keyed by a user-entered
 * string that holds many Category records and is edited in list views under Settings. Saving
 * writes the current user and local time into two read-only audit properties.
 */
using System;
using System.ComponentModel;
using DevExpress.Persistent.Base;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;

namespace WINAPP.Module {
	[DefaultClassOptions, NavigationItem("Settings"), CustomAttribute("DefaultListViewAllowEdit", "True"), CustomAttribute("DefaultListViewNewItemRowPosition", "Bottom"), CustomAttribute("DefaultListViewShowAutoFilterRow", "False"), CustomAttribute("ImageName", "sitemap")]
	public class MainCategory : XPLiteObject {

		private string _MainCategoryID;
		[Key, VisibleInListView(true)]
		public string MainCategoryID {
			get {
				return _MainCategoryID;
			}
			set {
				SetPropertyValue<string>("MainCategoryID", ref _MainCategoryID, value);
			}
		}

		private string _MainCategoryName;
		/// <summary>
		/// ImmediatePostData sends each edit to the object as soon as it is made, rather than when
		/// the editor is left.
		/// </summary>
		[VisibleInListView(true), ImmediatePostData]
		public string MainCategoryName {
			get {
				return _MainCategoryName;
			}
			set {
				SetPropertyValue<string>("MainCategoryName", ref _MainCategoryName, value);
			}
		}

		/// <summary>
		/// The shared association name pairs this collection with Category.MainCategory. A Category
		/// added here gets this record as its MainCategory.
		/// </summary>
		[Association("MainCategory-Categorys", typeof(Category))]
		public XPCollection Categorys {
			get { return GetCollection("Categorys"); }
		}

		private string _Description;
		[Size(SizeAttribute.Unlimited), VisibleInListView(false), ImmediatePostData]
		public string Description {
			get {
				return _Description;
			}
			set {
				SetPropertyValue<string>("Description", ref _Description, value);
			}
		}

		private string _LastUpdateUser;
		/// <summary>
		/// CustomAttribute AllowEdit false makes the value read-only in the UI. The value is filled
		/// by OnSaving below.
		/// </summary>
		[VisibleInListView(false), CustomAttribute("AllowEdit", "false")]
		public string LastUpdateUser {
			get {
				return _LastUpdateUser;
			}
			set {
				SetPropertyValue<string>("LastUpdateUser", ref _LastUpdateUser, value);
			}
		}

		private DateTime _LastUpdateTime;
		[VisibleInListView(false), CustomAttribute("AllowEdit", "false")]
		public DateTime LastUpdateTime {
			get {
				return _LastUpdateTime;
			}
			set {
				SetPropertyValue<DateTime>("LastUpdateTime", ref _LastUpdateTime, value);
			}
		}
		protected override void OnSaving() {
			base.OnSaving();
			_LastUpdateUser = DevExpress.ExpressApp.SecuritySystem.CurrentUser.ToString();
			_LastUpdateTime = DateTime.Now;
		}
		public MainCategory(DevExpress.Xpo.Session session) : base(session) { }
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
