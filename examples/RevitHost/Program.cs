// Does Revit's part for the suite, on the Revit stand-in: reads an .addin manifest, loads each application
// it names and starts it, prints the ribbon they built, opens a document (a model file or an empty project),
// raises the document-opened and idling events, and shuts the applications down.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RevitHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1 || args.Length > 2)
            {
                Console.Error.WriteLine("usage: mono RevitHost.exe <manifest.addin> [model.rvt]");
                return 2;
            }

            // Revit loads each application of the manifest, with its assembly named relative to the manifest.
            string manifest = Path.GetFullPath(args[0]);
            var uiControlledApplication = new UIControlledApplication();
            var applications = new List<IExternalApplication>();
            foreach (var addIn in XDocument.Load(manifest).Root.Elements("AddIn").Where(x => (string)x.Attribute("Type") == "Application"))
            {
                string assemblyFile = Path.Combine(Path.GetDirectoryName(manifest), (string)addIn.Element("Assembly"));
                string className = (string)addIn.Element("FullClassName");
                var application = (IExternalApplication)Activator.CreateInstance(Assembly.LoadFrom(assemblyFile).GetType(className, true));
                Console.WriteLine($"{className}.OnStartup: {application.OnStartup(uiControlledApplication)}");
                applications.Add(application);
            }

            foreach (string tab in uiControlledApplication.GetRibbonTabNames())
            {
                Console.WriteLine($"Tab {tab}");
                foreach (var panel in uiControlledApplication.GetRibbonPanels(tab))
                {
                    Console.WriteLine($"  Panel {panel.Name}");
                    foreach (var button in panel.GetItems().OfType<PushButton>())
                    {
                        Console.WriteLine($"    {button.Name} \"{button.ItemText}\": {button.ClassName} in {Path.GetFileName(button.AssemblyName)}, availability {button.AvailabilityClassName ?? "(none)"}");
                    }
                }
            }

            // The document: the model file given on the command line, or else an empty project.
            var revitApplication = new Application();
            var document = args.Length == 2 ? revitApplication.OpenDocumentFile(Path.GetFullPath(args[1])) : new Document(false, revitApplication);
            // Revit's application over the active document: the sender of Idling, and what external events run with.
            var uiApplication = new UIApplication(revitApplication, document);
            uiControlledApplication.ControlledApplication.RaiseDocumentOpened(document);
            Console.WriteLine($"Opened {document.Title}");
            uiControlledApplication.RaiseIdling();
            Console.WriteLine("Idling raised");

            foreach (var application in applications)
            {
                Console.WriteLine($"{application.GetType().FullName}.OnShutdown: {application.OnShutdown(uiControlledApplication)}");
            }

            return 0;
        }
    }
}
