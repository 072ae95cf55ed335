/*
 * Models one backup or restore choice in the wizard. A BackupRestoreEntity groups the Content
 * items of one provider, and its selection state lives only in those items, so selecting the
 * entity means selecting its contents.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Brareza.NS.StandardItems.Backup.Common;
using Alvovio.Installation.Properties;

namespace Alvovio.Installation.Model
{
    public class BackupRestoreEntity
    {
        public string SourcePath { get; set; }

        public enum PredefinedTypes
        {
            KMSFile = 1,
            BackupProvider,
            RestoreProvider
        }

        public DateTime CreationTime { get; set; }
        public SecureString AccessPassword { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public PredefinedTypes Type { get; set; }
        /// <summary>
        /// Each read converts the BrarezaProduct24 resource into a new BitmapSource; nothing is
        /// cached between reads.
        /// </summary>
        public BitmapSource Icon { get { return Imaging.CreateBitmapSourceFromHBitmap(Properties.Resources.BrarezaProduct24.GetHbitmap(), IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions()); } }
        public Guid GroupId { get; set; }
        public Guid ProviderId { get; set; }
        public bool Selectable { get; set; }
        /// <summary>
        /// Derived rather than stored: this is true as soon as one Content is selected. An entity
        /// with an empty ContentList therefore always reports false, and Select cannot change that.
        /// </summary>
        public bool Selected
        {
            get
            {
                foreach (var item in ContentList)
                {
                    if (item.Selected)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public void Select()
        {
            foreach (var item in ContentList)
            {
                item.Selected = true;
            }
        }

        public void Unselect()
        {
            foreach (var item in ContentList)
            {
                item.Selected = false;
            }
        }

        public List<Content> ContentList { get; } = new List<Content>();

        /// <summary>
        /// New entities start selectable; the selection manager clears this for KMS entries, for
        /// disabled providers and for other entities of a provider that has just been chosen.
        /// </summary>
        public BackupRestoreEntity()
        {
            Selectable = true;
        }
    }

    public class Content
    {
        public ProviderContent ContentData { get; set; }
        public bool Selected { get; set; }
    }
}
