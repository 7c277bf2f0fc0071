// A plain stand-in for AjaxPro (Ajax.NET Professional), which no registry here serves.
// It holds only what GridTable uses: the AjaxMethod attribute and Utility.RegisterTypeForAjax.
// AjaxPro's client proxies and request handler are not rebuilt: they would outgrow their one
// caller, GridTable.getAjax, which cannot run on the new instance AjaxPro makes anyway.
// The assembly is named AjaxPro.2, as the real library, so the real dll can take its place.
using System;

namespace AjaxPro
{
    /// <summary>
    /// Marks a method that AjaxPro would expose to client script.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class AjaxMethodAttribute : Attribute
    {
    }

    public static class Utility
    {
        /// <summary>
        /// AjaxPro would write the client proxy scripts for the type here; the stand-in writes none.
        /// </summary>
        public static void RegisterTypeForAjax(Type type)
        {
        }
    }
}
