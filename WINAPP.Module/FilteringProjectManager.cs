/*
 * Saves a named filter expression whose criteria are written against ProjectManager, as a
 * persistent BaseObject listed under the Filtering group. The criteria editor on Criterion finds
 * its target type by reading ObjectType, whose name is given in CriteriaObjectTypeMember, and
 * CriterionString hands the same text out read-only.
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
    public class FilteringProjectManager : BaseObject {
        public FilteringProjectManager(Session session)
            : base(session) {
        }
        /// <summary>
        /// [Delayed] keeps Description out of the first load; the value is fetched when the getter
        /// is first called.
        /// </summary>
        [Delayed]
        public string Description {
            get { return GetDelayedPropertyValue<string>("Description"); }
            set { SetDelayedPropertyValue<string>("Description", value); }
        }
        /// <summary>
        /// The criteria editor reads this member through CriteriaObjectTypeMember. It is public,
        /// because the type metadata that resolves it by name lists public members only.
        /// </summary>
        public Type ObjectType {
            get { return typeof(ProjectManager); }
        }
        [ImmediatePostData]
        [Size(SizeAttribute.Unlimited)]
        [CriteriaObjectTypeMember("ObjectType")]
        public string Criterion {
            // No backing field is declared; XPO keeps the value in its own property store, and the
            // setter raises the change notification that ImmediatePostData relies on.
            get { return GetPropertyValue<string>("Criterion"); }
            set { SetPropertyValue<string>("Criterion", value); }
        }
        /// <summary>
        /// Having no setter, this member is not mapped to a column and always mirrors Criterion.
        /// </summary>
        public string CriterionString {
            get { return Criterion; }
        }
    }
}
