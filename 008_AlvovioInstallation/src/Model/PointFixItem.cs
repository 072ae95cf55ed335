/*
 * Wraps an installed point-fix record for display, turning each field into a string at
 * construction. An empty solution or abstract, or an install date equal to DateTime.MinValue,
 * becomes the UndefinedCellValue placeholder instead.
 */
using System.Runtime.CompilerServices;
using System.ComponentModel;
using Alvovio.Installation.Annotations;
using Alvovio.Installation.InstallClasses.Utils;
using Alvovio.Installation.Properties;

namespace Alvovio.Installation.Model
{
    public class PointFixItem : INotifyPropertyChanged
    {
        internal PointFixItem(Utils.InstalledPF pfObject)
        {
            Solution = string.IsNullOrEmpty(pfObject.Solution) ? UIStrings.UndefinedCellValue : pfObject.Solution;
            // DateTime.MinValue stands for "no install date". Any other date is shown in the
            // current culture's format.
            InstallDate = pfObject.InstallDate == System.DateTime.MinValue ? UIStrings.UndefinedCellValue :
                pfObject.InstallDate.ToString(System.Globalization.CultureInfo.CurrentCulture);
            Abstract = string.IsNullOrEmpty(pfObject.Abstract) ? UIStrings.UndefinedCellValue : pfObject.Abstract;
        }

        public string Solution { get; private set; }
        public string InstallDate { get; private set; }
        public string Abstract { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying the delegate first means a handler removed on another thread between the
            // null check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
