// Stand-in for the DevExpress.ExpressApp.Win property editors of a detail view (text, number,
// check box, enum, reference, image and file editors); written for WINAPP; not the vendor's code.
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Xpo;

namespace DevExpress.ExpressApp.Win.Editors
{
    public static class PropertyEditorFactory
    {
        /// <summary>The editor for a member: the class named by its PropertyEditorType (searched in
        /// the modules' assemblies), else one for its type; null for members no editor shows.</summary>
        public static PropertyEditor Create(XafApplication application, ObjectSpace objectSpace, Type objectType, PropertyInfo property)
        {
            ModelMemberViewItem model = new ModelMemberViewItem(property);
            Type type = property.PropertyType, underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (model.PropertyEditorType != null)
            {
                Type editorType = application.ModuleAssemblies.Select(a => a.GetType(model.PropertyEditorType)).FirstOrDefault(t => t != null);
                if (editorType != null) return (PropertyEditor)Activator.CreateInstance(editorType, objectType, model);
            }
            if (type == typeof(DateTime)) return new DatePropertyEditor(objectType, model);
            if (type == typeof(bool)) return new BooleanPropertyEditor(objectType, model);
            if (type.IsEnum) return new EnumPropertyEditor(objectType, model);
            if (type == typeof(string) || underlying == typeof(DateTime) || underlying == typeof(decimal) || (underlying.IsPrimitive && underlying != typeof(bool) && underlying != typeof(char)))
                return new TextPropertyEditor(objectType, model);
            if (typeof(Image).IsAssignableFrom(type)) return new ImagePropertyEditor(objectType, model);
            if (type == typeof(FileData)) return new FileDataPropertyEditor(objectType, model, objectSpace);
            if (typeof(PersistentBase).IsAssignableFrom(type)) return new LookupPropertyEditor(objectType, model, objectSpace);
            return null;
        }
    }

