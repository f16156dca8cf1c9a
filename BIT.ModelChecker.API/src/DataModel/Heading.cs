/*
 * Holds a titled group of sections and keeps each section pointing back at it. AddSection and the
 * collection's change handler both set the section's Heading. Each edit of the title, description,
 * check flags or section list marks the heading dirty until Clean resets it. Check state flows
 * down: changing IsChecked or IsCheckedDefault tells each section to update its enabled branch.
 * The totals flow up as sums read from the sections.
 */
#region Using Directives

using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using JetBrains.Annotations;

#endregion
namespace JALRANIX.BIT.ModelChecker.API.DataModel
{
	/// <summary>
	/// The top level of a check set's tree: a titled group of sections. Totals roll up from the
	/// sections, and its check state enables or disables their branches.
	/// </summary>
	[DebuggerDisplay("{HeaderValue}")]
	public class Heading : StructureItem
	{
		private string _headerValue;
		private string _description;

		/// <summary>
		/// An empty or null idOverride gets a fresh Guid; any other must parse as a Guid.
		/// </summary>
		public Heading(string headerValue, [CanBeNull] CheckSet checkSet, string description, string idOverride)
		{
			_headerValue = headerValue;
			_checkSet = checkSet;
			_description = description;

			Sections = new ObservableCollection<Section>();
			// Subscribed before any section can be added, so every later add, including a direct
			// Sections.Add by other code, passes through SectionsChanged and gets its
			// back-reference and the dirty mark.
			Sections.CollectionChanged += SectionsChanged;

			Id = string.IsNullOrEmpty(idOverride) ? Guid.NewGuid() : new Guid(idOverride);
		}

		[NotNull, ItemNotNull]
		public ObservableCollection<Section> Sections { get; }

		public override string HeaderValue
		{
			get
			{
				return _headerValue;
			}
			set
			{
				_headerValue = value;
				OnPropertyChanged();
				IsDirty = true;
			}
		}

		public override string Description
		{
			get
			{
				return _description;
			}
			set
			{
				_description = value;
				OnPropertyChanged();
				IsDirty = true;
			}
		}

		public bool HasDescription => !string.IsNullOrEmpty(Description);

		public override bool IsChecked
		{
			get
			{
				return _isChecked;
			}
			set
			{
				// An assignment of the current value returns here, so it raises no change event,
				// sends no branch update and leaves IsDirty untouched.
				if (_isChecked == value)
				{
					return;
				}

				_isChecked = value;
				OnPropertyChanged();
				// The sections take their enabled state from this flag.
				SendBranchEnabledChange(false);
				IsDirty = true;
			}
		}

		public override bool IsCheckedDefault
		{
			get
			{
				return _isCheckedDefault;
			}
			set
			{
				if (_isCheckedDefault == value)
				{
					return;
				}

				_isCheckedDefault = value;
				OnPropertyChanged();
				SendBranchEnabledChange(true);
				IsDirty = true;
			}
		}

		/// <summary>
		/// Each total is summed afresh on every read, not cached; a heading with no sections
		/// reports 0 for all six.
		/// </summary>
		public override int TotalChecks => Sections.Sum(x => x.TotalChecks);
		public override int PassChecks => Sections.Sum(x => x.PassChecks);
		public override int FailChecks => Sections.Sum(x => x.FailChecks);
		public override int CountChecks => Sections.Sum(x => x.CountChecks);
		public override int SkippedChecks => Sections.Sum(x => x.SkippedChecks);
		public override int ErrorChecks => Sections.Sum(x => x.ErrorChecks);

		public void AddSection([NotNull] Section sc)
		{
			if (sc == null)
			{
				throw new ArgumentNullException(nameof(sc));
			}

			// Clears any section parent so the section hangs directly off this heading. The
			// Sections.Add below then fires SectionsChanged, which finds Heading already set and
			// only marks the heading dirty.
			sc.Parent = null;
			sc.Heading = this;
			Sections.Add(sc);

			OnPropertyChanged(nameof(Sections));
			IsDirty = true;
		}

		public void SendBranchEnabledChange(bool sendDefault)
		{
			foreach (var section in Sections)
			{
				section.SendBranchEnabledChange(sendDefault);
			}
		}

		public void SetBranchCheckState(bool check, bool setAsDefault = false)
		{
			if (setAsDefault)
			{
				IsCheckedDefault = check;
			}
			else
			{
				IsChecked = check;
			}

			// The heading's own flag is set first, and its setter already pushes a branch-enabled
			// change to the sections; only then does each section set its own branch state.
			foreach (var section in Sections)
			{
				section.SetBranchCheckState(check, setAsDefault);
			}
		}

		public void SetBranchExpandState(bool expand)
		{
			IsExpanded = expand;

			foreach (var section in Sections)
			{
				section.SetBranchExpandState(expand);
			}
		}

		/// <summary>
		/// A deep copy with the same ids, its sections and checks pointing at the copy and at cfg.
		/// </summary>
		[NotNull]
		public Heading Clone(CheckSet cfg)
		{
			// The initializer runs the check setters while the clone has no sections, so their
			// branch updates reach nothing. Each AddSection below marks the clone dirty, so a copy
			// with sections starts dirty unless Clean is called.
			var thisClone = new Heading(HeaderValue, cfg, Description, Id.ToString())
			{
				IsChecked = IsChecked,
				IsCheckedDefault = IsCheckedDefault,
				IsExpanded = IsExpanded
			};

			foreach (var section in Sections)
			{
				thisClone.AddSection(section.Clone(thisClone, cfg));
			}

			return thisClone;
		}

		public override void Clean()
		{
			IsDirty = false;
		}

		private void SectionsChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.NewItems != null)
			{
				foreach (var newItem in e.NewItems.OfType<Section>())
				{
					// Reassigns only when the back-reference differs, so a section added through
					// AddSection, which already set it, is not assigned twice.
					if (newItem.Heading != this)
					{
						newItem.Heading = this;
					}
				}
			}

			IsDirty = true;
		}
	}
}
