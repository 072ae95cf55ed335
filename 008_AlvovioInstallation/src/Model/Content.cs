/*
 * Holds one provider content item together with a flag marking it selected.
 */
using Brareza.NS.StandardItems.Backup.Common;

namespace Alvovio.Installation.Model
{
    public class Content
    {
        public ProviderContent ContentData { get; set; }
        public bool Selected { get; set; }
    }
}
