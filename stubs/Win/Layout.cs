// Stand-in for DevExpress.ExpressApp.Layout; written for WINAPP; not the vendor's code.
namespace DevExpress.ExpressApp.Layout
{
    /// <summary>Lays out a detail view's editors (placeholder, filled by the host).</summary>
    public class LayoutManager { }
}
