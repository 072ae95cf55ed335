using System;

namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// A licence agreement text defined once in a listing and named by the products' EULAs.
    /// </summary>
    [Serializable]
    public class BaseEula
    {
        public BaseEula(string definitionName, string text)
        {
            DefinitionName = definitionName;
            Text = text;
        }

        public string DefinitionName { get; private set; }

        public string Text { get; private set; }
    }
}
