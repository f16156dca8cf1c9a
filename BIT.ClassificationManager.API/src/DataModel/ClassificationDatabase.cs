/*
 * Holds the descriptive details of one classification database: title, author, date, file path,
 * description and image path. Each notifying property compares the new value with the stored one
 * and returns early when they are equal, so only real changes reach the inherited
 * OnPropertyChanged. The constructor writes the fields directly, so building an object raises no
 * change notifications. BuiltInType is a plain auto-property and never raises a notification.
 */
using JALRANIX.BIT.ClassificationManager.API.Localization;
using JALRANIX.BIT.Common.API.Enums;
using System;

namespace JALRANIX.BIT.ClassificationManager.API.DataModel {
    public class ClassificationDatabase: Common.API.NotifyBase {
        #region Private Members
        private string _imagePath;
        private string _filePath;
        private DateTime _date;
        private string _title;
        private string _author;
        private string _description;
        #endregion

        #region Public Members
        public string ImagePath {
            get => _imagePath;
            set {
                // String == compares by value and case-sensitively, so assigning an equal string
                // raises nothing.
                if(_imagePath == value)
                    return;
                _imagePath = value;
                OnPropertyChanged("ImagePath");
            }
        }
        public string Title {
            get => _title;
            set {
                if(_title == value)
                    return;
                _title = value;
                OnPropertyChanged("Title");
            }
        }
        public DateTime Date {
            get => _date;
            set {
                // DateTime equality compares ticks, so a value with the same ticks but a different
                // Kind still counts as unchanged.
                if(_date == value)
                    return;
                _date = value;
                OnPropertyChanged("Date");
            }
        }
        public string Author {
            get => _author;
            set {
                if(_author == value)
                    return;
                _author = value;
                OnPropertyChanged("Author");
            }
        }
        public string Description {
            get => _description;
            set {
                if(_description == value)
                    return;
                _description = value;
                OnPropertyChanged("Description");
            }
        }

        public string FilePath {
            get => _filePath;
            set {
                if(_filePath == value)
                    return;
                _filePath = value;
                OnPropertyChanged("FilePath");
            }
        }

        /// <summary>
        /// Which of the databases that ship with Standardized Data this one is; None for any other
        /// database.
        /// </summary>
        public BuiltInDatabases BuiltInType { get; set; }
        #endregion
        #region Constructors
        /// <summary>
        /// A null title, author, filePath or description throws ArgumentNullException, while date
        /// cannot be null; ImagePath stays null and BuiltInType keeps its default until they are
        /// set afterwards.
        /// </summary>
        public ClassificationDatabase(string title, string author, DateTime date, string filePath, string description) {
            _title = title ?? throw new ArgumentNullException(nameof(title));
            _author = author ?? throw new ArgumentNullException(nameof(author));
            _date = date;
            _filePath = filePath ?? throw new ArgumentNullException(nameof(filePath));
            _description = description ?? throw new ArgumentNullException(nameof(description));
        }
        #endregion
    }

}
