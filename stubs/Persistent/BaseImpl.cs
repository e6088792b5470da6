// Stand-in for the DevExpress.Persistent.BaseImpl classes (base object, users, roles, stored
// permissions, files and stored reports), written for WINAPP from how the project calls them;
// not the vendor's code.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Reports;
using DevExpress.ExpressApp.Security;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Base.General;
using DevExpress.Xpo;

namespace DevExpress.Persistent.Base
{
    /// <summary>A persistent object keyed by a generated Guid.</summary>
    public abstract class BaseObject : XPLiteObject
    {
        Guid oid;
        /// <summary>
        /// The base class here is XPLiteObject, whereas the library's BaseObject derives from
        /// XPCustomObject; XPLiteObject has no optimistic locking field and removes a deleted
        /// record at once instead of marking it deleted.
        /// </summary>
        protected BaseObject(Session session) : base(session)
        {
            if (!session.IsObjectsLoading) oid = Guid.NewGuid();
        }
        [Key]
        public Guid Oid
        {
            get { return oid; }
            set { oid = value; }
        }
    }
}

namespace DevExpress.Persistent.BaseImpl
{
    [DefaultClassOptions]
    [NavigationItem("Users and Roles")]
    public class User : BaseObject, IPerson
    {
        string userName, firstName;
        [Persistent("StoredPassword")]
        string storedPassword;
        public User(Session session) : base(session) { }
        [VisibleInListView(true)]
        public string UserName
        {
            get { return userName; }
            set { SetPropertyValue("UserName", ref userName, value); }
        }
        [VisibleInListView(true)]
        public string FirstName
        {
            get { return firstName; }
            set { SetPropertyValue("FirstName", ref firstName, value); }
        }
        [Association("User-Roles", typeof(Role))]
        public XPCollection<Role> Roles { get { return GetCollection<Role>("Roles"); } }

        /// <summary>Stores a salted hash of the password.</summary>
        public void SetPassword(string password)
        {
            string salt = Guid.NewGuid().ToString("N");
            storedPassword = salt + "$" + Hash(salt, password);
            OnChanged("StoredPassword");
        }
        public bool ComparePassword(string password)
        {
            if (storedPassword == null) return string.IsNullOrEmpty(password);
            string salt = storedPassword.Substring(0, storedPassword.IndexOf('$'));
            return storedPassword == salt + "$" + Hash(salt, password ?? "");
        }
        static string Hash(string salt, string password)
        {
            using (SHA256 sha = SHA256.Create())
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(salt + password)));
        }
        public override string ToString() { return UserName; }
    }

    [DefaultClassOptions]
    [NavigationItem("Users and Roles")]
    public class Role : BaseObject
    {
        string name;
        public Role(Session session) : base(session) { }
        [VisibleInListView(true)]
        public string Name
        {
            get { return name; }
            set { SetPropertyValue("Name", ref name, value); }
        }
        [Association("User-Roles", typeof(User))]
        public XPCollection<User> Users { get { return GetCollection<User>("Users"); } }
        [Association("Role-PersistentPermissions", typeof(PersistentPermission)), Aggregated]
        public XPCollection<PersistentPermission> PersistentPermissions { get { return GetCollection<PersistentPermission>("PersistentPermissions"); } }

        /// <summary>Stores an ObjectAccessPermission or EditModelPermission with the role.</summary>
        public PersistentPermission AddPermission(object permission)
        {
            PersistentPermission stored = new PersistentPermission(Session);
            stored.SerializedPermission = PermissionText.Format(permission);
            PersistentPermissions.Add(stored);
            return stored;
        }
        public override string ToString() { return Name; }
    }

    /// <summary>A permission stored as text with its role.</summary>
    public class PersistentPermission : BaseObject
    {
        Role role;
        string serializedPermission;
        public PersistentPermission(Session session) : base(session) { }
        [Association("Role-PersistentPermissions")]
        public Role Role
        {
            get { return role; }
            set { SetPropertyValue("Role", ref role, value); }
        }
        [VisibleInListView(true), CustomAttribute("AllowEdit", "false")]
        public string SerializedPermission
        {
            get { return serializedPermission; }
            set { SetPropertyValue("SerializedPermission", ref serializedPermission, value); }
        }
        public object Permission { get { return PermissionText.Parse(serializedPermission); } }
        public override string ToString() { return serializedPermission; }
    }

    /// <summary>A stored file: its name and content.</summary>
    public class FileData : BaseObject
    {
        /// <summary>
        /// There is no Size member here, unlike the library's FileData, which also keeps the length
        /// of the content in a member of its own.
        /// </summary>
        string fileName;
        byte[] content;
        public FileData(Session session) : base(session) { }
        public string FileName
        {
            get { return fileName; }
            set { SetPropertyValue("FileName", ref fileName, value); }
        }
        public byte[] Content
        {
            get { return content; }
            set { SetPropertyValue("Content", ref content, value); }
        }
        public void LoadFromStream(string name, Stream stream)
        {
            MemoryStream copy = new MemoryStream();
            stream.CopyTo(copy);
            FileName = name;
            Content = copy.ToArray();
        }
        public void SaveToStream(Stream stream)
        {
            if (content != null) stream.Write(content, 0, content.Length);
        }
        public override string ToString() { return fileName ?? ""; }
    }

    /// <summary>An object holding one file.</summary>
    public abstract class FileAttachmentBase : BaseObject
    {
        FileData file;
        protected FileAttachmentBase(Session session) : base(session) { }
        [VisibleInListView(true)]
        public FileData File
        {
            get { return file; }
            set { SetPropertyValue("File", ref file, value); }
        }
    }

    /// <summary>A stored report: its name, data type and layout.</summary>
    [DefaultClassOptions]
    [NavigationItem("Reports")]
    public class ReportData : BaseObject
    {
        string name, dataTypeName, content;
        public ReportData(Session session) : base(session) { }
        [VisibleInListView(true)]
        public string Name
        {
            get { return name; }
            set { SetPropertyValue("Name", ref name, value); }
        }
        [VisibleInListView(true), CustomAttribute("AllowEdit", "false")]
        public string DataTypeName
        {
            get { return dataTypeName; }
            set { SetPropertyValue("DataTypeName", ref dataTypeName, value); }
        }
        [Size(SizeAttribute.Unlimited), CustomAttribute("AllowEdit", "false")]
        public string Content
        {
            get { return content; }
            set { SetPropertyValue("Content", ref content, value); }
        }
        public void SaveXtraReport(XafReport report)
        {
            Name = report.ReportName;
            DataTypeName = report.DataTypeName;
            Content = report.SaveLayout();
        }
        public XafReport LoadXtraReport(ObjectSpace objectSpace)
        {
            XafReport report = new XafReport();
            report.ReportName = Name;
            report.ObjectSpace = objectSpace;
            report.LoadLayout(new MemoryStream(Encoding.UTF8.GetBytes(content ?? "")));
            return report;
        }
        public override string ToString() { return Name; }
    }
}
