using System;

namespace Alvovio.Installation.Annotations
{
    /// <summary>
    /// ASP.NET MVC attribute: When applied to a parameter of an attribute, indicates that this parameter is an MVC area name
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcAreaAttribute : PathReferenceAttribute
    {
        /// <summary>
        /// The parameterless form leaves AnonymousProperty null despite its NotNull mark; only the
        /// string overload sets it.
        /// </summary>
        public AspMvcAreaAttribute()
        {
        }

        /// <summary>
        /// The argument is stored as given and not validated here.
        /// </summary>
        public AspMvcAreaAttribute([NotNull] string anonymousProperty)
        {
            AnonymousProperty = anonymousProperty;
        }

        // ReSharper disable once MemberCanBePrivate.Global
        [NotNull]
        public string AnonymousProperty { get; private set; }
    }

    /// <summary>
    /// ASP.NET MVC attribute: When applied to a parameter of an attribute,
    /// indicates that this parameter is an MVC action name
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
    public sealed class AspMvcActionAttribute : Attribute
    {
        /// <summary>
        /// Leaves AnonymousProperty unset, so it reads as null.
        /// </summary>
        public AspMvcActionAttribute()
        {
        }

        /// <summary>
        /// The argument is stored unchecked.
        /// </summary>
        public AspMvcActionAttribute([NotNull] string anonymousProperty)
        {
            AnonymousProperty = anonymousProperty;
        }

        // ReSharper disable once MemberCanBePrivate.Global
        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        [NotNull]
        public string AnonymousProperty { get; private set; }
    }

    /// <summary>
    /// ASP.NET MVC attribute: When applied to a parameter of an attribute,
    /// indicates that this parameter is an MVC controller name
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
    public sealed class AspMvcControllerAttribute : Attribute
    {
        /// <summary>
        /// Leaves AnonymousProperty unset, so it reads as null.
        /// </summary>
        public AspMvcControllerAttribute()
        {
        }

        /// <summary>
        /// The argument is stored unchecked.
        /// </summary>
        public AspMvcControllerAttribute([NotNull] string anonymousProperty)
        {
            AnonymousProperty = anonymousProperty;
        }

        // ReSharper disable once MemberCanBePrivate.Global
        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        [NotNull]
        public string AnonymousProperty { get; private set; }
    }

    /// <summary>
    /// ASP.NET MVC attribute: When applied to a parameter of an attribute,
    /// indicates that this parameter is an MVC Master. Use this attribute
    /// for custom wrappers similar to
    /// <code>System.Web.Mvc.Controller.View(String, String)</code>
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcMasterAttribute : Attribute { }

    /// <summary>
    /// ASP.NET MVC attribute: When applied to a parameter of an attribute,
    /// indicates that this parameter is an MVC model type. Use this attribute
    /// for custom wrappers similar to
    /// <code>System.Web.Mvc.Controller.View(String, Object)</code>
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcModelTypeAttribute : Attribute { }

    /// <summary>
    /// ASP.NET MVC attribute: When applied to a parameter of an attribute, indicates that
    /// this parameter is an MVC partial view name
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
    public sealed class AspMvcPartialViewAttribute : PathReferenceAttribute { }

    /// <summary>
    /// ASP.NET MVC attribute: When applied to a method, the parameter
    /// will be treated as name of action selector attribute
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
    public sealed class AspMvcActionSelectorAttribute : Attribute { }
    /// <summary>
    /// ASP.NET MVC attribute: When applied to an attribute, indicates that
    /// this action filter overrides view location format
    /// (<code>ViewEngineCollection.ViewLocationFormats</code>)
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AspMvcViewLocationFormatAttribute : Attribute
    {
        /// <summary>
        /// The format is accepted so the attribute can be written with an argument, but it is not
        /// stored anywhere.
        /// </summary>
        public AspMvcViewLocationFormatAttribute([NotNull] string format)
        {
        }
    }

