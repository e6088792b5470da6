// Stand-in for the DevExpress.Persistent.Base attributes that describe how the business classes
// are shown, written for WINAPP from how the project uses them; not the vendor's code.
using System;

namespace DevExpress.Persistent.Base
{
    /// <summary>The class gets a navigation item and root list and detail views.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DefaultClassOptionsAttribute : Attribute { }

    /// <summary>A named model setting, such as EditMask, DisplayFormat, AllowEdit or PropertyEditorType.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = true)]
    public sealed class CustomAttribute : Attribute
    {
        public CustomAttribute(string name, string value) { Name = name; Value = value; }
        public string Name { get; private set; }
        public string Value { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class NavigationItemAttribute : Attribute
    {
        public NavigationItemAttribute(string group) { Group = group; }
        public string Group { get; private set; }
    }

    /// <summary>Presentation only: the stand-in shows no images.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class ImageNameAttribute : Attribute
    {
        public ImageNameAttribute(string imageName) { ImageName = imageName; }
        public string ImageName { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class VisibleInListViewAttribute : Attribute
    {
        public VisibleInListViewAttribute(bool visible) { Visible = visible; }
        public bool Visible { get; private set; }
    }

    /// <summary>An edited value is written to the object at once, and the other editors re-read.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ImmediatePostDataAttribute : Attribute { }

    public enum DataSourcePropertyIsNullMode { SelectNothing, SelectAll }

    /// <summary>The candidates of a reference editor are read along this path on the current object.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class DataSourcePropertyAttribute : Attribute
    {
        public DataSourcePropertyAttribute(string dataSourceProperty, DataSourcePropertyIsNullMode mode)
        {
            DataSourceProperty = dataSourceProperty;
            Mode = mode;
        }
        public string DataSourceProperty { get; private set; }
        public DataSourcePropertyIsNullMode Mode { get; private set; }
    }

    public enum ImageEditorMode { PictureEdit }

    /// <summary>Presentation only: sizes of the image editor.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ImageEditorAttribute : Attribute
    {
        public int ListViewImageEditorCustomHeight { get; set; }
        public ImageEditorMode DetailViewImageEditorMode { get; set; }
        public ImageEditorMode ListViewImageEditorMode { get; set; }
    }

    /// <summary>Names the member that gives the class a criteria text is written against.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class CriteriaObjectTypeMemberAttribute : Attribute
    {
        public CriteriaObjectTypeMemberAttribute(string memberName) { MemberName = memberName; }
        public string MemberName { get; private set; }
    }
}

namespace DevExpress.Persistent.Base.General
{
    /// <summary>A person's name; the stand-in's User has one.</summary>
    public interface IPerson
    {
        string FirstName { get; }
    }
}

namespace DevExpress.Persistent.Validation
{
    /// <summary>The contexts in which rules are checked; the stand-in checks no rules.</summary>
    public enum DefaultContexts { Save, Delete }
}
