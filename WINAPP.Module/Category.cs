/*
 * Defines a persisted category record keyed by a user-entered string, linked up to one
 * MainCategory and down to many SubCategory records, and edited in list views under Settings. Each
 * save writes the current user and local time into two read-only audit properties.
 */
using System;
using System.ComponentModel;
using DevExpress.Persistent.Base;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;

namespace WINAPP.Module {
	[DefaultClassOptions, NavigationItem("Settings"), CustomAttribute("DefaultListViewAllowEdit", "True"), CustomAttribute("DefaultListViewNewItemRowPosition", "Bottom"), CustomAttribute("DefaultListViewShowAutoFilterRow", "False"), CustomAttribute("ImageName", "sitemap")]
	public class Category : XPLiteObject {

		/// <summary>
		/// Backing field of the key. Because Key is applied without AutoGenerate, the value must be
		/// entered before saving, and two records cannot share it.
		/// </summary>
		private string _CategoryID;
		[Key, VisibleInListView(true)]
		public string CategoryID {
			get {
				return _CategoryID;
			}
			set {
				SetPropertyValue<string>("CategoryID", ref _CategoryID, value);
			}
		}

		private string _CategoryName;
		[VisibleInListView(true), ImmediatePostData]
		public string CategoryName {
			get {
				return _CategoryName;
			}
			set {
				SetPropertyValue<string>("CategoryName", ref _CategoryName, value);
			}
		}

		/// <summary>
		/// The association name must match the one on SubCategory's reference back to this class.
		/// The collection is built from the session the first time it is read.
		/// </summary>
		[Association("Category-SubCategorys", typeof(SubCategory))]
		public XPCollection SubCategorys {
			get { return GetCollection("SubCategorys"); }
		}

		private MainCategory _MainCategory;
		/// <summary>
		/// The association name pairs this reference with MainCategory.Categorys. ImmediatePostData
		/// sends a new choice to the object as soon as it is made.
		/// </summary>
		[Association("MainCategory-Categorys", typeof(MainCategory)), ImmediatePostData]
		public MainCategory MainCategory {
			get {
				return _MainCategory;
			}
			set {
				SetPropertyValue<MainCategory>("MainCategory", ref _MainCategory, value);
			}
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
			// The fields are written directly rather than through the setters, so no change
			// notification is raised. This runs for new and edited records alike, and it needs
			// CurrentUser to be set, because CurrentUser is dereferenced.
			_LastUpdateUser = DevExpress.ExpressApp.SecuritySystem.CurrentUser.ToString();
			_LastUpdateTime = DateTime.Now;
		}

		public Category(DevExpress.Xpo.Session session) : base(session) { }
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
