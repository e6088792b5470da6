/*
 * Saves a named filter expression whose criteria are written against Customer, as a persistent
 * BaseObject listed under the Filtering group. CriteriaObjectTypeMember points the criteria editor
 * at ObjectType, so the editor offers Customer's members when building Criterion.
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
using DevExpress.ExpressApp.Editors;

namespace WINAPP.Module {
    [DefaultClassOptions]
    [ImageName("Action_Filter")]
    [NavigationItem("Filtering")]
    public class FilteringCustomer : BaseObject {
        public FilteringCustomer(Session session) : base(session) {
        }
        /// <summary>
        /// [Delayed] leaves Description out of the object's initial load; it is read from the
        /// database the first time the getter runs.
        /// </summary>
        [Delayed]
        public string Description {
            get { return GetDelayedPropertyValue<string>("Description"); }
            set { SetDelayedPropertyValue<string>("Description", value); }
        }
        public Type ObjectType {
            get { return typeof(Customer); }
        }
        [ImmediatePostData]
        [Size(SizeAttribute.Unlimited)]
        [CriteriaObjectTypeMember("ObjectType")]
        public string Criterion {
            get { return GetPropertyValue<string>("Criterion"); }
            set { SetPropertyValue<string>("Criterion", value); }
        }
        /// <summary>
        /// With only a getter, this member is not persisted; it returns the stored Criterion text
        /// each time it is read.
        /// </summary>
        public string CriterionString {
            get { return Criterion; }
        }
    }
}
