using System;

namespace Alvovio.Installation.Automation
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true, Inherited = false)]
    public class XmlCommentAttribute : System.Attribute
    {
        /// <summary>
        /// Free text set by the constructor; read by whatever code inspects this attribute on a
        /// property or field.
        /// </summary>
        public String Text;

        public XmlCommentAttribute(String text)
        {
            this.Text = text;
        }
    }
}
