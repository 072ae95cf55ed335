/*
 * A bindable record pairing a lookup key with a display name, a description and an optional X509
 * certificate.
 */
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;
using Alvovio.Installation.Annotations;

namespace Alvovio.Installation.Model
{
    public class CertificateItem : INotifyPropertyChanged
    {
        public delegate bool ItemSelectionHandler(string key, bool selected);

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// certificate defaults to null, so an item can be made from key, name and description
        /// alone.
        /// </summary>
        public CertificateItem(string key, string name, string description, X509Certificate2 certificate = null)
        {
            CertificateName = name;
            Key = key;
            Description = description;
            Certificate = certificate;
        }

        /// <summary>
        /// The only member settable after construction; it stays null when the constructor receives
        /// no certificate.
        /// </summary>
        public X509Certificate2 Certificate { get; set; }
        public string CertificateName { get; private set; }
        public string Key { get; private set; }
        public string Description { get; private set; }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
