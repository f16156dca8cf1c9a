using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace JALRANIX.BIT.Common.API
{
    public class NotifyBase : INotifyPropertyChanged
    {
        // Event PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        public void SendPropertyChange(string propName)
        {
            OnPropertyChanged(propName);
        }

        /// <summary>
        /// Raises the PropertyChanged event for the given property name.
        /// </summary>
        /// <param name="propName"></param>
        protected void OnPropertyChanged([CallerMemberName] string propName = null)
        {
            // With no subscribers PropertyChanged is null and nothing is raised; the null check
            // reads the delegate once.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
        }
    }

}
