using System;

namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// A link to further information about a product (release notes, knowledge base article).
    /// </summary>
    [Serializable]
    public class InformationLink
    {
        public InformationLink(string linkText, string url)
        {
            LinkText = linkText;
            Url = url;
        }

        public string LinkText { get; private set; }

        public string Url { get; private set; }
    }
}
