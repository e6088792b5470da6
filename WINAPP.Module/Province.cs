/*
 * Defines a persisted province keyed by a user-entered code. It sits between one MyCountry and
 * many City records in the address chain that Contact's lookups walk. Saving writes the current
 * user and local time into two read-only audit properties.
 */
using System;
using System.ComponentModel;
using DevExpress.Persistent.Base;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;

namespace WINAPP.Module {
	[DefaultClassOptions, NavigationItem("Settings"), CustomAttribute("DefaultListViewAllowEdit", "True"), CustomAttribute("DefaultListViewNewItemRowPosition", "Bottom"), CustomAttribute("DefaultListViewShowAutoFilterRow", "False"), CustomAttribute("ImageName", "sitemap")]
	public class Province : XPLiteObject {

		private string _ProvinceCode;
		[Key, VisibleInListView(true)]
		public string ProvinceCode {
			get {
				return _ProvinceCode;
			}
			set {
				SetPropertyValue<string>("ProvinceCode", ref _ProvinceCode, value);
			}
		}

		private string _ProvinceName;
		[VisibleInListView(true), ImmediatePostData]
		public string ProvinceName {
			get {
				return _ProvinceName;
			}
			set {
				SetPropertyValue<string>("ProvinceName", ref _ProvinceName, value);
			}
		}

		/// <summary>
		/// Contact's City lookup reads this collection through the path Province.Citys, so only
		/// cities linked here can be chosen for a contact.
		/// </summary>
		[Association("Province-Citys", typeof(City))]
		public XPCollection Citys {
			get { return GetCollection("Citys"); }
		}

		private MyCountry _MyCountry;
		/// <summary>
		/// This is the reverse end of the MyCountry-Provinces association. Contact's Province
		/// lookup lists that collection, so a province with no country appears in no contact's
		/// list.
		/// </summary>
		[Association("MyCountry-Provinces", typeof(MyCountry)), ImmediatePostData]
		public MyCountry MyCountry {
			get {
				return _MyCountry;
			}
			set {
				SetPropertyValue<MyCountry>("MyCountry", ref _MyCountry, value);
			}
		}

		private string _Description;
		/// <summary>
		/// Unlimited size maps to an unlimited-length text column instead of the default string
		/// length.
		/// </summary>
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
			// This runs for new and changed provinces alike. The value comes from
			// CurrentUser.ToString(), so it needs CurrentUser to be set.
			_LastUpdateUser = DevExpress.ExpressApp.SecuritySystem.CurrentUser.ToString();
			_LastUpdateTime = DateTime.Now;
		}
		public Province(DevExpress.Xpo.Session session) : base(session) { }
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
