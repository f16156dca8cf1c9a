/*
 * Holds a file path fixed at construction, together with a CheckLinks flag that raises a
 * notification only when its value actually changes.
 */
using System;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ModelChecker.API.DataModel
{
    public class FileCheckSetting : Common.API.NotifyBase
    {
        [NotNull] public string FilePath { get; }

        public bool CheckLinks
        {
            get => _links;
            set
            {
                if (_links == value)
                {
                    return;
                }

                _links = value;
                OnPropertyChanged(nameof(CheckLinks));
            }
        }

        public FileCheckSetting([NotNull] string path)
        {
            // A null path throws at once, so FilePath is never null.
            FilePath = path ?? throw new ArgumentNullException(nameof(path));
        }

        private bool _links;
    }
}
