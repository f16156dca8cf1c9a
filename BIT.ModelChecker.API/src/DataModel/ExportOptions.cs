/*
 * Export settings for UI binding; each setter notifies only when the value really changes.
 */
using System.Runtime.CompilerServices;
using JALRANIX.BIT.Common.API;

namespace JALRANIX.BIT.ModelChecker.API.DataModel
{
    public class ExportOptions : NotifyBase
    {
        /// <summary>
        /// The location starts null, and lists are exported by default.
        /// </summary>
        private string? _exportLocation;
        private bool _exportLists = true;

        [JetBrains.Annotations.CanBeNull]
        public string? ExportLocation {
            get => _exportLocation;
            set
            {
                if (_exportLocation == value) return;
                _exportLocation = value;
                OnPropertyChanged(nameof(ExportLocation));
            }
        }

        public bool ExportLists
        {
            get => _exportLists;
            set
            {
                if (_exportLists == value) return;
                _exportLists = value;
                OnPropertyChanged(nameof(ExportLists));
            }
        }
    }
}
