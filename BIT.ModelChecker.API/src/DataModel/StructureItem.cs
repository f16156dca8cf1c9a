/*
 * Abstract base for nodes of the check-set tree, as the type tests in GetSelectedItem show for
 * Check, Section and Heading. It declares the checked and default-checked flags and the result
 * counters that subclasses compute. Selection is coordinated through the owning CheckSet, so that
 * selecting one item deselects the item the set reports as selected. It also holds expand state
 * and a dirty flag.
 */
#region Using Directives

using System;
using System.Linq;
using System.Windows;
using JetBrains.Annotations;

#endregion

namespace JALRANIX.BIT.ModelChecker.API.DataModel
{
	public abstract class StructureItem : Common.API.NotifyBase
	{
		[CanBeNull]
		protected CheckSet _checkSet;
		private bool _selected;
		protected bool _isExpanded;

		/// <summary>
		/// New items start checked, both live and by default.
		/// </summary>
		protected bool _isChecked = true;
		protected bool _isCheckedDefault = true;

		public abstract bool IsChecked { get; set; }

		public abstract bool IsCheckedDefault { get; set; }

		public abstract int TotalChecks { get; }
		public abstract int PassChecks { get; }
		public abstract int FailChecks { get; }
		public abstract int CountChecks { get; }
		public abstract int SkippedChecks { get; }
		public abstract int ErrorChecks { get; }

		public abstract void Clean();

		public Guid Id { get; protected set; }
		public virtual string HeaderValue { get; set; }
		public virtual string Description { get; set; }
		public bool IsSelected
		{
			get
			{
				return _selected;
			}
			set
			{
				if (_selected == value)
				{
					return;
				}

				// Before taking the selection, the item the check set reports as selected is
				// deselected; with no check set, nothing is coordinated.
				if (value)
				{
					if (_checkSet?.SelectedObject != null)
					{
						_checkSet.SelectedObject.IsSelected = false;
					}
				}

				_selected = value;
				OnPropertyChanged();
				// The check set is told on both select and deselect.
				_checkSet?.NotifySelectionChanged();
			}
		}
		public bool IsExpanded
		{
			get
			{
				return _isExpanded;
			}
			set
			{
				if (_isExpanded == value)
				{
					return;
				}

				_isExpanded = value;
				OnPropertyChanged();
			}
		}
		public bool IsDirty { get; protected set; }

		[CanBeNull]
		public CheckSet CheckSet { get { return _checkSet; } }

		[CanBeNull]
		public StructureItem GetSelectedItem()
		{
			if (IsSelected)
			{
				return this;
			}
			switch (this)
			{
				case Check _:
					return null;
				case Section section:
					// Depth-first search: this node first, then subsections before checks,
					// returning the first selected item found.
					return section.SubItems.Select(x => x.GetSelectedItem()).FirstOrDefault(x => x != null);
				case Heading heading:
					return heading.Sections.Select(x => x.GetSelectedItem()).FirstOrDefault(x => x != null);
			}
			return null;
		}

		public void SetNewCheckSet([NotNull] CheckSet checkSet)
		{
			if (checkSet == null)
			{
				throw new ArgumentNullException(nameof(checkSet));
			}

			// If the new set already has a selection, this item is deselected while the old set is
			// still attached, so the old set receives that notification.
			var hadSelectedObject = checkSet.SelectedObject != null;
			
			if (hadSelectedObject)
			{
				IsSelected = false;
			}

			_checkSet = checkSet;

			// If the new set had no selection and this item is selected, the new set is told so
			// that it can pick it up.
			if (!hadSelectedObject && IsSelected)
			{
				_checkSet.NotifySelectionChanged();
			}
			
			// Subclasses can override this hook to react to the new set; the base only raises
			// CheckSet.
			CheckSetChanged();
		}

		protected virtual void CheckSetChanged()
		{
			OnPropertyChanged(nameof(CheckSet));
		}
	}
}
