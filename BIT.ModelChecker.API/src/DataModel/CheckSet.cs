/*
 * Acts as the root of one configuration. It holds the configuration's metadata, the ordered
 * Headings tree, a view that hides a reserved "Unused" heading, a search over the flattened
 * structure, and dirty tracking. Setters for the metadata set Dirty, while FilePath, Search and
 * HasRead only notify. The constructor makes sure the Unused heading and section exist and then
 * calls CleanAll, so a new set starts clean. Checks report long-running activation through
 * NotifyLongRunning, which forwards them to LongRunningCheckActivated subscribers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using JALRANIX.BIT.Common.API;
using JetBrains.Annotations;

namespace JALRANIX.BIT.ModelChecker.API.DataModel
{
    /// <summary>The view model for a configuration.</summary>
    [DebuggerDisplay("Path: {FilePath}")]
    public class CheckSet : NotifyBase
    {
        /// <summary>
        /// Changing the path notifies but does not mark the configuration dirty.
        /// </summary>
        [NotNull]
        public string FilePath
        {
            get => _filePath;
            set
            {
                if (_filePath == value)
                {
                    return;
                }

                _filePath = value;
                OnPropertyChanged(nameof(FilePath));
            }
        }

        /// <summary>The display name of the Configuration.</summary>
        public string Title
        {
            get => _name;
            set
            {
                if (_name == value)
                {
                    return;
                }

                _name = value;
                OnPropertyChanged(nameof(Title));
                Dirty = true;
            }
        }

        public string Author
        {
            get => _author;
            set
            {
                if (_author == value)
                {
                    return;
                }

                _author = value;
                OnPropertyChanged(nameof(Author));
                Dirty = true;
            }
        }

        public string Description
        {
            get => _description;
            set
            {
                if (_description == value)
                {
                    return;
                }

                _description = value;
                OnPropertyChanged(nameof(Description));
                Dirty = true;
            }
        }

        public string ImagePath
        {
            get => _imagePath;
            set
            {
                if (_imagePath == value)
                {
                    return;
                }

                _imagePath = value;
                OnPropertyChanged(nameof(ImagePath));
                Dirty = true;
            }
        }

        /// <summary>
        /// Defaults to true. Checks owned by this set listen for this property name and re-raise
        /// their AllowRequired.
        /// </summary>
        public bool AllowRequired
        {
            get => _allowRequired;
            set
            {
                if (_allowRequired == value)
                {
                    return;
                }

                _allowRequired = value;
                OnPropertyChanged(nameof(AllowRequired));
                Dirty = true;
            }
        }

        /// <summary>The "child" headings objects.</summary>
        [NotNull]
        public ObservableCollection<Heading> Headings { get; }

        /// <summary>
        /// Lists headings in Headings order, leaving out the Unused heading through the filter set
        /// up in the constructor.
        /// </summary>
        [NotNull] public ICollectionView HeadingsView => _headingView.View;

        /// <summary>
        /// No equality test, so every assignment raises the notification.
        /// </summary>
        public bool HasRead
        {
            [DebuggerStepThrough] get => _hasLoadedData;
            [DebuggerStepThrough]
            set
            {
                _hasLoadedData = value;
                OnPropertyChanged(nameof(HasRead));
            }
        }

        /// <summary>Whether or not any unsaved changes exist within this configuration. False if everything has been saved.</summary>
        public bool Dirty { get; private set; }

        /// <summary>
        /// The first heading, in Headings order, that reports a non-null selected item supplies the
        /// result; it is null if none does.
        /// </summary>
        public StructureItem SelectedObject => Headings.Select(x => x.GetSelectedItem()).FirstOrDefault(x => x != null);

        /// <summary>The timestamp of the last time the configuration was saved by the Model Checker.</summary>
        public DateTime LastUpdate { get; set; }

        /// <summary>Whether or not the configuration has an update date equal to <see cref="DateTime.MinValue"/>.</summary>
        public bool IsDefaultDate => LastUpdate == DateTime.MinValue;

        /// <summary>Gets a reference to the "Unused" section.</summary>
        [NotNull]
        public Section UnusedSection => GetUnusedSection();

        /// <summary>
        /// Search is view state: it refreshes SearchResults and ShowSearch but never sets Dirty.
        /// </summary>
        public string Search
        {
            get => _search;
            set
            {
                if (_search == value)
                {
                    return;
                }

                _search = value;

                OnPropertyChanged(nameof(Search));
                OnPropertyChanged(nameof(SearchResults));
                OnPropertyChanged(nameof(ShowSearch));
            }
        }

        public bool ShowSearch => !string.IsNullOrEmpty(Search);

        /// <summary>
        /// Rebuilt on every read by walking the flattened structure. A null or empty search matches
        /// every heading, section and check outside the Unused area.
        /// </summary>
        public List<StructureItem> SearchResults => Utility.GetFlattenedStructure(this).Where(x => MatchesFilter(x, _search)).ToList();

        public bool FileFormatIsCurrent { get; set; }

        public delegate void LongRunningCheckActivatedDelegate(Check activatedCheck);
        public event LongRunningCheckActivatedDelegate LongRunningCheckActivated;

        /// <summary>
        /// The order here matters. The Unused heading is added before CollectionChanged is
        /// subscribed, so creating it does not set Dirty, and CleanAll then clears any flags the
        /// children set while they were built.
        /// </summary>
        public CheckSet()
        {
            Headings = new ObservableCollection<Heading>();

            _headingView = new CollectionViewSource { Source = Headings };
            _headingView.Filter += (source, args) =>
            {
                // Hides any heading whose header text equals the reserved label, not only the one
                // made by GetUnusedSection.
                args.Accepted = args.Item is Heading heading && heading.HeaderValue != _unusedLabel;
            };

            GetUnusedSection();
            Headings.CollectionChanged += (sender, e) =>
            {
                Dirty = true;
            };

            CleanAll();
        }

        private bool _hasLoadedData;

        private string _filePath = string.Empty;

        private string _name = string.Empty;

        private string _author;

        private string _description;

        private string _imagePath = string.Empty;

        private bool _allowRequired = true;

        private readonly CollectionViewSource _headingView;

        private string _search;

        /// <summary>
        /// Dirty covers only the set's own metadata and heading list, so child flags are checked by
        /// walking the whole structure.
        /// </summary>
        public bool AreAnyDirty()
        {
            if (Dirty)
            {
                return true;
            }

            return Utility.GetFlattenedStructure(this).Any(x => x.IsDirty);
        }

        /// <summary>
        /// Resets the set's flag and calls Clean on every item in the flattened structure.
        /// </summary>
        public void CleanAll()
        {
            Dirty = false;
            Utility.GetFlattenedStructure(this).ForEach(x => x.Clean());
        }

        public void SetGlobalExpansion(bool expand)
        {
            foreach (var heading in Headings)
            {
                heading.SetBranchExpandState(expand);
            }
        }

        /// <summary>
        /// Goes through GetUnusedSection, so the Unused heading and section are recreated if they
        /// have been removed.
        /// </summary>
        public void AddCheckToUnused([NotNull] Check check)
        {
            if (check == null)
            {
                throw new ArgumentNullException(nameof(check));
            }

            GetUnusedSection().AddCheck(check);
        }

        public void NotifySelectionChanged()
        {
            OnPropertyChanged(nameof(SelectedObject));
        }

        /// <summary>
        /// With no subscribers the notice is dropped.
        /// </summary>
        public void NotifyLongRunning([NotNull] Check check)
        {
            if (check == null)
            {
                throw new ArgumentNullException(nameof(check));
            }

            LongRunningCheckActivated?.Invoke(check);
        }

        /// <summary>
        /// Finds the heading by its HeaderValue and the section by its Name, both matched against
        /// the reserved label, and creates whichever is missing. Repeated calls return the same
        /// section, and UnusedSection is raised only when a section has just been created.
        /// </summary>
        [Localizable(false)]
        [NotNull]
        private Section GetUnusedSection()
        {
            var retHeading = Headings.FirstOrDefault(x => x.HeaderValue == _unusedLabel);

            if (retHeading == null)
            {
                retHeading = new Heading(_unusedLabel, this, "Checks that have been created but not placed in the structure yet.", "");
                Headings.Add(retHeading);
            }

            var retSection = retHeading.Sections.FirstOrDefault(x => x.Name == _unusedLabel);

            if (retSection == null)
            {
                retSection = new Section(retHeading, "")
                {
                    Name = _unusedLabel,
                    Title = "Checks that have not been placed"
                };
                retHeading.AddSection(retSection);
                OnPropertyChanged(nameof(UnusedSection));
            }

            return retSection;
        }

        /// <summary>
        /// Matching is case-insensitive because both sides are lowered, and it checks header text
        /// or description. For example, "wall" matches "Wall heights - Required". Sections are
        /// excluded by Name, but matched on HeaderValue.
        /// </summary>
        private bool MatchesFilter(object obj, string searchTerm)
        {
            if (obj is Heading heading)
            {
                if (heading.HeaderValue == _unusedLabel)
                {
                    return false;
                }

                return string.IsNullOrEmpty(searchTerm) || ((heading.HeaderValue?.ToLower().Contains(searchTerm.ToLower()) ?? false) ||
                                                            (heading.Description?.ToLower().Contains(searchTerm.ToLower()) ?? false));
            }

            if (obj is Section section)
            {
                if (section.Name == _unusedLabel)
                {
                    return false;
                }

                return string.IsNullOrEmpty(searchTerm) || ((section.HeaderValue?.ToLower().Contains(searchTerm.ToLower()) ?? false) ||
                                                            (section.Description?.ToLower().Contains(searchTerm.ToLower()) ?? false));
            }

            if (obj is Check check)
            {
                if (check.ParentSection.Name == _unusedLabel)
                {
                    return false;
                }

                return string.IsNullOrEmpty(searchTerm) || ((check.HeaderValue?.ToLower().Contains(searchTerm.ToLower()) ?? false) ||
                                                            (check.Description?.ToLower().Contains(searchTerm.ToLower()) ?? false));
            }

            return false;
        }

        /// <summary>
        /// Doubles as the heading's visible header text and the section's name.
        /// </summary>
        private const string _unusedLabel = "<--Unused-->";
    }
}
