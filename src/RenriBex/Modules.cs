/*
 * Adds five list modules to the main window and ties extension menu entries to them. Bind does
 * nothing unless it is given a MainView. Each module is built from a display title, a view name
 * and the shared Tables argument. The modules are added to the view model's collection before any
 * command is bound to them.
 */
using DevExpress.XtraBars;
using Rennovel.Framework.API.Extensions.Menus.Interfaces;
using Rennovel.Framework.Business.Menu;
using Rennovel.Framework.View;
using Rennovel.Framework.View.Documents;

namespace Rennovel.Gescom.RenriBex
{
    public class Modules : IModuleExtension
    {
        public void Bind(object view)
        {
            if (view is MainView mainView)
            {
                var moduleInstrument = new MainModuleDescription("Liste des pianos", "PianoListView", "Tables");
                var moduleTuner = new MainModuleDescription("Liste des accordeurs", "TunerListView", "Tables");
                var moduleTune = new MainModuleDescription("Liste des accords", "TuneListView", "Tables");
                var moduleLocation = new MainModuleDescription("Liste des emplacements", "PianoLocationListView", "Tables");
                var moduleLeasing = new MainModuleDescription("Liste des leasing", "LeasingListView", "Tables");
                mainView.ViewModel.Modules.Add(moduleInstrument);
                mainView.ViewModel.Modules.Add(moduleTuner);
                mainView.ViewModel.Modules.Add(moduleTune);
                mainView.ViewModel.Modules.Add(moduleLocation);
                mainView.ViewModel.Modules.Add(moduleLeasing);

                // Each menu name passes through GetExtensionMenuName, and its command refers to
                // the module by ModuleTitle read from the objects above, so a renamed title stays
                // in step.
                mainView.BindCommand(MenuExtensionHelper.GetExtensionMenuName("mnuDataPianos"), moduleInstrument.ModuleTitle);
                mainView.BindCommand(MenuExtensionHelper.GetExtensionMenuName("mnuDataTunes"), moduleTune.ModuleTitle);
                mainView.BindCommand(MenuExtensionHelper.GetExtensionMenuName("mnuDataTuners"), moduleTuner.ModuleTitle);
                mainView.BindCommand(MenuExtensionHelper.GetExtensionMenuName("mnuDataPianoLocations"), moduleLocation.ModuleTitle);
                mainView.BindCommand(MenuExtensionHelper.GetExtensionMenuName("mnuTreatmentsLeasing"), moduleLeasing.ModuleTitle);
            }
        }
    }
}