    /// <summary>A text box for a string (multi-line for an unlimited [Size]), a number or a nullable date;
    /// the text is parsed on write. The value counts as changed on leaving the box or on Enter.</summary>
    public class TextPropertyEditor : PropertyEditor
    {
        public TextPropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model) { }
        Type ValueType { get { return Model.Property.PropertyType; } }
        protected override Control CreateControlCore()
        {
            SizeAttribute size = Model.Property.GetCustomAttributes<SizeAttribute>(true).FirstOrDefault();
            bool multiLine = size != null && size.Size == SizeAttribute.Unlimited;
            // A plain WinForms TextBox that reads no EditMask from the model, and the text is
            // parsed by Convert.ChangeType with the current culture; the library's editors are
            // XtraEditors controls that apply the model's EditMask as the user types.
            TextBox box = new TextBox { Multiline = multiLine, Height = multiLine ? 80 : 20, ScrollBars = multiLine ? ScrollBars.Vertical : ScrollBars.None };
            box.Leave += (s, e) => OnValueChanged();
            box.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter && !multiLine) OnValueChanged(); };
            return box;
        }
        protected override object ControlValue
        {
            get
            {
                string text = Control.Text.Trim();
                if (ValueType == typeof(string)) return Control.Text.Length == 0 ? null : Control.Text;
                Type underlying = Nullable.GetUnderlyingType(ValueType);
                if (text.Length == 0) return underlying != null ? null : Activator.CreateInstance(ValueType);
                try { return Convert.ChangeType(text, underlying ?? ValueType, CultureInfo.CurrentCulture); }
                catch (FormatException) { throw new FormatException("'" + text + "' is not a valid value for " + Model.Caption + "."); }
                catch (OverflowException) { throw new FormatException("'" + text + "' is out of range for " + Model.Caption + "."); }
            }
            set { Control.Text = value is string ? (string)value : ViewInfo.Text(value, Model); }
        }
    }

    public class BooleanPropertyEditor : PropertyEditor
    {
        public BooleanPropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model) { }
        protected override Control CreateControlCore()
        {
            // A WinForms CheckBox, where the library's BooleanPropertyEditor uses an XtraEditors
            // check editor.
            CheckBox box = new CheckBox();
            box.CheckedChanged += (s, e) => OnValueChanged();
            return box;
        }
        protected override object ControlValue
        {
            get { return ((CheckBox)Control).Checked; }
            set { ((CheckBox)Control).Checked = value is bool && (bool)value; }
        }
    }

    /// <summary>One item of a drop-down: a value and its text.</summary>
    public class EditorChoice
    {
        public EditorChoice(object value, string text) { Value = value; Text = text; }
        public object Value { get; private set; }
        public string Text { get; private set; }
        public override string ToString() { return Text; }
    }

    /// <summary>A drop-down list of values; choosing one counts as a change at once.</summary>
    public abstract class ChoicePropertyEditor : PropertyEditor
    {
        bool filling;
        protected ChoicePropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model) { }
        public ComboBox ComboBox { get { return (ComboBox)Control; } }
        protected override Control CreateControlCore()
        {
            ComboBox box = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            box.SelectedIndexChanged += (s, e) => { if (!filling) OnValueChanged(); };
            return box;
        }
        protected abstract IEnumerable Candidates();
        protected virtual string TextOf(object value) { return Convert.ToString(value, CultureInfo.CurrentCulture); }
        protected override object ControlValue
        {
            get { EditorChoice choice = ComboBox.SelectedItem as EditorChoice; return choice == null ? null : choice.Value; }
            set
            {
                filling = true;
                try
                {
                    ComboBox.Items.Clear();
                    foreach (object candidate in Candidates()) ComboBox.Items.Add(new EditorChoice(candidate, TextOf(candidate)));
                    EditorChoice current = ComboBox.Items.Cast<EditorChoice>().FirstOrDefault(c => Equals(c.Value, value));
                    if (current == null) ComboBox.Items.Add(current = new EditorChoice(value, TextOf(value)));
                    ComboBox.SelectedItem = current;
                }
                finally { filling = false; }
            }
        }
    }

    public class EnumPropertyEditor : ChoicePropertyEditor
    {
        public EnumPropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model) { }
        /// <summary>
        /// The items show the enum member names as Convert.ToString gives them, whereas the
        /// library's enum editor shows their captions from the application model.
        /// </summary>
        protected override IEnumerable Candidates() { return Enum.GetValues(Model.Property.PropertyType); }
    }

    /// <summary>Picks a persistent object: the collection read along the [DataSourceProperty] path
    /// (none or all while the path gives null, by its mode), else every object of the class;
    /// the first item is "no object". The candidates are read again at each read.</summary>
    public class LookupPropertyEditor : ChoicePropertyEditor
    {
        public LookupPropertyEditor(Type objectType, IModelMemberViewItem model, ObjectSpace objectSpace) : base(objectType, model) { ObjectSpace = objectSpace; }
        public ObjectSpace ObjectSpace { get; private set; }
        protected override string TextOf(object value) { return ViewInfo.ObjectText(value); }
        protected override IEnumerable Candidates()
        {
            Type type = Model.Property.PropertyType;
            DataSourcePropertyAttribute source = Model.Property.GetCustomAttributes<DataSourcePropertyAttribute>(true).FirstOrDefault();
            // The candidates fill a plain drop-down list with no search, and only
            // [DataSourceProperty] narrows them; the library's lookup editor shows the objects in
            // a list view and also filters them by a data source criteria, which is not read here.
            IEnumerable found = source == null || CurrentObject == null ? null : new OperandProperty(source.DataSourceProperty).Evaluate(CurrentObject) as IEnumerable;
            if (found == null && source != null && source.Mode == DataSourcePropertyIsNullMode.SelectNothing) found = new object[0];
            return new object[] { null }.Concat((found ?? ObjectSpace.GetObjects(type, null)).Cast<object>().Where(type.IsInstanceOfType)).ToList();
        }
    }

    /// <summary>A picture with Load (from a file) and Clear; both count as a change at once.</summary>
    public class ImagePropertyEditor : PropertyEditor
    {
        public ImagePropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model) { }
        PictureBox Picture { get { return (PictureBox)Control.Controls["Picture"]; } }
        protected override Control CreateControlCore()
        {
            Panel panel = new Panel { Height = 150 };
            // The picture has a fixed 200 by 150 size, and no [ImageEditor] setting is read,
            // whereas the library's image editor takes its sizes and modes from that attribute.
            PictureBox picture = new PictureBox { Name = "Picture", Location = new Point(0, 0), Size = new Size(200, 150), SizeMode = PictureBoxSizeMode.Zoom, BorderStyle = BorderStyle.FixedSingle };
            Button load = new Button { Name = "Load", Text = "Load...", Location = new Point(210, 0), Width = 80 };
            Button clear = new Button { Name = "Clear", Text = "Clear", Location = new Point(210, 30), Width = 80 };
            load.Click += (s, e) =>
            {
                using (OpenFileDialog dialog = new OpenFileDialog { Title = "Load " + Model.Caption, Filter = "Images|*.png;*.jpg;*.jpeg;*.bmp;*.gif|All files|*.*" })
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        picture.Image = Image.FromStream(new MemoryStream(File.ReadAllBytes(dialog.FileName)));
                        OnValueChanged();
                    }
            };
            clear.Click += (s, e) => { picture.Image = null; OnValueChanged(); };
            panel.Controls.AddRange(new Control[] { picture, load, clear });
            return panel;
        }
        protected override object ControlValue
        {
            get { return Picture.Image; }
            set { Picture.Image = (Image)value; }
        }
    }

    /// <summary>A stored file's name with Attach (a file into a new FileData) and Save As; an
    /// attached file counts as a change at once.</summary>
    public class FileDataPropertyEditor : PropertyEditor
    {
        FileData file;
        public FileDataPropertyEditor(Type objectType, IModelMemberViewItem model, ObjectSpace objectSpace) : base(objectType, model) { ObjectSpace = objectSpace; }
        public ObjectSpace ObjectSpace { get; private set; }
        protected override Control CreateControlCore()
        {
            Panel panel = new Panel { Height = 24 };
            TextBox fileName = new TextBox { Name = "FileName", ReadOnly = true, Location = new Point(0, 0), Width = 250 };
            Button attach = new Button { Name = "Attach", Text = "Attach...", Location = new Point(260, 0), Width = 80 };
            Button saveAs = new Button { Name = "Save As", Text = "Save As...", Location = new Point(345, 0), Width = 80 };
            attach.Click += (s, e) =>
            {
                using (OpenFileDialog dialog = new OpenFileDialog { Title = "Attach a file" })
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        FileData data = new FileData(ObjectSpace.Session);
                        using (FileStream stream = File.OpenRead(dialog.FileName)) data.LoadFromStream(Path.GetFileName(dialog.FileName), stream);
                        ControlValue = data;
                        OnValueChanged();
                    }
            };
            saveAs.Click += (s, e) =>
            {
                if (file == null) return;
                using (SaveFileDialog dialog = new SaveFileDialog { Title = "Save the file as", FileName = file.FileName })
                    if (dialog.ShowDialog() == DialogResult.OK)
                        using (FileStream stream = File.Create(dialog.FileName)) file.SaveToStream(stream);
            };
            panel.Controls.AddRange(new Control[] { fileName, attach, saveAs });
            return panel;
        }
        protected override object ControlValue
        {
            get { return file; }
            set
            {
                file = (FileData)value;
                Control.Controls["FileName"].Text = file == null ? "" : file.FileName;
            }
        }
    }
}
