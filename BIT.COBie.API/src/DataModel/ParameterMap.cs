using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using JALRANIX.BIT.Common.API;

namespace JALRANIX.BIT.COBie.API.DataModel
{
    /// <summary>
    /// Which Revit parameters fill each COBie value of a model.
    /// </summary>
    public class ParameterMap : NotifyBase
    {
        private Enums.ParameterSystems _system = Enums.ParameterSystems.Extension;
        private bool _dirty;

        public ParameterMap()
        {
            this.Mappings = new ObservableCollection<ParameterMapping>();
            this.Mappings.CollectionChanged += this.Mappings_CollectionChanged;
        }

        /// <summary>
        /// Raised when the user asks to pick a Revit parameter for a field.
        /// </summary>
        public event BrowseParamsDelegate BrowseParams;
        public delegate void BrowseParamsDelegate(ParameterMap sender, ParameterMappingField field);

        public ObservableCollection<ParameterMapping> Mappings { get; }

        public Enums.ParameterSystems System
        {
            get { return _system; }
            set
            {
                if (_system == value) { return; }
                _system = value;
                _dirty = true;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Whether a mapping or a field changed since the last <see cref="Clean"/>.
        /// </summary>
        public bool IsDirty { get { return _dirty; } }

        public void Clean() { _dirty = false; }

        /// <summary>
        /// Asks the handler of <see cref="BrowseParams"/> for a parameter of the field.
        /// </summary>
        public void Browse(ParameterMappingField field) { this.BrowseParams?.Invoke(this, field); }

        /// <summary>
        /// The one Revit parameter that holds the value of a root parameter.
        /// </summary>
        /// <exception cref="InvalidOperationException">The root isn't mapped, or not to exactly one parameter.</exception>
        public string GetSingleParamName(string rootParameterName)
        {
            var mapping = this.Mappings.FirstOrDefault(x => x.RootParameterName == rootParameterName);
            var fields = mapping?.Fields.Where(x => x.IsParameter).ToList();
            if (fields == null || fields.Count != 1)
            {
                throw new InvalidOperationException($"The parameter map holds no single parameter for '{rootParameterName}'.");
            }
            return fields[0].Text;
        }

        public bool ParameterHasCustomMapping(string rootParameterName)
        {
            return this.Mappings.FirstOrDefault(x => x.RootParameterName == rootParameterName)?.HasCustomMapping ?? false;
        }

        private void Mappings_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _dirty = true;
            foreach (ParameterMapping m in e.NewItems ?? new ParameterMapping[0])
            {
                m.Fields.CollectionChanged += this.Fields_CollectionChanged;
                foreach (var f in m.Fields) { f.PropertyChanged += this.Field_PropertyChanged; }
            }
        }

        private void Fields_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _dirty = true;
            foreach (ParameterMappingField f in e.NewItems ?? new ParameterMappingField[0]) { f.PropertyChanged += this.Field_PropertyChanged; }
        }

        private void Field_PropertyChanged(object sender, PropertyChangedEventArgs e) { _dirty = true; }
    }
}
