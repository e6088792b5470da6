/*
 * A file attachment linked to a customer that records who saved it and when. OnSaving stamps the
 * current security user and local time into two persisted fields on every save, and UpdatedBy
 * joins them into one display string.
 */
namespace WINAPP.Module {
    using System;
    using DevExpress.Xpo;
    using DevExpress.ExpressApp;
    using DevExpress.ExpressApp.Editors;
    using DevExpress.Data.Filtering;
    using DevExpress.Persistent.Base;
    using DevExpress.Persistent.BaseImpl;

    public class CustomerAttachment : FileAttachmentBase {
        private string remarks;
        [DevExpress.Xpo.Persistent("last_upd_user")]
        private string last_upd_user;
        [DevExpress.Xpo.Persistent("last_upd_ts")]
        private DateTime last_upd_ts;
        public CustomerAttachment(Session session) : base(session) { }
        /// <summary>
        /// The base logic runs first, then the stamp fields are written directly rather than
        /// through SetPropertyValue, so the stamp itself raises no change notification.
        /// </summary>
        protected override void OnSaving() {
            base.OnSaving();
            last_upd_user = SecuritySystem.CurrentUser.ToString();
            last_upd_ts = DateTime.Now;
        }
        public string UpdatedBy {
            get {
                // The user field stays null until the first save runs OnSaving, so an unsaved
                // attachment shows no update text.
                if (last_upd_user == null) {
                    return "";
                }
                // Example: "admin at : 05/03/2011 14:07".
                return last_upd_user + " at : " + last_upd_ts.ToString("dd/MM/yyyy HH:mm");
            }
        }
        protected Customer customer;
        [DevExpress.Xpo.Persistent]
        [DevExpress.Xpo.Association("Customer-CustomerAttachment")]
        public Customer Customer {
            get { return customer; }
            set { SetPropertyValue<Customer>("Customer", ref customer, value); }
        }
        public string Remarks {
            get {
                return remarks;
            }
            set {
                // An unchanged value returns early. Otherwise SetPropertyValue raises the change,
                // so an edit of the remarks alone is saved.
                if (remarks == value) {
                    return;
                }
                SetPropertyValue<string>("Remarks", ref remarks, value);
            }
        }
    }
}
