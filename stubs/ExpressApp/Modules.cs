// Stand-in for the framework's own modules, written for WINAPP from how the project and its
// application class use them; not the vendor's code.
namespace DevExpress.ExpressApp.SystemModule
{
    public sealed class SystemModule : ModuleBase { }
}

namespace DevExpress.ExpressApp.Objects
{
    public sealed class BusinessClassLibraryCustomizationModule : ModuleBase { }
}

namespace DevExpress.ExpressApp.Win.SystemModule
{
    public sealed class SystemWindowsFormsModule : ModuleBase
    {
        public SystemWindowsFormsModule() { RequiredModuleTypes.Add(typeof(DevExpress.ExpressApp.SystemModule.SystemModule)); }
    }
}
