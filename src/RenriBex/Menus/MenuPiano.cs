/*
 * Adds the piano entries to the main menu. Four data entries (pianos, tunes, tuners and locations)
 * go into the data group, and a leasing entry goes into the treatments group. All five are then
 * registered as extension menus. MenuItemIds holds their numeric ids and MenuPiano holds their
 * name constants.
 */
using DevExpress.Utils.MVVM;
using Rennovel.Framework.Getway;
using Rennovel.Framework.Navigation;
using System;
using System.Linq;
using Rennovel.Framework.Business.Menu;
using Rennovel.Framework.Business.Menu.Builders;
using Rennovel.Framework.Business.Menu.MenuItems;
using Rennovel.Framework.API.Extensions.Menus.Interfaces;
using Rennovel.Framework.Interfaces.Interfaces.Menu;
using Rennovel.Framework.Business.AppGescom;

namespace Rennovel.Gescom.RenriBex.Menus
{
    /// <summary>
    /// Each button receives one of these ids together with the matching name constant from
    /// MenuPiano.
    /// </summary>
    internal class MenuItemIds
    {
        public const int LeasingMenuId = 1005;
        public const int PianoLocationMenuId = 1004;
        public const int PianoMenuId = 1001;
        public const int TuneMenuId = 1003;
        public const int TunerMenuId = 1002;
    }

    public class MenuPiano : MainMenuBuilder, IMenuExtension
    {
        public const string MENU_LEASING = "mnuTreatmentsLeasing";
        public const string MENU_PIANO_LOCATION_NAME = "mnuDataPianoLocations";
        public const string MENU_PIANO_NAME = "mnuDataPianos";
        public const string MENU_TUNE_NAME = "mnuDataTunes";
        public const string MENU_TUNER_NAME = "mnuDataTuners";

        public override void Populate()
        {
            MenuItemGroup mnuDataGroup = (MenuItemGroup)MenuHelper.MenuItems["mnuData"];
            // The data group is used as found, while the treatments group is checked for null
            // below. If that group is absent, no leasing entry is inserted.
            MenuItemGroup mnuTreatmentsGroup = (MenuItemGroup)MenuHelper.MenuItems["mnuTreatments"];

            MenuItemSimpleButton mnuPiano = new MenuItemSimpleButton(MenuItemIds.PianoMenuId, MENU_PIANO_NAME, "Pianos", "piano", true);
            MenuItemSimpleButton mnuTuner = new MenuItemSimpleButton(MenuItemIds.TunerMenuId, MENU_TUNER_NAME, "Accordeurs", "tuner");
            MenuItemSimpleButton mnuTune = new MenuItemSimpleButton(MenuItemIds.TuneMenuId, MENU_TUNE_NAME, "Accords", "tune");
            MenuItemSimpleButton mnuPianoLocation = new MenuItemSimpleButton(MenuItemIds.PianoLocationMenuId, MENU_PIANO_LOCATION_NAME, "Emplacements");

            MenuItemSimpleButton mnuLeasings = new MenuItemSimpleButton(MenuItemIds.LeasingMenuId, MENU_LEASING, "Leasings");

            // When the miscellaneous entry exists, the four entries go just before it in the order
            // Pianos, Tunes, Tuners, Locations. For example, misc at index 3 puts them at 3 to 6
            // and pushes misc to 7.
            MenuItemBase mnuMisc = mnuDataGroup.Children.FirstOrDefault(x => x.Name == "mnuDataMisc");
            if (mnuMisc != null)
            {
                int groupIndex = mnuDataGroup.Children.IndexOf(mnuMisc);
                mnuDataGroup.InsertItem(groupIndex, mnuPiano); groupIndex += 1;
                mnuDataGroup.InsertItem(groupIndex, mnuTune); groupIndex += 1;
                mnuDataGroup.InsertItem(groupIndex, mnuTuner); groupIndex += 1;
                mnuDataGroup.InsertItem(groupIndex, mnuPianoLocation);
            }
            else
            {
                // Without that entry, the four are appended to the end of the group in the same
                // order.
                mnuDataGroup.AddItem(mnuPiano);
                mnuDataGroup.AddItem(mnuTune);
                mnuDataGroup.AddItem(mnuTuner);
                mnuDataGroup.AddItem(mnuPianoLocation);
            }

            if (mnuTreatmentsGroup != null)
            {
                MenuItemBase mnuTreatmentContractsSaleOrder = MenuHelper.MenuItems["mnuTreatmentContracts"];
                int potentialInsertIndex = mnuTreatmentsGroup.GetItemIndex(mnuTreatmentContractsSaleOrder);

                // Leasings is inserted one position after the contracts entry.
                mnuTreatmentsGroup.InsertItem(potentialInsertIndex + 1, mnuLeasings);
            }

            // Registration happens whichever branch ran above. It includes the leasing entry even
            // when the treatments group was missing.
            MenuExtensionHelper.AddExtensionMenu(mnuPiano);
            MenuExtensionHelper.AddExtensionMenu(mnuTune);
            MenuExtensionHelper.AddExtensionMenu(mnuTuner);
            MenuExtensionHelper.AddExtensionMenu(mnuPianoLocation);
            MenuExtensionHelper.AddExtensionMenu(mnuLeasings);
        }
    }
}
