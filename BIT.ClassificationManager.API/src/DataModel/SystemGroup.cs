/*
 * View-model for one tab of classification systems that must all share a single function. Systems
 * are added through the observable ClassificationSystems collection, and its change handler
 * subscribes to each new system's ValueShown event. A value shown in any system then becomes the
 * group's AppliedValue and turns ShowApply on. Tab text, sort order and icons are all derived from
 * Function. The settable flags raise property-change notifications only when their value actually
 * changes.
 */
using JALRANIX.BIT.ClassificationManager.API.Localization;
using JALRANIX.BIT.Common.API;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace JALRANIX.BIT.ClassificationManager.API.DataModel
{
   public class SystemGroup : NotifyBase
   {
      #region Instance
      public SystemGroup(Enums.SystemFunctions function)
      {
         ClassificationSystems = new ObservableCollection<ClassificationSystem>();
         // Subscribing before any system is added means every later addition passes through the
         // handler's function check.
         ClassificationSystems.CollectionChanged += ClassificationSystems_CollectionChanged;
         Function = function;
      }

      /// <summary>
      /// Only additions are handled, since removals and resets carry no NewItems and return at
      /// once.
      /// </summary>
      private void ClassificationSystems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
      {
         if(e.NewItems == null)
            return;

         // Subscription happens before the function check below. A system that then causes the
         // exception has already been subscribed to this group.
         foreach(object item in e.NewItems)
         {
            ((ClassificationSystem) item).ValueShown += value =>
            {
               AppliedValue = value;
               ShowApply = true;
            };
         }

         // Each added system must carry this group's function. For example, adding a Space system
         // to an Element group collects it here, and its display name goes into the warning text.
         var mismatchedSystems = e.NewItems.OfType<ClassificationSystem>().Where(x => x.Function != Function).ToList();
         if(!mismatchedSystems.Any())
            return;

         string mismatchedSystemNames = string.Join(", ", mismatchedSystems.Select(x => Enums.GetDisplayFunction(x.Function)));
         // The collection raises CollectionChanged after the item is inserted, so the system is
         // already in the list when this exception reaches the caller of Add.
         throw new Exception(string.Format(CMResources.Warning_GroupTypeError, mismatchedSystemNames, Enums.GetDisplayFunction(Function)));
      }

      #endregion

      #region Tab Information 
      public string TabName => Enums.GetDisplayFunction(Function);
      public Enums.SystemFunctions Function { get; }
      /// <summary>
      /// Tabs are ordered by the numeric value of Function.
      /// </summary>
      public int SortOrder => (int) Function;

      public string PageSubtext
      {
         get
         {
            string baseText = CMResources.Label_SelectClassification;

            // Each known function appends its own description to the shared prompt; any other
            // value shows the common error text instead.
            switch(Function)
            {
               case Enums.SystemFunctions.Contact:
                  return baseText + CMResources.PageDescription_Contacts;
               case Enums.SystemFunctions.Facility:
                  return baseText + CMResources.PageDescription_Facility;
               case Enums.SystemFunctions.Space:
                  return baseText + CMResources.PageDescription_Space;
               case Enums.SystemFunctions.Element:
                  return baseText + CMResources.PageDescription_Element;
               default:
                  return Common.API.Localization.CommonResources.DefaultText_Error;
            }
         }
      }

      public Uri ActiveIcon => Utility.GetImagePath(Enums.IconTypes.Active, Function);
      public Uri InactiveIcon => Utility.GetImagePath(Enums.IconTypes.Inactive, Function);
      public Uri DisabledIcon => Utility.GetImagePath(Enums.IconTypes.Unavailable, Function);
      #endregion

      #region Properties

      private bool _enabled = true;
      public bool IsEnabled
      {
         get => _enabled;
         set
         {
            if(_enabled == value)
               return;

            _enabled = value;
            OnPropertyChanged(nameof(IsEnabled));
         }
      }

      private bool _visible = true;
      public bool IsVisible
      {
         get => _visible;
         set
         {
            if(_visible == value)
               return;

            _visible = value;
            OnPropertyChanged(nameof(IsVisible));
         }
      }

      /// <summary>
      /// A list of ALL classifications inside the system, this is to mimic the way the Excel
      /// document is read
      /// </summary>
      public ObservableCollection<ClassificationSystem> ClassificationSystems { get; }

      /// <summary>
      /// IsEmpty and NotEmpty are computed on each read and raise no change notification when
      /// systems are added or removed.
      /// </summary>
      public bool IsEmpty => !ClassificationSystems.Any();

      public bool NotEmpty => ClassificationSystems.Any();

      private ClassificationSystem _selectedSystem;
      public ClassificationSystem SelectedSystem
      {
         get => _selectedSystem;
         set
         {
            if(_selectedSystem == value) 
               return;
            
            _selectedSystem = value;
            OnPropertyChanged(nameof(SelectedSystem));
         }
      }

      private ValueEntry _appliedValue;
      public ValueEntry AppliedValue
      {
         get => _appliedValue;
         set
         {
            // Reference comparison: if the same entry is shown again, no notification is raised,
            // but the handler still sets ShowApply to true.
            if(_appliedValue == value)
               return;

            _appliedValue = value;
            OnPropertyChanged(nameof(AppliedValue));
         }
      }

      private bool _showApply;
      public bool ShowApply
      {
         get => _showApply;
         set
         {
            if(_showApply == value)
               return;

            _showApply = value;
            OnPropertyChanged(nameof(ShowApply));
         }
      }
      #endregion
   }
}