    /// <summary>
    /// ASP.NET MVC attribute: When applied to an attribute, indicates that
    /// this action filter overrides master location format
    /// (<code>ViewEngineCollection.MasterLocationFormats</code>)
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AspMvcMasterLocationFormatAttribute : Attribute
    {
        /// <summary>
        /// The format is accepted but not kept; only the attribute's presence on the assembly
        /// carries meaning.
        /// </summary>
        public AspMvcMasterLocationFormatAttribute([NotNull] string format)
        {
        }
    }

    /// <summary>
    /// ASP.NET MVC attribute: When applied to an attribute, indicates that
    /// this action filter overrides partial view location format
    /// (<code>ViewEngineCollection.PartialViewLocationFormats</code>)
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AspMvcPartialViewLocationFormatAttribute : Attribute
    {
        /// <summary>
        /// The format is accepted but not kept.
        /// </summary>
        public AspMvcPartialViewLocationFormatAttribute([NotNull] string format)
        {
        }
    }

    /// <summary>
    /// ASP.NET MVC attribute: When applied to an attribute, indicates that
    /// this action filter overrides area view location format
    /// (<code>AreaViewEngine.ViewLocationFormats</code>)
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AspMvcAreaViewLocationFormatAttribute : Attribute
    {
        /// <summary>
        /// The format is accepted but not kept; AllowMultiple lets several formats be declared on
        /// one assembly.
        /// </summary>
        public AspMvcAreaViewLocationFormatAttribute([NotNull] string format)
        {
        }
    }

    /// <summary>
    /// ASP.NET MVC attribute: When applied to an attribute, indicates that
    /// this action filter overrides area master location format
    /// (<code>AreaViewEngine.MasterLocationFormats</code>)
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AspMvcAreaMasterLocationFormatAttribute : Attribute
    {
        /// <summary>
        /// The format is accepted but not kept.
        /// </summary>
        public AspMvcAreaMasterLocationFormatAttribute([NotNull] string format)
        {
        }
    }

    /// <summary>
    /// ASP.NET MVC attribute: When applied to an attribute, indicates that
    /// this action filter overrides area partial view location format
    /// (<code>AreaViewEngine.PartialViewLocationFormats</code>)
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AspMvcAreaPartialViewLocationFormatAttribute : Attribute
    {
        /// <summary>
        /// The format is accepted but not kept.
        /// </summary>
        public AspMvcAreaPartialViewLocationFormatAttribute([NotNull] string format)
        {
        }
    }

    /// <summary>
    /// ASP.NET MVC attribute: Indicates that a class is a view, inherited from <code>WebViewPage&lt;T&gt;</code>
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
    public sealed class AspMvcViewAttribute : PathReferenceAttribute { }

    /// <summary>
    /// ASP.NET MVC attribute: Indicates that a function will supress view errors check
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public sealed class AspMvcSupressViewErrorAttribute : Attribute { }

    /// <summary>
    /// ASP.NET MVC attribute: Indicates that a parameter is a display template, which is
    /// usually activated by <code>HtmlHelper.DisplayFor(modelItem, "&lt;templateName"&lt;)</code>
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcDisplayTemplateAttribute : Attribute { }

    /// <summary>
    /// ASP.NET MVC attribute: Indicates that a parameter is an editor template, which is
    /// usually activated by <code>HtmlHelper.EditorFor(modelItem, "&lt;templateName&gt;")</code>
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcEditorTemplateAttribute : Attribute { }

    /// <summary>
    /// ASP.NET MVC attribute: Indicates that a parameter is an utility template, which is
    /// usually activated from an object template during handling the template hierarchy
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcTemplateAttribute : Attribute { }

    /// <summary>
    /// ASP.NET MVC attribute: Razor attribute. Indicates that the marked parameter or method is a Razor section.
    /// Use this attribute for custom wrappers similar to <code>System.Web.WebPages.WebPageBase.RenderSection(String)</code>
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Method, Inherited = true)]
    public sealed class RazorSectionAttribute : Attribute { }
}
