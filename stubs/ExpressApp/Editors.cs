// Stand-in for the DevExpress.ExpressApp editors and model (property editors, the criteria
// helper, the date editor and its control), written for WINAPP from how the project calls them;
// not the vendor's code.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.XtraEditors;

namespace DevExpress.ExpressApp.Model
{
    /// <summary>What a view knows of one member: its name, caption and model settings.</summary>
    public interface IModelMemberViewItem
    {
        PropertyInfo Property { get; }
        string PropertyName { get; }
        string Caption { get; }
        string EditMask { get; }
        string DisplayFormat { get; }
        bool AllowEdit { get; }
        bool ImmediatePostData { get; }
    }

    /// <summary>The model of a member, read from its attributes.</summary>
    public class ModelMemberViewItem : IModelMemberViewItem
    {
        public ModelMemberViewItem(PropertyInfo property) { Property = property; }
        public PropertyInfo Property { get; private set; }
        public string PropertyName { get { return Property.Name; } }
        /// <summary>The name split into words: "ProjectManagerName" gives "Project Manager Name".</summary>
        public string Caption { get { return SplitWords(Property.Name); } }
        public static string SplitWords(string name) { return System.Text.RegularExpressions.Regex.Replace(name, "(?<=[a-z0-9])(?=[A-Z])", " "); }
        public string EditMask { get { return Custom("EditMask"); } }
        public string DisplayFormat { get { return Custom("DisplayFormat"); } }
        public string PropertyEditorType { get { return Custom("PropertyEditorType"); } }
        public bool AllowEdit
        {
            get { return Property.CanWrite && Property.GetSetMethod() != null && !"false".Equals(Custom("AllowEdit"), StringComparison.OrdinalIgnoreCase); }
        }
        public bool ImmediatePostData { get { return Property.IsDefined(typeof(ImmediatePostDataAttribute), true); } }
        string Custom(string name)
        {
            CustomAttribute attribute = Property.GetCustomAttributes<CustomAttribute>(true).FirstOrDefault(a => a.Name == name);
            return attribute == null ? null : attribute.Value;
        }
    }
}

namespace DevExpress.ExpressApp.Editors
{
    /// <summary>Registers a property editor for a member type.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PropertyEditorAttribute : Attribute
    {
        public PropertyEditorAttribute(Type propertyType, bool isDefaultEditor)
        {
            PropertyType = propertyType;
            IsDefaultEditor = isDefaultEditor;
        }
        public Type PropertyType { get; private set; }
        public bool IsDefaultEditor { get; private set; }
    }

    public static class CriteriaEditorHelper
    {
        /// <summary>The criterion that a criteria text states over objectType; none for empty text.</summary>
        public static CriteriaOperator GetCriteriaOperator(string criteriaText, Type objectType, ObjectSpace objectSpace)
        {
            return string.IsNullOrEmpty(criteriaText) ? null : CriteriaOperator.Parse(criteriaText);
        }
    }

    /// <summary>Edits one member of the current object through a control.</summary>
    public abstract class PropertyEditor
    {
        Control control;
        object lastValue;
        protected PropertyEditor(Type objectType, IModelMemberViewItem model)
        {
            ObjectType = objectType;
            Model = model;
        }
        public Type ObjectType { get; private set; }
        public IModelMemberViewItem Model { get; private set; }
        public string PropertyName { get { return Model.PropertyName; } }
        public object CurrentObject { get; set; }
        public bool AllowEdit { get; set; }
        public Control Control { get { return control ?? (control = CreateControlCore()); } }
        /// <summary>Raised when the user changes the value in the control.</summary>
        public event EventHandler ValueChanged;

        protected abstract Control CreateControlCore();
        protected abstract object ControlValue { get; set; }
        protected void OnValueChanged() { if (ValueChanged != null) ValueChanged(this, EventArgs.Empty); }

        /// <summary>Whether the control's value differs from the one last read or written (the user changed it).</summary>
        public bool IsModified { get { return !Equals(ControlValue, lastValue); } }

        /// <summary>Shows the member's value; only an editor that may write reads the control back.</summary>
        public void ReadValue()
        {
            object value = CurrentObject == null ? null : Model.Property.GetValue(CurrentObject, null);
            ControlValue = value;
            lastValue = AllowEdit ? ControlValue : value;
            Control.Enabled = AllowEdit;
        }
        public void WriteValue()
        {
            if (CurrentObject == null || !AllowEdit) return;
            object value = ControlValue;
            Model.Property.SetValue(CurrentObject, value, null);
            lastValue = value;
        }
    }
}

namespace DevExpress.ExpressApp.Win.Editors
{
    /// <summary>Edits a DateTime member in a DateEdit that shows and reads the EditMask format.</summary>
    public class DatePropertyEditor : DevExpress.ExpressApp.Editors.PropertyEditor
    {
        public DatePropertyEditor(Type objectType, IModelMemberViewItem info) : base(objectType, info) { }
        protected override Control CreateControlCore()
        {
            DateEdit edit = new DateEdit();
            edit.EditMask = Model.EditMask ?? "dd/MM/yyyy";
            edit.Leave += (s, e) => OnValueChanged();
            edit.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) OnValueChanged(); };
            return edit;
        }
        protected override object ControlValue
        {
            get { return ((DateEdit)Control).DateTime; }
            set { ((DateEdit)Control).DateTime = value == null ? DateTime.MinValue : (DateTime)value; }
        }
    }
}

namespace DevExpress.XtraEditors
{
    /// <summary>A text box for a date in the EditMask format; an empty text is DateTime.MinValue,
    /// and a text that does not fit the mask keeps the last good date.</summary>
    public class DateEdit : TextBox
    {
        DateTime dateTime;
        public string EditMask { get; set; }
        public DateTime DateTime
        {
            get
            {
                DateTime parsed;
                if (Text.Trim().Length == 0) dateTime = DateTime.MinValue;
                else if (DateTime.TryParseExact(Text.Trim(), EditMask, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed)) dateTime = parsed;
                return dateTime;
            }
            set
            {
                dateTime = value;
                Text = value == DateTime.MinValue ? "" : value.ToString(EditMask, CultureInfo.InvariantCulture);
            }
        }
    }
}
