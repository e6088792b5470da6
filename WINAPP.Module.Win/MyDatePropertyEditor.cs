/*
 * Adds a WinForms editor for DateTime members that behaves exactly like the base date editor; the
 * attribute's false argument keeps it from being the default editor.
 */
using System;
using System.Windows.Forms;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.XtraEditors;

namespace WINAPP.Module.Win
{
    [DevExpress.ExpressApp.Editors.PropertyEditorAttribute(typeof(DateTime), false)]
    public class MyDatePropertyEditor : DatePropertyEditor
    {

        public MyDatePropertyEditor(Type objectType, DevExpress.ExpressApp.Model.IModelMemberViewItem info)
            : base(objectType, info)
        {



        }

    }
}
