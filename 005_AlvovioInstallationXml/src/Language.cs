namespace Alvovio.Installation.Xml
{
    /// <summary>
    /// Language of a localized string; kDefault is the text given without a language tag.
    /// </summary>
    public enum Language
    {
        kDefault
    }
}
