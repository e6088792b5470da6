/*
 * Customer stores one customer record with a hand-entered string key, address and company contact
 * fields, and a location chain of MyCountry, Province, City and District. Each of the last three
 * lookups lists only the children of the level above it. The MyCountry, Province and City setters
 * clear the level below when it no longer matches, so one change can empty every level under it.
 * Contacts, projects and attachments hang off association collections, and OnSaving stamps the
 * saving user and time on every save.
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
    /// <summary>
    /// Customers are edited only in detail views, because list editing is off. The filter row is
    /// shown, and new rows appear at the top.
    /// </summary>
    [DefaultClassOptions]
    [CustomAttribute("ImageName", "people")]
    [NavigationItem("Main")]
    [CustomAttribute("DefaultListViewShowAutoFilterRow", "True")]
    [CustomAttribute("DefaultListViewAllowEdit", "False")]
    [CustomAttribute("DefaultListViewNewItemRowPosition", "Top")]
    public class Customer : XPLiteObject {
        public Customer(Session session)
            : base(session) {
        }
        private string customerID;
        /// <summary>
        /// As an XPLiteObject, Customer has no generated Oid, so this string is its only identity;
        /// it must be set and unique before the first save, and editing it later changes which row
        /// the object is.
        /// </summary>
        [Key]
        [VisibleInListView(true)]
        public string CustomerID {
            get { return customerID; }
            set { SetPropertyValue<string>("CustomerID", ref customerID, value); }
        }
        private string customerName;
        [ImmediatePostData]
        [VisibleInListView(true)]
        public string CustomerName {
            get { return customerName; }
            set { SetPropertyValue<string>("CustomerName", ref customerName, value); }
        }
        private string address1;
        [ImmediatePostData]
        [VisibleInListView(false)]
        public string Address1 {
            get { return address1; }
            set { SetPropertyValue<string>("Address1", ref address1, value); }
        }
        private string address2;
        [ImmediatePostData]
        [VisibleInListView(false)]
        public string Address2 {
            get { return address2; }
            set { SetPropertyValue<string>("Address2", ref address2, value); }
        }
        private string address3;
        [ImmediatePostData]
        [VisibleInListView(false)]
        public string Address3 {
            get { return address3; }
            set { SetPropertyValue<string>("Address3", ref address3, value); }
        }
        private MyCountry myCountry;
        /// <summary>
        /// ImmediatePostData posts the choice at once, so the setter below runs and the Province
        /// list and value refresh while the view is still open.
        /// </summary>
        [ImmediatePostData]
        [VisibleInListView(false)]
        public MyCountry MyCountry {
            get { return myCountry; }
            set {
                // The comparison is by reference against the value just stored; choosing null also
                // clears a set Province unless that province itself has no country.
                SetPropertyValue<MyCountry>("MyCountry", ref myCountry, value);
                // Choosing a country clears a province that belongs to another country. That clear
                // then cascades down through City and District. The clear is skipped during load
                // and save, so stored values are kept as read.
                if (!IsLoading && !IsSaving && Province != null && Province.MyCountry != value) {
                    // Assigning through the property rather than the field is what runs the
                    // Province setter and carries the clear on to City and District.
                    this.Province = null;
                    // This notifies the UI so the cleared Province editor refreshes.
                    OnChanged("Province");
                }
            }
        }
        /// <summary>
        /// The Province editor lists MyCountry.Provinces only; with SelectNothing, a null MyCountry
        /// gives an empty list rather than every province.
        /// </summary>
        private Province province;
        [ImmediatePostData]
        [VisibleInListView(false)]
        [DataSourceProperty("MyCountry.Provinces", DataSourcePropertyIsNullMode.SelectNothing)]
        public Province Province {
            get { return province; }
            set {
                SetPropertyValue<Province>("Province", ref province, value);
                // A city outside the new province is cleared. Setting the province to null also
                // clears any city.
                if (!IsLoading && !IsSaving && this.City != null && this.City.Province != value) {
                    // Going through the City property lets its setter clear District in turn.
                    this.City = null;
                    OnChanged("City");
                }
            }
        }
        /// <summary>
        /// City choices come from Province.Citys, which City.Province fills through the
        /// Province-Citys association, and they are empty while Province is null.
        /// </summary>
        private City city;
        [ImmediatePostData]
        [VisibleInListView(false)]
        [DataSourceProperty("Province.Citys", DataSourcePropertyIsNullMode.SelectNothing)]
        public City City {
            get { return city; }
            set {
                SetPropertyValue<City>("City", ref city, value);
                // A district outside the new city is cleared, and so is any district when City
                // becomes null.
                if (!IsLoading && !IsSaving && this.District != null && this.District.City != value) {
                    this.District = null;
                    OnChanged("District");
                }
            }
        }
        private District district;
        [ImmediatePostData]
        [VisibleInListView(false)]
        [DataSourceProperty("City.Districts", DataSourcePropertyIsNullMode.SelectNothing)]
        public District District {
            get { return district; }
            set {
               // No clearing happens here, since nothing depends on District; only City.Districts
               // limits which districts can be picked.
               SetPropertyValue<District>("District", ref district, value);
            }
        }
        /// <summary>
        /// The phone, fax, web site and e-mail values are stored as free text with no format check.
        /// </summary>
        private String companyPhone;
        [ImmediatePostData]
        [VisibleInListView(false)]
        public String CompanyPhone {
            get { return companyPhone; }
            set { SetPropertyValue("CompanyPhone", ref companyPhone, value); }
        }
        private String companyFax;
        [ImmediatePostData]
        [VisibleInListView(false)]
        public String CompanyFax {
            get { return companyFax; }
            set { SetPropertyValue("CompanyFax", ref companyFax, value); }
        }
        private String companyWebSite;
        [ImmediatePostData]
        [VisibleInListView(false)]
        public String CompanyWebSite {
            get { return companyWebSite; }
            set { SetPropertyValue("CompanyWebSite", ref companyWebSite, value); }
        }
        private String companyEMail;
        [ImmediatePostData]
        [VisibleInListView(false)]
        public String CompanyEMail {
            get { return companyEMail; }
            set { SetPropertyValue("CompanyEMail", ref companyEMail, value); }
        }

        /// <summary>
        /// The contacts are linked but not aggregated, so deleting a customer does not delete its
        /// contacts.
        /// </summary>
        [Association(@"Customer-Contacts", typeof(Contact))]
        public XPCollection Contact {
            // GetCollection needs the property's own name, so renaming Contact means changing this
            // string too.
            get { return GetCollection("Contact");  }
        }
        [Association(@"Customer-Projects", typeof(Project))]
        public XPCollection Projects {
            // The Customer-Projects name pairs this collection with the reference on Project;
            // without Aggregated, projects are separate objects rather than parts of the customer.
            get { return GetCollection("Projects"); }
        }
        /// <summary>
        /// Attachments are aggregated, so they are saved and deleted together with the customer.
        /// </summary>
        [Aggregated]
        [Association(@"Customer-CustomerAttachment", typeof(CustomerAttachment))]
        public XPCollection<CustomerAttachment> FileAttachment {
            // The generic overload returns a typed collection, unlike the untyped Contact and
            // Projects collections.
            get { return GetCollection<CustomerAttachment>("FileAttachment"); }
        }
        private string description;
        /// <summary>
        /// Size Unlimited maps Description to an unbounded text column instead of the default
        /// string length.
        /// </summary>
        [ImmediatePostData]
        [Size(SizeAttribute.Unlimited)]
        [VisibleInListView(false)]
        public string Description {
            get { return description; }
            set { SetPropertyValue<string>("Description", ref description, value); }
        }
        private string lastUpdateUser;
        /// <summary>
        /// AllowEdit false makes the stamp read-only in views; only OnSaving writes it.
        /// </summary>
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
        /// <summary>
        /// The save stamp needs SecuritySystem.CurrentUser, or the save throws.
        /// </summary>
        protected override void OnSaving() {
            base.OnSaving();
            // The stored name is whatever ToString returns for the current user object.
            this.lastUpdateUser = SecuritySystem.CurrentUser.ToString();
            // DateTime.Now records local time, not UTC.
            this.lastUpdateTime = DateTime.Now;
        }
        /// <summary>
        /// AfterConstruction runs only for newly created customers, and sets no defaults here.
        /// </summary>
        public override void AfterConstruction() {
            base.AfterConstruction();
        }
        protected override void OnLoaded() {
            base.OnLoaded();
            // Reset is empty, so loading a customer runs only the base behaviour.
            Reset();
        }
        private void Reset() {
        }
    }
}
