/*
 * Tests that starting the BIT and QC add-ins builds the expected ribbon, and that each tool's
 * availability class answers for no document, a project and a family. The nested RevitStart runs
 * OnStartup in a second AppDomain, reached through a MarshalByRefObject proxy, and the domain is
 * unloaded afterwards so static state set during startup stays out of later tests. Only plain
 * string arrays describing each push button come back across the domain boundary. The button's
 * command and availability types are then resolved in the test's own domain.
 */
using System;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using JALRANIX.BIT.COBie.Revit.QC;
using JALRANIX.BIT.Common.API;
using JALRANIX.BIT.Common.API.Services.Implementation;
using JALRANIX.BIT.Common.App;
using Xunit;

namespace BIT.Tests.App
{
    /// <summary>
    /// Tests in the same xUnit collection never run in parallel, which keeps the ServiceContainer
    /// statics set by these tests apart.
    /// </summary>
    [Collection("ServiceContainer")]
    public class BitAppTests
    {
        /// <summary>
        /// Starts the suite as Revit does, in a domain of its own: BitApp's events and MCApp's state are static.
        /// </summary>
        public class RevitStart : MarshalByRefObject
        {
            /// <summary>Tab, panel, assembly, command and availability class of each button.</summary>
            public string[][] Start(string settingsFile)
            {
                // Set in the second domain's own static state, before either OnStartup call, with
                // the settings file inside the caller's temporary folder.
                ServiceContainer.SettingService = new SettingsService(settingsFile);
                var application = new UIControlledApplication();
                // Both add-ins register on the same UIControlledApplication, BitApp first, so the
                // tabs and panels read back below hold the buttons of both.
                Assert.Equal(Result.Succeeded, new BitApp().OnStartup(application));
                Assert.Equal(Result.Succeeded, new QCApp().OnStartup(application));
                // Each push button on each panel of each tab becomes a five-string row; other
                // ribbon item kinds are skipped. A string[][] crosses the domain boundary as a
                // serialized copy.
                return application.GetRibbonTabNames().SelectMany(tab => application.GetRibbonPanels(tab).SelectMany(panel =>
                    panel.GetItems().OfType<PushButton>().Select(x => new[] { tab, panel.Name, x.AssemblyName, x.ClassName, x.AvailabilityClassName }))).ToArray();
            }
        }

        private static string[][] StartInOwnDomain()
        {
            using (var temp = new TempFolder())
            {
                // Reusing the current setup information lets the new domain probe the same base
                // directory for the test and add-in assemblies.
                var domain = AppDomain.CreateDomain("Revit", null, AppDomain.CurrentDomain.SetupInformation);
                try
                {
                    // RevitStart derives from MarshalByRefObject, so this returns a proxy and
                    // Start executes inside the new domain.
                    var start = (RevitStart)domain.CreateInstanceAndUnwrap(typeof(RevitStart).Assembly.FullName, typeof(RevitStart).FullName);
                    return start.Start(temp.File("Settings.json"));
                }
                finally
                {
                    // Unloading in finally discards the domain's statics even when an assertion
                    // inside Start throws; the temporary folder is disposed only after the unload.
                    AppDomain.Unload(domain);
                }
            }
        }

        [Fact]
        public void StartBuildsTheTabsAndEveryButtonNamesACommandAndAnAvailabilityOfItsAssembly()
        {
            var buttons = StartInOwnDomain();

            // Seven distinct panel names on the BIT tab, in order, and one on the Add-Ins tab; the
            // count of 25 covers buttons on every tab.
            Assert.Equal(new[] { "Equipment Data", "Spatial Data", "Standardized Data", "Model Checker", "Model Checker Configurator", "COBie Extension", "BIT" },
                buttons.Where(x => x[0] == "BIT").Select(x => x[1]).Distinct());
            Assert.Equal(new[] { "COBie QC Tools" }, buttons.Where(x => x[0] == "Add-Ins").Select(x => x[1]).Distinct());
            Assert.Equal(25, buttons.Length);
            foreach (var button in buttons)
            {
                // The assembly path recorded by the button is loaded in this domain. Passing true
                // to GetType makes a missing class throw rather than return null.
                var assembly = Assembly.LoadFrom(button[2]);
                Assert.True(typeof(IExternalCommand).IsAssignableFrom(assembly.GetType(button[3], true)), button[3]);
                // A button may have no availability class; any class that is named must implement
                // IExternalCommandAvailability.
                Assert.True(button[4] == null || typeof(IExternalCommandAvailability).IsAssignableFrom(assembly.GetType(button[4], true)), button[4]);
            }
        }

        /// <summary>Whether each tool's buttons are available with no document, a project and a family open.</summary>
        [Theory]
        [InlineData(typeof(JALRANIX.BIT.EquipmentData.Revit.AvailEquipmentData), true, true, true)]
        [InlineData(typeof(JALRANIX.BIT.SpatialData.Revit.AvailSpatialData), false, true, false)]
        [InlineData(typeof(JALRANIX.BIT.StandardizedData.Revit.AvailManager), false, true, true)]
        [InlineData(typeof(JALRANIX.BIT.ModelChecker.Revit.Availability.AvailRun), false, true, false)]
        [InlineData(typeof(JALRANIX.BIT.ModelChecker.Revit.Availability.AvailConfigurator), true, true, true)]
        [InlineData(typeof(JALRANIX.BIT.COBie.Revit.Shell.AvailProjectOnly), false, true, false)]
        [InlineData(typeof(JALRANIX.BIT.COBie.Revit.Shell.AvailAlways), true, true, true)]
        public void AvailabilityAnswersAsItsToolMeans(Type availabilityClass, bool noDocument, bool project, bool family)
        {
            // Each availability class is created through its parameterless constructor.
            var availability = (IExternalCommandAvailability)Activator.CreateInstance(availabilityClass);
            var revit = new Application();
            // A null document gives a UIApplication with no open document.
            Func<Document, bool> answer = document => availability.IsCommandAvailable(new UIApplication(revit, document), new CategorySet());

            // The bool given to Document selects a family document, so the three answers line up
            // with the noDocument, project and family columns. For example, AvailSpatialData is
            // expected to answer false, true, false.
            Assert.Equal(new[] { noDocument, project, family }, new[] { answer(null), answer(new Document(false, revit)), answer(new Document(true, revit)) });
        }
    }
}
