// Stand-in for Revit's Document (RevitAPI.dll): a document holds its elements in memory; changes are
// allowed only inside a transaction and are undone when the transaction rolls back.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.DB
{
    public partial class Document
    {
        private readonly List<Element> _elements = new List<Element>();
        private int _nextId = 1000;
        private bool _closed;

        internal Transaction OpenTransaction { get; set; }
        internal List<Action> UndoLog { get; } = new List<Action>();

        /// <summary>
        /// A new empty project, or a family document with its owner family and family manager.
        /// </summary>
        public Document(bool isFamilyDocument = false, Application application = null)
        {
            Application = application ?? new Application();
            IsFamilyDocument = isFamilyDocument;
            Settings = new Settings(this);
            ParameterBindings = new BindingMap(this);
            ProjectInformation = AddElement(new ProjectInfo());
            if (isFamilyDocument)
            {
                OwnerFamily = AddElement(new Family());
                FamilyManager = new FamilyManager(this);
            }

            Application.Opened(this);
        }

        public Application Application { get; }
        public bool IsFamilyDocument { get; }
        public string Title { get; set; } = "Project1";
        public string PathName { get; set; } = string.Empty;
        public Settings Settings { get; }
        public BindingMap ParameterBindings { get; }
        public ProjectInfo ProjectInformation { get; }
        public Family OwnerFamily { get; }
        public FamilyManager FamilyManager { get; }
        public bool IsValidObject => !_closed;
        public bool IsModifiable => OpenTransaction != null;

        /// <summary>
        /// Adds an element to the document and gives it an id.
        /// </summary>
        public T AddElement<T>(T element) where T : Element
        {
            element.Document = this;
            element.Id = new ElementId(_nextId++);
            _elements.Add(element);
            return element;
        }

        public Element GetElement(ElementId id) => _elements.FirstOrDefault(x => x.Id == id);

        internal IEnumerable<Element> Elements => _elements;

        /// <summary>
        /// Checks that a change may be made now and remembers how to undo it.
        /// </summary>
        internal void Modify(Action undo)
        {
            if (OpenTransaction == null)
            {
                throw new Exceptions.ModificationOutsideTransactionException("Attempt to modify the model outside of transaction.");
            }

            UndoLog.Add(undo);
        }

        public bool Close(bool saveModified)
        {
            if (saveModified)
            {
                Save();
            }

            _closed = true;
            Application.Closed(this);
            return true;
        }

        /// <summary>
        /// Writes the document to its file (see SaveAs); a document never saved has none.
        /// </summary>
        public void Save()
        {
            if (string.IsNullOrEmpty(PathName))
            {
                throw new Exceptions.InvalidOperationException("The document has not been saved yet.");
            }

            SaveAs(PathName);
        }
    }

    public partial class Settings
    {
        internal Settings(Document document)
        {
            Categories = new Categories(document);
        }

        public Categories Categories { get; }
    }
}
