// Stand-in for Revit's application object (RevitAPI.dll): the shared parameter file setting and
// the factory of bindings.
namespace Autodesk.Revit.ApplicationServices
{
    public partial class Application
    {
        public string SharedParametersFilename { get; set; } = string.Empty;
        public string VersionNumber { get; set; } = "2024";
        public string Username { get; set; } = "User";
        public Creation.Application Create { get; } = new Creation.Application();

        /// <summary>
        /// Reads the file that <see cref="SharedParametersFilename"/> names; null when it is
        /// missing or no shared parameter file.
        /// </summary>
        public DB.DefinitionFile OpenSharedParameterFile() => DB.DefinitionFile.Read(SharedParametersFilename);
    }
}

namespace Autodesk.Revit.Creation
{
    public partial class Application
    {
        public DB.InstanceBinding NewInstanceBinding(DB.CategorySet categories) => new DB.InstanceBinding(categories);
        public DB.TypeBinding NewTypeBinding(DB.CategorySet categories) => new DB.TypeBinding(categories);
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    /// <summary>
    /// The application as an add-in sees it at start-up; it raises the document events.
    /// </summary>
    public partial class ControlledApplication
    {
        public event System.EventHandler<DB.Events.DocumentOpenedEventArgs> DocumentOpened;
        public event System.EventHandler<DB.Events.DocumentCreatedEventArgs> DocumentCreated;
        public event System.EventHandler<DB.Events.DocumentClosedEventArgs> DocumentClosed;

        public void RaiseDocumentOpened(DB.Document document) => DocumentOpened?.Invoke(this, new DB.Events.DocumentOpenedEventArgs(document));
        public void RaiseDocumentCreated(DB.Document document) => DocumentCreated?.Invoke(this, new DB.Events.DocumentCreatedEventArgs(document));
        public void RaiseDocumentClosed(int documentId) => DocumentClosed?.Invoke(this, new DB.Events.DocumentClosedEventArgs(documentId));
    }
}

namespace Autodesk.Revit.DB.Events
{
    public partial class DocumentOpenedEventArgs : System.EventArgs
    {
        public DocumentOpenedEventArgs(Document document) => Document = document;
        public Document Document { get; }
    }

    public partial class DocumentCreatedEventArgs : System.EventArgs
    {
        public DocumentCreatedEventArgs(Document document) => Document = document;
        public Document Document { get; }
    }

    public partial class DocumentClosedEventArgs : System.EventArgs
    {
        public DocumentClosedEventArgs(int documentId) => DocumentId = documentId;
        public int DocumentId { get; }
    }
}
