/*
 * Tree node under a Heading that owns subsections and checks. Its result counts are summed
 * recursively from checks and subsections. A change to its checked state pushes branch-enabled
 * notifications down the subtree, because a descendant's enabled state depends on its ancestors. A
 * collection-change handler keeps child parent links set however children are added. Most setters
 * and structural changes mark the section dirty, and only Clean resets that flag.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Collections.Specialized;
using JetBrains.Annotations;

#endregion
namespace JALRANIX.BIT.ModelChecker.API.DataModel
{
	[DebuggerDisplay("{Name} : {Title}")]
	public class Section : StructureItem
	{
		private Section _parent;
		private Heading _heading;
		private string _name;
		private string _title;
		private string _description;

		/// <summary>
		/// The heading is stored in the field, not through the Heading property, so the inherited
		/// check set stays unset until Heading is assigned or SetNewCheckSet is called.
		/// </summary>
		public Section([NotNull] Heading heading, string idOverride = "")
		{
			_heading = heading ?? throw new ArgumentNullException("heading");
			
			Checks = new ObservableCollection<Check>();
			SubSections = new ObservableCollection<Section>();
			
			// Subscribing here means even direct Add calls on the collections set parent links and
			// raise SubItems.
			SubSections.CollectionChanged += CollectionsChanged;
			Checks.CollectionChanged += CollectionsChanged;
			
			// An empty override creates a fresh Guid. A non-empty one must parse as a Guid, or the
			// constructor throws. Clone passes the existing Id so that copies keep their identity.
			Id = string.IsNullOrEmpty(idOverride) ? Guid.NewGuid() : new Guid(idOverride);
		}
		[CanBeNull]
		public Section Parent
		{
			get
			{
				return _parent;
			}
			// There is no equality check: each assignment notifies and marks the section dirty,
			// even when the value is the same.
			set
			{
				_parent = value;
				OnPropertyChanged();
				IsDirty = true;
			}
		}

		[NotNull]
		public Heading Heading
		{
			get
			{
				return _heading;
			}
			set
			{
				_heading = value;
				// The section's check set follows its heading, so selection changes are reported
				// to the heading's check set; a null heading throws here.
				_checkSet = _heading.CheckSet;
				OnPropertyChanged();
				IsDirty = true;
			}
		}
		
		public override bool IsChecked
		{
			get
			{
				return _isChecked;
			}
			set
			{
				if (_isChecked == value)
				{
					return;
				}

				_isChecked = value;
				OnPropertyChanged();
				// A descendant's IsBranchEnabled reads its ancestors' IsChecked, so the whole
				// subtree is notified.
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
				// Mirrors IsChecked for the default state, refreshing IsBranchEnabledDefault in
				// the subtree.
				SendBranchEnabledChange(true);
				IsDirty = true;
			}
		}
        
		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
				OnPropertyChanged();
				// HeaderValue is derived from Name and Title, so it is refreshed as well.
				OnPropertyChanged(nameof(HeaderValue));
				IsDirty = true;
			}
		}

		public string Title
		{
			get
			{
				return _title;
			}
			set
			{
				_title = value;
				OnPropertyChanged();
				OnPropertyChanged(nameof(HeaderValue));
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

		public override string HeaderValue
		{
			get
			{
				// Name "A" and Title "B" give "A - B"; Name "A" alone gives "A"; an empty Name
				// yields Title, which may be null.
				if (!string.IsNullOrEmpty(Name))
				{
					if (!string.IsNullOrEmpty(Title))
					{
						return Name + " - " + Title;
					}
					return Name;		
				}
					
				return Title;
			}
		}

		public bool HasDescription
		{
			get
			{
				return !string.IsNullOrEmpty(Description);
			}
		}
		
		[NotNull, ItemNotNull]
		public ObservableCollection<Section> SubSections { get; }

		[NotNull, ItemNotNull]
		public ObservableCollection<Check> Checks { get; }

		[NotNull, ItemNotNull]
		public List<StructureItem> SubItems
		{
			get
			{
				// Builds a new list on each read, subsections first and then checks; changing it
				// does not change either collection.
				return SubSections.Concat((IEnumerable<StructureItem>)Checks).ToList();
			}
		}

		public bool IsBranchEnabled
		{
			get
			{
				if (Parent != null)
				{
					// The section's own IsChecked is not included. It is enabled only when every
					// ancestor section is checked and the root section's heading is checked. With
					// a checked parent and an unchecked grandparent, this gives false.
					return Parent.IsChecked && Parent.IsBranchEnabled;
				}

				return Heading.IsChecked;
			}
		}
		
		public bool IsBranchEnabledDefault
		{
			get
			{
				if (Parent != null)
				{
					return Parent.IsCheckedDefault && Parent.IsBranchEnabledDefault;
				}

				return Heading.IsCheckedDefault;
			}
		}

		public override int TotalChecks
		{
			get
			{
				// Each direct check counts as one, plus the totals of nested subsections; the
				// other counters below sum the checks' own values instead.
				return Checks.Count + SubSections.Sum(x => x.TotalChecks);
			}
		}

		public override int PassChecks
		{
			get
			{
				return Checks.Sum(x => x.PassChecks) + SubSections.Sum(x => x.PassChecks);
			}
		}

		public override int FailChecks
		{
			get
			{
				return Checks.Sum(x => x.FailChecks) + SubSections.Sum(x => x.FailChecks);
			}
		}

		public override int CountChecks
		{
			get
			{
				return Checks.Sum(x => x.CountChecks) + SubSections.Sum(x => x.CountChecks);
			}
		}

		public override int SkippedChecks
		{
			get
			{
				return Checks.Sum(x => x.SkippedChecks) + SubSections.Sum(x => x.SkippedChecks);
			}
		}
		
		public override int ErrorChecks
		{
			get
			{
				return Checks.Sum(x => x.ErrorChecks) + SubSections.Sum(x => x.ErrorChecks);
			}
		}
		
		public void AddSection([NotNull] Section sc)
		{
			if (sc == null)
			{
				throw new ArgumentNullException(nameof(sc));
			}

			// Parent and Heading are set before the add. The Heading setter also gives the child
			// this heading's check set. The collection handler then sets Parent again.
			sc.Parent = this;
			sc.Heading = Heading;
			SubSections.Add(sc);
			
			OnPropertyChanged(nameof(SubSections));
			OnPropertyChanged(nameof(SubItems));

			IsDirty = true;
		}

		public void AddCheck([NotNull] Check ck)
		{
			if (ck == null)
			{
				throw new ArgumentNullException(nameof(ck));
			}
			// The collection handler sets ParentSection during Add; the assignment after it
			// repeats that.
			Checks.Add(ck);
			ck.ParentSection = this;
			
			OnPropertyChanged(nameof(Checks));
			OnPropertyChanged(nameof(SubItems));
			
			IsDirty = true;
		}

		public bool IsChildOf([NotNull] Section sc)
		{
			if (sc == null)
			{
				throw new ArgumentNullException(nameof(sc));
			}

			if (Parent == null)
			{
				return false;
			}

			// Walks up the ancestor chain, so any ancestor, not only the direct parent, counts; a
			// section is not reported as a child of itself.
			var currParent = Parent;
			while (true)
			{
				if (currParent == sc)
				{
					return true;
				}

				if (currParent.Parent == null)
				{
					return false;
				}

				currParent = currParent.Parent;
			}
		}

		public void SendBranchEnabledChange(bool sendDefault)
		{
			// Depth-first: this section notifies first, then each subsection recursively, then
			// each of its own checks.
			OnPropertyChanged(sendDefault ? nameof(IsBranchEnabledDefault) : nameof(IsBranchEnabled));

			foreach (var child in SubSections)
			{
				child.SendBranchEnabledChange(sendDefault);
			}
			foreach (var check in Checks)
			{
				check.SendBranchEnabledChange(sendDefault);
			}
		}

		public void SetBranchCheckState(bool check, bool setAsDefault = false)
		{
		    // The flag chooses between the live and the default checked state. Both are applied to
		    // this section and its direct checks, then recursively to subsections.
		    if (setAsDefault)
		    {
		        IsCheckedDefault = check;
                foreach (var currCheck in Checks)
				{
					currCheck.IsCheckedDefault = check;
				}		        
		    }
		    else
		    {
		        // Each IsChecked change also triggers SendBranchEnabledChange, so notifications
		        // repeat at every level of the branch.
		        IsChecked = check;
                foreach (var currCheck in Checks)
                {
                    currCheck.IsChecked = check;
                }                
		    }

			foreach (var sectionChild in SubSections)
			{
				sectionChild.SetBranchCheckState(check, setAsDefault);
			}
		}

		public void SetBranchExpandState(bool expand)
		{
			// Only sections are expanded or collapsed; checks are left as they are.
			IsExpanded = expand;

			foreach (var sectionChild in SubSections)
			{
				sectionChild.SetBranchExpandState(expand);
			}
		}

		[NotNull]
		public Section Clone([NotNull] Heading h, CheckSet cfg)
		{
			if (h == null)
			{
				throw new ArgumentNullException(nameof(h));
			}

			// The copy keeps Id, Name, Title, Description, IsChecked and IsExpanded, but not
			// IsCheckedDefault. The initializer setters and the Add calls leave the clone marked
			// dirty.
			var thisClone = new Section(h, Id.ToString())
			{
				Name = Name,
				Title = Title,
				Description = Description,
				IsChecked = IsChecked,
				IsExpanded = IsExpanded
			};

			foreach (var check in Checks)
			{
				// Checks are cloned against the given check set, while subsections are cloned
				// recursively under the same heading h.
				thisClone.AddCheck(check.Clone(cfg, false));
			}

			foreach (var section in SubSections)
			{
				thisClone.AddSection(section.Clone(h, cfg));
			}

			return thisClone;
		}

		public override void Clean()
		{
			// Resets only this section's flag; children keep their own dirty state.
			IsDirty = false;
		}

		private void CollectionsChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			OnPropertyChanged(nameof(SubItems));

			// Only added items get parent links; removed items keep whatever Parent they had.
			if (e.NewItems != null)
			{
				foreach (var newItem in e.NewItems)
				{
					switch (newItem)
					{
						case Check ck:
							ck.ParentSection = this;
							break;
						case Section sc:
							sc.Parent = this;
							break;
					}
				}
			}

			IsDirty = true;
		}
	}
}
