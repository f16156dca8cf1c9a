/*
 * Node in a tree of classification values that belong to one system. Adding an entry to another
 * entry's Children makes the change handler call SetParent, which removes it from its previous
 * parent's list and records the new parent. Each node exposes a filtered view of its children, and
 * SetFilter pushes the filter id down the tree. Setting ShowApplied to true raises PreShow and
 * Shown, then starts a timer that clears the flag after one or two seconds.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Timers;
using System.Windows.Data;
using JALRANIX.BIT.ClassificationManager.API.Localization;
using JALRANIX.BIT.Common.API;

namespace JALRANIX.BIT.ClassificationManager.API.DataModel
{
	[DebuggerDisplay("{Key} : {Description} : {CategoryId}")]
	public class ValueEntry : NotifyBase
	{
		public delegate void PreShowDelegate(ValueEntry sender);
		public event PreShowDelegate PreShow;

		public delegate void ShownDelegate(ValueEntry sender);
		public event ShownDelegate Shown;
		#region Instance

		public ValueEntry(ClassificationSystem system, string key)
		{
			MappedValues = new List<ValueMapping>();
			OwnerSystem = system;
			_key = key;


			Children = new ObservableCollection<ValueEntry>();
			Children.CollectionChanged += Children_CollectionChanged;
			_childViewSource = new CollectionViewSource {Source = Children};
			// The filter reads _filterId each time it runs, so changing the field alone does not
			// re-filter; SetFilter refreshes the view afterwards.
			ChildView.Filter = x => Utility.MeetsFilter((ValueEntry) x,_filterId);


			// Crossmapping Details
			AppliedValues = new ObservableCollection<string>();
			UnappliedValues = new ObservableCollection<string>();
			AppliedValues.CollectionChanged += AppliedValues_CollectionChanged;
			UnappliedValues.CollectionChanged += UnappliedValues_CollectionChanged;
		}

		public void SetParent(ValueEntry parent)
		{
			// Removing this entry from the old parent's list fires that parent's change handler,
			// which returns early because a removal carries no new items.
			Parent?.Children.Remove(this);
			Parent = parent;
			OnPropertyChanged(nameof(Parent));
		}

		/// <summary>
		/// Stores the id and refreshes this node's view before recursing, so every descendant gets
		/// the same filter value. Until the first call, -1 is passed to Utility.MeetsFilter.
		/// </summary>
		public void SetFilter(int filterValue)
		{
			_filterId = filterValue;
			ChildView?.Refresh();

			// Update children as well
			foreach(var child in Children)
			{
				child.SetFilter(filterValue);
			}
		}

		/// <summary>
		/// Called before the entry is shown: brings its child view up to date with the children and
		/// the filter set while the system was read.
		/// </summary>
		public void PrepareForUIDisplay()
		{
			ChildView.Refresh();
		}

		public void SetExpansionRecursive(bool expand)
		{
			IsExpanded = expand;

			foreach(var child in Children)
			{
				child.SetExpansionRecursive(expand);
			}
		}
		#endregion


		#region Properties 
		private string _key;

		public string Key
		{
			get => _key;
			set
			{
				if(_key == value)
					return;

				_key = value;
				OnPropertyChanged(nameof(Key));
			}
		}

		private string _description = string.Empty;

		public string Description
		{
			get => _description;
			set
			{
				if(_description == value)
					return;

				_description = value;
				OnPropertyChanged(nameof(Description));
			}
		}

		private int _filterId = -1;
		private int _categoryId = -1;

		public int CategoryId
		{
			get => _categoryId;
			set
			{
				if(_categoryId == value) 
					return;

				_categoryId = value;
				OnPropertyChanged(nameof(CategoryId));
			}
		}

		public string Display => Key + " - " + Description;

		private bool _expanded;

		public bool IsExpanded
		{
			get => _expanded;
			set
			{
				if(_expanded == value)
					return;

				_expanded = value;
				OnPropertyChanged(nameof(IsExpanded));
			}
		}
		
		private readonly CollectionViewSource _childViewSource;

		public ICollectionView ChildView => _childViewSource.View; 

		
		private bool _isSelected;

		public bool IsSelected
		{
			get => _isSelected;
			set
			{
				if(_isSelected == value)
					return;

				_isSelected = value;
				OnPropertyChanged(nameof(IsSelected));
			}
		}

		private bool _showApplied;
		public bool ShowApplied
		{
			get => _showApplied;
			set
			{
				// Every true assignment raises PreShow and restarts the timer, even when the entry
				// is already shown, so repeated shows extend the display.
				if(value)
				{
					PreShow?.Invoke(this);

					if(_showTimer != null)
					{
						// End the current timer and start a new one
						_showTimer.Stop();
						_showTimer.Dispose();
					}

					// Show for longer if there are crossmapping results
					_showTimer = new Timer(HasCrossmappingResults ? 2000 : 1000);
					_showTimer.Elapsed += _showTimer_Elapsed;
					_showTimer.Start();
				}

				// Shown fires only on a change from false to true, while the notification fires on
				// any change.
				if(_showApplied == value)
					return;
				
				_showApplied = value;
				if(_showApplied)
				{
					Shown?.Invoke(this);
				}

				OnPropertyChanged(nameof(ShowApplied));
			}
		}

		public ObservableCollection<string> AppliedValues { get; }
		public ObservableCollection<string> UnappliedValues { get; }
		public bool HasApplied => AppliedValues.Any();
		public bool HasUnapplied => UnappliedValues.Any();
		public bool HasCrossmappingResults => HasUnapplied || HasApplied;

		public ClassificationSystem OwnerSystem { get; }
		public ObservableCollection<ValueEntry> Children { get; }

		/// <summary>
		/// Computed by walking Parent links up to the root: a root is level 1, its child 2, a
		/// grandchild 3.
		/// </summary>
		public int Level
		{
			get
			{
				int level = 1; // Base level is 1
				var node = this; // Reference to the parent value

				while(node.Parent != null)
				{
					level++;
					node = node.Parent;
				}

				return level;
			}
		}

		public ValueEntry Parent { get; private set; }
		public List<ValueMapping> MappedValues { get; }
		#endregion

		#region Event Handlers 
		private Timer _showTimer;

		/// <summary>
		/// System.Timers raises Elapsed on a thread-pool thread, so the reset of ShowApplied and
		/// its notification happen off the UI thread. Only the timer that fired is disposed, and a
		/// newer timer keeps running.
		/// </summary>
		private void _showTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			if(!(sender is Timer t))
				return;

			// Disconnect from the timer as its no longer needed
			t.Stop(); t.Dispose();

			// Hide the applied display
			ShowApplied = false;
		}

		/// <summary>
		/// The Has* flags are computed, so these handlers raise their notifications whenever either
		/// list changes.
		/// </summary>
		private void UnappliedValues_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			OnPropertyChanged(nameof(HasUnapplied));
			OnPropertyChanged(nameof(HasCrossmappingResults));
		}

		private void AppliedValues_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			OnPropertyChanged(nameof(HasApplied));
			OnPropertyChanged(nameof(HasCrossmappingResults));
		}


		private void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Only additions set the parent; a removed child keeps its Parent reference until it
			// is added elsewhere.
			if(e.NewItems == null)
				return;

			// Set the parent for this object
			foreach(ValueEntry item in e.NewItems)
			{
				item.SetParent(this);
			}
		}
		#endregion

	}
}
