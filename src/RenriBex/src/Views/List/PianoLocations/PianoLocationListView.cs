/*
 * Read-only grid list of PianoLocation entities, typed by PianoLocationListReadOnlyViewModel
 * through BaseReadOnlyGridView. The designer constructor also sets Name, while the AppPerfPreLoad
 * constructor hands its argument to the base.
 */
using Rennovel.Framework.View;
using Rennovel.Gescom.RenriBex.Models.NewEntities;
using Rennovel.Gescom.RenriBex.ViewModels.Collections;

namespace Rennovel.Gescom.RenriBex.Views.List
{
    public partial class PianoLocationListView : BaseReadOnlyGridView<PianoLocationListReadOnlyViewModel, PianoLocation>
    {
        /// <summary>
        /// Constructeur vide pour le designer
        /// </summary>
        public PianoLocationListView()
        {
            InitializeComponent();
            Name = nameof(PianoLocationListView);
        }

        public PianoLocationListView(AppPerfPreLoad appPerfPreLoad) : base(appPerfPreLoad)
        {
            InitializeComponent();
        }
    }
}
