/*
 * Defines a persisted contact person keyed by a user-entered string and belonging to one Customer,
 * with phones, e-mail, a photo and a four-level address of country, province, city and district.
 * The address levels form a chain: each lookup lists only the children of the level above.
 * Changing a level clears any lower selection that no longer belongs to it, and that clearing
 * cascades down the chain. Saving writes the current user and local time into two read-only audit
 * properties.
 */
using System;
using System.ComponentModel;
using DevExpress.Persistent.Base;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using System.Drawing;
using DevExpress.ExpressApp.Model;

namespace WINAPP.Module {
	[DefaultClassOptions, NavigationItem("Others"), CustomAttribute("DefaultListViewAllowEdit", "True"), CustomAttribute("DefaultListViewNewItemRowPosition", "Bottom"), CustomAttribute("DefaultListViewShowAutoFilterRow", "False"), CustomAttribute("ImageName", "people")]
	public class Contact : XPLiteObject {

		private string _ContactID;
		[Key, VisibleInListView(true)]
		public string ContactID {
			get {
				return _ContactID;
			}
			set {
				SetPropertyValue<string>("ContactID", ref _ContactID, value);
			}
		}

		private string _ContactName;
		[VisibleInListView(true), ImmediatePostData]
		public string ContactName {
			get {
				return _ContactName;
			}
			set {
				SetPropertyValue<string>("ContactName", ref _ContactName, value);
			}
		}

		private DateTime _Birthday;
		/// <summary>
		/// Dates are typed as day/month/year and shown with an abbreviated month, so 5 March 1990
		/// displays as 05-Mar-1990 in an English culture. An unset value is DateTime.MinValue.
		/// </summary>
		[VisibleInListView(false), ImmediatePostData, CustomAttribute("EditMask", "dd/MM/yyyy"), CustomAttribute("DisplayFormat", "{0:dd-MMM-yyyy}")]
		public DateTime Birthday {
			get {
				return _Birthday;
			}
			set {
				SetPropertyValue<DateTime>("Birthday", ref _Birthday, value);
			}
		}

		private SexEnum _Sex;
		public SexEnum Sex {
			get {
				return _Sex;
			}
			set {
				SetPropertyValue<SexEnum>("Sex", ref _Sex, value);
			}
		}

		private Customer _Customer;
		/// <summary>
		/// The association name must equal the one on Customer's Contacts collection for XPO to
		/// link the two ends.
		/// </summary>
		[Association("Customer-Contacts", typeof(Customer)), VisibleInListView(true), ImmediatePostData]
		public Customer Customer {
			get {
				return _Customer;
			}
			set {
				SetPropertyValue<Customer>("Customer", ref _Customer, value);
			}
		}

		private string _Title;
		[VisibleInListView(false), ImmediatePostData]
		public string Title {
			get {
				return _Title;
			}
			set {
				SetPropertyValue<string>("Title", ref _Title, value);
			}
		}

		private string _Address1;
		[VisibleInListView(false), ImmediatePostData]
		public string Address1 {
			get {
				return _Address1;
			}
			set {
				SetPropertyValue<string>("Address1", ref _Address1, value);
			}
		}

		private string _Address2;
		[VisibleInListView(false), ImmediatePostData]
		public string Address2 {
			get {
				return _Address2;
			}
			set {
				SetPropertyValue<string>("Address2", ref _Address2, value);
			}
		}

		private string _Address3;
		[VisibleInListView(false), ImmediatePostData]
		public string Address3 {
			get {
				return _Address3;
			}
			set {
				SetPropertyValue<string>("Address3", ref _Address3, value);
			}
		}

		private MyCountry _MyCountry;
		[ImmediatePostData, VisibleInListView(false)]
		public MyCountry MyCountry {
			get {
				return _MyCountry;
			}
			set {
				SetPropertyValue<MyCountry>("MyCountry", ref _MyCountry, value);
				// IsLoading is true while XPO fills the object from the database, when properties
				// arrive in no fixed order; without this guard, a stored Province could be cleared
				// during load. Outside loading, a Province from another country is dropped. For
				// example, choosing a new country sets Province to null, whose setter then drops
				// City, whose setter drops District.
				if (!IsLoading && Province != null && Province.MyCountry != value) {
					Province = null;
				}
			}
		}

