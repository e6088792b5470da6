// Stand-in for the DevExpress.ExpressApp security system (complex security with standard
// authentication over users and roles), written for WINAPP from how the project calls it; not
// the vendor's code.
using System;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.Security;
using DevExpress.Persistent.BaseImpl;

namespace DevExpress.ExpressApp
{
    public static class SecuritySystem
    {
        /// <summary>The logged-on user, or null before logon.</summary>
        public static object CurrentUser { get; set; }
        public static SecurityComplex Instance { get; set; }

        /// <summary>Whether the current user may do this to objects of this type; true when no
        /// security is set up.</summary>
        public static bool IsGranted(Type objectType, ObjectAccess access)
        {
            return Instance == null || Instance.IsGranted(CurrentUser as User, objectType, access);
        }
    }
}

namespace DevExpress.ExpressApp.Security
{
    [Flags]
    public enum ObjectAccess
    {
        NoAccess = 0, Read = 1, Write = 2, Create = 4, Delete = 8, Navigate = 16,
        ChangeAccess = Write | Create | Delete,
        AllAccess = Read | Write | Create | Delete | Navigate
    }

    public enum ObjectAccessModifier { Allow, Deny }
    public enum ModelAccessModifier { Allow, Deny }

    /// <summary>Grants or denies an access on a type and the types under it.</summary>
    public class ObjectAccessPermission
    {
        public ObjectAccessPermission(Type objectType, ObjectAccess access) : this(objectType, access, ObjectAccessModifier.Allow) { }
        public ObjectAccessPermission(Type objectType, ObjectAccess access, ObjectAccessModifier modifier)
        {
            ObjectType = objectType;
            Access = access;
            Modifier = modifier;
        }
        public Type ObjectType { get; private set; }
        public ObjectAccess Access { get; private set; }
        public ObjectAccessModifier Modifier { get; private set; }
    }

    /// <summary>Allows or denies editing the application model.</summary>
    public class EditModelPermission
    {
        public EditModelPermission(ModelAccessModifier modifier) { Modifier = modifier; }
        public ModelAccessModifier Modifier { get; private set; }
    }

    /// <summary>The stored text form of the two permissions.</summary>
    public static class PermissionText
    {
        public static string Format(object permission)
        {
            ObjectAccessPermission objectAccess = permission as ObjectAccessPermission;
            if (objectAccess != null)
                return "ObjectAccess;" + objectAccess.ObjectType.AssemblyQualifiedName + ";" + objectAccess.Access + ";" + objectAccess.Modifier;
            return "EditModel;" + ((EditModelPermission)permission).Modifier;
        }
        public static object Parse(string text)
        {
            if (text == null) return null;
            string[] parts = text.Split(';');
            if (parts[0] == "EditModel") return new EditModelPermission((ModelAccessModifier)Enum.Parse(typeof(ModelAccessModifier), parts[1]));
            return new ObjectAccessPermission(Type.GetType(parts[1], true), (ObjectAccess)Enum.Parse(typeof(ObjectAccess), parts[2]),
                (ObjectAccessModifier)Enum.Parse(typeof(ObjectAccessModifier), parts[3]));
        }
    }

    /// <summary>Finds the user by name and compares the password that SetPassword stored.</summary>
    public class AuthenticationStandard
    {
        public AuthenticationStandard(Type userType) { UserType = userType; }
        public Type UserType { get; private set; }
        public object Authenticate(ObjectSpace objectSpace, string userName, string password)
        {
            User user = objectSpace.Session.FindObject(UserType, new BinaryOperator("UserName", userName)) as User;
            if (user == null || !user.ComparePassword(password))
                throw new AuthenticationException("Login failed for '" + userName + "'. Make sure your user name and password are correct.");
            return user;
        }
    }

    public class AuthenticationException : Exception
    {
        public AuthenticationException(string message) : base(message) { }
    }

    /// <summary>Users with roles; a role's stored permissions decide what its users may do, and a
    /// denial wins over a grant.</summary>
    public class SecurityComplex
    {
        public SecurityComplex(Type userType, Type roleType, AuthenticationStandard authentication)
        {
            UserType = userType;
            RoleType = roleType;
            Authentication = authentication;
        }
        public Type UserType { get; private set; }
        public Type RoleType { get; private set; }
        public AuthenticationStandard Authentication { get; private set; }

        public void Logon(ObjectSpace objectSpace, string userName, string password)
        {
            SecuritySystem.CurrentUser = Authentication.Authenticate(objectSpace, userName, password);
        }

        public bool IsGranted(User user, Type objectType, ObjectAccess access)
        {
            if (user == null) return false;
            ObjectAccessPermission[] permissions = user.Roles.SelectMany(r => r.PersistentPermissions)
                .Select(p => p.Permission).OfType<ObjectAccessPermission>()
                .Where(p => p.ObjectType.IsAssignableFrom(objectType) && (p.Access & access) == access).ToArray();
            return permissions.Any(p => p.Modifier == ObjectAccessModifier.Allow) && !permissions.Any(p => p.Modifier == ObjectAccessModifier.Deny);
        }
    }
}