		private Province _Province;
		/// <summary>
		/// The lookup offers only MyCountry.Provinces, and SelectNothing leaves the list empty
		/// while no country is chosen. ImmediatePostData pushes the choice to the object at once,
		/// so the setter's clearing and the City lookup update straight away.
		/// </summary>
		[DataSourceProperty("MyCountry.Provinces", DataSourcePropertyIsNullMode.SelectNothing), ImmediatePostData, VisibleInListView(false)]
		public Province Province {
			get {
				return _Province;
			}
			set {
				SetPropertyValue<Province>("Province", ref _Province, value);
				// The same rule applies one level down: a City whose Province differs from the new
				// value is cleared. This includes the case where value is null and the city has a
				// province.
				if (!IsLoading && City != null && City.Province != value) {
					City = null;
				}
			}
		}

		private City _City;
		[DataSourceProperty("Province.Citys", DataSourcePropertyIsNullMode.SelectNothing), ImmediatePostData, VisibleInListView(false)]
		public City City {
			get {
				return _City;
			}
			set {
				SetPropertyValue<City>("City", ref _City, value);
				// This is the last step of the cascade. District has no lower level, so its setter
				// clears nothing.
				if (!IsLoading && District != null && District.City != value) {
					District = null;
				}
			}
		}

		private District _District;
		[DataSourceProperty("City.Districts", DataSourcePropertyIsNullMode.SelectNothing), ImmediatePostData, VisibleInListView(false)]
		public District District {
			get {
				return _District;
			}
			set {
				SetPropertyValue<District>("District", ref _District, value);
			}
		}

		private string _OfficePhone;
		[VisibleInListView(true), ImmediatePostData]
		public string OfficePhone {
			get {
				return _OfficePhone;
			}
			set {
				SetPropertyValue<string>("OfficePhone", ref _OfficePhone, value);
			}
		}

		private string _MobilePhone;
		[VisibleInListView(true), ImmediatePostData]
		public string MobilePhone {
			get {
				return _MobilePhone;
			}
			set {
				SetPropertyValue<string>("MobilePhone", ref _MobilePhone, value);
			}
		}

		private string _OfficeFax;
		[VisibleInListView(true), ImmediatePostData]
		public string OfficeFax {
			get {
				return _OfficeFax;
			}
			set {
				SetPropertyValue<string>("OfficeFax", ref _OfficeFax, value);
			}
		}

		private string _EMail;
		[VisibleInListView(true), ImmediatePostData]
		public string EMail {
			get {
				return _EMail;
			}
			set {
				SetPropertyValue<string>("EMail", ref _EMail, value);
			}
		}

		/// <summary>
		/// In list view rows the photo is shown in a picture editor at a height of 60 pixels.
		/// </summary>
		private Image _ContactPhoto;
		/// <summary>
		/// Size(SizeAttribute.Unlimited) maps to an unlimited-length column, and the converter stores
		/// the Image as bytes.
		/// </summary>
		[Size(SizeAttribute.Unlimited), ValueConverter(typeof(DevExpress.Xpo.Metadata.ImageValueConverter)), ImageEditor(ListViewImageEditorCustomHeight = 60, DetailViewImageEditorMode = ImageEditorMode.PictureEdit, ListViewImageEditorMode = ImageEditorMode.PictureEdit)]
		public Image ContactPhoto {
			get {
				return _ContactPhoto;
			}
			set {
				SetPropertyValue<Image>("ContactPhoto", ref _ContactPhoto, value);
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
			// The audit fields bypass SetPropertyValue, so no change notification is raised, and
			// CurrentUser must be set whenever a contact is saved.
			_LastUpdateUser = DevExpress.ExpressApp.SecuritySystem.CurrentUser.ToString();
			_LastUpdateTime = DateTime.Now;
		}
		public Contact(DevExpress.Xpo.Session session) : base(session) { }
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
